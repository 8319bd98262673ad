/*
 * Parses prescription CSV lines into OnlineRezeptdatensatz objects, writes them into a newly
 * created temporary table with a single SQL script, and keeps the parsed objects for lookup by
 * PIC. The table name carries a millisecond timestamp, and the create statement comes from a
 * resource whose placeholder is replaced by that name.
 */
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

namespace De.BradeFen.CommonLib.Objects
{
    public class OnlineRezeptdaten : OnlineDaten
    {
        private List<OnlineRezeptdatensatz> onlineRezeptdatensaetze = new List<OnlineRezeptdatensatz>();

        public OnlineRezeptdaten(string[] csvDaten, SqlConnection con)
        {
            this.tableName = "T_REZ_" + Tools.getTimeInMilliSecSince1970();
            StringBuilder insertScipt = new StringBuilder();
            insertScipt.AppendLine(de.bradefen.commonlib.Properties.Resources.OnlineRezeptdaten_Create.Replace(PLATZHALTER, this.tableName));
            // Lines starting with '#' and empty lines are skipped. A line that fails to parse
            // throws before the script is executed, so then no table is created.
            foreach (String zeile in csvDaten)
            {
                if (!zeile.StartsWith("#") && !zeile.Equals("")) // keine Kommentare
                { 
                    OnlineRezeptdatensatz onlRezZeile = new OnlineRezeptdatensatz(zeile);
                    // Passes true, so each INSERT includes the e-prescription id as its last
                    // value.
                    insertScipt.AppendLine(onlRezZeile.getSQLInsertStatement(this.tableName, true));
                    this.onlineRezeptdatensaetze.Add(onlRezZeile);
                    this.anzahlDatensaetze++;
                }
            }
            insertScipt.AppendLine("GO");
            DBWork.executeSQLScript(insertScipt.ToString(), con);
        }

        /// <summary>
        /// Linear search over the parsed records; with duplicate PICs the first record read wins,
        /// and no match throws PicNotFoundException.
        /// </summary>
        public OnlineRezeptdatensatz getRezeptdatensatzForPIC(long pic)
        {
            foreach (OnlineRezeptdatensatz onlRezData in this.onlineRezeptdatensaetze)
            {
                if (onlRezData.PIC == pic)
                {
                    return onlRezData;
                }
            }
            throw new PicNotFoundException("Die Pic Nr. '" + pic.ToString() + "' konnte nicht in den Rezeptdaten gefunden werden!");
        }
    }
}
