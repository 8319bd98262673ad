/*
 * Reads and refreshes rows of the stamm..HeartBeat table, one row per job identified by an integer
 * id. The static Beat methods stamp a row with SQL Server's getDate() and this machine's name. The
 * For methods load a row, together with the server's current time, into a HeartBeat instance.
 * isBeating compares those two server-side times, so its answer does not depend on the workstation
 * clock. Write errors are logged and swallowed, while read errors are logged and rethrown.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.Online {
    /**
     * <summary>
     *  Klasse zur Verwaltung einzelner Heartbeats 
     *  
     *  Die einzelnen zu ändernden Datenbank-Tabellen Spalten (HeartId, Timestamp, computerName) sind eigentlich immer gleich.
     *  Es kommt also nur noch eine variable ID dazu über die der spezifische Heartbeat verändert wird.
     *  
     *  Tabelle: stamm..HeartBeat
     *  Spalten: 
     *         HeartId int 
     *         LastBeatDate datetime 
     *         WorkstationName varchar(40)
     *         
     *  (
     *    HeartId: frei wählbare Zahlen (aber eindeutig)
     *    LastBeatDate: Datum/Uhrzeit des letzten Pulses
     *    WorkstationName: Name-Rechners des letzten Herzschlags      
     *  )
     * 
     * </summary>
     */
    public class HeartBeat{
        /// <summary>
        /// Each value is the HeartId key of a row. Beats only UPDATE, so a row for the id must
        /// already exist for a beat to take effect.
        /// </summary>
        public enum HeartBeatId {
            AbrufNachrichten                = 1,
            DordadexKonstanten                  = 2,
            AbrufReklamationen              = 3,
            ResendAnlage3                   = 4,
            TA7Datensicherung               = 5,
            HousekeepingOnlineKeys			= 6
		};

        private int heartId;
        private string workstationName;
        private DateTime lastBeatDate;
        private DateTime currentSQLServerDate;
        
        public HeartBeat(int heartId, string workstationName, DateTime lastBeatDate, DateTime currentSQLServerDate){
            this.HeartId = heartId;
            this.WorkstationName = workstationName;
            this.LastBeatDate = lastBeatDate;
            this.CurrentSQLServerDate = currentSQLServerDate;
        }

        public int HeartId
        {
            get { return heartId; }
            set { heartId = value; }
        }

        public string WorkstationName
        {
            get { return workstationName; }
            set { workstationName = value; }
        }

        public DateTime LastBeatDate
        {
            get { return lastBeatDate; }
            set { lastBeatDate = value; }
        }

        public DateTime CurrentSQLServerDate
        {
            get { return currentSQLServerDate; }
            set { currentSQLServerDate = value; }
        }


        public override string ToString() {
            return "HeartId=" + this.heartId 
                        + ", WorkstationName=" + this.workstationName
                        + ", LastBeatDate=" + this.lastBeatDate
                        + ", CurrentSQLServerDate=" + this.currentSQLServerDate;
        }

        /// <summary>
        /// Identity is the id alone, so two snapshots of one row loaded at different times compare
        /// equal. GetHashCode uses only heartId to stay consistent with this.
        /// </summary>
        public override bool Equals(object obj) {
            HeartBeat heartBeat = obj as HeartBeat;
            return ((heartBeat != null) && (this.heartId == heartBeat.heartId));
        }

        public override int GetHashCode() {
            return 929192894 + this.heartId.GetHashCode();
        }

               
        /// <summary>
        /// Each wrapper casts its enum value to the int key and delegates, so callers never pass
        /// raw numbers.
        /// </summary>
        public static void BeatForAbrufNachrichten() {
            BeatForHeartBeatId((int)HeartBeatId.AbrufNachrichten);
        }

        public static void BeatForAbrufDordadexKonstanten() {
            BeatForHeartBeatId((int)HeartBeatId.DordadexKonstanten);
        }
        
        public static void BeatForAbrufReklamationen() {
            BeatForHeartBeatId((int)HeartBeatId.AbrufReklamationen);
        }
        
        public static void BeatForResendAnlage3() {
            BeatForHeartBeatId((int)HeartBeatId.ResendAnlage3);
        }
        
        public static void BeatForTA7Datensicherung() {
            BeatForHeartBeatId((int)HeartBeatId.TA7Datensicherung);
        }

        public static void BeatForHousekeepingOnlineKeys()
        {
            BeatForHeartBeatId((int)HeartBeatId.HousekeepingOnlineKeys);
        }


        /// <summary>
        /// Opens a fresh connection to the stamm catalog per call and sets LastBeatDate from the
        /// server clock, not DateTime.Now. If no row matches, zero rows change and nothing signals
        /// it. Any exception is only logged, so a failing beat never interrupts the calling job.
        /// </summary>
        private static void BeatForHeartBeatId(int heartBeatId){
            SqlConnection conn = null;
            SqlCommand cmd = null;
            
            try {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "UPDATE stamm..HeartBeat SET LastBeatDate = getDate(), WorkstationName = @WorkstationName " +
                                    " WHERE HeartId = @HeartBeatId";
                cmd.Parameters.Add("@WorkstationName", SqlDbType.VarChar, 40);
                cmd.Parameters.Add("@HeartBeatId", SqlDbType.Int);
                cmd.Parameters["@WorkstationName"].Value = Environment.MachineName;
                cmd.Parameters["@HeartBeatId"].Value = heartBeatId;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            } catch (Exception ex){
                Log.getInstance().error("HeartBeat", "Exception bei Methode: BeatForHeartBeatId().", ex);
            } finally{
                // The connection is closed here whether the update succeeded or threw.
                if (conn != null){
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public static HeartBeat ForAbrufNachrichten()
        {
            return ForHeartBeatId((int)HeartBeatId.AbrufNachrichten);
        }

        public static HeartBeat ForAbrufDordadexKonstanten()
        {
            return ForHeartBeatId((int)HeartBeatId.DordadexKonstanten);
        }

        public static HeartBeat ForAbrufOffenenReklamationen()
        {
            return ForHeartBeatId((int)HeartBeatId.AbrufReklamationen);
        }

        public static HeartBeat ForResendAnlage3()
        {
            return ForHeartBeatId((int)HeartBeatId.ResendAnlage3);
        }

        public static HeartBeat ForTA7Datensicherung()
        {
            return ForHeartBeatId((int)HeartBeatId.TA7Datensicherung);
        }

        public static HeartBeat ForHousekeepingOnlineKeys()
        {
            return ForHeartBeatId((int)HeartBeatId.HousekeepingOnlineKeys);
        }


        /// <summary>
        /// Returns null when no row has the id, so callers must check before calling isBeating.
        /// Errors are logged and rethrown, unlike in the beat path. These include a NULL
        /// WorkstationName or LastBeatDate, which GetString or GetDateTime cannot read.
        /// </summary>
        private static HeartBeat ForHeartBeatId(int heartBeatId){
            SqlConnection conn = null;
            SqlCommand cmd = null;

            HeartBeat heartBeat = null;

            SqlDataReader reader = null;
            try{
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // getDate() is read in the same query, so the reference time comes from the same
                // server clock that wrote LastBeatDate.
                cmd.CommandText = "SELECT h.*, getDate() AS CurrentSQLServerDate FROM stamm..HeartBeat h WHERE HeartId = @HeartId";
                cmd.Prepare();
                cmd.Parameters.Add("@HeartId", SqlDbType.Int);
                cmd.Parameters["@HeartId"].Value = heartBeatId;

                reader = cmd.ExecuteReader();

                // Column ordinals are available from the reader's schema before the first Read, so
                // they are looked up once up front.
                int colWorkstationName = reader.GetOrdinal("WorkstationName");
                int colLastBeatDate = reader.GetOrdinal("LastBeatDate");
                int colCurrentSQLServerDate = reader.GetOrdinal("CurrentSQLServerDate");

                // Only the first row is read; a further row with the same id would be ignored.
                if (reader.Read()){
                    heartBeat = new HeartBeat(heartBeatId, reader.GetString(colWorkstationName), reader.GetDateTime(colLastBeatDate),
                                                reader.GetDateTime(colCurrentSQLServerDate));
                }

                // The finally block still closes the reader and then the connection after this
                // return.
                return heartBeat;
            }catch (Exception ex){
                Log.getInstance().error("HeartBeat", "Exception bei Methode: ForHeartBeatId() mit Id: " + heartBeatId, ex);
                throw;
            }finally{
                if(reader != null){
                    reader.Close();
                    reader.Dispose();
                }
                if (conn != null){
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Example: a LastBeatDate of 10:00:00 and a server time of 10:06:59 give 6.98 minutes, so
        /// the result is true. At 10:07:00 the span reaches 7 and the result is false. A
        /// LastBeatDate ahead of the server time gives a negative span and still counts as beating.
        /// </summary>
        public bool isBeating(){
            TimeSpan span = new TimeSpan(this.currentSQLServerDate.Ticks - this.lastBeatDate.Ticks);
			if (span.TotalMinutes >= 7) {
                return false;
            }else{
                return true;
            }
        }
    }

}
