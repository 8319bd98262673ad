/*
 * Represents one stored data block of an akte, identified by the pair akteId and id, and moves it
 * into and out of an AkteData table in a catalog chosen by name. insert runs data and a Base64 key
 * through EnCryptedAESData and stores that output. GetAkteData reads the output back and runs it
 * through DeCryptedAESData, while GetAkteDataAsCryptedBase64 returns the stored bytes as they are.
 * The static delete methods walk every catalog name from DBWork.getAllDatabasesARCXXXX.
 * CreateTable builds the table with a unique index on (AkteId, Id), which is why insert checks
 * IsExisting first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using De.BradeFen.CryptoLib;
using De.BradeFen.DBCoreLib;


namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    public class AkteData
    {
        /// <summary>
        /// The line separator used between the lines of the CREATE TABLE script.
        /// </summary>
        private const string NL = "\n";

        private long akteId;
        private long id;
        private int apoIK;
        /// <summary>
        /// When read from the database this comes from the SizeOfData column, which insert sets to
        /// the length of the EnCryptedAESData output, not the length of data.
        /// </summary>
        private long sizeOfData;
        private byte[] data;
        /// <summary>
        /// insert overwrites this with DateTime.Now, so the value given to the constructor is not
        /// the one stored.
        /// </summary>
        private DateTime storeDate;


        public AkteData(long akteId, long id, int apoIK, long sizeOfData, byte[] data, DateTime storeDate)
        {
            this.akteId = akteId;
            this.id = id;
            this.apoIK = apoIK;
            this.sizeOfData = sizeOfData;
            this.data = data;
            this.storeDate = storeDate;
        }

        /// <summary>
        /// Converts the held bytes to Base64. After GetAkteData, those bytes are the
        /// DeCryptedAESData output.
        /// </summary>
        public string getDataBase64()
        {
            return Convert.ToBase64String(data);
        }

        /// <summary>
        ///         SELECT COUNT(*) AS Anzahl FROM AkteData WHERE AkteId = @AkteId AND Id = @Id
        /// </summary>
        /// <param name="aktenId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsExisting(long aktenId, long id, string schemaName)
        {
            // schemaName picks the catalog. A count of one or more rows for the (AkteId, Id) pair
            // gives true, and errors are logged and rethrown.
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalog(schemaName);
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM AkteData WHERE AkteId = @AkteId AND Id = @Id";
                cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                cmd.Parameters.Add("@Id", SqlDbType.BigInt);
                cmd.Parameters["@AkteId"].Value = aktenId;
                cmd.Parameters["@Id"].Value = id;
                cmd.Prepare();
                int count = Convert.ToInt32(cmd.ExecuteScalar());
                return count > 0;
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteData", "Fehler bei Methode IsExisting() für Akte-Id:  " + aktenId + " Id: " + id, e);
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
        ///         DELETE AkteData WHERE AkteId = @AkteId AND Id = @Id
        /// </summary>
        /// <param name="catalogName"></param>
        public void delete(String catalogName)
        {
            // Removes the row for this instance's pair from the named catalog only. No match is
            // not an error.
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalog(catalogName);
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM AkteData WHERE AkteId = @AkteId AND Id = @Id";
                cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                cmd.Parameters.Add("@Id", SqlDbType.BigInt);
                cmd.Parameters["@AkteId"].Value = akteId;
                cmd.Parameters["@Id"].Value = id;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex.ToString());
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
        ///         DELETE AkteData WHERE AkteId = @AkteId AND Id = @Id
        /// </summary>
        /// <param name="akteId"></param>
        /// <param name="id"></param>
        public static void DeleteForAkteIdAndId(long akteId, long id)
        {
            // Each catalog is tried in array order with a new connection. An exception in one is
            // rethrown, so the catalogs after it are not visited; catalogs with no matching row
            // are left unchanged.
            string[] allDbNames = DBWork.getAllDatabasesARCXXXX();
            foreach (var schemaName in allDbNames)
            {
                SqlConnection conn = null;
                SqlCommand cmd = null;
                try
                {
                    conn = DBWork.getConnectionForCatalog(schemaName);
                    cmd = conn.CreateCommand();
                    conn.Open();
                    cmd.CommandText = "DELETE FROM AkteData WHERE AkteId = @AkteId AND Id = @Id";
                    cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                    cmd.Parameters.Add("@Id", SqlDbType.BigInt);
                    cmd.Parameters["@AkteId"].Value = akteId;
                    cmd.Parameters["@Id"].Value = id;

                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Log.getInstance().error("AkteData", "Exception bei Methode: DeleteForAkteIdAndId() in schemaName '"+ schemaName +"':\n\n" + ex.ToString());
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

        public static void DeleteAllForAktenId(long akteId)
        {
            // Removes every row of the akte, for all ids, from each catalog in turn. As above, the
            // first catalog that fails ends the loop.
            string[] allDbNames = DBWork.getAllDatabasesARCXXXX();
            foreach(var schemaName  in allDbNames)
            {
                SqlConnection conn = null;
                SqlCommand cmd = null;
                try
                {
                    conn = DBWork.getConnectionForCatalog(schemaName);
                    cmd = conn.CreateCommand();
                    conn.Open();
                    cmd.CommandText = "DELETE FROM AkteData WHERE AkteId = @AkteId";
                    cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                    cmd.Parameters["@AkteId"].Value = akteId;

                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Log.getInstance().error("AkteData", "Exception bei Methode: DeleteAllForAktenId() im schemaName '" + schemaName +"':\n\n" + ex.ToString());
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

        public void insert(String schemaName, string aesKeyBase64)
        {
            
            // Returns without a message when the pair already exists, because the unique index on
            // (AkteId, Id) would make the INSERT fail.
            if (IsExisting(akteId, id, schemaName))
            {
                return;
            }
            // Convert.FromBase64String throws on text that is not valid Base64, and that happens
            // before any connection is opened for the insert.
            byte[] aesKey = Convert.FromBase64String(aesKeyBase64);
            // verschlüsseln der Datnbankdaten für arcXXXX..AkteData
            EnCryptedAESData enCryptedAESData = new EnCryptedAESData(data, aesKey);

            Log.getInstance().info(this, schemaName + "..AkteData - Insert Into DB ...");
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalog(schemaName);
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                // There is no column list, so the table's column order as built by CreateTable
                // must match these six values.
                cmd.CommandText = "INSERT INTO AkteData VALUES (@AkteId, @Id, @ApoIK, @SizeOfData, @ByteData, @StoreDate)";
                cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                cmd.Parameters.Add("@Id", SqlDbType.BigInt);
                cmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                cmd.Parameters.Add("@SizeOfData", SqlDbType.BigInt);
                // The VarBinary size is the length of the EnCryptedAESData output, so the whole
                // output is sent.
                cmd.Parameters.Add("@ByteData", SqlDbType.VarBinary, enCryptedAESData.length());
                cmd.Parameters.Add("@StoreDate", SqlDbType.DateTime);
                cmd.Parameters["@AkteId"].Value = akteId;
                cmd.Parameters["@Id"].Value = id;
                cmd.Parameters["@ApoIK"].Value = apoIK;
                // The stored size is that of the output, not of data, and GetAkteData uses it to
                // size its read buffer.
                cmd.Parameters["@SizeOfData"].Value = enCryptedAESData.length();
                cmd.Parameters["@ByteData"].Value = enCryptedAESData.getEnCryptedData();
                // The chained assignment sets the field and the parameter to the same moment.
                cmd.Parameters["@StoreDate"].Value = storeDate = DateTime.Now;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                Log.getInstance().info(this, "Insert erfolgreich!");
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler beim INSERT " + schemaName + "..AkteData.", e);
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
        /// Reads one row by (akteId, id) from the named catalog and returns null when none matches.
        /// aesKeyBase64 is decoded before any database access, so invalid Base64 fails without
        /// touching the catalog.
        /// </summary>
        public static AkteData GetAkteData(long akteId, long id, string schemaName, string aesKeyBase64)
        {
            Log.getInstance().info("AkteData", "Calling Methode GetAkteData() akteId=" + akteId + "  id=" + id + " schemaName='" + schemaName + "'");
            var akteData = (AkteData)null;
            byte[] aesKey = Convert.FromBase64String(aesKeyBase64);
            var conn = (SqlConnection)null;
            var cmd = (SqlCommand)null;
            var reader = (SqlDataReader)null;
            try
            {
                conn = DBWork.getConnectionForCatalog(schemaName);
                cmd = conn.CreateCommand();

                conn.Open();
                cmd.CommandText = "SELECT * FROM AkteData WHERE AkteId = @AkteId AND Id = @Id";
                cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                cmd.Parameters.Add("@Id", SqlDbType.BigInt);
                cmd.Parameters["@AkteId"].Value = akteId;
                cmd.Parameters["@Id"].Value = id;
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                int aktenIdIdx = reader.GetOrdinal("AkteId");
                int idIndex = reader.GetOrdinal("Id");
                int apoIkIndex = reader.GetOrdinal("ApoIK");
                int sizeOfDataIndex = reader.GetOrdinal("SizeOfData");
                int byteDataIndex = reader.GetOrdinal("ByteData");
                int storeDateIndex = reader.GetOrdinal("StoreDate");

                if (reader.Read())
                {
                    long size = reader.GetInt64(sizeOfDataIndex);
                    // The buffer length comes from SizeOfData. For example, a stored size of 48
                    // gives a 48-byte buffer filled from offset 0, and the int cast of that size
                    // is the count passed to GetBytes.
                    byte[] enCryptedByteData = new byte[size];
                    reader.GetBytes(byteDataIndex, 0, enCryptedByteData, 0, (int)size);

                    // entschlüsseln und zusammenbauen des Objektes
                    DeCryptedAESData deCryptedAESData = new DeCryptedAESData(enCryptedByteData, aesKey);

                    // On the result, sizeOfData is the stored size read again, while data holds
                    // the DeCryptedAESData output.
                    akteData = new AkteData(reader.GetInt64(aktenIdIdx), reader.GetInt64(idIndex), reader.GetInt32(apoIkIndex), reader.GetInt64(sizeOfDataIndex),
                                   deCryptedAESData.getDeCryptedData(), reader.GetDateTime(storeDateIndex));
                }
                return akteData;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(  "AkteData", "Exception bei Methode: getAkteData():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                //Sicherstellen der Schließens BEIDER Objekte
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
        /// Returns the stored bytes of one row as Base64 without using any key, or null when no row
        /// matches. Only SizeOfData and ByteData are used from the row.
        /// </summary>
        public static string GetAkteDataAsCryptedBase64(long akteId, long id, string schemaName)
        {
            Log.getInstance().info("AkteData", "Calling Methode GetAkteDataAsCryptedBase64() akteId=" + akteId + "  id=" + id + " schemaName='" + schemaName + "'");
            string encryptedAkteDataBase64 = null;
            var conn = (SqlConnection)null;
            var cmd = (SqlCommand)null;
            var reader = (SqlDataReader)null;
            try
            {
                conn = DBWork.getConnectionForCatalog(schemaName);
                cmd = conn.CreateCommand();

                conn.Open();
                cmd.CommandText = "SELECT * FROM AkteData WHERE AkteId = @AkteId AND Id = @Id";
                cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                cmd.Parameters.Add("@Id", SqlDbType.BigInt);
                cmd.Parameters["@AkteId"].Value = akteId;
                cmd.Parameters["@Id"].Value = id;
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                int aktenIdIdx = reader.GetOrdinal("AkteId");
                int idIndex = reader.GetOrdinal("Id");
                int apoIkIndex = reader.GetOrdinal("ApoIK");
                int sizeOfDataIndex = reader.GetOrdinal("SizeOfData");
                int byteDataIndex = reader.GetOrdinal("ByteData");
                int storeDateIndex = reader.GetOrdinal("StoreDate");

                if (reader.Read())
                {
                    long size = reader.GetInt64(sizeOfDataIndex);
                    byte[] encryptedAkteData = new byte[size];
                    reader.GetBytes(byteDataIndex, 0, encryptedAkteData, 0, (int)size);

                    encryptedAkteDataBase64 = Convert.ToBase64String(encryptedAkteData);
                }
                return encryptedAkteDataBase64;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AkteData", "Exception bei Methode: GetAkteDataAsCryptedBase64():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                //Sicherstellen der Schließens BEIDER Objekte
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

        
        public static void CreateTable(string schemaName)
        {
            // The script is guarded by IF NOT EXISTS on sysobjects, so running it on a catalog
            // that already has an AkteData table creates nothing. It ends in GO and goes whole to
            // DBWork.executeSQLScript.
            string createTable_Skript =
               "IF NOT EXISTS (SELECT name FROM sysobjects WHERE name = 'AkteData') " + NL +
                " BEGIN " + NL +
                " \tCREATE TABLE AkteData " + NL +
                " \t( " + NL +
                " \t    AkteId                BigINT         NOT NULL " + NL +
                " \t  , Id                    BigINT         NOT NULL   --- Id Doc und File " + NL +
                "       , ApoIK                 INT            NOT NULL " + NL +
                " \t  , SizeOfData            BigINT         NOT NULL " + NL +
                " \t  , ByteData              VarBinary(max) NOT NULL " + NL +
                " \t  , StoreDate             DateTime       NOT NULL " + NL +
                " \t) " + NL +
                " \tCREATE UNIQUE INDEX IND_AkteData_Idx0  ON AkteData (AkteId, Id) " + NL +
                " \tCREATE INDEX IND_AkteData_ApoIK        ON AkteData (ApoIK) " + NL +
                " END " + NL +
                " GO";

            // A failure is logged with the catalog name and rethrown.
            try
            {
                DBWork.executeSQLScript(createTable_Skript, schemaName);
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteData", "Exception bei() CreateTable AkteData im Schema: '" + schemaName +"'", e);
                throw;
            }



        }
    }
}
