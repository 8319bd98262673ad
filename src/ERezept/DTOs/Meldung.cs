/*
 * Holds one message (titel, text, art, fehlercode, hauptfehler) and stores such messages in the
 * PerseusMeldungen table of a per-year catalog named EREZEPT plus the year, which the methods
 * derive from JJMM through Tools.getJJJJFromJJMM. Single messages are written by Insert. Batches
 * go through BulkInsertToDatabase, which first flattens a dictionary of eRezeptId to message lists
 * into a DataTable via ConvertToDataTable. Reads come from GetListOfMeldungenFor and removals from
 * the two Delete overloads, while CreateTablePerseusMeldungenFor sets up catalog and table and
 * CreateOrReplaceViewForPerseusMeldungen rebuilds a union view in the EREZEPT catalog. Each method
 * that reaches the database opens its own connection, logs and rethrows any exception, and closes
 * the connection in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Text;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;
using de.bradefen.commonlib.Properties;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs
{
    public class Meldung
    {

        //
        // Konstanten über die Längen der Spalten in PerseusMeldungen SQL-Tabelle
        //
        private const int MAX_LEN_OF_TITEL = 128;
        /// <summary>
        /// These limits match the column widths and size the VarChar parameters in Insert; Insert
        /// cuts an overlong value to one character below the limit (a 200-character titel becomes
        /// 127 characters), while ConvertToDataTable cuts to the full limit (128).
        /// </summary>
        private const int MAX_LEN_OF_TEXT = 1024;
        private const int MAX_LEN_OF_ART = 32;
        private const int MAX_LEN_OF_FEHLERCODE = 32;

        // Aus der Perseus CSV Datei entnommen
        public string titel
        {
            get;
            set;
        }
        public string text
        {
            get;
            set;
        }
        public string art
        {
            get;
            set;
        }
        public string fehlercode
        {
            get;
            set;
        }
        public bool hauptfehler
        {
            get;
            set;
        }

        //
        // Konstruktoren
        //
        public Meldung()
        {

        }

        /// <summary>
        /// Used by GetListOfMeldungenFor to turn each read row into a message.
        /// </summary>
        public Meldung(string titel, string text, string art, string fehlercode, bool hauptfehler)
        {
            this.titel = titel;
            this.text = text;
            this.art = art;
            this.fehlercode = fehlercode;
            this.hauptfehler = hauptfehler;
        }

        public override string ToString()
        {
            return "Meldung [titel=" + this.titel + ", text=" + this.text + ", art=" + this.art + "fehlercode=" + this.fehlercode + ", hauptfehler=" + this.hauptfehler.ToString() + "]";
        }


        /// <summary>
        /// Löscht alle Datensätze aus der Tabelle MEldungen für die ApoIK
        /// </summary>
        /// <returns></returns>
        public static void Delete(int jjmm, int apoIK)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;
            try
            {
                // The year derived from jjmm chooses the catalog; the statement then removes every
                // row of that period and pharmacy, whatever its ERezeptId.
                int jjjj = Tools.getJJJJFromJJMM(jjmm);
                con = DBWork.getConnectionForCatalog("EREZEPT" + jjjj);
                cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "DELETE FROM PerseusMeldungen WHERE JJMM = @jjmm AND ApoIK = @apoIK";
                cmd.Parameters.Add("@jjmm", SqlDbType.Int);
                cmd.Parameters["@jjmm"].Value = jjmm;
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Meldung", "Exception bei Methode: Delete()", ex);
                // The bare throw rethrows the original exception with its stack trace after
                // logging, so callers still see the failure; every database method here follows
                // this pattern.
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the connection is closed even if Open or
                // the command threw; con stays null if getConnectionForCatalog itself failed.
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Löscht alle Datensätze aus der Tabelle MEldungen für die eRezeptId
        /// </summary>
        /// <returns></returns>
        public static void Delete(String eRezeptId, int jjmm)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;
            try
            {
                // Here jjmm only selects the year catalog; the filter uses ERezeptId alone, so
                // rows of any period in that year's table are removed.
                int jjjj = Tools.getJJJJFromJJMM(jjmm);
                con = DBWork.getConnectionForCatalog("EREZEPT" + jjjj);
                cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "DELETE FROM PerseusMeldungen WHERE ERezeptId = @eRezeptId";
                cmd.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
                cmd.Parameters["@eRezeptId"].Value = eRezeptId;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Meldung", "Exception bei Methode: Delete()", ex);
                throw;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts a Meldung for a particular eRezeptId for an apoIK and jjmm
        /// </summary>
        /// <param name="eRezeptId"></param>
        /// <param name="jjmm"></param>
        /// <param name="apoIK"></param>
        public void Insert(String eRezeptId, int jjmm, Int32 apoIK)
        {
            // keine Meldung vorhanden, also macht ein INSERT keinen Sinn
            if (this.text == null && this.titel == null)
            {
                // Nothing is written and no connection is opened when both titel and text are
                // null.
                return;
            }
            // wird hier abgefangen, wenn einer NULL ist
            if (this.titel == null)
            {
                // Replacing a single null with an empty string lets the Length checks below run
                // without throwing.
                this.titel = "";
            }
            if (this.text == null)
            {
                this.text = "";
            }

            SqlConnection connection = null;

            try
            {
                int jjjj = Tools.getJJJJFromJJMM(jjmm);
                connection = DBWork.getConnectionForCatalog("EREZEPT" + jjjj);
                connection.Open();

                SqlCommand command = connection.CreateCommand();
                // Allows the INSERT up to 240 seconds before SqlClient aborts it.
                command.CommandTimeout = 240;
                // The INSERT names no columns, so the nine values must follow the table's column
                // order: JJMM, ApoIK, ERezeptId, Titel, Text, Art, Fehlercode, Hauptfehler, and
                // finally the server time from getDate().
                command.CommandText = "INSERT INTO PerseusMeldungen VALUES ( "
                    + "@JJMM, "
                    + "@ApoIK, "
                    + "@ERezeptId, "
                    + "@Titel, "
                    + "@Text, "
                    + "@Art, "
                    + "@Fehlercode, "
                    + "@Hauptfehler, "
                    + "getDate())";

                command.Parameters.Add("@JJMM", SqlDbType.Int);
                command.Parameters.Add("@ApoIK", SqlDbType.Int);
                command.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                command.Parameters.Add("@Titel", SqlDbType.VarChar, MAX_LEN_OF_TITEL);
                command.Parameters.Add("@Text", SqlDbType.VarChar, MAX_LEN_OF_TEXT);
                command.Parameters.Add("@Art", SqlDbType.VarChar, MAX_LEN_OF_ART);
                command.Parameters.Add("@Fehlercode", SqlDbType.VarChar, MAX_LEN_OF_FEHLERCODE);
                command.Parameters.Add("@Hauptfehler", SqlDbType.Bit);

                command.Parameters["@JJMM"].Value = jjmm;
                command.Parameters["@ApoIK"].Value = apoIK;
                command.Parameters["@ERezeptId"].Value = eRezeptId;
                // Only values longer than the limit are cut: a 128-character titel passes
                // unchanged, a 129-character one is cut to its first 127 characters.
                command.Parameters["@Titel"].Value = this.titel.Length > MAX_LEN_OF_TITEL ? this.titel.Substring(0, 127) : this.titel;
                command.Parameters["@Text"].Value = this.text.Length > MAX_LEN_OF_TEXT ? this.text.Substring(0, 1023) : this.text;
                command.Parameters["@Art"].Value = this.art.Length > MAX_LEN_OF_ART ? this.art.Substring(0, 31) : this.art;
                command.Parameters["@Fehlercode"].Value = this.fehlercode.Length > MAX_LEN_OF_FEHLERCODE ? this.fehlercode.Substring(0, 31) : this.fehlercode;
                command.Parameters["@Hauptfehler"].Value = this.hauptfehler;
                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Logs with the instance as source, whereas the static methods pass the class name
                // as a string.
                Log.getInstance().error(this, "Fehler beim INSERT EREZEPT..PerseusMeldungen.", e);
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }


        /// <summary>
        /// Liefert alle Meldungen für die eRezeptId
        /// </summary>
        public static List<Meldung> GetListOfMeldungenFor(string eRezeptId, int jjmm, bool isWithoutFehlendeQuittung)
        {
            List<Meldung> listOfMeldungen = new List<Meldung>();
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataReader dataReader = null;

            try
            {

                // As in Delete, jjmm only picks the year catalog; the query itself filters on
                // ERezeptId.
                int jjjj = Tools.getJJJJFromJJMM(jjmm);
                connection = DBWork.getConnectionForCatalog("EREZEPT" + jjjj);

                command = connection.CreateCommand();
                connection.Open();

                // Rows with these two error codes are always left out by the query, whatever
                // isWithoutFehlendeQuittung says.
                command.CommandText = "SELECT * FROM PerseusMeldungen WHERE ERezeptId = @eRezeptId AND Fehlercode NOT IN ('VSYS-004', 'INT-001')";

                command.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
                command.Parameters["@eRezeptId"].Value = eRezeptId;

                command.Prepare();


                dataReader = command.ExecuteReader();

                // The ordinals are looked up once before the loop, so no column name is resolved
                // again per row.
                int idxTitel = dataReader.GetOrdinal("Titel");
                int idxText = dataReader.GetOrdinal("Text");
                int idxArt = dataReader.GetOrdinal("Art");
                int idxFehlercode = dataReader.GetOrdinal("Fehlercode");
                int idxHauptfehler = dataReader.GetOrdinal("Hauptfehler");

                while (dataReader.Read())
                {
                    // GetString and GetBoolean throw on a NULL column value, so such a row ends
                    // the read with an exception that is logged and rethrown.
                    string titel = dataReader.GetString(idxTitel);
                    string text = dataReader.GetString(idxText);
                    string art = dataReader.GetString(idxArt);
                    string fehlercode = dataReader.GetString(idxFehlercode);
                    bool hauptfehler = dataReader.GetBoolean(idxHauptfehler);
                    // With isWithoutFehlendeQuittung false every row the query returned becomes a
                    // message; with true, rows whose Fehlercode is AH-006 are skipped too, so one
                    // AH-006 row plus one row with another code yield one message.
                    if (!isWithoutFehlendeQuittung)
                    {
                        Meldung meldung = new Meldung(titel, text, art, fehlercode, hauptfehler);
                        listOfMeldungen.Add(meldung);
                    }
                    else
                    {
                        if (!fehlercode.Equals("AH-006"))
                        {
                            Meldung meldung = new Meldung(titel, text, art, fehlercode, hauptfehler);
                            listOfMeldungen.Add(meldung);
                        }
                    }
                }
                // An ERezeptId without matching rows yields an empty list, not null.
                return listOfMeldungen;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Meldung", "Exception bei Methode: GetListOfMeldungenFor()", ex);
                throw;
            }
            finally
            {
                // The reader is closed before its connection; both null checks cover failures that
                // happen before either object was created.
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }


        /// <summary>
        /// Erstellt die Tabelle PerseusMeldungen in der Datenbank EREZEPTJJJJ
        /// </summary>
        /// <returns></returns>
        public static void CreateTablePerseusMeldungenFor(int jjjj)
        {


            SqlConnection connection = null;
            try
            {

                // The target catalog is EREZEPT followed by the decimal digits of jjjj, the same
                // naming the other methods derive from jjmm.
                string catalogToCreateTable = "EREZEPT" + jjjj;
                if (!DBWork.isDatabaseCatalogExisting(catalogToCreateTable))
                {
                    // A missing catalog is created first, with the sorting statement
                    // GlobalKonfiguration returns for that name, so the connection below can open
                    // it.
                    DBWork.CreateDatabase(catalogToCreateTable, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(catalogToCreateTable));
                }
                connection = DBWork.getConnectionForCatalog(catalogToCreateTable);

                connection.Open();
                Log.getInstance().info("Meldung", "Hallo Meldungen");

                // The table itself comes from the script stored in the project resources, run on
                // the connection to the year catalog.
                DBWork.executeSQLScript(Resources.Create_PerseuesMeldungenJJJJ, connection);
            }
            catch (Exception e)
            {
                Log.getInstance().error("Meldung", "Exception beim Erzeugen der Tabelle: PerseusMeldungen", e);
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Erstellt eine View in der EREZEPT Datenbank, per UNION der EREZEPTYYYY Datenbanken zum Abfragen der Meldungen
        /// </summary>
        /// <returns></returns>
        public static void CreateOrReplaceViewForPerseusMeldungen()
        {
            string catalogName = "EREZEPT";

            SqlConnection connection = null;

            try
            {
                // Alten SQL-View löschen
                DBWork.DropView(catalogName, "PerseusMeldungen");

                StringBuilder sqlBuilder = new StringBuilder();
                sqlBuilder.AppendLine("CREATE View PerseusMeldungen AS (");

                List<string> listOfDatabases = DBWork.getAllDatabasesEREZEPTYYYY();
                // i counts the appended SELECTs: UNION goes before each SELECT but the first, and
                // the loop stops after the third, so with five year catalogs only the first three
                // in list order are combined, joined by two UNIONs.
                int i = 0;
                foreach (string databaseName in listOfDatabases)
                {
                    i++;
                    if (i > 1)
                    {
                        // UNION, unlike UNION ALL, drops rows that are identical across the
                        // combined catalogs.
                        sqlBuilder.AppendLine("UNION");
                    }
                    sqlBuilder.AppendLine("SELECT * FROM " + databaseName + "..PerseusMeldungen");


                    if (i == 3)
                    {
                        break;
                    }
                }
                // With no catalogs the closing parenthesis and the script run are skipped, so an
                // empty CREATE VIEW is never sent.
                if (i == 0) { return; }
                sqlBuilder.AppendLine(")");
                sqlBuilder.AppendLine("GO");

                // The view is created in the EREZEPT catalog itself, not in a year catalog.
                connection = DBWork.getConnectionForCatalog(catalogName);
                connection.Open();

                DBWork.executeSQLScript(sqlBuilder.ToString(), connection);
            }
            catch (Exception e)
            {
                Log.getInstance().error("Meldung", "Exception beim Erzeugen der View: EREZEPT..PerseusMeldungen", e);
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Request Datatable, containing the fields:
        /// 
        /// JJMM, ApoIK, ERezeptId, Titel, Text, Art, Fehlercode, Hauptfehler
        /// </summary>
        /// <param name="dicOfMeldungenZuERezeptId"></param>
        /// <returns></returns>
        private static DataTable ConvertToDataTable(Dictionary<string, List<Meldung>> dicOfMeldungenZuERezeptId, int jjmm, int apoIK)
        {
            // SqlBulkCopy without column mappings matches columns by position, so this column
            // order has to equal that of the PerseusMeldungen table.
            var dt = new DataTable();

            dt.Columns.Add("JJMM", typeof(int));
            dt.Columns.Add("ApoIK", typeof(int));
            dt.Columns.Add("ERezeptId", typeof(string));
            dt.Columns.Add("Titel", typeof(string));
            dt.Columns.Add("Text", typeof(string));
            dt.Columns.Add("Art", typeof(string));
            dt.Columns.Add("Fehlercode", typeof(string));
            dt.Columns.Add("Hauptfehler", typeof(bool));
            dt.Columns.Add("CreateDate", typeof(DateTime));

            // One timestamp taken here is shared by every row of the batch.
            DateTime datetimeNow = DBWork.getDateTimeNow();

            foreach (KeyValuePair<string, List<Meldung>> kvp in dicOfMeldungenZuERezeptId)
            {
                foreach (Meldung meldung in kvp.Value)
                {
                    // titel, text and art are cut to the full limit and then lose their single
                    // quotes, which can shorten them further; fehlercode is only cut. Unlike
                    // Insert, null fields are not replaced here, so a null in any of the four
                    // strings makes Length throw.
                    dt.Rows.Add(jjmm, apoIK, kvp.Key, (meldung.titel.Length > MAX_LEN_OF_TITEL ? meldung.titel.Substring(0, MAX_LEN_OF_TITEL).Replace("'", "") : meldung.titel.Replace("'", "")), (meldung.text.Length > MAX_LEN_OF_TEXT ? meldung.text.Substring(0, MAX_LEN_OF_TEXT).Replace("'", "") : meldung.text.Replace("'", "")), (meldung.art.Length > MAX_LEN_OF_ART ? meldung.art.Substring(0, MAX_LEN_OF_ART).Replace("'", "") : meldung.art.Replace("'", "")), meldung.fehlercode.Length > MAX_LEN_OF_FEHLERCODE ? meldung.fehlercode.Substring(0, MAX_LEN_OF_FEHLERCODE) : meldung.fehlercode, meldung.hauptfehler, datetimeNow);
                }

            }
            // An empty dictionary, or one holding only empty lists, gives a table with columns but
            // no rows.
            return dt;

        }

        /// <summary>
        /// Insert the list of Meldungen for eRezeptIds into the DB.
        /// only for the particular apoIK and jjmm
        /// </summary>
        /// <param name="dicOfMeldungenZuERezeptId"></param>
        /// <param name="jjmm"></param>
        /// <param name="apoIK"></param>
        public static void BulkInsertToDatabase(Dictionary<string, List<Meldung>> dicOfMeldungenZuERezeptId, int jjmm, int apoIK)
        {

            // The conversion runs before the try block, so an exception thrown there reaches the
            // caller without being logged here.
            DataTable dt = ConvertToDataTable(dicOfMeldungenZuERezeptId, jjmm, apoIK);
            SqlConnection connection = null;
            try
            {
                int jjjj = Tools.getJJJJFromJJMM(jjmm);
                connection = DBWork.getConnectionForCatalog("EREZEPT" + jjjj);
                connection.Open();
                // All rows go into the year catalog chosen by jjmm, and every row carries the jjmm
                // and apoIK passed in, whatever the dictionary keys are.
                SqlBulkCopy bulkCopy = new SqlBulkCopy(connection) { DestinationTableName = "PerseusMeldungen" };
                bulkCopy.WriteToServer(dt);
                Log.getInstance().info("Meldung", "Es wurden " + dt.Rows.Count + " Meldungen eingefügt.");
            }
            catch (Exception ex)
            {
                // The exception text is embedded in the message string instead of being passed as
                // a separate argument as in the other methods.
                Log.getInstance().error("Meldung", "Exception bei Methode: BulkInsertToDatabase():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
    }
}
