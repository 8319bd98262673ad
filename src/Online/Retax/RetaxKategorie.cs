/*
 * Represents one row of stamm..RetaxKategorien, an id with a category name, and reads and writes
 * that table directly. GetAlleRetaxKategorien loads every row sorted by name, insert assigns the
 * next free id and stores the object, and delete removes the row with the object's id. Each
 * database method opens its own connection, logs any exception before rethrowing it, and closes
 * the connection in finally.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.Online.Retax
{
    public class RetaxKategorie
    {

        private int kategorieId;

        private string kategorie;

        public RetaxKategorie(int kategorieId, string kategorie)
        {
            this.kategorieId = kategorieId;
            this.kategorie = kategorie;
        }

        /// <summary>
        /// Returns the bare name, so any string conversion of the object shows the category.
        /// </summary>
        public override string ToString()
        {
            return kategorie;
        }

        public string getKategorie()
        {
            return kategorie;
        }

        /// <summary>
        /// Deletes by kategorieId only; an id that matches no row deletes nothing and raises no
        /// error.
        /// </summary>
        public void delete()
        {
            SqlConnection c = null;
            SqlCommand cmd = null;
            try
            {
                c = DBWork.getConnectionForCatalogSTAMM();
                cmd = c.CreateCommand();
                c.Open();

                cmd.CommandText = "DELETE FROM stamm..RetaxKategorien WHERE KategorieId = @kategorieId";
                cmd.Parameters.Add("@kategorieId", System.Data.SqlDbType.Int);
                cmd.Parameters["@kategorieId"].Value = kategorieId;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (c != null)
                {
                    c.Close();
                    c.Dispose();
                }
            }
        }

        /// <summary>
        /// Columns are located by name with GetOrdinal, so SELECT * works whatever the column
        /// order. An empty table returns an empty list.
        /// </summary>
        public static List<RetaxKategorie> GetAlleRetaxKategorien()
        {
            SqlConnection c = null;
            SqlCommand cmd = null;
            List<RetaxKategorie> listOfKategorien = new List<RetaxKategorie>();
            SqlDataReader dr = null;
            try
            {
                c = DBWork.getConnectionForCatalogSTAMM();
                cmd = c.CreateCommand();
                c.Open();

                cmd.CommandText = "SELECT * FROM stamm..RetaxKategorien ORDER BY Kategorie";
                cmd.Prepare();
                dr = cmd.ExecuteReader();
                int ordKategorieId = dr.GetOrdinal("KategorieId");
                int ordKategorie = dr.GetOrdinal("Kategorie");

                while (dr.Read())
                {
                    // GetString expects a non-null name; a NULL Kategorie throws, and that
                    // exception is logged and rethrown.
                    RetaxKategorie rk = new RetaxKategorie(dr.GetInt32(ordKategorieId), dr.GetString(ordKategorie));
                    listOfKategorien.Add(rk);
                }
                return listOfKategorien;
            }
            catch (Exception e)
            {
                Log.getInstance().error("RetaxKategorie", "Exception bei Methode: GetAlleRetaxKategorien():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                if (c != null)
                {
                    c.Close();
                    c.Dispose();
                }
            }
        }

        /// <summary>
        /// Replaces kategorieId with the next id before inserting, so any id passed to the
        /// constructor is discarded. After success the object holds the stored id.
        /// </summary>
        public void insert()
        {
            Log.getInstance().info(this, "stamm..RetaxKategorien - Insert Into DB ...");
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                command.CommandTimeout = 240;
                // The id comes from a separate query on its own connection, which runs while this
                // connection is already open.
                kategorieId = getNextKategorieId();
                // VALUES is positional, so the table's columns must come in this order: id first,
                // then name.
                command.CommandText = "INSERT INTO stamm..RetaxKategorien VALUES (@kategorieId, @kategorie)";
                command.Parameters.Add("@kategorieId", System.Data.SqlDbType.Int);
                command.Parameters.Add("@kategorie", System.Data.SqlDbType.VarChar, 100);
                command.Parameters["@kategorieId"].Value = kategorieId;
                command.Parameters["@kategorie"].Value = kategorie;
                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("RetaxKategorie", "Fehler beim INSERT stamm..RetaxKategorien.", ex);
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
        /// Returns the highest id plus one, or 1 for an empty table, because IsNull turns the
        /// missing maximum into 0; e.g. a maximum of 7 gives 8.
        /// </summary>
        private int getNextKategorieId()
        {
            SqlConnection c = null;
            SqlCommand cmd = null;
            try
            {
                c = DBWork.getConnectionForCatalogSTAMM();
                cmd = c.CreateCommand();
                c.Open();

                cmd.CommandText = "SELECT IsNull(max(KategorieId), 0)+1 AS Anzahl FROM stamm..RetaxKategorien";
                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: getNextKategorieId():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (c != null)
                {
                    c.Close();
                    c.Dispose();
                }
            }
        }
    }
}
