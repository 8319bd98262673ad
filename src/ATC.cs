/*
 * Loads the ARZNEI ATC table once into a static map keyed by the full ATC code, and answers
 * lookups by code as well as a list of active substances grouped by their level-5 name.
 * getInstance creates the single instance lazily, and its constructor does the database read, so
 * every lookup sees the map filled by that first call. The static CreateTable and FillTableATC
 * maintain the table itself. FillTableATC runs CreateTable first, then turns a zipped text file
 * into one TRUNCATE plus batched INSERT script, and runs it only when the file's header date is
 * newer than the given stand or isForce is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using De.BradeFen.CryptoLib;
using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib.Exceptions;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects {
    public class ATC {

        public const string TABLENAME = "ATC";
        public const string CATALOGNAME = "ARZNEI";

        private static ATC atc = null;

        /// <summary>
        /// Shared by every lookup; keys are the five level codes concatenated, and each value holds
        /// one level object per code and name column pair.
        /// </summary>
        private static Dictionary<String, ATCDatensatz> atcDatenDIC = new Dictionary<String, ATCDatensatz>();

        public static string getCatalogName() {
            return CATALOGNAME;
        }

        public static String getTabellenName() {
            return TABLENAME;
        }

        public static String getCatalogTabellenName() {
            return CATALOGNAME + "..ATC";
        }


        public static ATC getInstance() {
            if (atc == null) {
                atc = new ATC();
            }
            return atc;
        }

        private ATC() {
            readATCfromDB();
        }

        /// <summary>
        /// Reads all rows in one pass. As a key example, level codes A, 10, B, A and 02 concatenate
        /// to A10BA02, the seven-character form getWirkstoff requires. GetString throws on a NULL
        /// cell, so every code and name column must be filled.
        /// </summary>
        private void readATCfromDB() {
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataReader reader = null;

            try {
                connection = DBWork.getConnectionForCatalogARZNEI();
                command = connection.CreateCommand();
                connection.Open();

                command.CommandText = "SELECT ATC1, ATC2, ATC3, ATC4, ATC5, BEZ1, BEZ2, BEZ3, BEZ4, BEZ5 FROM ATC";
                command.Prepare();
                reader = command.ExecuteReader();
                int col_atc1 = reader.GetOrdinal("ATC1");
                int col_atc2 = reader.GetOrdinal("ATC2");
                int col_atc3 = reader.GetOrdinal("ATC3");
                int col_atc4 = reader.GetOrdinal("ATC4");
                int col_atc5 = reader.GetOrdinal("ATC5");
                int col_bez1 = reader.GetOrdinal("BEZ1");
                int col_bez2 = reader.GetOrdinal("BEZ2");
                int col_bez3 = reader.GetOrdinal("BEZ3");
                int col_bez4 = reader.GetOrdinal("BEZ4");
                int col_bez5 = reader.GetOrdinal("BEZ5");

                while (reader.Read()) {
                    String atccode = reader.GetString(col_atc1) +
                                           reader.GetString(col_atc2) +
                                           reader.GetString(col_atc3) +
                                           reader.GetString(col_atc4) +
                                           reader.GetString(col_atc5);
                    ATC1 x1 = new ATC1(reader.GetString(col_atc1), reader.GetString(col_bez1));
                    ATC2 x2 = new ATC2(reader.GetString(col_atc2), reader.GetString(col_bez2));
                    ATC3 x3 = new ATC3(reader.GetString(col_atc3), reader.GetString(col_bez3));
                    ATC4 x4 = new ATC4(reader.GetString(col_atc4), reader.GetString(col_bez4));
                    ATC5 x5 = new ATC5(reader.GetString(col_atc5), reader.GetString(col_bez5));

                    // Dictionary.Add throws ArgumentException when two rows give the same
                    // concatenated code; the finally block still closes reader and connection
                    // before the exception leaves the constructor.
                    atcDatenDIC.Add(atccode, new ATCDatensatz(x1, x2, x3, x4, x5));
                }
                Console.WriteLine("Counter: "+atcDatenDIC.Count);
            } finally {
                if (reader != null) {
                    reader.Close();
                }
                if (connection != null) {
                    connection.Close();
                    connection.Dispose();
                }
            }

        }

        /// <summary>
        /// Skips records whose level-5 code is empty and merges records that share a level-5 name.
        /// For example, codes X1 and X2 both named N yield one Wirkstoff N, created with X1, with
        /// X2 then added via addAtcCode.
        /// </summary>
        public List<Wirkstoff> getWirkstoffListe() {
            List<Wirkstoff> wlist = new List<Wirkstoff>();
            Dictionary<string, Wirkstoff> wdic = new Dictionary<string,Wirkstoff>();//istGruppiert zu erkennen

            foreach(ATCDatensatz atcdat in atcDatenDIC.Values) {
                ATC5 wstof = atcdat.Atc5;
                if(!wstof.isEmpty()){
                    Wirkstoff w = null;
                    if (wdic.TryGetValue(wstof.Bezeichnung, out w)) {
                        w.addAtcCode(atcdat.ATCCode);
                    } else {
                        w = new Wirkstoff(wstof.Bezeichnung, atcdat.ATCCode);
                        wdic.Add(wstof.Bezeichnung, w);
                        wlist.Add(w);
                    }
                }
            }
            return wlist;
        }

        /// <summary>
        /// Never returns null: an unknown code yields ATCDatensatz.getLeerDatensatz() instead. A
        /// null atcCode makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public ATCDatensatz getATCDatensatz(String atcCode) {
            ATCDatensatz atcDat = null;            
            atcDatenDIC.TryGetValue(atcCode, out atcDat);
            if (atcDat == null) {
                return ATCDatensatz.getLeerDatensatz();
            }
            return atcDat;
        }

        /// <summary>
        /// Only a seven-character code reaches the map; any other length gives a new ATC5 with
        /// empty code and name, whose isEmpty is true. A null code throws at the Length check.
        /// </summary>
        public ATC5 getWirkstoff(String atcCode){
            if (atcCode.Length != 7) {
                //Keinen ATC5 gefunden
                return new ATC5("", "");
            }
            return getATCDatensatz(atcCode).Atc5;
        }

        /// <summary>
        /// Erzeugt die Tabelle der Klartexte neu in arznei..ATC
        /// </summary>
        public static void CreateTable() {
            // Creates the ARZNEI database first if it is absent, using the statement
            // GlobalKonfiguration supplies, then runs the embedded ATC resource script. Failures
            // are logged and rethrown with throw;, which keeps the stack trace.
            Log log = Log.getInstance();
            try {
                //Checke ob die DB ARZNEI existing ist!
                if (!DBCoreLib.DBWork.isDatabaseCatalogExisting(ATC.CATALOGNAME))
                {
                    DBCoreLib.DBWork.CreateDatabase(ATC.CATALOGNAME,GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(ATC.CATALOGNAME));
                }
                log.info(TABLENAME, "Erzeuge neue Tabelle " + getCatalogTabellenName() + " ...");
                DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.ATC, ATC.CATALOGNAME);
                log.info(TABLENAME, getCatalogTabellenName() + " erfolgreich erzeugt!");
            } catch (Exception e) {
                log.error(TABLENAME, "Exception beim Erzeugen der neue Tabelle: '" + getCatalogTabellenName() + "'\n\n", e);
                throw;
            }
        }

        /// <summary>
        /// Liest die Datei ATC.zip und befüllt die Tabelle ATC in der Datenbank ARZNEI
        /// </summary>
        /// <param name="istStandYYYYMMDD">aktuelles Datum im Format YYYYMMDD</param>
        /// <param name="pathFilename">Pfad und Dateiname der transportierten ATC.zip</param>
        /// <param name="isForce">Immer DB-Update ausführen</param>
        public static int FillTableATC(int istStandYYYYMMDD, String pathFilename, bool isForce) {
            // Runs before the header date is read, so the resource script executes on every call.
            CreateTable();

            int checkDatum = 0;
            Log log = Log.getInstance();
            try {
                log.info(TABLENAME, "Starte füllen der Tabelle: " + getCatalogTabellenName());
                StringBuilder sql = new StringBuilder();
                // The script empties the table first; GO lines divide the text into batches for
                // DBWork.executeSQLScript.
                sql.Append("TRUNCATE TABLE " + getCatalogTabellenName() + "\nGO\n");
                char[] lineSeparator = new char[] { '\n' };

                log.info(TABLENAME, "UnZip ATC.zip ...");
                String[] atcData = De.BradeFen.CryptoLib.Tools.UnZipAsStringDataDefault(pathFilename).Split(lineSeparator, Int32.MaxValue);

                log.info(TABLENAME, "Build SQL-Statements ...");
                int counterDaten = 0;
                int counterZeile = 0;
                foreach (String zeile in atcData) {
                    counterZeile++;
                    // '#' signs are stripped after trimming, and the first eight characters are
                    // parsed. A newer header, or isForce, continues to the data lines. An equal or
                    // older header breaks out with counterDaten at 0, so nothing runs and 0 is
                    // returned. A short or non-numeric header throws, is logged below and is
                    // rethrown.
                    if (counterZeile == 1) {//Der ATC-Stand (YYYYMMDD) ist in der ersten Zeile
                        //Speziell aufgebautes Datumsheader (Pos.1-8)
                        checkDatum = Convert.ToInt32(zeile.Trim().Replace("#", "").Substring(0, 8));
                        if (checkDatum > istStandYYYYMMDD || isForce) {
                            continue;
                        }
                        //Kein Update!
                        log.info(TABLENAME, "Der ATC Datenbestand ist aktuell!");
                        break;
                    }
                    // Lines starting with '#' and blank lines are skipped. Each data line is
                    // appended verbatim after the VALUES opening parenthesis, so the line must
                    // itself hold the values and the closing parenthesis.
                    if (!zeile.StartsWith("#") && !zeile.Trim().Equals("")) {
                        counterDaten++;
                        sql.Append("INSERT INTO arznei..ATC VALUES (" + zeile);

                        // A GO after every hundredth INSERT caps each batch at 100 rows: 250 data
                        // lines give batches of 100, 100 and 50, the last one closed by the GO
                        // after the loop.
                        if ((counterDaten % 100) == 0) {
                            sql.Append("\nGO\n");
                        }
                    }
                }//foreach-Satz
                sql.Append("\nGO\n");

                // The header date is returned only when at least one INSERT was built and
                // executed; otherwise the script, TRUNCATE included, never runs and the result is
                // 0.
                if (counterDaten > 0) {
                    log.info(TABLENAME, "Execute Insert für " + counterDaten + " Datensätze ...");
                    DBWork.executeSQLScript(sql.ToString(), ATC.CATALOGNAME);
                    log.info(TABLENAME, "Füllen der Tabelle " + getCatalogTabellenName() + " erfolgreich abgeschlossen.");
                    return checkDatum;
                }
                log.info(TABLENAME, "Es wurden KEINE ATCdaten gelesen!");
                return 0;
            } catch (Exception e) {
                log.error(TABLENAME, "Exception beim Methode: FillTableATC()", e);
                throw;
            }
        }


    }//end ATC
}
