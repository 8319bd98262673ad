/*
 * Holds one scanned document for a Beleg number, as raw bytes with a name, a size and a
 * TypeOfRetax, and stores it in stamm..RetaxScanDocs. GetRetaxScanDocsForBelegNr loads all
 * documents of one Beleg number ordered by id. Insert allocates the next id, writes a row and
 * returns the matching object, and delete removes the row by id. Show writes the bytes to a PDF
 * file in AbrechnungCore.PDF_TEMP_DIR and starts it with Process.Start, reporting failures in a
 * message box. Each database method uses its own connection, logs and rethrows exceptions, and
 * closes the connection in finally.
 */
using De.BradeFen.CommonLib.Forms;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;

namespace De.BradeFen.CommonLib.Objects.Online.Retax
{
    public class RetaxScanDoc
    {
        private int id;

        /// <summary>
        /// The field is readonly, so the Beleg number is fixed at construction and BelegNummer has
        /// no setter.
        /// </summary>
        private readonly long belegNummer;

        private string docName;

        private byte[] docData;

        /// <summary>
        /// Kept apart from DocData: loading takes it from the DocSize column, while Insert sets it
        /// to the array length. Setting DocSize does not change DocData.
        /// </summary>
        private int docSize;

        private RetaxV5.TypeOfRetax typeOfRetax;

        public RetaxV5.TypeOfRetax TypeOfRetax
        {
            get
            {
                return typeOfRetax;
            }
            set
            {
                typeOfRetax = value;
            }
        }

        public string DocName
        {
            get
            {
                return this.docName;
            }
            set
            {
                this.docName = value;
            }
        }

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public byte[] DocData
        {
            get
            {
                return this.docData;
            }
            set
            {
                this.docData = value;
            }
        }

        public int DocSize
        {
            get
            {
                return this.docSize;
            }
            set
            {
                this.docSize = value;
            }
        }

        public Int64 BelegNummer
        {
            get
            {
                return this.belegNummer;
            }
        }

        /// <summary>
        /// Stores the values as given; docSize is not compared with docData.Length.
        /// </summary>
        public RetaxScanDoc(int id, long belegNummer, string docName, byte[] docData, int docSize, RetaxV5.TypeOfRetax typeOfRetax)
        {
            this.id = id;
            this.belegNummer = belegNummer;
            this.docName = docName;
            this.docData = docData;
            this.docSize = docSize;
            this.typeOfRetax = typeOfRetax;
        }

        /// <summary>
        /// Deletes by Id only; if no row has that id, nothing is removed and no error is raised.
        /// </summary>
        public void delete()
        {
            SqlConnection c = null;
            SqlCommand cmd = null;
            try
            {
                c = DBWork.getConnectionForCatalogSTAMM();
                cmd = c.CreateCommand();
                c.Open();

                cmd.CommandText = "DELETE FROM stamm..RetaxScanDocs WHERE Id = @id";
                cmd.Parameters.Add("@id", System.Data.SqlDbType.Int);
                cmd.Parameters["@id"].Value = this.Id;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (c != null)
                {
                    c.Close();
                    c.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the Beleg number has no documents.
        /// </summary>
        public static List<RetaxScanDoc> GetRetaxScanDocsForBelegNr(long belegNr)
        {
            SqlConnection c = null;
            SqlCommand cmd = null;
            List<RetaxScanDoc> listOfScanDocs = new List<RetaxScanDoc>();
            SqlDataReader dr = null;
            try
            {
                c = DBWork.getConnectionForCatalogSTAMM();
                cmd = c.CreateCommand();
                c.Open();

                cmd.CommandText = "SELECT * FROM stamm..RetaxScanDocs WHERE BelegNummer = @belegNummer ORDER BY Id";
                cmd.Parameters.Add("@belegNummer", System.Data.SqlDbType.BigInt);
                cmd.Parameters["@belegNummer"].Value = belegNr;
                cmd.Prepare();
                dr = cmd.ExecuteReader();
                int ordId = dr.GetOrdinal("Id");
                int ordName = dr.GetOrdinal("DocName");
                int ordData = dr.GetOrdinal("DocData");
                int ordSize = dr.GetOrdinal("DocSize");
                int ordTypeOfRetax = dr.GetOrdinal("TypeOfRetax");
                while (dr.Read())
                {
                    // The buffer is sized from the stored DocSize, and GetBytes copies at most
                    // that many bytes from offset 0. DocSize must therefore equal the stored data
                    // length for the whole document to be read.
                    int intSize = dr.GetInt32(ordSize);
                    byte[] byteData = new byte[intSize];
                    dr.GetBytes(ordData, 0, byteData, 0, intSize);
                    // TypeOfRetax is cast directly from the stored int.
                    RetaxScanDoc rsd = new RetaxScanDoc(dr.GetInt32(ordId), belegNr, dr.GetString(ordName), byteData, intSize, (RetaxV5.TypeOfRetax)dr.GetInt32(ordTypeOfRetax));
                    listOfScanDocs.Add(rsd);
                }
                return listOfScanDocs;
            }
            catch (Exception e)
            {
                Log.getInstance().error("RetaxScanDoc", "Exception bei Methode: GetRetaxScanDocsForBelegNr():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                if (c != null)
                {
                    c.Close();
                    c.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the highest Id plus one, or 1 for an empty table; e.g. a maximum of 41 gives 42.
        /// It runs on its own connection before Insert opens its connection.
        /// </summary>
        private static int getNextretaxScanDocId()
        {
            SqlConnection c = null;
            SqlCommand cmd = null;
            try
            {
                c = DBWork.getConnectionForCatalogSTAMM();
                cmd = c.CreateCommand();
                c.Open();

                cmd.CommandText = "SELECT IsNull(max(Id), 0) +1 AS Anzahl FROM stamm..RetaxScanDocs";
                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (Exception e)
            {
                Log.getInstance().error("RetaxScanDoc", "Exception bei Methode: getNextretaxScanDocId():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (c != null)
                {
                    c.Close();
                    c.Dispose();
                }
            }
        }

        /// <summary>
        /// docData must not be null, because its Length sets both the VarBinary size and DocSize.
        /// The id is fetched first, outside the try, so a failure there is logged only by
        /// getNextretaxScanDocId.
        /// </summary>
        public static RetaxScanDoc Insert(long belegNummer, string docName, byte[] docData, RetaxV5.TypeOfRetax typeOfRetax)
        {
            Log.getInstance().info("RetaxScanDoc", "stamm..RetaxScanDocs - Insert Into DB ...");
            int id = getNextretaxScanDocId();
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                command.CommandTimeout = 240;

                // VALUES is positional and must follow the table's column order: id, Beleg number,
                // name, data, size, type.
                command.CommandText = "INSERT INTO stamm..RetaxScanDocs VALUES (@id, @belegNummer, @docName, @docData, @docSize, @typeOfRetax)";
                command.Parameters.Add("@id", System.Data.SqlDbType.Int);
                command.Parameters.Add("@belegNummer", System.Data.SqlDbType.BigInt);
                command.Parameters.Add("@docName", System.Data.SqlDbType.VarChar, 256);
                command.Parameters.Add("@docData", System.Data.SqlDbType.VarBinary, docData.Length);
                command.Parameters.Add("@docSize", System.Data.SqlDbType.Int);
                command.Parameters.Add("@typeOfRetax", System.Data.SqlDbType.Int);
                command.Parameters["@id"].Value = id;
                command.Parameters["@belegNummer"].Value = belegNummer;
                command.Parameters["@docName"].Value = docName;
                command.Parameters["@docData"].Value = docData;
                command.Parameters["@docSize"].Value = docData.Length;
                command.Parameters["@typeOfRetax"].Value = (int)typeOfRetax;
                command.Prepare();
                command.ExecuteNonQuery();
                Log.getInstance().info("RetaxScanDoc", "Insert erfolgreich!");
                // The returned object carries the id and size that were written, so it can be
                // shown or deleted without reloading.
                return new RetaxScanDoc(id, belegNummer, docName, docData, docData.Length, typeOfRetax);
            }
            catch (Exception ex)
            {
                Log.getInstance().error("RetaxScanDoc", "Fehler beim INSERT stamm..RetaxScanDocs.", ex);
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
        /// Returns the document name, so any string conversion of the object shows it.
        /// </summary>
        public override string ToString()
        {
            return this.docName;
        }

        /// <summary>
        /// Writes only when no file exists at the path; an existing file is left as it is, and Show
        /// then opens that file.
        /// </summary>
        private void writeToFile(string pathFileName)
        {
            if (!(File.Exists(pathFileName)))
            {
                File.WriteAllBytes(pathFileName, this.docData);
            }
        }

        /// <summary>
        /// Creates the temp directory if it is missing. This step lies outside the try blocks, so
        /// its exceptions reach the caller.
        /// </summary>
        public void Show()
        {
            String TEMP_PDF_DIR = AbrechnungCore.PDF_TEMP_DIR;
            if (!Directory.Exists(TEMP_PDF_DIR))
            {
                Directory.CreateDirectory(TEMP_PDF_DIR);
            }
            string pdfPath = "";
            try
            {
                // Path concatenation assumes PDF_TEMP_DIR ends with a separator. The name follows
                // the pattern "<18-digit beleg> - Doc-<id> - <docName>.pdf", so each document has its own file.
                pdfPath = TEMP_PDF_DIR + this.belegNummer.ToString("000000000000000000") + " - Doc-" + this.id.ToString() + " - " + this.docName + ".pdf";
                // A failed write is logged and shown with the exception text, and the method
                // returns before any attempt to open the file.
                this.writeToFile(pdfPath);
            }
            catch (Exception except)
            {
                string msg = "Fehler beim Speichern des PDF:\n'" + pdfPath + "'\n\n";
                Log.getInstance().error(this, msg, except);
                CancelMessageBox.ShowBox(null, msg + except.ToString(), "Fehler", true);
                return;
            }
            try
            {
                // Passes the file path to Process.Start; a failure there is logged and shown but
                // not rethrown.
                Process.Start(pdfPath);
            }
            catch (Exception e)
            {
                string msg = "Fehler beim Öffnen/Exec Process des PDFs im Pfad:\n'" + pdfPath + "'\n";
                Log.getInstance().error(this, msg, e);
                CancelMessageBox.ShowBox(null, msg + e.ToString(), "Fehler", true);
            }
        }
    }
}
