/*
 * Parses CSV lines of prescription co-payment data into RezeptdatensatzAvpDaten records and stores
 * them in table RezepteZuzahlungenAvPDaten of the DATENUEBERNAHME catalog. Both constructors hand
 * the header line to the static RezeptdatensatzAvpDaten.initMapping before any data line, because
 * that mapping fixes the column positions used by every record built afterward. The string-array
 * constructor also rejoins records that spreadsheet cell line breaks have split across lines; the
 * byte-array constructor does not. InsertIntoDB creates the catalog and table if they are missing
 * and then sends the records' INSERT statements in batches of 1000. DeleteFromDB removes the rows
 * of one ApoIK, and DeleteDB drops the whole table.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using System.Linq;
using De.BradeFen.DBCoreLib;
using de.bradefen.commonlib.Properties;

namespace De.BradeFen.CommonLib.Objects.Datenuebernahme
{
    /// <summary>
    ///  Diese Klasse beschreibt die in der Datei "Db_CreateForRezepteZuzahlungenAvPDaten.sql" 
    ///  festgelegte Tabelle.
    /// </summary>
    public class RezeptAvpDaten
    {
        private const string NEWLINE = "\n";

        public const string TABLENAME = "RezepteZuzahlungenAvPDaten";
        //  Alle ApoIKs aus den Dateien löschen (true), oder nur von bestehenden Daten löschen(false)
        private bool apoIKausCSVuebernehmen;

        // ApoIK der Apotheke - NUR bei DatenQuelle.NICHT WaWi
        private int apoIK;

        /// <summary>
        /// Holds one record per accepted data line, in file order.
        /// </summary>
        private List<RezeptdatensatzAvpDaten> rezeptdatensaetze = new List<RezeptdatensatzAvpDaten>();

        private Log log = Log.getInstance();

        /// <summary>
        /// 
        /// </summary>
        /// <param name="apoIKausCSVuebernehmen">soll das ApoIk aus den Zeilen verwendet werden</param>
        /// <param name="apoIK">alternatives (, oder : bei vertauschter Reihenfolge) defaultApoIK bei :Wenn in der einzufügenden Zeile KEIN ApoIK enthalten ist </param>
        public RezeptAvpDaten(bool apoIKausCSVuebernehmen, int apoIK, string[] arrayOfLines)
        {
            // Both values are passed unchanged to every record; the record decides between the
            // line's ApoIK and this default.
            this.apoIKausCSVuebernehmen = apoIKausCSVuebernehmen;
            this.apoIK = apoIK;

            // arrayOfLines[0] entält keine Daten sondern den Header der Datei
            Log.getInstance().info(this, "Lese CSV-Daten ein ...");

            int zeileCount = 0;
            string csvDateiZeile = "";
            // The first array element is always taken as the header, even if it is blank or starts
            // with #.
            bool isHeader = true;
            int SpaltenAnzahlErw = 0;
            // Holds a line with too few commas until the following line completes it.
            string vorherigeFehlerhafteZeile = null;

            try
            {
                foreach (string zeile in arrayOfLines)
                {
                    // A held fragment is prepended with no separator; for example a fragment
                    // ending in "abc and a next line starting def" join into "abcdef".
                    csvDateiZeile = vorherigeFehlerhafteZeile + zeile.Trim();
                    vorherigeFehlerhafteZeile = null;

                    if (isHeader)
                    {
                        // Die Reihenfolge der Spalten wird mit dem Header bestimmt
                        RezeptdatensatzAvpDaten.initMapping(zeile);
                        // Counts the commas in the header, which is the number of columns minus
                        // one; 12 header names give 11.
                        SpaltenAnzahlErw = (from f in zeile where f == ',' select f).Count();
                        isHeader = false;
                        continue;
                    }

                    // Comment lines are skipped only after the header, and they are tested after
                    // any held fragment has been joined.
                    if (csvDateiZeile.StartsWith("#"))
                        continue;

                    if (csvDateiZeile.Length == 0)
                    {
                        continue;
                    }

                    // Fehlerbehandlung bei Exceldateien, da dort der Zeilenumbruch für die Zelle aktiv ist
                    if (SpaltenAnzahlErw > (from f in csvDateiZeile where f == ',' select f).Count())
                    {
                        // Fewer commas than the header means a cell line break split the record,
                        // so this text is carried over to the next line.
                        vorherigeFehlerhafteZeile = (string)csvDateiZeile.Clone();
                        continue;
                    }
                    // Daten aus der Zeile auslesen
                    zeileCount++;
                    // zeileCount counts only accepted records, not the header, skipped lines or
                    // fragments, so it can differ from the file line number.
                    RezeptdatensatzAvpDaten datensatz = new RezeptdatensatzAvpDaten(apoIKausCSVuebernehmen, apoIK, csvDateiZeile, zeileCount);
                    rezeptdatensaetze.Add(datensatz);
                }
            }
            catch (Exception exp)
            {
                // Any parse failure aborts the whole read and is rethrown as
                // UngueltigeRezeptdatenDateiException with the record number and text.
                Log.getInstance().error(this, "Fehler beim Einlesen der CSV-Daten. Bei Zeilen Nr. " + zeileCount.ToString() + " - Fehlerhafte Daten: '" + csvDateiZeile + "'", exp);
                throw new De.BradeFen.CommonLib.Exceptions.UngueltigeRezeptdatenDateiException("Die in der CSV-Datei enthaltenen Daten besitzen NICHT das korrekte/erwartete Format." + NEWLINE + NEWLINE +
                    "Bei Zeilen Nr.: " + zeileCount.ToString() + NEWLINE + NEWLINE +
                    "Fehlerhafte Daten: " + csvDateiZeile + NEWLINE + "(" + exp.Message + ").");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="apoIK"></param>
        /// <param name="csvByteData"></param>
        public RezeptAvpDaten(int apoIK, byte[] csvByteData)
        {
            // apoIKausCSVuebernehmen is not set here and keeps its default false, so every record
            // uses this apoIK.
            this.apoIK = apoIK;

            // Splits only on '\n'; a '\r' left by CRLF endings is removed by the Trim on each data
            // line.
            char[] zeilentrenner = new char[] { '\n' };

            // arrayOfLines[0] entält keine Daten, sondern den Header der Datei
            string[] arrayOfLines = Encoding.Default.GetString(csvByteData).Split(zeilentrenner, int.MaxValue);

            int zeileCount = 0;

            bool isHeader = true;

            foreach (string zeile in arrayOfLines)
            {
                string csvDateiZeile = zeile.Trim();

                // Here comments and blank lines are skipped before header detection, so the header
                // is the first non-blank line that does not start with #.
                if (csvDateiZeile.StartsWith("#"))
                    continue;

                if (csvDateiZeile.Equals(""))
                    continue;

                if (isHeader)
                {
                    // Die Reihenfolge der Spalten wird mit dem Header bestimmt
                    RezeptdatensatzAvpDaten.initMapping(zeile);
                    isHeader = false;
                    continue;
                }

                // Daten aus der Zeile auslesen
                zeileCount++;
                // Records are parsed one line at a time with no rejoining, and exceptions
                // propagate unwrapped.
                RezeptdatensatzAvpDaten datensatz = new RezeptdatensatzAvpDaten(apoIKausCSVuebernehmen, apoIK, csvDateiZeile, zeileCount);
                rezeptdatensaetze.Add(datensatz);
            }
        }



        public int getApoIK()
        {
            return apoIK;
        }

        public static string getCatalogName()
        {
            return RechercheAvPDaten.CATALOGNAME;
        }

        public static string getTabellenName()
        {
            return TABLENAME;
        }

        public string getCatalogTabellenName()
        {
            // Gives a three-part name with the default schema, for example
            // "DATENUEBERNAHME..RezepteZuzahlungenAvPDaten".
            return getCatalogName() + "." + "." + RezeptAvpDaten.TABLENAME;
        }

        public int getAnzahlDatensaetze()
        {
            return rezeptdatensaetze.Count;
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by a caller affect a later
        /// InsertIntoDB.
        /// </summary>
        public List<RezeptdatensatzAvpDaten> getRezeptdatensaetzeAsList()
        {
            return rezeptdatensaetze;
        }

        /// <summary>
        /// Uses the ApoIK passed to the constructor, not the ApoIKs read from the lines.
        /// </summary>
        public void deleteFromDB()
        {
            DeleteFromDB(apoIK);
        }

        /// <summary>
        /// Returns silently if the catalog is missing, and the IF EXISTS guard makes a missing
        /// table a no-op as well.
        /// </summary>
        public void DeleteFromDB(int apoIK)
        {
            if (!DBWork.isDatabaseCatalogExisting(getCatalogName()))
            {
                return;
            }

            SqlConnection conn = null;

            try
            {
                Log.getInstance().debug(this, "Loesche Rezeptdaten von ApoIK: '" + apoIK.ToString() + "'");

                conn = DBWork.getConnectionForCatalog(getCatalogName());
                conn.Open();

                using (SqlCommand command = conn.CreateCommand())
                {
                    // The result reads "IF EXISTS (...) DELETE FROM RezepteZuzahlungenAvPDaten
                    // WHERE ApoIK = @apoIK", with the IK passed as a typed parameter.
                    command.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = '" + TABLENAME + "' AND type = 'U')";
                    command.CommandText += "   DELETE FROM " + TABLENAME + " WHERE ApoIK = @apoIK";
                    command.Parameters.Add("@apoIK", SqlDbType.Int);
                    command.Parameters["@apoIK"].Value = apoIK;

                    command.Prepare();
                    command.ExecuteNonQuery();

                    Log.getInstance().debug(this, "Es wurden Rezeptdaten für ApoIK: '" + apoIK.ToString() + "' erfolgreich geloescht!");
                }
            }
            catch (Exception exp)
            {
                Log.getInstance().error(this, "Exception bei Methode: deleteFromDB():" + "\n" + "\n" + exp.ToString());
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
        /// Drops the table for every ApoIK, not only one pharmacy's rows.
        /// </summary>
        public static void DeleteDB()
        {
            if (DBWork.isDatabaseCatalogExisting(getCatalogName()))
            {
                DBWork.doDropTable(getCatalogName(), TABLENAME);
            }
        }

        /// <summary>
        /// Each batch is its own ExecuteNonQuery with no surrounding transaction, so batches sent
        /// before a failure stay in the table.
        /// </summary>
        public void InsertIntoDB()
        {
            // Falls die Katalogdatenbank noch nicht existiert, erstmal erzeugen
            if (!DBWork.isDatabaseCatalogExisting(getCatalogName()))
            {
                DBWork.CreateDatabase(getCatalogName(), GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(getCatalogName()));
            }

            // Falls die Tabelle noch nicht besteht, dann erzeugen!
            if (!DBWork.isTableExistingInCatalog(TABLENAME, getCatalogName()))
            {
                CreateTable();
            }

            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalog(getCatalogName());
                conn.Open();

                using (SqlCommand command = conn.CreateCommand())
                {
                    Log.getInstance().info(this, "RezeptAvpDatensätze INSERT für ApoIK: " + apoIK.ToString());

                    int anzVersucheGesamt = 0;
                    int anzOkGesamt = 0;


                    int anzVersucheEinzeln = 0;

                    foreach (RezeptdatensatzAvpDaten r in getRezeptdatensaetzeAsList())
                    {
                        anzVersucheGesamt++;
                        anzVersucheEinzeln++;

                        // Each record adds one INSERT statement plus a newline to the text of a
                        // single batch.
                        command.CommandText += r.getSQLInsertStatement(getTabellenName()) + NEWLINE;

                        // For 2500 records the loop sends 1000 and then 1000, and the remaining
                        // 500 are sent after the loop.
                        if ((anzVersucheEinzeln % 1000) == 0)
                        {
                            command.Prepare();
                            Log.getInstance().info(this, "Versuche " + anzVersucheEinzeln.ToString() + " Rezeptdatensätze einzufügen ...");
                            // The result is the rows affected across all statements in the batch,
                            // so a fully successful batch gives 1000.
                            int zwErg = command.ExecuteNonQuery();
                            anzOkGesamt += zwErg;
                            Log.getInstance().info(this, zwErg.ToString() + " Rezeptdatensätze eingefügt.");

                            anzVersucheEinzeln = 0;
                            zwErg = 0;
                            // Clears the batch text so the next 1000 statements start fresh.
                            command.CommandText = "";
                        }
                    }



                    // Sends the remainder; when the count is an exact multiple of 1000, nothing is
                    // left and this block is skipped.
                    if (anzVersucheEinzeln > 0)
                    {
                        command.Prepare();
                        Log.getInstance().info(this, "Versuche " + anzVersucheEinzeln.ToString() + " Rezeptdatensätze einzufügen ...");
                        int zwErg = command.ExecuteNonQuery();
                        anzOkGesamt += zwErg;

                        Log.getInstance().info(this, "Anzahl Rezeptdatensätze eingefügt: " + zwErg.ToString());
                        anzVersucheEinzeln = 0;
                    }

                    Log.getInstance().info(this, "Insgesamt " + anzOkGesamt.ToString() + " von " + anzVersucheGesamt.ToString() + " Rezeptdatensätze eingefügt.");
                }
            }
            catch (Exception exp)
            {
                Log.getInstance().error(this, "Exception bei Methode: insertIntoDB():" + "\n" + "\n" + exp.ToString());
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
        /// Only called by InsertIntoDB after checking that the table is missing.
        /// </summary>
        private void CreateTable()
        {
            try
            {
                Log.getInstance().info(this, "Erzeuge neue Tabelle " + getCatalogTabellenName() + " ...");

                // Runs the create script from the resource RezepteZuzahlungenAvPDaten_CREATE
                // inside the catalog.
                DBWork.executeSQLScript(getCreateTableScript(), getCatalogName());

                Log.getInstance().info(this, getCatalogTabellenName() + " erfolgreich erzeugt!");
            }
            catch (Exception exp)
            {
                Log.getInstance().error(this, "Exception beim Erzeugen der neue Tabelle " + getCatalogTabellenName() + "\n" + "\n" + exp.ToString());
                throw;
            }
        }

        private string getCreateTableScript()
        {
            return global::de.bradefen.commonlib.Properties.Resources.RezepteZuzahlungenAvPDaten_CREATE;
        }
    }
 }
