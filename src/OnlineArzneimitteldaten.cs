using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Referenziert die Arzneimittelinformationen einer Positionsfile in einer Tabelle der Datenbank die als CSV-Datei aus dem Online-Portal importiert wurden.
    /// </summary>
    public class OnlineArzneimitteldaten : OnlineDaten
    {
        //hier wird je PZN ein --> bestimmtes <-- Datum vorgehalten
        private Dictionary<PznGueltigVonBis, OnlineArzneimitteldatensatz> arzneiDataCacheDIC = new Dictionary<PznGueltigVonBis, OnlineArzneimitteldatensatz> ();

        /// <summary>
        /// Extrahiert aus csvDaten die Informationen für OnlineArzneimitteldatensatz und schreibt diese in eine TMPDB-Tabelle.
        /// </summary>
        /// <param name="csvDaten"></param>
        /// <param name="con"></param>
        /// <param name="isUseTempTable"></param>
        public OnlineArzneimitteldaten(string[] csvDaten, SqlConnection con, bool isUseTempTable)
        {
            // The temporary table name starting with "#" exists only for this connection; the
            // alternative name carries a millisecond timestamp, so two instances created in the
            // same millisecond would produce the same table name.
            this.tableName = isUseTempTable ? "#OnArznei" : "T_ARZ_" + Tools.getTimeInMilliSecSince1970();

            // The static per-PZN cache is emptied before parsing, because each new
            // OnlineArzneimitteldatensatz adds itself to it, and rows left from an earlier file
            // would otherwise still answer lookups.
            OnlineArzneimitteldatensatz.ClearArzneimitteldatenCache();

            StringBuilder sqlInsert = new StringBuilder();

            // The create script comes first in the batch so that every INSERT appended after it
            // targets an existing table.
            sqlInsert.AppendLine(de.bradefen.commonlib.Properties.Resources.OnlineArzneimittel_Create.Replace(PLATZHALTER, this.tableName));

            foreach (string datenzeile in csvDaten)
            {
                // Comment lines starting with "#" and completely empty lines are skipped; a line
                // holding only whitespace is still parsed and fails the column count check.
                if (!datenzeile.StartsWith("#") && !(datenzeile.Equals("")))
                {
                    OnlineArzneimitteldatensatz arzneidatensatz = new OnlineArzneimitteldatensatz(datenzeile);
                    sqlInsert.AppendLine(arzneidatensatz.getSQLInsertStatement(tableName));

                    // lokales Cachen des Datensatzes:
                    PznGueltigVonBis pznGueltigVonBis = arzneidatensatz.getPznGueltigVonBisKey ();

                    // For a duplicate key of PZN, valid-from and valid-to, the first row read is
                    // kept in this cache, yet every duplicate is still inserted into the table and
                    // counted.
                    if (!(arzneiDataCacheDIC.ContainsKey(pznGueltigVonBis)))
                    {
                        arzneiDataCacheDIC.Add(pznGueltigVonBis, arzneidatensatz);
                    }
                    anzahlDatensaetze += 1;
                }
            }
            // "GO" is a batch separator, not T-SQL, so the script is expected to be split on it by
            // executeSQLScript and not sent as it stands.
            sqlInsert.AppendLine("GO");

            DBWork.executeSQLScript(sqlInsert.ToString(), con);
        }

        public int getAnzahlLocalCachedDatensaetze()
        {
            return arzneiDataCacheDIC.Count;
        }

        /// <summary>
        /// The live dictionary is returned, so callers can change this cache directly.
        /// </summary>
        public Dictionary<PznGueltigVonBis, OnlineArzneimitteldatensatz> getCacheDIC ()
        {
            return arzneiDataCacheDIC;
        }
    }
}
