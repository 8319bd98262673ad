/*
 * Reads and writes rows of the AbgerechneteJJMM table in the EREZEPT catalog, keyed by a JJMM
 * value and an ApoIK, with an isAbgerechnet flag and a creation time. Every method opens its own
 * connection and runs one parameterised command. It closes and disposes the connection in finally,
 * and it logs and then rethrows any exception so callers still see the failure. Insert replaces
 * any existing row for the pair, so the flag and CreateDate reflect the latest call; the query
 * methods read that flag or that time.
 */
using System; 
using System.Data;
using System.Data.Common;
using System.Data.SqlClient; 
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    /// <summary>
    /// Mapping der Datenbank Tabelle EREZEPT..AbgerechneteJJMM
    /// CREATE TABLE [dbo].[AbgerechneteJJMM]
    /// (
    ///  [JJMM]       integer NOT NULL,
    ///  [ApoIK]      integer NOT NULL,
    ///  [isAbgerechnet]    bit NOT NULL,
    ///  [CreateDate] datetime NOT NULL
    /// )
    /// </summary>
    public class AbgerechneteJJMM
    {
        /// <summary>
        /// Returns true when at least one row for the pair has isAbgerechnet = 1; a row with the
        /// flag 0, or no row at all, gives false.
        /// </summary>
        public static Boolean IsJJMMAbgerechnetExistingForApoIK(int jjmm, int apoIK)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM AbgerechneteJJMM WHERE JJMM = @jjmm AND ApoIK = @apoIK AND isAbgerechnet = 1";
                cmd.Parameters.Add("@jjmm", SqlDbType.Int);
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@jjmm"].Value = jjmm;
                cmd.Parameters["@apoIK"].Value = apoIK;

                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AbgerechneteJJMM",
                    "Fehler bei Methode IsJJMMabgerechnetForApoIK() für ApoIK:  " + apoIK + " - JJMM: " + jjmm, ex);
                // The bare throw keeps the original stack trace after logging.
                throw;
            }
            finally
            {
                // conn stays null if getting the connection threw, so this check avoids a second
                // exception hiding the first.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public static void Insert(int jjmm, int apoIK, Boolean isAbgerechnet)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                // Both statements go in one batch. Deleting first means repeated calls for the
                // same JJMM and ApoIK leave a single row instead of piling up duplicates, and
                // CreateDate is reset to the server time of the latest call.
                cmd.CommandText = "DELETE FROM AbgerechneteJJMM WHERE JJMM = @JJMM AND ApoIK = @ApoIK \r\n";
                // The VALUES list names no columns, so its order must match the table columns
                // JJMM, ApoIK, isAbgerechnet, CreateDate.
                cmd.CommandText += "INSERT INTO AbgerechneteJJMM VALUES (@JJMM, @ApoIK, @IsAbgerechnet, getDate())";
                cmd.Parameters.Add("@JJMM", SqlDbType.Int);
                cmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                cmd.Parameters.Add("@IsAbgerechnet", SqlDbType.Bit);
                cmd.Parameters["@JJMM"].Value = jjmm;
                cmd.Parameters["@ApoIK"].Value = apoIK;
                // The boolean is sent as 1 or 0 to fit the bit parameter.
                cmd.Parameters["@IsAbgerechnet"].Value = isAbgerechnet == true ? 1 : 0; 
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AbgerechneteJJMM", "Fehler beim INSERT EREZEPT..AbgerechneteJJMM.", ex);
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
        /// Gives the minutes since CreateDate of the row for the pair whose isAbgerechnet is 0. It
        /// gives 999 when there is no such row, including when the pair exists only with the flag
        /// 1. Example: a row with flag 0 written 15 minutes ago yields 15.
        /// </summary>
        public static int GetTimeInMinuteSinceLastReceiveOfERezeptDataForApoIK(int jjmm, int apoIK)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // When no matching row exists, the EXISTS check picks the ELSE branch, so the
                // scalar is 999 rather than NULL and Convert.ToInt32 receives a number.
                cmd.CommandText = "SELECT CASE WHEN EXISTS ( SELECT DateDiff(minute, [CreateDate], getDate())" +
                                    " FROM [EREZEPT].[dbo].[AbgerechneteJJMM]" +
                                    " WHERE JJMM = @jjmm" +
                                    " AND ApoIK = @apoIK" +
                                    " AND isAbgerechnet = 0)" +
                                        "\r\n THEN(SELECT DateDiff(minute, [CreateDate], getDate())" +
                                                        " FROM[EREZEPT].[dbo].[AbgerechneteJJMM]" +
                                                        " WHERE JJMM = @jjmm" +
                                                        " AND ApoIK = @apoIK" +
                                                        " AND isAbgerechnet = 0) " +
                                                      "\r\nELSE 999 END AS DiffInMinuten";
                cmd.Parameters.Add("@jjmm", SqlDbType.Int);
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@jjmm"].Value = jjmm;
                cmd.Parameters["@apoIK"].Value = apoIK;

                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AbgerechneteJJMM",
                    "Fehler bei Methode GetTimeInMinuteSinceLastReceiveOfERezeptDataForApoIK() für ApoIK:  " + apoIK + " - JJMM: " + jjmm, ex);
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
        /// Returns the largest JJMM stored for the ApoIK whatever its isAbgerechnet flag. IsNull
        /// turns the NULL that MAX gives on no rows into 0, so 0 means the ApoIK has no rows.
        /// </summary>
        public static int GetAktuellstesJJMMForApoIK(int apoIK)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT IsNull(MAX(JJMM), 0) AS JJMM FROM AbgerechneteJJMM WHERE ApoIK = @ApoIK";
                cmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                cmd.Parameters["@ApoIK"].Value = apoIK;

                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AbgerechneteJJMM",
                    "Fehler bei Methode GetAktuellstesJJMMForApoIK() für ApoIK: " + apoIK, ex);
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
        /// Removes the row or rows for the pair whatever their flag. Afterwards
        /// IsJJMMAbgerechnetExistingForApoIK returns false and
        /// GetTimeInMinuteSinceLastReceiveOfERezeptDataForApoIK returns 999 for that pair.
        /// </summary>
        public static void Delete(int jjmm, int apoIK) 
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
    
            try
            {
                conn = DBWork.getConnectionForCatalog("EREZEPT");
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM AbgerechneteJJMM WHERE JJMM = @jjmm AND ApoIK = @apoIK";
                cmd.Parameters.Add("@jjmm", SqlDbType.Int);
                cmd.Parameters["@jjmm"].Value = jjmm;
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AbgerechneteJJMM",
                    "Exception bei Methode: Delete(ApoIK: " + apoIK + ", JJMM: " + jjmm + ")", ex);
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
    }
}
