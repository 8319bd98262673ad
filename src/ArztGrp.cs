/*
 * Maps a row of the Stamm..ArztGrp table (GrNr, Gruppenname, Bemerkung) and provides its SQL
 * Server operations. The static methods delete, look up, test, list and number groups, each on its
 * own connection from DBWork.getConnectionForCatalogSTAMM that is closed in a finally block. The
 * instance methods save all three fields through one insert/update routine whose parameters come
 * from getSqlCommandParameter. getNewGrNr proposes the highest existing number plus one, while
 * DoInsertArztGrp writes whatever grNr the object holds. Each database method logs exceptions and
 * rethrows them.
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
    /// Klasse: ArztGrp - beinhaltet alle relevanten Daten einer einzelnen Arztgruppe
    /// </summary>
    public class ArztGrp
    {
        #region attr_public_static
        /// <summary>
        /// Select the INSERT or UPDATE statement in doInsertUpdateArztGrp; as constants within byte
        /// range they convert to its byte parameter.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;
        #endregion

        #region attr_private

        /// <summary>
        /// Key of the group; the UPDATE finds the row by this value, so DoUpdateArztGrp cannot
        /// change it.
        /// </summary>
        private int grNr;
        // Attribute mit Initialisierung
        private string gruppenname = "";
        private string bemerkung = "";

        #endregion

        #region constructor / destructor
        /// <summary>
        /// Konstruktor der Klasse
        /// </summary>
        /// <param name="grNr">die zur Row.gehörende GrNr</param>
        /// <param name="gruppenname">der zur Row.gehörende Gruppenname</param>
        /// <param name="bemerkung">die zur Row.gehörende Bemerkung</param>
        public ArztGrp(int grNr, string gruppenname, string bemerkung)
        {
            this.grNr = grNr;
            this.gruppenname = gruppenname;
            this.bemerkung = bemerkung;
        }
        #endregion

        #region attr_property_public
        /// <summary>
        /// get GrNr - int
        /// </summary>
        /// <returns>Returns a GrNr</returns>
        public int GrNr
        {
            get
            {
                return grNr;
            }
        }
        /// <summary>
        /// get Gruppenname - string
        /// </summary>
        /// <returns>Returns a Gruppenname</returns>
        public string Gruppenname
        {
            get
            {
                return gruppenname;
            }
        }
        /// <summary>
        /// get Bemerkung - string
        /// </summary>
        /// <returns>Returns a Bemerkung</returns>
        public string Bemerkung
        {
            get
            {
                return bemerkung;
            }
        }
        /// <summary>
        /// get the Information as String
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Converting the object to text therefore yields the group name.
            return gruppenname;
        }
        #endregion

        #region function_static_public
        /// <summary>
        /// statische Methode: Methode zum Löschen in der Tabelle
        /// Beinhaltet Try-Catch-Exception-Behandlung
        /// </summary>
        /// <param name="grNr">die zu löschende GrNr</param>
        /// <returns>Returns true at successful, otherwise false</returns>
        public static bool doDeleteArztGrp(int grNr)
        {
            SqlConnection connection = null;
            bool deleteSuccessful = false;
            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();

                connection.Open();

                // Deletes the group row with this GrNr; the method returns false when no such
                // group exists.
                sqlCmd.CommandText = "DELETE Stamm..ArztGrp WHERE GrNr = @GrNr";
                // Int is a fixed-size type, so unlike the NVarChar parameters it needs no size for
                // Prepare.
                sqlCmd.Parameters.Add("@GrNr", SqlDbType.Int);
                sqlCmd.Parameters["@GrNr"].Value = grNr;

                sqlCmd.Prepare();
                deleteSuccessful = sqlCmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztGrp", "Exception bei Methode: doDeleteArztGrp():\n\n" + ex.ToString());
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
        /// DoInsertArztGrp
        /// Wrapper-Methode zum Aufruf der privaten Methode doInsertUpdateArztGrp
        /// </summary>
        /// <returns></returns>
        public bool DoInsertArztGrp()
        {
            // Inserts a row with the object's current grNr, gruppenname and bemerkung.
            return doInsertUpdateArztGrp(MODE_INSERT);
        }

        /// <summary>
        /// DoUpdateArztGrp
        /// Wrapper-Methode zum Aufruf der privaten Methode doInsertUpdateArztGrp
        /// </summary>
        /// <returns></returns>
        public bool DoUpdateArztGrp()
        {
            // Rewrites Gruppenname and Bemerkung of the row with this grNr; true only when that
            // row exists.
            return doInsertUpdateArztGrp(MODE_UPDATE);
        }
        #endregion

        #region function_privat
        /// <summary>
        /// Private Methode: doInsertUpdateArztGrp
        /// <paramref name="insertUpdate">INSERT =1, UPDATE=2</paramref> gibt an welcher SQL-String ausgeführt werden soll
        /// Beinhaltet Try-Catch-Exception-Behandlung
        ///</summary>
        private bool doInsertUpdateArztGrp(byte insertUpdate)
        {
            string sql = "";
            SqlConnection connection = null;
            bool insertUpdateSuccessful = false;

            switch (insertUpdate)
            {
                case MODE_INSERT:
                    sql = "INSERT INTO Stamm..ArztGrp (GrNr, Gruppenname, Bemerkung) Values (@GrNr, @Gruppenname, @Bemerkung)";
                    break;

                case MODE_UPDATE:
                    // GrNr is set to the same @GrNr that the WHERE clause matches, so the key
                    // stays unchanged.
                    sql = "UPDATE Stamm..ArztGrp SET GrNr = @GrNr, Gruppenname = @Gruppenname, Bemerkung = @Bemerkung WHERE GrNr = @GrNr"; //Primärschlüsselfelder cannot be changed
                    break;
            }

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                connection.Open();
                SqlCommand sqlCmd = new SqlCommand(sql, connection);
                // Adds the three typed parameters that both statements use, with Gruppenname sized
                // 100 and Bemerkung sized 200 characters.
                getSqlCommandParameter(ref sqlCmd);

                sqlCmd.Parameters["@GrNr"].Value = grNr;
                sqlCmd.Parameters["@Gruppenname"].Value = gruppenname;
                sqlCmd.Parameters["@Bemerkung"].Value = bemerkung;

                // No affected row, as for an UPDATE whose GrNr is not present, shows a warning box
                // and yields false rather than an exception.
                if (sqlCmd.ExecuteNonQuery() > 0)
                {
                    insertUpdateSuccessful = true;
                }
                else
                {
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "ArztGrp", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateArztGrp():\n\n" + ex.ToString());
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
        ///     die Methode doInsertUpdateArztGrp
        ///
        ///     bei Fehlern wird im aufrufendem Code behandelt
        /// </summary>
        /// <param name="sqlCmd">das sqlCommand das für die Methoden benötigt wird</param>
        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {
            // Parameter.hinzufügen
            sqlCmd.Parameters.Add(new SqlParameter("@GrNr", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@Gruppenname", SqlDbType.NVarChar, 100));
            sqlCmd.Parameters.Add(new SqlParameter("@Bemerkung", SqlDbType.NVarChar, 200));
        }
        #endregion

        #region function_static_public
        /// <summary>
        /// statische Methode: Methode zum Suchen im Datensatz
        /// Beinhaltet Try-Catch-Exception-Behandlung
        /// </summary>
        /// <param name="grNr">die zu suchende grNr</param>
        /// <returns>Returns an ArztGrp</returns>
        public static ArztGrp getArztGrpForGrNr(int grNr)
        {
            SqlConnection connection = null;
            SqlCommand sqlCmd = null;
            ArztGrp arztGrpObject = null;
            SqlDataReader myReader = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                sqlCmd = connection.CreateCommand();

                connection.Open();

                // Looks up one group by its GrNr.
                sqlCmd.CommandText = "SELECT * FROM Stamm..ArztGrp WHERE GrNr = @GrNr";
                sqlCmd.Parameters.Add("@GrNr", SqlDbType.Int);
                sqlCmd.Parameters["@GrNr"].Value = grNr;

                sqlCmd.Prepare();
                myReader = sqlCmd.ExecuteReader();

                // Only the first row is read; with no row arztGrpObject stays null, so callers
                // receive null for an unknown GrNr.
                if (myReader.HasRows)
                {
                    myReader.Read();

                    arztGrpObject = new ArztGrp(Tools.getIntField(myReader, "GrNr"), Tools.getStringField(myReader, "Gruppenname"), Tools.getStringField(myReader, "Bemerkung"));
                }
                // The reader and the connection are closed in the finally block after this value
                // has been taken.
                return arztGrpObject;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztGrp", "Exception bei Methode: getArztGrpForGrNr():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (myReader != null)
                    myReader.Close();

                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        /// <summary>
        /// statische Methode: Methode soll prüfen ob die grNr existiert
        /// Beinhaltet Try-Catch-Exception-Behandlung
        /// </summary>
        /// <param name="grNr">die zu prüfende grNr</param>
        /// <returns>Returns true /false </returns>
        public static bool isGrNrExists(int grNr)
        {
            SqlConnection connection = null;
            SqlDataReader myReader = null;
            bool retVal = false;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();

                connection.Open();

                // SELECT * only tests for rows; HasRows is true when the GrNr exists, and no
                // column is read.
                sqlCmd.CommandText = "SELECT * FROM Stamm..ArztGrp WHERE GrNr = @GrNr";
                sqlCmd.Parameters.Add("@GrNr", SqlDbType.Int);
                sqlCmd.Parameters["@GrNr"].Value = grNr;

                sqlCmd.Prepare();
                myReader = sqlCmd.ExecuteReader();

                retVal = myReader.HasRows;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztGrp", "Exception bei Methode: isGrNrExists():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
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

        #endregion

        #region function_static_public

        /// <summary>
        /// Alle Daten der grNr + Gruppenname als ArrayList zurückgeben
        /// </summary>
        /// <returns>Gibt ein ArrayList mit GrNr und Gruppenname pro Arztgruppe zurück</returns>
        public static ArrayList getAllArztGrpAsArray()
        {
            SqlConnection connection = null;
            SqlDataReader myReader = null;
            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();

                connection.Open();

                // There is no WHERE and no ORDER BY, so all groups are returned in whatever order
                // the server delivers them.
                sqlCmd.CommandText = "SELECT * FROM Stamm..ArztGrp";

                sqlCmd.Prepare();
                myReader = sqlCmd.ExecuteReader();

                // Each element is an inner ArrayList with the int GrNr at index 0 and the name at
                // index 1; Bemerkung is not included, and an empty table gives an empty list.
                ArrayList arztGrpList = new ArrayList();
                while (myReader.Read())
                {

                    int grNr = Tools.getIntField(myReader, "GrNr");
                    string gruppenName = Tools.getStringField(myReader, "GruppenName");

                    ArrayList arztGrpZeile = new ArrayList();
                    arztGrpZeile.Add(grNr);
                    arztGrpZeile.Add(gruppenName);

                    arztGrpList.Add(arztGrpZeile);
                }
                // Return ArrayList mit den Arztgruppen
                return arztGrpList;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztGrp", "Fehler beim Ermitteln der Ärztegruppen", ex);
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
        /// Alle Arztgruppen zurückgeben
        /// </summary>
        /// <returns>Gibt ein ArztGrp-Array mit allen Arztgruppen zurück</returns>
        public static ArztGrp[] getAllArztGrpAsObject()
        {
            SqlConnection connection = null;
            SqlDataReader myReader = null;
            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand sqlCmd = connection.CreateCommand();

                connection.Open();

                sqlCmd.CommandText = "SELECT * FROM Stamm..ArztGrp";

                sqlCmd.Prepare();
                myReader = sqlCmd.ExecuteReader();

                // Performs the same full-table read as getAllArztGrpAsArray, but each row becomes
                // an ArztGrp carrying all three fields; an empty table gives an empty array.
                ArrayList arztGrpList = new ArrayList();
                while (myReader.Read())
                {
                    ArztGrp arztGrpObject = new ArztGrp(Tools.getIntField(myReader, "GrNr"), Tools.getStringField(myReader, "Gruppenname"), Tools.getStringField(myReader, "Bemerkung"));
                    arztGrpList.Add(arztGrpObject);
                }
                // Return ArrayList als ArztGrp - array
                return (ArztGrp[])arztGrpList.ToArray(typeof(ArztGrp));
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztGrp", "Fehler beim Ermitteln der Ärztegruppen", ex);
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
        /// Methode ermittelt eine neue freie grNr (höchste GrNr + 1)
        /// </summary>
        /// <returns>Returns an Index</returns>
        public static int getNewGrNr()
        {
            SqlConnection connection = null;
            SqlCommand sqlCmd = null;
            int retVal = 1;
            SqlDataReader myReader = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                sqlCmd = connection.CreateCommand();

                connection.Open();

                // MAX over the whole table yields a single value. For example, existing GrNr 1, 2
                // and 5 give 5, so the method returns 6; gaps such as 3 and 4 are not reused.
                sqlCmd.CommandText = "SELECT Max(GrNr) AS GrNr FROM Stamm..ArztGrp";

                myReader = sqlCmd.ExecuteReader();

                if (myReader.HasRows)
                {
                    myReader.Read();

                    // The highest number plus one becomes the proposed new GrNr.
                    retVal = Tools.getIntField(myReader, "GrNr") + 1;
                }
                return retVal;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("ArztGrp", "Exception bei Methode: getNewGrNr():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (myReader != null)
                    myReader.Close();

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
