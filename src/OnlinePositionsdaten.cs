/*
 * Builds one SQL script that creates a position table named T_POS_ plus a millisecond timestamp.
 * It adds one INSERT for every CSV line that is neither empty nor starts with '#', then runs the
 * whole script in one call. Before each insert, the position takes its packing-statistics flag
 * from the drug record that matches its PZN and the dispensing date of its prescription.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Referenziert die Rezeptpositionen einer Positionsfile in einer Tabelle der Datenbank die als CSV-Datei aus dem Online-Portal importiert wurden.
    /// </summary>
    public class OnlinePositionsdaten : OnlineDaten
    {
        public OnlinePositionsdaten (String[] csvDaten, SqlConnection con, OnlineArzneimitteldaten onlineArzneimitteldaten, OnlineRezeptdaten onlineRezeptdaten)            
        {
            this.tableName = "T_POS_" + Tools.getTimeInMilliSecSince1970();

            StringBuilder sqlInsert = new StringBuilder();
            sqlInsert.AppendLine(de.bradefen.commonlib.Properties.Resources.OnlinePositionsdaten_Create.Replace(PLATZHALTER, tableName));

            foreach (string datenzeile in csvDaten)
            {
                if (!datenzeile.StartsWith("#") && !(datenzeile.Equals(""))) 
                {
                    OnlinePositionsdatensatz positionsdatensatz = new OnlinePositionsdatensatz(datenzeile);

                    // The lookup falls back to NRF data and then to a placeholder record, so it
                    // yields a record even for PZNs missing from the online drug file.
                    OnlineArzneimitteldatensatz cachedArzneimitteldatensatz = 
                        OnlineArzneimitteldatensatz.GetCachedDatensatzForPZNGueltigkeitsDatum(positionsdatensatz.PZN,
                                                                 onlineRezeptdaten.getRezeptdatensatzForPIC (positionsdatensatz.PIC).Abgabedatum);

                    positionsdatensatz.IsPackungsStatistikRelevant = cachedArzneimitteldatensatz.IsPackungsStatistikRelevant;
      
                    sqlInsert.AppendLine(positionsdatensatz.getSQLInsertStatement(tableName));
                    anzahlDatensaetze++;
                }
            }
            sqlInsert.AppendLine("GO");

            DBWork.executeSQLScript(sqlInsert.ToString(), con);
        }
    }
}
