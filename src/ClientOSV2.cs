/*
 * Holds one client machine's hostname, SQL server id, OS name, version string and screen
 * resolution, can be serialized to XML, and is mirrored in the ClientOS table of the stamm
 * catalog. saveAndClearOldOnce replaces this client's row and purges old rows in one batch, while
 * getAllClientOSV2 reads every row back into objects. Each method opens its own connection and
 * closes it in finally, so the two share no database state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Serialization;
using De.BradeFen.CommonLib;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    [XmlRoot("ClientOSV2")]
    public class ClientOSV2
    {
        [XmlElement("sqlServerId")]
        public int    sqlServerId;
        [XmlElement("hostname")]
        public string hostname;
        [XmlElement("osName")]
        public string osName;
        [XmlElement("apokompassVersion")]
        public string apokompassVersion;
        [XmlElement("resX")]
        public int resX = 0;
        [XmlElement("resY")]
        public int resY = 0;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances during
        /// deserialization.
        /// </summary>
        public ClientOSV2()
        {
        }

        public ClientOSV2(int sqlServerId, string hostname, string osName, string apokompassVersion, int resX, int resY)
        {
            this.sqlServerId          = sqlServerId;
            this.hostname             = hostname;
            this.osName               = osName;
            this.apokompassVersion    = apokompassVersion;
            this.resX = resX;
            this.resY = resY;
        }

        /// <summary>
        /// Sends three statements as one batch: delete rows for this hostname, delete rows whose
        /// LastChange is older than 48 days (getDate() - 48 subtracts days from a datetime), then
        /// insert the current values with LastChange set to now. Exceptions are logged and
        /// swallowed, so the caller cannot tell whether the save succeeded.
        /// </summary>
        public void saveAndClearOldOnce()
        {
            SqlConnection conn    = null;
            SqlCommand    command = null;
            try
            {
                conn    = DBWork.getConnectionForCatalogSTAMM();
                command = conn.CreateCommand();

                conn.Open();
                // A timeout of 0 lets the batch run without a time limit.
                command.CommandTimeout = 0;

                Log.getInstance().info(this, "saveAndClearOldOnce() ...");

                command.CommandText += "DELETE FROM stamm..ClientOS WHERE Hostname = @Hostname\n";
                command.CommandText += "DELETE FROM stamm..ClientOS WHERE LastChange < getDate() -48\n";
                // The INSERT has no column list, so values bind to table columns by position and
                // must follow the table's column order, with getDate() filling the fifth column.
                command.CommandText += "INSERT INTO stamm..ClientOS VALUES (@Hostname, @SqlServerId, @OSName, @ApokompassVersion, getDate(), @ResX, @ResY)";

                // Prepare requires an explicit size for variable-length parameters, which is why
                // each VarChar parameter is given a length.
                command.Parameters.Add("@Hostname",           System.Data.SqlDbType.VarChar, 32);
                command.Parameters.Add("@SqlServerId",        System.Data.SqlDbType.Int);
                command.Parameters.Add("@OSName",             System.Data.SqlDbType.VarChar, 64);
                command.Parameters.Add("@ApokompassVersion",  System.Data.SqlDbType.VarChar, 16);
                command.Parameters.Add("@ResX",  System.Data.SqlDbType.Int);
                command.Parameters.Add("@ResY",  System.Data.SqlDbType.Int);

                command.Parameters["@Hostname"         ].Value = hostname;
                command.Parameters["@SqlServerId"      ].Value = Convert.ToInt32(sqlServerId);
                command.Parameters["@OSName"           ].Value = osName;
                command.Parameters["@ApokompassVersion"].Value = apokompassVersion;
                command.Parameters["@ResX"].Value = resX;
                command.Parameters["@ResY"].Value = resY;

                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception eX)
            {
                Log.getInstance().error(this, "Exception bei Methode: saveAndClearOldOnce():\n\n" + eX.ToString());
                return;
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
        /// Returns one object per row in ClientOS, or an empty list when the table is empty. Unlike
        /// the save, exceptions are logged and then rethrown, so the caller never receives a
        /// partial list.
        /// </summary>
        public static List<ClientOSV2> getAllClientOSV2()
        {
            List<ClientOSV2> allClients = new List<ClientOSV2>();
            SqlConnection    conn    = null;
            SqlCommand       command = null;
            SqlDataReader    dr      = null;

            int ordHostname;
            int ordSqlServerId;
            int ordOSName;
            int ordApokompassVersion;
            int ordResX;
            int ordResY;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                command = conn.CreateCommand();

                conn.Open();
                command.CommandText = "SELECT * FROM stamm..ClientOS";

                command.Prepare();

                dr = command.ExecuteReader();

                // Ordinals are resolved once before the loop rather than by name on every row.
                ordHostname                  = dr.GetOrdinal("Hostname");
                ordSqlServerId               = dr.GetOrdinal("SqlServerId");
                ordOSName                    = dr.GetOrdinal("OSName");
                ordApokompassVersion         = dr.GetOrdinal("ApokompassVersion");
                ordResX         = dr.GetOrdinal("ResX");
                ordResY         = dr.GetOrdinal("ResY");

                while (dr.Read())
                {
                    // GetString and GetInt32 throw on NULL values, so one NULL in any of these
                    // columns aborts the whole read. Arguments follow the constructor's order,
                    // with sqlServerId first even though Hostname comes first in the table.
                    ClientOSV2 actClient = new ClientOSV2(dr.GetInt32(ordSqlServerId),
                                                          dr.GetString(ordHostname),
                                                          dr.GetString(ordOSName),
                                                          dr.GetString(ordApokompassVersion),
                                                          dr.GetInt32(ordResX),
                                                          dr.GetInt32(ordResY)
                                                          );
                    allClients.Add(actClient);
                }

                return allClients;
            }
            catch (Exception eX)
            {
                Log.getInstance().error("ClientOSV2", "Exception bei Methode: getAllClientOSV2():\n\n" + eX.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection, and both checks handle a failure
                // that happened before either object was created.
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
    }
}
