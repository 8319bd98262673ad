namespace De.BradeFen.CommonLib.Objects;

using System.Collections.Generic;
using System.Text;

/// <summary>
/// Loads the test strip records into the temporary table at construction, then builds the medicine
/// data on the same connection, so both live as long as that connection stays open.
/// </summary>
public class BlutzuckerTeststreifen : OnlineDaten
{
    private OnlineArzneimitteldaten onlineArzneimitteldaten;
    private System.Data.SqlClient.SqlConnection con;

    // Speichert alle Datensätze mit dem Schlüssel JJMMPicStelle.
    Dictionary<JJMMPicStelle, BlutzuckerTeststreifenDatensatz> blutzuckerTeststreifenDIC = new Dictionary<JJMMPicStelle, BlutzuckerTeststreifenDatensatz>();

    /// <summary>
    /// Holds every "JJMM Pic" pair already seen, so the prescription count is raised once per
    /// prescription, not once per position.
    /// </summary>
    Dictionary<string, string> dicJJMMPIC = new Dictionary<string, string>();

    public BlutzuckerTeststreifen(string[] csvBlutzuckerTeststreifenDatensaetze, string[] csvArzneimittelDatensaetze)
    {
        this.tableName = "#BlutTestSt";
        this.csvDaten = csvBlutzuckerTeststreifenDatensaetze;
        // Must run before the insert, because it opens the connection the script runs on; its
        // returned command is not used here.
        this.getTmpDBConnection();
        this.doInsertBlutzuckerTeststreifenCSVDataIntoTmpDB();
        // Gets the same connection, so the '#' table created above stays visible to the medicine
        // data.
        this.onlineArzneimitteldaten = new OnlineArzneimitteldaten(csvArzneimittelDatensaetze, con, true);
    }

    /// <summary>
    /// Liefert die OnlineArzneimitteldaten, die auch referenziert und bei Bedarf befüllt wurden.
    /// </summary>
    public OnlineArzneimitteldaten OnlineArzneimitteldaten
    {
        get { return onlineArzneimitteldaten; }
    }


    public System.Data.SqlClient.SqlConnection SqlConnection
    {
        get { return this.con; }
    }

    /// <summary>
    /// Liefert eine Dictionary mit den BlutzuckerTeststreifenDatensaetzen.
    /// </summary>
    public Dictionary<JJMMPicStelle, BlutzuckerTeststreifenDatensatz> DataDictionary
    {
        get { return blutzuckerTeststreifenDIC; }
    }

    /// <summary>
    /// Liefert ein Command zur TmpDB und initialisiert bei Bedarf die Connection.
    /// </summary>
    private System.Data.SqlClient.SqlCommand getTmpDBConnection()
    {
        // The connection is opened only once and then reused; every later call only creates a new
        // command on it.
        if (this.con == null)
        {
            this.con = DBCoreLib.DBWork.getConnectionForCatalogTMPDB();
            this.con.Open();
        }

        System.Data.SqlClient.SqlCommand cmd = this.con.CreateCommand();
        // Timeout in seconds, set to 300 so large insert scripts are not cut off.
        cmd.CommandTimeout = 300;
        return cmd;

    }

    /// <summary>
    /// Diese Methode Erstellt die Temporäre Tabelle für die Blutzuckerteststreifen in der TmpDB
    /// Und fügt die CSV-Daten ein.
    /// </summary>
    private void doInsertBlutzuckerTeststreifenCSVDataIntoTmpDB()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(de.bradefen.commonlib.Properties.Resources.BlutzuckerTeststreifen_Create.Replace(PLATZHALTER, this.tableName));

        foreach (string csvDatenzeile in this.csvDaten)
        {
            // Lines starting with '#' are comments and empty lines are skipped; neither counts
            // towards anzahlDatensaetze.
            if (!csvDatenzeile.StartsWith("#") && !csvDatenzeile.Equals(""))
            {
                BlutzuckerTeststreifenDatensatz blutzuckerTeststreifenDatensatz = new BlutzuckerTeststreifenDatensatz(csvDatenzeile);
                // Must come before the insert statement is built, because addToCache may raise
                // Rezeptanzahl, and the insert writes that value.
                this.addToCache(blutzuckerTeststreifenDatensatz);
                sb.AppendLine(blutzuckerTeststreifenDatensatz.getSQLInsertStatement(tableName));
                anzahlDatensaetze++;
            }
        }

        // Ends the script batch for executeSQLScript, so create and inserts run as one script.
        sb.AppendLine("GO");

        DBCoreLib.DBWork.executeSQLScript(sb.ToString(), con);
    }

    /// <summary>
    /// Diese Methode fügt eine BlutzuckerTeststreifenDatensatz Objekt mit dem Schlüssel 
    /// JJMMPicStelle in das Dictionary ein, sofern es dort noch nicht vorhanden ist.
    /// Die Rezeptanzahl wird dabei nur für das erste Objekt einer JJMM/Pic-Kombination um 1 erhöht.
    /// </summary>
    /// <param name="blutzuckerTeststreifenDatensatz"></param>
    private void addToCache(BlutzuckerTeststreifenDatensatz blutzuckerTeststreifenDatensatz)
    {
        JJMMPicStelle jjmmPicStelle = blutzuckerTeststreifenDatensatz.getJJMMPicStelleKey();
        // A repeated JJMM/Pic/Stelle key is not stored again, but its insert statement is still
        // written by the caller.
        if (!blutzuckerTeststreifenDIC.ContainsKey(jjmmPicStelle))
        {
            string key = blutzuckerTeststreifenDatensatz.JJMM.ToString() + " " + blutzuckerTeststreifenDatensatz.Pic.ToString();
            if (!this.dicJJMMPIC.ContainsKey(key))
            {
                //Nur wenn der Key nicht vorhanden ist muss die Rezeptanzahl um 1 erhöht werden.
                blutzuckerTeststreifenDatensatz.Rezeptanzahl++;
                this.dicJJMMPIC.Add(key, key);
            }
            blutzuckerTeststreifenDIC.Add(jjmmPicStelle, blutzuckerTeststreifenDatensatz);
        }
    }
}
