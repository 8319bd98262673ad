/*
 * Moves one pharmacy's monthly data, two byte blobs for sums and positions keyed by apoIK and
 * jjjjmm, between the ApoPlanerdaten table of the STAMM catalog and CSV files in the folder that
 * the ApoPlaner registry entry names. GetApoPlanerdatenFromDB builds an instance from one table
 * row, and saveInDB writes an instance back by replacing that row inside one transaction.
 * saveToFileSystem writes both blobs as APO_ and POS_ files named by buildFileName, which
 * LoadFromFileSystem then opens via Process.Start. Static helpers list months per pharmacy name,
 * delete rows by month or year, and delete the files. Database and file errors are logged and
 * usually rethrown, while folder problems are shown to the user in a message box.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib.Exceptions;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;




namespace De.BradeFen.CommonLib.Objects
{
    public class ApoPlanerdaten : IDisposable
    {

        /// <summary>
        /// Shared title for every message box raised by this class, so the user sees which action
        /// produced the error.
        /// </summary>
        private const string MESSAGEBOX_CAPTION = "Datenübernahme zum Apoplaner";

        /// <summary>
        /// Year and month as one six-digit number, e.g. 201108. getShortFormJJJJMM cuts it to four
        /// digits for file names, and DeleteJahrFromDB divides it by 100 to get the year.
        /// </summary>
        private readonly int jjjjmm;
        private readonly int apoIK;
        private readonly bool isOnlineData;

        /// <summary>
        /// The blobs are written to files and the database exactly as they are. saveInDB stores
        /// their lengths as SumDataSize and PosDataSize, and GetApoPlanerdatenFromDB uses those
        /// sizes to allocate its read buffers, so a null array makes saveInDB throw when it reads
        /// Length.
        /// </summary>
        private readonly byte[] byteDataSummen;
        private readonly byte[] byteDataPositionen;

        /// <summary>
        /// Only set by Dispose(bool); the class holds no connection or stream between calls.
        /// </summary>
        private bool disposed;


        /// <summary>
        /// Konstruktor zur Beschreibung von Apoplanerdaten
        /// </summary>
        /// <param name="apoIK"></param>
        /// <param name="jjjjmm"></param>
        /// <param name="byteDataSummen"></param>
        /// <param name="byteDataPositionen"></param>
        /// <param name="isOnlineData"></param>
        public ApoPlanerdaten(int apoIK, int jjjjmm,  byte[] byteDataSummen, byte[] byteDataPositionen, bool isOnlineData)
        {
            this.jjjjmm = jjjjmm;
            this.apoIK = apoIK;
            
            // The arrays are stored by reference, so later changes made by the caller to the same
            // arrays show up in what gets saved.
            this.byteDataSummen = byteDataSummen;
            this.byteDataPositionen = byteDataPositionen;

            this.isOnlineData = isOnlineData;
        }

        /// <summary>
        /// Die Apodaten von der Datenbank für einen Apotheken holen
        /// </summary>
        /// <param name="apoName"></param>
        /// <returns></returns>
        public static List<ApoPlanerdatenForList> getAllForApoNameFromDB(string apoName)
        {
            List<ApoPlanerdatenForList> retVal = new List<ApoPlanerdatenForList>();
            DataSet ds = new DataSet();

            SqlConnection pConn = DBWork.getConnectionForCatalogSTAMM();
            // Joins on the pharmacy name, not the IK. DISTINCT removes repeated key combinations,
            // and sorting the numeric JJJJMM descending puts the newest month first, e.g. 201203
            // before 201108.
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT distinct p.ApoIK, p.JJJJMM, p.IsOnlineData FROM ApoPlanerdaten p inner join Apotheken a on(p.ApoIK=a.ApoIK and a.ApoName=@apoName) ORDER BY p.JJJJMM DESC", pConn);
            // AddWithValue with a plain null would leave the parameter without a value.
            // Substituting an empty string keeps the query valid, and it then matches only a
            // pharmacy whose name is empty.
            adapter.SelectCommand.Parameters.AddWithValue("@apoName", (object)apoName ?? string.Empty);

            //Alle Datenzeilen aus der Tabelle holen und in dt1 schreiben
            adapter.Fill(ds, "ApoPlanerdaten");
            DataTable dt1 = ds.Tables[0];
            retVal.Clear(); // sicher ist sicher

            //Jede einzelne Zeile in eine Klasse schreiben
            //Das kann man bestimmt besser machen aber in der jetzigen
            //Problemstellung ist der Code einfach am besten lesbar.
            foreach (DataRow row in ds.Tables["ApoPlanerdaten"].Rows)
            {
                // Casts assume non-null columns, and a DBNull value would throw
                // InvalidCastException. The column lookup "APoIK" still finds ApoIK because
                // DataRow falls back to a case-insensitive name match.
                retVal.Add(new ApoPlanerdatenForList((int)row["APoIK"],
                                                        (int)row["JJJJMM"],
                                                                (bool)row["IsOnlineData"]));
            }

            return retVal;
        }

        /// <summary>
        /// Apoplanerdaten aus der DB holen, als ApoPlanerdaten-Objekt übergeben, nur im Fehlerfall null
        /// </summary>
        /// <param name="apoIK"></param>
        /// <param name="jjjjmm"></param>
        /// <returns></returns>
        public static ApoPlanerdaten GetApoPlanerdatenFromDB(int apoIK, int jjjjmm)
        {
            // Declared before the try block so the finally block can close whatever was actually
            // opened.
            SqlConnection dbConnection = null;
            SqlCommand dbCommand = null;
            SqlDataReader reader = null;

            ApoPlanerdaten Apodaten = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();
                dbCommand = dbConnection.CreateCommand();
                dbConnection.Open();

                dbCommand.CommandText = "SELECT byteDataSummen, byteDataPositionen, SumDataSize, PosDataSize, IsOnlineData FROM ApoPlanerdaten WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                dbCommand.Parameters.Add("@apoIK", SqlDbType.Int);
                dbCommand.Parameters.Add("@jjjjmm", SqlDbType.Int);
                dbCommand.Parameters["@apoIK"].Value = apoIK;
                dbCommand.Parameters["@jjjjmm"].Value = jjjjmm;
                dbCommand.Prepare();
                reader = dbCommand.ExecuteReader();

                // Ordinals come from the result schema, so they can be read even when the query
                // returned no rows.
                int ordinalDataSummen = reader.GetOrdinal("byteDataSummen");
                int ordinalDataPositionen = reader.GetOrdinal("byteDataPositionen");
                int ordinalSumDataSize = reader.GetOrdinal("SumDataSize");
                int ordinalPosDataSize = reader.GetOrdinal("PosDataSize");
                int ordinalIsOnlineData = reader.GetOrdinal("IsOnlineData");

                // Only the first row is read. The key ApoIK plus JJJJMM is expected to be unique,
                // which saveInDB maintains by deleting before it inserts.
                if (reader.HasRows)
                {
                    reader.Read();
                    // Buffer sizes come from the stored length columns, not from the blobs
                    // themselves. For example, SumDataSize 2048 allocates 2048 bytes, and GetBytes
                    // copies from offset 0 into that buffer.
                    int sumDataSize = reader.GetInt32(ordinalSumDataSize);
                    int posDataSize = reader.GetInt32(ordinalPosDataSize);
                    byte[] daten = new byte[sumDataSize];
                    byte[] daten2 = new byte[posDataSize];

                    bool isOnlineData = reader.GetBoolean(ordinalIsOnlineData);

                    reader.GetBytes(ordinalDataSummen, 0, daten, 0, sumDataSize);
                    reader.GetBytes(ordinalDataPositionen, 0, daten2, 0, posDataSize);

                    Apodaten = new ApoPlanerdaten(apoIK, jjjjmm, daten, daten2, isOnlineData);
                }
                // With no matching row, the method throws ApoPlanerdatenNotFoundException instead
                // of returning. SQL errors are not caught either and reach the caller after the
                // finally block has run.
                if (Apodaten == null)
                {
                    throw new  ApoPlanerdatenNotFoundException("Die PDF-Abrechnung für Apotheken-IK: '" + apoIK +
                        "' des Monats: '" + jjjjmm +
                            "' kann NICHT geladen werden!");
                }

                return Apodaten;
            }
            finally
            {
                // The reader is closed before the connection that it reads from.
                if (reader != null)
                {
                    reader.Close();
                }
                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
            
        }

        /// <summary>
        /// Apoplanerdaten ins Dateiformat speichern
        /// </summary>
        /// <returns></returns>
        public bool saveToFileSystem()
        {
            // Returns null after getApodatenDirectory has already shown its own message, when the
            // registry path cannot be read.
            DirectoryInfo dirInfo = getApodatenDirectory(this.apoIK);

            // Welche Apodaten Datei sollen geschrieben werden.
            // (docType z.B.: APO_<jjmm>_<Apotheken-IK>.csv, POS_<jjmm>_<Apotheken-IK>.csv
            // Summendaten schreiben
            string fileName_Sum = buildFileName("APO");
            // Positionsdaten schreiben
            string fileName_Pos = buildFileName("POS");
            if (dirInfo == null)
            {
                // A null directory produces this second message box and a false result; nothing is
                // written.
                MessageBox.Show("Die Daten konnten nicht übernommen werden: \r\n"+
                    "\"Apoplaner ist nicht vorhanden bzw. Pfadangaben des Apoplaners sind nicht korrekt.\"",
                    MESSAGEBOX_CAPTION,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
            try
            {

                // WriteAllBytes overwrites existing files. The sum file is written first, so if
                // the position file then fails, the new sum file stays. Only IOException is caught
                // here, and other exceptions such as UnauthorizedAccessException reach the caller.
                File.WriteAllBytes((dirInfo?.ToString()) + "\\" + fileName_Sum, this.byteDataSummen);
                File.WriteAllBytes((dirInfo?.ToString()) + "\\" + fileName_Pos, this.byteDataPositionen);
                return true;
            }
            catch (IOException e)
            {
                Log.getInstance().error("ApoPlanerdaten", "Exception bei Methode: saveToFileSystem():\n\n" + e);
                MessageBox.Show(e.Message,
                                    MESSAGEBOX_CAPTION,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                return false;
            }
        }



        /// <summary>
        /// Aus docType wird <docType>_<jjmm>_<Apotheken-IK>.csv gemacht,
        /// Achtung: docType ist der Unterscheidungsschlüssel zwischen den Zerlegten Daten 
        /// APO für Abrechnungsdatei und POS für PositionsDatei
        /// </summary>
        /// <param name="docType"></param>
        /// <returns>String</returns>
        private string buildFileName(string docType)
        {
            // A null docType gives a null name. Callers in this class always pass "APO" or "POS".
            string retVal = null;

            if (docType != null)
            {
                retVal = docType + "_" + getShortFormJJJJMM(jjjjmm) + "_" + apoIK + ".csv";
            }

            return retVal;
        }

        
        /// <summary>
        /// Same naming rule as the instance overload, but the IK and month are passed in.
        /// deleteFromFileSystem uses it because it has no instance.
        /// </summary>
        public static string buildFileName(string docType, int IK, int jjjjmm)
        {
            string retVal = null;

            if (docType != null)
            {
                retVal = docType + "_" + getShortFormJJJJMM(jjjjmm) + "_" + IK + ".csv";
            }

            return retVal;
        }


        /// <summary>
        /// Von 201108 zu 1108 machen
        /// </summary>
        /// <param name="jjjjmm"></param>
        /// <returns></returns>
        public static string getShortFormJJJJMM(int jjjjmm)
        {
            // Drops the first two characters, so "201108" becomes "1108". A value with fewer than
            // two digits makes Substring throw ArgumentOutOfRangeException.
            string shortForm = jjjjmm.ToString();
            return shortForm.Substring(2, shortForm.Length - 2);
        }


        /// <summary>
        /// konvertiert ein einzeldimensionales Stringarray in ein einzel 
        /// dimensionales ByteArray
        /// </summary>
        /// <param name="stringArray"></param>
        /// <returns></returns>
        public static byte[] stringArrayToBytes(string[] stringArray)
        {
            StringBuilder sb = new StringBuilder();
            byte[] returnValue = null;

            try
            {
                // Each element is followed by a line break, so the output also ends with one. An
                // empty array gives an empty byte array.
                for (int x = 0; x < stringArray.Length; x++)
                {
                    sb.AppendLine(stringArray[x]);
                }
                // Encoding.Default is the system's default code page on .NET Framework, so the
                // bytes match what a Windows editor or spreadsheet reads by default.
                returnValue = Encoding.Default.GetBytes(sb.ToString());

            }
            catch
            {
            }
            return returnValue;
        }


        /// <summary>
        /// Anzeige der eingelesenen Datei als csv im Apoplaneratenstamm
        /// </summary>
        /// <returns></returns>
        public bool ViewCSVFile()
        {
            // Writing both files is all this does. The result is true only when both files were
            // written.
            return saveToFileSystem();
        }


        /// <summary>
        /// Expects the file to exist already, normally written before by saveToFileSystem or
        /// ViewCSVFile. Nothing happens, and nothing is logged, when the directory lookup returns
        /// null.
        /// </summary>
        public void LoadFromFileSystem(string docType)
        {
            string fileName = buildFileName(docType);
            DirectoryInfo dirInfo = getApodatenDirectory(apoIK);
            if (dirInfo != null)
            {
                // check installed .csv registry entry
                if (CheckExcelInstalled())
                {
                    try
                    {
                        // Hands the full file path to Process.Start, so the application registered
                        // for the file extension opens it.
                        Process.Start(dirInfo?.ToString() + "\\" + fileName);
                    }
                    catch (IOException)
                    {
                        // Rethrows unchanged, so an IOException reaches the caller with its
                        // original stack trace.
                        throw;
                    }
                }
                else
                {
                    // Only logged, with no message box, so the user gets no visible feedback in
                    // this case.
                    Log.getInstance().error("ApoPlanerdaten", "Keine geeignete Anwendung, um die Datei zu öffnen : LoadFromFileSyste():\n\n");
                }
            }
        }


        public static bool CheckExcelInstalled()
        {
            // Checks only that some handler for .csv is registered under HKEY_CLASSES_ROOT,
            // whichever application that is.
            if (Registry.ClassesRoot.OpenSubKey(".csv") == null)
            {
                return false;
            }
            return true;
        }


        public static DirectoryInfo getApodatenDirectory(int apoIK)
        {
            string returnValue = null;

            // The fallback depends on whether a "Program Files (x86)" folder exists, which
            // separates 64-bit from 32-bit Windows installations. The apoIK argument is not used
            // to build the path.
            returnValue = (Directory.Exists(@"C:\Program Files (x86)")) ? 
                                          @"C:\Program Files (x86)\apoplaner\RZTrans" : @"C:\Programme\apoplaner\RZTrans";


            // When this key exists, its "Directory" value always wins over the fallback path.
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ApoPlaner\\RZCDImport");

            if (registryKey != null)
            {
                try
                {
                    // A missing "Directory" value makes GetValue return null and ToString throw
                    // NullReferenceException. An invalid path makes DirectoryInfo throw. Both
                    // cases end in the catch block and a null result.
                    return new DirectoryInfo(registryKey.GetValue("Directory").ToString());
                }
                catch (Exception e)
                {
                    Log.getInstance().error("ApoPlanerdaten", "Exception bei Methode: getApodatenDirectory():\n\n" + e);
                    MessageBox.Show("Angabe Transferpfad RZ stimmt nicht oder hat ein altes Format.\n" +
        "Öffnen Sie im Apoplaner den Menüpunkt System/Arbeitsplatz und wechseln Sie auf den Karteireiter Pfade dort überprüfen Sie\n" +
        "die Pfadangabe bei Transferpfad RZ. Schließen Sie den Arbeitsplatz mit OK.\n\n" +
        "Voraussetzung ist die Apoplanerversion 1.0.0.50 oder größer!",
                        MESSAGEBOX_CAPTION,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return null;
                }

            }
            // DirectoryInfo does not check that the folder exists, so a missing folder only shows
            // up later when files are written.
            return new DirectoryInfo(returnValue);
        }

        public static DirectoryInfo getApodatenDirectory()
        {
            // Unlike the overload that takes an IK, the fallback here is always the "Programme"
            // folder, with no check for Program Files (x86). Without the registry key, the two
            // overloads can resolve different folders.
            const string apoplanerRZTrans1 = @"C:\Programme\apoplaner\RZTrans";

            String defPath = apoplanerRZTrans1;

            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ApoPlaner\\RZCDImport");


            if (registryKey != null)
            {
                try
                {
                    return new DirectoryInfo(registryKey.GetValue("Directory").ToString());
                }
                catch (Exception e)
                {
                    Log.getInstance().error("ApoPlanerdaten", "Exception bei Methode: getApodatenDirectory():\n\n" + e);
                    // Shows the same guidance as the other overload, with line breaks and the
                    // internal exception message added.
                    MessageBox.Show("Angabe Transferpfad RZ stimmt nicht oder hat ein altes Format.\r\n" +
        "Öffnen Sie im Apoplaner den Menüpunkt System/Arbeitsplatz und \r\n" +
        "wechseln Sie auf den Karteireiter Pfade dort überprüfen Sie\r\n" +
        "die Pfadangabe bei Transferpfad RZ.\r\n" +
        "Schließen Sie den Arbeitsplatz mit OK.\r\n" +
        "Voraussetzung ist die Apoplanerversion 1.0.0.50 oder größer.\n\n" +
        " Interne Meldung :" + e.Message,
                        MESSAGEBOX_CAPTION,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    return null;
                }

            }
            return new DirectoryInfo(defPath);
        }

        /// <summary>
        /// löschen der eingelesenen Apodaten aus dem Stamm
        /// </summary>
        public void DeleteFromDB()
        {
            // Deletes the row for this instance's own IK and month.
            DeleteFromDB(apoIK, jjjjmm);
        }


        /// <summary>
        /// Löscht die Apodaten für das Monat aus der Datenbank
        /// </summary>
        /// <param name="apoIK"></param>
        /// <param name="jjjjmm"></param>
        public static void DeleteFromDB(int apoIK, int jjjjmm)
        {
            SqlConnection dbConnection = null;
            SqlCommand dbCommand = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();
                dbCommand = dbConnection.CreateCommand();
                dbConnection.Open();
                // The delete runs only when a user table (type 'U') named ApoPlanerdaten exists.
                // If the table is missing, the statement does nothing and raises no error.
                dbCommand.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ApoPlanerdaten' AND type = 'U')";
                dbCommand.CommandText += "DELETE FROM ApoPlanerdaten WHERE  ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                dbCommand.Parameters.Add("@apoIK", SqlDbType.Int);
                dbCommand.Parameters.Add("@jjjjmm", SqlDbType.Int);
                dbCommand.Parameters["@apoIK"].Value = apoIK;
                dbCommand.Parameters["@jjjjmm"].Value = jjjjmm;
                dbCommand.Prepare();
                // The number of affected rows is not checked, so deleting a key that does not
                // exist is a silent no-op.
                dbCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApoPlanerdaten", "Exception bei Methode: DeleteFromDB():\n\n" + e);
                throw;
            }
            finally
            {
                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }

        }


        /// <summary>
        /// Löscht alle Apodaten der Apotheke des Jahres jjjj aus der Datenbank
        /// </summary>
        /// <param name="apoIK"></param>
        /// <param name="jjjj"></param>
        public static void DeleteJahrFromDB(int apoIK, int jjjj)
        {
            SqlConnection dbConnection = null;
            SqlCommand dbCommand = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();
                dbCommand = dbConnection.CreateCommand();
                dbConnection.Open();
                dbCommand.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ApoPlanerdaten' AND type = 'U')";
                // Integer division turns the month into its year, e.g. 201108 / 100 = 2011, so
                // every month of that year for the IK is deleted.
                dbCommand.CommandText += "DELETE FROM ApoPlanerdaten WHERE  ApoIK = @apoIK AND JJJJMM / 100 = @jjjj";
                dbCommand.Parameters.Add("@apoIK", SqlDbType.Int);
                dbCommand.Parameters["@apoIK"].Value = apoIK;
                dbCommand.Parameters.Add("@jjjj", SqlDbType.Int).Value = jjjj;
                dbCommand.Prepare();
                dbCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApoPlanerdaten", "Exception bei Methode: DeleteJahrFromDB():\n\n" + e);
                throw;
            }
            finally
            {
                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Löscht die Apodaten für das Monat von der Platte.
        /// </summary>
        /// <param name="apoIK"></param>
        /// <param name="jjjjmm"></param>
        public static void deleteFromFileSystem(int apoIK, int jjjjmm)
        {
            string fileNameSummen = buildFileName("APO", apoIK, jjjjmm);
            string fileNamePositionen = buildFileName("POS", apoIK, jjjjmm);

            // Uses the parameterless directory lookup. A null result means nothing is deleted and
            // no exception is thrown.
            DirectoryInfo dirInfo = getApodatenDirectory();
            if (dirInfo != null)
            {
                try
                {
                    // File.Delete does not throw for a missing file, so deleting months that were
                    // never exported succeeds.
                    File.Delete((dirInfo?.ToString()) + "\\" + fileNameSummen);
                    File.Delete((dirInfo?.ToString()) + "\\" + fileNamePositionen);
                }
                catch (IOException e)
                {
                    Log.getInstance().error("ApoPlanerdaten", "Exception bei Methode: deleteFromFileSystem():\n\n" + e);
                    throw;
                }
            }
        }

        /// <summary>
        /// apoplanerdaten Objekt speichern
        /// </summary>
        public void saveInDB()
        {
            SqlConnection dbConnection = null;
            SqlCommand dbCommand = null;
            SqlDataReader reader = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();
                dbCommand = dbConnection.CreateCommand();
                dbConnection.Open();

                // The count, delete and insert all run in one transaction. SqlCommand requires its
                // Transaction property to be set while a local transaction is pending on the
                // connection.
                var dbTransaction = dbConnection.BeginTransaction();
                dbCommand.Transaction = dbTransaction;



                dbCommand.CommandText = "SELECT COUNT(*) AS Anzahl FROM ApoPlanerdaten WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                dbCommand.Parameters.Add("@apoIK", SqlDbType.Int);
                dbCommand.Parameters.Add("@jjjjmm", SqlDbType.Int);
                dbCommand.Parameters["@apoIK"].Value = apoIK;
                dbCommand.Parameters["@jjjjmm"].Value = jjjjmm;
                dbCommand.Prepare();
                reader = dbCommand.ExecuteReader();

                int ordinalAnzahl = reader.GetOrdinal("Anzahl");
                reader.Read();
                int anzahl = reader.GetInt32(ordinalAnzahl);
                // The reader has to be closed before the same connection can run the next command.
                reader.Close();

                // Removes any existing row for this key, so the insert below replaces the stored
                // data rather than adding a duplicate.
                if (anzahl > 0)
                {
                    dbCommand.CommandText = "DELETE FROM ApoPlanerdaten WHERE ApoIK = @apoIK AND JJJJMM = @jjjjmm";
                    // The parameters are cleared and re-added so the prepared command matches the
                    // new statement text.
                    dbCommand.Parameters.Clear();
                    dbCommand.Parameters.Add("@apoIK", SqlDbType.Int);
                    dbCommand.Parameters.Add("@jjjjmm", SqlDbType.Int);
                    dbCommand.Parameters["@apoIK"].Value = apoIK;
                    dbCommand.Parameters["@jjjjmm"].Value = jjjjmm;
                    dbCommand.Prepare();
                    dbCommand.ExecuteNonQuery();
                }

                // The INSERT has no column list, so the values depend on the table's column order:
                // IK, month, sums blob, positions blob, both sizes, and the online flag.
                dbCommand.CommandText = "INSERT INTO ApoPlanerdaten VALUES (@apoIK, @jjjjmm, @byteDataSummen, @byteDataPositionen, @SumdataSize, @PosdataSize, @isOnlineData)";
                dbCommand.Parameters.Clear();
                dbCommand.Parameters.Add("@apoIK", SqlDbType.Int);
                dbCommand.Parameters.Add("@jjjjmm", SqlDbType.Int);
                // The VarBinary size is set to the blob length. An empty array gives size 0, which
                // Prepare rejects for variable-length parameters.
                dbCommand.Parameters.Add("@byteDataSummen", SqlDbType.VarBinary, byteDataSummen.Length);
                dbCommand.Parameters.Add("@byteDataPositionen", SqlDbType.VarBinary, byteDataPositionen.Length);
                dbCommand.Parameters.Add("@SumdataSize", SqlDbType.Int);
                dbCommand.Parameters.Add("@PosdataSize", SqlDbType.Int);
                dbCommand.Parameters.Add("@isOnlineData", SqlDbType.Bit);
                dbCommand.Parameters["@apoIK"].Value = apoIK;
                dbCommand.Parameters["@jjjjmm"].Value = jjjjmm;
                dbCommand.Parameters["@byteDataSummen"].Value = byteDataSummen;
                dbCommand.Parameters["@byteDataPositionen"].Value = byteDataPositionen;
                dbCommand.Parameters["@SumdataSize"].Value = byteDataSummen.Length;
                dbCommand.Parameters["@PosdataSize"].Value = byteDataPositionen.Length;
                dbCommand.Parameters["@isOnlineData"].Value = isOnlineData;
                dbCommand.Prepare();
                dbCommand.ExecuteNonQuery();
                // If any earlier step throws, Commit is skipped, and closing the connection in the
                // finally block rolls back the pending transaction, so the previous row survives.
                dbTransaction.Commit();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: saveInDB():\n\n" + e);
                throw;
            }
            finally
            {
                // On success, the reader was already closed above, so this only matters when an
                // exception occurred between ExecuteReader and Close.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Only sets the flag, because there is nothing to release; calling Dispose is harmless but
        /// not required.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
