/*
 * Reads and writes templates in stamm..EinspruchBetreffVorlage, each made of a numeric BetreffId,
 * a Bezeichnung label and two texts, Betreff1 and Betreff2. GetAlleBetreffVorlagen loads all
 * templates as instances sorted by Bezeichnung. Insert, IsExistingBezeichnung and
 * DeleteByBetreff1und2 work on plain values without an instance, while deleteByBetreffId removes
 * the row behind a loaded instance. Each method opens its own connection from
 * DBWork.getConnectionForCatalogSTAMM, runs one parameterised statement, logs and rethrows any
 * exception, and closes the connection in finally.
 */
using De.BradeFen.CommonLib;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.Online.Retax
{
    public class EinspruchBetreffVorlage
    {
        /// <summary>
        /// Identifies the row for deleteByBetreffId. Insert never returns it, so in the code shown
        /// it is known only for instances read by GetAlleBetreffVorlagen.
        /// </summary>
        private int betreffId;
        private string bezeichnung;
        private string betreff1;
        private string betreff2;

        public int BetreffId
        {
            get { return betreffId; }
            set { this.betreffId = value; }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { this.bezeichnung = value; }
        }

        public string Betreff1
        {
            get { return betreff1; }
            set { this.betreff1 = value; }
        }

        public string Betreff2
        {
            get { return betreff2; }
            set { this.betreff2 = value; }
        }

        public EinspruchBetreffVorlage(int betreffId,
                                       string bezeichnung,
                                       string betreff1,
                                       string betreff2)
        {
            this.betreffId = betreffId;
            this.bezeichnung = bezeichnung;
            this.betreff1 = betreff1;
            this.betreff2 = betreff2;
        }

        /// <summary>
        /// Returns Bezeichnung, so lists and controls that display items through ToString show the
        /// label, not the two texts.
        /// </summary>
        public override String ToString()
        {
            return this.bezeichnung;
        }

        /// <summary>
        /// Removes the row whose BetreffId equals this instance's. It affects zero rows if that row
        /// is already gone.
        /// </summary>
        public void deleteByBetreffId()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM stamm..EinspruchBetreffVorlage "
                    + "WHERE BetreffId = @betreffId";
                cmd.Parameters.Add("@betreffId", System.Data.SqlDbType.Int);
                cmd.Parameters["@betreffId"].Value = betreffId;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e) {
                Log.getInstance().error(this, "Exception bei Methode: deleteByBetreffId():\n\n"
                    + e.ToString());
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
        /// Deletes every template whose Betreff1 and Betreff2 both equal the given texts, whatever
        /// its Bezeichnung, so several rows can go in one call.
        /// </summary>
        public static void DeleteByBetreff1und2(string betreff1, string betreff2)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM stamm..EinspruchBetreffVorlage "
                    + "WHERE Betreff1 = @betreff1 AND Betreff2 = @betreff2";
                cmd.Parameters.Add("@betreff1", System.Data.SqlDbType.VarChar, 256);
                cmd.Parameters.Add("@betreff2", System.Data.SqlDbType.VarChar, 256);
                cmd.Parameters["@betreff1"].Value = betreff1;
                cmd.Parameters["@betreff2"].Value = betreff2;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e) {
                Log.getInstance().error("EinspruchBetreffVorlage", "Exception bei Methode: DeleteByBetreff1und2():\n\n"
                    + e.ToString());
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
        /// Returns an empty list, not null, when the table has no rows.
        /// </summary>
        public static List<EinspruchBetreffVorlage> GetAlleBetreffVorlagen()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            List<EinspruchBetreffVorlage> result = new List<EinspruchBetreffVorlage>();
            SqlDataReader dbreader = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "SELECT * "
                                + "FROM stamm..EinspruchBetreffVorlage "
                                + "ORDER BY Bezeichnung ASC";
                cmd.Prepare();

                dbreader = cmd.ExecuteReader();

                int betreffId_ordinal = dbreader.GetOrdinal("BetreffId");
                int bezeichnung_ordinal = dbreader.GetOrdinal("Bezeichnung");
                int betreff1_ordinal = dbreader.GetOrdinal("Betreff1");
                int betreff2_ordinal = dbreader.GetOrdinal("Betreff2");

                // Rows arrive in ascending Bezeichnung order, and the list keeps that order.
                // GetString throws if any of the three text columns is NULL.
                while (dbreader.Read()) {
                    EinspruchBetreffVorlage betreffVorlage = new EinspruchBetreffVorlage(
                                dbreader.GetInt32(betreffId_ordinal),
                                dbreader.GetString(bezeichnung_ordinal),
                                dbreader.GetString(betreff1_ordinal),
                                dbreader.GetString(betreff2_ordinal));
                    result.Add(betreffVorlage);
                }

                return result;
            }
            catch (Exception ex) {
                Log.getInstance().error("EinspruchBetreffVorlage", "Exception bei Methode: GetAlleBetreffVorlagen():\n\n" + ex.ToString());
                throw;
            }
            finally {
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
        /// Checks nothing before inserting, so callers that want unique labels must ask
        /// IsExistingBezeichnung first.
        /// </summary>
        public static void Insert(string bezeichnung, string betreff1, string betreff2)
        {
            Log.getInstance().info("EinspruchBetreffVorlage", "stamm..EinspruchBetreffVorlage - Insert Into DB ...");
            SqlConnection conn = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                // With no column list and only three values, SQL Server must generate BetreffId
                // itself. The remaining columns must be in the order Bezeichnung, Betreff1,
                // Betreff2.
                cmd.CommandText = "INSERT INTO stamm..EinspruchBetreffVorlage VALUES "
                    + "(@Bezeichnung, @betreff1, @betreff2)";
                cmd.Parameters.Add("@Bezeichnung", System.Data.SqlDbType.VarChar, 256);
                cmd.Parameters.Add("@betreff1", System.Data.SqlDbType.VarChar, 256);
                cmd.Parameters.Add("@betreff2", System.Data.SqlDbType.VarChar, 256);
                cmd.Parameters["@Bezeichnung"].Value = bezeichnung;
                cmd.Parameters["@betreff1"].Value = betreff1;
                cmd.Parameters["@betreff2"].Value = betreff2;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex) {
                Log.getInstance().error("EinspruchBetreffVorlage", "Fehler beim INSERT stamm..EinspruchBetreffVorlage.", ex);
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
        /// Unlike the other existence checks here, this one counts any number above zero as
        /// existing, so duplicate labels still give true.
        /// </summary>
        public static bool IsExistingBezeichnung(string bezeichnung)
        {
            SqlConnection conn = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..EinspruchBetreffVorlage "
                                + "WHERE Bezeichnung = @bezeichnung";
                cmd.Parameters.Add("@bezeichnung", System.Data.SqlDbType.VarChar, 256);
                cmd.Parameters["@bezeichnung"].Value = bezeichnung;
                cmd.Prepare();

                // For example, a count of 3 gives true and a count of 0 gives false.
                return (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
            }
            catch (Exception e) {
                Log.getInstance().error("EinspruchBetreffVorlage", "Fehler bei Methode IsExistingBezeichnung() für Bezeichnung:  " + bezeichnung, e);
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
