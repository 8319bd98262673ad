/*
 * Keeps the Auge table of the EREZEPT catalog in step with single E-Rezept IDs: one call deletes
 * all rows for an ID, one inserts a row for the current user, and one reports whether any row
 * exists. Each method opens its own connection from DBWork and runs one prepared, parameterized
 * statement. It logs any exception under the class name, rethrows it, and closes the connection in
 * finally, so calls share no state and can come in any order.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Data;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    public class AugeResource
    {
        /*
         * Verwendung von Try-Catch-Block um die Verbindung zur Datenbank.
         */
        public static void Delete(string eRezeptId)
        {
            // Declared outside try so finally can reach it; if getting the connection throws, conn
            // stays null and finally skips Close.
            SqlConnection conn = null;
            SqlCommand myCommand = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();

                myCommand = conn.CreateCommand();

                conn.Open();

                myCommand.CommandText = "DELETE FROM Auge WHERE ERezeptId = @eRezeptId";

                // Prepare requires an explicit size for variable-length parameters, hence
                // varchar(22); every row with this ID is removed, and no match is not an error.
                myCommand.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
                myCommand.Parameters["@eRezeptId"].Value = eRezeptId;

                myCommand.Prepare();
                myCommand.ExecuteNonQuery();             
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AugeResource", "Exception bei Methode: Delete()", ex);
                // A bare throw rethrows the original exception with its stack trace, so the caller
                // still sees the failure after it is logged.
                throw;
            }
            finally
            {
                // jetzt dispose
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }


        public static void Insert(string eRezeptId)
        { 
            SqlConnection sqlConnection = null;

            try
            {
                sqlConnection = DBWork.getConnectionForCatalogEREZEPT();

                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                // CommandTimeout is in seconds, so the insert may run up to four minutes.
                sqlCommand.CommandTimeout = 240;
                // VALUES is positional: it fills the table's columns in declared order with the
                // ID, the user name and the server time from getDate().
                sqlCommand.CommandText = "INSERT INTO Auge VALUES (@ERezeptId, @Username, getDate())";

                sqlCommand.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                sqlCommand.Parameters.Add("@Username", SqlDbType.VarChar, 40);

                sqlCommand.Parameters["@ERezeptId"].Value = eRezeptId;
 
                string userName = Konfiguration.getBenutzer().BenutzerName;
                sqlCommand.Parameters["@Username"].Value = userName;

                sqlCommand.Prepare();
                sqlCommand.ExecuteNonQuery();
                
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AugeResource", "Fehler beim INSERT Auge.", ex);
                throw;
            }
            finally
            {
                // jetzt dispose
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }
        }


        public static bool IsERezeptIdExistingForAuge(string eRezeptId)
        {
            SqlConnection sqlConnection = null;

            try
            {
                sqlConnection = DBWork.getConnectionForCatalogEREZEPT();

                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = "SELECT COUNT(*) AS Anzahl FROM Auge WHERE ERezeptId = @ERezeptId";
                sqlCommand.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                sqlCommand.Parameters["@ERezeptId"].Value = eRezeptId;

                sqlCommand.Prepare();

                // COUNT(*) always returns one row, so ExecuteScalar yields a number: 2 matching
                // rows give true, 0 give false.
                int count = Convert.ToInt32(sqlCommand.ExecuteScalar());

                return count > 0 ? true : false;

            }
            catch (Exception ex)
            {
                Log.getInstance().error("AugeResource", "Fehler bei Methode IsERezeptIdExistingForAuge() für E-RezeptId:  " + eRezeptId, ex);
                throw;
            }
            finally
            {
                // jetzt dispose
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                }
            }
        }
    }
}
