/*
 * Holds one scanned document of a Sammel-Retax case and reads and writes it in the
 * stamm..SammelRetaxScanDocs table. Insert and the two lookups are static and open a fresh
 * connection from DBWork on each call, while Delete works on an existing object's id. Each of
 * these closes its connection in finally, and logs and then rethrows any exception. Insert returns
 * an object built from its arguments and the new identity instead of reloading the row. ShowPDF
 * writes the bytes to the PDF temp directory and opens the file.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using De.BradeFen.CommonLib.Forms;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation
{
    /// <summary>
    /// Modell/Objekt für die PDF und andere Scans,
    /// dazu gehören auch die alten TIFF Scans, aber nur noch
    /// neue und weitere PDFs sollen hinzugefügt/gedruckt werden können.
    /// </summary>
    public class  SammelRetaxScanDoc
    {
        /// <summary>
        /// Primary Key aus der Datenbank.
        /// </summary>
        long id;

        /// <summary>
        /// Referenz-ID zur Sammel-Retax in der 1.Ebene,
        /// die der Apotheke bekannt ist. Auf KEINEN Fall
        /// zur Historie/Versionslinie der Sammel-Retax gehen.
        /// ---> Der Gesamte Dialog zeigt/filtert nur noch aktuellste Versionen!
        /// </summary>
        long sammelRetaxId;

        /// <summary>
        /// Returned by ToString and made part of the temporary file name in ShowPDF.
        /// </summary>
        string docName;

        /// <summary>
        /// Whole document content in memory; DocSize reads its length.
        /// </summary>
        byte[] docData;

        SammelRetaxResource.TypeOfRetax typeOfRetax;

        DateTime createDate;

        public SammelRetaxResource.TypeOfRetax TypeOfRetax
        {
            get { return typeOfRetax; }
            set { typeOfRetax = value; }
        }

        public string DocName
        {
            get { return docName; }
            set { docName = value; }
        }

        public long Id
        {
            get { return id; }
            set { id = value; }
        }

        public byte[] DocData
        {
            get { return docData; }
            set { docData = value; }
        }

        /// <summary>
        /// Throws NullReferenceException while docData is null, for example after the parameterless
        /// constructor.
        /// </summary>
        public int DocSize { get => docData.Length; }

        public long SammelRetaxId { get => sammelRetaxId; set => sammelRetaxId = value; }
        public DateTime CreateDate { get => createDate; set => createDate = value; }

        /// <summary>
        /// Leaves docData and docName null and id zero until they are set through the properties.
        /// </summary>
        public SammelRetaxScanDoc()
        {

        }

        public SammelRetaxScanDoc(long id, long sammelRetaxId, string docName, byte[] docData,
                                 SammelRetaxResource.TypeOfRetax typeOfRetax, DateTime createDate)
        {
            this.id = id;
            this.sammelRetaxId = sammelRetaxId;
            this.docName = docName;
            this.docData = docData;
            this.typeOfRetax = typeOfRetax;
            this.createDate = createDate;
        }

        /// <summary>
        /// Equality uses only the database id, so two objects not yet saved, both with id 0, count
        /// as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var document = obj as SammelRetaxScanDoc;
            return document != null && id == document.id;
        }

        /// <summary>
        /// Depends only on id, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 1877310944 + id.GetHashCode();
        }

        /// <summary>
        /// Deletes the database row with this object's id; the object itself keeps its data. On
        /// failure the exception is logged, the connection is closed in finally, and the exception
        /// reaches the caller.
        /// </summary>
        public void Delete()
        {
            SqlConnection conSTAMM = null;
            SqlCommand cmd = null;
            try
            {
                conSTAMM = DBWork.getConnectionForCatalogSTAMM();
                cmd = conSTAMM.CreateCommand();
                conSTAMM.Open();

                cmd.CommandText = "DELETE FROM stamm..SammelRetaxScanDocs " +
                                  "WHERE Id = @id";

                // BigInt matches the long id.
                cmd.Parameters.Add("@id", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@id"].Value = id;

                // Prepare needs each parameter's type set beforehand, which is why the parameter
                // is added with its SqlDbType before preparing.
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                Log.getInstance().error(this, "Exception bei Methode: Delete():\n\n" + exc.ToString());
                throw;
            }
            finally
            {
                if (conSTAMM != null)
                {
                    conSTAMM.Close();
                    conSTAMM.Dispose();
                }
            }
        }

        /// <summary>
        /// Insert ein PDF in die Datenbank )
        /// </summary>
        public static SammelRetaxScanDoc Insert(long idOfSammelRetax, string docName, byte[] docData,
                                                          SammelRetaxResource.TypeOfRetax typeOfRetax)
        {
            // The INSERT names no columns, so its values must follow the table's column order
            // after the identity column: idOfSammelRetax, docName, docData, docSize, typeOfRetax,
            // then the server time. A null docData throws at docData.Length inside the try, and
            // that exception is logged and rethrown.
            Log.getInstance().info("SammelRetaxScanDoc", "stamm..RetaxScanDocs - Insert Into DB ...");

            SqlConnection conSTAMM = null;

            try
            {
                conSTAMM = DBWork.getConnectionForCatalogSTAMM();
                conSTAMM.Open();

                var cmd = conSTAMM.CreateCommand();

                // Allows 240 seconds instead of the default 30, since the command carries the
                // whole document.
                cmd.CommandTimeout = 240;

                cmd.CommandText = "INSERT INTO stamm..SammelRetaxScanDocs " + // Columns
                                "VALUES (@idOfSammelRetax, @docName, @docData, @docSize, @typeOfRetax, getDate()); SELECT SCOPE_IDENTITY();"; // Values

                cmd.Parameters.Add("@idOfSammelRetax", System.Data.SqlDbType.BigInt);

                cmd.Parameters.Add("@docName", System.Data.SqlDbType.VarChar, 256);
                // Prepare requires an explicit size for variable-length parameters, so the binary
                // size is set to the document length; for example, a 2048-byte PDF gives size
                // 2048.
                cmd.Parameters.Add("@docData", System.Data.SqlDbType.VarBinary, docData.Length);
                cmd.Parameters.Add("@docSize", System.Data.SqlDbType.Int);

                cmd.Parameters.Add("@typeOfRetax", System.Data.SqlDbType.Int);

                cmd.Parameters["@idOfSammelRetax"].Value = idOfSammelRetax;

                cmd.Parameters["@docName"].Value = docName;
                cmd.Parameters["@docData"].Value = docData;
                cmd.Parameters["@docSize"].Value = docData.Length;
                cmd.Parameters["@typeOfRetax"].Value = (int)typeOfRetax;

                cmd.Prepare();

                // Hole ID des neuen Scan-Docs...
                var idOfDoc = Convert.ToInt64(cmd.ExecuteScalar());

                Log.getInstance().info("SammelRetaxScanDoc", "Insert erfolgreich!");

                // Kein Reload aus DB in meiner Insert Methode ---> Daten bereits bekannt.
                return new SammelRetaxScanDoc(idOfDoc, idOfSammelRetax, docName, docData, typeOfRetax, DateTime.Now);
            }
            catch (Exception exc)
            {
                Log.getInstance().error("SammelRetaxScanDoc", "Fehler beim INSERT stamm..SammelRetaxScanDoc.", exc);
                throw;
            }
            finally
            {
                if (conSTAMM != null)
                {
                    conSTAMM.Close();
                    conSTAMM.Dispose();
                }
            }
        }

        /// <summary>
        /// Holt alle Scans der Sammel-Retax inklusive DocData aus der Datenbank.
        /// </summary>
        /// <returns></returns>
        public static List<SammelRetaxScanDoc> GetListOfSammelRetaxScanDocsForSammelRetaxId(long idOfSammelRetax)
        {
            SqlConnection conSTAMM = null;
            SqlCommand cmd = null;

            // Stays empty when the case has no documents, so callers get an empty list rather than
            // null.
            var listOfSammelRetaxScanDocs = new List<SammelRetaxScanDoc>();

            SqlDataReader r = null;

            try
            {
                conSTAMM = DBWork.getConnectionForCatalogSTAMM();
                cmd = conSTAMM.CreateCommand();
                conSTAMM.Open();

                cmd.CommandText = "SELECT * FROM stamm..SammelRetaxScanDocs " +
                                  "WHERE SammelRetaxId = @idOfSammelRetax " +
                                  "ORDER BY Id";

                cmd.Parameters.Add("@idOfSammelRetax", System.Data.SqlDbType.BigInt);
                cmd.Parameters["@idOfSammelRetax"].Value = idOfSammelRetax;

                cmd.Prepare();
                r = cmd.ExecuteReader();

                // Column positions are looked up once by name, so SELECT * works whatever the
                // table's column order.
                var idxId = r.GetOrdinal("Id");
                var idxDocName = r.GetOrdinal("DocName");
                var idxDocData = r.GetOrdinal("DocData");
                var idxDocSize = r.GetOrdinal("DocSize");
                var idxTypeOfRetax = r.GetOrdinal("TypeOfRetax");
                var idxCreateDate = r.GetOrdinal("CreateDate");

                while (r.Read())
                {
                    // DocSize sets the buffer length, and GetBytes copies that many bytes from
                    // offset 0 of DocData; for example, a DocSize of 5000 reads 5000 bytes.
                    var sizeOfBlob = r.GetInt32(idxDocSize);
                    byte[] data = new byte[sizeOfBlob];
                    r.GetBytes(idxDocData, 0, data, 0, sizeOfBlob);

                    // The case id comes from the argument, which matches the WHERE clause. The int
                    // read from TypeOfRetax is cast without checking that the enum defines it.
                    var scannDoc = new SammelRetaxScanDoc(r.GetInt64(idxId),
                                                          idOfSammelRetax,
                                                          r.GetString(idxDocName),
                                                          data,
                                                          (SammelRetaxResource.TypeOfRetax)r.GetInt32(idxTypeOfRetax),
                                                          r.GetDateTime(idxCreateDate));

                    listOfSammelRetaxScanDocs.Add(scannDoc);
                }

                return listOfSammelRetaxScanDocs;
            }
            catch (Exception exc)
            {
                Log.getInstance().error("SammelRetaxScanDoc", "Exception bei Methode: GetListOfSammelRetaxScanDocsForSammelRetaxId():\n\n" + exc.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection.
                if (r != null)
                {
                    r.Close();
                    r.Dispose();
                }

                if (conSTAMM != null)
                {
                    conSTAMM.Close();
                    conSTAMM.Dispose();
                }
            }
        }

        /// <summary>
        /// Holt aber die Blob-Daten inklusive DocData aus der DB.
        /// Somit schnell genug da wir nur ein PDF holen.
        /// </summary>
        /// <returns></returns>
        public static SammelRetaxScanDoc GetSammelRetaxScanDocForId(long idOfDoc)
        {
            // Loads one document with its data by id, or returns null when no row matches. The id
            // of the result is taken from the argument.
            SqlConnection conSTAMM = null;
            SqlCommand cmd = null;

            SammelRetaxScanDoc sammelRetaxScanDoc = null;

            SqlDataReader r = null;

            try
            {
                conSTAMM = DBWork.getConnectionForCatalogSTAMM();
                cmd = conSTAMM.CreateCommand();
                conSTAMM.Open();

                cmd.CommandText = "SELECT * FROM stamm..SammelRetaxScanDocs " +
                                  "WHERE ID = @idOfDoc " +
                                  "ORDER BY Id";

                cmd.Parameters.Add("@idOfDoc", System.Data.SqlDbType.BigInt);
                cmd.Parameters["@idOfDoc"].Value = idOfDoc;

                cmd.Prepare();

                r = cmd.ExecuteReader();

                var idxSammelRetaxId = r.GetOrdinal("SammelRetaxId");
                var idxDocName = r.GetOrdinal("DocName");
                var idxDocData = r.GetOrdinal("DocData");
                var idxDocSize = r.GetOrdinal("DocSize");
                var idxTypeOfRetax = r.GetOrdinal("TypeOfRetax");
                var idxCreateDate = r.GetOrdinal("CreateDate");

                // Only the first row is read, since Id is the primary key and selects at most one
                // row.
                if (r.Read())
                {
                    var sizeOfBlob = r.GetInt32(idxDocSize);
                    byte[] data = new byte[sizeOfBlob];
                    r.GetBytes(idxDocData, 0, data, 0, sizeOfBlob);

                    sammelRetaxScanDoc = new SammelRetaxScanDoc(idOfDoc,
                                                          r.GetInt64(idxSammelRetaxId),
                                                          r.GetString(idxDocName),
                                                          data,
                                                          (SammelRetaxResource.TypeOfRetax)r.GetInt32(idxTypeOfRetax),
                                                          r.GetDateTime(idxCreateDate));
                }

                return sammelRetaxScanDoc; // kann auch null sein!
            }
            catch (Exception exc)
            {
                Log.getInstance().error("SammelRetaxScanDoc", "Exception bei Methode: GetSammelRetaxScanDocForId():\n\n" + exc.ToString());
                throw;
            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                    r.Dispose();
                }

                if (conSTAMM != null)
                {
                    conSTAMM.Close();
                    conSTAMM.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns docName, which is null for an object created empty.
        /// </summary>
        public override string ToString()
        {
            return docName;
        }

        /// <summary>
        /// An existing file is never overwritten, so a document opened before reuses its earlier
        /// file. Since the name contains the document id, each document has its own file.
        /// </summary>
        private void writeToFile(string pathFileName)
        {
            if (!File.Exists(pathFileName))
                File.WriteAllBytes(pathFileName, docData);
        }

        /// <summary>
        /// Creates the temp directory when it is missing, writes the file, then passes its path to
        /// Process.Start. A write failure, for example from characters in docName that a path does
        /// not allow, is logged, shown in a message box and ends the method before the open step.
        /// An open failure is also logged and shown.
        /// </summary>
        public void ShowPDF()
        {
            var DIR = AbrechnungCore.PDF_TEMP_DIR;

            if (!Directory.Exists(DIR))
                Directory.CreateDirectory(DIR);

            var fileName = "";
            try
            {
                // The id padded to ten digits, e.g. 42 becomes "0000000042", plus the document
                // id and name makes the file name; each document maps to its own
                // file.
                fileName = DIR + /* WICHTIG: must be unique --- */ "Sammel-Retax-Id-" + sammelRetaxId.ToString("0000000000") + " - Doc-" + id.ToString() + " - " + docName + ".pdf";
                // The path is DIR joined directly with the name, with no separator added here.
                writeToFile(fileName);
            }
            catch (Exception exc)
            {
                var errMessage = "Fehler beim Speichern des PDF:\n'" + fileName + "'\n\n";
                Log.getInstance().error(this, errMessage, exc);
                CancelMessageBox.ShowBox(null, errMessage + exc.ToString(), "Fehler", true);

                return;
            }

            try
            {
                System.Diagnostics.Process.Start(fileName);
            }
            catch (Exception exc)
            {
                var errMessage = "Fehler beim Öffnen/Exec Process des PDFs im Pfad:\n'" + fileName + "'\n";
                Log.getInstance().error(this, errMessage, exc);
                CancelMessageBox.ShowBox(null, errMessage + exc.ToString(), "Fehler", true);
            }
        }
    }
}
