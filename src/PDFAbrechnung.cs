/*
 * Holds one compressed PDF settlement per pharmacy key and month, and moves it between memory, the
 * local file system and the PDFAbr table of the STAMM catalog. Instances come from the constructor
 * or from getPDFAbrechnungFromDB, which reads a stored row back. SaveInDB, which InsertInDB calls,
 * replaces any row with the same ApoIK and JJJJMM inside one transaction. writeToFile records the
 * path it wrote to, and DeleteFromFileSystem later removes that same file. The static delete and
 * existence methods work on keys alone and need no instance.
 */
using System;
using De.BradeFen.CryptoLib;
using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Stellt eine PDF-Abrechnung dar
    /// </summary>
    public class PDFAbrechnung
    {
        /// <summary>
        /// Named values to pass as isOnlineData: IS_FROM_MONATS_TRANSFER is false and
        /// IS_FROM_ONLINE_TRANSFER is true. SaveInDB stores the chosen value in the IsOnlineData
        /// bit column.
        /// </summary>
        public const bool IS_FROM_MONATS_TRANSFER = false;
        public const bool IS_FROM_ONLINE_TRANSFER = true;

        private readonly int apoIK;
        private readonly int jjjjmm;
        /// <summary>
        /// Compressed bytes exactly as stored in and read from the PDFByteData column.
        /// GetPDFByteData and writeToFile pass them through Tools.UnZIP on each call, and SaveInDB
        /// stores their length as DataSize.
        /// </summary>
        private readonly byte[] zipedPDFByteData;
        private readonly bool isOnlineData;

        /// <summary>
        /// Set only by writeToFile, after its write has succeeded. pathFileName stays null until
        /// then, which makes DeleteFromFileSystem do nothing.
        /// </summary>
        private bool isExistingOnFileSystem;
        private string pathFileName;

        #region Constructors
        public PDFAbrechnung(int apoIK, int jjjjmm, byte[] zipedPDFByteData, bool isOnlineData)
        {
            this.apoIK = apoIK;
            this.jjjjmm = jjjjmm;
            this.zipedPDFByteData = zipedPDFByteData;
            this.isOnlineData = isOnlineData;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Calls Tools.UnZIP anew on every call and caches nothing, so callers that need the bytes
        /// repeatedly should keep the result.
        /// </summary>
        public byte[] GetPDFByteData()
        {
            return Tools.UnZIP(zipedPDFByteData);
        }
        #endregion Methods

        #region Properties
        public bool IsExistingOnFileSystem
        {
            get => isExistingOnFileSystem;
        }

        public int ApoIK
        {
            get => apoIK;
        }

        public int Jjjjmm
        {
            get => jjjjmm;
        }

        public byte[] ZipedPDFByteData
        {
            get => zipedPDFByteData;
        }

        public bool IsOnlineData
        {
            get => isOnlineData;
        }
        #endregion Properties

        /// <summary>
        /// A null array and any array of 10 bytes or fewer count as no data; an 11-byte array
        /// counts as data.
        /// </summary>
        public bool hasData()
        {
            return zipedPDFByteData != null && zipedPDFByteData.Length > 10;
        }

        /// <summary>
        /// The path and flag are set only after File.WriteAllBytes returns, so if unzipping or
        /// writing throws, the object still reports no file. An existing file at the path is
        /// overwritten.
        /// </summary>
        public void writeToFile(string pathFileName)
        {
            byte[] data = Tools.UnZIP(ZipedPDFByteData);
            System.IO.File.WriteAllBytes(pathFileName, data);
            this.pathFileName = pathFileName;
            isExistingOnFileSystem = true;
        }

        /// <summary>
        /// File.Exists returns false for a null path, so calling this before any writeToFile does
        /// nothing. Any error during the check or the delete is swallowed, and the method returns
        /// normally.
        /// </summary>
        public void DeleteFromFileSystem()
        {
            try
            {
                if (System.IO.File.Exists(pathFileName))
                {
                    System.IO.File.Delete(pathFileName);
                }
            }
            catch
            {
                // Pech gehabt...
            }
        }

        /// <summary>
        /// Reads only the first matching row and builds an instance from it. It never returns null:
        /// with no row it throws PDFAbrechnungNotFoundException, and database errors propagate
        /// after the reader and connection are closed.
        /// </summary>
        public static PDFAbrechnung getPDFAbrechnungFromDB(int apoIK, int jjjjmm)
        {
            System.Data.SqlClient.SqlConnection connectionSTAMM = null;
            System.Data.SqlClient.SqlCommand commandSTAMM = null;
            System.Data.SqlClient.SqlDataReader reader = null;
            PDFAbrechnung rval = null;

            try
            {
                connectionSTAMM = DBWork.getConnectionForCatalogSTAMM();
                commandSTAMM = connectionSTAMM.CreateCommand();
                connectionSTAMM.Open();
                commandSTAMM.CommandText = "SELECT PDFByteData, DataSize, IsOnlineData FROM PDFAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";

                commandSTAMM.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                commandSTAMM.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);

                commandSTAMM.Parameters["@apoIK"].Value = apoIK;
                commandSTAMM.Parameters["@jjjjmm"].Value = jjjjmm;

                commandSTAMM.Prepare();
                reader = commandSTAMM.ExecuteReader();

                int iPDFByteData = reader.GetOrdinal("PDFByteData");
                int iDataSize = reader.GetOrdinal("DataSize");
                int iIsOnlineData = reader.GetOrdinal("IsOnlineData");
                if (reader.HasRows)
                {
                    reader.Read();

                    // DataSize, written by SaveInDB as the compressed length, sizes the buffer so
                    // that GetBytes copies the whole blob in one call starting at offset 0.
                    int dataSize = reader.GetInt32(iDataSize);
                    byte[] bPDFData = new byte[dataSize];
                    bool isOnlineData = reader.GetBoolean(iIsOnlineData);
                    reader.GetBytes(iPDFByteData, 0, bPDFData, 0, dataSize);
                    rval = new PDFAbrechnung(apoIK, jjjjmm, bPDFData, isOnlineData);
                }

                if (rval == null)
                {
                    throw new PDFAbrechnungNotFoundException("Die PDF-Abrechnung für Apotheken-IK: '" + apoIK.ToString() + "' des Monats: '" + jjjjmm.ToString() + "' kann NICHT geladen werden!");
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (connectionSTAMM != null)
                {
                    connectionSTAMM.Close();
                    connectionSTAMM.Dispose();
                }
            }
            return rval;
        }

        /// <summary>
        /// Behaves exactly like SaveInDB, so an existing row with the same key is replaced.
        /// </summary>
        public void InsertInDB()
        {
            SaveInDB();
        }

        /// <summary>
        /// Counts the rows for ApoIK and JJJJMM, deletes them if any exist, then inserts the
        /// current values, all on one connection and one transaction. Only the final Commit makes
        /// the delete and insert visible. If any step throws, the exception is logged and rethrown,
        /// the transaction is never committed, and the old row remains.
        /// </summary>
        public void SaveInDB()
        {
            System.Data.SqlClient.SqlConnection conn = null;
            System.Data.SqlClient.SqlCommand cmd = null;
            System.Data.SqlClient.SqlDataReader rdr = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                System.Data.SqlClient.SqlTransaction tran = conn.BeginTransaction();
                // While a transaction is open on the connection, each command must be enlisted in
                // it. The command is therefore bound before its first execution and reused for all
                // three statements.
                cmd.Transaction = tran;
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM PDFAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";


                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);

                cmd.Parameters["@apoIK"].Value = ApoIK;
                cmd.Parameters["@jjjjmm"].Value = Jjjjmm;

                cmd.Prepare();
                rdr = cmd.ExecuteReader();

                int iAnzahl = rdr.GetOrdinal("Anzahl");

                rdr.Read();
                int iTmpAnzahl = rdr.GetInt32(iAnzahl);
                // The reader must be closed before the same connection can run the DELETE or the
                // INSERT, because SqlClient allows only one open reader per connection.
                rdr.Close();

                if (iTmpAnzahl > 0)
                {
                    cmd.CommandText = "DELETE FROM PDFAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";

                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                    cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);

                    cmd.Parameters["@apoIK"].Value = ApoIK;
                    cmd.Parameters["@jjjjmm"].Value = Jjjjmm;

                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }

                // The INSERT has no column list, so the value order must match the column order of
                // PDFAbr: ApoIK, JJJJMM, PDFByteData, DataSize, IsOnlineData.
                cmd.CommandText = "INSERT INTO PDFAbr VALUES (@apoIK, @jjjjmm, @zipedPDFByteData, @dataSize, @isOnlineData)";

                cmd.Parameters.Clear();
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                // Prepare requires an explicit size for variable-length parameters, so the blob
                // length is given here; ZipedPDFByteData must therefore be non-null.
                cmd.Parameters.Add("@zipedPDFByteData", System.Data.SqlDbType.VarBinary, ZipedPDFByteData.Length);
                cmd.Parameters.Add("@dataSize", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@isOnlineData", System.Data.SqlDbType.Bit);


                cmd.Parameters["@apoIK"].Value = ApoIK;
                cmd.Parameters["@jjjjmm"].Value = Jjjjmm;
                cmd.Parameters["@zipedPDFByteData"].Value = ZipedPDFByteData;
                cmd.Parameters["@dataSize"].Value = ZipedPDFByteData.Length;
                cmd.Parameters["@isOnlineData"].Value = IsOnlineData;

                cmd.Prepare();

                cmd.ExecuteNonQuery();
                tran.Commit();


            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: saveInDB():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public void DeleteFromDB()
        {
            DeleteFromDB(ApoIK, Jjjjmm);
        }

        /// <summary>
        /// The IF EXISTS guard on sysobjects with type 'U' makes the statement a no-op when the
        /// PDFAbr table does not exist. A key with no rows simply deletes nothing.
        /// </summary>
        public static void DeleteFromDB(int apoIK, int jjjjmm)
        {
            System.Data.SqlClient.SqlConnection conn = null;
            System.Data.SqlClient.SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'PDFAbr' AND type = 'U')";
                cmd.CommandText += "   DELETE FROM PDFAbr WHERE  ApoIK = @apoIK AND JJJJMM = @jjjjmm";

                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);

                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("PDFAbrechnung", "Exception bei Methode: DeleteFromDB():\n\n" + ex.ToString());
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

        public static void DeleteJahrFromDB(int apoIK, int jjjj)
        {
            System.Data.SqlClient.SqlConnection conn = null;
            System.Data.SqlClient.SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'PDFAbr' AND type = 'U')";
                cmd.CommandText += "   DELETE FROM PDFAbr WHERE  ApoIK = @apoIK AND JJJJMM / 100 = @jjjj";

                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjj", System.Data.SqlDbType.Int);

                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjj"].Value = jjjj;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("PDFAbrechnung", "Exception bei Methode: DeleteJahrFromDB():\n\n" + ex.ToString());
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
        /// Returns true when at least one row matches. Errors are logged and rethrown, so false
        /// only means the count was zero.
        /// </summary>
        public static bool PDFExistInDB(int apoIK, int JJJJMM)
        {
            System.Data.SqlClient.SqlConnection conn = null;
            System.Data.SqlClient.SqlCommand cmd = null;
            System.Data.SqlClient.SqlDataReader rdr = null;

            int anzahl;
            bool iRval = false;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                System.Data.SqlClient.SqlTransaction tran = conn.BeginTransaction();
                cmd.Transaction = tran;
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM PDFAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";

                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);

                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = JJJJMM;

                cmd.Prepare();
                rdr = cmd.ExecuteReader();

                int iAnzahl = rdr.GetOrdinal("Anzahl");

                rdr.Read();
                anzahl = rdr.GetInt32(iAnzahl);
                rdr.Close();
                tran.Commit();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("PDFAbrechnung", "Exception bei Methode: PDFExistInDB():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            if (anzahl > 0)
            {
                iRval = true;
            }

            return iRval;
        }

    }
}
