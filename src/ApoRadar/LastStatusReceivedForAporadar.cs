/*
 * Keeps, per apoIK, the time in milliseconds of the last status received for ApoRadar, held in the
 * LastStatusReceivedForAporadar table of the STAMM catalog. InsertOrUpdate is the write entry
 * point: it checks for a row, then calls Update or Insert on a fresh instance.
 * GetTimeInMillisecoundsOfLastReceive is the read entry point and falls back to
 * DEFAULT_START_TIME_IN_MS when no row exists. Each database method opens its own connection from
 * DBWork, logs and rethrows failures, and closes the connection in finally. The class has no
 * access modifier, so it is internal to its assembly.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.ApoRadar {
    class LastStatusReceivedForAporadar {

        /// <summary>
        /// GetTimeInMillisecoundsOfLastReceive hands out this value for an apoIK that has no row
        /// yet.
        /// </summary>
        public static long DEFAULT_START_TIME_IN_MS = 1656626400000;

        private int apoIK;
        private long abrufZeitpunktInMS;
        /// <summary>
        /// Filled only when GetLastStatusReceivedFor reads a row and otherwise left at DateTime's
        /// default; Insert and Update never use these fields, because the server sets both columns
        /// with getDate().
        /// </summary>
        private DateTime modifyDate;
        private DateTime createDate;

        public LastStatusReceivedForAporadar() {
        }
        public LastStatusReceivedForAporadar(int apoIK, 
            long abrufZeitpunktInMS, DateTime modifyDate, DateTime createDate) {
            this.apoIK = apoIK;
            this.abrufZeitpunktInMS = abrufZeitpunktInMS;
            this.modifyDate = modifyDate;
            this.createDate = createDate;
        }
        
        /// <summary>
        /// COUNT(*) always yields one row, so any count above zero means at least one row exists
        /// for this apoIK.
        /// </summary>
        public static bool IsLastStatusReceivedExistingForApoIK(int apoIK) {
            SqlConnection myConnection = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                myConnection.Open();
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM LastStatusReceivedForAporadar " +
                    "WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                int anzahl = Convert.ToInt32(cmd.ExecuteScalar());
                return anzahl > 0;
            }
            catch (Exception e) {
                Log.getInstance().error("LastStatusReceivedForAporadar",
                    "Fehler bei Methode IsLastStatusReceivedExistingForApoIKandFunktionsname() für ApoIK:  " + apoIK,
                    e);
                throw;
            }
            finally {
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }

        /// <summary>
        /// Uses only the apoIK and abrufZeitpunktInMS fields. Both date columns get the same server
        /// time, so their order in the positional VALUES list does not matter, but the first two
        /// values must follow the table's first two columns.
        /// </summary>
        public void Insert() {
            SqlConnection myConnection = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                myConnection.Open();
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandTimeout = 240;
                cmd.CommandText = "INSERT INTO LastStatusReceivedForAporadar " +
                    "VALUES (@ApoIK, @AbrufZeitpunktInMS, getDate(), getDate())";
                cmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@AbrufZeitpunktInMS", System.Data.SqlDbType.BigInt);
                cmd.Parameters["@ApoIK"].Value = apoIK;
                cmd.Parameters["@AbrufZeitpunktInMS"].Value = abrufZeitpunktInMS;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            } catch (Exception e) {
                Log.getInstance().error(this, "Fehler beim INSERT STAMM..LastStatusReceivedForAporadar.", e);
                throw;
            }
            finally {
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }
        /// <summary>
        /// Static counterpart of the instance Delete, taking the IK as an argument; both remove
        /// every row of that apoIK.
        /// </summary>
        public static void Delete(int apoIK) {
            SqlConnection myConnection = null;
            SqlCommand cmd = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                cmd = myConnection.CreateCommand();
                myConnection.Open();
                cmd.CommandText = "DELETE FROM LastStatusReceivedForAporadar WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e) {
                Log.getInstance().error("LastStatusReceivedForAporadar", "Exception bei Methode: Delete", e);
                throw;
            }
            finally {
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }

        /// <summary>
        /// Builds a bare instance, sets its private fields directly (allowed inside the class) and
        /// writes it; the existence check runs as its own query before the write, so each call
        /// opens two connections.
        /// </summary>
        public static void InsertOrUpdate(int apoIK, long timeInMilliSecOfLastReceive) {

            LastStatusReceivedForAporadar a = new LastStatusReceivedForAporadar();
            a.apoIK = apoIK;
            a.abrufZeitpunktInMS = timeInMilliSecOfLastReceive;

            // Update keeps CreateDate and only moves ModifyDate, whereas Insert sets both to the
            // current server time.
            if (IsLastStatusReceivedExistingForApoIK(apoIK)) {
                a.Update();
            } 
            else {
                a.Insert();
            }
        }

        /// <summary>
        /// Same statement as the static Delete, taking the IK from this instance's apoIK field.
        /// </summary>
        public void Delete() {
            SqlConnection myConnection = null;
            SqlCommand cmd = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                cmd = myConnection.CreateCommand();
                myConnection.Open();
                cmd.CommandText = "DELETE FROM LastStatusReceivedForAporadar WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e) {
                Log.getInstance().error("LastStatusReceivedForAporadar", "Exception bei Methode: Delete", e);
                throw;
            }
            finally {
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }

        /// <summary>
        /// Overwrites AbrufZeitpunktInMS on every row of this apoIK; if there is none, zero rows
        /// change and no error is raised.
        /// </summary>
        public void Update() {
            SqlConnection myConnection = null;
            SqlCommand cmd = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                cmd = myConnection.CreateCommand();
                myConnection.Open();
                cmd.CommandText = "UPDATE LastStatusReceivedForAporadar " +
                    "SET AbrufZeitpunktInMS = @abrufZeitpunktInMS, ModifyDate = getDate() WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@abrufZeitpunktInMS", System.Data.SqlDbType.BigInt);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@abrufZeitpunktInMS"].Value = abrufZeitpunktInMS;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            } catch (Exception e) {
                Log.getInstance().error(this, "Exception bei Methode: Update()", e);
                throw;
            }
            finally {
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }

        /// <summary>
        /// Returns null when no row exists; with several rows, only the first one the reader
        /// delivers is used.
        /// </summary>
        public static LastStatusReceivedForAporadar GetLastStatusReceivedFor(int apoIK) {
            SqlConnection myConnection = null;
            SqlCommand cmd = null;
            SqlDataReader dataReader = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                cmd = myConnection.CreateCommand();
                myConnection.Open();
                cmd.CommandText = "SELECT * FROM LastStatusReceivedForAporadar WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                dataReader = cmd.ExecuteReader();
                // GetOrdinal works before Read, from the result's schema, so these lookups run
                // once even when no row follows.
                int ordAbrufZeitpunktInMS = dataReader.GetOrdinal("AbrufZeitpunktInMS");
                int ordModifyDate = dataReader.GetOrdinal("ModifyDate");
                int ordCreateDate = dataReader.GetOrdinal("CreateDate");
                LastStatusReceivedForAporadar result = null;
                if (dataReader.Read()) {
                    // GetInt64 and GetDateTime throw if the stored column is NULL.
                    long abrufZeitpunktInMS = dataReader.GetInt64(ordAbrufZeitpunktInMS);
                    DateTime modifyDate = dataReader.GetDateTime(ordModifyDate);
                    DateTime createDate = dataReader.GetDateTime(ordCreateDate);

                    result = new LastStatusReceivedForAporadar(apoIK, abrufZeitpunktInMS, modifyDate, createDate);
                    Log.getInstance().info("LastStatusReceivedForAporadar", result.ToString());
                }
                return result;

            } catch (Exception e) {
                Log.getInstance().error("LastStatusReceivedForAporadar", 
                    "Exception bei Methode: GetLastStatusReceivedFor()", e);
                throw;
            }
            finally {
                if (dataReader != null) { dataReader.Close(); dataReader.Dispose(); }
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }
        /// <summary>
        /// For an apoIK that has a row, returns its stored time, otherwise
        /// DEFAULT_START_TIME_IN_MS; two queries run, first the count and then the read.
        /// </summary>
        public static long GetTimeInMillisecoundsOfLastReceive(int apoIK) {
            if(IsLastStatusReceivedExistingForApoIK(apoIK)) {
                return GetLastStatusReceivedFor(apoIK).abrufZeitpunktInMS;
            } else {
                return DEFAULT_START_TIME_IN_MS;
            }
        }

        /// <summary>
        /// modifyDate and createDate print DateTime's default for instances that were not read from
        /// the table.
        /// </summary>
        public override string ToString() {
            return "LastStatusReceivedForAporadar: apoIK=" + apoIK +
                ", abrufZeitpunktInMS=" + abrufZeitpunktInMS +
                ", modifyDate=" + modifyDate +
                ", createDate=" + createDate;
        }
    }
}
