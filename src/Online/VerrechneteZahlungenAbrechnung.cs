/*
 * Stores and loads one zipped PDF blob for each apoIK and JJJJMM month in table VerrechZahlungAbr,
 * using a connection from DBWork.getConnectionForCatalogSTAMM. The base class AbrechnungCore holds
 * the key and the data that the instance methods read through ApoIK, Jjjjmm and ZipedPDFByteData.
 * Every method opens its own connection and closes and disposes it in a finally block. Saving
 * replaces any existing row inside one transaction, loading throws if no row is found, and the
 * static helpers delete single months, delete whole years, or test whether a row exists.
 */
using System;
using System.Data.SqlClient;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Online {
    public class VerrechneteZahlungenAbrechnung : AbrechnungCore {
        
        /// <summary>
        /// The first constructor takes an explicit retrieval date, and the second leaves that date
        /// to the base constructor.
        /// </summary>
        public VerrechneteZahlungenAbrechnung(int apoIK, int jjjjmm, byte[] zipedPDFByteData, DateTime abrufDatum, bool isLokalVorhanden) : 
                base(apoIK, jjjjmm, zipedPDFByteData, abrufDatum, isLokalVorhanden) { }

        public VerrechneteZahlungenAbrechnung(int apoIK, int jjjjmm, byte[] zipedPDFByteData, bool isLokalVorhanden) : 
                base(apoIK, jjjjmm, zipedPDFByteData, isLokalVorhanden) { }

        /// <summary>
        /// Returns an instance marked as locally present (isLokalVorhanden true). It throws
        /// AbrechnungNotFoundException when no row matches. There is no catch, so database errors
        /// reach the caller without being logged.
        /// </summary>
        public static VerrechneteZahlungenAbrechnung getAbrechnungFromDB(int apoIK, int jjjjmm) {
            SqlConnection dbCon = null;
            SqlCommand cmd;
            SqlDataReader dataRead = null;
            VerrechneteZahlungenAbrechnung abrechnung = null;
            try {
                dbCon = DBWork.getConnectionForCatalogSTAMM();
                cmd = dbCon.CreateCommand();
                dbCon.Open();

                cmd.CommandText = "SELECT PDFByteData, DataSize, AbrufDatum FROM VerrechZahlungAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Prepare();

                dataRead = cmd.ExecuteReader();
                // The column ordinals come from the result schema, so they are available even when
                // the query returns no rows.
                int pdfOrd = dataRead.GetOrdinal("PDFByteData");
                int dataSizeOrd = dataRead.GetOrdinal("DataSize");
                int abrufDatumOrd = dataRead.GetOrdinal("AbrufDatum");

                // Only the first matching row is read; any further rows for the same key are
                // ignored.
                if (dataRead.HasRows) {
                    dataRead.Read();
                    int dataSize = dataRead.GetInt32(dataSizeOrd);
                    // The buffer size comes from the stored DataSize column, not from the blob
                    // itself. DataSize must therefore equal the stored length for the copied bytes
                    // to match the PDF.
                    byte[] pdfData = new byte[dataSize];
                    DateTime abrufDatum = dataRead.GetDateTime(abrufDatumOrd);
                    dataRead.GetBytes(pdfOrd, 0, pdfData, 0, dataSize);
                    abrechnung = new VerrechneteZahlungenAbrechnung(apoIK, jjjjmm, pdfData, abrufDatum, true);
                }

                // The exception is thrown inside the try block, so the finally block below still
                // closes the reader and the connection.
                if (abrechnung == null) {
                    throw new AbrechnungNotFoundException("Verrechnete Zahlungen-Abrechnung für Apotheken-IK: '" +
                            apoIK.ToString() + "' des Monats: '" + jjjjmm.ToString() + "' kann NICHT geladen werden!");
                }

                return abrechnung;
            }
            finally {
                if (dataRead != null) {
                    dataRead.Close();
                }

                if (dbCon != null) {
                    dbCon.Close();
                    dbCon.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserting goes through SaveInDB, so it overwrites an existing row for the same key
        /// instead of failing on a duplicate.
        /// </summary>
        public override void InsertInDB() {
            SaveInDB();
        }

        public void SaveInDB() {
            SqlConnection dbCon = null;
            SqlCommand cmd;
            SqlDataReader dataRead = null;
            try {
                dbCon = DBWork.getConnectionForCatalogSTAMM();
                cmd = dbCon.CreateCommand();
                dbCon.Open();

                // The count, the delete and the insert run in one transaction. If any step throws,
                // Commit is never reached, and closing the connection rolls back the open
                // transaction.
                SqlTransaction transaction = dbCon.BeginTransaction();
                cmd.Transaction = transaction;

                // existiert der Abrechnung-Datensatz bereits in DB?  
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM VerrechZahlungAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = ApoIK;
                cmd.Parameters["@jjjjmm"].Value = Jjjjmm;
                cmd.Prepare();
                dataRead = cmd.ExecuteReader();
                int anzOrd = dataRead.GetOrdinal("Anzahl");
                dataRead.Read();
                int anz = dataRead.GetInt32(anzOrd);
                // The reader has to be closed before the same connection can run the DELETE or
                // INSERT below.
                dataRead.Close();

                // falls bereits in DB existiert -->  löschen
                if (anz > 0) {
                    // Removes the old row first so the insert below does not leave two rows for
                    // the same ApoIK and JJJJMM.
                    cmd.CommandText = "DELETE FROM VerrechZahlungAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                    // Clears the previous parameters before re-adding the same names, so the
                    // command does not carry a duplicate declaration.
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                    cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                    cmd.Parameters["@apoIK"].Value = ApoIK;
                    cmd.Parameters["@jjjjmm"].Value = Jjjjmm;
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }

                // Abrechnungsdaten in DB speichern
                cmd.CommandText = "INSERT INTO VerrechZahlungAbr VALUES (@apoIK, @jjjjmm, @zipedPDFByteData, @dataSize, getDate())";
                // The INSERT gives no column list, so the table's columns must be in the order
                // ApoIK, JJJJMM, blob, size, date. The database server's getDate() supplies the
                // retrieval date.
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@zipedPDFByteData", System.Data.SqlDbType.VarBinary, ZipedPDFByteData.Length);
                cmd.Parameters.Add("@dataSize", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = ApoIK;
                cmd.Parameters["@jjjjmm"].Value = Jjjjmm;
                cmd.Parameters["@zipedPDFByteData"].Value = ZipedPDFByteData;
                // DataSize is stored from the blob length, which is what getAbrechnungFromDB later
                // uses to size its read buffer. A null ZipedPDFByteData fails at .Length, and that
                // error is logged and rethrown like any other.
                cmd.Parameters["@dataSize"].Value = ZipedPDFByteData.Length;
                cmd.Prepare();
                cmd.ExecuteNonQuery();

                transaction.Commit();
            }
            catch(Exception exc) { 
                // Logs the error and rethrows with throw; the original stack trace is kept, and
                // the caller still sees the failure.
                Log.getInstance().error(this, "Exception bei Methode: saveInDB():\n\n" + exc.ToString());
                throw;
            }
            finally {
                // If an exception interrupted a read, this closes the reader before the connection
                // is released. Closing a reader that is already closed has no effect.
                if (dataRead != null) {
                    dataRead.Close();
                    dataRead.Dispose();
                }

                if (dbCon != null) {
                    dbCon.Close();
                    dbCon.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes the row that matches this instance's own ApoIK and Jjjjmm.
        /// </summary>
        public override void DeleteFromDB() {
            DeleteFromDB(this.ApoIK, this.Jjjjmm);
        }


        /// <summary>
        /// Deleting a key that has no row is not an error; the DELETE simply affects no rows.
        /// </summary>
        public static void DeleteFromDB(int apoIK, int jjjjmm) {
            SqlConnection dbCon = null;
            SqlCommand cmd;

            try {
                dbCon = DBWork.getConnectionForCatalogSTAMM();
                cmd = dbCon.CreateCommand();
                dbCon.Open();

                // The IF EXISTS guard checks sysobjects for a user table ('U') of that name, so
                // the command does nothing, and raises no error, when the table does not exist.
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'VerrechZahlungAbr' AND type = 'U')";
                cmd.CommandText += "   DELETE FROM VerrechZahlungAbr WHERE  ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc) {
                Log.getInstance().error("VerrechnetetZahlungenAbrechnung", "Exception bei Methode: DeleteFromDB():\n\n" + exc.ToString());
                throw;
            }
            finally {
                if (dbCon != null) {
                    dbCon.Close();
                    dbCon.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes every month of one year. In SQL, JJJJMM / 100 on an int column truncates, so
        /// 202405 / 100 = 2024 matches jjjj 2024.
        /// </summary>
        public static void DeleteJahrFromDB(int apoIK, int jjjj) {
            SqlConnection dbCon = null;
            SqlCommand cmd;

            try {
                dbCon = DBWork.getConnectionForCatalogSTAMM();
                cmd = dbCon.CreateCommand();
                dbCon.Open();

                // The same table-existence guard applies here, so a missing table leaves nothing
                // to delete and raises no error.
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'VerrechZahlungAbr' AND type = 'U')";
                cmd.CommandText += "   DELETE FROM VerrechZahlungAbr WHERE  ApoIK = @apoIK AND JJJJMM / 100 = @jjjj";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjj", System.Data.SqlDbType.Int);

                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjj"].Value = jjjj;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc) {
                Log.getInstance().error("VerrechnetetZahlungenAbrechnung", "Exception bei Methode: DeleteJahrFromDB():\n\n" + exc.ToString());
                throw;
            }
            finally {
                if (dbCon != null) {
                    dbCon.Close();
                    dbCon.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true when at least one row exists for the key. The count runs inside a
        /// transaction that is committed right after the read.
        /// </summary>
        public static Boolean PDFExistInDB(int apoIK, int JJJJMM) {
            SqlConnection dbCon = null;
            SqlCommand cmd;
            SqlDataReader dataRead = null;
            int anz;

            try {
                dbCon = DBWork.getConnectionForCatalogSTAMM();
                cmd = dbCon.CreateCommand();
                dbCon.Open();

                SqlTransaction transaction = dbCon.BeginTransaction();
                cmd.Transaction = transaction;

                // existiert der Abrechnung-Datensatz bereits in DB?  
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM VerrechZahlungAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = JJJJMM;
                cmd.Prepare();
                dataRead = cmd.ExecuteReader();
                int anzOrd = dataRead.GetOrdinal("Anzahl");
                dataRead.Read();
                // anz is assigned only on the successful path. Every error path rethrows, so the
                // check below never sees an unassigned value.
                anz = dataRead.GetInt32(anzOrd);
                dataRead.Close();
                transaction.Commit();
            }
            catch (Exception exc) {
                Log.getInstance().error("VerrechnetetZahlungenAbrechnung", "Exception bei Methode: PDFExistInDB():\n\n" + exc.ToString());
                throw;
            }
            finally {
                if (dataRead != null) {
                    dataRead.Close();
                    dataRead.Dispose();
                }
                if (dbCon != null) {
                    dbCon.Close();
                    dbCon.Dispose();
                }
            }

            // A count of 0 gives false, and any positive count, including duplicates, gives true.
            if (anz > 0) {
                return true;
            } else {
                return false;
            }
        }


    }
}
