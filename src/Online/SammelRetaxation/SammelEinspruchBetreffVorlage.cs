/*
 * Represents one row of stamm..SammelEinspruchBetreffVorlage, with an id, a Bezeichnung and two
 * Betreff texts, and offers the database operations on that table. Each method opens its own
 * connection from DBWork.getConnectionForCatalogSTAMM and runs one parameterized statement. It
 * logs any exception before rethrowing it, and closes the connection in finally. Reading returns
 * new objects ordered by Bezeichnung. Inserting, checking for an existing Bezeichnung and deleting
 * by both Betreff texts are static, while deleting by id works on an instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation
{
    public class SammelEinspruchBetreffVorlage
    {
        private int betreffId;
        private string bezeichnung;
        private string betreff1;
        private string betreff2;

        public int BetreffId
        {
            get { return betreffId; }
            set { betreffId = value; }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }

        public string Betreff1
        {
            get { return betreff1; }
            set { betreff1 = value; }
        }

        public string Betreff2
        {
            get { return betreff2; }
            set { betreff2 = value; }
        }

        public SammelEinspruchBetreffVorlage(
              int betreffId,
              string bezeichnung,
              string betreff1,
              string betreff2
           )
        {
            this.betreffId = betreffId;
            this.bezeichnung = bezeichnung;
            this.betreff1 = betreff1;
            this.betreff2 = betreff2;
        }

        /// <summary>
        /// Returns Bezeichnung, so any display that relies on ToString shows that text.
        /// </summary>
        public override string ToString()
        {
            return bezeichnung;
        }

        /// <summary>
        /// Deletes every row whose BetreffId equals this object's. The object itself stays
        /// unchanged, and no error is raised when no row matches.
        /// </summary>
        public void DeleteByBetreffId()
        {
            SqlConnection dbConnection = null;
            SqlCommand dbCommand = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();

                dbCommand = dbConnection.CreateCommand();

                dbConnection.Open();

                dbCommand.CommandText =
                    "DELETE FROM stamm..SammelEinspruchBetreffVorlage " +
                    "WHERE BetreffId = @betreffId";

                dbCommand.Parameters.Add("@betreffId", SqlDbType.Int);
                dbCommand.Parameters["@betreffId"].Value = this.betreffId;

                // Prepare requires every parameter to have an explicitly set type, which the Int
                // declaration above provides.
                dbCommand.Prepare();
                dbCommand.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: DeleteByBetreffId():\n\n" + ex.ToString());
                // A bare throw rethrows the original exception with its stack trace after it has
                // been logged.
                throw;
            }
            finally
            {
                // Runs on success, on the early return and on exceptions alike, so the connection
                // is closed on every path once it was obtained.
                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes all rows whose Betreff1 and Betreff2 both equal the given texts, whatever their
        /// Bezeichnung or id.
        /// </summary>
        public static void DeleteByBetreff1und2(string betreff1, string betreff2)
        {
            SqlConnection dbConnection = null;
            SqlCommand dbCommand = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();

                dbCommand = dbConnection.CreateCommand();

                dbConnection.Open();

                dbCommand.CommandText =
                    "DELETE FROM stamm..SammelEinspruchBetreffVorlage " +
                    "WHERE Betreff1 = @betreff1 AND Betreff2 = @betreff2";

                // Variable-length parameters need an explicit size before Prepare. Values longer
                // than 256 characters are truncated to that size when sent.
                dbCommand.Parameters.Add("@betreff1", SqlDbType.VarChar, 256);
                dbCommand.Parameters.Add("@betreff2", SqlDbType.VarChar, 256);

                dbCommand.Parameters["@betreff1"].Value = betreff1;
                dbCommand.Parameters["@betreff2"].Value = betreff2;

                dbCommand.Prepare();
                dbCommand.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("SammelEinspruchBetreffVorlage", "Exception bei Methode: DeleteByBetreff1und2():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }

        public static List<SammelEinspruchBetreffVorlage> GetAlleSammelEinspruchBetreffVorlagen()
        {
            SqlConnection dbConnection = null;
            SqlCommand dbCommand = null;

            List<SammelEinspruchBetreffVorlage> retList = new List<SammelEinspruchBetreffVorlage>();

            SqlDataReader dataReader = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();

                dbCommand = dbConnection.CreateCommand();

                dbConnection.Open();

                // SELECT * is read by column name through GetOrdinal, so the table's column order
                // does not matter here.
                dbCommand.CommandText =
                    "SELECT * FROM stamm..SammelEinspruchBetreffVorlage ORDER BY Bezeichnung ASC";

                dbCommand.Prepare();

                dataReader = dbCommand.ExecuteReader();

                // Ordinals are resolved once before the loop, and a missing column throws here
                // before any row is read.
                int iBetreffId = dataReader.GetOrdinal("BetreffId");
                int iBezeichnung = dataReader.GetOrdinal("Bezeichnung");
                int iBetreff1 = dataReader.GetOrdinal("Betreff1");
                int iBetreff2 = dataReader.GetOrdinal("Betreff2");

                while (dataReader.Read())
                {
                    // GetInt32 and GetString throw on NULL values. A row with NULL in any of these
                    // four columns therefore aborts the whole read through the catch block.
                    SammelEinspruchBetreffVorlage betreffVorlage = new SammelEinspruchBetreffVorlage(
                        dataReader.GetInt32(iBetreffId),
                        dataReader.GetString(iBezeichnung),
                        dataReader.GetString(iBetreff1),
                        dataReader.GetString(iBetreff2)
                        );

                    retList.Add(betreffVorlage);
                }

                // The finally block still closes the reader and the connection after this return.
                return retList;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("SammelEinspruchBetreffVorlage", "Exception bei Methode: GetAlleBetreffVorlagen():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }

                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts one row without supplying BetreffId. With no column list, the three values fill
        /// the table's insertable columns in their declared order.
        /// </summary>
        public static void Insert(
           string bezeichnung,
           string betreff1,
           string betreff2
            )
        {
            // Logged before connecting, so this line appears even when the insert then fails.
            Log.getInstance().info("SammelEinspruchBetreffVorlage", "stamm..SammelEinspruchBetreffVorlage - Insert Into DB ...");

            SqlConnection dbConnection = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();

                dbConnection.Open();

                SqlCommand dbCommand = dbConnection.CreateCommand();

                // Allows the statement up to 240 seconds before SqlClient times out.
                dbCommand.CommandTimeout = 240;

                dbCommand.CommandText =
                    "INSERT INTO stamm..SammelEinspruchBetreffVorlage " +
                    "VALUES (@Bezeichnung, @betreff1, @betreff2)";

                dbCommand.Parameters.Add("@Bezeichnung", SqlDbType.VarChar, 256);
                dbCommand.Parameters.Add("@betreff1", SqlDbType.VarChar, 256);
                dbCommand.Parameters.Add("@betreff2", SqlDbType.VarChar, 256);

                dbCommand.Parameters["@Bezeichnung"].Value = bezeichnung;
                dbCommand.Parameters["@betreff1"].Value = betreff1;
                dbCommand.Parameters["@betreff2"].Value = betreff2;

                dbCommand.Prepare();
                dbCommand.ExecuteNonQuery();

                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("SammelEinspruchBetreffVorlage", "Fehler beim INSERT stamm..SammelEinspruchBetreffVorlage.", ex);
                throw;
            }
            finally
            {
                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Counts rows with exactly this Bezeichnung and returns true for one or more.
        /// Convert.ToInt32 turns the scalar COUNT result into an int.
        /// </summary>
        public static bool IsExistingBezeichnung(string bezeichnung)
        {
            SqlConnection dbConnection = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();

                dbConnection.Open();

                SqlCommand dbCommand = dbConnection.CreateCommand();

                dbCommand.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..SammelEinspruchBetreffVorlage WHERE Bezeichnung = @bezeichnung";

                dbCommand.Parameters.Add("@bezeichnung", SqlDbType.VarChar, 256);

                dbCommand.Parameters["@bezeichnung"].Value = bezeichnung;

                dbCommand.Prepare();

                return Convert.ToInt32(dbCommand.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("SammelEinspruchBetreffVorlage", "Fehler bei Methode IsExistingBezeichnung() für Bezeichnung:  " + bezeichnung, ex);
                throw;
            }
            finally
            {
                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }

    }

}
