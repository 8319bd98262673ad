/*
 * Holds one TIFF image's bytes together with its month in JJMM form, a picture number and an
 * ApoIK, and moves such images between memory, yearly SQL Server catalogs named IMG plus the
 * four-digit year, and AES-encrypted files. Insert, read and delete calls take a JJJJMM month.
 * They divide it by 100 to pick the yearly catalog and subtract 200000 to get the JJMM column
 * value. A static cache of IMG catalog names, filled from sys.databases and extended by
 * CreateTable, is checked by isImgDBAvaiable before insert, read and single delete. Insert and
 * read create a missing yearly catalog and its table. File reads first decrypt a per-month AES key
 * with an RSA key pair from the database, then decrypt the image file with that key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using De.BradeFen.DBCoreLib;
using System.Data.SqlClient;
using System.Data;
using De.BradeFen.CommonLib.Objects;
using System.IO;
using de.bradefen.commonlib.Properties;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CryptoLib;

namespace De.BradeFen.CommonLib.Objects
{
    public class TiffImage
    {
        #region Konstante
        public const int VIA_NONE = 0;
        public const int VIA_CD_ROM = 0;
        public const int VIA_DB = 1;
        public const int VIA_HDD = 2;
        public const int VIA_ONLINE = 3;

        public const string TABELLENNAME = "TiffImages";
        #endregion

        #region  Klassenattribute
        /// <summary>
        /// Upper-cased names of IMG catalogs known to exist, shared by all instances and threads;
        /// it is refilled from the server on a cache miss and extended after CreateTable succeeds.
        /// </summary>
        private static List<String> listeIMGYYYY = new List<string>();
        #endregion

        #region Objektattribute
        /// <summary>
        /// Month as JJMM, for example 2403 for March 2024, matching the SmallInt JJMM column rather
        /// than the six-digit JJJJMM form callers pass to the static methods.
        /// </summary>
        private int jjmm;
        private long pic; // Int ==> long auf 8 bytes
        /// <summary>
        /// Set only through the TA1 setter or by GetTiffImageFromByteData; no database or file
        /// method here reads or writes it.
        /// </summary>
        private long ta1; // Int ==> long auf 8 bytes
        private int apoIK;
        /// <summary>
        /// The array passed to the constructor is stored as given, so later changes by the caller
        /// show through ByteData.
        /// </summary>
        private byte[] byteData;
        #endregion

        #region Konstruktoren
        public TiffImage(int jjmm, long pic, int apoIK, byte[] byteData)
        {
            this.jjmm = jjmm;
            this.pic = pic;
            this.apoIK = apoIK;
            this.byteData = byteData;
        }
        
        #endregion

        #region getter/setter
        public int JJJJMM
        {
            // Rebuilds the six-digit month from the stored JJMM, for example 2403 + 200000 =
            // 202403.
            get { return jjmm + 200000; }
        }

        public int JJMM
        {
            get { return jjmm; }
        }

        public long TA1
        {
            get { return ta1; }
            set { this.ta1 = value; }
        }

        public long Pic
        {
            get { return pic; }
        }

        public string Filename
        {
            // For example pic 17 gives "17.tif"; saveToFileSystemForDemodaten uses this name,
            // while encrypted source files use the ".cip" extension instead.
            get { return pic.ToString() + ".tif"; }
        }

        public int ApoIK
        {
            get { return apoIK; }
        }

        public byte[] ByteData
        {
            get { return byteData; }
        }

        public int LengthOfByteData
        {
            // Throws NullReferenceException when the instance was built with a null byte array.
            get { return byteData.Length; }
        }
        #endregion

        #region öffentliche Methoden
        public Bitmap getBitmap()
        {
            // The MemoryStream is not disposed here because GDI+ needs the stream alive for the
            // Bitmap's lifetime; false turns off embedded color management.
            return new Bitmap(new MemoryStream(byteData), false);
        }


        #region Erzeugung/Löschung von TiffImage(s) IN Datenbank

        /// <summary>
        /// Runs the Images script resource against the given catalog. Only after the script
        /// succeeds is the upper-cased catalog name added to the cache, so later isImgDBAvaiable
        /// calls skip the server query. On failure it logs and rethrows.
        /// </summary>
        public static void CreateTable(string catalogName)
        {
            String tableName = catalogName + ".." + TABELLENNAME;
            try
            {
                Log.getInstance().info("TiffImage", "Erzeuge neue Tabelle " + tableName + " ...");
                De.BradeFen.DBCoreLib.DBWork.executeSQLScript(Resources.Images, catalogName);
                Log.getInstance().info("TiffImage", tableName + " erfolgreich erzeugt!");
                listeIMGYYYY.Add(catalogName.ToUpper());
            }
            catch (Exception exc)
            {
                Log.getInstance().error("TiffImage", "Exception beim Erzeugen der neue Tabelle " + tableName + "\n\n", exc);
                throw;
            }
        }

        public static void DeleteAbrechnungsMonatFromDB(int apoIK, int jjjjmm)
        {
            int yyyy = jjjjmm / 100;
            // Checks the server directly instead of the cache; if the year's catalog does not
            // exist there is nothing to delete and the method returns silently.
            if (!DBWork.isDatabaseCatalogExisting("IMG" + yyyy)) //Nur wenn DB Exisitiert
            {
                return;
            }

            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogIMG(yyyy);
                SqlCommand cmdDelete = conn.CreateCommand();
                // Five minutes, since one month of one ApoIK may cover many image rows.
                cmdDelete.CommandTimeout = 300; // 5 Minuten
                conn.Open();
                cmdDelete.CommandText = "DELETE FROM TiffImages WHERE JJMM = @jjmm AND ApoIK = @apoIK";
                cmdDelete.Parameters.Add("@jjmm", SqlDbType.SmallInt);
                cmdDelete.Parameters.Add("@apoIK", SqlDbType.Int);
                // Converts the month to the stored column form, for example 202403 - 200000 =
                // 2403.
                cmdDelete.Parameters["@jjmm"].Value = jjjjmm - 200000;
                cmdDelete.Parameters["@apoIK"].Value = apoIK;
                cmdDelete.Prepare();
                cmdDelete.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                Log.getInstance().error("TiffImage", "Exception beim Löschen der Imagedaten für ApoIK: " + apoIK + " im Abrechnungsmonat: " + jjjjmm, exc);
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
        /// Removes every row of the ApoIK in the year's catalog regardless of month, because each
        /// catalog holds just one year.
        /// </summary>
        public static void DeleteAbrechnungsJahrFromDB(int apoIK, int jjjj)
        {
            if (!DBWork.isDatabaseCatalogExisting("IMG" + jjjj)) //Nur wenn DB Exisitiert
            {
                return;
            }

            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogIMG(jjjj);
                SqlCommand cmdDelete = conn.CreateCommand();
                cmdDelete.CommandTimeout = 300; // 5 Minuten
                conn.Open();
                cmdDelete.CommandText = "DELETE FROM TiffImages WHERE ApoIK = @apoIK";
                cmdDelete.Parameters.Add("@apoIK", SqlDbType.Int);
                cmdDelete.Parameters["@apoIK"].Value = apoIK;
                cmdDelete.Prepare();
                cmdDelete.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                Log.getInstance().error("TiffImage", "Exception beim Löschen der Imagedaten für ApoIK: " + apoIK + " im Abrechnungsjahr: " + jjjj, exc);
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

		public void insertTiffByteDataIntoDB()
		{
			// Passes the six-digit month so the static method can derive both the catalog year and
			// the JJMM value from it.
			InsertTiffByteData(this.JJJJMM, this.Pic, this.ApoIK, this.ByteData);
		}

        public static void InsertTiffByteData(int jjjjmm, long pic, int apoIK, byte[] imageByteData)
        {
            int yyyy = jjjjmm / 100;
            string img_yyyy_des_datums = "IMG" + yyyy;

            // A cache miss triggers a refresh; if the year is still unknown the catalog is created
            // with the configured collation statement and then its table.
            if (!isImgDBAvaiable(yyyy))
            {
                // Erzeuge die DB
                DBWork.CreateDatabase(img_yyyy_des_datums, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(img_yyyy_des_datums));
                // Erzeuge die Tabelle TiffImages in die DB
                CreateTable(img_yyyy_des_datums);
            }

            SqlConnection conn = null;
            SqlCommand cmdInsert = null;
            try
            {
                conn = DBWork.getConnectionForCatalogIMG(yyyy);
                cmdInsert = conn.CreateCommand();
                conn.Open();
                cmdInsert.CommandText = "INSERT INTO TiffImages VALUES (@jjmm, @pic, @apoIK, @imageByteData, @dataSize)";
                cmdInsert.Parameters.Add("@jjmm", SqlDbType.SmallInt);
                cmdInsert.Parameters.Add("@pic", SqlDbType.BigInt);
                cmdInsert.Parameters.Add("@apoIK", SqlDbType.Int);
                // The VarBinary size is taken from the array length; a null array throws here,
                // before any SQL runs.
                cmdInsert.Parameters.Add("@imageByteData", SqlDbType.VarBinary, imageByteData.Length);
                cmdInsert.Parameters.Add("@dataSize", SqlDbType.Int);
                cmdInsert.Parameters["@jjmm"].Value = jjjjmm - 200000;
                cmdInsert.Parameters["@pic"].Value = pic;
                cmdInsert.Parameters["@apoIK"].Value = apoIK;
                cmdInsert.Parameters["@imageByteData"].Value = imageByteData;
                // The stored length is what GetTiffImageFromDB later uses to size its read buffer.
                cmdInsert.Parameters["@dataSize"].Value = imageByteData.Length;
                cmdInsert.Prepare();
                cmdInsert.ExecuteNonQuery();
            }
            catch (Exception exc) // kommt bei Exception IMG-Tabelle anlegen (noch) nicht mit DB-Migration zurecht
            {
                // Errors whose text mentions the index TiffImagesIdx0 are not rethrown. The method
                // then checks whether the table exists and creates it if not, ignores any error
                // from that attempt, and returns without inserting the row in this call. All other
                // errors are logged and rethrown.
                if (exc.ToString().IndexOf("TiffImagesIdx0") < 0)
                {
                    Log.getInstance().error("TiffImage", "Exception beim INSERT der Imagedaten für Pic-Nr: " + pic + "  ApoIK: "
                            + apoIK + " im Abrechnungsmonat: " + jjjjmm, exc);
                    throw;
                }
                else
                {
                    try
                    {
                        if (!DBWork.isTableExistingInCatalog(TiffImage.TABELLENNAME, img_yyyy_des_datums))
                        {
                            // Erzeuge die Tabelle TiffImages in die DB
                            CreateTable(img_yyyy_des_datums);
                        }
                    }
                    catch
                    {
                        // Dann wird eben noch einmal probiert
                    }
                }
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
        /// The int picture number is widened to the BigInt column type. Errors are logged but not
        /// rethrown, so callers cannot tell a failed delete from one that matched no row.
        /// </summary>
        public static void DeleteTiffImageFromDB(int jjjjmm, int pic)
        {
            int jjmm = jjjjmm - 200000;
            int yyyy = jjjjmm / 100;
            // Uses the cached catalog check; an unknown year means there is nothing to delete.
            if (!isImgDBAvaiable(yyyy)) //Nur, wenn DB verfügbar...
            {
                return;
            }

            SqlConnection conn = null;
            SqlCommand cmdDelete = null;
            try
            {
                conn = DBWork.getConnectionForCatalogIMG(yyyy);
                cmdDelete = conn.CreateCommand();
                conn.Open();
                cmdDelete.CommandText = "DELETE FROM TiffImages WHERE JJMM = @jjmm AND Pic = @pic";
                cmdDelete.Parameters.Add("@jjmm", SqlDbType.SmallInt);
                cmdDelete.Parameters.Add("@pic", SqlDbType.BigInt);
                cmdDelete.Parameters["@jjmm"].Value = jjmm;
                cmdDelete.Parameters["@pic"].Value = pic;
                cmdDelete.Prepare();
                cmdDelete.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                Log.getInstance().error("TiffImage", "Exception bei DELETE für Pic-Nr: " + pic + "  im Abrechnungsmonat: " + jjjjmm, exc);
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
        /// A missing yearly catalog is created first, so an image from a new year ends with
        /// TiffImageNotFoundException rather than a database error.
        /// </summary>
        public static TiffImage GetTiffImageFromDB(int jjjjmm, int pic)
        {
            TiffImage ti = null;
            int jjmm = jjjjmm - 200000;
            int yyyy = jjjjmm / 100;
            if (!isImgDBAvaiable(yyyy))
            {
                string img_yyyy_des_datums = "IMG" + yyyy;
                // Erzeuge die DB
                DBWork.CreateDatabase(img_yyyy_des_datums, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(img_yyyy_des_datums));
                // Erzeuge die Tabelle TiffImages in die DB
                CreateTable(img_yyyy_des_datums);
            }

            SqlConnection conn = null;
            SqlCommand cmdSelect = null;
            SqlDataReader reader = null;
            try
            {
                conn = DBWork.getConnectionForCatalogIMG(yyyy);
                cmdSelect = conn.CreateCommand();
                conn.Open();
                cmdSelect.CommandText = "SELECT ApoIK, ByteData, DataSize FROM TiffImages WHERE JJMM = @jjmm AND Pic = @pic";
                cmdSelect.Parameters.Add("@jjmm", SqlDbType.SmallInt);
                cmdSelect.Parameters.Add("@pic", SqlDbType.BigInt);
                cmdSelect.Parameters["@jjmm"].Value = jjmm;
                cmdSelect.Parameters["@pic"].Value = pic;
                cmdSelect.Prepare();
                reader = cmdSelect.ExecuteReader();
                // Column ordinals are resolved before HasRows is checked; this works on an empty
                // result too, because the reader still carries the schema.
                int idx_byteData = reader.GetOrdinal("ByteData");
                int idx_apoIK = reader.GetOrdinal("ApoIK");
                int idx_dataSize = reader.GetOrdinal("DataSize");
                // Only the first matching row is read; further rows with the same JJMM and Pic are
                // ignored.
                if (reader.HasRows)
                {
                    reader.Read();
                    int dataSize = reader.GetInt32(idx_dataSize);
                    int apoIK = reader.GetInt32(idx_apoIK);
                    byte[] byteData = new byte[dataSize];
                    // Reads exactly DataSize bytes from the blob, so the returned array matches
                    // the length stored at insert time.
                    reader.GetBytes(idx_byteData, 0, byteData, 0, dataSize);
                    ti = new TiffImage(jjmm, pic, apoIK, byteData);
                }
                if(ti == null)
                {
                    throw new TiffImageNotFoundException("Das Image mit der Pic-Nr. '" + pic + "' im Abrechnungsmonat: '" + jjjjmm + "' ist NICHT in DB vorhanden!");
                }
                return ti;
            }
            catch (TiffImageNotFoundException exc0)
            {
                // Not-found is passed on without logging; only unexpected errors are written to
                // the log below.
                throw exc0;
            }
            catch (Exception exc)
            {
                Log.getInstance().error("TiffImage", "Exception beim Lesen der Imagedaten für Pic-Nr: " + pic + "  im Abrechnungsmonat: " + jjjjmm, exc);
                throw exc;
            }
            finally
            {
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
        #endregion Erzeugung/Löschung von TiffImage(s) IN Datenbank


        public static TiffImage GetTiffImageFromFileSystem(int jjjjmm, int pic, int apoIK, string imageRootPath)
        {
            int jjmm = jjjjmm - 200000;
            string picFilename = pic + ".cip";

            // Builds paths such as root\123\202403\Images\5.cip for ApoIK 123, month 202403 and
            // picture 5; the key directory is the month folder above Images.
            if (!imageRootPath.EndsWith("\\"))
            {
                imageRootPath = imageRootPath + "\\";
            }
            string imagesVerzeichnis = imageRootPath + apoIK + "\\" + jjjjmm + "\\Images\\";
            string aesKeyVerzeichnis = imageRootPath + apoIK + "\\" + jjjjmm + "\\";
            // Called before the try block, so failures in reading key info are not logged by this
            // method.
            int keyInfo = Tools.GetKeyInfoFromFileSystem(aesKeyVerzeichnis);
            try
            {
                // A missing file becomes TiffImageNotFoundException, which callers can tell apart
                // from decryption or key errors.
                if (!File.Exists(imagesVerzeichnis + picFilename))
                {
                    throw new TiffImageNotFoundException("Das Image mit der Pic-Nr. '" + pic + "' im Abrechnungsmonat: '" + jjjjmm + "' ist NICHT im Verzeichnis '" + imagesVerzeichnis + "' vorhanden!");
                }
                Cipher aes = new Cipher();
                byte[] aesKeyData = getAESKeyByteData(apoIK, aesKeyVerzeichnis, keyInfo);
                byte[] blob = aes.entschluesselFileMitAES256(imagesVerzeichnis + picFilename, aesKeyData);
                return new TiffImage(jjmm, pic, apoIK, blob);
            }
            catch (TiffImageNotFoundException exc0)
            {
                throw exc0;
            }
            catch (Exception exc)
            {
                Log.getInstance().error("TiffImage", "Exception beim Lesen der Imagedaten für Pic-Nr: " + pic + "  im Abrechnungsmonat: " + jjjjmm + "  ApoIK: " + apoIK, exc);
                throw exc;
            }
        }

        /// <summary>
        /// Reads the first line of Date.txt as a yyyymm value and loads the matching RSA key pair
        /// from the database for the ApoIK and key info. It then decrypts &lt;ApoIK&gt;.dat with
        /// the private key and returns the resulting AES key bytes.
        /// </summary>
        private static byte[] getAESKeyByteData(int apoIK, string aesKeyVerzeichnis, int keyInfo)
        {
            string[] dateBlock = System.IO.File.ReadAllLines(aesKeyVerzeichnis + "\\Date.txt");
            int yyyymm = Convert.ToInt32(dateBlock[0].Trim());
            PrivatePublicKey rsaKey = PrivatePublicKey.GetKeyPairFromDB(apoIK, yyyymm, keyInfo);
            byte[] keyBlob = File.ReadAllBytes(aesKeyVerzeichnis + "\\" + apoIK + ".dat");
            Cipher cipher = new Cipher();
            return cipher.entschluesselByteData(keyBlob, rsaKey.getPrivateKeyByteData(), true);
        }

        /// <summary>
        ///  Diese Methode prueft ob die Tabelle Tiffimages in der Datenbank leer ist
        /// </summary>
        public static bool isEmpty(string schemaName)
        {
            SqlConnection conn = null;
            SqlCommand cmdSelect = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmdSelect = conn.CreateCommand();
                conn.Open();
                // The schema name is quoted as an identifier and combined into a three-part name,
                // so the STAMM connection can count rows in another catalog's TiffImages table.
                cmdSelect.CommandText = "SELECT COUNT(*) AS Anzahl FROM  " + new SqlCommandBuilder().QuoteIdentifier(schemaName) + ".." + TABELLENNAME;
                cmdSelect.Prepare();
                int anzahl = Convert.ToInt32(cmdSelect.ExecuteScalar());
                // True only when the count is zero. There is no catch block, so errors reach the
                // caller unlogged.
                return (anzahl < 1);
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

        private static void FillKnownIMGYYYYDatabases()
        {
            // Cleared before querying, so if the query fails the cache stays empty until a later
            // refresh succeeds.
            listeIMGYYYY.Clear();
            SqlConnection conn = null;
            SqlCommand cmdSelect = null;
            SqlDataReader reader = null;
            try
            {
                conn = DBWork.getConnectionForCatalogMASTER();
                cmdSelect = conn.CreateCommand();
                conn.Open();
                cmdSelect.CommandText = "SELECT DISTINCT name FROM sys.databases WHERE name LIKE 'IMG%'";
                cmdSelect.Prepare();
                reader = cmdSelect.ExecuteReader();
                int idx_name = reader.GetOrdinal("name");
                while (reader.Read())
                {
                    // Keeps only names of seven characters, the length of IMG followed by a
                    // four-digit year such as IMG2024.
                    if(reader.GetString(idx_name).Length == 7)
                    {
                        // Upper-cased so that the lookups of "IMG" + yyyy in isImgDBAvaiable
                        // match.
                        listeIMGYYYY.Add(reader.GetString(idx_name).ToUpper());
                    }
                }
            }
            catch (Exception exc)
            {
                Log.getInstance().error("TiffImage", "Excpetion bei Methode: getKnownIMGYYYYDatabases()\n" + exc.ToString());
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (cmdSelect != null)
                {
                    cmdSelect.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public static Boolean isImgDBAvaiable(int yyyy)
        {
            // A hit is answered from the cache alone. Every miss queries the master catalog again,
            // so a year without a catalog costs one server round trip per call.
            if (!listeIMGYYYY.Contains("IMG" + yyyy)) //Nach Verfügbarkeit fragen, sofern noch nicht festgestellt wurde ...
            {
                FillKnownIMGYYYYDatabases();
            }

            return listeIMGYYYY.Contains("IMG" + yyyy);
        }

        public void saveToFileSystemForDemodaten()
        {
            // Writes a plain, unencrypted <Pic>.tif under a fixed demo root, in subfolders per
            // ApoIK and JJJJMM.
            string dateiPfad = "D:\\Demodaten\\" + ApoIK + "\\" + JJJJMM + "\\Images\\" + Filename;
            if(!System.IO.Directory.Exists("D:\\Demodaten\\"))
            {
                System.IO.Directory.CreateDirectory("D:\\Demodaten\\");
            }
            if (!System.IO.Directory.Exists("D:\\Demodaten\\" + ApoIK))
            {
                System.IO.Directory.CreateDirectory("D:\\Demodaten\\" + ApoIK);
            }
            if (!System.IO.Directory.Exists("D:\\Demodaten\\" + ApoIK + "\\" + JJJJMM))
            {
                System.IO.Directory.CreateDirectory("D:\\Demodaten\\" + ApoIK + "\\" + JJJJMM);
            }
            if (!System.IO.Directory.Exists("D:\\Demodaten\\" + ApoIK + "\\" + JJJJMM + "\\Images\\"))
            {
                System.IO.Directory.CreateDirectory("D:\\Demodaten\\" + ApoIK + "\\" + JJJJMM + "\\Images\\");
            }

            // Overwrites an existing file of the same name.
            System.IO.File.WriteAllBytes(dateiPfad, byteData);
        }
        #endregion
        #region überschriebene Methoden
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
                return false;

            TiffImage that = obj as TiffImage;
            if (that == null)
                return false;

            // Identity is the month and picture number only; ApoIK, TA1 and the image bytes are
            // ignored.
            return (this.jjmm == that.jjmm && this.pic == that.pic);
        }
        public bool Equals(TiffImage that)
        {
            if (that == null)
                return false;

            return (this.jjmm == that.jjmm && this.pic == that.pic);
        }

        public override string ToString()
        {
            // Concatenates without a separator, for example JJMM 2403 and Pic 17 give "240317".
            return (this.jjmm.ToString() + this.pic.ToString());
        }

        public override int GetHashCode()
        {
            // Hashes the same string ToString builds, so objects that are equal under Equals
            // always get equal hash codes.
            return (this.jjmm.ToString() + this.pic.ToString()).GetHashCode();
        }

        /// <summary>
        /// Unlike the database and file methods, this takes the month already in JJMM form and
        /// stores the order id in ta1.
        /// </summary>
        public static TiffImage GetTiffImageFromByteData(int apoIK, long imageId, int aufragsId, int jjmm, byte[] imageByteData)
        {
            TiffImage ti = new TiffImage(jjmm, imageId, apoIK, imageByteData);
            ti.ta1 = aufragsId;
            return ti;
        }
        #endregion
    }
}
