/*
 * Saves and loads zipped PDF data for a care billing as a blob in table PflegeAbr of the STAMM
 * catalog, keyed by pharmacy IK and month JJJJMM. Each method opens its own connection from DBWork
 * and closes it in finally. saveInDB replaces a row in one transaction: it counts rows for the
 * key, deletes them if any exist, then inserts. getPflegeAbrechnungFromDB sizes its buffer from
 * the stored DataSize. The delete methods do nothing when the table is missing.
 */
namespace De.BradeFen.CommonLib.Objects {
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using De.BradeFen.CommonLib.Exceptions;
    using De.BradeFen.DBCoreLib;

    /// <date>2013-12-02</date>
    /// <summary>  
    /// Beinhaltet die Pflege-Abrechnung
    /// Diese besteht aus: PDFByteData, Datenmenge
    /// </summary>
    public class PflegeAbrechnung : AbrechnungCore {

        /// <summary>
        /// Used when loading from the database, where the retrieval date comes from the AbrufDatum
        /// column.
        /// </summary>
        public PflegeAbrechnung(int apoIK, int jjjjmm, byte[] zipedPDFByteData, DateTime abrufDatum, bool isLokalVorhanden) : base(apoIK, jjjjmm, zipedPDFByteData, abrufDatum, isLokalVorhanden) {
        }

        /// <summary>
        /// Passes everything except a retrieval date on to AbrechnungCore.
        /// </summary>
        public PflegeAbrechnung(int apoIK, int jjjjmm, byte[] zipedPDFByteData, bool isLokalVorhanden) : base(apoIK, jjjjmm, zipedPDFByteData, isLokalVorhanden) {
        }



        /// <summary>
        /// Überprüft, ob die PDF für Pflege in der Datenbank existiert
        /// </summary>
        public static PflegeAbrechnung getPflegeAbrechnungFromDB(int apoIK, int jjjjmm) {
            // Never returns null: it returns a loaded object or throws
            // PflegeAbrechnungNotFoundException.
            SqlConnection cn = null;
            SqlCommand cmd = null;
            SqlDataReader rd = null;
            PflegeAbrechnung pfa = null;
            try {
                cn = DBWork.getConnectionForCatalogSTAMM();
                cmd = cn.CreateCommand();
                cn.Open();
                cmd.CommandText = "SELECT PDFByteData, DataSize, AbrufDatum FROM PflegeAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);

                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Prepare();
                rd = cmd.ExecuteReader();
                // The column positions come from the result schema, so they can be read before the
                // first Read.
                int ixpdf = rd.GetOrdinal("PDFByteData");
                int ixdatasize = rd.GetOrdinal("DataSize");
                int ixAbrufDatum = rd.GetOrdinal("AbrufDatum");
                // Only the first row is read; further rows for the same key are ignored.
                if (rd.HasRows) {
                    rd.Read();
                    // DataSize sets the buffer length. Example: DataSize 5000 gives a 5000-byte
                    // array filled from blob offset 0. A NULL DataSize or AbrufDatum throws here
                    // or at the next line.
                    int datasize = rd.GetInt32(ixdatasize);
                    byte[] zipedPDFByteData = new byte[datasize];
                    DateTime abrufDatum = rd.GetDateTime(ixAbrufDatum);
                    rd.GetBytes(ixpdf, 0L, zipedPDFByteData, 0, datasize);
                    // The flag is true because the data came from the database.
                    pfa = new PflegeAbrechnung(apoIK, jjjjmm, zipedPDFByteData, abrufDatum, true);
                }
                // The exception is thrown inside try, so the finally below still closes the reader
                // and connection.
                if (pfa == null) {
                    throw new PflegeAbrechnungNotFoundException("Die Pflege-Abrechnung für Apotheken-IK: '" + apoIK.ToString() + "' des Monats: '" + jjjjmm.ToString() + "' kann NICHT geladen werden!");
                }
                return pfa;
            } finally {
                // Always close the DataReader
                if (rd != null) {
                    rd.Close();
                }
                if (cn != null) {
                    cn.Close();
                    cn.Dispose();
                }
            }
        }

        /// <summary>
        /// An insert goes through saveInDB, so it replaces any existing row for the same key.
        /// </summary>
        public override void InsertInDB() {
            saveInDB();
        }

        public void saveInDB() {
            SqlConnection cn = null;
            SqlCommand cmd = null;
            SqlDataReader rd = null;
            try {
                cn = DBWork.getConnectionForCatalogSTAMM();
                cmd = cn.CreateCommand();
                cn.Open();
                // Count, delete and insert all run in this transaction, and every command on the
                // connection must carry it. If an error occurs before Commit, closing the
                // connection rolls the work back.
                SqlTransaction trans = cn.BeginTransaction();
                cmd.Transaction = trans;
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM PflegeAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = this.ApoIK;
                cmd.Parameters["@jjjjmm"].Value = this.Jjjjmm;
                cmd.Prepare();
                rd = cmd.ExecuteReader();

                int ixAnzahl = rd.GetOrdinal("Anzahl");
                // COUNT(*) always returns one row, so Read must run before GetInt32.
                rd.Read();
                int anzahl = rd.GetInt32(ixAnzahl);
                // The reader must be closed before the connection can run the next command.
                rd.Close();


                // When matching rows exist, they are deleted before the insert in the same
                // transaction, so the key ends with one new row.
                if (anzahl > 0) {
                    cmd.CommandText = "DELETE FROM PflegeAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                    // The parameters are cleared and added again before each new statement and
                    // Prepare.
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                    cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);
                    cmd.Parameters["@apoIK"].Value = this.ApoIK;
                    cmd.Parameters["@jjjjmm"].Value = this.Jjjjmm;
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }


                // There is no column list, so the column order must be ApoIK, JJJJMM, blob, size,
                // date. getDate() stores the server time, which getPflegeAbrechnungFromDB later
                // reads as AbrufDatum; the object's own retrieval date is not written.
                cmd.CommandText = "INSERT INTO PflegeAbr VALUES (@apoIK, @jjjjmm, @zipedPDFByteData, @dataSize, getDate())";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);
                // The length of the byte array sets the parameter size and, below, the stored
                // DataSize.
                cmd.Parameters.Add("@zipedPDFByteData", SqlDbType.VarBinary, this.ZipedPDFByteData.Length);
                cmd.Parameters.Add("@dataSize", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = this.ApoIK;
                cmd.Parameters["@jjjjmm"].Value = this.Jjjjmm;
                cmd.Parameters["@zipedPDFByteData"].Value = this.ZipedPDFByteData;
                cmd.Parameters["@dataSize"].Value = this.ZipedPDFByteData.Length;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                trans.Commit();
            } catch (Exception e) {
                // The error is logged with this object as source, then rethrown with its stack
                // intact.
                Log.getInstance().error(this, "Exception bei Methode: saveInDB():\n\n" + e.ToString());
                throw;
            } finally {
                // Always close the DataReader
                if (rd != null) {
                    rd.Close();
                    rd.Dispose();
                }
                if (cn != null) {
                    cn.Close();
                    cn.Dispose();
                }
            }
        }


        /// <summary>
        /// Deletes by this object's own key.
        /// </summary>
        public override void DeleteFromDB() {
            DeleteFromDB(ApoIK, Jjjjmm);
        }

        public static void DeleteFromDB(int apoIK, int jjjjmm) {
            SqlConnection cn = null;
            SqlCommand cmd = null;
            try {
                cn = DBWork.getConnectionForCatalogSTAMM();
                cmd = cn.CreateCommand();
                cn.Open();
                // With no user table named PflegeAbr in sysobjects, the statement runs without
                // error and deletes nothing. The leading spaces in the next line keep the two
                // parts apart.
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'PflegeAbr' AND type = 'U')";
                cmd.CommandText += "   DELETE FROM PflegeAbr WHERE  ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);

                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = jjjjmm;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            } catch (Exception e) {
                Log.getInstance().error("PflegeAbrechnung", "Exception bei Methode: DeleteFromDB():\n\n" + e.ToString());
                throw;
            } finally {
                if (cn != null) {
                    cn.Close();
                    cn.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes every month of one year for the IK.
        /// </summary>
        public static void DeleteJahrFromDB(int apoIK, int jjjj) {
            SqlConnection cn = null;
            SqlCommand cmd = null;
            try {
                cn = DBWork.getConnectionForCatalogSTAMM();
                cmd = cn.CreateCommand();
                cn.Open();
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'PflegeAbr' AND type = 'U')";
                // JJJJMM / 100 is integer division. Example: 201305 / 100 = 2013, so with @jjjj
                // 2013 all months of 2013 match.
                cmd.CommandText += "   DELETE FROM PflegeAbr WHERE  ApoIK = @apoIK AND JJJJMM / 100 = @jjjj";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);

                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters.Add("@jjjj", SqlDbType.Int).Value = jjjj;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            } catch (Exception e) {
                Log.getInstance().error("PflegeAbrechnung", "Exception bei Methode: DeleteJahrFromDB():\n\n" + e.ToString());
                throw;
            } finally {
                if (cn != null) {
                    cn.Close();
                    cn.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true when at least one row exists for the key. The count runs inside a
        /// transaction that is committed right after the read.
        /// </summary>
        public static bool PDFExistInDB(int apoIK, int JJJJMM) {
            SqlConnection cn = null;
            SqlCommand cmd = null;
            SqlDataReader rd = null;
            int anzahl;
            bool rueckgabe = false;
            try {
                cn = DBWork.getConnectionForCatalogSTAMM();
                cmd = cn.CreateCommand();
                cn.Open();
                SqlTransaction trans = cn.BeginTransaction();
                cmd.Transaction = trans;
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM PflegeAbr WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters.Add("@jjjjmm", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjjjmm"].Value = JJJJMM;
                cmd.Prepare();
                rd = cmd.ExecuteReader();

                int ixAnzahl = rd.GetOrdinal("Anzahl");
                rd.Read();
                anzahl = rd.GetInt32(ixAnzahl);
                rd.Close();
                trans.Commit();
            } catch (Exception e) {
                Log.getInstance().error("PflegeAbrechnung", "Exception bei Methode: PDFExistInDB():\n\n" + e.ToString());
                throw;
            } finally {
                // Always close the DataReader
                if (rd != null) {
                    rd.Close();
                    rd.Dispose();
                }
                if (cn != null) {
                    cn.Close();
                    cn.Dispose();
                }
            }

            // Reached only after a successful read, since every exception is rethrown. Example:
            // two rows for the key give anzahl 2, which returns true.
            if (anzahl > 0) {
                rueckgabe = true;
            }
            return rueckgabe;
        }
    }
}
