/*
 * Keeps one stored millisecond timestamp per ApoIK in the LastStatusReceived table, together with
 * its creation and last modification times. InsertOrUpdate first counts existing rows for the
 * ApoIK and then either updates or inserts, so a caller can record the latest time without knowing
 * whether a row exists yet. GetTimeInMillisecoundsOfLastReceive reads the value back and falls
 * back to DEFAULT_START_TIME_IN_MS when no row exists. Each database call opens its own
 * connection, closes it in finally, and logs then rethrows exceptions.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib; 

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    /// <summary>
    /// Mapping der Datenbank Tabelle EREZEPT..LastStatusReceived
    /// CREATE TABLE [dbo].[LastStatusReceived]
    /// (
    ///  [ApoIK] integer NOT NULL,
    ///  [TimeInMs] bigint NOT NULL,
    ///  [ModifyDate] datetime NOT NULL,
    ///  [CreateDate] datetime NOT NULL
    /// )
    /// </summary>
    public class LastStatusReceived
    {
        /// <summary>
        /// Standardwert für den Start der Abfrage an Data-Safe falls noch keine Statusabfrage für den Apotheken IK erfolgt ist
        /// 01.02.2023 00:00:00 Uhr in Millisekunden seit dem EPOC-Start 
        /// </summary>
        public static long DEFAULT_START_TIME_IN_MS = 1675206000000;

        /// <summary>
        /// Der Apotheken-IK
        /// </summary>
        private int apoIK;

        /// <summary>
        /// Die letzte StatusDateMilliseconds der letzen Abfrage im EPOC-Format (ms seit 01.01.1970 00:00:00)
        /// </summary>
        private long timeInMS;

        /// <summary>
        /// Datum und Zeit der letzten Änderung 
        /// </summary>
        private DateTime modifyDate;

        /// <summary>
        /// Datum und Zeit der Erstellung
        /// </summary>
        private DateTime createDate;

        /// <summary>
        /// Leaves all fields at their defaults. InsertOrUpdate fills apoIK and timeInMS afterwards,
        /// which is all that Insert and Update read.
        /// </summary>
        public LastStatusReceived()
        {
        }

        /// <summary>
        /// Used by GetLastStatusReceivedFor to build an object from a stored row.
        /// </summary>
        public LastStatusReceived(int apoIK, long timeInMS, DateTime modifyDate, DateTime createDate)
        {
            this.apoIK = apoIK;
            this.timeInMS = timeInMS;
            this.modifyDate = modifyDate;
            this.createDate = createDate;
        }

        /// <summary>
        /// True when any row exists for the ApoIK. This decides between Insert and Update, and
        /// between the stored time and the default.
        /// </summary>
        public static Boolean IsLastStatusReceivedExistingForApoIK(int apoIK)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM LastStatusReceived WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;

                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("LastStatusReceived",
                    "Fehler bei Methode IsLastStatusReceivedExistingForApoIKandJJMM() für ApoIK:  " + apoIK, ex);
                throw;
            }
            finally
            {
                // conn is null only if DBWork threw before returning a connection, in which case
                // Close is skipped.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes apoIK and timeInMS. Both date columns get the server time, so ModifyDate equals
        /// CreateDate on a new row, and the object's own date fields are not used.
        /// </summary>
        public void Insert()
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                // VALUES is positional and must follow the table column order ApoIK, TimeInMs,
                // ModifyDate, CreateDate.
                cmd.CommandText = "INSERT INTO LastStatusReceived VALUES (@ApoIK, @TimeInMs, getDate(), getDate())";
                cmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                cmd.Parameters.Add("@TimeInMs", SqlDbType.BigInt);
                cmd.Parameters["@ApoIK"].Value = apoIK;
                cmd.Parameters["@TimeInMs"].Value = timeInMS;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Fehler beim INSERT EREZEPT..LastStatusReceived.", ex);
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
        /// Removes every row for the ApoIK; afterwards GetTimeInMillisecoundsOfLastReceive returns
        /// the default start time again.
        /// </summary>
        public static void Delete(int apoIK)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM LastStatusReceived WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("LastStatusReceived", "Exception bei Methode: Delete", ex);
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
        /// Methode führt ein Insert in die Tabelle LastStatusReceived aus, falls es noch keinen Eintrag für den ApoIK gibt
        /// Wenn der Eintrag in der Tabelle existiert wird ein Update ausgeführt.
        /// </summary>
        /// <param name="apoIK"></param>
        /// <param name="timeInMilliSecOfLastReceive"></param>
        public static void InsertOrUpdate(int apoIK, long timeInMilliSecOfLastReceive)
        {
            // Only apoIK and timeInMS are set, since Insert and Update read nothing else.
            LastStatusReceived lastStatusReceivedForApoIK = new LastStatusReceived();
            lastStatusReceivedForApoIK.apoIK = apoIK;
            lastStatusReceivedForApoIK.timeInMS = timeInMilliSecOfLastReceive;

            // Example: on the first call for an ApoIK no row exists, so Insert creates one; every
            // later call updates TimeInMs and ModifyDate of that row.
            if (IsLastStatusReceivedExistingForApoIK(apoIK))
            {
                lastStatusReceivedForApoIK.Update();
            }
            else
            {
                lastStatusReceivedForApoIK.Insert();
            }
        }

        /// <summary>
        /// Same statement as the static Delete, using this object's apoIK field.
        /// </summary>
        public void Delete()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM LastStatusReceived WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("LastStatusReceived", "Exception bei Methode: Delete", ex);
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
        /// Changes only TimeInMs and ModifyDate, so CreateDate keeps the time of the first insert.
        /// If no row exists for apoIK, the statement affects no rows and raises no error.
        /// </summary>
        public void Update()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "UPDATE LastStatusReceived SET TimeInMs = @timeInMs, ModifyDate = getDate() WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                // Parameter types follow the table: Int for ApoIK, and BigInt for the millisecond
                // value, which does not fit in an int.
                cmd.Parameters.Add("@timeInMs", SqlDbType.BigInt);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@timeInMs"].Value = timeInMS;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: Update()", ex);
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
        /// Returns null when no row exists for the ApoIK; if several rows match, only the first one
        /// read is used.
        /// </summary>
        public static LastStatusReceived GetLastStatusReceivedFor(int apoIK)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader rd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                cmd = conn.CreateCommand();
                conn.Open();
                // ApoIK is not read back because the WHERE clause already makes it equal to the
                // argument.
                cmd.CommandText = "SELECT * FROM LastStatusReceived WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                rd = cmd.ExecuteReader();
                int colIndexTimeInMilliSec = rd.GetOrdinal("TimeInMs");
                int colIndexModifyDate = rd.GetOrdinal("ModifyDate");
                int colIndexCreateDate = rd.GetOrdinal("CreateDate");
                LastStatusReceived lastStatusReceived = null;
                // Each found row is also logged at info level through ToString.
                if (rd.Read())
                {
                    // TimeInMs is bigint, so it is read with GetInt64 into a long.
                    long timeInMilliSec = rd.GetInt64(colIndexTimeInMilliSec);
                    DateTime modifyDate = rd.GetDateTime(colIndexModifyDate);
                    DateTime createDate = rd.GetDateTime(colIndexCreateDate);
                    lastStatusReceived = new LastStatusReceived(apoIK, timeInMilliSec, modifyDate, createDate);
                    Log.getInstance().info("LastStatusReceived", lastStatusReceived.ToString());
                }

                return lastStatusReceived;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("LastStatusReceived", "Exception bei Methode: GetLastStatusReceivedFor()", ex);
                throw;
            }
            finally
            {
                // Released in reverse order of creation: reader first, then connection.
                if (rd != null)
                {
                    rd.Close();
                    rd.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Example: with a stored TimeInMs for the ApoIK this returns that value; for an ApoIK
        /// without a row it returns DEFAULT_START_TIME_IN_MS. The existence check comes first
        /// because GetLastStatusReceivedFor returns null for a missing row, and reading timeInMS
        /// from null would throw.
        /// </summary>
        public static Int64 GetTimeInMillisecoundsOfLastReceive(int apoIK)
        {
            if (IsLastStatusReceivedExistingForApoIK(apoIK))
            {
                return GetLastStatusReceivedFor(apoIK).timeInMS;
            }
            else
            {
                return DEFAULT_START_TIME_IN_MS;
            }
        }

        /// <summary>
        /// Used for the info log in GetLastStatusReceivedFor.
        /// </summary>
        public override string ToString()
        {
            return "LastStatusReceived: apoIK=" + apoIK + ", timeInMS=" + timeInMS + ", modifyDate=" + modifyDate + ", createDate=" + createDate;
        }
    }
}
