/*
 * Represents one row of the Stamm..PflegeKassen table as an in-memory object that cannot change
 * after it is built, and moves it to and from SQL Server. Static methods look up a row by its IK,
 * test whether a row exists, or delete a row. Each one opens its own connection from DBWork and
 * closes it in finally. Instance methods write the object's current values back, either as a new
 * row or as an update of the row with the same IK. Both go through one shared routine that picks
 * the SQL text by a mode code. Every database method logs any exception and rethrows it, so
 * callers still see the failure.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;
using System.Windows.Forms;
using De.BradeFen.DBCoreLib;


namespace De.BradeFen.CommonLib.Objects
{
    /// <summary> 
    ///		Klasse die einen Datensatz aus der DB Tabelle Kassen abbildet
    /// </summary> 
    /// 
    public class PflegeKassen
    {
        /// <summary>
        /// Table and column names are spliced directly into the SQL text, so they must stay valid
        /// SQL identifiers. Only the first five columns are named here; the other nine appear as
        /// literals in the statements and reader calls below.
        /// </summary>
        private static string TableKassen = "Stamm..PflegeKassen";
        private static string FieldKassenIK = "PflKassenIK";
        private static string FieldKassenArt = "PflKassenArt";
        private static string FieldKassenName1 = "PflKassenName1";
        private static string FieldKassenName2 = "PflKassenName2";
        private static string FieldKurzBez = "PflKurzBez";

        /// <summary>
        /// Mode codes passed to doInsertUpdatePflegeKassen. They are constant ints, so they convert
        /// implicitly to that method's byte parameter. Any other value would match no case and
        /// leave the SQL text empty.
        /// </summary>
        private const int MODE_INSERT = 1;			// doInsertUpdatePflegeKassen()
        private const int MODE_UPDATE = 2;			// doInsertUpdatePflegeKassen()


        /// <summary>
        /// All fields are set only by the constructor and exposed through read-only properties, so
        /// an instance never changes after creation. To save different values, a new instance must
        /// be built.
        /// </summary>
        private int kassenIK;
        private int kassenArt;
        /// <summary>
        /// These empty-string defaults are always overwritten, because the constructor assigns
        /// every field. A null argument therefore stays null and is later sent as a parameter
        /// value.
        /// </summary>
        private string kassenName1 = "";
        private string kassenName2 = "";
        private string kurzBez = "";
        private string strasse = "";
        private string plz = "";
        private string ort = "";
        private string telefon = "";
        private string fax = "";
        private string eMail = "";
        private string webSeite = "";
        private string hotline = "";
        private string bemerkung = "";

        /// <summary>
        /// Copies each argument unchanged, with no checks. Length limits apply only when the values
        /// are written as SQL parameters in doInsertUpdatePflegeKassen.
        /// </summary>
        public PflegeKassen(int kassenIK
                  , int kassenArt
                  , string kassenName1
                  , string kassenName2
                  , string kurzBez
                  , string strasse
                  , string plz
                  , string ort
                  , string telefon
                  , string fax
                  , string eMail
                  , string webSeite
                  , string hotline
                  , string bemerkung)
        {
            this.kassenIK = kassenIK;
            this.kassenArt = kassenArt;
            this.kassenName1 = kassenName1;
            this.kassenName2 = kassenName2;
            this.kurzBez = kurzBez;
            this.strasse = strasse;
            this.plz = plz;
            this.ort = ort;
            this.telefon = telefon;
            this.fax = fax;
            this.eMail = eMail;
            this.webSeite = webSeite;
            this.hotline = hotline;
            this.bemerkung = bemerkung;
        }

        /// <summary>
        /// Kasse aus der Datenbank löschen
        /// </summary>
        /// <returns>true valls erfolgreich</returns>
        public static bool doDeletePflegeKasse(int kassenIK)
        {
            // Declared outside try so that the finally block can close it even when opening or
            // executing fails.
            SqlConnection tmpConnection = null;		//lokale Connection
            bool delOk = false;
            try
            {
                tmpConnection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand tmpCmd = tmpConnection.CreateCommand();

                tmpConnection.Open();

                // The IK is bound as an Int parameter rather than spliced in; only the table and
                // column names come from the static fields.
                tmpCmd.CommandText = "DELETE " + TableKassen + " WHERE " + FieldKassenIK + " = @kassenIK";
                tmpCmd.Parameters.Add("@kassenIK", SqlDbType.Int);
                tmpCmd.Parameters["@kassenIK"].Value = kassenIK;
                tmpCmd.Prepare();

                // ExecuteNonQuery returns the number of affected rows, so an unknown IK gives 0
                // and false rather than an exception. If several rows shared the IK, all of them
                // would be deleted and the result would still be true.
                delOk = (tmpCmd.ExecuteNonQuery() > 0);

                return delOk;
            }
            catch (Exception ex)
            {
                // The source is passed as a string because the method is static. The exception is
                // then rethrown with a bare throw, which keeps the original stack trace.
                Log.getInstance().error("PflegeKassen", "Exception bei Methode: doDeletePflegeKassen():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // The connection is null only when getConnectionForCatalogSTAMM itself threw. In
                // every other case, including after the rethrow, it is closed and then disposed.
                if (tmpConnection != null)
                {
                    tmpConnection.Close();
                    tmpConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Neue Pflege-Kasse einfügen
        /// </summary>
        /// <returns>true valls erfolgreich</returns>
        public bool DoInsertPflegeKassen()
        {
            // Returns true only when the INSERT reports at least one affected row.
            return doInsertUpdatePflegeKassen(MODE_INSERT);
        }

        /// <summary>
        /// Kasse updaten
        /// </summary>
        /// <returns>true valls erfolgreich</returns>
        public bool DoUpdatePflegeKassen()
        {
            // Matches the existing row by this object's IK, so the IK itself cannot be changed
            // this way. An IK with no row yields false and a warning dialog.
            return doInsertUpdatePflegeKassen(MODE_UPDATE);
        }


        /// <summary>
        /// Builds the INSERT or UPDATE text from the mode, binds the same fourteen typed parameters
        /// for both, and runs the statement on a fresh connection. The text is chosen before try,
        /// so the connection is opened only after the SQL is fixed.
        /// </summary>
        private bool doInsertUpdatePflegeKassen(byte insertUpdate)
        {

            string tmpSQLStr = "";
            SqlConnection tmpConnection = null;		//lokale Connection
            bool insertUpdateDone = false;				//Rückgabevariable: false bei insertUpdate-Fehler oder wenn keine Zeile geändert wurde

            switch (insertUpdate)
            {
                case MODE_INSERT:
                    // The column list and the VALUES list must stay in the same order, because
                    // values are matched to columns by position. Each placeholder is then filled
                    // by its parameter name.
                    tmpSQLStr = "INSERT INTO " + TableKassen + " (" +

                                  FieldKassenIK + ", " +
                                  FieldKassenArt + ", " +
                                  FieldKassenName1 + ", " +
                                  FieldKassenName2 + ", " +
                                  FieldKurzBez + ", " +
                                  "Strasse, " +
                                  "Plz, " +
                                  "Ort, " +
                                  "Telefon, " +
                                  "Fax, " +
                                  "EMAil, " +
                                  "WebSeite, " +
                                  "Hotline, " +
                                  "Bemerkung) " +
                                  "Values " +
                                  "(@" + FieldKassenIK + ", " +
                                  "@" + FieldKassenArt + ", " +
                                  "@" + FieldKassenName1 + ", " +
                                  "@" + FieldKassenName2 + ", " +
                                  "@" + FieldKurzBez + ", " +
                                  "@Strasse, " +
                                  "@Plz, " +
                                  "@Ort, " +
                                  "@Telefon, " +
                                  "@Fax, " +
                                  "@EMAil, " +
                                  "@WebSeite, " +
                                  "@Hotline, " +
                                  "@Bemerkung)";
                    break;

                case MODE_UPDATE:
                    // The IK appears in both SET and WHERE with the same parameter, so it is
                    // rewritten with its own value and serves only as the row key.
                    tmpSQLStr = "UPDATE " + TableKassen + " SET " + FieldKassenIK + " = @" + FieldKassenIK + ", " +
                                                           FieldKassenArt + " = @" + FieldKassenArt + ", " +
                                                           FieldKassenName1 + " = @" + FieldKassenName1 + ", " +
                                                           FieldKassenName2 + " = @" + FieldKassenName2 + ", " +
                                                           FieldKurzBez + " = @" + FieldKurzBez + ", " +
                        "Strasse = @Strasse, " +
                        "Plz = @Plz, " +
                        "Ort = @Ort, " +
                        "Telefon = @Telefon, " +
                        "Fax = @Fax, " +
                        "EMail = @EMail, " +
                        "WebSeite = @WebSeite, " +
                        "Hotline = @Hotline, " +
                        "Bemerkung = @Bemerkung " +
                        "WHERE " + FieldKassenIK + " = @" + FieldKassenIK;
                    break;
            }

            try
            {

                tmpConnection = DBWork.getConnectionForCatalogSTAMM();

                tmpConnection.Open();

                SqlCommand tmpCmd = new SqlCommand(tmpSQLStr, tmpConnection);

                // Both statement texts use the same placeholders, so one parameter list serves
                // either mode.
                tmpCmd.Parameters.Add(new SqlParameter("@" + FieldKassenIK, SqlDbType.Int));
                tmpCmd.Parameters.Add(new SqlParameter("@" + FieldKassenArt, SqlDbType.Int));
                tmpCmd.Parameters.Add(new SqlParameter("@" + FieldKassenName1, SqlDbType.NVarChar, 100));
                tmpCmd.Parameters.Add(new SqlParameter("@" + FieldKassenName2, SqlDbType.NVarChar, 100));
                // With an explicit Size, SqlClient truncates longer input strings instead of
                // failing. For example, a short name of ABCD is sent through this 3-character
                // parameter as ABC. The other sizes limit their fields the same way.
                tmpCmd.Parameters.Add(new SqlParameter("@" + FieldKurzBez, SqlDbType.NVarChar, 3));
                tmpCmd.Parameters.Add(new SqlParameter("@Strasse", SqlDbType.NVarChar, 100));
                tmpCmd.Parameters.Add(new SqlParameter("@Plz", SqlDbType.NVarChar, 10));
                tmpCmd.Parameters.Add(new SqlParameter("@Ort", SqlDbType.NVarChar, 100));
                tmpCmd.Parameters.Add(new SqlParameter("@Telefon", SqlDbType.NVarChar, 30));
                tmpCmd.Parameters.Add(new SqlParameter("@Fax", SqlDbType.NVarChar, 30));
                tmpCmd.Parameters.Add(new SqlParameter("@EMail", SqlDbType.NVarChar, 50));
                tmpCmd.Parameters.Add(new SqlParameter("@WebSeite", SqlDbType.NVarChar, 50));
                tmpCmd.Parameters.Add(new SqlParameter("@Hotline", SqlDbType.NVarChar, 100));
                tmpCmd.Parameters.Add(new SqlParameter("@Bemerkung", SqlDbType.NVarChar, 200));

                // Values come from the fields set by the constructor. A null string leaves its
                // parameter without a value, which SqlClient reports as a missing parameter when
                // the command runs, so callers need to pass empty strings rather than null.
                tmpCmd.Parameters["@" + FieldKassenIK].Value = kassenIK;
                tmpCmd.Parameters["@" + FieldKassenArt].Value = kassenArt;
                tmpCmd.Parameters["@" + FieldKassenName1].Value = kassenName1;
                tmpCmd.Parameters["@" + FieldKassenName2].Value = kassenName2;
                tmpCmd.Parameters["@" + FieldKurzBez].Value = kurzBez;
                tmpCmd.Parameters["@Strasse"].Value = this.strasse;
                tmpCmd.Parameters["@Plz"].Value = this.plz;
                tmpCmd.Parameters["@Ort"].Value = this.ort;
                tmpCmd.Parameters["@Telefon"].Value = this.telefon;
                tmpCmd.Parameters["@Fax"].Value = this.fax;
                tmpCmd.Parameters["@EMail"].Value = this.eMail;
                tmpCmd.Parameters["@WebSeite"].Value = this.webSeite;
                tmpCmd.Parameters["@Hotline"].Value = this.hotline;
                tmpCmd.Parameters["@Bemerkung"].Value = this.bemerkung;


                // Zero affected rows, for example an UPDATE for an IK that has no row, does not
                // raise an exception. Instead a warning dialog titled with the table name is shown
                // and false is returned.
                if (tmpCmd.ExecuteNonQuery() > 0)
                    insertUpdateDone = true;
                else
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", TableKassen,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return insertUpdateDone;
            }
            catch (Exception ex)
            {
                // Logs with the instance itself as the source, unlike the static methods, and then
                // rethrows.
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdatePflegeKassen():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // Runs alike on success, on the false path and after the rethrow.
                if (tmpConnection != null)
                {
                    tmpConnection.Close();
                    tmpConnection.Dispose();
                }
            }
        }

        /// <summary>
        ///  Liefert eine Kasse anhand der IK zurück
        /// </summary>
        /// <param name="kassenIK">Kassen-IK</param>
        /// <returns>gefundene Kassenobjekt oder Null</returns>
        public static PflegeKassen getPflegeKasseForIK(int kassenIK)
        {
            // Every disposable object is declared before try so the finally block can release
            // whichever ones were created.
            SqlConnection sqlConnection = null;
            SqlCommand sqlCommand = null;
            PflegeKassen temp = null;
            SqlDataReader sqlReader = null;

            try
            {
                sqlConnection = DBWork.getConnectionForCatalogSTAMM();
                sqlCommand = sqlConnection.CreateCommand();

                sqlConnection.Open();

                // SELECT * is read by column name below, so the column order in the table does not
                // matter, but each named column must exist.
                sqlCommand.CommandText = "SELECT * FROM " + TableKassen + " WHERE " + FieldKassenIK + " = @" + FieldKassenIK;

                sqlCommand.Prepare();
                sqlCommand.Parameters.Add("@" + FieldKassenIK, SqlDbType.Int);
                sqlCommand.Parameters["@" + FieldKassenIK].Value = kassenIK;
                sqlReader = sqlCommand.ExecuteReader();

                // Only the first row is read. If no row matches, temp stays null and null is
                // returned.
                if (sqlReader.HasRows)
                {
                    sqlReader.Read();

                    // The constructor arguments are positional, so this list must follow the
                    // constructor's parameter order exactly.
                    temp = new PflegeKassen(Tools.getIntField(sqlReader, FieldKassenIK)
                                    , Tools.getIntField(sqlReader, FieldKassenArt)
                                    , Tools.getStringField(sqlReader, FieldKassenName1)
                                    , Tools.getStringField(sqlReader, FieldKassenName2)
                                    , Tools.getStringField(sqlReader, FieldKurzBez)
                                    , Tools.getStringField(sqlReader, "Strasse")
                                    , Tools.getStringField(sqlReader, "Plz")
                                    , Tools.getStringField(sqlReader, "Ort")
                                    , Tools.getStringField(sqlReader, "Telefon")
                                    , Tools.getStringField(sqlReader, "Fax")
                                    , Tools.getStringField(sqlReader, "EMail")
                                    , Tools.getStringField(sqlReader, "WebSeite")
                                    , Tools.getStringField(sqlReader, "Hotline")
                                    , Tools.getStringField(sqlReader, "Bemerkung")
                                    );

                }
                return temp;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("PflegeKassen", "Exception bei Methode: getPflegeKassenForNr():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection. Both null checks cover failures that
                // happen before the variable was assigned.
                if (sqlReader != null)
                    sqlReader.Close();

                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Prüfen ob die Kasse-IK schon in der DB vorhanden ist
        /// </summary>
        /// <param name="kassenIK">IK zum Überprüfen</param>
        /// <returns>true wenn IK existiert</returns>
        public static bool isPflegeKassenIKExists(int kassenIK)
        {
            SqlConnection tmpConnection = null;
            SqlDataReader sqlReader = null;
            bool isExists = false;

            try
            {
                tmpConnection = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand tmpCmd = tmpConnection.CreateCommand();


                tmpConnection.Open();

                // Uses its own parameter name, @kassenIK; the name only has to match between the
                // command text and the Parameters collection.
                tmpCmd.CommandText = "SELECT * FROM " + TableKassen + " WHERE " + FieldKassenIK + " = @kassenIK";

                tmpCmd.Parameters.Add("@kassenIK", System.Data.SqlDbType.Int);
                tmpCmd.Parameters["@kassenIK"].Value = kassenIK;
                tmpCmd.Prepare();

                sqlReader = tmpCmd.ExecuteReader();

                // Existence is decided from HasRows alone, which is true when the query yields at
                // least one row. No row data is read.
                isExists = sqlReader.HasRows;

                return isExists;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("PflegeKassen", "Exception bei Methode: isPflegeKassenIKExists():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before the connection, mirroring getPflegeKasseForIK.
                if (sqlReader != null)
                    sqlReader.Close();

                if (tmpConnection != null)
                {
                    tmpConnection.Close();
                    tmpConnection.Dispose();
                }

            }
        }


        /// <summary>
        /// Read-only accessors with no setters, in keeping with assignment only in the constructor.
        /// </summary>
        public int KassenIK { get { return this.kassenIK; } }

        public int KassenArt { get { return this.kassenArt; } }

        public string KassenName1 { get { return this.kassenName1; } }

        public string KassenName2 { get { return this.kassenName2; } }

        public string KurzBez { get { return this.kurzBez; } }

        public string Strasse { get { return this.strasse; } }

        public string Plz { get { return this.plz; } }

        public string Ort { get { return this.ort; } }

        public string Telefon { get { return this.telefon; } }

        public string Fax { get { return this.fax; } }

        public string EMail { get { return this.eMail; } }

        public string WebSeite { get { return this.webSeite; } }

        public string Hotline { get { return this.hotline; } }

        public string Bemerkung { get { return this.bemerkung; } }

    }
}
