/*
 * Holds one registration that links a token to a device, and moves it between XML and the
 * stamm..AppTokenDeviceToConfirm table. XmlSerializer uses the parameterless constructor and the
 * element names on the fields. The static reader builds a list of these objects from every row of
 * the table, while doSave inserts this instance and Delete removes rows by its token. Both dates
 * are kept as text and turned into DateTime only by the getters, which fall back to the current
 * time. Each database method opens and closes its own connection, logs any exception and rethrows
 * it.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.App
{
    [XmlRoot("AppTokenDevicePlain")]
    public class AppTokenDevicePlain
    {
        // Getter / Setter
        [XmlElement("token")]
        public string token;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("aponame")]
        public string aponame;
        [XmlElement("deviceId")]
        public string deviceId;
        [XmlElement("deviceName")]
        public string deviceName;
        /// <summary>
        /// The reader never fills this field, so loaded entries start as not deleted;
        /// DeviceDataSource.setTokenDeleted sets it, in memory only.
        /// </summary>
        [XmlElement("isDeleted")]
        public bool isDeleted;      
        [XmlElement("workstation")]
        public string workstation;
        [XmlElement("username")]
        public string username;       
        /// <summary>
        /// Text that must suit Tools.getDateTimeFromDDpMMpYYYYleerHHsMMsSS; null or empty reads
        /// back as the current time.
        /// </summary>
        [XmlElement("createDate")]
        public String createDate;       
        [XmlElement("lastChangeDate")]
        public String lastChangeDate;

        public AppTokenDevicePlain()
        {
        }

        /// <summary>
        /// Leaves isDeleted false and both dates null, so the date getters return the current time
        /// until the dates are set.
        /// </summary>
        public AppTokenDevicePlain(string token, int apoIK, string aponame, string deviceId, string deviceName, string workstation, string username)
        {
            this.token = token;
            this.apoIK = apoIK;
            this.aponame = aponame;
            this.deviceId = deviceId;
            this.deviceName = deviceName;
            this.workstation = workstation;
            this.username = username;        
        }

        public AppTokenDevicePlain(string token, int apoIK, string aponame, string deviceId, string deviceName,
                bool isDeleted, string workstation, string username, String createDate, String lastChangeDate)
        {
            this.token = token;
            this.apoIK = apoIK;
            this.aponame = aponame;
            this.deviceId = deviceId;
            this.deviceName = deviceName;
            this.isDeleted = isDeleted;
            this.workstation = workstation;
            this.username = username;
            this.createDate = createDate;
            this.lastChangeDate = lastChangeDate;
        }

        public override string ToString()
        {
            return "AppTokenDevicePlain [token=" + token + ", apoIK=" + apoIK + ", aponame=" + aponame + ", deviceId=" + deviceId
                    + ", deviceName=" + deviceName + ", isDeleted=" + isDeleted + ", workstation=" + workstation
                    + ", username=" + username + ", createDate=" + createDate + ", lastChangeDate=" + lastChangeDate + "]";
        }

        public DateTime getCreateDatumAsDateTime()
        {
            // A null or empty date gives DateTime.Now, so callers cannot tell a missing date from
            // one taken just now. For example, an entry built with the seven-argument constructor
            // reports its creation as the moment this getter is called.
            if (createDate == null || createDate.Length == 0)
            {
                return DateTime.Now;
            }
            return Tools.getDateTimeFromDDpMMpYYYYleerHHsMMsSS(createDate);
        }

        public DateTime getLastChangeDatumAsDateTime()
        {
            // Uses the same fallback as the creation date: missing text gives the current time.
            if (lastChangeDate == null || lastChangeDate.Length == 0)
            {
                return DateTime.Now;
            }
            return Tools.getDateTimeFromDDpMMpYYYYleerHHsMMsSS(lastChangeDate);
        }
      
        /// <summary>
        /// Reads every row of the confirm table into new objects; an empty table gives an empty
        /// list, not null.
        /// </summary>
        public static List<AppTokenDevicePlain> getListOfAppTokenDeviceToConfirm()
        {
            List<AppTokenDevicePlain> listOfAppTokenDecvicesPlain = new List<AppTokenDevicePlain>();

            SqlConnection conn = null;
            SqlCommand comm = null;
            SqlDataReader reader = null;

            try
            {             
                conn = DBWork.getConnectionForCatalogSTAMM();             
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "SELECT * FROM stamm..AppTokenDeviceToConfirm";
                comm.Prepare();
                reader = comm.ExecuteReader();

                // Column positions are looked up once by name, so the table's column order does
                // not matter here, but a missing column throws before any row is read.
                int oToken = reader.GetOrdinal("Token");
                int oApoIK = reader.GetOrdinal("ApoIK");
                int oAponame = reader.GetOrdinal("Aponame");
                int oDeviceId = reader.GetOrdinal("DeviceId");
                int oDeviceName = reader.GetOrdinal("DeviceName");               
                int oWorkstation = reader.GetOrdinal("Workstation");
                int oUsername = reader.GetOrdinal("Username");


                // Only seven columns are copied, so isDeleted stays false and both dates stay
                // null. GetString and GetInt32 throw when any of these columns holds a database
                // NULL.
                while (reader.Read())
                {
                    AppTokenDevicePlain appTokenDevicePlain = new AppTokenDevicePlain();
                    appTokenDevicePlain.token = reader.GetString(oToken);
                    appTokenDevicePlain.apoIK = reader.GetInt32(oApoIK);
                    appTokenDevicePlain.aponame = reader.GetString(oAponame);
                    appTokenDevicePlain.deviceId = reader.GetString(oDeviceId);
                    appTokenDevicePlain.deviceName = reader.GetString(oDeviceName);                    
                    appTokenDevicePlain.workstation = reader.GetString(oWorkstation);
                    appTokenDevicePlain.username = reader.GetString(oUsername);
                    listOfAppTokenDecvicesPlain.Add(appTokenDevicePlain);
                }
                return listOfAppTokenDecvicesPlain;
            }
            catch (Exception e)
            {
                // Logs the full exception text; the bare throw then rethrows it with its original
                // stack trace.
                Log.getInstance().error("AppTokenDevicePlain", "Exception bei Methode: getListOfAppTokenDeviceToConfirm():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                // Closes the reader before its connection; the null checks cover a failure that
                // happens before either object exists.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts this object as a new row. isDeleted and lastChangeDate are not written, and the
        /// creation time comes from the server's getDate(), not from createDate.
        /// </summary>
        public void doSave()
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand comm = conn.CreateCommand();
                comm.CommandTimeout = 120;
                // The VALUES list is positional, so the table must have exactly these columns in
                // this order: token, apoIK, aponame, device id, device name, workstation,
                // username, creation time.
                comm.CommandText = "INSERT INTO stamm..AppTokenDeviceToConfirm VALUES (@Token, @ApoIK, @ApoName, @DeviceId, @DeviceName, @Workstation, @Username, getDate())";
                // The declared types and sizes fix how values are sent: token and device id as
                // fixed-length 36-character text, the two names up to 40 characters, and
                // workstation and username up to 32.
                comm.Parameters.Add("@Token", System.Data.SqlDbType.Char, 36);
                comm.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);                
                comm.Parameters.Add("@ApoName", System.Data.SqlDbType.VarChar, 40);
                comm.Parameters.Add("@DeviceId", System.Data.SqlDbType.Char, 36);
                comm.Parameters.Add("@DeviceName", System.Data.SqlDbType.VarChar, 40);
                comm.Parameters.Add("@Workstation", System.Data.SqlDbType.VarChar, 32);
                comm.Parameters.Add("@Username", System.Data.SqlDbType.VarChar, 32);
              
                comm.Parameters["@Token"].Value = token;
                comm.Parameters["@ApoIK"].Value = apoIK;
                comm.Parameters["@ApoName"].Value = aponame;
                comm.Parameters["@DeviceId"].Value = deviceId;
                comm.Parameters["@DeviceName"].Value = deviceName;
                comm.Parameters["@Workstation"].Value = workstation;
                comm.Parameters["@Username"].Value = username;
                comm.Prepare();
                comm.ExecuteNonQuery();

                return;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler beim INSERT stamm..AppTokenDeviceToConfirm", e);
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
        /// Removes every confirm row whose Token equals this token and ignores all other fields; no
        /// matching row is not an error.
        /// </summary>
        public void Delete()
        {
            SqlConnection conn = null;
            SqlCommand comm = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM(); // Stamm
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "DELETE FROM stamm..AppTokenDeviceToConfirm WHERE Token = @Token";
                comm.Parameters.Add("@Token", System.Data.SqlDbType.Char, 36);
                comm.Parameters["@Token"].Value = token;
                comm.Prepare();
                comm.ExecuteNonQuery();
                return;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: Delete():\n\n" + e.ToString());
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
