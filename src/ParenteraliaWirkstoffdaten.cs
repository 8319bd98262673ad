/*
 * Loads semicolon-separated text lines of seven numeric fields into a temporary SQL Server table
 * and keeps a parsed copy of each record in memory. The constructor opens the shared connection
 * and creates a table whose name starts with "#T_PAR_", then hands the lines to addCSVDaten.
 * addCSVDaten turns each data line into a ParenteraliaWirkstoffDatensatz, collects one INSERT per
 * record and runs them as a single script. The connection and the record list are static, so all
 * instances share them until Dispose closes the connection and empties the list.
 */
namespace De.BradeFen.CommonLib.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Text;
    using De.BradeFen.DBCoreLib;

    /// <date>2013-05-19</date>
    /// <summary>
    /// Bearbeitung der Wirkstoffliste für die Parenteralia-Anwendungsbeobachtung
    /// </summary>
    internal class ParenteraliaWirkstoffdaten
    {
        /// <summary>
        /// Returns the static connection, so it is null before the first instance is built and
        /// again after Dispose.
        /// </summary>
        public SqlConnection SqlConnection
        {
            get { return con; }
        }

        /// <summary>
        /// The list is static, so it is shared by all instances and keeps growing across them.
        /// Dispose replaces it with an empty list.
        /// </summary>
        private static List<ParenteraliaWirkstoffDatensatz> liste = new List<ParenteraliaWirkstoffDatensatz>();
        /// <summary>
        /// Starts empty in each new instance, so the constructor always takes its create branch and
        /// gives each instance its own table.
        /// </summary>
        private readonly string tabellenName = "";
        private const string PLATZHALTER = "###TMP###";
        private static SqlConnection con = null;
        #region Konstruktor
        // -------------------------------------------------------------------
        // Konstruktor
        // -------------------------------------------------------------------
        public ParenteraliaWirkstoffdaten(string[] csvDaten)
        {
            StringBuilder sbl = new StringBuilder();
            if (tabellenName.Length == 0)
            {
                // The '#' prefix makes SQL Server create a local temporary table bound to the
                // session of con. Example: a time of 1400000000000 ms gives
                // "#T_PAR_1400000000000".
                tabellenName = "#T_PAR_" + Tools.getTimeInMilliSecSince1970();
                // Called only for its side effect of opening con on first use; the command it
                // returns is dropped. It must run before the script below, which needs an open
                // con.
                getTmpDBConnection();
                // The resource script holds PLATZHALTER wherever the table name belongs.
                sbl.AppendLine(de.bradefen.commonlib.Properties.Resources.ParenteraliaWirkstoffe_Create.Replace(PLATZHALTER, tabellenName));
                // Tabelle erzeugen
                DBWork.executeSQLScript(sbl.ToString(), con);
                sbl = null;
            }
            // Fills the table that was just created; tabellenName is set at this point.
            addCSVDaten(csvDaten);
        }
        #endregion Konstruktor

        #region addCSVDaten
        // -------------------------------------------------------------------
        // addCSVDaten
        // -------------------------------------------------------------------
        public void addCSVDaten(string[] csvDaten)
        {
            StringBuilder sbl = new StringBuilder();
            foreach (string csvDatenzeile in csvDaten)
            {
                // Lines starting with "#" and empty lines are skipped. A null entry throws here,
                // and a line of blanks is not skipped, so it fails in the parser.
                if (!csvDatenzeile.StartsWith("#") && !csvDatenzeile.Equals(""))
                {
                    ParenteraliaWirkstoffDatensatz csvDatensatz = new ParenteraliaWirkstoffDatensatz(csvDatenzeile);
                    sbl.AppendLine(csvDatensatz.getSQLInsertStatement(tabellenName));
                    // The record goes into the shared static list even though its INSERT has not
                    // run yet.
                    liste.Add(csvDatensatz);
                }
            }
            // Closes the script with GO; if no line qualifies, the script is GO alone.
            sbl.AppendLine("GO");
            DBWork.executeSQLScript(sbl.ToString(), con);
            sbl = null;
        }
        #endregion addCSVDaten

        #region getAnzahlDatensaetze
        // -------------------------------------------------------------------
        // getAnzahlDatensaetze
        // -------------------------------------------------------------------
        /// <summary>
        /// Die Anzahl der Datensätze in der exportierten Tabelle
        /// </summary>
        public int getAnzahlDatensaetze()
        {
            // Counts the static list, not rows in this instance's table.
            return liste.Count;
        }
        #endregion getAnzahlDatensaetze

        /// <summary>
        /// Opens con once and keeps it open for later calls; each call returns a new command with a
        /// 300 second timeout.
        /// </summary>
        private SqlCommand getTmpDBConnection()
        {
            if (con == null)
            {
                con = DBWork.getConnectionForCatalogTMPDB();
                con.Open();
            }
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = 300;
            return cmd;
        }


        #region Dispose
        // -------------------------------------------------------------------
        // Dispose
        // -------------------------------------------------------------------
        /// <summary>
        /// Gibt alle Ressourcen frei, die von der Klasse 'ParenteraliaWirkstoffdaten' genutzt wurden.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Datenbankverbindung schließen und Ressourcen
                // des Connection Objekts selber auch freigeben.
                if (con != null)
                {
                    // An exception from Close or Dispose is printed to the console and swallowed,
                    // so Dispose itself never throws.
                    con.Close();
                    con.Dispose();
                    // Setting null makes the next constructor open a fresh connection.
                    con = null;
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
            // Runs even when closing failed.
            liste = new List<ParenteraliaWirkstoffDatensatz>();
        }
        #endregion Dispose
    }

    /// <date>2013-05-19</date>
    /// <summary>
    /// Objekt für die Speicherung eines Datensatzes aus der Tabelle: 'ParenteraliaWirkstoffe'
    /// </summary>
    public class ParenteraliaWirkstoffDatensatz
    {
        private long pic = 0;
        private short jjmm = 0;
        private short position = 0;
        private long pzn = 0;
        private short packungen = 0;
        private int taxe = 0;
        private int abgabeDatumJJJJMMTT = 0;
        /// <summary>
        /// The field separator: a semicolon.
        /// </summary>
        private char[] trennzeichen = new char[]{';'};

        /// <summary>
        /// Takes the values as given, with no checks.
        /// </summary>
        public ParenteraliaWirkstoffDatensatz(long pic, short jjmm, short position, long pzn, short packungen, int taxe, int abgabeDatumJJJJMMTT)
        {
            this.pic = pic;
            this.jjmm = jjmm;
            this.position = position;
            this.pzn = pzn;
            this.packungen = packungen;
            this.taxe = taxe;
            this.abgabeDatumJJJJMMTT = abgabeDatumJJJJMMTT;
        }

        public ParenteraliaWirkstoffDatensatz(string datenzeile)
        {
            datenzeile2Datensatz(datenzeile);
        }

        private void datenzeile2Datensatz(string datenzeile)
        {
            // A count of int.MaxValue means no limit on the split. Fields after the seventh are
            // ignored, fewer than seven throw IndexOutOfRangeException, and an empty or
            // non-numeric field throws FormatException. Example: "123;1305;1;4567;2;1999;20130519"
            // gives pic 123, jjmm 1305, position 1, pzn 4567, packungen 2, taxe 1999 and date
            // 20130519.
            string[] felder = datenzeile.Split(trennzeichen, int.MaxValue);
            pic = Convert.ToInt64(felder[0]);
            // Values outside -32768..32767 throw OverflowException for the short fields.
            jjmm = Convert.ToInt16(felder[1]);
            position = Convert.ToInt16(felder[2]);
            pzn = Convert.ToInt64(felder[3]);
            packungen = Convert.ToInt16(felder[4]);
            taxe = Convert.ToInt32(felder[5]);
            abgabeDatumJJJJMMTT = Convert.ToInt32(felder[6]);
        }

        public long getPic() { return pic; }
        public short getJjmm() { return jjmm; }
        public short getPosition() { return position; }
        public long getPzn() { return pzn; }
        public short getPackungen() { return packungen; }
        public int getTaxe() { return taxe; }
        public int getAbgabeDatumJJJJMMTT() { return abgabeDatumJJJJMMTT; }

        /// <summary>
        /// There is no column list, so the target table must have exactly these seven columns in
        /// this order. The values are written as bare numbers.
        /// </summary>
        public string getSQLInsertStatement(string tableName)
        {
            return "INSERT INTO " + tableName + " VALUES ( " +
            pic + ", " +
            jjmm + ", " +
            position + ", " +
            pzn + ", " +
            packungen + ", " +
            taxe + ", " +
            abgabeDatumJJJJMMTT + ")";
        }
    }
}
