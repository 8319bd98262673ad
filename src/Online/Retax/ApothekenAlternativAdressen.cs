/*
 * Holds one row of the stamm..ApothekenAlternativAdressen table, keyed by ApoIK and carrying the
 * text fields ApoName, Inhaber, Strasse, Plz, Ort and SonstigeAngaben. Callers test for a row with
 * isExistingForApoIK, load one with ForApoIK, or build an instance through the constructor and
 * properties. They then store it with insert or update, or remove it with delete. Each database
 * method opens its own connection from DBWork.getConnectionForCatalogSTAMM, sends one
 * parameterised statement, logs and rethrows failures, and closes the connection in finally. Every
 * statement matches on ApoIK alone, so that field decides which row is written or removed.
 */
using De.BradeFen.CommonLib;
using De.BradeFen.DBCoreLib;
using System;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.Online.Retax
{
    public class ApothekenAlternativAdressen
    {
        private int apoIK;
        private string apoName;
        private string inhaber;
        private string strasse;
        private string plz;
        private string ort;
        private string sonstigeAngaben;

        /// <summary>
        /// Changing ApoIK changes which row the next update or delete affects, because those
        /// statements match on it alone.
        /// </summary>
        public int ApoIK
        {
            get { return apoIK; }
            set { this.apoIK = value; }
        }

        public string ApoName
        {
            get { return apoName; }
            set { this.apoName = value; }
        }

        public string Inhaber
        {
            get { return inhaber; }
            set { this.inhaber = value; }
        }

        public string Strasse
        {
            get { return strasse; }
            set { this.strasse = value; }
        }

        public string Plz
        {
            get { return plz; }
            set { this.plz = value; }
        }

        public string Ort
        {
            get { return ort; }
            set { this.ort = value; }
        }

        public string SonstigeAngaben
        {
            get { return sonstigeAngaben; }
            set { this.sonstigeAngaben = value; }
        }

        /// <summary>
        /// The same constructor serves new records and ForApoIK. It checks nothing, so null or
        /// over-long strings reach the database methods unchanged.
        /// </summary>
        public ApothekenAlternativAdressen(int apoIK, string apoName, string inhaber, string strasse, string plz, string ort, string sonstigeAngaben)
        {
            this.apoIK = apoIK;
            this.apoName = apoName;
            this.inhaber = inhaber;
            this.strasse = strasse;
            this.plz = plz;
            this.ort = ort;
            this.sonstigeAngaben = sonstigeAngaben;
        }

        /// <summary>
        /// Returns true only for a count of exactly 1. No row gives false, and so do two or more
        /// rows with the same ApoIK.
        /// </summary>
        public static bool isExistingForApoIK(int apoIK)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "SELECT count(*) AS Anzahl FROM stamm..ApothekenAlternativAdressen "
                                + "WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();

                return Convert.ToInt32(cmd.ExecuteScalar()) == 1;
            }
            catch (Exception ex) {
                Log.getInstance().error("ApothekenAlternativAdressen", "Exception bei Methode: isExistingForApoIK():\n\n"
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
        /// Deletes every row with this ApoIK, not only the one this instance was loaded from. Zero
        /// rows are affected when none exists.
        /// </summary>
        public void delete()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM stamm..ApothekenAlternativAdressen "
                    + "WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e) {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n"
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
        /// Returns null when no row has this ApoIK. Otherwise it builds an instance from the first
        /// row read.
        /// </summary>
        public static ApothekenAlternativAdressen ForApoIK(int apoIK)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            ApothekenAlternativAdressen apothek = null;
            SqlDataReader dbreader = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "SELECT * "
                                + "FROM stamm..ApothekenAlternativAdressen "
                                + "WHERE ApoIK = @apoIK";
                cmd.Prepare();

                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;

                dbreader = cmd.ExecuteReader();

                // Each column ordinal is resolved once. A renamed column fails here, before any
                // row is read.
                int apoName_ordinal = dbreader.GetOrdinal("ApoName");
                int inhaber_ordinal = dbreader.GetOrdinal("Inhaber");
                int strasse_ordinal = dbreader.GetOrdinal("Strasse");
                int plz_ordinal = dbreader.GetOrdinal("PLZ");
                int ort_ordinal = dbreader.GetOrdinal("Ort");
                int sonstigeAngaben_ordinal = dbreader.GetOrdinal("SonstigeAngaben");

                // Each GetString throws on a NULL value, so all six text columns must be filled
                // for the load to succeed.
                if (dbreader.Read()) {
                    apothek = new ApothekenAlternativAdressen(apoIK,
                                    dbreader.GetString(apoName_ordinal),
                                    dbreader.GetString(inhaber_ordinal),
                                    dbreader.GetString(strasse_ordinal),
                                    dbreader.GetString(plz_ordinal),
                                    dbreader.GetString(ort_ordinal),
                                    dbreader.GetString(sonstigeAngaben_ordinal));
                }

                return apothek;
            }
            catch (Exception e) {
                Log.getInstance().error("ApothekenAlternativAdressen", "Exception bei Methode: ForApoIK()", e);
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
        /// Inserts with no column list, in this order: ApoIK, the six text fields, then getDate()
        /// as the change time. The table layout must keep that column order.
        /// </summary>
        public void insert()
        {
            Log.getInstance().info(this, "stamm..ApothekenAlternativAdressen - Insert Into DB ...");
            SqlConnection conn = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                cmd.CommandText = "INSERT INTO stamm..ApothekenAlternativAdressen VALUES "
                    + "(@apoIK, @apoName, @inhaber, @strasse, "
                    + "@plz, @ort, @sonstigeAngaben, "
                    + "getDate())";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                // These sizes (60, 10 for Plz, 100 for SonstigeAngaben) cap what SqlClient sends.
                // A longer string is cut to that length before it reaches the server.
                cmd.Parameters.Add("@apoName", System.Data.SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@inhaber", System.Data.SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@strasse", System.Data.SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@plz", System.Data.SqlDbType.VarChar, 10);
                cmd.Parameters.Add("@ort", System.Data.SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@sonstigeAngaben", System.Data.SqlDbType.VarChar, 100);
                // SqlClient treats a parameter whose Value is null as not supplied, and the
                // statement then fails. Every text field must therefore hold a string, even an
                // empty one.
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@apoName"].Value = apoName;
                cmd.Parameters["@inhaber"].Value = inhaber;
                cmd.Parameters["@strasse"].Value = strasse;
                cmd.Parameters["@plz"].Value = plz;
                cmd.Parameters["@ort"].Value = ort;
                cmd.Parameters["@sonstigeAngaben"].Value = sonstigeAngaben;
                cmd.Prepare();
                cmd.ExecuteNonQuery();

                Log.getInstance().info(this, "Insert erfolgreich!");
            }
            catch (Exception ex) {
                Log.getInstance().error(this, "Fehler beim INSERT stamm..ApothekenAlternativAdressen.", ex);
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
        /// Overwrites all six text columns of the row with this ApoIK and sets LastChange to the
        /// server time. Nothing changes, and no error is raised, when no row matches. Named columns
        /// are used here, so column order does not matter the way it does for insert.
        /// </summary>
        public void update()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "UPDATE stamm..ApothekenAlternativAdressen SET "
                    + "ApoName                 = @apoName       , "
                    + "Inhaber                 = @inhaber       , "
                    + "Strasse                 = @strasse       , "
                    + "PLZ                     = @plz       , "
                    + "Ort                     = @ort       , "
                    + "SonstigeAngaben         = @sonstigeAngaben       , "
                    + "LastChange              = getDate()  "
                    + "WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@apoName", System.Data.SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@inhaber", System.Data.SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@strasse", System.Data.SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@plz", System.Data.SqlDbType.VarChar, 10);
                cmd.Parameters.Add("@ort", System.Data.SqlDbType.VarChar, 60);
                cmd.Parameters.Add("@sonstigeAngaben", System.Data.SqlDbType.VarChar, 100);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@apoName"].Value = apoName;
                cmd.Parameters["@inhaber"].Value = inhaber;
                cmd.Parameters["@strasse"].Value = strasse;
                cmd.Parameters["@plz"].Value = plz;
                cmd.Parameters["@ort"].Value = ort;
                cmd.Parameters["@sonstigeAngaben"].Value = sonstigeAngaben;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e) {
                // The exception text is appended to the log message, and the bare throw then
                // rethrows the original exception unchanged.
                Log.getInstance().error(this, "Exception bei Methode: UPDATE stamm..ApothekenAlternativAdressen():\n\n" + e.ToString());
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
        /// Returns ApoName, so anything that shows objects through ToString displays the name. The
        /// result is null if the instance was built with a null name.
        /// </summary>
        public override String ToString()
        {
            return this.apoName;
        }
    }
}
