/*
 * Holds one row of stamm..Mitarbeiter as an id and name pair, with static helpers that list,
 * insert, check and delete rows by name, plus an instance delete by id. Every database method
 * opens its own connection from DBWork.getConnectionForCatalogSTAMM and runs one prepared,
 * parameterised command. It closes that connection in finally, so calls share no connection or
 * transaction. Errors are written to Log and rethrown for the caller to handle. Objects are not
 * kept in step with the table: GetAlleMitarbeiter builds fresh instances, and setting
 * MitarbeiterName writes nothing back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;


namespace De.BradeFen.CommonLib.Objects
{
#pragma warning disable


    public class Mitarbeiter
    {

        private int mitarbeiterId;
        private string mitarbeiterName;

        /// <summary>
        /// Read-only: the id comes only from the constructor, and delete matches rows on this
        /// value.
        /// </summary>
        public int MitarbeiterId {  get { return mitarbeiterId; } }

        /// <summary>
        /// Setting the name changes only this object; none of the methods here writes it back to
        /// the table.
        /// </summary>
        public string MitarbeiterName { get { return mitarbeiterName; } set { mitarbeiterName = value; } }


        public Mitarbeiter(int mitarbeiterId, string mitarbeiterName)
        {
            this.mitarbeiterId = mitarbeiterId;
            this.mitarbeiterName = mitarbeiterName;
        }

        /// <summary>
        /// Returns the name alone, so any display that relies on ToString shows just the name; a
        /// null name yields null.
        /// </summary>
        public override string ToString()
        {
            return mitarbeiterName;
        }

        /// <summary>
        /// Deletes every row whose name matches, not just one. Zero matches is not an error,
        /// because the affected-row count from ExecuteNonQuery is ignored.
        /// </summary>
        public static void DeleteByName(string mitarbeiterName)
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "DELETE FROM stamm..Mitarbeiter WHERE MitarbeiterName = @mitarbeiterName";
                // With an explicit size of 64, SqlClient cuts a longer value to its first 64
                // characters, so only those are compared.
                comm.Parameters.Add("@mitarbeiterName", System.Data.SqlDbType.VarChar, 64);
                comm.Parameters["@mitarbeiterName"].Value = mitarbeiterName;

                comm.Prepare();
                comm.ExecuteNonQuery();

                return;
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("Mitarbeiter", "Exception bei Methode: DeleteByName():\n\n" + e.ToString());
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
        /// Removes the row with this object's id, and the object itself stays usable afterwards. An
        /// id with no row deletes nothing and raises no error.
        /// </summary>
        public void delete()
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "DELETE FROM stamm..Mitarbeiter WHERE MitarbeiterId = @mitarbeiterId";
                comm.Parameters.Add("@mitarbeiterId", System.Data.SqlDbType.Int);
                comm.Parameters["@mitarbeiterId"].Value = mitarbeiterId;

                comm.Prepare();
                comm.ExecuteNonQuery();

                return;
            }
            catch (System.Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + e.ToString());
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
        /// Sorting happens in SQL, so the list comes back ordered by MitarbeiterName. An empty
        /// table gives an empty list, not null.
        /// </summary>
        public static List<Mitarbeiter> GetAlleMitarbeiter()
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            List<Objects.Mitarbeiter> ret = new List<Objects.Mitarbeiter>();
            SqlDataReader dr = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "SELECT * FROM stamm..Mitarbeiter ORDER BY MitarbeiterName";

                comm.Prepare();
                dr = comm.ExecuteReader();
                // Column ordinals are looked up once before the loop and each row is then read by
                // position; a missing column throws here.
                int ordMitarbeiterId = dr.GetOrdinal("MitarbeiterId");
                int ordMitarbeiterName = dr.GetOrdinal("MitarbeiterName");

                while (dr.Read())
                {
                    // GetString throws on a NULL name, and that aborts the whole read through the
                    // catch block.
                    Objects.Mitarbeiter m = new Objects.Mitarbeiter(dr.GetInt32(ordMitarbeiterId), dr.GetString(ordMitarbeiterName));
                    ret.Add(m);
                }

                return ret;
            }
            catch (System.Exception exc)
            {
                Log.getInstance().error("Mitarbeiter", "Exception bei Methode: GetAlleMitarbeiter():\n\n" + exc.ToString());
                throw;
            }
            finally
            {
                // finally runs after the return value is set, so the reader and then the
                // connection are closed before the caller gets the list.
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }


        /// <summary>
        /// The INSERT gives no column list and passes only the name. Nothing here returns the id
        /// the new row receives, so a caller needing it must reload through GetAlleMitarbeiter.
        /// </summary>
        public static void Insert(string mitarbeiterName)
        {
            Log.getInstance().info("Mitarbeiter", "stamm..Mitarbeiter - Insert Into DB ...");
            SqlConnection myConn = null;
            try
            {
                myConn = DBWork.getConnectionForCatalogSTAMM();
                myConn.Open();

                SqlCommand comm = myConn.CreateCommand();
                comm.CommandTimeout = 240;
                comm.CommandText = "INSERT INTO stamm..Mitarbeiter VALUES (@mitarbeiterName)";
                comm.Parameters.Add("@mitarbeiterName", System.Data.SqlDbType.VarChar, 64);
                comm.Parameters["@mitarbeiterName"].Value = mitarbeiterName;

                comm.Prepare();
                comm.ExecuteNonQuery();
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("Mitarbeiter", "Fehler beim INSERT stamm..Mitarbeiter.", e);
                throw;
            }
            finally
            {
                if (myConn != null)
                {
                    myConn.Close();
                    myConn.Dispose();
                }
            }
        }

        public static bool IsExistingMitarbeiterName(string mitarbeiterName)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand comm = conn.CreateCommand();
                // The equality test follows the column's collation in SQL Server, so whether case
                // matters depends on the database setting. One or more matches give true.
                comm.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..Mitarbeiter WHERE MitarbeiterName = @mitarbeiterName";
                comm.Parameters.Add("@mitarbeiterName", System.Data.SqlDbType.VarChar, 64);
                comm.Parameters["@mitarbeiterName"].Value = mitarbeiterName;
                comm.Prepare();
                int anz = System.Convert.ToInt32(comm.ExecuteScalar());
                return anz > 0;
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("Mitarbeiter", "Fehler bei Methode IsExistingMitarbeiterName() für Bezeichnung:  " + mitarbeiterName, e);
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
