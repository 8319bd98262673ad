/*
 * Refreshes the Importe table in catalog ARZNEI from a zipped text file. FillTableImporte first
 * ensures the catalog and table through CreateTable, then reads the stand date from the file's
 * first line. When that date is newer than the caller's or isForce is set, it builds one script: a
 * TRUNCATE, then one INSERT per data line, with a GO line after every 100 inserts and at the end.
 * doExecuteSQLScript splits that script at the GO lines and runs each block over a single
 * connection, reporting progress to the GuiIF.
 */
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Interfaces;
using De.BradeFen.CryptoLib;
using De.BradeFen.DBCoreLib;
using De.BradeFen.DBCoreLib.Exceptions;
using System;
using System.Data.SqlClient;
using System.Text;
using de.bradefen.commonlib.Properties;

namespace De.BradeFen.CommonLib.Objects
{
    public class Importe
    {
        public const string TABLENAME = "Importe";
        public const string CATALOGNAME = "ARZNEI";

        /// <summary>
        /// Gibt den CatalogName für die Impoartdaten zurück.
        /// </summary>
        public static String getCatalogName()
        {
            return CATALOGNAME;
        }
        /// <summary>
        /// Gibt den TablenName für die Impoartdaten zurück.
        /// </summary>
        public static String getTabellenName()
        {
            return TABLENAME;
        }

        public static String getCatalogTabellenName()
        {
            return CATALOGNAME + ".." + TABLENAME;
        }

        /// <summary>
        /// Creates the ARZNEI catalog if it is missing, then runs the Importe_Create resource
        /// script; this happens on every FillTableImporte call, and errors are logged and rethrown.
        /// </summary>
        public static void CreateTable()
        {
            try
            {
                // Create Catalog "Arznei"?
                if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
                {
                    DBWork.CreateDatabase(CATALOGNAME, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(CATALOGNAME));
                }
                Log.getInstance().info(Importe.TABLENAME, "Erzeuge neue Tabelle " + getCatalogTabellenName() + " ...");
                De.BradeFen.DBCoreLib.DBWork.executeSQLScript(Resources.Importe_Create, CATALOGNAME);
                Log.getInstance().info(Importe.TABLENAME, getCatalogTabellenName() + " erfolgreich erzeugt!");
            }
            catch (Exception e)
            {
                Log.getInstance().error(Importe.TABLENAME, "Exception beim Erzeugen der neue Tabelle: '" + getCatalogTabellenName() + "'\n\n", e);
                throw;
            }
        }

        /// <summary>
        /// Returns the stand date from the file's first line when rows were loaded, otherwise 0;
        /// the caller passes its own current stand as istStandYYYYMMDD.
        /// </summary>
        public static int FillTableImporte(int istStandYYYYMMDD, String pathFilename, GuiIF guiIF, Boolean isForce)
        {
            CreateTable();
            int stdYYYMMDD = 0;
            StringBuilder oneBigStatement;
            char[] trennzeichen = { '\n' };
            int anzahlInserts;
            int lineCount;
            String str;
            String[] strings;
            try
            {
                Log.getInstance().info(Importe.TABLENAME, "Starte füllen der Tabelle: " + getCatalogTabellenName());
                oneBigStatement = new StringBuilder();
                // The TRUNCATE forms the first GO block, so old rows are removed in the same run
                // just before the new INSERTs.
                oneBigStatement.Append("TRUNCATE TABLE " + Importe.getCatalogTabellenName() + "\n" + "GO\n");

                Log.getInstance().info(Importe.TABLENAME, "UnZip Importe.zip ...");
                str = De.BradeFen.CryptoLib.Tools.UnZipAsStringDataDefault(pathFilename);
                strings = str.Split(trennzeichen);

                Log.getInstance().info(Importe.TABLENAME, "Build SQL-Statements ...");
                anzahlInserts = 0; lineCount = 0;
                foreach (String s in strings)
                {
                    lineCount++;
                    if (lineCount == 1)
                    {
                        // The first line holds the stand date: '#' is removed, the text is trimmed
                        // and the first eight characters are parsed, e.g. '#20240115' gives
                        // 20240115; a shorter line makes Substring throw.
                        stdYYYMMDD = Convert.ToInt32(s.Trim().Replace("#", "").Substring(0, 8));
                        // When the stand is not newer and isForce is false, the loop stops with no
                        // INSERTs collected, so the method returns 0 and neither the TRUNCATE nor
                        // any insert is executed.
                        if (stdYYYMMDD <= istStandYYYYMMDD && !isForce)
                        {
                            Log.getInstance().info(Importe.TABLENAME, "Der Importe Datenbestand ist aktuell!");
                            break;
                        }
                        else
                        {
                            continue;
                        }

                    }
                    if (s.StartsWith("#") || s.Trim().Equals("")) continue;
                    anzahlInserts++;
                    // The line is appended as it stands after 'VALUES (', so each data line must
                    // itself supply the remaining values and the closing parenthesis.
                    oneBigStatement.Append("INSERT INTO arznei..Importe VALUES (" + s);
                    // A GO line after every 100 INSERTs limits block size, e.g. 250 rows give
                    // blocks of TRUNCATE, 100, 100 and 50 INSERTs.
                    if (anzahlInserts % 100 == 0)
                    {
                        oneBigStatement.Append("\n" + "GO\n");
                    }
                }
                oneBigStatement.Append("\n" + "GO\n");

                if (anzahlInserts > 0)
                {
                    Log.getInstance().info(Importe.TABLENAME, "Execute Insert für " + anzahlInserts.ToString() + " Datensätze ...");

                    doExecuteSQLScript(oneBigStatement.ToString(), getCatalogName(), guiIF);

                    Log.getInstance().info(Importe.TABLENAME, "Füllen der Tabelle " + getCatalogTabellenName() + " erfolgreich abgeschlossen.");
                    return stdYYYMMDD;
                }
                else
                {
                    Log.getInstance().info(Importe.TABLENAME, "Es wurden KEINE Importdaten gelesen!");
                    return 0;
                }
            }
            catch (Exception e)
            {
                Log.getInstance().error(Importe.TABLENAME, "Exception beim Methode: FillTableImporte()", e);
                throw;
            }
        }

        /// <summary>
        /// Runs a script block by block over one connection, with a five-minute timeout for each
        /// block; any error while connecting is replaced by an MSSQLException naming the catalog.
        /// </summary>
        public static void doExecuteSQLScript(String sqlScript, String catalogName, GuiIF guiIF)
        {
            String statement = "";
            int blockNr = 0;
            SqlConnection Conn = null;
            SqlCommand Command = null;
            try
            {
                Conn = DBWork.getConnectionForCatalog(catalogName);
                Command = Conn.CreateCommand();
                Command.CommandTimeout = 5 * 60;

                Conn.Open();
            }
            catch (Exception)
            {
                throw new MSSQLException("Exception beim Verbinden zur Datenbank: " + catalogName);
            }

            try
            {
                guiIF.updateStatusText("Aktualisiere Import-Datenbank ...", "Detail Fortschritt: 0%");
                // anzBlocks counts the pieces around 'GO\n' markers, including the piece after the
                // last marker, e.g. four markers give 5, so the loop reports at most 80% and the
                // final update sets 100%.
                String[] splitSQLBlocks = sqlScript.Split(new String[] { "GO\n" }, StringSplitOptions.None);
                int anzBlocks = splitSQLBlocks.Length;
                int lastProzent = 0;
                StringBuilder sbSQLBlock = new StringBuilder();
                // CR and LF are split on separately, so CRLF text yields empty lines that are kept
                // as blank lines; a line whose trimmed upper-case text starts with GO ends the
                // current block and runs it.
                String[] splitStatement = sqlScript.Split(new char[] { '\r', '\n' });
                foreach (String s in splitStatement)
                {
                    if (s.Trim().ToUpper().StartsWith("GO"))
                    {
                        // Holds the block being run so that the exception message can show it.
                        statement = sbSQLBlock.ToString();
                        blockNr++;
                        Command.CommandText = sbSQLBlock.ToString();
                        Command.Prepare();
                        Command.ExecuteNonQuery();
                        sbSQLBlock = new StringBuilder();
                        // Integer percentage of finished blocks; the GUI is updated only when this
                        // value changes.
                        int prozent = blockNr * 100 / anzBlocks;
                        if (prozent != lastProzent)
                        {
                            guiIF.updateStatusText("Aktualisiere Import-Datenbank ...", "Detail Fortschritt: " + prozent.ToString() + "%   " + blockNr.ToString() + " von " + anzBlocks.ToString());
                            lastProzent = prozent;
                        }
                    }
                    else
                    {
                        sbSQLBlock.AppendLine(s);
                    }
                }
                guiIF.updateStatusText("Aktualisiere Import-Datenbank ...", "Detail Fortschritt: 100%");
            }
            catch (Exception ex)
            {
                // Any failure in the loop, including one from the GuiIF, is wrapped in an
                // ExecSQLScriptException carrying the block number, the block text and the
                // original trace.
                throw new ExecSQLScriptException("Exception beim Ausführen des SQL-Scriptes\nSQL-Block Nr: " + blockNr.ToString() + ".  Statement:\n"
                                                 + statement + "\n\nEXCEPTION-TRACE:\n" + ex.ToString());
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
    }
}
