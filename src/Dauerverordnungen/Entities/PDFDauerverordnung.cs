/*
 * Loads and stores zipped PDF documents in table PDFDauerVO of the STAMM catalog, keyed by
 * pharmacy IK and a JJJJMM month. An instance keeps the zipped bytes; GetPDFByteData and
 * WriteToFile unzip them through CryptoLib.Tools.UnZIP, and WriteToFile then sets
 * IsExistingOnFileSystem. The static methods load one row, test whether one exists, or delete one
 * month or a whole year. Each of them opens and closes its own DBWork connection. SaveInDB deletes
 * any rows for the same key and inserts the new one, all inside one transaction.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using de.bradefen.commonlib.De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Dauerverordnungen.Entities
{
    public class PDFDauerverordnung
    {
        public PDFDauerverordnung(int apoIK, int jjjjmm, byte[] zipedPDFByteData, bool isOnlineData)
        {
            this.ApoIK = apoIK;
            this.Jjjjmm = jjjjmm;
            // The array reference is kept as given, not copied, so later changes to the caller's
            // array show through here.
            this.ZipedPDFByteData = zipedPDFByteData;
            this.IsOnlineData = isOnlineData;
        }

        public int ApoIK { get; }
        public int Jjjjmm { get; }
        public byte[] ZipedPDFByteData { get; }
        public bool IsOnlineData { get; }
        /// <summary>
        /// Starts false; within this class only WriteToFile sets it.
        /// </summary>
        public bool IsExistingOnFileSystem { get; set; }

        public byte[] GetPDFByteData()
        {
            return CryptoLib.Tools.UnZIP(ZipedPDFByteData);
        }

        public void WriteToFile(String pathFileName)
        {
            // Unzips before writing, so the file holds the plain PDF. File.WriteAllBytes
            // overwrites an existing file, and if it throws, the flag below is not set.
            byte[] pdfData = CryptoLib.Tools.UnZIP(this.ZipedPDFByteData);
            File.WriteAllBytes(pathFileName, pdfData);
            IsExistingOnFileSystem = true;
        }

        public static PDFDauerverordnung GetPDFDauerverordnungFromDB(int apoIK, int jjjjmm)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader dr = null;

            PDFDauerverordnung pdfDV = null;

            try
            {
                // Each call uses its own connection, and the finally block closes it on every
                // path, including the not-found exception.
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "SELECT PDFByteData, DataSize, IsOnlineData FROM PDFDauerVO" +
                    " WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Prepare();

                dr = cmd.ExecuteReader();
                // Ordinals come from the result schema, so these lookups succeed even when no row
                // matches.
                int colPDFByteData = dr.GetOrdinal("PDFByteData");
                int colDataSize = dr.GetOrdinal("DataSize");
                int colIsOnlineData = dr.GetOrdinal("IsOnlineData");

                // Only the first matching row is read; any further rows for the key are ignored.
                if (dr.HasRows)
                {
                    dr.Read();
                    int dataSize = dr.GetInt32(colDataSize);
                    // The buffer size comes from the DataSize column, e.g. DataSize 1500 gives a
                    // 1500-byte array, and GetBytes copies up to that many blob bytes into it from
                    // offset 0.
                    byte[] bufferZipedPDFByteData = new byte[dataSize];
                    bool isOnlineData = dr.GetBoolean(colIsOnlineData);
                    dr.GetBytes(colPDFByteData, 0, bufferZipedPDFByteData, 0, dataSize);

                    pdfDV = new PDFDauerverordnung(apoIK, jjjjmm, bufferZipedPDFByteData, isOnlineData);
                }

                // With no matching row, pdfDV is still null, and the method throws
                // PDFDauerverordnungNotFoundException instead of returning null; PDFExistInDB is
                // the check that does not throw.
                if (pdfDV == null)
                {
                    throw new PDFDauerverordnungNotFoundException("Die PDF-Dauerverordnung für Apotheken-IK: '" + apoIK.ToString() + "' des Monats: '" + jjjjmm.ToString() + "' kann NICHT geladen werden!");
                }

                return pdfDV;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public void InsertInDB()
        {
            // Delegates to SaveInDB, so it overwrites an existing row for the same key instead of
            // failing.
            SaveInDB();
        }

        public void SaveInDB()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader dr = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // The count, the delete and the insert run in one transaction, so a failure before
                // Commit does not commit the delete on its own.
                SqlTransaction transaction = conn.BeginTransaction();
                cmd.Transaction = transaction;

                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM PDFDauerVO" +
                        " WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";                
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = this.ApoIK;
                cmd.Parameters["@jjjjmm"].Value = this.Jjjjmm;
                cmd.Prepare();
                dr = cmd.ExecuteReader();
                int columnOrdAnzahl = dr.GetOrdinal("Anzahl");
                // COUNT(*) always yields exactly one row, so a single Read is enough.
                dr.Read();
                int anzahlSQL = dr.GetInt32(columnOrdAnzahl);
                // Closed before the next statement, because this connection cannot run another
                // command while a reader is open on it.
                dr.Close();
                
                if(anzahlSQL > 0)
                {
                    cmd.CommandText = "DELETE FROM PDFDauerVO" +
                                 " WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                    // Cleared and added again for each new command text, so every statement
                    // carries only its own parameters.
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                    cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                    cmd.Parameters["@apoIK"].Value = this.ApoIK;
                    cmd.Parameters["@jjjjmm"].Value = this.Jjjjmm;
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
                // No column list is given, so the values bind in the table's column order: IK,
                // month, zipped data, size, online flag.
                cmd.CommandText = "INSERT INTO PDFDauerVO VALUES (@apoIK, @jjjjmm, @zipedPDFByteData, @dataSize, @isOnlineData)";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                // A variable-length parameter needs an explicit size before Prepare, so the actual
                // data length is used; DataSize stores the same length for later loads to size
                // their buffer.
                cmd.Parameters.Add("@zipedPDFByteData", System.Data.SqlDbType.VarBinary, this.ZipedPDFByteData.Length);
                cmd.Parameters.Add("@dataSize", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@isOnlineData", System.Data.SqlDbType.Bit);
                cmd.Parameters["@apoIK"].Value = this.ApoIK;
                cmd.Parameters["@jjjjmm"].Value = this.Jjjjmm;
                cmd.Parameters["@zipedPDFByteData"].Value = this.ZipedPDFByteData;
                cmd.Parameters["@dataSize"].Value = this.ZipedPDFByteData.Length;
                cmd.Parameters["@isOnlineData"].Value = this.IsOnlineData;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                transaction.Commit();
            }
            catch (Exception e)
            {
                // Logs with this instance as source, then rethrows with the original stack trace.
                Log.getInstance().error(this, "Exception bei Methode: saveInDB():\n\n" + e.ToString());
                throw;
            }
            finally
            {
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

        public static void DeleteFromDB(int apoIK, int jjjjmm)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // The IF EXISTS guard looks in sysobjects for a user table named PDFDauerVO, so
                // where the table is missing the delete is skipped instead of failing.
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'PDFDauerVO' AND type = 'U')";
                cmd.CommandText += "   DELETE FROM PDFDauerVO WHERE  ApoIK = @apoIK AND JJJJMM = @jjjjmm";

                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("PDFDauerverordnung", "Exception bei Methode: DeleteFromDB():\n\n" + e.ToString());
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
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'PDFDauerVO' AND type = 'U')";
                // Integer division drops the month digits, e.g. 201907 / 100 = 2019, so every
                // month of year jjjj for this pharmacy is deleted.
                cmd.CommandText += "   DELETE FROM PDFDauerVO WHERE  ApoIK = @apoIK AND JJJJMM / 100 = @jjjj";

                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters.Add("@jjjj", System.Data.SqlDbType.Int).Value = jjjj;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("PDFDauerverordnung", "Exception bei Methode: DeleteJahrFromDB():\n\n" + e.ToString());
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

        public static bool PDFExistInDB(int apoIK, int JJJJMM)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader dr = null;

            int anzahl;
            bool exist = false;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // The transaction wraps this single read only and is committed right after it.
                SqlTransaction transaction = conn.BeginTransaction();
                cmd.Transaction = transaction;

                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM PDFDauerVO" +
                        " WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = JJJJMM;
                cmd.Prepare();
                dr = cmd.ExecuteReader();
                int columnOrdAnzahl = dr.GetOrdinal("Anzahl");
                dr.Read();
                anzahl = dr.GetInt32(columnOrdAnzahl);
                dr.Close();
                transaction.Commit();
            }
            catch (Exception e)
            {
                Log.getInstance().error("PDFDauerverordnung", "Exception bei Methode: PDFExistInDB():\n\n" + e.ToString());
                throw;
            }
            finally
            {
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

            // anzahl is always assigned by now, because every path that skips the assignment ends
            // in the rethrow; any count above zero gives true.
            if(anzahl > 0)
            {
                exist = true;
            }
            return exist;
        }
    }
}
