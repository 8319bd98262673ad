/*
 * Turns one pharmacy's monthly upload of semicolon-separated UTF-8 text into ImportInfoDatensatz
 * rows and stores them in the ImportInfo table of a per-year catalog named APO plus the four-digit
 * year. The ImportInfoDaten constructor parses every data line at once, so a single malformed line
 * makes the whole object fail. insertIntoDB makes sure the catalog and table exist, removes this
 * pharmacy's rows for the month and inserts the new ones in batches. The static DeleteFromDB,
 * DeleteJahrFromDB and isEmpty use the same catalog naming without needing parsed data. Periods
 * arrive as JJJJMM and are stored as two-digit-year JJMM by subtracting 200000.
 */
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Wrapper-Klasse für die ImportInfoDaten (eingegangene Abrechnungsdaten)
    /// </summary>
    public class ImportInfoDaten
    {
        /// <summary>
        /// Separator placed between the batched INSERT statements in insertIntoDB.
        /// </summary>
        private const String NEWLINE = "\n";         // Unix
        /// <summary>
        /// Shared by every SQL text here and by ImportInfoDatensatz.getSQLInsertStatement; the IF
        /// EXISTS guards in the delete methods compare against the literal 'ImportInfo', so both
        /// must change together.
        /// </summary>
        public const String TABLENAME = "ImportInfo";

        /// <summary>
        /// Pharmacy IK and period (JJJJMM, e.g. 202403) are fixed at construction; they select the
        /// catalog and the rows that deleteFromDB removes.
        /// </summary>
        private readonly int apoIK;
        private readonly int jjjjmm;
        /// <summary>
        /// Parsed rows in input order; only the constructor fills this list.
        /// </summary>
        List<ImportInfoDatensatz> importInfoDatensaetze = new List<ImportInfoDatensatz>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ImportInfoDaten(int apoIK, int jjjjmm, byte[] csvByteData)
        {
            this.apoIK = apoIK;
            this.jjjjmm = jjjjmm;

            char[] trennzeichen = { '\n' };
            // The bytes are decoded as UTF-8 and split on LF only; the Trim below removes a
            // trailing CR, so CRLF input parses the same way.
            String[] csvString = Encoding.UTF8.GetString(csvByteData).Split(trennzeichen);
            int lineCount = 0;
            foreach (String s in csvString)
            {
                String str = s.Trim();
                // Lines starting with '#' and blank lines are skipped; every other line must be a
                // complete record.
                if (str.StartsWith("#") || str.Equals("")) continue;
                lineCount++;
                // ImportInfoDatensatz throws UngueltigeImportInfoDateiException for a wrong column
                // count or a period before 200801, and Convert throws for non-numeric fields;
                // nothing catches these here, so construction fails as a whole.
                ImportInfoDatensatz ir = new ImportInfoDatensatz(str, jjjjmm);
                importInfoDatensaetze.Add(ir);
            }
        }

        /// <summary>
        /// ApoIK zurückgeben.
        /// </summary>
        public int getApoIK()
        { return apoIK; }

        /// <summary>
        /// returns the actual Jahr (JJJJ).
        /// </summary>
        public int getJJJJ()
        { return (jjjjmm / 100); }

        /// <summary>
        /// returns actual Monat + Jahr (JJMM).
        /// </summary>
        public int getJJMM()
        { return (jjjjmm - 200000); }

        /// <summary>
        /// returns actual Jahr + Monat (JJJJMM).
        /// </summary>
        public int getJJJJMM()
        { return jjjjmm; }

        /// <summary>
        /// One catalog per calendar year, e.g. jjjjmm 202403 gives 202403 / 100 = 2024 and the
        /// catalog APO2024.
        /// </summary>
        public String getCatalogName()
        {
            return "APO" + getJJJJ().ToString();
        }
        public String getTabellenName()
        {
            return TABLENAME;
        }
        /// <summary>
        /// Three-part name using the default schema, e.g. APO2024..ImportInfo, which appears in log
        /// messages.
        /// </summary>
        public String getCatalogTabellenName()
        {
            return getCatalogName() + ".." + TABLENAME;
        }

        public int getAnzahlDatensaetze()
        {
            return importInfoDatensaetze.Count;
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by a caller affect what insertIntoDB
        /// writes.
        /// </summary>
        public List<ImportInfoDatensatz> getImportInfoDatensaetzeAsList()
        {
            return importInfoDatensaetze;
        }

        public void deleteFromDB()
        {
            // The month is passed as JJMM, e.g. 202403 becomes 2403, and DeleteFromDB derives the
            // catalog year back from it.
            DeleteFromDB(apoIK, getJJMM());
        }

        /// <summary>
        /// Counts all rows of ImportInfo in the year's catalog, across every pharmacy and month,
        /// and returns true when there are none; unlike the delete methods it does not check that
        /// the catalog or table exists first.
        /// </summary>
        public static Boolean isEmpty(int jjjj)
        {
            SqlConnection Conn = null;
            SqlCommand Command = null;
            try
            {
                Conn = DBWork.getConnectionForCatalogAPO(jjjj);
                Command = Conn.CreateCommand();
                Conn.Open();
                Command.CommandText = "SELECT COUNT(*) AS Anzahl FROM  " + TABLENAME;
                Command.Prepare();

                // ExecuteScalar yields the single COUNT(*) value, which Convert turns into an int.
                Int32 anzahl = Convert.ToInt32(Command.ExecuteScalar());
                return (anzahl < 1);
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Close();
                    Conn.Dispose();
                }
            }
        }

        public static void DeleteFromDB(int apoIK, int jjmm)
        {
            // The year is rebuilt from the two-digit-year period, e.g. 2403 + 200000 = 202403, and
            // 202403 / 100 = 2024, which selects catalog APO2024.
            int jjjj = ((jjmm + 200000) / 100);
            // Without a catalog for that year there is nothing to delete, so the method returns
            // without opening a connection.
            if (!DBWork.isDatabaseCatalogExisting("APO" + jjjj)) return;

            SqlConnection Conn = null;
            Log.getInstance().debug(nameof(ImportInfoDaten), "Lösche ImportInfo von ApoIK: '" + apoIK.ToString() + "' im Zeitraum: '" + jjmm.ToString() + "'");
            try
            {
                Conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogAPO(jjjj);
                Conn.Open();
                SqlCommand Command = Conn.CreateCommand();
                // The guard checks for a user table (type 'U') named ImportInfo, so a catalog
                // without the table causes no error and nothing is deleted.
                Command.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ImportInfo' AND type = 'U')\n";
                Command.CommandText += "   DELETE FROM " + TABLENAME + " WHERE FilialApothekenIK = @filialApothekenIK AND JJMM = @jjmm";
                Command.Parameters.Add("@filialApothekenIK", System.Data.SqlDbType.Int);
                // JJMM is sent as SmallInt; two-digit-year periods such as 2403 fit well inside
                // its range.
                Command.Parameters.Add("@jjmm", System.Data.SqlDbType.SmallInt);
                Command.Parameters["@filialApothekenIK"].Value = apoIK;
                Command.Parameters["@jjmm"].Value = jjmm;
                Command.Prepare();
                // ExecuteNonQuery reports the number of deleted rows, which is used only for the
                // log.
                Int32 count = Command.ExecuteNonQuery();
                Log.getInstance().debug(nameof(ImportInfoDaten), "Es wurden '" + count.ToString() + "' Datensätze für FilialApothekenIK: '" + apoIK.ToString() + "' im Zeitraum: '" + jjmm.ToString() + "' erfolgreich gelöscht!");
            }
            catch (Exception e)
            {
                Log.getInstance().error(nameof(ImportInfoDaten), "Exception bei Methode: DeleteFromDB():\n\n" + e.ToString());
                // The error is logged with the full exception and rethrown unchanged; the finally
                // block still closes the connection.
                throw;
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Close();
                    Conn.Dispose();
                }
            }
        }

        public static void DeleteJahrFromDB(int apoIK, int jjjj)
        {
            // Unlike DeleteFromDB there is no JJMM filter: every row of this pharmacy in the given
            // year's APO catalog is removed, whatever month it belongs to.
            if (!DBWork.isDatabaseCatalogExisting("APO" + jjjj)) return;

            SqlConnection Conn = null;
            Log.getInstance().debug(nameof(ImportInfoDaten), "Lösche ImportInfo von ApoIK: '" + apoIK.ToString() + "' für Jahr: '" + jjjj.ToString() + "'");
            try
            {
                Conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogAPO(jjjj);
                Conn.Open();
                SqlCommand Command = Conn.CreateCommand();
                Command.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ImportInfo' AND type = 'U')\n";
                Command.CommandText += "   DELETE FROM " + TABLENAME + " WHERE FilialApothekenIK = @filialApothekenIK";
                Command.Parameters.Add("@filialApothekenIK", System.Data.SqlDbType.Int);
                Command.Parameters["@filialApothekenIK"].Value = apoIK;
                Command.Prepare();
                Int32 count = Command.ExecuteNonQuery();
                Log.getInstance().debug(nameof(ImportInfoDaten), "Es wurden '" + count.ToString() + "' Datensätze für FilialApothekenIK: '" + apoIK.ToString() + "' für Jahr: '" + jjjj.ToString() + "' erfolgreich gelöscht!");
            }
            catch (Exception e)
            {
                Log.getInstance().error(nameof(ImportInfoDaten), "Exception bei Methode: DeleteJahrFromDB():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Close();
                    Conn.Dispose();
                }
            }
        }

        /// <summary>
        /// The order of steps matters: the catalog must exist before the table check, and old rows
        /// for this pharmacy and month are deleted before inserting, so a repeated import replaces
        /// them rather than adding duplicates.
        /// </summary>
        public void insertIntoDB()
        {
            // A missing year catalog is created first, passing the statement that
            // GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung returns for that
            // catalog.
            if (!DBWork.isDatabaseCatalogExisting(getCatalogName())) DBWork.CreateDatabase(getCatalogName(), GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(getCatalogName()));
            if (DBWork.isTableExistingInCatalog(TABLENAME, getCatalogName()))
            {
                deleteFromDB();
            }
            else
            {
                // A freshly created table holds no rows, so this branch needs no delete.
                createTable();
            }

            SqlConnection Conn = null;
            SqlCommand Command = null;
            try
            {
                Conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalog(getCatalogName());
                Conn.Open();
                Command = Conn.CreateCommand();
                Log.getInstance().info(this, "Rezeptdatensätze INSERT für ApoIK: " + apoIK.ToString()
                                                      + " im Zeitraum: " + getJJJJMM().ToString());

                // gesamt counts the records sent to the server and gesamtInsert counts the rows
                // the server reports; the two are compared only in the final log line.
                int gesamt = 0;
                int gesamtInsert = 0;
                int blockCount = 0; int stmtCount = 0;
                foreach (ImportInfoDatensatz importInfoDatensatz in getImportInfoDatensaetzeAsList())
                {
                    gesamt++; blockCount++;
                    // Statements pile up in one CommandText, one per line, and run together as a
                    // single batch.
                    Command.CommandText = Command.CommandText + importInfoDatensatz.getSQLInsertStatement() + NEWLINE;

                    // Every 1000 records the batch is sent and the text is reset, e.g. 2500
                    // records run as batches of 1000, 1000 and 500.
                    if ((blockCount % 1000) == 0)
                    {
                        Command.Prepare();
                        Log.getInstance().info(this, "Versuche " + blockCount.ToString() + " ImportInfoDatensätze einzufügen ...");
                        // For a batch of INSERTs, ExecuteNonQuery returns the sum of rows affected
                        // by all its statements.
                        stmtCount = Command.ExecuteNonQuery();
                        gesamtInsert += stmtCount;
                        Log.getInstance().info(this, stmtCount.ToString() + " ImportInfoDatensätze eingefügt.");
                        blockCount = 0; stmtCount = 0;
                        Command.CommandText = "";
                    }
                }
                // Sends the remainder of fewer than 1000 records; when there are no records at
                // all, nothing is executed.
                if (blockCount > 0)
                {
                    Command.Prepare();
                    Log.getInstance().info(this, "Versuche " + blockCount.ToString() + " ImportInfoDatensätze einzufügen ...");
                    stmtCount = Command.ExecuteNonQuery();
                    gesamtInsert += stmtCount;
                    Log.getInstance().info(this, "Anzahl ImportInfoDatensätze eingefügt: " + stmtCount.ToString());
                    blockCount = 0;
                }
                Log.getInstance().info(this, "Insgesamt " + gesamtInsert.ToString() + " von " + gesamt.ToString() + " ImportInfoDatensätze eingefügt.");
            }
            catch (Exception e)
            {
                // The log includes the CommandText of the batch that failed, which is up to 1000
                // INSERT statements.
                Log.getInstance().error(this, "Exception bei Methode: insertIntoDB():\n\n" + e.ToString() + "\n\n" + (Command != null ? Command.CommandText : ""));
                throw;
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Close();
                    Conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the ImportInfo_CREATE script from the resources in the year catalog; failures are
        /// logged and rethrown, so insertIntoDB stops before inserting.
        /// </summary>
        private void createTable()
        {
            try
            {
                Log.getInstance().info(this, "Erzeuge neue Tabelle " + getCatalogTabellenName() + " ...");
                De.BradeFen.DBCoreLib.DBWork.executeSQLScript(getCreateTableScript(), getCatalogName());
                Log.getInstance().info(this, getCatalogTabellenName() + " erfolgreich erzeugt!");
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception beim Erzeugen der neue Tabelle " + getCatalogTabellenName() + "\n\n" + e.ToString());
                throw;
            }
        }

        private String getCreateTableScript()
        {
            return de.bradefen.commonlib.Properties.Resources.ImportInfo_CREATE;
        }
    }

    /// <summary>
    /// Wrapper-Klasse für die ImportInfoDaten (Importstatistik)
    /// </summary>
    public class ImportInfoDatensatz
    {
        private const string TRUE = "1";
        /// <summary>
        /// Number of semicolon-separated fields a line must have for periods from 200801 on.
        /// </summary>
        private const int SPALTEN_ANZAHL_AB_200801 = 19;
        private const int MAX_JJJJMMTT = 99991231;
        /// <summary>
        /// Period in two-digit-year form, written as the first INSERT value; the fields after it
        /// hold the 19 CSV columns in file order.
        /// </summary>
        private int jjmm;
        private int filialApothekenIK;
        private int kostentraegerIntern;
        private int kostentraegerIK;
        private int abrechnungsArt;
        private int lfdRechnungsNr;
        private int gesamtumsatz;
        private int gesamtumsatzImporte;
        private int fertigarzneimittelUmsatz;
        private int importfaehigerUmsatz;
        private int importAnteil;
        private int importQuote;
        private int importSoll;
        private int wirtschaftlichkeitsreserve;
        private int importIst;
        private int wertDerOriginale;
        private int einsparung;
        private int guthabenAlt;
        private int kuerzung;
        private int guthabenNeu;

        private char[] trennzeichen = { ';' };

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ImportInfoDatensatz(string csvDataZeile, int jjjjmm)
        {
            // Only periods from 200801 on are parsed; earlier ones raise
            // UngueltigeImportInfoDateiException with the period rendered as text by
            // Tools.getMonatJahrTextForJJJJMM.
            if (jjjjmm >= 200801 && jjjjmm < MAX_JJJJMMTT)
            {
                doVerarbeiteCSVDatenZeileAb200801(csvDataZeile, jjjjmm);
            }
            else
            {
                throw new UngueltigeImportInfoDateiException("Die ImportInfoDaten für " + Tools.getMonatJahrTextForJJJJMM(jjjjmm) + " können NICHT verarbeitet werden!");
            }
        }

        private void doVerarbeiteCSVDatenZeileAb200801(string csvDataZeile, int jjjjmm)
        {
            // Split keeps empty fields, so a trailing ';' gives 20 fields and the line is
            // rejected.
            string[] splitString = csvDataZeile.Split(trennzeichen);
            if (splitString.Length != SPALTEN_ANZAHL_AB_200801)
                throw new UngueltigeImportInfoDateiException("Ungültige Spaltenanzahl " + splitString.Length.ToString() + " statt: " + SPALTEN_ANZAHL_AB_200801.ToString());

            // E.g. 200801 - 200000 = 801.
            jjmm = jjjjmm - 200000;
            // Each field goes through Convert.ToInt32, so an empty or non-numeric field throws
            // FormatException, and a value outside the int range throws OverflowException.
            filialApothekenIK = Convert.ToInt32(splitString[0]);
            kostentraegerIntern = Convert.ToInt32(splitString[1]);
            kostentraegerIK = Convert.ToInt32(splitString[2]);
            abrechnungsArt = Convert.ToInt32(splitString[3]);
            lfdRechnungsNr = Convert.ToInt32(splitString[4]);
            gesamtumsatz = Convert.ToInt32(splitString[5]);
            gesamtumsatzImporte = Convert.ToInt32(splitString[6]);
            fertigarzneimittelUmsatz = Convert.ToInt32(splitString[7]);
            importfaehigerUmsatz = Convert.ToInt32(splitString[8]);
            importAnteil = Convert.ToInt32(splitString[9]);
            importQuote = Convert.ToInt32(splitString[10]);
            importSoll = Convert.ToInt32(splitString[11]);
            wirtschaftlichkeitsreserve = Convert.ToInt32(splitString[12]);
            importIst = Convert.ToInt32(splitString[13]);
            wertDerOriginale = Convert.ToInt32(splitString[14]);
            einsparung = Convert.ToInt32(splitString[15]);
            guthabenAlt = Convert.ToInt32(splitString[16]);
            kuerzung = Convert.ToInt32(splitString[17]);
            guthabenNeu = Convert.ToInt32(splitString[18]);
        }

        /// <summary>
        /// Builds a positional INSERT without column names: 20 integer values, JJMM first and then
        /// the CSV columns in file order, so the column order of the table created by
        /// ImportInfo_CREATE must match; all values are ints, so none need quoting.
        /// </summary>
        public String getSQLInsertStatement()
        {
            return "INSERT INTO " + ImportInfoDaten.TABLENAME + " VALUES ( "
                        + jjmm + ", " + filialApothekenIK + ", " + kostentraegerIntern + ", " + kostentraegerIK
                        + ", " + abrechnungsArt + ", " + lfdRechnungsNr + ", " + gesamtumsatz + ", " + gesamtumsatzImporte
                        + ", " + fertigarzneimittelUmsatz + ", " + importfaehigerUmsatz + ", " + importAnteil
                        + ", " + importQuote + ", " + importSoll + ", " + wirtschaftlichkeitsreserve + ", " + importIst
                        + ", " + wertDerOriginale + ", " + einsparung + ", " + guthabenAlt + ", " + kuerzung
                        + ", " + guthabenNeu + ")";
        }
    }
}
