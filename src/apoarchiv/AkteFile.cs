/*
 * Maps one row of the stamm..AkteFiles table to an XML-serializable object and wraps every SQL
 * access to that table. Dates are held as strings and converted through the Tools helpers at the
 * database boundary. Rows read by GetFile or GetFilesForAktenId come back with string dates and no
 * Base64 payload, while insert and update parse those strings back into DateTime parameters. Each
 * database method opens its own connection, runs one parameterized, prepared command, logs and
 * rethrows any exception, and closes the connection in finally. The one-letter status in
 * lastAction is tested by isNew, isTransfered and isDeleted, and is set or filtered by
 * UpdateSetDeletedForAktenId and GetFilesForAktenId.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{

    /// <summary>
    /// Repräsentiert eine Datei, die zu einer Akte gehört.
    /// </summary>
    [XmlRootAttribute("AkteFile")]
    public class AkteFile
    {

        /// <summary>
        /// Status der f&uuml;r eine Datei vergeben werden kann. <TT>N</TT>
        /// </summary>
        public const string NEW = "N";

        /// <summary>
        /// Status der f&uuml;r eine Datei vergeben werden kann. <TT>T</TT>
        /// </summary>
        public const string TRANSFERED = "T";

        /// <summary>
        /// Status der f&uuml;r eine Datei vergeben werden kann. <TT>D</TT>
        /// </summary>
        public const string DELETED = "D";

        /// <summary>
        /// Status der f&uuml;r eine Datei vergeben werden kann. <TT>u</TT> (Metadaten erfolgreich aktualisiert)
        /// </summary>
        public const string UPDATED_METADATA = "u";

        /// <summary>
        /// Status der f&uuml;r eine Datei vergeben werden kann. <TT>E</TT>
        /// </summary>
        public const string ERROR = "E";

        /// <summary>
        /// Status der f&uuml;r eine Datei vergeben werden kann. <TT>P</TT>
        /// </summary>
        public const string PURGED_BY_RZ = "P";

        /// <summary>
        /// Key of the row: delete, update, GetFile, IsExistingFileId and DeleteByFileId all select
        /// by it. AkteFilesView.add treats values below 10000 as provisional and replaces them with
        /// its own counter, so such ids are not meant to reach insert unchanged.
        /// </summary>
        [XmlElement("fileId")]
        public long fileId;

        /// <summary>
        /// Groups files into one Akte; GetAnzahlFilesForAktenId, GetFilesForAktenId and the bulk
        /// delete and update methods select by this value.
        /// </summary>
        [XmlElement("akteId")]
        public long akteId;

        [XmlElement("apoik")]
        public int apoik;

        /// <summary>
        /// Kept as a byte so it serializes as 0 or 1; both constructors derive it from a bool, and
        /// insert sends it to a Bit column where any nonzero byte is stored as 1.
        /// </summary>
        [XmlElement("isoriginalrezept")]
        public byte isoriginalrezept;

        /// <summary>
        /// AkteFilesView.getFullnameForContains joins dateiPfad and dateiName by plain
        /// concatenation without adding a separator, so whatever separator is needed must already
        /// be part of dateiPfad.
        /// </summary>
        [XmlElement("dateiName")]
        public string dateiName;

        [XmlElement("dateiPfad")]
        public string dateiPfad;

        /// <summary>
        /// Originale DateiSize in Bytes.
        /// </summary>
        [XmlElement("dataSizeBytes")]
        public long dataSizeBytes;

        /// <summary>
        /// Filled only by the receiving constructor; the database constructor sets it to "", and
        /// insert never writes it, so file content does not travel through the AkteFiles table.
        /// </summary>
        [XmlElement("dateiDataAsBase64")]
        public string dateiDataAsBase64;

        /// <summary>
        /// Like addingDate, storingDate and lastChangeDate, this holds a date in the string format
        /// that the Tools helpers read and write; AkteFilesView treats an empty string as no date
        /// and shows DBNull for it.
        /// </summary>
        [XmlElement("dateiErstellungsDate")]
        public string dateiErstellungsDate;

        [XmlElement("addingDate")]
        public string addingDate;

        [XmlElement("storingDate")]
        public string storingDate;

        /// <summary>
        /// Written to a VarChar(56) parameter, the length of a SHA-224 digest in hex;
        /// AkteFilesView.contains and getFullnameForContains use equality of this value as file
        /// identity.
        /// </summary>
        [XmlElement("sha224Hash")]
        public string sha224Hash;

        /// <summary>
        /// One-letter status matching the constants above; isNew, isTransfered and isDeleted call
        /// Equals on it, so it must not be null when they run.
        /// </summary>
        [XmlElement("lastAction")]
        public string lastAction;

        /// <summary>
        /// Stored with a single space in place of null or empty text by insert and update; the
        /// readers trim it, so an empty tag list comes back as "".
        /// </summary>
        [XmlElement("tags")]
        public string tags;

        [XmlElement("viewState")]
        public int viewState;

        [XmlElement("lastChangeDate")]
        public string lastChangeDate;

        /// <summary>
        /// Sent as TinyInt by insert and update and read back with GetByte, so values must fit 0 to
        /// 255.
        /// </summary>
        [XmlElement("isvisible")]
        public byte isvisible;

        /// <summary>
        /// Schema-Name der Datei. Wird bei der XML-Serialisierung nicht berücksichtigt.
        /// </summary>
        [XmlIgnore()]
        public string schemaName;


        /// <summary>
        /// Liefert true wenn es sich bei dieser Datei um die OriginalRezeptdatei handelt, ansonsten false.
        /// </summary>
        public bool isOriginalRezept()
        {
            // Both constructors only set 0 or 1; a value other than 1 written directly to the
            // public field reads as false here.
            return isoriginalrezept == 1;
        }

        /// <summary>
        /// Liefert true wenn die Lastaction auf NEW steht, also eine neue meistens noch zu archivierende Datei.
        /// </summary>
        /// <returns></returns>
        public bool isNew()
        {
            // The literal "N" equals NEW; after the default constructor lastAction is null and
            // this call throws a NullReferenceException.
            return lastAction.Equals("N");
        }

        /// <summary>
        /// Default Konstruktor.
        /// </summary>
        public AkteFile()
        {
        }

        /// <summary>
        /// Konstruktor fürs Empfangen einer Datei.
        /// </summary>
        public AkteFile(long fileId, long akteId, int apoIK, string schemaName, bool isOriginalRezept,
            long dataSize, string dateiDataAsBase64, string dateiName, string dateiPfad, string erstellungsDate,
            string addingDate, string storingDate, string sha224Hash, string lastAction, byte isvisible)
        {
            // Used for incoming files: the Base64 content is kept, while tags, viewState and
            // lastChangeDate stay at null, 0 and null until insert fills in a space for tags and
            // the current time.
            this.fileId = fileId;
            this.akteId = akteId;
            this.apoik = apoIK;
            this.schemaName = schemaName;
            // Maps true to 1 and false to 0, the only two values the isOriginalRezept test
            // distinguishes.
            isoriginalrezept = (byte)(isOriginalRezept ? 1 : 0);
            dataSizeBytes = dataSize;
            this.dateiDataAsBase64 = dateiDataAsBase64;
            this.dateiName = dateiName;
            this.dateiPfad = dateiPfad;
            dateiErstellungsDate = erstellungsDate;
            this.addingDate = addingDate;
            this.storingDate = storingDate;
            this.sha224Hash = sha224Hash;
            this.lastAction = lastAction;
            this.isvisible = isvisible;
        }

        /// <summary>
        /// Konstruktor fürs Holen einer Datei aus der DB.
        /// </summary>
        public AkteFile(long fileId, long akteId, int apoIK, string schemaName, bool isOriginalRezept,
            long dataSize, string dateiName, string dateiPfad, string erstellungsDate,
            string addingDate, string storingDate, string sha224Hash, string lastAction, string tags,
            int viewState, string lastChangeDate, byte isvisible)
        {
            this.fileId = fileId;
            this.akteId = akteId;
            this.apoik = apoIK;
            this.schemaName = schemaName;
            isoriginalrezept = (byte)(isOriginalRezept ? 1 : 0);
            dataSizeBytes = dataSize;
            // Rows from the database carry no file content; a non-null empty value keeps
            // ToString's Length access from failing on these objects.
            dateiDataAsBase64 = "";
            this.dateiName = dateiName;
            this.dateiPfad = dateiPfad;
            dateiErstellungsDate = erstellungsDate;
            this.addingDate = addingDate;
            this.storingDate = storingDate;
            this.sha224Hash = sha224Hash;
            this.lastAction = lastAction;
            this.tags = tags;
            this.viewState = viewState;
            this.lastChangeDate = lastChangeDate;
            this.isvisible = isvisible;
        }

        /// <summary>
        /// Liefert ein DateTime Objekt mit der originalen Erstellungszeit der Datei. Das Erstellungsdatum wird dabei dem String Attribut
        /// dateiErstellungsDate entnommen.
        /// </summary>
        /// <returns> DateTime Objekt mit der originalen Erstellungszeit der Datei</returns>
        public DateTime getErstellungsDateTime()
        {
            // insert calls this for its DateTime parameter, so the string must be in the format
            // the Tools parser accepts or the insert fails before reaching the database.
            return Tools.getApoarchivDateTimeFromString(dateiErstellungsDate);
        }

        /// <summary>
        /// Liefert ein DateTime Objekt mit dem Zeitpunkt der letzten Änderung. Das letzte Änderungsdatum wird dabei dem String Attribut
        /// lastChangeDate entnommen.
        /// </summary>
        /// <returns> DateTime Objekt mit dem Zeitpunkt der letzten Änderung</returns>
        public DateTime getLastChangeDateTime()
        {
            // insert and update set lastChangeDate to the current time just before calling this,
            // so in those paths the string always comes from the matching Tools formatter.
            return Tools.getApoarchivDateTimeFromString(lastChangeDate);
        }

        /// <summary>
        /// Liefert ein DateTime Objekt mit der Zeit, wann die Datei, und somit auch das Attribut fileid gesetzt wurde. Das addingDate wird dabei dem String Attribut
        /// addingDate entnommen.
        /// </summary>
        /// <returns> DateTime Objekt mit dem Zeitpunkt wann die Datei, und somit auch das Attribut fileid gesetzt wurde.</returns>
        public DateTime getAddingDateTime()
        {
            return Tools.getApoarchivDateTimeFromString(addingDate);
        }

        /// <summary>
        /// Liefert ein DateTime Objekt mit der Zeit, in der alle AkteFiles mit der aktenId in die DB geschrieben wurden.
        /// Das storingDate wird dabei dem String Attribut storingDate entnommen.
        /// </summary>
        /// <returns> DateTime Objekt mit der Zeit, in der alle AkteFiles mit der aktenId in die DB geschrieben wurden.</returns>
        public DateTime getStoringDateTime()
        {
            return Tools.getApoarchivDateTimeFromString(storingDate);
        }

        /// <summary>
        /// Liefert das Byte-Array der Filedaten wieder zurück. Dabei werden die Attributdaten aus <TT>dateiDataAsBase64</TT> verwendet.
        /// </summary>
        /// <returns> Byte-Array mit den Daten des File</returns>
        public byte[] getFileByteData()
        {
            // Convert.FromBase64String throws a FormatException on text that is not valid Base64;
            // objects loaded from the database hold no content here.
            return Convert.FromBase64String(dateiDataAsBase64);
        }

        /// <summary>
        /// Liefert true, wenn die Datei übertragen wurde
        /// </summary>
        /// <returns></returns>
        public bool isTransfered()
        {
            // Same test as isNew with the literal "T", which equals TRANSFERED; a null lastAction
            // throws.
            return lastAction.Equals("T");
        }

        /// <summary>
        /// Liefert die Anzahl von AkteFiles zu einer AktenId
        /// </summary>
        /// <returns></returns>
        public static int GetAnzahlFilesForAktenId(long aktenId)
        {
            SqlConnection conn = null;
            try
            {
                // Each call gets a fresh connection, so this count runs outside any transaction of
                // the caller and can be outdated once it returns.
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand myCommand = conn.CreateCommand();
                // COUNT(*) yields 0 rather than NULL when no row matches, so Convert.ToInt32
                // always receives a number.
                myCommand.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..AkteFiles " +
                                        "WHERE AkteId = @AkteId";
                myCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
                myCommand.Parameters["@AkteId"].Value = aktenId;
                myCommand.Prepare();
                return Convert.ToInt32(myCommand.ExecuteScalar());
            }
            catch (Exception e)
            {
                // Logs with the id and rethrows with a bare throw, which keeps the original stack
                // trace for the caller.
                Log.getInstance().error("AkteFile", "Fehler bei Methode GetAnzahlFilesForAktenId() für Akte-Id:  " + aktenId, e);
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    // finally also runs after the return inside try, so the connection is released
                    // on success and on failure alike.
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Liefert true, wenn die File-Id in der DB bereits vorhanden ist.
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public static bool IsExistingFileId(long fileId)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..AkteFiles " +
                                        "WHERE FileId = @FileId";
                myCommand.Parameters.Add("@FileId", SqlDbType.BigInt);
                myCommand.Parameters["@FileId"].Value = fileId;
                myCommand.Prepare();
                // Turns the count into a bool; insert relies on this check to skip ids that are
                // already stored.
                return Convert.ToInt32(myCommand.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteFile", "Fehler bei Methode IsExistingFileId() für File-Id:  " + fileId, e);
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
        /// Löscht alle Akten-Dateien in der DB für die angegebene Akte
        /// </summary>
        /// <param name="akteId"></param>
        public static void DeleteAllForAktenId(long akteId)
        {
            SqlConnection conn = null;
            SqlCommand myCommand = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                myCommand = conn.CreateCommand();
                conn.Open();

                // DELETE
                myCommand.CommandText = "DELETE FROM stamm..AkteFiles WHERE AkteId = @AkteId";
                myCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
                myCommand.Parameters["@AkteId"].Value = akteId;
                myCommand.Prepare();
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteFile", "Exception bei Methode: DeleteAllForAktenId():\n\n" + e.ToString());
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
        /// Löscht dieses File in der DB.
        /// </summary>
        public void delete()
        {
            SqlConnection conn = null;
            SqlCommand myCommand = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                myCommand = conn.CreateCommand();
                conn.Open();

                // DELETE
                myCommand.CommandText = "DELETE FROM stamm..AkteFiles WHERE FileId = @FileId";
                myCommand.Parameters.Add("@FileId", SqlDbType.BigInt);
                myCommand.Parameters["@FileId"].Value = fileId;
                myCommand.Prepare();
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + e.ToString());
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
        /// Liefert das File mit der fileId aus der DB oder null, wenn es nicht vorhanden ist.
        /// </summary>
        public static AkteFile GetFile(long fileId)
        {
            AkteFile resultFile = null;

            SqlConnection conn = null;
            SqlCommand myCommand = null;
            SqlDataReader SQLReader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                myCommand = conn.CreateCommand();
                conn.Open();

                // SELECT * is safe here because columns are looked up by name through GetOrdinal
                // below, unlike insert, which depends on column order.
                myCommand.CommandText = "SELECT * FROM stamm..AkteFiles WHERE FileId = @FileId";
                myCommand.Parameters.Add("@FileId", SqlDbType.BigInt);
                myCommand.Parameters["@FileId"].Value = fileId;
                myCommand.Prepare();
                SQLReader = myCommand.ExecuteReader();

                // Ordinals are resolved before Read, so a renamed or missing column throws
                // IndexOutOfRangeException even when no row matches the id.
                int FileIdOrd = SQLReader.GetOrdinal("FileId");
                int AkteIdOrd = SQLReader.GetOrdinal("AkteId");
                int ApoIKOrd = SQLReader.GetOrdinal("ApoIK");
                int SchemaNameOrd = SQLReader.GetOrdinal("SchemaName");
                int IsOriginalRezeptOrd = SQLReader.GetOrdinal("IsOriginalRezept");
                int DateinameOrd = SQLReader.GetOrdinal("Dateiname");
                int DateiPfadOrd = SQLReader.GetOrdinal("DateiPfad");
                int DataSizeBytesOrd = SQLReader.GetOrdinal("DataSizeBytes");
                int DateiErstellungsDateOrd = SQLReader.GetOrdinal("DateiErstellungsDate");
                int AddingDateOrd = SQLReader.GetOrdinal("AddingDate");
                int StoringDateOrd = SQLReader.GetOrdinal("StoringDate");
                int SHA224HashOrd = SQLReader.GetOrdinal("SHA224Hash");
                int LastActionOrd = SQLReader.GetOrdinal("LastAction");
                int TagsOrd = SQLReader.GetOrdinal("Tags");
                int ViewStateOrd = SQLReader.GetOrdinal("ViewState");
                int LastChangeDateOrd = SQLReader.GetOrdinal("LastChangeDate");
                int IsVisibleOrd = SQLReader.GetOrdinal("IsVisible");
                // if rather than while: at most the first matching row is used, and resultFile
                // stays null when none exists.
                if (SQLReader.Read())
                {
                    // Typed getters throw on NULL in any column; DateTime columns are turned back
                    // into strings with the Tools formatter, and Tags are trimmed so the single
                    // space written for empty tags returns as "".
                    resultFile = new AkteFile(SQLReader.GetInt64(FileIdOrd), // fileId
                        SQLReader.GetInt64(AkteIdOrd),  //akteId
                        SQLReader.GetInt32(ApoIKOrd),  // apoIk
                        SQLReader.GetString(SchemaNameOrd),  // schemaName
                        SQLReader.GetBoolean(IsOriginalRezeptOrd),  // isOriginalRezept
                        SQLReader.GetInt64(DataSizeBytesOrd),  // dataSizeBytes
                        SQLReader.GetString(DateinameOrd),  // dateiName
                        SQLReader.GetString(DateiPfadOrd),  // dateiPfad
                        Tools.getApoarchivDateTimeAsString(SQLReader.GetDateTime(DateiErstellungsDateOrd)),  // dateiErstellungsDate
                        Tools.getApoarchivDateTimeAsString(SQLReader.GetDateTime(AddingDateOrd)),   // addingDate
                        Tools.getApoarchivDateTimeAsString(SQLReader.GetDateTime(StoringDateOrd)),   // storingDate
                        SQLReader.GetString(SHA224HashOrd),  // sha224Hash
                        SQLReader.GetString(LastActionOrd),  // lastAction
                        SQLReader.GetString(TagsOrd).Trim(),  // tags
                        SQLReader.GetInt32(ViewStateOrd),  // viewState
                        Tools.getApoarchivDateTimeAsString(SQLReader.GetDateTime(LastChangeDateOrd)),    // lastChangeDate
                        SQLReader.GetByte(IsVisibleOrd));
                }
                // Returning inside try still runs finally, which closes the reader before the
                // connection it reads from.
                return resultFile;
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteFile", "Exception bei Methode: GetFile():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                // The reader is closed first because it holds the connection open until it is
                // closed.
                if (SQLReader != null)
                {
                    SQLReader.Close();
                    SQLReader.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }


        /// <summary>
        /// Liefert alle AkteFiles für zu einer AktenId. 
        /// Optional: Wenn isWithDeleted false ist, werden die AkteFiles nicht mitgeliefert, welche den lastAction D ("Deleted") haben.
        /// </summary>
        /// <param name="akteId"></param>
        /// <param name="isWithDeleted">true = die gelöschten AkteFiles werden mitgeliefert</param>
        public static List<AkteFile> GetFilesForAktenId(long akteId, bool isWithDeleted)
        {
            List<AkteFile> akteFiles = new List<AkteFile>();

            // Filter text is fixed, not user input: with isWithDeleted false the query becomes
            // "... WHERE AkteId = @AkteId AND LastAction != 'D'", with true no filter is appended
            // and deleted rows are included.
            string withDeletedStr = isWithDeleted ? "" : " AND LastAction != 'D'";
            SqlConnection conn = null;
            SqlCommand myCommand = null;
            SqlDataReader SQLReader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                myCommand = conn.CreateCommand();
                conn.Open();

                // SELECT
                myCommand.CommandText = "SELECT * FROM stamm..AkteFiles WHERE AkteId = @AkteId" + withDeletedStr;
                myCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
                myCommand.Parameters["@AkteId"].Value = akteId;
                myCommand.Prepare();
                SQLReader = myCommand.ExecuteReader();

                // Same name-based ordinal lookup as in GetFile, resolved once before the loop so
                // each row only reads by index.
                int FileIdOrd = SQLReader.GetOrdinal("FileId");
                int AkteIdOrd = SQLReader.GetOrdinal("AkteId");
                int ApoIKOrd = SQLReader.GetOrdinal("ApoIK");
                int SchemaNameOrd = SQLReader.GetOrdinal("SchemaName");
                int IsOriginalRezeptOrd = SQLReader.GetOrdinal("IsOriginalRezept");
                int DateinameOrd = SQLReader.GetOrdinal("Dateiname");
                int DateiPfadOrd = SQLReader.GetOrdinal("DateiPfad");
                int DataSizeBytesOrd = SQLReader.GetOrdinal("DataSizeBytes");
                int DateiErstellungsDateOrd = SQLReader.GetOrdinal("DateiErstellungsDate");
                int AddingDateOrd = SQLReader.GetOrdinal("AddingDate");
                int StoringDateOrd = SQLReader.GetOrdinal("StoringDate");
                int SHA224HashOrd = SQLReader.GetOrdinal("SHA224Hash");
                int LastActionOrd = SQLReader.GetOrdinal("LastAction");
                int TagsOrd = SQLReader.GetOrdinal("Tags");
                int ViewStateOrd = SQLReader.GetOrdinal("ViewState");
                int LastChangeDateOrd = SQLReader.GetOrdinal("LastChangeDate");
                int IsVisibleOrd = SQLReader.GetOrdinal("IsVisible");
                // Collects every matching row; an Akte without rows yields an empty list, never
                // null.
                while (SQLReader.Read())
                {
                    // Built with the database constructor, so each entry has string dates, trimmed
                    // tags and no Base64 content.
                    AkteFile newFile = new AkteFile(SQLReader.GetInt64(FileIdOrd), // fileId
                        SQLReader.GetInt64(AkteIdOrd),  //akteId
                        SQLReader.GetInt32(ApoIKOrd),  // apoIk
                        SQLReader.GetString(SchemaNameOrd),  // schemaName
                        SQLReader.GetBoolean(IsOriginalRezeptOrd),  // isOriginalRezept
                        SQLReader.GetInt64(DataSizeBytesOrd),  // dataSizeBytes
                        SQLReader.GetString(DateinameOrd),  // dateiName
                        SQLReader.GetString(DateiPfadOrd),  // dateiPfad
                        Tools.getApoarchivDateTimeAsString(SQLReader.GetDateTime(DateiErstellungsDateOrd)),  // dateiErstellungsDate
                        Tools.getApoarchivDateTimeAsString(SQLReader.GetDateTime(AddingDateOrd)),   // addingDate
                        Tools.getApoarchivDateTimeAsString(SQLReader.GetDateTime(StoringDateOrd)),   // storingDate
                        SQLReader.GetString(SHA224HashOrd),  // sha224Hash
                        SQLReader.GetString(LastActionOrd),  // lastAction
                        SQLReader.GetString(TagsOrd).Trim(),  // tags
                        SQLReader.GetInt32(ViewStateOrd),  // viewState
                        Tools.getApoarchivDateTimeAsString(SQLReader.GetDateTime(LastChangeDateOrd)),    // lastChangeDate
                        SQLReader.GetByte(IsVisibleOrd));
                    akteFiles.Add(newFile);
                }
                return akteFiles;
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteFile", "Exception bei Methode: GetFilesForAktenId():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (SQLReader != null)
                {
                    SQLReader.Close();
                    SQLReader.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Fügt diese AkteFile zur DB hinzu. Falls diese fileId bereits vorhanden ist, wird kein Insert durchgeführt.
        /// </summary>
        public void insert()
        {
            // Duplicate ids end the call silently with nothing written and nothing reported; the
            // check runs on its own connection before the insert opens another.
            if (IsExistingFileId(fileId))
            {
                return;
            }

            // Mutates the object itself, so after insert an empty or null tags field reads " " in
            // memory, while a later read from the database returns "".
            if (tags == null || tags.Equals(""))
            {
                tags = " ";
            }

            // Sets the object's own lastChangeDate to local time as a string, which is parsed back
            // into a DateTime for the parameter further down.
            lastChangeDate = Tools.getApoarchivDateTimeAsString(DateTime.Now);
            // ToString catches its own exceptions, so this log line cannot abort the insert.
            Log.getInstance().info(this, "stamm..AkteFiles - Insert Into DB ...\n" + ToString());

            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand myCommand = conn.CreateCommand();
                // 240 seconds, well above the SqlCommand default of 30.
                myCommand.CommandTimeout = 240;    // 4 Minuten

                // No column list is given, so the parameter order must match the table's column
                // order exactly; a reordered or added column makes this statement fail or write
                // values into the wrong columns.
                myCommand.CommandText = "INSERT INTO stamm..AkteFiles VALUES (@FileId, @AkteId, @ApoIK, @SchemaName, " +
                        "@IsOriginalRezept, @Dateiname, @DateiPfad, @DataSizeBytes, @DateiErstellungsDate, " +
                        "@AddingDate, @StoringDate, @SHA224Hash, @LastAction, @Tags, @ViewState, @LastChangeDate" +
                        ", @IsVisible)";

                // Prepare requires an explicit size on variable-length parameters, hence the
                // lengths on the VarChar and Char entries; longer strings do not fit the declared
                // sizes.
                myCommand.Parameters.Add("@FileId", SqlDbType.BigInt);
                myCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
                myCommand.Parameters.Add("@ApoIK", SqlDbType.Int);
                myCommand.Parameters.Add("@SchemaName", SqlDbType.VarChar, 7);
                myCommand.Parameters.Add("@IsOriginalRezept", SqlDbType.Bit);
                myCommand.Parameters.Add("@Dateiname", SqlDbType.VarChar, 256);
                myCommand.Parameters.Add("@DateiPfad", SqlDbType.VarChar, 1024);
                myCommand.Parameters.Add("@DataSizeBytes", SqlDbType.BigInt);
                myCommand.Parameters.Add("@DateiErstellungsDate", SqlDbType.DateTime);
                myCommand.Parameters.Add("@AddingDate", SqlDbType.DateTime);
                myCommand.Parameters.Add("@StoringDate", SqlDbType.DateTime);
                myCommand.Parameters.Add("@SHA224Hash", SqlDbType.VarChar, 56);
                myCommand.Parameters.Add("@LastAction", SqlDbType.Char, 1);
                myCommand.Parameters.Add("@Tags", SqlDbType.VarChar, 512);
                myCommand.Parameters.Add("@ViewState", SqlDbType.Int);
                myCommand.Parameters.Add("@LastChangeDate", SqlDbType.DateTime);
                myCommand.Parameters.Add("@IsVisible", SqlDbType.TinyInt);

                myCommand.Parameters["@FileId"].Value = fileId;
                myCommand.Parameters["@AkteId"].Value = akteId;
                myCommand.Parameters["@ApoIK"].Value = apoik;
                myCommand.Parameters["@SchemaName"].Value = schemaName;
                // The byte is passed to a Bit parameter, where 0 stays 0 and any other value
                // becomes 1.
                myCommand.Parameters["@IsOriginalRezept"].Value = isoriginalrezept;
                myCommand.Parameters["@Dateiname"].Value = dateiName;
                myCommand.Parameters["@DateiPfad"].Value = dateiPfad;
                myCommand.Parameters["@DataSizeBytes"].Value = dataSizeBytes;
                // The three date strings are parsed here; an unparsable string throws inside the
                // try, so it is logged and rethrown without reaching the database.
                myCommand.Parameters["@DateiErstellungsDate"].Value = getErstellungsDateTime();
                myCommand.Parameters["@AddingDate"].Value = getAddingDateTime();
                myCommand.Parameters["@StoringDate"].Value = getStoringDateTime();
                myCommand.Parameters["@SHA224Hash"].Value = sha224Hash;
                myCommand.Parameters["@LastAction"].Value = lastAction;
                myCommand.Parameters["@Tags"].Value = tags;
                myCommand.Parameters["@ViewState"].Value = viewState;
                myCommand.Parameters["@LastChangeDate"].Value = getLastChangeDateTime();
                myCommand.Parameters["@IsVisible"].Value = isvisible;

                myCommand.Prepare();
                myCommand.ExecuteNonQuery();
                // Logged only after ExecuteNonQuery returned, so this line marks a completed
                // insert.
                Log.getInstance().info(this, "Insert erfolgreich!");
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler beim INSERT stamm..AkteFiles", e);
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
        /// Führt ein Update für die Spalten LastAction, Tags, ViewState, IsVisible und LastChangeDate auf der tabelle AkteFiles durch
        /// </summary>
        public void update()
        {
            // Leerzeichen statt NULL bzw. Leerstring für das Feld Tags
            if (tags == null || tags.Equals(""))
            {
                // Same substitution as in insert, and it also changes the in-memory field.
                tags = " ";
            }
            // Each update stamps the current local time as the change date, both on the object and
            // in the row.
            lastChangeDate = Tools.getApoarchivDateTimeAsString(DateTime.Now);
            SqlConnection conn = null;
            SqlCommand myCommand = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                myCommand = conn.CreateCommand();
                conn.Open();

                // UPDATE
                myCommand.CommandText = "UPDATE stamm..AkteFiles SET " +
                                        "LastAction     = @LastAction" +
                                        ", Tags           = @Tags" +
                                        ", ViewState      = @ViewState" +
                                        ", IsVisible      = @IsVisible" +
                                        ", LastChangeDate = @LastChangeDate" +
                                        " WHERE FileId = @FileId";
                // Only LastAction, Tags, ViewState, IsVisible and LastChangeDate are written;
                // changes to any other field of the object are not persisted by update, and an
                // unknown fileId affects zero rows without an error.
                myCommand.Parameters.Add("@FileId", SqlDbType.BigInt);
                myCommand.Parameters.Add("@LastAction", SqlDbType.Char, 1);
                myCommand.Parameters.Add("@Tags", SqlDbType.VarChar, 512);
                myCommand.Parameters.Add("@ViewState", SqlDbType.Int);
                myCommand.Parameters.Add("@IsVisible", SqlDbType.TinyInt);
                myCommand.Parameters.Add("@LastChangeDate", SqlDbType.DateTime);

                // Parameter befüllen
                myCommand.Parameters["@FileId"].Value = fileId;
                myCommand.Parameters["@LastAction"].Value = lastAction;
                myCommand.Parameters["@Tags"].Value = tags;
                myCommand.Parameters["@ViewState"].Value = viewState;
                myCommand.Parameters["@IsVisible"].Value = isvisible;
                // Parses the string set just above, so the stored value is the current time
                // rounded to whatever precision the Tools format keeps.
                myCommand.Parameters["@LastChangeDate"].Value = getLastChangeDateTime();

                myCommand.Prepare();
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: update() stamm..AkteFiles():\n\n" + e.ToString());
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
        /// Setzt für alle AkteFiles von einer AktenId den LastAction auf D ("Deleted").
        /// </summary>
        /// <param name="akteId"></param>
        public static void UpdateSetDeletedForAktenId(long akteId)
        {
            SqlConnection conn = null;
            SqlCommand myCommand = null;

            try
            {
                // Marks every file of the Akte with D in one statement; objects already held in
                // memory keep their old lastAction.
                conn = DBWork.getConnectionForCatalogSTAMM();
                myCommand = conn.CreateCommand();
                conn.Open();

                // UPDATE
                myCommand.CommandText = "UPDATE stamm..AkteFiles SET " +
                                        "LastAction     = @LastAction" +
                                        ", LastChangeDate = getDate()" +
                                        " WHERE AkteId = @AkteId";
                // The change date comes from the server's getDate(), whereas update and insert use
                // the client's DateTime.Now.
                myCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
                myCommand.Parameters.Add("@LastAction", SqlDbType.Char, 1);

                myCommand.Parameters["@AkteId"].Value = akteId;
                // DELETED is "D", the same value that isDeleted tests and that GetFilesForAktenId
                // filters out when isWithDeleted is false.
                myCommand.Parameters["@LastAction"].Value = AkteFile.DELETED;
                myCommand.Prepare();
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteFile", "Exception bei Methode: UpdateSetDeletedForAktenId() stamm..AkteFiles():\n\n" + e.ToString());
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
        /// Liefert die Attribute von dieser Klasse als Formatierten String zurück.
        /// </summary>
        public override string ToString()
        {
            try
            {
                // Reports the payload only by its length, so large Base64 content does not end up
                // in log lines such as the one in insert.
                return "AkteFile [" +
            "fileId=" + fileId +
            ", akteId=" + akteId +
            ", apoik=" + apoik +
            ", isoriginalrezept=" + isoriginalrezept +
            ", dateiName=" + dateiName +
            ", dateiPfad=" + dateiPfad +
            ", dataSizeBytes=" + dataSizeBytes +
            ", dateiDataAsBase64.Length=" + dateiDataAsBase64.Length +
            ", dateiErstellungsDate=" + dateiErstellungsDate +
            ", addingDate=" + addingDate +
            ", storingDate=" + storingDate +
            ", sha224Hash=" + sha224Hash +
            ", lastAction=" + lastAction +
            ", tags=" + tags +
            ", viewState=" + viewState +
            ", lastChangeDate=" + lastChangeDate +
            ", IsVisible=" + isvisible +
            "]";
            }
            catch (Exception e)
            {
                // Any exception while building the text, such as a null dateiDataAsBase64 after
                // the default constructor, becomes the returned string instead of propagating.
                return "Exception bei AkteFile ToString(): " + e.ToString();
            }
        }

        /// <summary>
        /// Liefert true wenn lastAction auf D (=gelöscht) ist.
        /// </summary>
        public bool isDeleted()
        {
            // Literal "D" equals DELETED, the value set by UpdateSetDeletedForAktenId; a null
            // lastAction throws.
            return lastAction.Equals("D");
        }

        /// <summary>
        /// Löscht das File mit der fileId aus der DB
        /// </summary>
        public static void DeleteByFileId(long fileId)
        {
            SqlConnection conn = null;
            SqlCommand myCommand = null;
            try
            {
                // Static counterpart of delete for callers that have only the id; runs the same
                // statement.
                conn = DBWork.getConnectionForCatalogSTAMM();
                myCommand = conn.CreateCommand();
                conn.Open();

                // DELETE
                myCommand.CommandText = "DELETE FROM stamm..AkteFiles WHERE FileId = @FileId";
                myCommand.Parameters.Add("@FileId", SqlDbType.BigInt);
                myCommand.Parameters["@FileId"].Value = fileId;
                myCommand.Prepare();
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteFile", "Exception bei Methode: DeleteByFileId():\n\n" + e.ToString());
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
        /// Löscht alle AkteFiles von der Akte aktenId aus der DB
        /// </summary>
        public static void DeleteByAkteId(long akteId)
        {
            SqlConnection conn = null;
            SqlCommand myCommand = null;
            try
            {
                // Runs the same DELETE statement as DeleteAllForAktenId and differs from it only
                // in the text it logs.
                conn = DBWork.getConnectionForCatalogSTAMM();
                myCommand = conn.CreateCommand();
                conn.Open();

                // DELETE
                myCommand.CommandText = "DELETE FROM stamm..AkteFiles WHERE AkteId = @AkteId";
                myCommand.Parameters.Add("@AkteId", SqlDbType.BigInt);
                myCommand.Parameters["@AkteId"].Value = akteId;
                myCommand.Prepare();
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteFile", "Exception bei Methode: DeleteByAkteId():\n\n" + e.ToString());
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
}
