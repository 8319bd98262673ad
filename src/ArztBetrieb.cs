/*
 * Maps a row of the Stamm..ArztBetrieb table, which links an ArztNr to a BetriebsNr, and provides
 * the SQL Server operations on it. The static methods delete, renumber, test and list links, each
 * on its own connection from DBWork.getConnectionForCatalogSTAMM that is closed in a finally
 * block. The instance methods write the object's two keys through one shared insert/update
 * routine, which gets its parameter set from getSqlCommandParameter. The list methods join
 * Betriebsstaetten or Arzt to build a display text that is kept in bezeichnung and returned by
 * ToString. Every database method logs an exception and rethrows it, so a false result only means
 * that no row was affected or found.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Klasse: ArztBetrieb - beinhaltet die Zuordnung eines Arztes zu einem Betrieb
    /// </summary>
    public class ArztBetrieb
    {
        #region attr_public_static
        private const string NL = "\n";
        /// <summary>
        /// Mode codes passed to doInsertUpdateArztBetrieb to pick the INSERT or the UPDATE
        /// statement; as constants within byte range they convert implicitly to its byte parameter.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;
        #endregion

        #region attr_private

        /// <summary>
        /// Key fields of the link; these two are the only values the insert and update statements
        /// write.
        /// </summary>
        private string arztNr = "";
        private string betriebsNr = "";
        /// <summary>
        /// Display text built by the list queries from the joined table; it is never written to
        /// ArztBetrieb and holds whatever the constructor received.
        /// </summary>
        private string bezeichnung = "";

        #endregion

        #region constructor / destructor
        /// <summary>
        /// Konstruktor der Klasse
        /// </summary>
        /// <param name="arztNr">die zur Row.gehörende ArztNr</param>
        /// <param name="betriebsNr">die zur Row.gehörende BetriebsNr</param>
        /// <param name="bezeichnung">die zur Row.gehörende Bezeichnung</param>
        public ArztBetrieb(string arztNr, string betriebsNr, string bezeichnung)
        {
            this.arztNr = arztNr;
            this.betriebsNr = betriebsNr;
            this.bezeichnung = bezeichnung;
        }
        #endregion

        #region attr_property_public
        /// <summary>
        /// get ArztNr - string
        /// </summary>
        /// <returns>Returns ArztNr</returns>
        public string ArztNr
        {
            get
            {
                return arztNr;
            }
        }

        /// <summary>
        /// get BetriebsNr - string
        /// </summary>
        /// <returns>Returns BetriebsNr</returns>
        public string BetriebsNr
        {
            get
            {
                return betriebsNr;
            }
        }
        /// <summary>
        /// get Bezeichnung des Betriebs - string
        /// </summary>
        /// <returns>Returns Bezeichnung</returns>
        public string Bezeichnung
        {
            get
            {
                return bezeichnung;
            }
        }
        /// <summary>
        /// get the Information as String
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returning the joined description means that converting the object to text shows the
            // Betrieb or Arzt text rather than the type name.
            return bezeichnung;
        }
        #endregion

        #region function_static_public

        /// <summary>
        /// statische Methode: Methode zum Löschen aller Einträge einer ArztNr
        /// Beinhaltet Try-Catch-Exception-Behandlung
        /// </summary>
        /// <param name="arztNr">die zu löschende ArztNr</param>
        /// <returns>Returns true at successful, otherwise false</returns>
        public static bool doDeleteAllArztBetriebByArztNr(string arztNr)
        {
            // Declared outside the try so that the finally block can close the connection whether
            // the command succeeds or throws.
            SqlConnection connection = null;
            bool deleteSuccessful = false;
            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();

                connection.Open();

                // Removes every link of this ArztNr, across all BetriebsNr.
                sqlCmd.CommandText = "DELETE Stamm..ArztBetrieb WHERE ArztNr = @ArztNr";
                // SqlCommand.Prepare requires variable-length parameters to have an explicit size,
                // which the NVarChar length 9 supplies.
                sqlCmd.Parameters.Add("@ArztNr", SqlDbType.NVarChar, 9);
                sqlCmd.Parameters["@ArztNr"].Value = arztNr;

                sqlCmd.Prepare();
                // True when at least one row was deleted; an ArztNr without links gives 0 rows
                // affected and therefore false, without an error.
                deleteSuccessful = sqlCmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztBetrieb", "Exception bei Methode: doDeleteAllArztBetriebByArztNr():\n\n" + ex.ToString());
                // After logging, throw without an operand rethrows the original exception with its
                // stack trace, so callers must handle database errors themselves.
                throw;
            }
            finally
            {
                // The connection is null when getConnectionForCatalogSTAMM itself threw; otherwise
                // it is closed even when the command failed.
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
            return deleteSuccessful;
        }

        /// <summary>
        /// statische Methode: Methode zum Löschen aller Einträge einer BetriebsNr
        /// Beinhaltet Try-Catch-Exception-Behandlung
        /// </summary>
        /// <param name="betriebsNr">die zu löschende BetriebsNr</param>
        /// <returns>Returns true at successful, otherwise false</returns>
        public static bool doDeleteAllArztBetriebByBetriebsNr(string betriebsNr)
        {
            SqlConnection connection = null;
            bool deleteSuccessful = false;
            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();

                connection.Open();

                // Removes every link of this BetriebsNr, across all doctors; it returns false when
                // no row matched.
                sqlCmd.CommandText = "DELETE Stamm..ArztBetrieb WHERE BetriebsNr = @BetriebsNr";
                sqlCmd.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
                sqlCmd.Parameters["@BetriebsNr"].Value = betriebsNr;

                sqlCmd.Prepare();
                deleteSuccessful = sqlCmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztBetrieb", "Exception bei Methode: doDeleteAllArztBetriebByBetriebsNr():\n\n" + ex.ToString());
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
            return deleteSuccessful;
        }

        /// <summary>
        /// statische Methode: Methode zum Löschen des Eintrags einer ArztNr und BetriebsNr
        /// Beinhaltet Try-Catch-Exception-Behandlung
        /// </summary>
        /// <param name="arztNr">die zu löschende ArztNr</param>
        /// <param name="betriebsNr">die zu löschende BetriebsNr</param>
        /// <returns>Returns true at successful, otherwise false</returns>
        public static bool doDeleteArztBetriebByArztNrBetriebsNr(string arztNr, string betriebsNr)
        {
            SqlConnection connection = null;
            bool deleteSuccessful = false;
            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();

                connection.Open();

                // Both conditions must match, so only rows of this exact pair are removed; a pair
                // that is not linked gives false.
                sqlCmd.CommandText = "DELETE Stamm..ArztBetrieb WHERE ArztNr = @ArztNr AND BetriebsNr = @BetriebsNr";
                sqlCmd.Parameters.Add("@ArztNr", SqlDbType.NVarChar, 9);
                sqlCmd.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
                sqlCmd.Parameters["@ArztNr"].Value = arztNr;
                sqlCmd.Parameters["@BetriebsNr"].Value = betriebsNr;

                sqlCmd.Prepare();
                deleteSuccessful = sqlCmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztBetrieb", "Exception bei Methode: doDeleteArztBetriebByArztNrBetriebsNr():\n\n" + ex.ToString());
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
            return deleteSuccessful;
        }
        #endregion

        #region function_instance_public
        /// <summary>
        /// DoInsertArztBetrieb
        /// Wrapper-Methode zum Aufruf der privaten Methode doInsertUpdateArztBetrieb
        /// </summary>
        /// <returns></returns>
        public bool DoInsertArztBetrieb()
        {
            // Inserts a row from the current arztNr and betriebsNr; bezeichnung is not written.
            return doInsertUpdateArztBetrieb(MODE_INSERT);
        }

        /// <summary>
        /// DoUpdateArztBetrieb
        /// Wrapper-Methode zum Aufruf der privaten Methode doInsertUpdateArztBetrieb
        /// </summary>
        /// <returns></returns>
        public bool DoUpdateArztBetrieb()
        {
            // Because the WHERE clause matches on the object's own pair, this returns true exactly
            // when that pair exists in the table.
            return doInsertUpdateArztBetrieb(MODE_UPDATE);
        }
        #endregion

        #region function_privat
        /// <summary>
        /// Private Methode: doInsertUpdateArztBetrieb
        /// <paramref name="insertUpdate">INSERT =1, UPDATE=2</paramref> gibt an welcher SQL-String ausgeführt werden soll
        /// Beinhaltet Try-Catch-Exception-Behandlung
        ///</summary>
        private bool doInsertUpdateArztBetrieb(byte insertUpdate)
        {
            // Stays empty unless the switch sets it; both public callers pass either MODE_INSERT
            // or MODE_UPDATE.
            string sql = "";
            SqlConnection connection = null;
            bool insertUpdateSuccessful = false;

            switch (insertUpdate)
            {
                case MODE_INSERT:
                    sql = "INSERT INTO Stamm..ArztBetrieb (ArztNr, BetriebsNr) Values (@ArztNr, @BetriebsNr)";
                    break;

                case MODE_UPDATE:
                    // The WHERE clause matches on @ArztNr and @BetriebsNr, the same values that are
                    // written, so both keep their values. To move rows to another ArztNr, use
                    // doChangeArztNrAllArztBetriebByArztNr.
                    sql = "UPDATE Stamm..ArztBetrieb SET ArztNr = @ArztNr, BetriebsNr = @BetriebsNr WHERE ArztNr = @ArztNr AND BetriebsNr = @BetriebsNr"; //Primärschlüsselfelder cannot be changed
                    break;
            }

            try
            {
                // Unlike the static methods, this one opens the connection before it builds the
                // command, and it does not prepare the command.
                connection = DBWork.getConnectionForCatalogSTAMM();
                connection.Open();
                SqlCommand sqlCmd = new SqlCommand(sql, connection);
                // Adds the @ArztNr and @BetriebsNr parameters that both statements use, so their
                // values can then be set by name.
                getSqlCommandParameter(ref sqlCmd);

                sqlCmd.Parameters["@ArztNr"].Value = arztNr;
                sqlCmd.Parameters["@BetriebsNr"].Value = betriebsNr;

                // Zero affected rows, such as an UPDATE for a pair not in the table, shows a
                // warning box to the user and returns false instead of throwing.
                if (sqlCmd.ExecuteNonQuery() > 0)
                {
                    insertUpdateSuccessful = true;
                }
                else
                {
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "ArztBetrieb", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                // Logs with this instance as the source, where the static methods pass the class
                // name as a string.
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateArztBetrieb():\n\n" + ex.ToString());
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
            return insertUpdateSuccessful;
        }
        #endregion

        #region function_static
        /// <summary>
        /// statische Methode - sqlCommand.Parameter zuordnen für
        ///     die Methode doInsertUpdateArztBetrieb
        ///
        ///     bei Fehlern wird im aufrufendem Code behandelt
        /// </summary>
        /// <param name="sqlCmd">das sqlCommand das für die Methoden benötigt wird</param>
        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {
            // Parameter.hinzufügen
            sqlCmd.Parameters.Add(new SqlParameter("@ArztNr", SqlDbType.NVarChar, 9));
            // The parameters are added without values; the caller assigns them by name afterwards,
            // as doInsertUpdateArztBetrieb does.
            sqlCmd.Parameters.Add(new SqlParameter("@BetriebsNr", SqlDbType.NVarChar, 9));
        }
        #endregion

        #region function_static_public
        /// <summary>
        /// statische Methode: Methode zum Ändern der ArztNr
        /// Beinhaltet Try-Catch-Exception-Behandlung
        /// </summary>
        /// <param name="arztNrOld">die zu ändernde ArztNr</param>
        /// <param name="arztNrNew">die neue ArztNr</param>
        /// <returns>Returns true at successful, otherwise false</returns>
        public static bool doChangeArztNrAllArztBetriebByArztNr(string arztNrOld, string arztNrNew)
        {
            SqlConnection connection = null;
            bool doSuccessful = false;
            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();

                connection.Open();

                // Moves all links of arztNrOld to arztNrNew in one statement. For example, links
                // (A1,B1) and (A1,B2) renamed from A1 to A2 become (A2,B1) and (A2,B2): two rows
                // affected, true. An arztNrOld without links gives false.
                sqlCmd.CommandText = "UPDATE Stamm..ArztBetrieb SET ArztNr=@ArztNrNew WHERE ArztNr = @ArztNrOld";
                sqlCmd.Parameters.Add("@ArztNrOld", SqlDbType.NVarChar, 9);
                sqlCmd.Parameters.Add("@ArztNrNew", SqlDbType.NVarChar, 9);
                sqlCmd.Parameters["@ArztNrOld"].Value = arztNrOld;
                sqlCmd.Parameters["@ArztNrNew"].Value = arztNrNew;

                sqlCmd.Prepare();
                doSuccessful = sqlCmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztBetrieb", "Exception bei Methode: doChangeArztNrAllArztBetriebByArztNr():\n\n" + ex.ToString());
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
            return doSuccessful;
        }

        /// <summary>
        /// statische Methode: Methode soll prüfen ob die ArztNr in der Zuordnung existiert
        /// Beinhaltet Try-Catch-Exception-Behandlung
        /// </summary>
        /// <param name="arztNr">die zu prüfende ArztNr</param>
        /// <returns>Returns true /false </returns>
        public static bool isArztNrExists(string arztNr)
        {
            SqlConnection connection = null;
            SqlDataReader myReader = null;
            bool retVal = false;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();

                connection.Open();

                // SELECT * only serves to test for rows; HasRows is read without calling Read, and
                // no column value is used.
                sqlCmd.CommandText = "SELECT * FROM Stamm..ArztBetrieb WHERE ArztNr = @ArztNr";
                sqlCmd.Parameters.Add("@ArztNr", SqlDbType.NVarChar, 9);
                sqlCmd.Parameters["@ArztNr"].Value = arztNr;

                sqlCmd.Prepare();
                myReader = sqlCmd.ExecuteReader();

                // True if at least one link with this ArztNr exists.
                retVal = myReader.HasRows;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztBetrieb", "Exception bei Methode: isArztNrExists():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection; either may still be null when an
                // earlier step threw.
                if (myReader != null)
                    myReader.Close();

                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
            return retVal;
        }
        /// <summary>
        /// Alle Betriebe pro ArztNr zurückgeben
        /// </summary>
        /// <returns>Gibt ein ArztBetrieb-Array mit den Daten pro ArztNr zurück</returns>
        public static ArztBetrieb[] getAllArztBetriebForArztNrAsObject(string arztNr)
        {
            SqlConnection connection = null;
            SqlCommand sqlCmd = null;
            SqlDataReader myReader = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                sqlCmd = connection.CreateCommand();
                connection.Open();

                // The LEFT OUTER JOIN keeps links whose BetriebsNr has no Betriebsstaetten row;
                // there BtrS.Bezeichnung is NULL, so under SQL Server's default concatenation the
                // whole Bezeichnung is NULL. Example: Bezeichnung 'X' with Ort 'Y' gives 'X, Y',
                // and with Ort NULL or empty it gives 'X'.
                sqlCmd.CommandText =
                "SELECT\n" +
                "   ABtr.ArztNr\n" +
                " , ABtr.BetriebsNr\n" +
                " , BtrS.Bezeichnung +\n" +
                "   CASE WHEN IsNull(BtrS.Ort,'') = '' THEN ''\n" +
                "   ELSE ', ' + BtrS.Ort END\n" +
                "   AS Bezeichnung\n" +
                "FROM\n" +
                "   Stamm..ArztBetrieb ABtr\n" +
                "LEFT OUTER JOIN\n" +
                "   Stamm..Betriebsstaetten BtrS\n" +
                "ON\n" +
                "   ABtr.BetriebsNr = BtrS.BetriebsNr\n" +
                "WHERE\n" +
                "   ABtr.ArztNr = @ArztNr";
                sqlCmd.Parameters.Add("@ArztNr", SqlDbType.NVarChar, 9);
                sqlCmd.Parameters["@ArztNr"].Value = arztNr;

                sqlCmd.Prepare();
                myReader = sqlCmd.ExecuteReader();

                // The ArrayList collects any number of rows; ToArray(typeof(ArztBetrieb)) then
                // yields a typed array, which is empty when the ArztNr has no links.
                ArrayList arztBetriebList = new ArrayList();
                while (myReader.Read())
                {
                    // Each row becomes an object whose bezeichnung holds the joined display text.
                    ArztBetrieb arztBetriebObject = new ArztBetrieb(Tools.getStringField(myReader, "ArztNr"), Tools.getStringField(myReader, "BetriebsNr"), Tools.getStringField(myReader, "Bezeichnung"));
                    arztBetriebList.Add(arztBetriebObject);
                }
                // Return ArrayList als ArztBetrieb - array
                return (ArztBetrieb[])arztBetriebList.ToArray(typeof(ArztBetrieb));
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztBetrieb", "Exception bei Methode: getAllArztBetriebForArztNrAsObject():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // This block runs after the return expression has been evaluated, so the array is
                // complete before the reader and the connection are closed.
                if (myReader != null)
                {
                    myReader.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }


        /// <summary>
        /// Alle Arztnamen + Nr pro BetriebsNr als ArrayList zurückgeben
        /// </summary>
        /// <returns>Gibt ein ArrayList mit den Daten pro BetriebsNr zurück</returns>
        public static ArrayList getAllArztBetriebForBetriebsNrAsArray(string betriebsNr)
        {
            SqlConnection connection = null;
            SqlDataReader myReader = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();
                connection.Open();

                // Builds the doctor's display text from optional parts: Titel and Vorname each add
                // a trailing space, and Ort adds ', ' in front of it. Example: Titel 'Dr.',
                // Vorname 'A', Nachname 'B', Ort 'C' gives 'Dr. A B, C'; without Titel and Ort it
                // gives 'A B'. When no Arzt row matches, Nachname is NULL and so is the whole
                // text.
                sqlCmd.CommandText =
                "SELECT\n" +
                "   ABtr.ArztNr\n" +
                " , ABtr.BetriebsNr\n" +
                " , CASE WHEN IsNull(Arzt.Titel,'') = '' THEN ''\n" +
                "   ELSE Arzt.Titel + ' ' END +\n" +
                "   CASE WHEN IsNull(Arzt.Vorname,'') = '' THEN ''\n" +
                "   ELSE Arzt.Vorname + ' ' END +\n" +
                "   Arzt.Nachname +\n" +
                "   CASE WHEN IsNull(Arzt.Ort,'') = '' THEN ''\n" +
                "   ELSE ', ' + Arzt.Ort END\n" +
                "   AS Bezeichnung\n" +
                "FROM\n" +
                "   Stamm..ArztBetrieb ABtr\n" +
                "LEFT OUTER JOIN\n" +
                "   Stamm..Arzt\n" +
                "ON\n" +
                "   ABtr.ArztNr = Arzt.ArztNr\n" +
                "WHERE\n" +
                "   ABtr.BetriebsNr = @BetriebsNr";
                sqlCmd.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
                sqlCmd.Parameters["@BetriebsNr"].Value = betriebsNr;

                sqlCmd.Prepare();
                myReader = sqlCmd.ExecuteReader();

                // Each element of the result is an inner ArrayList holding ArztNr, BetriebsNr and
                // Bezeichnung at indexes 0, 1 and 2; a BetriebsNr without links gives an empty
                // outer list.
                ArrayList arztBetriebList = new ArrayList();
                while (myReader.Read())
                {
                
                string ArztNr = Tools.getStringField(myReader, "ArztNr");
                string BetriebsNr = Tools.getStringField(myReader, "BetriebsNr");
                string Bezeichnung = Tools.getStringField(myReader, "Bezeichnung");

                ArrayList arztBetriebZeile = new ArrayList();
                arztBetriebZeile.Add(ArztNr);
                arztBetriebZeile.Add(BetriebsNr);
                arztBetriebZeile.Add(Bezeichnung);

                arztBetriebList.Add(arztBetriebZeile);
                }
                // Return ArrayList mit den Zuordnungen
                return arztBetriebList;
            }
            catch (Exception ex)
            {
                // This overload passes the exception object itself to the logger instead of its
                // text.
                Log.getInstance().error("ArztBetrieb", "Fehler beim Ermitteln der Arztbetriebszuordnung", ex);
                throw;
            }
            finally
            {
                if (myReader != null)
                {
                    myReader.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Alle Ärzte pro BetriebsNr zurückgeben
        /// </summary>
        /// <returns>Gibt ein ArztBetrieb-Array mit den Daten pro BetriebsNr zurück</returns>
        public static ArztBetrieb[] getAllArztBetriebForBetriebsNrAsObject(string betriebsNr)
        {
            SqlConnection connection = null;
            SqlDataReader myReader = null;
            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();
                connection.Open();

                // Runs the same query and builds the same display text as
                // getAllArztBetriebForBetriebsNrAsArray; only the result shape differs, typed
                // objects instead of nested lists.
                sqlCmd.CommandText =
                "SELECT\n" +
                "   ABtr.ArztNr\n" +
                " , ABtr.BetriebsNr\n" +
                " , CASE WHEN IsNull(Arzt.Titel,'') = '' THEN ''\n" +
                "   ELSE Arzt.Titel + ' ' END +\n" +
                "   CASE WHEN IsNull(Arzt.Vorname,'') = '' THEN ''\n" +
                "   ELSE Arzt.Vorname + ' ' END +\n" +
                "   Arzt.Nachname +\n" +
                "   CASE WHEN IsNull(Arzt.Ort,'') = '' THEN ''\n" +
                "   ELSE ', ' + Arzt.Ort END\n" +
                "   AS Bezeichnung\n" +
                "FROM\n" +
                "   Stamm..ArztBetrieb ABtr\n" +
                "LEFT OUTER JOIN\n" +
                "   Stamm..Arzt\n" +
                "ON\n" +
                "   ABtr.ArztNr = Arzt.ArztNr\n" +
                "WHERE\n" +
                "   ABtr.BetriebsNr = @BetriebsNr";
                sqlCmd.Parameters.Add("@BetriebsNr", SqlDbType.NVarChar, 9);
                sqlCmd.Parameters["@BetriebsNr"].Value = betriebsNr;

                sqlCmd.Prepare();
                myReader = sqlCmd.ExecuteReader();

                ArrayList arztBetriebList = new ArrayList();
                while (myReader.Read())
                {
                    ArztBetrieb arztBetriebObject = new ArztBetrieb(Tools.getStringField(myReader, "ArztNr"), Tools.getStringField(myReader, "BetriebsNr"), Tools.getStringField(myReader, "Bezeichnung"));
                    arztBetriebList.Add(arztBetriebObject);

                }
                // Return ArrayList als ArztBetrieb - array
                return (ArztBetrieb[])arztBetriebList.ToArray(typeof(ArztBetrieb));
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztBetrieb", "Fehler beim Ermitteln der Arztbetriebszuordnung", ex);
                throw;
            }
            finally
            {
                if (myReader != null)
                {
                    myReader.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        #endregion

    }
}
