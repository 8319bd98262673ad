/*
 * Loads the assistive-device catalogue from a zipped text file into the ARZNEI..Hilfsmitteldaten
 * table and reads it back as Hilfsmitteldatensatz records. FillTableHilfsmitteldaten first calls
 * CreateTable so the database and table exist. It then compares the date in the file's first line
 * with the caller's stored date and, if the file is newer or the load is forced, runs one SQL
 * script of TRUNCATE plus INSERT statements. getFromDB and getAllFromDBWhereLfdNrGleichNull each
 * open their own connection and map rows to records. getFromCacheNeverNull puts a static
 * dictionary in front of getFromDB, and clearCache empties that dictionary after the table
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;
using de.bradefen.commonlib.Properties;
using De.BradeFen.CryptoLib;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Holds only static members; the instances created by the public constructor carry no state.
    /// </summary>
    public class Hilfsmitteldaten
    {
        public const string TABLENAME = "Hilfsmitteldaten";
        public const string CATALOGNAME = "ARZNEI";
        
        public Hilfsmitteldaten()
        {
  
        }

        public static string getCatalogName()
        {
            return CATALOGNAME;
        }

        public static string getTabellenName()
        {
            return TABLENAME;
        }

        /// <summary>
        /// The empty middle part of the three-part SQL Server name selects the default schema,
        /// giving "ARZNEI..Hilfsmitteldaten".
        /// </summary>
        public static string getCatalogTabellenName()
        {
            return CATALOGNAME + ".." + TABLENAME;
        }

        // string pathFilename: Pfad und Dateiname der Quelle, z.B. "C:\\temp\hbkd.zip"
        // isForce = true, wenn der Datenbestand immer neu eingelesen werden soll
        // return: Einlesedatum der Datei von max. 8-stelligen Format
        //         YYYYMMDD, wie in der Datei in der Zeile "#JJJJMMTT" angegeben.
        //         Beispiel: #20101208 
        public static int FillTableHilfsmitteldaten(int istStandYYYYMMDD, string pathFilename, bool isForce)
        {
            // Runs before the date check, so the creation script is executed even when the data
            // later turns out to be current.
            CreateTable();

            int quellYYYYMMDD = 0; // Datum der Quell-Datei, in der die Zahlen mit Zentrierzeichen # stehen	        

            try
            {    
                Log.getInstance().info("Hersteller","Starte füllen der Tabelle: " + getCatalogTabellenName());

                System.Text.StringBuilder strB = new StringBuilder();
                // The TRUNCATE is only collected here, not executed; it runs together with the
                // inserts, or not at all when no row was read.
                strB.Append("TRUNCATE TABLE " + getCatalogTabellenName() + "\nGO\n");
                    
                char[] charSeperators = new char[] { '\n' };

                Log.getInstance().info(TABLENAME, "UnZip HiMiDaten.zip ...");
                // Splits on '\n' only, so lines from a file with CRLF endings keep a trailing
                // '\r'; the blank-line test below trims before comparing.
                string[] subs = De.BradeFen.CryptoLib.Tools.UnZipAsStringDataDefault(pathFilename).Split(charSeperators, Int32.MaxValue);

                Log.getInstance().info(TABLENAME, "Build SQL-Statements ...");

                // i counts the INSERT statements, x counts every line including headers and
                // blanks.
                int i = 0, x = 0;

                foreach (string row in subs)
                {
                    x++;
                    if (x == 1)
                    {
                        // Example: "#20101208" becomes "20101208" and then 20101208. A first line
                        // shorter than eight characters after removing '#' makes Substring throw,
                        // which is logged and rethrown below.
                        quellYYYYMMDD = Convert.ToInt32(row.Trim().Replace("#", "").Substring(0, 8));
                        
                        // Example: with istStandYYYYMMDD 20101208 and a file dated 20101208, the
                        // load stops unless isForce is true; a file dated 20110101 is loaded.
                        if (quellYYYYMMDD > istStandYYYYMMDD || isForce)
                        { /* >>> mache weiter >>> */ }
                        else
                        {
                            Log.getInstance().info(TABLENAME, "Der Hilfsmittel Datenbestand ist aktuell!");
                            // Leaves i at 0, so the method returns 0 rather than the file date and
                            // executes nothing.
                            break;
                        }
                    }
                    else
                    {
                        // Skips further '#' header lines and empty lines so they do not become
                        // INSERT statements.
                        if (row.StartsWith("#") || row.Trim().Equals(""))
                        { continue;}

                        i++;
                        // Each data line is taken verbatim as the rest of the VALUES clause, so
                        // the line must already hold the closing parenthesis and quoted values.
                        strB.AppendLine("INSERT INTO arznei..Hilfsmitteldaten VALUES (" + row);
                        // Ends a batch after every 100 inserts. Example: 250 rows give batches
                        // after rows 100 and 200, and the final GO closes the last 50.
                        if ((i % 100) == 0)
                        { strB.Append("\nGO\n"); }
                    }
                } // ende foreach

                strB.Append("\nGO\n");

                // When no data line was read, the script, including its TRUNCATE, is discarded and
                // the existing table content stays.
                if (i > 0)
                {
                    Log.getInstance().info(TABLENAME, "Execute Insert für " + i + " Datensätze ...");
                    DBWork.executeSQLScript(strB.ToString(), CATALOGNAME);
                    Log.getInstance().info(TABLENAME, "Füllen der Tabelle " + getCatalogTabellenName() + " erfolgreich abgeschlossen.");
                    return quellYYYYMMDD;
                }
                else
                {
                    Log.getInstance().info(TABLENAME, "Es wurden KEINE Hilfsmitteldaten gelesen!");
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception beim Methode: FillTableHilfsmitteldaten()", ex);
                // Any failure is logged and rethrown, so callers must handle it; the stored date
                // should only be updated from a successful return.
                throw;
            }


        }
        

        public static void CreateTable()
        {
            try
            {                
                // Creates the ARZNEI database with a collation-related ALTER statement from the
                // global configuration if it does not exist yet.
                if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
                {
                    DBWork.CreateDatabase(CATALOGNAME, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(CATALOGNAME));
                }

                Log.getInstance().info(TABLENAME, "Erzeuge neue Tabelle " + getCatalogTabellenName() + " ...");
                DBWork.executeSQLScript(Resources.Hilfsmittel_Create, CATALOGNAME);
                Log.getInstance().info(TABLENAME, getCatalogTabellenName() + " erfolgreich erzeugt!");
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception beim Erzeugen der neue Tabelle: '" + getCatalogTabellenName() + "'\n\n", ex);
                throw;
            }
        }


        /// <summary>
        /// Cache für die Hilfsmittel, dient dazu nicht immer wieder neue Hilfsmittel aus der
        /// DB lesen zu müssen
        /// </summary>
        private static Dictionary<string, Hilfsmitteldatensatz> dicOfHilfsmitteldatensaetze = new Dictionary<string, Hilfsmitteldatensatz>();

        /// <summary>
        /// holt ein Hilfsmittel aus der DB
        /// </summary>
        /// <param name="himiNr">Hilfsmittelnummer</param>
        /// <returns>List<Hilfsmitteldatensatz></returns>
        public static List<Hilfsmitteldatensatz> getFromDB(string himiNr)
        {
            List<Hilfsmitteldatensatz> dbObject = new List<Hilfsmitteldatensatz>();
            SqlConnection sqlConnection = null;
            SqlCommand sqlSelectCommand = null;
            SqlDataReader sqlReader = null;
            try
            {
                // Opens a fresh connection per call; nothing is shared with other calls.
                sqlConnection = DBWork.getConnectionForCatalogARZNEI();
                sqlSelectCommand = sqlConnection.CreateCommand();

                sqlConnection.Open();

                sqlSelectCommand.CommandText = "SELECT * FROM Hilfsmitteldaten WHERE HimiNr = @HimiNr";
                sqlSelectCommand.Prepare();
                // The number is passed as a VarChar(10) parameter, matching the ten-digit keys
                // built by getFromCacheNeverNull.
                sqlSelectCommand.Parameters.Add("@HimiNr", System.Data.SqlDbType.VarChar, 10);
                sqlSelectCommand.Parameters["@HimiNr"].Value = himiNr;
                
                sqlReader = sqlSelectCommand.ExecuteReader();

                // Column ordinals are looked up once before the loop instead of per row.
                int ord_hiMiNr = sqlReader.GetOrdinal("HiMiNr");
                int ord_lfdNr = sqlReader.GetOrdinal("LfdNr");
                int ord_art = sqlReader.GetOrdinal("Art");
                int ord_hersteller = sqlReader.GetOrdinal("Hersteller");
                int ord_artikelname = sqlReader.GetOrdinal("Artikelname");

                while (sqlReader.Read())
                {

                    // A NULL in any of these columns makes GetString or GetInt32 throw; the
                    // exception is logged and rethrown.
                    Hilfsmitteldatensatz item = new Hilfsmitteldatensatz(
                         sqlReader.GetString(ord_hiMiNr)
                        , sqlReader.GetInt32(ord_lfdNr)
                        , sqlReader.GetString(ord_art)
                        , sqlReader.GetString(ord_hersteller)
                        , sqlReader.GetString(ord_artikelname));

                    dbObject.Add(item);
                }

                return dbObject;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME , "Exception bei Methode: List<Hilfsmitteldatensatz>.getFromDB():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // Closes the reader before the connection; runs on both the return and the
                // exception path.
                if (sqlReader != null) { sqlReader.Close(); sqlReader.Dispose(); }
                if (sqlConnection != null) { sqlConnection.Close(); sqlConnection.Dispose(); }
            }
        }


        /// <summary>
        /// holt eine Hilfsmitteldatensatz aus dem Cache und danach ggf. aus der DB
        /// sollte es immer was holen
        /// </summary>
        /// <returns>Hilfsmitteldatensatz</returns>
        public static Hilfsmitteldatensatz getFromCacheNeverNull(long himiNr)
        {
            Hilfsmitteldatensatz hilfsmitteldatensatzObj = null;
            // erst versuchen aus dem Cache
            dicOfHilfsmitteldatensaetze.TryGetValue(himiNr.ToString("D10"), out hilfsmitteldatensatzObj);

            // Only a cache miss leads to a database query.
            if (hilfsmitteldatensatzObj == null)
            {
                // Example: himiNr 123 becomes "0000000123", and 5512345678 stays "5512345678"; the
                // same ten-digit form is the cache key.
                List<Hilfsmitteldatensatz> datensaetze = getFromDB(himiNr.ToString("D10"));

                switch (datensaetze.Count)
                {
                    // Returns a placeholder carrying the padded number and an "unknown" text; it
                    // is not cached, so the next call queries the database again.
                    case 0:
                        // wenn es zu der Hilfsmittelnummer keine Einträgt in der DB gibt
                        hilfsmitteldatensatzObj = new Hilfsmitteldatensatz(himiNr.ToString("D10") , 0, "", "", "unbek. Hilfsmittel-Nr. " + himiNr.ToString("D10"));
                        break;
                    // Only an unambiguous single hit is cached, so later calls for the same number
                    // skip the database until clearCache runs.
                    case 1:
                        // Eintrag gefunden
                        hilfsmitteldatensatzObj = datensaetze[0];
                        dicOfHilfsmitteldatensaetze.Add(himiNr.ToString("D10"), hilfsmitteldatensatzObj);
                        break;
                    // Two or more rows, for example a main article and its supplementary articles,
                    // produce an uncached placeholder whose name lists every article name.
                    default:
                        // mehr als ein Eintrag -> mache sowas wie 'mehr als eine Hilfsmittelnummer für Eintrage xxxx in DB'
                        StringBuilder stB = new StringBuilder();

                        foreach (var item in datensaetze)
                        {
                            stB.Append(item.ArtkelName + "\r\n");
                        }
                        hilfsmitteldatensatzObj = new Hilfsmitteldatensatz(himiNr.ToString("D10"), 0, "", "", "mehrdeutige Hilfsmittel-Nr. " + stB.ToString());
                        break;
                }
            }

            // Never returns null: each branch assigns an object.
            return hilfsmitteldatensatzObj;
        }

        /// <summary>
        /// leert den Cache.
        /// Falls Hilfsmitteldatensatz in der DB geändert oder neue hinzugefügt wurden
        /// muss dieses Methode aufgerufen werden.
        /// </summary>
        public static void clearCache()
        {
            // Cleared entries are reloaded one by one by getFromCacheNeverNull on their next
            // request.
            dicOfHilfsmitteldatensaetze.Clear();
        }

        /// <summary>
        /// holt nur Hauptartikel aus der DB (LfdNr = 0)
        /// </summary>
        /// <returns>List<Hilfsmitteldatensatz></returns>
        public static List<Hilfsmitteldatensatz> getAllFromDBWhereLfdNrGleichNull()
        {
            List<Hilfsmitteldatensatz> dbObject = new List<Hilfsmitteldatensatz>();
            SqlConnection sqlConnection = null;
            SqlCommand sqlSelectCommand = null;
            SqlDataReader sqlReader = null;
            try
            {
                sqlConnection = DBWork.getConnectionForCatalogARZNEI();
                sqlSelectCommand = sqlConnection.CreateCommand();

                sqlConnection.Open();

                // LfdNr 0 marks the main article of each bundle, so the result holds one record
                // per main article and bypasses the cache.
                sqlSelectCommand.CommandText = "SELECT * FROM Hilfsmitteldaten WHERE LfdNr = 0";
                sqlSelectCommand.Prepare();
                
                sqlReader = sqlSelectCommand.ExecuteReader();

                // Same column mapping as getFromDB; a change to the table layout must be applied
                // to both methods.
                int ord_hiMiNr = sqlReader.GetOrdinal("HiMiNr");
                int ord_lfdNr = sqlReader.GetOrdinal("LfdNr");
                int ord_art = sqlReader.GetOrdinal("Art");
                int ord_hersteller = sqlReader.GetOrdinal("Hersteller");
                int ord_artikelname = sqlReader.GetOrdinal("Artikelname");

                while (sqlReader.Read())
                {

                    Hilfsmitteldatensatz item = new Hilfsmitteldatensatz(
                         sqlReader.GetString(ord_hiMiNr)
                        , sqlReader.GetInt32(ord_lfdNr)
                        , sqlReader.GetString(ord_art)
                        , sqlReader.GetString(ord_hersteller)
                        , sqlReader.GetString(ord_artikelname));

                    dbObject.Add(item);
                }

                return dbObject;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: List<Hilfsmitteldatensatz>.getAllFromDB():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sqlReader != null) { sqlReader.Close(); sqlReader.Dispose(); }
                if (sqlConnection != null) { sqlConnection.Close(); sqlConnection.Dispose(); }
            }
        }
    }
}
