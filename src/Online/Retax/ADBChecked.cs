/*
 * Stores and looks up rows of the stamm..ADBChecked table, each identified by the pair jjjjmm and
 * ta1 and carrying the UserNameErledigt text plus a change time that the database sets on insert.
 * Instances come either from callers through the three-argument constructor or from
 * FromJJJJMMandTA1 reading a stored row. They are written back with insert, UpdateUserNameErledigt
 * or Delete, which all match on the same pair. Each method opens its own connection from
 * DBWork.getConnectionForCatalogSTAMM, runs one parameterised statement, logs and rethrows any
 * exception, and closes the connection in finally, so calls share no connection or transaction.
 */
using De.BradeFen.CommonLib;
using De.BradeFen.DBCoreLib;
using System;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.Online.Retax
{
    public class ADBChecked
    {
        /// <summary>
        /// Forms the row key together with ta1. Only the constructors set it, so an instance always
        /// addresses the same row.
        /// </summary>
        private int jjjjmm;
        private int ta1;
        /// <summary>
        /// Only the four-argument constructor fills this. The three-argument constructor leaves it
        /// at default(DateTime), which is DateTime.MinValue.
        /// </summary>
        private DateTime lastChangeDate;
        public string UserNameErledigt { get; set; }

        /// <summary>
        /// FromJJJJMMandTA1 uses this constructor so the stored change time travels with the key
        /// and the name.
        /// </summary>
        public ADBChecked(int jjjjmm, int ta1, string userNameErledigt, DateTime lastChangeDate)
        {
            this.jjjjmm = jjjjmm;
            this.ta1 = ta1;
            this.UserNameErledigt = userNameErledigt;
            this.lastChangeDate = lastChangeDate;
        }

        /// <summary>
        /// Builds a record for insert. The change time is not taken from this object, because
        /// insert writes getDate() on the server instead.
        /// </summary>
        public ADBChecked(int jjjjmm, int ta1, string userNameErledigt)
        {
            this.jjjjmm = jjjjmm;
            this.ta1 = ta1;
            this.UserNameErledigt = userNameErledigt;
        }

        /// <summary>
        /// Removes every row matching both ta1 and jjjjmm. When no row matches, ExecuteNonQuery
        /// affects zero rows and raises no error.
        /// </summary>
        public void Delete()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM stamm..ADBChecked "
                    + "WHERE TA1 = @ta1 AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@ta1", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters["@ta1"].Value = ta1;
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e) {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n"
                    + e.ToString());
                // A bare throw rethrows the original exception with its stack trace, so the caller
                // still sees the database error after it is logged.
                throw;
            }
            finally {
                // Runs on success and on failure. conn is still null only if getting the
                // connection itself threw.
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true only when exactly one row has this jjjjmm and ta1. A count of 0 gives
        /// false, and so does a count of 2 or more.
        /// </summary>
        public static bool isExistingJJJJMMandTA1(int jjjjmm, int ta1)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "SELECT count(*) AS Anzahl FROM stamm..ADBChecked "
                                + "WHERE JJJJMM = @jjjjmm AND TA1 = @ta1";
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@ta1", System.Data.SqlDbType.Int);
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Parameters["@ta1"].Value = ta1;
                cmd.Prepare();

                // ExecuteScalar returns the single count value of the first row, and
                // Convert.ToInt32 turns it into an int before the comparison with 1.
                return Convert.ToInt32(cmd.ExecuteScalar()) == 1;
            }
            catch (Exception ex) {
                Log.getInstance().error("ADBChecked", "Exception bei Methode: isExistingJJJJMMandTA1():\n\n"
                    + ex.ToString());
                throw;
            }
            finally {
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the stored row as a new instance, or null when no row matches. If several rows
        /// match, only the first one read is used.
        /// </summary>
        public static ADBChecked FromJJJJMMandTA1(int jjjjmm, int ta1)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            ADBChecked adbChecked = null;
            SqlDataReader dbreader = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "SELECT * FROM stamm..ADBChecked "
                                + "WHERE JJJJMM = @jjjjmm AND TA1 = @ta1";
                cmd.Prepare();

                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@ta1", System.Data.SqlDbType.Int);
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Parameters["@ta1"].Value = ta1;

                dbreader = cmd.ExecuteReader();

                // The ordinals are looked up once, before reading. The column schema is available
                // even for an empty result, so a missing column name throws here even when no row
                // matches.
                int lastChange_ordinal = dbreader.GetOrdinal("LastChange");
                int userNameErledigt_ordinal = dbreader.GetOrdinal("UserNameErledigt");

                // GetString and GetDateTime throw on a NULL value, so the matching row must have
                // both UserNameErledigt and LastChange filled.
                if (dbreader.Read()) {
                    adbChecked = new ADBChecked(jjjjmm,
                                                ta1,
                                                (dbreader.GetString(userNameErledigt_ordinal)),
                                                (dbreader.GetDateTime(lastChange_ordinal)));
                }

                return adbChecked;
            }
            catch (Exception ex) {
                Log.getInstance().error("ADBChecked", "Exception bei Methode: FromJJJJMMandTA1():\n\n"
                    + ex.ToString());
                throw;
            }
            finally {
                // The reader is closed before the connection, because an open reader keeps the
                // connection busy.
                if (dbreader != null) {
                    dbreader.Close();
                    dbreader.Dispose();
                }
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts with no column list, in this order: jjjjmm, ta1, the server's current time from
        /// getDate(), then UserNameErledigt. The table's column order must therefore match this
        /// sequence.
        /// </summary>
        public void insert()
        {
            Log.getInstance().info(this, "stamm..ADBChecked - Insert Into DB ...");
            SqlConnection conn = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // Gives the statement up to 240 seconds before SqlClient raises a timeout.
                cmd.CommandTimeout = 240;
                cmd.CommandText = "INSERT INTO stamm..ADBChecked VALUES "
                    + "(@jjjjmm, @ta1, getDate(), @userNameErledigt)";
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@ta1", System.Data.SqlDbType.Int);
                // The parameter is sized to 40, so SqlClient sends at most 40 characters of a
                // longer name.
                cmd.Parameters.Add("@userNameErledigt", System.Data.SqlDbType.VarChar, 40);
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Parameters["@ta1"].Value = ta1;
                cmd.Parameters["@userNameErledigt"].Value = UserNameErledigt;
                cmd.Prepare();
                cmd.ExecuteNonQuery();

                Log.getInstance().info(this, "Insert erfolgreich!");
            }
            catch (Exception ex) {
                Log.getInstance().error("ADBChecked", "Fehler beim INSERT stamm..Retax.", ex);
                throw;
            }
            finally {
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Overwrites only the user name of the row with this jjjjmm and ta1. LastChange keeps its
        /// old value, and nothing changes when no row matches.
        /// </summary>
        public void UpdateUserNameErledigt()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "UPDATE stamm..ADBChecked SET "
                    + "userNameErledigt = @userNameErledigt "
                    + "WHERE JJJJMM = @jjjjmm AND TA1 = @ta1";
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@ta1", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@userNameErledigt", System.Data.SqlDbType.VarChar, 40);

                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Parameters["@ta1"].Value = ta1;
                cmd.Parameters["@userNameErledigt"].Value = UserNameErledigt;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex) {
                Log.getInstance().error(this, "Exception bei Methode: UpdateUserNameErledigt() stamm..ADBChecked():\n\n", ex);
                throw;
            }
            finally {
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
    }
}
