/*
 * Keeps one row per table name in Stamm..Datensicherung, holding a catalog, a display description,
 * the time of the last backup and a checked flag. Static methods delete, read, test for and list
 * these rows. The instance methods insert or update the row for their own table name. Every method
 * opens its own connection from DBWork, logs any exception and rethrows it, and closes the
 * connection in finally. addRecsToTable combines these calls: for each entry in a fixed table list
 * it tests whether a row exists, then either loads and updates it or builds and inserts a new one.
 */
using System.Collections;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;
using System;
using System.Data.SqlTypes;
using System.Windows.Forms;


namespace De.BradeFen.CommonLib.Objects {

    /*
     *  this is a xad object class to save the dates and times of backups
    */

    /// <summary>
    /// Datensicherung - speichert die Datensicherungszeiten.
    /// </summary>
    public class Datensicherung {

        /// <summary>
        /// Mode selectors for doInsertUpdateDatensicherung. Because they are constants that fit in
        /// a byte, they convert implicitly to its byte parameter. Any other value matches neither
        /// case and leaves the SQL text empty.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;

        /// <summary>
        /// Column values of one row. The constructor sets them and the properties expose them
        /// read-only. Only addRecsToTable changes tableBezeichnung afterwards, through the field
        /// directly.
        /// </summary>
        string catalog = "";
        string tableName = "";
        string tableBezeichnung = "";
        System.DateTime letzteSicherung;
        bool isChecked;

        /// <summary>
        /// Takes the five values as given, without checks. Nothing reaches the database until
        /// DoInsertDatensicherung or DoUpdateDatensicherung is called.
        /// </summary>
        public Datensicherung(string catalog, string tableName, string tableBezeichnung,System.DateTime letzteSicherung, bool isChecked) {
            this.catalog = catalog;
            this.tableName = tableName;
            this.tableBezeichnung = tableBezeichnung;
            this.letzteSicherung = letzteSicherung;
            this.isChecked = isChecked;
        }

        public string Catalog {
            get { return catalog; }
        }
        public string TableName {
            get { return tableName; }
        }
        public string TableBezeichnung {
          get { return tableBezeichnung; }
        }
        public System.DateTime LetzteSicherung {
            get { return letzteSicherung; }
        }
        public bool IsChecked {
            get { return isChecked; }
        }

        /// <summary>
        /// Returning the description means that wherever the object is turned into text, such as in
        /// string concatenation or a list control showing its items, the readable table description
        /// appears instead of the type name.
        /// </summary>
        public override string ToString() {
            return tableBezeichnung;
        }

        /// <summary>
        /// Removes every row whose TableName equals the argument. It returns true when
        /// ExecuteNonQuery reports at least one deleted row and false when none matched. Failures
        /// are logged under the class name and rethrown, and the connection is closed in every
        /// case.
        /// </summary>
        public static bool doDeleteDatensicherung(string tableName) {
            SqlConnection dbConn=null;
            bool result = false;
            try {
                dbConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = dbConn.CreateCommand();
                dbConn.Open();

                cmd.CommandText = "DELETE Stamm..Datensicherung WHERE TableName = @TableName";
                cmd.Parameters.Add("@TableName", System.Data.SqlDbType.NVarChar, 40);
                cmd.Parameters["@TableName"].Value = tableName;
                cmd.Prepare();

                result=cmd.ExecuteNonQuery() > 0 ? true : false;
            } catch(Exception e) {
                Log.getInstance().error("Datensicherung","Exception bei Methode: doDeleteDatensicherung():\n\n"+e.ToString());
                throw;
            } finally {
                if(dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Writes a new row with this instance's values. No existence check happens here, so
        /// addRecsToTable calls isTableNameExists first to choose between insert and update.
        /// </summary>
        public bool DoInsertDatensicherung() {
            return doInsertUpdateDatensicherung( MODE_INSERT);
        }

        /// <summary>
        /// TableName is both set and used in the WHERE clause, so this call can't change the key
        /// itself. If no row has this table name, the shared method shows a warning and returns
        /// false.
        /// </summary>
        public bool DoUpdateDatensicherung() {
            return doInsertUpdateDatensicherung(MODE_UPDATE);
        }

        /// <summary>
        /// Picks the SQL text by mode and binds all five fields as typed parameters. It returns
        /// true when at least one row was written; a count of zero shows a warning box first.
        /// Errors are logged with this instance as source and rethrown after the connection is
        /// closed.
        /// </summary>
        private bool doInsertUpdateDatensicherung(byte insertUpdate) {
            string SQLQueryInsertUpdate = "";
            SqlConnection dbConn = null;
            SqlDateTime dateMinValue;
            bool retVal = false;

            switch(insertUpdate) {
                case MODE_INSERT: SQLQueryInsertUpdate = @"INSERT INTO Stamm..Datensicherung (Catalog, TableName, TableBezeichnung, LetzteSicherung, IsChecked) Values (@Catalog, @TableName, @TableBezeichnung, @LetzteSicherung, @IsChecked)"; break;
                case MODE_UPDATE: SQLQueryInsertUpdate = @"UPDATE Stamm..Datensicherung SET Catalog = @Catalog, TableName = @TableName, TableBezeichnung = @TableBezeichnung, LetzteSicherung = @LetzteSicherung, IsChecked = @IsChecked WHERE TableName = @TableName"; break;
            }

            try {
                dbConn = DBWork.getConnectionForCatalogSTAMM();
                dbConn.Open();

                //Datensicherung in DB speichern
                SqlCommand cmd = new SqlCommand(SQLQueryInsertUpdate, dbConn);

                cmd.Parameters.Add(new SqlParameter("@Catalog", System.Data.SqlDbType.NVarChar, 40));
                cmd.Parameters.Add(new SqlParameter("@TableName", System.Data.SqlDbType.NVarChar, 40));
                cmd.Parameters.Add(new SqlParameter("@TableBezeichnung", System.Data.SqlDbType.NVarChar, 100));
                cmd.Parameters.Add(new SqlParameter("@LetzteSicherung", System.Data.SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlParameter("@IsChecked", System.Data.SqlDbType.Bit));

                // SqlDateTime.Null is sent to the server as a database NULL.
                dateMinValue = SqlDateTime.Null;

                cmd.Parameters["@Catalog"].Value = this.catalog;
                cmd.Parameters["@TableName"].Value = this.tableName;
                cmd.Parameters["@TableBezeichnung"].Value = this.tableBezeichnung;
                // A SQL datetime can't hold values before SqlDateTime.MinValue, so any date at or
                // below it is sent as NULL. For example, DateTime.MinValue becomes NULL, and so
                // does SqlDateTime.MinValue.Value, which addRecsToTable gives new rows. The cast
                // to object is needed because the two branches, SqlDateTime and DateTime, share no
                // common type.
                cmd.Parameters["@LetzteSicherung"].Value = this.letzteSicherung <= SqlDateTime.MinValue.Value ? (object)dateMinValue : this.letzteSicherung;
                cmd.Parameters["@IsChecked"].Value = this.isChecked;

                // For the update, zero affected rows means no row with this table name exists;
                // that case triggers the message box below.
                retVal = cmd.ExecuteNonQuery() > 0 ? true : false;
                if(retVal==false) {
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "Datensicherung", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                
            } catch(Exception e) {
                Log.getInstance().error(this,"Exception bei Methode: doInsertUpdateDatensicherung():\n\n"+e.ToString());
                throw;
            } finally {
                if(dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds an instance from the row for the given table name, or returns null when no row
        /// matches. If several rows share the name, only the first one read is used. Failures are
        /// logged and rethrown.
        /// </summary>
        public static Datensicherung getDatensicherungForTableName(string tableName) {
            SqlConnection dbConn = null;
            SqlCommand cmd = null;
            Datensicherung retVal = null;
            SqlDataReader reader = null;

            try {
                dbConn = DBWork.getConnectionForCatalogSTAMM();
                cmd = dbConn.CreateCommand();
                dbConn.Open();

                cmd.CommandText = "SELECT * FROM Stamm..Datensicherung WHERE TableName = @TableName";
                cmd.Parameters.Add("@TableName", System.Data.SqlDbType.NVarChar, 40);
                cmd.Parameters["@TableName"].Value = tableName;
                cmd.Prepare();

                reader = cmd.ExecuteReader();

                // HasRows guards the single Read, so an empty result yields null instead of
                // reading past the end.
                if (reader.HasRows) {
                    reader.Read();
                    retVal = new Datensicherung(Tools.getStringField(reader, "Catalog"),
                                                Tools.getStringField(reader, "TableName"),
                                                Tools.getStringField(reader, "TableBezeichnung"),
                                                Tools.getDateTimeField(reader, "LetzteSicherung"),
                                                Tools.getBooleanField(reader, "IsChecked"));

                }
                // Returning inside try still runs finally, so the reader and then the connection
                // are closed after the instance has been built.
                return retVal;

            } catch(Exception e) {

                Log.getInstance().error("Datensicherung", "Exception bei Methode: getDatensicherungForTableName():\n\n"+e.ToString());
                throw;
            } finally {
                if(reader != null) {
                    reader.Close();
                }

                if(dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose();
                }
            }
        }

        /// <summary>
        /// Prüft anhand des Tabellennamens ob der Datensatz für die Tabelle bereits existiert.
        /// </summary>
        /// <param name="tableName">Name der Tabelle</param> 
        /// <returns>true = Datensatz existiert bereits / false=Datensatz existiert noch nicht</returns>
        public static bool isTableNameExists(string tableName) {
            SqlConnection dbConn = null;
            SqlDataReader reader = null;
            bool retVal = false;

            try {
                dbConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = dbConn.CreateCommand();
                dbConn.Open();

                cmd.CommandText = "SELECT * FROM Stamm..Datensicherung WHERE TableName = @TableName";
                cmd.Parameters.Add("@TableName", System.Data.SqlDbType.NVarChar, 40);
                cmd.Parameters["@TableName"].Value = tableName;
                cmd.Prepare();

                reader = cmd.ExecuteReader();
                // Only the presence of rows counts; no row is read, and the reader is closed in
                // finally.
                retVal = reader.HasRows;

            } catch(Exception e) {
                Log.getInstance().error("Datensicherung","Exception bei Methode: isTableNameExists():\n\n"+e.ToString());
                throw;
            } finally {
                if(reader != null) {
                    reader.Close();
                }

                if(dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Holt alle Datensicherungen aus der DB und gibt sie in einem ArrayList zurück.
        /// </summary>
        /// <returns>Enthält Datensicherungsdaten aus der DB</returns>
        public static ArrayList getAllDatensicherungAsArray() {

            // Each row becomes an inner ArrayList with fixed positions: 0 catalog, 1 table name, 2
            // description, 3 last backup as DateTime, 4 checked flag as bool. Readers of the
            // result must use these positions. An empty table gives an empty outer list.
            SqlConnection dbConn = null;
            SqlDataReader reader=null;

            try {

                dbConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = dbConn.CreateCommand();
                dbConn.Open();

                cmd.CommandText = "SELECT * FROM Stamm..Datensicherung";
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                ArrayList arrayListDatensicherung = new ArrayList();
              
                while (reader.Read()) {

                    string catalog = Tools.getStringField(reader, "Catalog");
                    string tableName=Tools.getStringField(reader,"TableName");
                    string tableBezeichnung=Tools.getStringField(reader,"TableBezeichnung");
                    DateTime letzteSicherung = Tools.getDateTimeField(reader, "LetzteSicherung");
                    bool isChecked =Tools.getBooleanField(reader, "IsChecked");

                    ArrayList temp = new ArrayList();
                    temp.Add(catalog);
                    temp.Add(tableName);
                    temp.Add(tableBezeichnung);
                    temp.Add(letzteSicherung);
                    temp.Add(isChecked);

                    arrayListDatensicherung.Add(temp);

                }
               
                 return arrayListDatensicherung;

            } catch(Exception e) {
                // This overload of error receives the exception object itself instead of its text.
                Log.getInstance().error("Datensicherung", "Fehler beim Ermitteln der Datensicherung", e);
                throw;
            } finally {
                if(reader != null) {
                    reader.Close();
                }
                if(dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose();
                }
            }
        }

        /// <summary>
        /// Holt alle Datensicherungen aus der DB und gibt sie in einem Array zurück.
        /// </summary>
        /// <returns>Enthält Datensicherungsdaten aus der DB</returns>
        public static Datensicherung[] getAllDatensicherungAsObject() {
            // Runs the same query as getAllDatensicherungAsArray but builds instances, collecting
            // them in an ArrayList before converting it to a typed array.
            SqlConnection dbConn = null;
            SqlDataReader reader = null;

            try {
                dbConn = DBWork.getConnectionForCatalogSTAMM();
                
                SqlCommand cmd = dbConn.CreateCommand();
                dbConn.Open();

                cmd.CommandText = "SELECT * FROM Stamm..Datensicherung";
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                ArrayList arrayListDatensicherung = new ArrayList();

                while(reader.Read()) {
                    Datensicherung temp = new Datensicherung(Tools.getStringField(reader, "Catalog"),
                                                Tools.getStringField(reader, "TableName"),
                                                Tools.getStringField(reader, "TableBezeichnung"),
                                                Tools.getDateTimeField(reader, "LetzteSicherung"),
                                                Tools.getBooleanField(reader, "IsChecked"));

                    arrayListDatensicherung.Add(temp);
                }

                // ToArray with the element type creates a real Datensicherung array, so the cast
                // succeeds because every element added above is a Datensicherung. No rows give an
                // empty array.
                return (Datensicherung[])arrayListDatensicherung.ToArray(typeof(Datensicherung));

            } catch(Exception e) {
                Log.getInstance().error("Datensicherung", "Fehler beim Ermitteln der Datensicherung", e);
                throw;
            } finally {
                if(reader != null) {
                    reader.Close();
                }

                if(dbConn != null) {
                    dbConn.Close();
                    dbConn.Dispose();
                }
            }
        }

        /// <summary>
        /// Diese Methode trägt die Tabellen in Datensicherung ein.
        /// Sie wird nach einem Update aufgerufen.
        /// </summary>
        public static void addRecsToTable() {

            // Each entry holds catalog, table name and description in this order, matching indices
            // 0 to 2 in the loop below. There are 17 entries, 14 in catalog STAMM and 3 in
            // PFLHIMI.
            ArrayList arrayListTableInfo = new ArrayList();

            arrayListTableInfo.Add(new string[] { "STAMM", "ApothekenExtraDaten", "Apotheken-Extrastammdaten" });
            arrayListTableInfo.Add(new string[] { "STAMM", "Arzt", "Ärztestamm" });
            arrayListTableInfo.Add(new string[] { "STAMM", "ArztBetrieb", "Ärztebetriebsstättenzuordnung" });
            arrayListTableInfo.Add(new string[] { "STAMM", "ArztGrp", "Ärztegruppenstamm" });
            arrayListTableInfo.Add(new string[] { "STAMM", "ArztGrpZuord", "Ärztegruppenzuordnung" });
            arrayListTableInfo.Add(new string[] { "STAMM", "Betriebsstaetten", "Betriebsstättenstamm" });
            arrayListTableInfo.Add(new string[] { "STAMM", "BetriebsstaettenGrp", "Betriebsstättengruppenstamm" });
            arrayListTableInfo.Add(new string[] { "STAMM", "BetriebsstaettenGrpZuord", "Betriebsstättengruppenstammzuordnung" });
            arrayListTableInfo.Add(new string[] { "STAMM", "Kunden", "Kundenstamm" });
            arrayListTableInfo.Add(new string[] { "STAMM", "KundenGrp", "Kundengruppenstamm" });
            arrayListTableInfo.Add(new string[] { "STAMM", "KundenGrpZuord", "Kundengruppenzuordnung" });
            arrayListTableInfo.Add(new string[] { "STAMM", "PflVersichertenNr", "Pflegeversichertennummernstamm" });
            arrayListTableInfo.Add(new string[] { "STAMM", "VersichertenNr", "Versichertennummernstamm" });          
            arrayListTableInfo.Add(new string[] { "STAMM", "FormularTexte", "Formulartexte" });
            arrayListTableInfo.Add(new string[] { "PFLHIMI", "HIMIAntragKopf", "Pflegehilfsmittel-Anträge" });
            arrayListTableInfo.Add(new string[] { "PFLHIMI", "HIMIAntragPos", "Pflegehilfsmittel-Antragspositionen" });
            arrayListTableInfo.Add(new string[] { "PFLHIMI", "HIMIArtikel", "Pflegehilfsmittel-Artikel" });

            foreach(string[] tableInfo in arrayListTableInfo) {
                string catalog = tableInfo[0];
                string tableName = tableInfo[1];
                string tableBezeichnung = tableInfo[2];

                // Each entry opens its own connections: one for the existence test, one to load an
                // existing row, and one to write.
                bool exists = Datensicherung.isTableNameExists(tableName);

                Datensicherung ds;

                // For an existing row only the description is replaced; its stored catalog, last
                // backup time and checked flag are kept, so the catalog in the list counts only
                // for new rows. New rows start with SqlDateTime.MinValue.Value and false, and that
                // date is written as NULL.
                if(exists) {
                    ds = Datensicherung.getDatensicherungForTableName(tableName);
                    ds.tableBezeichnung = tableBezeichnung;

                } else {
                    ds = new Datensicherung(catalog, tableName, tableBezeichnung, SqlDateTime.MinValue.Value, false);
                }

                // An exception for one table leaves the loop, and the tables after it are not
                // processed.
                if(!exists) {
                    ds.DoInsertDatensicherung();
                } else {
                    ds.DoUpdateDatensicherung();
                }
            }
        }
    }
}
