using System;
using System.Text;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Daten der in Deutschland zugelassenen Arzneimittel (PZN) zu einem best. Jahr/Monat
    /// 
    /// Die Daten haben eine Gueltigkeit, die durch JJJJMM der Einlesung
    /// sowie gueltigAb und gueltigBis angegeben wird
    /// gueltigAb < JJJJMM < gueltigBis
    /// 
    /// In diese Arzneimitteldaten koennen sich auch homoeopathische/phytotherapeutische Mittel
    /// finden als auch Hilfsmittel (auf die man in den Stammdaten explizit hinweisen sollte!)
    /// </summary>
    public class Arzneimitteldaten
    {
        private const string NEWLINE = "\n";

        public const string TABLENAME = "Arzneidaten";
        public const string CATALOGNAME = "ARZNEI";

        /// <summary>
        /// Static, so it is shared by all instances within the process. It maps PZN to the newest
        /// jjjjmmdd seen so far and keeps growing across imports.
        /// </summary>
        private static Dictionary<Int64, Int32> checkedPZNs = new Dictionary<long, int>();

        private int anzahlArzneiDatensaetze;

        public int AnzahlArzneiDatensaetze
        {
            get { return anzahlArzneiDatensaetze; }
            set { anzahlArzneiDatensaetze = value; }
        }

        private readonly int jjjjmm;
        private System.Collections.ArrayList arzneimitteldatenAL = new System.Collections.ArrayList();
        /// <summary>
        /// Holds only the PZNs whose data in this import is newer than both the cache and the
        /// database; insertIntoDB rewrites only these.
        /// </summary>
        private List<Int64> distinctePZNs = new List<long>();

        Log log = Log.getInstance();

        /// <summary>
        /// iteriert über die Datensaetze und baut die interne Objektstruktur auf
        /// indem jede Zeile zu Arzneimitteldatensatz-Objekten verarbeitet werden, die
        /// 
        /// a) in den Arzneimitteldaten in der ArrayList arzneimitteldatenAL zusammen gefasst werden
        /// b) die ungueltigen Datensaetze der vorherigen Eintraege finden und in den vorherigen Arzneimitteldatensaetzen in der ArrayList auf einen aktuellen Zeitraum setzen!
        /// </summary>
        /// <param name="csvByteData"></param>
        public Arzneimitteldaten(int jjjjmm, int jjjjmmdd, byte[] csvByteData)
        {
            this.jjjjmm = jjjjmm;

            char[] separator = new char[] { '\n' };
            // Lines are split on '\n' only, so a trailing '\r' remains; init removes it with Trim.
            // Decoding uses Encoding.Default, which is the system ANSI code page.
            string[] csvStringsData = Encoding.Default.GetString(csvByteData).Split(separator, Int32.MaxValue);

            this.init(jjjjmm, jjjjmmdd, csvStringsData);
        }

        public Arzneimitteldaten(int jjjjmm, int jjjjmmdd, string[] csvStringsData)
        {
            this.jjjjmm = jjjjmm;

            this.init(jjjjmm, jjjjmmdd, csvStringsData);
        }

        /// <summary>
        /// iteriert über die Datensaetze und baut die interne Objektstruktur auf
        /// indem jede Zeile zu Arzneimitteldatensatz-Objekten verarbeitet werden, die
        /// 
        /// a) in den Arzneimitteldaten in der ArrayList arzneimitteldatenAL zusammen gefasst werden
        /// b) die ungueltigen Datensaetze der vorherigen Eintraege finden und in den vorherigen Arzneimitteldatensaetzen in der ArrayList auf einen aktuellen Zeitraum setzen!
        /// </summary>
        /// <param name="csvStringsData"></param>
        private void init(int jjjjmm, int jjjjmmdd, string[] csvStringsData)
        {
            foreach (string s in csvStringsData)
            {
                string zeile = s.Trim();

                // Headerzeile,
                // ignoriere auch Leerzeilen nach Trim();
                if (zeile.StartsWith("#") || zeile.Equals(""))
                {
                    continue;
                }

                anzahlArzneiDatensaetze++;
                Arzneimitteldatensatz arzneimitteldatensatz = new Arzneimitteldatensatz(zeile, jjjjmm, jjjjmmdd);

                // nun abspeichern! 
                arzneimitteldatenAL.Add(arzneimitteldatensatz);

                // DB-Cache fuellen!
                if (checkedPZNs.ContainsKey(arzneimitteldatensatz.Pzn))
                {
                    // wenn schon vorhanden, pruefen, ob neuerer DateTime-Wert vorhanden ist, sonst nix tun!
                    int alterWert = checkedPZNs[arzneimitteldatensatz.Pzn];
                    // Equal or older dates leave the cache and distinctePZNs unchanged. Example:
                    // cached 20240101, this import 20240201, so the PZN is marked for rewrite.
                    if (jjjjmmdd > alterWert)
                    {
                        // A Dictionary cannot overwrite a key with Add, so the old entry is
                        // removed first.
                        checkedPZNs.Remove(arzneimitteldatensatz.Pzn);
                        if (!distinctePZNs.Contains(arzneimitteldatensatz.Pzn))
                        {
                            distinctePZNs.Add(arzneimitteldatensatz.Pzn);
                        }
                        checkedPZNs.Add(arzneimitteldatensatz.Pzn, jjjjmmdd);
                    }
                }
                else
                { // ansonsten aus DB holen, wenn vorhanden.
                    // One database query per PZN the first time it is seen; later rows with the
                    // same PZN are answered from the cache.
                    int jjjjmmddRead = Arzneimitteldatensatz.GetMaxJJMMForPZN(arzneimitteldatensatz.Pzn);
                    if (jjjjmmdd > jjjjmmddRead)
                    {
                        if (!distinctePZNs.Contains(arzneimitteldatensatz.Pzn))
                        {
                            distinctePZNs.Add(arzneimitteldatensatz.Pzn);
                        }
                        // When the database value is equal or newer, the PZN is not cached, so its
                        // next row queries the database again.
                        checkedPZNs.Add(arzneimitteldatensatz.Pzn, jjjjmmdd);
                    }
                }
            }
        }

        public static void TruncateTable()
        {
            if (!DBWork.isDatabaseCatalogExisting(Arzneimitteldaten.CATALOGNAME))
            {
                return;
            }

            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogARZNEI();
                cmd = conn.CreateCommand();
                conn.Open();
                // TABLENAME is a constant, so the concatenation carries no outside input. Errors
                // are logged and not rethrown, so callers cannot tell whether the table was
                // emptied.
                cmd.CommandText = "TRUNCATE TABLE " + TABLENAME;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(nameof(Arzneimitteldaten) , "Exception bei " + "TRUNCATE TABLE:", e);
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// erzeugt die Arzneimitteldatenbank und die enthaltende Tabelle, wenn es nicht vorhanden ist
        /// </summary>
        public static void InitialisiereArzneimitteldatenbank()
        {
            // Datenbank erzeugen, wenn notwendig
            if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
            {
                // Wir brauchen für neu gerechnete Datenbanken die andere Sortierung!
                DBWork.CreateDatabase(CATALOGNAME, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(CATALOGNAME));
            }

            // Tabelle erzeugen, wenn notwendig!
            if (!DBWork.isTableExistingInCatalog(TABLENAME, CATALOGNAME))
            {
                CreateTable();
            }
        }

        /// <summary>
        /// Nimmt alle Arzneimitteldatensaetze in die ARZNEI..Arzneidaten - Tabelle auf
        /// </summary>
        public void insertIntoDB()
        {
            log.info(this, "Einfügen der Arzneimittendatensätz in die Datenbank ...");
            SqlConnection conn = null;
            SqlCommand cmd = null;

            int recordCount = 0;
            int execCount = 0;

            try
            {
                conn = DBWork.getConnectionForCatalogARZNEI();
                cmd = conn.CreateCommand();
                conn.Open();

                foreach (var pzn in distinctePZNs)
                {
                    // Counted once per PZN and once per record, so this log value is higher than
                    // the actual number of inserted records.
                    recordCount++;
                    Arzneimitteldatensatz[] datensaetze = getArzneimitteldatensatze(pzn);

                    StringBuilder myCmdText = new StringBuilder();
                    // All stored rows for the PZN are deleted and the complete set from this
                    // import is written in one batch. This batch runs without a transaction, so if
                    // one insert fails, the rows already deleted stay gone.
                    myCmdText.AppendLine("DELETE FROM Arzneidaten WHERE PZN = " + pzn);

                    foreach (Arzneimitteldatensatz datensatz in datensaetze)
                    {
                        myCmdText.AppendLine(datensatz.getSQLInsertStatement());
                        recordCount++;
                    }

                    execCount++;

                    cmd.CommandText = myCmdText.ToString();
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }

                log.info(this, "Anzahl Arzneidatensätze: " + anzahlArzneiDatensaetze);
                log.info(this, "Verarbeitete Arzneidatensätze: " + recordCount);
                log.info(this, "Anzahl SQL-Cmds: " + execCount);
            }
            catch (Exception e)
            {
                log.error(this, "Exception bei Methode: insertIntoDB() bei Datensatz: " + recordCount + "\n"
                    + "SQL-Stm.:\n" + cmd.CommandText + "\n\n", e);
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Holt den Arzneimitteldatensatz für die PZN und Abgabedatum aus den in memory-gehaltenen
        /// Arzneimitteldaten
        /// </summary>
        /// <param name="pzn"></param>
        /// <param name="abgabedatum"></param>
        /// <returns></returns>
        public Arzneimitteldatensatz getArzneimitteldatensatzForPZNandAbgabedatum(long pzn, int abgabedatum)
        {
            foreach (Arzneimitteldatensatz arzneimitteldatensatz in this.arzneimitteldatenAL)
            {
                if (arzneimitteldatensatz.Pzn == pzn)
                {
                    // Both bounds are inclusive. The first matching record in file order is
                    // returned.
                    if (abgabedatum >= arzneimitteldatensatz.Gueltig && abgabedatum <= arzneimitteldatensatz.UnGueltig)
                    {
                        return arzneimitteldatensatz;
                    }
                }
            }

            // muss ein Hilfsmittel sein:
            if (pzn > Arzneimitteldatensatz.MAX_ARZNEIMITTEL_PZN)
            {
                return Arzneimitteldatensatz.getArzneimitteldatensatzForHilfsmittelNr(pzn);
            }

            string msg = "Vermutlich Hilfsmittel: Kein Arzneimitteldatensatz vorhanden für PZN: "
                                + "'" + pzn + "' zum Abgabedatum: '" + abgabedatum;
            Log.getInstance().info(this, msg);
            return Arzneimitteldatensatz.getArzneimitteldatensatzForHilfsmittelNr(pzn);
        }

        public System.Collections.ArrayList getArrayOfArzneimitteldatensaetze()
        {
            return this.arzneimitteldatenAL;
        }

        public Arzneimitteldatensatz[] getArzneimitteldatensatze(long pzn)
        {
            List<Arzneimitteldatensatz> results = new List<Arzneimitteldatensatz>();

            foreach (Arzneimitteldatensatz arzneimitteldatensatz in this.arzneimitteldatenAL)
            {
                if (arzneimitteldatensatz.Pzn == pzn)
                {
                    results.Add(arzneimitteldatensatz);
                }
            }

            // Only an empty result falls back to the aid lookup, which always returns exactly one
            // record.
            if (results.Count > 0)
            {
                return results.ToArray();
            }
            else if (pzn > Arzneimitteldatensatz.MAX_ARZNEIMITTEL_PZN)
            {
                // muss ein Hilfsmittel sein:
                return new Arzneimitteldatensatz[] { Arzneimitteldatensatz.getArzneimitteldatensatzForHilfsmittelNr(pzn) };
            }

            string msg = "Vermutlich Hilfsmittel: Kein Arzneimitteldatensatz vorhanden für PZN: "
                                + "'" + pzn + "'";
            Log.getInstance().info(this, msg);
            return new Arzneimitteldatensatz[] { Arzneimitteldatensatz.getArzneimitteldatensatzForHilfsmittelNr(pzn) };
        }

        public static string getCatalogName()
        {
            return CATALOGNAME;
        }

        public static string getTabellenName()
        {
            return TABLENAME;
        }

        public static string getCatalogTabellenName()
        {
            return CATALOGNAME + ".." + TABLENAME;
        }

        private static void CreateTable()
        {
            try {
                Log.getInstance().info(nameof(Arzneimitteldaten), "Erzeuge neue Tabelle " + Arzneimitteldaten.getCatalogTabellenName() + " ...");
                DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.Arzneidaten, CATALOGNAME);
                Log.getInstance().info(nameof(Arzneimitteldaten), Arzneimitteldaten.getCatalogTabellenName() + " erfolgreich erzeugt!");
            } 
            catch (System.Exception e)
            {
                Log.getInstance().error(nameof(Arzneimitteldaten), "Exception beim Erzeugen der neue Tabelle: '" + getCatalogTabellenName() + "'\n\n", e);
                throw;
            }
        }
    }
}
