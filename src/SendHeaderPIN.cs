/*
 * Stores one PIN for each pharmacy IK in the table SendHeaderPIN of the STAMM catalog and reads it
 * back. saveInDB first makes sure the table exists through CreateTable and then replaces any
 * earlier row for the IK with a DELETE followed by an INSERT in one batch.
 * GetSendHeaderForApothekenIK returns the stored PIN or throws
 * SendHeaderPinExistiertNichtException when the IK has no row. Errors are logged and rethrown.
 */
using System;
using System.Data.SqlClient;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    public class SendHeaderPIN
    {
        private int apothekenIK;
        private string pin;

        public const string TABLENAME = "SendHeaderPIN";
        public const string CATALOGNAME = "STAMM";

        /// <summary>
        /// Instance logger used by saveInDB; the static methods fetch Log.getInstance() themselves.
        /// </summary>
        private Log log = Log.getInstance();

        public SendHeaderPIN(int apothekenIK, string pin)
        {
            this.apothekenIK = apothekenIK;
            this.pin = pin;
        }

        public int ApothekenIK
        {
            get { return apothekenIK; }
        }

        public string Pin
        {
            get { return pin; }
        }

        //--------------------------------------------------
        // Getter Methoden
        //--------------------------------------------------
        public static string getCatalogName()
        {
            return CATALOGNAME;
        }//getCatalogName

        public static string getTabellenName()
        {
            return TABLENAME;
        }//getTableName

        public static string getCatalogTabellenName()
        {
            // Joins catalog and table with two dots, giving "STAMM..SendHeaderPIN", the
            // database..table form with the default schema.
            return CATALOGNAME + ".." + TABLENAME;
        }//getTableName

        /// <summary>
        /// Liefert eine SendHeaderPin anhand des Apotheken-IK's zurück
        /// </summary>
        /// <param name="apothekenIK"></param>
        /// <returns></returns>
        public static SendHeaderPIN GetSendHeaderForApothekenIK(int apothekenIK)
        {
            //Connection und Command
            SqlConnection conn = null;
            SqlCommand cmd = null;
            //Reader
            SqlDataReader reader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText =
                    "SELECT pin FROM stamm..SendHeaderPIN WHERE apothekenIK = @apothekenIK";
                cmd.Parameters.Add("@apothekenIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apothekenIK"].Value = apothekenIK;
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                // The ordinal is resolved from the result schema before any row is read.
                int pinAttributPosition = reader.GetOrdinal("pin");
                if (reader.Read())
                {
                    string pin = reader.GetString(pinAttributPosition);
                    return new SendHeaderPIN(apothekenIK, pin);
                }
                else
                {
                    // This exception is thrown inside the try block, so the catch below logs it
                    // before it reaches the caller.
                    throw new SendHeaderPinExistiertNichtException("Für das Apotheken-IK '" + apothekenIK.ToString() + "' konnte kein PIN ermittelt werden!");
                }
            }
            catch (Exception e)
            {
                Log.getInstance().error("SendHeader", "Fehler beim Ermitteln des PIN`s für Apotheken-IK: '" + apothekenIK.ToString() + "'", e);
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


        /// <summary>
        /// Speichert den PIN für die Apotheke in der Datenbank
        /// </summary>
        public void saveInDB()
        {
            // CreateTable runs on every save, so the table may be missing on the first call.
            CreateTable();

            log.info(this, "Speicher den PIN für Apotheken-IK: '" + apothekenIK.ToString() + "'");
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                //Connection und Command
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                // DELETE and INSERT are sent as one batch, so saving an IK that already has a row
                // replaces that row instead of breaking the primary key.
                cmd.CommandText = "DELETE FROM SendHeaderPIN WHERE  ApothekenIK = @apothekenIK\n";
                // The INSERT gives no column list, so the values follow the column order from
                // CreateTable: IK, PIN, then the creation time from getDate().
                cmd.CommandText += "INSERT INTO SendHeaderPIN VALUES (@apothekenIK, @pin, getDate())";
                cmd.Parameters.Add("@apothekenIK", System.Data.SqlDbType.Int);
                // The size 12 matches the varchar(12) column defined in CreateTable.
                cmd.Parameters.Add("@pin", System.Data.SqlDbType.VarChar, 12);
                cmd.Parameters["@apothekenIK"].Value = apothekenIK;
                cmd.Parameters["@pin"].Value = pin;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                log.info(this, "PIN erfolgreich hinzugefügt!");
            }
            catch (Exception e)
            {
                log.error(this, "Fehler beim Insert des PIN`s für Apotheken-IK:  '" + apothekenIK.ToString() + "'", e);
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
        /// Eine neue Tabelle anlegen
        /// </summary>
        private static void CreateTable()
        {
            // Returns early when the table already exists, which makes repeated calls harmless.
            if (DBWork.isTableExistingInCatalog(TABLENAME, CATALOGNAME))
            {
                return;
            }

            // The script contains a GO line and is run through DBWork.executeSQLScript against the
            // STAMM catalog rather than as a plain command.
            string sqlCreateTableStmt =
                "CREATE TABLE SendHeaderPIN (apothekenIK INT PRIMARY KEY, pin varchar(12), CreateDate datetime)\n" +
                "GO\n";

            try
            {
                Log.getInstance().info(TABLENAME, "Erzeuge neue Tabelle " + getCatalogTabellenName() + " ...");
                DBWork.executeSQLScript(sqlCreateTableStmt, CATALOGNAME);
                Log.getInstance().info(TABLENAME, getCatalogTabellenName() + " erfolgreich erzeugt!");
            }
            catch (Exception e)
            {
                Log.getInstance().error(TABLENAME, "Exception beim Erzeugen der neue Tabelle: '" + getCatalogTabellenName() + "'\n\n", e);
                throw;
            }
        }
    }
}
