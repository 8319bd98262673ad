/*
 * Maps a row of the Krankenkassen table in the APOABGLEICH catalog onto an object and offers
 * insert, an existence check, delete by IK, a listing sorted by name, and table creation. A row is
 * an integer IK, which is the primary key, plus a NAME of up to 64 characters. Instance methods
 * use the ik and name fields as query parameters, while the static methods work on the table
 * alone. Each database method opens its own connection from DBWork and closes it in finally, so
 * calls share no connection. Failures are logged and rethrown, except in CreateTableIfNotExisting,
 * which shows a message box and returns false.
 */
using De.BradeFen.CommonLib.Forms;
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using De.BradeFen.DBCoreLib;
using System.Collections.Generic;


namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    /// <summary>
    /// Klasse für ApoAbgleich, Tabelle "Krankenkassen".
    /// Für Stammdaten
    /// </summary>
    public class Krankenkasse
    {

        // Name der DB Tabelle
        private const string TABLENAME = "Krankenkassen";

        private string name;
        private int ik;

        public int Ik
        {
            get { return ik; }
            set { ik = value; }
        }
        /// <summary>
        /// Only stores both values; nothing is checked or written to the database until insert is
        /// called.
        /// </summary>
        public Krankenkasse(int ik, string name)
        {
            this.ik = ik;
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Used as display text; for example name "Kasse A" and ik 123456789 give "Kasse A  -
        /// Kassen-Nr. {123456789}".
        /// </summary>
        public override string ToString()
        {
            return name + "  -  Kassen-Nr. {" + ik.ToString() + "}";
        }
        

        /// <summary>
        /// Erzeugt einen neuen Datensatz in Tabelle Krankenkassen
        /// </summary>
        public void insert()
        {
            Log.getInstance().info(this, "apoabgleich..Krankenkassen - Insert Into DB ...");
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                // Allows the insert up to 240 seconds before the command times out, longer than
                // the default the other methods here keep.
                command.CommandTimeout = 240;
                // VALUES without a column list relies on the column order IK, NAME that
                // CreateTableIfNotExisting uses; since IK is the primary key, inserting an ik that
                // already exists fails in the database.
                command.CommandText = "INSERT INTO apoabgleich..Krankenkassen " + 
                                      "VALUES (@ik, @name)";
                command.Parameters.Add("@ik", System.Data.SqlDbType.Int);
                // The size 64 matches NAME varchar(64) and is needed because Prepare requires an
                // explicit size for variable-length parameters; NAME is NOT NULL, so a null name
                // cannot be stored.
                command.Parameters.Add("@name", System.Data.SqlDbType.VarChar, 64);
                command.Parameters["@ik"].Value = ik;
                command.Parameters["@name"].Value = name;
                command.Prepare();
                command.ExecuteNonQuery();
                Log.getInstance().info(this, "Hinzufügen erfolgreich!");
            }
            catch (Exception e)
            {
                Log.getInstance().error("Krankenkasse", "Fehler beim INSERT apoabgleich..Krankenkassen.", e);
                // Rethrown after logging so the caller still sees the failure, for example a
                // duplicate IK.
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
        /// Prüft, ob Datensatz zu ik existiert.
        /// true = existiert.
        /// </summary>
        public bool isExisting()
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                command.CommandText = "SELECT COUNT(*) AS Anzahl FROM apoabgleich..Krankenkassen WHERE IK = @ik";
                command.Parameters.Add("@ik", System.Data.SqlDbType.Int);
                command.Parameters["@ik"].Value = ik;
                command.Prepare();
                // COUNT(*) returns one number; any value above zero means a row with this ik
                // exists, so 0 gives false and 1 gives true.
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler bei Methode IsExisting() für IK:  " + ik.ToString(), e);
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
        /// Löscht DB-Record
        /// </summary>
        /// <param name="ik"></param>
        public static void DeleteByIK(int ik)
        {
            SqlConnection conn = null;
            SqlCommand command = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                command = conn.CreateCommand();

                conn.Open();
                // An ik without a matching row deletes nothing; the affected-row count from
                // ExecuteNonQuery is ignored, so no error is raised.
                command.CommandText = "DELETE FROM apoabgleich..Krankenkassen WHERE IK = @ik\n";
                command.Parameters.Add("@ik", System.Data.SqlDbType.Int);
                command.Parameters["@ik"].Value = ik;
                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("Krankenkasse", "Exception bei Methode: DeleteByIK():\n\n" + e.ToString());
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
        /// Erzeugt die Tabelle in ApoAbgleich, wenn sie noch nicht in der DB existiert.
        /// </summary>
        /// <returns></returns>
        public static bool CreateTableIfNotExisting()
        {
            // Tabelle existiert schon?
            if (!DBWork.isTableExistingInCatalog(TABLENAME, "APOABGLEICH"))
            {
                try
                {
                    // Runs only when the table is missing in the APOABGLEICH catalog; the script
                    // creates the two columns that insert and GetAlle expect, with IK as primary
                    // key.
                    DBWork.executeSQLScript("CREATE TABLE Krankenkassen (" +
                                  "IK INT PRIMARY KEY, " +
                                  "NAME varchar(64) NOT NULL" +
                                  ")\n" +
                                  "GO\n"
                                  , "APOABGLEICH");
                }
                catch (Exception e)
                {
                    Log.getInstance().error("Krankenkasse", "Fehler bei CreateTableIfNotExisting()", e);
                    CancelMessageBox.ShowBox(null, "Fehler bei CreateTableIfNotExisting()\n" + e.ToString(), true);
                    // Unlike the other methods the error is not rethrown: it is logged, shown to
                    // the user and reported as false, while true means the table existed or was
                    // created.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gibt alle Krankenkassen in der Datenbank zurück. Sortierung: Name aufsteigend
        /// </summary>
        /// <returns>Die Liste aller Krankenkassen.</returns>
        public static List<Krankenkasse> GetAlle()
        {
            SqlConnection conn = null;
            SqlCommand command = null;
            List<Krankenkasse> list = new List<Krankenkasse>();
            SqlDataReader reader = null;
            try
            {
                // ApoAbgleich Verbindung erzeugen
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                command = conn.CreateCommand();

                conn.Open();
                command.CommandText = "SELECT * FROM apoabgleich..Krankenkassen ORDER BY Name ASC";
                command.Prepare();
                reader = command.ExecuteReader();

                // Spaltennummern bekommen
                int colIk = reader.GetOrdinal("IK");
                // Ordinals are looked up once by column name, so the reading loop does not depend
                // on the column order of SELECT *.
                int colName = reader.GetOrdinal("NAME");

                // Inhalt auslesen..
                while (reader.Read())
                {
                    // A row that cannot be turned into a Krankenkasse is logged and skipped, so
                    // the result can hold fewer entries than the table; an empty table gives an
                    // empty list.
                    try
                    {
                        // Krankenkasse instanziieren
                        Krankenkasse krankenkasse = new Krankenkasse(
                            reader.GetInt32(colIk),
                            reader.GetString(colName));
                        list.Add(krankenkasse);
                    }
                    catch (Exception e)
                    {
                        Log.getInstance().error("Krankenkasse", "Fehler beim Instanziieren einer Krankenkasse.", e);
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Krankenkasse", "Exception bei Methode: getAlle():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

    }
}
