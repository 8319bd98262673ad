/*
 * Builds one SQL script that creates a position table from the resource template and inserts every
 * data line, then runs it on the given connection. Before each insert, the line's PIC is resolved
 * to its prescription's dispensing date, and the drug record valid for that PZN on that date
 * supplies the package-statistics flag. Prescription and drug data must therefore be loaded first.
 */
namespace De.BradeFen.CommonLib.Objects;

using System.Text;

public class OnlineEPositionsdaten : OnlineDaten
{
    /// <summary>
    /// Konstruktor speichert alle Datensätze in einer Datenbank.
    /// </summary>
    /// <param name="csvDaten"></param>
    /// <param name="con"></param>
    public OnlineEPositionsdaten(string[] csvDaten, System.Data.SqlClient.SqlConnection con, OnlineArzneimitteldaten onlineArzneimitteldaten, OnlineRezeptdaten onlineRezeptdaten)
    {
        // The millisecond timestamp suffix keeps tables from separate loads apart.
        this.tableName = "T_POS_" + Tools.getTimeInMilliSecSince1970();
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(de.bradefen.commonlib.Properties.Resources.OnlineEPositionsdaten.Replace(PLATZHALTER, tableName));
        foreach (string datenzeile in csvDaten)
        {
            if (!datenzeile.StartsWith("#") && !datenzeile.Equals(""))
            {
                OnlineEPositionsdatensatz positiondatensatz = new OnlineEPositionsdatensatz(datenzeile);
                OnlineArzneimitteldatensatz onlineArzneimitteldatensatz = OnlineArzneimitteldatensatz.GetCachedDatensatzForPZNGueltigkeitsDatum(positiondatensatz.PZN, onlineRezeptdaten.getRezeptdatensatzForPIC(positiondatensatz.PIC).Abgabedatum);
                positiondatensatz.IsPackungsStatistikRelevant = onlineArzneimitteldatensatz.IsPackungsStatistikRelevant;
                sb.AppendLine(positiondatensatz.getSQLInsertStatement(tableName));
                anzahlDatensaetze++;
            }
        }
        sb.AppendLine("GO");
        DBCoreLib.DBWork.executeSQLScript(sb.ToString(), con);
    }

}
