/*
 * Carries one client machine's OS, display, version and TPM details as an XML-serializable record
 * and mirrors it to the stamm..ClientOS table. An instance is built in one of two ways: from a
 * SystemInfo snapshot plus the host values, or from raw column values when GetAllClientOSV3 reads
 * the table back. saveAndClearOldOnce runs one batch that removes this hostname's row, purges
 * every row older than 48 days and inserts the current values with the server clock as LastChange.
 * Save failures are only logged, while read failures are logged and rethrown to the caller.
 */
using De.BradeFen.CommonLib.Objects.Online;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// The root element and each member's element name are fixed by these attributes, so XML must
    /// use the camelCase names given here (for example "osDisplayName"), not the PascalCase member
    /// names.
    /// </summary>
    [XmlRootAttribute("ClientOSV3")]
    public class ClientOSV3
    {
        /// <summary>
        /// The six public fields and the auto-properties below serialize the same way.
        /// XmlSerializer handles public fields and public read/write properties alike.
        /// </summary>
        [XmlElementAttribute("sqlServerId")]
        public int sqlServerId;

        [XmlElementAttribute("hostname")]
        public string hostname;

        [XmlElementAttribute("osName")]
        public string osName;

        [XmlElementAttribute("apokompassVersion")]
        public string apokompassVersion;

        [XmlElementAttribute("resX")]
        public int resX;

        [XmlElementAttribute("resY")]
        public int resY;

        /// <summary>
        /// These sixteen properties are the ones copied from SystemInfo by the first full
        /// constructor. No rule ties them together, so for example TpmEnabled can be true while
        /// TpmPresent is false.
        /// </summary>
        [XmlElementAttribute("osDisplayName")]
        public string OsDisplayName { get; set; }

        [XmlElementAttribute("osMajorVersion")]
        public int OsMajorVersion { get; set; }

        [XmlElementAttribute("osMinorVersion")]
        public int OsMinorVersion { get; set; }

        [XmlElementAttribute("osBuildNumber")]
        public int OsBuildNumber { get; set; }

        [XmlElementAttribute("servicePackMajor")]
        public int ServicePackMajor { get; set; }

        [XmlElementAttribute("isServer")]
        public bool IsServer { get; set; }

        [XmlElementAttribute("isDomainController")]
        public bool IsDomainController { get; set; }

        [XmlElementAttribute("is64BitOperatingSystem")]
        public bool Is64BitOperatingSystem { get; set; }

        [XmlElementAttribute("tpmPresent")]
        public bool TpmPresent { get; set; }

        [XmlElementAttribute("tpmEnabled")]
        public bool TpmEnabled { get; set; }

        [XmlElementAttribute("tpmActivated")]
        public bool TpmActivated { get; set; }

        [XmlElementAttribute("tpmOwned")]
        public bool TpmOwned { get; set; }

        [XmlElementAttribute("tpmSpecVersion")]
        public string TpmSpecVersion { get; set; }

        [XmlElementAttribute("tpmSpecVersionShort")]
        public string TpmSpecVersionShort { get; set; }

        /// <summary>
        /// Stored in a VarChar(1024) column, so longer text is cut to 1024 characters when saved.
        /// </summary>
        [XmlElementAttribute("tpmExceptionText")]
        public string TpmExceptionText { get; set; }

        [XmlElementAttribute("machineName")]
        public string MachineName { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the instance before
        /// filling members. Here strings stay null, numbers 0 and bools false.
        /// </summary>
        public ClientOSV3()
        {
        }

        /// <summary>
        /// Takes the six host values directly and copies the other sixteen from systeminfo, which
        /// therefore must not be null or a NullReferenceException is thrown.
        /// </summary>
        public ClientOSV3(int sqlServerId, string hostname, string osName, string apokompassVersion, int resX,
            int resY, SystemInfo systeminfo)
        {
            this.sqlServerId = sqlServerId;
            this.hostname = hostname;
            this.osName = osName;
            this.apokompassVersion = apokompassVersion;
            this.resX = resX;
            this.resY = resY;
            this.OsDisplayName = systeminfo.OsDisplayName;
            this.OsMajorVersion = systeminfo.OsMajorVersion;
            this.OsMinorVersion = systeminfo.OsMinorVersion;
            this.OsBuildNumber = systeminfo.OsBuildNumber;
            this.ServicePackMajor = systeminfo.ServicePackMajor;
            this.IsServer = systeminfo.IsServer;
            this.IsDomainController = systeminfo.IsDomainController;
            this.Is64BitOperatingSystem = systeminfo.Is64BitOperatingSystem;
            this.TpmPresent = systeminfo.TpmPresent;
            this.TpmEnabled = systeminfo.TpmEnabled;
            this.TpmActivated = systeminfo.TpmActivated;
            this.TpmOwned = systeminfo.TpmOwned;
            this.TpmSpecVersion = systeminfo.TpmSpecVersion;
            this.TpmSpecVersionShort = systeminfo.TpmSpecVersionShort;
            this.TpmExceptionText = systeminfo.TpmExceptionText;
            this.MachineName = systeminfo.MachineName;
        }

        /// <summary>
        /// Positional constructor used by GetAllClientOSV3. The order starts with sqlServerId then
        /// hostname, unlike the INSERT column list, and swapping neighbouring parameters of the
        /// same type (strings, ints or bools) still compiles, so callers must keep the exact
        /// positions.
        /// </summary>
        public ClientOSV3(int sqlServerId, string hostname, string osName, string apokompassVersion, int resX,
            int resY,
            string osDisplayName, int osMajorVersion, int osMinorVersion, int osBuildNumber, int servicePackMajor,
            bool isServer, bool isDomainController, bool is64BitOperatingSystem, bool tpmPresent, bool tpmEnabled,
            bool tpmActivated, bool tpmOwned, string tpmSpecVersion, string tpmSpecVersionShort,
            string tpmExceptionText, string machineName)
        {
            this.sqlServerId = sqlServerId;
            this.hostname = hostname;
            this.osName = osName;
            this.apokompassVersion = apokompassVersion;
            this.resX = resX;
            this.resY = resY;
            this.OsDisplayName = osDisplayName;
            this.OsMajorVersion = osMajorVersion;
            this.OsMinorVersion = osMinorVersion;
            this.OsBuildNumber = osBuildNumber;
            this.ServicePackMajor = servicePackMajor;
            this.IsServer = isServer;
            this.IsDomainController = isDomainController;
            this.Is64BitOperatingSystem = is64BitOperatingSystem;
            this.TpmPresent = tpmPresent;
            this.TpmEnabled = tpmEnabled;
            this.TpmActivated = tpmActivated;
            this.TpmOwned = tpmOwned;
            this.TpmSpecVersion = tpmSpecVersion;
            this.TpmSpecVersionShort = tpmSpecVersionShort;
            this.TpmExceptionText = tpmExceptionText;
            this.MachineName = machineName;
        }

        /// <summary>
        /// Replaces this host's row and trims old rows in a single database call. On any failure
        /// the exception is logged and the method returns normally, so callers get no signal that
        /// nothing was saved.
        /// </summary>
        public void saveAndClearOldOnce()
        {
            SqlConnection connection = null;
            SqlCommand cmd = null;
            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                cmd = connection.CreateCommand();
                connection.Open();
                // A timeout of 0 means no time limit, so neither the table-wide purge nor the
                // insert is cut off by a timeout.
                cmd.CommandTimeout = 0;
                Log.getInstance().info(this, "saveAndClearOldOnce() ...");
                // The three statements are appended with newlines into one batch that runs in a
                // single round-trip. Deleting by Hostname before the insert leaves one row for
                // this host when the batch succeeds.
                cmd.CommandText += "DELETE FROM stamm..ClientOS WHERE Hostname = @Hostname\n";
                // getDate() - 48 subtracts 48 days from the server's current datetime. A save at
                // noon purges every row, of any host, whose LastChange is more than 48 days before
                // that noon.
                cmd.CommandText += "DELETE FROM stamm..ClientOS WHERE LastChange < getDate() -48\n";
                // LastChange is not a parameter: getDate() stamps it with the server's time, not
                // the client's.
                cmd.CommandText +=
                    "INSERT INTO stamm..ClientOS ("
                    + "  Hostname, "
                    + "  SqlServerId, "
                    + "  OSName, "
                    + "  ApokompassVersion, "
                    + "  LastChange, "
                    + "  ResX, "
                    + "  ResY, "
                    + "  OsDisplayName, "
                    + "  OsMajorVersion, "
                    + "  OsMinorVersion, "
                    + "  OsBuildNumber, "
                    + "  ServicePackMajor, "
                    + "  IsServer, "
                    + "  IsDomainController, "
                    + "  Is64BitOperatingSystem, "
                    + "  TpmPresent, "
                    + "  TpmEnabled, "
                    + "  TpmActivated, "
                    + "  TpmOwned, "
                    + "  TpmSpecVersion, "
                    + "  TpmSpecVersionShort, "
                    + "  TpmExceptionText, "
                    + "  MachineName"
                    + ") "
                    + "VALUES ("
                    + " @Hostname, "
                    + " @SqlServerId, "
                    + " @OSName, "
                    + " @ApokompassVersion, "
                    + " getDate(), "
                    + " @ResX, "
                    + " @ResY, "
                    + " @OsDisplayName, "
                    + " @OsMajorVersion, "
                    + " @OsMinorVersion, "
                    + " @OsBuildNumber, "
                    + " @ServicePackMajor, "
                    + " @IsServer, "
                    + " @IsDomainController, "
                    + " @Is64BitOperatingSystem, "
                    + " @TpmPresent, "
                    + " @TpmEnabled, "
                    + " @TpmActivated, "
                    + " @TpmOwned, "
                    + " @TpmSpecVersion, "
                    + " @TpmSpecVersionShort, "
                    + " @TpmExceptionText, "
                    + " @MachineName"
                    + ")";
                // Sizes are declared on every variable-length parameter because Prepare requires
                // them. Longer strings are cut to the declared size when sent, so a 40-character
                // hostname is stored as its first 32 characters.
                cmd.Parameters.Add("@Hostname", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@SqlServerId", SqlDbType.Int);
                cmd.Parameters.Add("@OSName", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@ApokompassVersion", SqlDbType.VarChar, 16);
                cmd.Parameters.Add("@ResX", SqlDbType.Int);
                cmd.Parameters.Add("@ResY", SqlDbType.Int);
                cmd.Parameters.Add("@OsDisplayName", SqlDbType.VarChar, 100);
                cmd.Parameters.Add("@OsMajorVersion", SqlDbType.Int);
                cmd.Parameters.Add("@OsMinorVersion", SqlDbType.Int);
                cmd.Parameters.Add("@OsBuildNumber", SqlDbType.Int);
                cmd.Parameters.Add("@ServicePackMajor", SqlDbType.Int);
                // Bit parameters take the bool values directly, sending true as 1 and false as 0.
                cmd.Parameters.Add("@IsServer", SqlDbType.Bit);
                cmd.Parameters.Add("@IsDomainController", SqlDbType.Bit);
                cmd.Parameters.Add("@Is64BitOperatingSystem", SqlDbType.Bit);
                cmd.Parameters.Add("@TpmPresent", SqlDbType.Bit);
                cmd.Parameters.Add("@TpmEnabled", SqlDbType.Bit);
                cmd.Parameters.Add("@TpmActivated", SqlDbType.Bit);
                cmd.Parameters.Add("@TpmOwned", SqlDbType.Bit);
                cmd.Parameters.Add("@TpmSpecVersion", SqlDbType.VarChar, 50);
                cmd.Parameters.Add("@TpmSpecVersionShort", SqlDbType.VarChar, 10);
                cmd.Parameters.Add("@TpmExceptionText", SqlDbType.VarChar, 1024);
                cmd.Parameters.Add("@MachineName", SqlDbType.VarChar, 63);

                // A null string is sent as DBNull; Hostname is the row key and must not be null.
                cmd.Parameters["@Hostname"].Value = hostname;
                cmd.Parameters["@SqlServerId"].Value = Convert.ToInt32(sqlServerId);
                cmd.Parameters["@OSName"].Value = (object)osName ?? DBNull.Value;
                cmd.Parameters["@ApokompassVersion"].Value = (object)apokompassVersion ?? DBNull.Value;
                // Numeric and bool members are value types and can never be null, so they are
                // assigned without the DBNull mapping. An unset value is stored as 0 or false.
                cmd.Parameters["@ResX"].Value = resX;
                cmd.Parameters["@ResY"].Value = resY;
                cmd.Parameters["@OsDisplayName"].Value = (object)OsDisplayName ?? DBNull.Value;
                cmd.Parameters["@OsMajorVersion"].Value = OsMajorVersion;
                cmd.Parameters["@OsMinorVersion"].Value = OsMinorVersion;
                cmd.Parameters["@OsBuildNumber"].Value = OsBuildNumber;
                cmd.Parameters["@ServicePackMajor"].Value = ServicePackMajor;
                cmd.Parameters["@IsServer"].Value = IsServer;
                cmd.Parameters["@IsDomainController"].Value = IsDomainController;
                cmd.Parameters["@Is64BitOperatingSystem"].Value = Is64BitOperatingSystem;
                cmd.Parameters["@TpmPresent"].Value = TpmPresent;
                cmd.Parameters["@TpmEnabled"].Value = TpmEnabled;
                cmd.Parameters["@TpmActivated"].Value = TpmActivated;
                cmd.Parameters["@TpmOwned"].Value = TpmOwned;
                cmd.Parameters["@TpmSpecVersion"].Value = (object)TpmSpecVersion ?? DBNull.Value;
                cmd.Parameters["@TpmSpecVersionShort"].Value = (object)TpmSpecVersionShort ?? DBNull.Value;
                cmd.Parameters["@TpmExceptionText"].Value = (object)TpmExceptionText ?? DBNull.Value;
                cmd.Parameters["@MachineName"].Value = (object)MachineName ?? DBNull.Value;
                // Prepare is called only after all parameter types, sizes and values are in place.
                cmd.Prepare();

                // The affected-row count is not checked, so any outcome that does not throw counts
                // as success here.
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown.
                Log.getInstance().error(this, "Exception bei Methode: saveAndClearOldOnce():\n\n", e);
            }
            finally
            {
                // Runs on success and on failure, so the connection is closed even when the batch
                // throws.
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads every row of stamm..ClientOS in no defined order, and an empty table yields an
        /// empty list. Columns are read by name through the Tools helpers, so the column order of
        /// SELECT * does not matter, but each named column must exist.
        /// </summary>
        public static List<ClientOSV3> GetAllClientOSV3()
        {
            List<ClientOSV3> listClientOSs = new List<ClientOSV3>();

            SqlConnection connection = null;
            SqlCommand cmd = null;

            SqlDataReader dataReader = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                cmd = connection.CreateCommand();
                connection.Open();

                cmd.CommandText =
                    "SELECT * " +
                    "FROM stamm..ClientOS";

                cmd.Prepare();

                dataReader = cmd.ExecuteReader();

                // Builds one object per row. The list is returned only after all rows are read, so
                // an error partway loses the rows already built.
                while (dataReader.Read())
                {
                    int sqlServerId = Tools.getIntField(dataReader, "SqlServerId");
                    string hostname = Tools.getStringField(dataReader, "Hostname");
                    string osName = Tools.getStringField(dataReader, "OSName");
                    string apokompassVersion = Tools.getStringField(dataReader, "ApokompassVersion");
                    int resX = Tools.getIntField(dataReader, "ResX");
                    int resY = Tools.getIntField(dataReader, "ResY");
                    string osDisplayName = Tools.getStringField(dataReader, "OsDisplayName");
                    int osMajorVersion = Tools.getIntField(dataReader, "OsMajorVersion");
                    int osMinorVersion = Tools.getIntField(dataReader, "OsMinorVersion");
                    int osBuildNumber = Tools.getIntField(dataReader, "OsBuildNumber");
                    int servicePackMajor = Tools.getIntField(dataReader, "ServicePackMajor");
                    bool isServer = Tools.getBooleanField(dataReader, "IsServer");
                    bool isDomainController = Tools.getBooleanField(dataReader, "IsDomainController");
                    bool is64BitOperatingSystem = Tools.getBooleanField(dataReader, "Is64BitOperatingSystem");
                    bool tpmPresent = Tools.getBooleanField(dataReader, "TpmPresent");
                    bool tpmEnabled = Tools.getBooleanField(dataReader, "TpmEnabled");
                    bool tpmActivated = Tools.getBooleanField(dataReader, "TpmActivated");
                    bool tpmOwned = Tools.getBooleanField(dataReader, "TpmOwned");
                    string tpmSpecVersion = Tools.getStringField(dataReader, "TpmSpecVersion");
                    string tpmSpecVersionShort = Tools.getStringField(dataReader, "TpmSpecVersionShort");
                    string tpmExceptionText = Tools.getStringField(dataReader, "TpmExceptionText");
                    string machineName = Tools.getStringField(dataReader, "MachineName");

                    // Arguments follow the positional constructor's order exactly.
                    ClientOSV3 clientOSV3 = new ClientOSV3(
                        sqlServerId,
                        hostname,
                        osName,
                        apokompassVersion,
                        resX,
                        resY,
                        osDisplayName,
                        osMajorVersion,
                        osMinorVersion,
                        osBuildNumber,
                        servicePackMajor,
                        isServer,
                        isDomainController,
                        is64BitOperatingSystem,
                        tpmPresent,
                        tpmEnabled,
                        tpmActivated,
                        tpmOwned,
                        tpmSpecVersion,
                        tpmSpecVersionShort,
                        tpmExceptionText,
                        machineName
                    );

                    listClientOSs.Add(clientOSV3);
                }

                // The finally block below still runs before the caller receives the list.
                return listClientOSs;
            }
            catch (Exception e)
            {
                // The method is static and has no this, so the string "ClientOSV3" names the log
                // source. A bare throw rethrows with the original stack trace.
                Log.getInstance().error("ClientOSV3", "Exception bei Methode: getAllClientOSV3():\n\n", e);
                throw;
            }
            finally
            {
                // The reader is closed before its connection, the order ADO.NET expects.
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }

                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns every field and property as "name=value" pairs. Because the name is lower-case,
        /// this is not an override of object.ToString, so string conversion still uses the default.
        /// </summary>
        public String toString()
        {
            return "ClientOSV3 [sqlServerId=" + sqlServerId + ", hostname=" + hostname + ", osName=" + osName
                   + ", apokompassVersion=" + apokompassVersion
                   + ", resX=" + resX + ", resY=" + resY + ", OsDisplayName="
                   + OsDisplayName + ", OsMajorVersion=" + OsMajorVersion
                   + ", osMinorVersion=" + OsMinorVersion + ", osBuildNumber="
                   + OsBuildNumber + ", servicePackMajor=" + ServicePackMajor
                   + ", isServer=" + IsServer + ", isDomainController="
                   + IsDomainController + ", is64BitOperatingSystem="
                   + Is64BitOperatingSystem + ", tpmPresent=" + TpmPresent
                   + ", tpmEnabled=" + TpmEnabled + ", tpmActivated="
                   + TpmActivated + ", tpmOwned=" + TpmOwned
                   + ", tpmSpecVersion=" + TpmSpecVersion
                   + ", tpmSpecVersionShort=" + TpmSpecVersionShort
                   + ", tpmExceptionText=" + TpmExceptionText
                   + ", machineName=" + MachineName + "]";
        }
    }
}
