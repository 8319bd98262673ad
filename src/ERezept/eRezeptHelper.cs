/*
 * Groups E-Rezept utilities: emptying all E-Rezept tables, checking an id's text format, counting
 * missing E-Rezepte per month, and testing dates against the SQL Server datetime range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    public class ERezeptHelper
    {
        public const String SEARCH_FOR_eREZEPT = " AND ###eRezepte###";
        public const String SEARCH_FOR_MUSTER16 = " AND ###Muster16###";

        /// <summary>
        /// Truncates six tables in the EREZEPT catalog in one script; a failure is logged and not
        /// rethrown.
        /// </summary>
        public void DeleteAllERezeptdaten()
        {
            try
            {
                Log.getInstance().info(this, "LOESCHHE ALLE EREZEPTDATEN ...");

                String deleteString =
                    "TRUNCATE TABLE ERezeptData\n" +
                    "TRUNCATE TABLE ERezeptStatus\n" +
                    "TRUNCATE TABLE Rezeptdaten\n" +
                    "TRUNCATE TABLE Positionsdaten\n" +
                    "TRUNCATE TABLE Meldungen\n" +
                    "TRUNCATE TABLE LastStatusReceived\n" +
                    "GO";
                
                DBWork.executeSQLScript(deleteString, "EREZEPT");

                Log.getInstance().info(this, "LOESCHHEN ALLER EREZEPTDATEN ERFOLGREICH.");
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Fehler beim Löschen aller E-Rezeptdaten", ex);
            }
        }

        /// <summary>
        /// Expects three digits followed by five dot-separated groups, four of three digits and a
        /// final one of two, as in 123.456.789.012.345.67, 22 characters in all. A null id makes
        /// Regex.IsMatch throw.
        /// </summary>
        public static bool IsCorrektFormat(string eRezeptId)
        {
            string rerzeptPattern = @"^\d{3}(\.\d{3}){4}\.\d{2}$";

            return Regex.IsMatch(eRezeptId, rerzeptPattern);
        }

        /// <summary>
        /// Example: jjmm values 2404, 2404 and 2405 give {2404: 2, 2405: 1}; an empty list gives an
        /// empty dictionary.
        /// </summary>
        public Dictionary<int, int> GetDictionaryOfAnzahlAndJJMMNichtVorhandenerERezepte(List<NichtVorhandenesERezeptDTO> listOfNichtVorhandeneERezepte)
        {
            return listOfNichtVorhandeneERezepte
                .GroupBy(dto => dto.jjmm)
                .ToDictionary(group => group.Key, group => group.Count());
        }

        /// <summary>
        /// Returns true as soon as any date falls outside the two bounds below, and false for an
        /// empty list. maxDate is midnight at the start of its day, so any later time on that day
        /// also counts as outside.
        /// </summary>
        public static bool CheckIsDateTimeUeberlauf(List<DateTime> listOfDateTimes)
        {
            DateTime minDate = new DateTime(1753, 1, 1);
            DateTime maxDate = new DateTime(9999, 12, 31);

            foreach (var date in listOfDateTimes)
            {
                if (date < minDate || date > maxDate)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
