/*
 * Maps rows of the stamm..RetaxStatus table to objects holding an id and a text, and lists,
 * inserts, tests for and deletes those rows. Each method opens its own connection from
 * DBWork.getConnectionForCatalogSTAMM(), runs one command, and closes and disposes the connection
 * in its finally block, so no connection or other state is shared between calls. Errors are logged
 * through Log and rethrown to the caller. Objects come either from rows read by
 * GetAlleRetaxStatus() or from the constructor's arguments.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Online.Retax
{
    public class RetaxStatus
    {
        /// <summary>
        /// Set only by the constructor. delete() uses it as the key of the row to remove.
        /// </summary>
        private int statusId;
        private string statusText;

        public int StatusId
        {
            get { return statusId; }
        }

        public string StatusText
        {
            get { return statusText; }
            // Changes only the object in memory; no method here writes the text back to the table.
            set { this.statusText = value; }
        }


        //------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Konstruktor
        /// </summary>
        public RetaxStatus(int statusId, string statusText)
        {
            this.statusId = statusId;
            this.statusText = statusText;
        }

        //------------------------------------------------------------------------------------------------------
        public override string ToString()
        {
            // String conversions of an object, for example in a list display, show the status text
            // instead of the type name.
            return this.statusText;
        }

        //------------------------------------------------------------------------------------------------------
        public static void DeleteByName(string statusText)
        {
            SqlConnection sw_conn = null;
            SqlCommand lcmd_neu = null;

            try
            {
                sw_conn = DBWork.getConnectionForCatalogSTAMM();
                lcmd_neu = sw_conn.CreateCommand();

                sw_conn.Open();

                // Removes every row with this text, so duplicates all go at once; no match deletes
                // nothing and raises no error.
                lcmd_neu.CommandText = "DELETE FROM stamm..RetaxStatus WHERE StatusText = @statusText";

                // The explicit size is needed because Prepare() rejects variable-length parameters
                // without one. A longer input value is cut to its first 64 characters before
                // matching.
                lcmd_neu.Parameters.Add("@statusText", SqlDbType.VarChar, 64);
                lcmd_neu.Parameters["@statusText"].Value = statusText;

                lcmd_neu.Prepare();
                lcmd_neu.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("RetaxStatus", "Exception bei Methode: DeleteByName():\n\n" + e.ToString());
                // A bare throw rethrows the same exception with its original stack trace after
                // logging.
                throw;
            }
            finally
            {
                // The connection is null if getting it threw, so the check avoids a
                // NullReferenceException that would hide the real error.
                if (sw_conn != null)
                {
                    sw_conn.Close();
                    sw_conn.Dispose();
                }
            }
        }


        //------------------------------------------------------------------------------------------------------
        public void delete()
        {
            SqlConnection sw_conn = null;
            SqlCommand lcmd_neu = null;

            try
            {
                sw_conn = DBWork.getConnectionForCatalogSTAMM();
                lcmd_neu = sw_conn.CreateCommand();

                sw_conn.Open();

                // Deletes by this object's id, not its text. The object itself stays usable in
                // memory afterwards.
                lcmd_neu.CommandText = "DELETE FROM stamm..RetaxStatus WHERE StatusId = @statusId";

                lcmd_neu.Parameters.Add("@statusId", SqlDbType.Int);
                lcmd_neu.Parameters["@statusId"].Value = this.statusId;

                lcmd_neu.Prepare();
                lcmd_neu.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (sw_conn != null)
                {
                    sw_conn.Close();
                    sw_conn.Dispose();
                }
            }
        }


        //------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Alle Retaxstatuse holen
        /// </summary>
        public static List<RetaxStatus> GetAlleRetaxStatus()
        {
            SqlConnection sw_conn = null;
            SqlCommand lcmd_neu = null;

            List<RetaxStatus> retaxStatusListe = new List<RetaxStatus>();
            SqlDataReader dr_log = null;

            try
            {
                sw_conn = DBWork.getConnectionForCatalogSTAMM();
                lcmd_neu = sw_conn.CreateCommand();

                sw_conn.Open();

                // Rows come back sorted by text. An empty table gives an empty list, not null.
                lcmd_neu.CommandText = "SELECT * FROM stamm..RetaxStatus ORDER BY StatusText ASC";

                lcmd_neu.Prepare();
                dr_log = lcmd_neu.ExecuteReader();

                // Ordinals are looked up once by column name, so the loop does not depend on the
                // column order that SELECT * returns.
                int StatusId = dr_log.GetOrdinal("StatusId");
                int StatusText = dr_log.GetOrdinal("StatusText");

                while (dr_log.Read())
                {
                    // GetString throws on a NULL StatusText, so every row read must have a text.
                    RetaxStatus retaxStatus = new RetaxStatus(dr_log.GetInt32(StatusId), dr_log.GetString(StatusText));
                    retaxStatusListe.Add(retaxStatus);
                }

                // The finally block still runs after this return. It closes the reader before its
                // connection.
                return retaxStatusListe;
            }
            catch (Exception e)
            {
                Log.getInstance().error("RetaxStatus", "Exception bei Methode: GetAlleRetaxStatus():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (dr_log != null)
                {
                    dr_log.Close();
                    dr_log.Dispose();
                }

                if (sw_conn != null)
                {
                    sw_conn.Close();
                    sw_conn.Dispose();
                }
            }
        }


        //------------------------------------------------------------------------------------------------------
        public static void Insert(string statusText)
        {
            Log.getInstance().info("RetaxStatus", "stamm..RetaxStatus - Insert Into DB ...");

            SqlConnection sw_conn = null;

            try
            {
                sw_conn = DBWork.getConnectionForCatalogSTAMM();
                sw_conn.Open();

                SqlCommand lcmd_neu = sw_conn.CreateCommand();
                // Allows 240 seconds instead of the default 30 before the insert times out.
                lcmd_neu.CommandTimeout = 240;

                // No column list and one value: the statement only works while the table has
                // exactly one column to fill, with StatusId supplied by the database. The new id
                // is not returned; GetAlleRetaxStatus() reads it back.
                lcmd_neu.CommandText = "INSERT INTO stamm..RetaxStatus VALUES (@statusText)";

                lcmd_neu.Parameters.Add("@statusText", SqlDbType.VarChar, 64);
                lcmd_neu.Parameters["@statusText"].Value = statusText;

                lcmd_neu.Prepare();
                lcmd_neu.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("RetaxStatus", "Fehler beim INSERT stamm..RetaxStatus.", e);
                throw;
            }
            finally
            {
                if (sw_conn != null)
                {
                    sw_conn.Close();
                    sw_conn.Dispose();
                }
            }
        }

        //------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Testet ob es den statusText bereits gibt
        /// </summary>
        public static Boolean IsExistingStatusText(String statusText)
        {
            SqlConnection sw_conn = null;

            try
            {
                sw_conn = DBWork.getConnectionForCatalogSTAMM();
                sw_conn.Open();

                SqlCommand lcmd_neu = sw_conn.CreateCommand();
                lcmd_neu.CommandText = "SELECT COUNT(*) AS Anzahl " +
                                        "FROM stamm..RetaxStatus " +
                                        "WHERE StatusText = @statusText";

                lcmd_neu.Parameters.Add("@statusText", SqlDbType.VarChar, 64);
                lcmd_neu.Parameters["@statusText"].Value = statusText;

                lcmd_neu.Prepare();
                // ExecuteScalar returns the boxed COUNT(*) value, which Convert.ToInt32 unboxes.
                // For example, two matching rows give 2, and the method returns true. Texts longer
                // than 64 characters are cut, as in DeleteByName(), before they are compared.
                int anzahl = System.Convert.ToInt32(lcmd_neu.ExecuteScalar());

                return (anzahl > 0);
            }
            catch (Exception e)
            {
                Log.getInstance().error("RetaxStatus", "Fehler bei Methode IsExistingStatusText() für:  " + statusText, e);
                throw;
            }
            finally
            {
                if (sw_conn != null)
                {
                    sw_conn.Close();
                    sw_conn.Dispose();
                }
            }
        }
    }
}
