/*
 * Maps rows of the Nachrichten table in the MISC catalog to in-memory message objects and writes
 * them back. A message is built either from a received Mitteilung, whose base64 content is decoded
 * into bytes, or from a database row. Static query methods read rows into lists, filtered by the
 * current user's role and by the message types that user has listed in RubrikenFilter. Instance
 * methods insert the row, store AES-encrypted content with IsCrypted set, and record who read the
 * message. Each database method opens its own connection from DBWork, runs one command and closes
 * the connection in a finally block; errors are logged and rethrown, except in Housekeeping and
 * for a duplicate insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Online.Mitteilungssystem
{
    /// <summary>
    /// One message row, plus the static and instance methods that read, write, flag and delete rows
    /// of MISC..Nachrichten; every write matches the row by MitteilungsId.
    /// </summary>
    public class Nachricht
    {
        /// <summary>
        /// Key of the row: every UPDATE and DELETE in this class matches on it, and it is part of
        /// Title, ToString, Equals and GetHashCode.
        /// </summary>
        private long mitteilungsId;

        private bool isSofortanzeigen;
        private bool isAlleApotheken;
        /// <summary>
        /// Rows with IsOnlyAdmin set are left out by getSqlWhereBedingungNachrichten unless the
        /// current user is an administrator or in the administrator group.
        /// </summary>
        private bool isOnlyAdmin;

        private string messageTyp;
        private string anzeigename;
        /// <summary>
        /// When built from a Mitteilung, an apoIK of 0 makes aponame the fixed text "alle
        /// Apotheken"; any other value is passed to PrivatePublicOnlineKey.GetApothekenName.
        /// </summary>
        private int apoIK;
        private string aponame;
        private DateTime fileDate;

        private bool isFixiert;
        private bool isDeleted;
        /// <summary>
        /// 1800-01-01 marks an unread message: the list queries fall back to it, insert raises any
        /// earlier value to it, and the unread filter matches dates before 1800-01-02.
        /// </summary>
        private DateTime userReadDate;
        private string username;

        private DateTime receiveDate;
        /// <summary>
        /// Depends on where the object came from: decoded Mitteilung content, decrypted bytes from
        /// FromMitteilungsId, bytes as stored when GetNachrichten loads data, or null from the list
        /// queries that skip content.
        /// </summary>
        private byte[] nachrichtByteData;
        private DateTime lastChangeDate;
        /// <summary>
        /// Mirrors the IsCrypted column as read, but saveData and UpdateNachrichtAsCrypted set the
        /// column to 1 without changing this field.
        /// </summary>
        private bool isCrypted;

        public static string TableName                  { get { return "Nachrichten"; } }
        /// <summary>
        /// Prefixed to every table name in the SQL below; "MISC..Nachrichten" addresses the table
        /// in that catalog under the default schema.
        /// </summary>
        public static string DatabaseCatalog             { get { return "MISC"; } }
        public long          MitteilungsId               { get { return mitteilungsId; }         set { mitteilungsId = value; } }

        public bool          IsSofortanzeigen            { get { return isSofortanzeigen; }      set { isSofortanzeigen = value; } }
        public bool          IsAlleApotheken             { get { return isAlleApotheken; }       set { isAlleApotheken = value; } }
        public bool          IsOnlyAdmin                 { get { return isOnlyAdmin; }           set { isOnlyAdmin = value; } }

        public string        MessageTyp                  { get { return messageTyp; }            set { messageTyp = value; } }
        public string        Anzeigename                 { get { return anzeigename; }           set { anzeigename = value; } }
        public int           ApoIK                       { get { return apoIK; }                 set { apoIK = value; } }
        public DateTime      FileDate                    { get { return fileDate; }              set { fileDate = value; } }
        public DateTime      UserReadDate                { get { return userReadDate; }          set { userReadDate = value; } }
        public string        Username                    { get { return username; }              set { username = value; } }
        public DateTime      ReceiveDate                 { get { return receiveDate; }           set { receiveDate = value; } }
        public byte[]        NachrichtByteData           { get { return nachrichtByteData; }     set { nachrichtByteData = value; } }
        public string        Aponame                     { get { return aponame; }               set { aponame = value; } }
        /// <summary>
        /// Built from id and display name; for id 42 and Anzeigename "info.pdf" it returns
        /// "ID-42-info.pdf".
        /// </summary>
        public string        Title                       { get { return "ID-" + mitteilungsId.ToString() + "-" + anzeigename; } }

        public bool          IsFixiert                   { get { return isFixiert; }             set { isFixiert = value; } }
        public bool          IsDeleted                   { get { return isDeleted; }             set { isDeleted = value; } }
        public DateTime      LastChangeDate              { get { return lastChangeDate; }        set { lastChangeDate = value; } }
        public bool          IsCrypted                   { get { return isCrypted; }             set { isCrypted = value; } }

        public override string ToString()
        {
            // Reports the content length through getSizeOfNachricht, so an object without content
            // prints a size of 0 and never throws on a null array.
            return "[Nachricht] + mitteilungsId=" + mitteilungsId.ToString() + ", anzeigename=" + anzeigename + ", size of nachrichtByteData=" + getSizeOfNachricht().ToString();
        }

        /// <summary>
        /// Assigns every field as given, with no checks; the three reader methods use it to turn a
        /// row into an object.
        /// </summary>
        public Nachricht(long mitteilungsId, bool isSofortanzeigen, bool isAlleApotheken, bool isOnlyAdmin, string messageTyp, string anzeigename, int apoIK, string aponame, DateTime fileDate, bool isFixiert, bool isDeleted, DateTime userReadDate, string username, DateTime receiveDate, byte[] nachrichtByteData, DateTime lastChangeDate, bool isCrypted)
        {
            this.MitteilungsId      = mitteilungsId;
            this.IsSofortanzeigen   = isSofortanzeigen;
            this.IsAlleApotheken    = isAlleApotheken;
            this.IsOnlyAdmin        = isOnlyAdmin;
            this.MessageTyp         = messageTyp;
            this.Anzeigename        = anzeigename;
            this.ApoIK              = apoIK;
            this.aponame            = aponame;
            this.FileDate           = fileDate;
            this.isFixiert          = isFixiert;
            this.isDeleted          = isDeleted;
            this.UserReadDate       = userReadDate;
            this.Username           = username;
            this.ReceiveDate        = receiveDate;
            this.NachrichtByteData  = nachrichtByteData;
            this.lastChangeDate     = lastChangeDate;
            this.isCrypted          = isCrypted;
        }
        /// <summary>
        /// Fields that a Mitteilung does not carry get defaults: empty Username, not fixed, not
        /// deleted, IsCrypted true, and receive and change dates from DBWork.getDateTimeNow.
        /// UserReadDate stays at DateTime.MinValue, which insert later raises to 1800-01-01.
        /// </summary>
        public Nachricht(Mitteilung mitteilung)
        {
            this.MitteilungsId = mitteilung.id;
            this.IsSofortanzeigen = mitteilung.isSofortanzeigen;
            this.IsAlleApotheken = mitteilung.isAlleApotheken;
            this.IsOnlyAdmin = mitteilung.isOnlyAdmin;
            this.MessageTyp = mitteilung.messageType;
            this.Anzeigename = mitteilung.dateiAnzeigeName;
            this.ApoIK = mitteilung.apoIK;
            this.FileDate = mitteilung.getLastModifiedDate();
            this.Username = "";
            this.ReceiveDate = DBWork.getDateTimeNow();
            // An empty or null base64 string gives null content; a string that is not valid base64
            // makes Convert throw FormatException out of this constructor.
            this.NachrichtByteData = getByteDataFromBase64(mitteilung.base64FileData);
            this.IsFixiert = false;
            this.IsDeleted = false;
            this.lastChangeDate= DBWork.getDateTimeNow();
            this.isCrypted = true;
            this.aponame = "";
            // A failing name lookup is swallowed on purpose, so construction still succeeds and
            // aponame stays "".
            try
            {
                if (mitteilung.apoIK == 0) this.aponame = "alle Apotheken";
                else this.aponame = PrivatePublicOnlineKey.GetApothekenName(mitteilung.apoIK);
            }
            catch{}
            
        }
        /// <summary>
        /// Case-insensitive suffix test on the display name: "Report.PDF" gives true. The extension
        /// constants carry no dot, and a null Anzeigename throws NullReferenceException.
        /// </summary>
        public bool isPDF()
        {
            return anzeigename.ToLower().EndsWith(EXTENSION_PDF);
        }
        public bool isRTF()
        {
            return anzeigename.ToLower().EndsWith(EXTENSION_RTF);
        }
        public bool isHTML()
        {
            return anzeigename.ToLower().EndsWith(EXTENSION_HTML);
        }
        public bool isLINK()
        {
            return anzeigename.ToLower().EndsWith(EXTENSION_LINK);
        }
        /// <summary>
        /// Returns null for null or empty input, so callers can tell missing content from an empty
        /// array.
        /// </summary>
        private byte[] getByteDataFromBase64(string base64FileData)
        {
            if (base64FileData == null || base64FileData.Length <= 0)
            {
                return null;
            }

            return Convert.FromBase64String(base64FileData);
        }
        /// <summary>
        /// Prüft, ob Nachricht-Byte-Daten vorhanden sind!
        /// </summary>
        public bool isDataAvailable()
        {
            // Both conditions are needed: null content comes from the list queries, and a
            // zero-length array comes from a row stored with NachrichtSize 0.
            return NachrichtByteData != null && NachrichtByteData.Length > 0;
        }
        /// <summary>
        /// Returns 0 instead of throwing when there is no content, so ToString and logging work on
        /// objects from the list queries.
        /// </summary>
        public int getSizeOfNachricht()
        {
            if (isDataAvailable())
                return nachrichtByteData.Length;
            else
                return 0;
        }
        /// <summary>
        /// Two objects are equal when id, the fixed and deleted flags, reader name and date, and
        /// receive and change dates match. Content, type, names and the display flags are ignored.
        /// A copy read before updateSetReadOrViewed therefore no longer equals the updated object.
        /// </summary>
        public override bool Equals(object obj)
        {
            Nachricht nachricht = obj as Nachricht;
            return nachricht != null &&
                    mitteilungsId == nachricht.mitteilungsId && 
                    isFixiert == nachricht.isFixiert &&
                    isDeleted == nachricht.isDeleted &&
                    userReadDate == nachricht.userReadDate &&
                    username == nachricht.username &&
                    receiveDate == nachricht.receiveDate &&
                    lastChangeDate == nachricht.lastChangeDate;
        }

        /// <summary>
        /// Hashes exactly the fields that Equals compares, so equal objects give equal hashes; the
        /// multiplications wrap silently because C# arithmetic is unchecked by default.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 711463263;
            hashCode = hashCode * -1521134295 + mitteilungsId.GetHashCode();
            hashCode = hashCode * -1521134295 + isFixiert.GetHashCode();
            hashCode = hashCode * -1521134295 + isDeleted.GetHashCode();
            hashCode = hashCode * -1521134295 + userReadDate.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(username);
            hashCode = hashCode * -1521134295 + receiveDate.GetHashCode();
            hashCode = hashCode * -1521134295 + lastChangeDate.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Es wird die gesamte Nachricht mit der übergebenen ID geholt.
        /// </summary>
        public static Nachricht FromMitteilungsId(long mitteilungsId, byte[] aesKeyByteData)
        {
            SqlConnection MISC_CONNECTION = null;
            SqlCommand sqlCommand = null;
            Nachricht nachricht = null;
            SqlDataReader reader = null;
            try
            {
                MISC_CONNECTION = DBWork.getConnectionForCatalogMISC();
                sqlCommand = MISC_CONNECTION.CreateCommand();
                MISC_CONNECTION.Open();
                // Only the id travels as a parameter; the catalog name is concatenated into the
                // text from the fixed DatabaseCatalog property.
                sqlCommand.CommandText = @"SELECT * FROM " + DatabaseCatalog + "..Nachrichten" +
                                          " WHERE MitteilungsId = @MitteilungsId";

                sqlCommand.Prepare();
                sqlCommand.Parameters.Add("@MitteilungsId", System.Data.SqlDbType.BigInt);

                sqlCommand.Parameters["@MitteilungsId"].Value = mitteilungsId;

                reader = sqlCommand.ExecuteReader();
                // Column positions are looked up once, before the first Read; a column missing
                // from the table makes GetOrdinal throw IndexOutOfRangeException, which ends the
                // call.
                int pos_IsSofortanzeigen        = reader.GetOrdinal("IsSofortanzeigen");
                int pos_IsAlleApotheken         = reader.GetOrdinal("IsAlleApotheken");
                int pos_IsOnlyAdmin             = reader.GetOrdinal("IsOnlyAdmin");
                int pos_MessageType             = reader.GetOrdinal("MessageTyp");
                int pos_Anzeigename             = reader.GetOrdinal("Anzeigename");
                int pos_ApoIK                   = reader.GetOrdinal("ApoIK");
                int pos_Aponame                 = reader.GetOrdinal("ApoName");
                int pos_FileDate                = reader.GetOrdinal("FileDate");

                int pos_IsFixiert               = reader.GetOrdinal("IsFixiert");
                int pos_IsDeleted               = reader.GetOrdinal("IsDeleted");
                int pos_UserReadDate            = reader.GetOrdinal("UserReadDate");
                int pos_Username                = reader.GetOrdinal("Username");
                int pos_ReceiveDate             = reader.GetOrdinal("ReceiveDate");
                int pos_NachrichtByteData       = reader.GetOrdinal("NachrichtByteData");
                int pos_NachrichtByteDataSize   = reader.GetOrdinal("NachrichtSize");
                int pos_LastChangeDate          = reader.GetOrdinal("LastChangeDate");
                int pos_isCrypted               = reader.GetOrdinal("IsCrypted");

                if (reader.Read())
                {
                    // The buffer is sized from the stored NachrichtSize, not from the blob itself.
                    // A row written by insert without content has size 0, so the buffer is empty
                    // and GetBytes copies nothing, even though one byte is stored.
                    int anzSize                         = reader.GetInt32(pos_NachrichtByteDataSize);
                    byte[] nachrichtBytes               = new byte[anzSize];
                    reader.GetBytes( pos_NachrichtByteData, 0, nachrichtBytes, 0, anzSize);
                    bool isCrypted                      = reader.GetBoolean(pos_isCrypted);

                    int apoIk                           = reader.GetInt32(pos_ApoIK);
                    
                    // Logs only the key length, never the key bytes, together with the id, which
                    // helps tell a wrong key apart from missing data.
                    Log.getInstance().info("Nachricht", string.Format("MitteilungsId: {0} - AES-Key: {1}", mitteilungsId, aesKeyByteData.Length)); 

                    // Daten entschlüsseln
                    if (isCrypted == true)
                    {
                        Log.getInstance().info("Nachricht", "### IsCrypted TRUE ###");
                        DeCryptedAESData deCryptedAESData = new DeCryptedAESData(nachrichtBytes, aesKeyByteData);
                        nachrichtBytes = deCryptedAESData.getDeCryptedData();
                        Log.getInstance().info("Nachricht", string.Format("NachrichtByteDate entschlüsselt: {0}", nachrichtBytes.Length));
                    }
                    // Unlike the list queries, UserReadDate is read here with no fallback, so a
                    // NULL in that column makes GetDateTime throw and the call fails.
                    nachricht = new Nachricht(  mitteilungsId, 
                                                reader.GetBoolean(pos_IsSofortanzeigen),
                                                reader.GetBoolean(pos_IsAlleApotheken),
                                                reader.GetBoolean(pos_IsOnlyAdmin),
                                                reader.GetString(pos_MessageType),
                                                reader.GetString(pos_Anzeigename),
                                                apoIk,
                                                reader.GetString(pos_Aponame),
                                                reader.GetDateTime(pos_FileDate),
                                                reader.GetBoolean(pos_IsFixiert),
                                                reader.GetBoolean(pos_IsDeleted),
                                                reader.GetDateTime(pos_UserReadDate),
                                                reader.GetString(pos_Username),
                                                reader.GetDateTime(pos_ReceiveDate),
                                                nachrichtBytes,
                                                reader.GetDateTime(pos_LastChangeDate),
                                                isCrypted
                                                );
                }
                // Still null when Read found no row; callers must check for that.
                return nachricht;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Nachricht", "Exception bei Methode: FromMitteilungsId():\n", e);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
            finally
            {
                // The reader is closed before its connection, because a SqlConnection cannot run
                // other commands while a reader on it is still open.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (MISC_CONNECTION != null)
                {
                    MISC_CONNECTION.Close();
                    MISC_CONNECTION.Dispose();
                }
            }
        }

        /// <summary>
        /// 
        /// Es werden nur Informartionen über alle verfügbaren Nachrichten geholt, die selber noch nicht heruntergeladen wurden. Es kann sich entweder um eine Sofortanzeige oder eine zugeteilte Datei handeln.
        /// Alle Nachrichten die zwar zugeteilt wurden, aber schon geholt wurden, sind für die Protokollierung nicht interessant.
        /// 
        /// </summary>
        public static List<Nachricht> GetNachrichtenDieAbgerufenWerdenMuessen()
        {
            List<Nachricht> liste = new List<Nachricht>();
            SqlConnection MISC_CONNECTION = null;
            SqlCommand sqlCommand = null;
            SqlDataReader reader = null;
            try
            {
                MISC_CONNECTION = DBWork.getConnectionForCatalogMISC();
                sqlCommand = MISC_CONNECTION.CreateCommand();
                MISC_CONNECTION.Open();
                sqlCommand.CommandText = "SELECT * FROM " + DatabaseCatalog + "..Nachrichten" +
                                          " WHERE NachrichtSize <= 1 AND (isSofortanzeigen = 1 OR IsFixiert = 1) "+
                                                getSqlWhereBedingungFilteredRubriken();
                // The filter text from getSqlWhereBedingungFilteredRubriken refers to @BenutzerNr,
                // so this parameter must be added before the command runs.
                addParameterBenutzerNr(sqlCommand);
                sqlCommand.Prepare();

                reader = sqlCommand.ExecuteReader();
                int pos_MitteilunggsId          = reader.GetOrdinal("MitteilungsId");
                int pos_IsSofortanzeigen        = reader.GetOrdinal("IsSofortanzeigen");
                int pos_IsAlleApotheken         = reader.GetOrdinal("IsAlleApotheken");
                int pos_IsOnlyAdmin             = reader.GetOrdinal("IsOnlyAdmin");
                int pos_MessageType             = reader.GetOrdinal("MessageTyp");
                int pos_Anzeigename             = reader.GetOrdinal("Anzeigename");
                int pos_ApoIK                   = reader.GetOrdinal("ApoIK");
                int pos_Aponame                 = reader.GetOrdinal("ApoName");
                int pos_FileDate                = reader.GetOrdinal("FileDate");

                int pos_IsFixiert               = reader.GetOrdinal("IsFixiert");
                int pos_IsDeleted               = reader.GetOrdinal("IsDeleted");
                int pos_UserReadDate            = reader.GetOrdinal("UserReadDate");
                int pos_Username                = reader.GetOrdinal("Username");
                int pos_ReceiveDate             = reader.GetOrdinal("ReceiveDate");
                reader.GetOrdinal("NachrichtByteData");
                reader.GetOrdinal("NachrichtSize");
                int pos_LastChangeDate          = reader.GetOrdinal("LastChangeDate");
                int pos_IsCrypted               = reader.GetOrdinal("IsCrypted");

                while (reader.Read())
                {
                    // Falls back to the unread marker when the column cannot be read as a date,
                    // for example when it is NULL, so one bad value does not abort the whole list.
                    DateTime userReadDate = new DateTime(1800, 1, 1);
                    try { userReadDate = reader.GetDateTime(pos_UserReadDate); } catch { }
                    Nachricht nachricht = new Nachricht(  reader.GetInt64(pos_MitteilunggsId),
                                                reader.GetBoolean(pos_IsSofortanzeigen),
                                                reader.GetBoolean(pos_IsAlleApotheken),
                                                reader.GetBoolean(pos_IsOnlyAdmin),
                                                reader.GetString(pos_MessageType),
                                                reader.GetString(pos_Anzeigename),
                                                reader.GetInt32(pos_ApoIK),
                                                reader.GetString(pos_Aponame),
                                                reader.GetDateTime(pos_FileDate),
                                                reader.GetBoolean(pos_IsFixiert),
                                                reader.GetBoolean(pos_IsDeleted),
                                                userReadDate,
                                                reader.GetString(pos_Username),
                                                reader.GetDateTime(pos_ReceiveDate),
                                                null,
                                                reader.GetDateTime(pos_LastChangeDate),
                                                reader.GetBoolean(pos_IsCrypted)
                                                );
                    liste.Add(nachricht);
                }
                return liste;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Nachricht", "Exception bei Methode: GetAlleNeuenNachrichten():\n", e);
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (MISC_CONNECTION != null)
                {
                    MISC_CONNECTION.Close();
                    MISC_CONNECTION.Dispose();
                }
            }
        }
        /// <summary>
        /// Chooses the IsDeleted condition in getSqlWhereBedingungNachrichten: NotDeleted adds
        /// isDeleted = 0, Deleted adds isDeleted = 1, All adds nothing.
        /// </summary>
        public enum DELETE_STATE
        {
            NotDeleted,
            Deleted,
            All
        };
        /// <summary>
        /// Chooses the size condition: HasFileData requires NachrichtSize above 1, HasNoFileData
        /// requires 1 or less, Both adds nothing.
        /// </summary>
        public enum FILE_STATE
        {
            HasFileData,
            HasNoFileData,
            Both
        };
        /// <summary>
        /// 
        /// Diese Methode liefert alle Nachrichten, die den übergebenen Filtern entsprechen.
        /// 
        /// </summary>
        public static List<Nachricht> GetNachrichten(bool isLoadFileDataFromDB, bool isOnlySofortanzeige, bool isOnlyUngelesene, FILE_STATE fileState, DELETE_STATE deleteState)
        {
            List<Nachricht> liste = new List<Nachricht>();
            SqlConnection MISC_CONNECTION = null;
            SqlCommand sqlCommand = null;
            SqlDataReader reader = null;
            try
            {
                MISC_CONNECTION = DBWork.getConnectionForCatalogMISC();
                sqlCommand = MISC_CONNECTION.CreateCommand();
                MISC_CONNECTION.Open();
                // The role and filter clause comes first because the rubric fragment begins with
                // AND and cannot start a WHERE clause.
                sqlCommand.CommandText = "SELECT * FROM " + DatabaseCatalog + "..Nachrichten" +
                                          " WHERE "+ getSqlWhereBedingungNachrichten(isOnlySofortanzeige, isOnlyUngelesene, fileState, deleteState) +
                                                    getSqlWhereBedingungFilteredRubriken();
                addParameterBenutzerNr(sqlCommand);
                sqlCommand.Prepare();

                reader = sqlCommand.ExecuteReader();
                int pos_MitteilunggsId          = reader.GetOrdinal("MitteilungsId");
                int pos_IsSofortanzeigen        = reader.GetOrdinal("IsSofortanzeigen");
                int pos_IsAlleApotheken         = reader.GetOrdinal("IsAlleApotheken");
                int pos_IsOnlyAdmin             = reader.GetOrdinal("IsOnlyAdmin");
                int pos_MessageType             = reader.GetOrdinal("MessageTyp");
                int pos_Anzeigename             = reader.GetOrdinal("Anzeigename");
                int pos_ApoIK                   = reader.GetOrdinal("ApoIK");
                int pos_Aponame                 = reader.GetOrdinal("ApoName");
                int pos_FileDate                = reader.GetOrdinal("FileDate");

                int pos_IsFixiert               = reader.GetOrdinal("IsFixiert");
                int pos_IsDeleted               = reader.GetOrdinal("IsDeleted");
                int pos_UserReadDate            = reader.GetOrdinal("UserReadDate");
                int pos_Username                = reader.GetOrdinal("Username");
                int pos_ReceiveDate             = reader.GetOrdinal("ReceiveDate");
                int pos_NachrichtByteData       = reader.GetOrdinal("NachrichtByteData");
                int pos_NachrichtByteDataSize   = reader.GetOrdinal("NachrichtSize");
                int pos_LastChangeDate          = reader.GetOrdinal("LastChangeDate");
                int pos_IsCrypted               = reader.GetOrdinal("IsCrypted");

                while (reader.Read())
                {
                    long mitteilungsId                      = reader.GetInt64(pos_MitteilunggsId);
                    // NachrichtSize sets the buffer length, so a row with size 0 yields an empty
                    // array when data is loaded.
                    int anzSize                             = reader.GetInt32(pos_NachrichtByteDataSize);
                    byte[] nachrichtBytes                   = new byte[anzSize];
                    bool isCrypted                          = reader.GetBoolean(pos_IsCrypted);
                    int apoIk                               = reader.GetInt32(pos_ApoIK);
                    // GetBytes copies at most anzSize bytes from offset 0 into the buffer sized
                    // for them.
                    if(isLoadFileDataFromDB)
                        reader.GetBytes(pos_NachrichtByteData, 0, nachrichtBytes, 0, anzSize);
                    
                    DateTime userReadDate = new DateTime(1800, 1, 1);
                    try { userReadDate = reader.GetDateTime(pos_UserReadDate); } catch { }

                    Nachricht nachricht = new Nachricht(mitteilungsId,
                                                        reader.GetBoolean(pos_IsSofortanzeigen),
                                                        reader.GetBoolean(pos_IsAlleApotheken),
                                                        reader.GetBoolean(pos_IsOnlyAdmin),
                                                        reader.GetString(pos_MessageType),
                                                        reader.GetString(pos_Anzeigename),
                                                        apoIk,
                                                        reader.GetString(pos_Aponame),
                                                        reader.GetDateTime(pos_FileDate),
                                                        reader.GetBoolean(pos_IsFixiert),
                                                        reader.GetBoolean(pos_IsDeleted),
                                                        userReadDate,
                                                        reader.GetString(pos_Username),
                                                        reader.GetDateTime(pos_ReceiveDate),
                                                        isLoadFileDataFromDB ? nachrichtBytes : null,
                                                        reader.GetDateTime(pos_LastChangeDate),
                                                        isCrypted
                                                        );
                    liste.Add(nachricht);
                }
                return liste;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Nachricht", "Exception bei Methode: GetAlleNeuenNachrichten():\n", e);
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (MISC_CONNECTION != null)
                {
                    MISC_CONNECTION.Close();
                    MISC_CONNECTION.Dispose();
                }
            }
        }
        
        /// <summary>
        /// 
        /// Liefert die Anzahl der Nachrichten, die noch nicht gelesen wurden !
        /// 
        /// </summary>
        public static int GetAnzahlUngeleseneNachrichten()
        {
            SqlConnection MISC_CONNECTION = null;
            SqlCommand sqlCommand = null;
            try
            {
                MISC_CONNECTION = DBWork.getConnectionForCatalogMISC();
                MISC_CONNECTION.Open();
                sqlCommand = MISC_CONNECTION.CreateCommand();
                // False here means no restriction on immediate display, not only messages without
                // it, because the builder only adds a condition when the flag is true.
                bool isSofortanzeigen = false;
                bool isUngelesen = true;
                sqlCommand.CommandText = "SELECT count(*) FROM " + DatabaseCatalog + "..Nachrichten" +
                                          " WHERE " + getSqlWhereBedingungNachrichten(isSofortanzeigen, isUngelesen, FILE_STATE.Both, DELETE_STATE.NotDeleted) +
                                                        getSqlWhereBedingungFilteredRubriken();
                addParameterBenutzerNr(sqlCommand);

                sqlCommand.Prepare();
                // count(*) comes back from ExecuteScalar as an int boxed in an object, so
                // Convert.ToInt32 only unboxes it.
                return Convert.ToInt32(sqlCommand.ExecuteScalar());
            }
            catch (Exception e)
            {
                Log.getInstance().error("Nachricht", "Fehler bei Methode GetAnzahlUngeleseneNachrichten()", e);
                throw;
            }
            finally
            {
                if (MISC_CONNECTION != null)
                {
                    MISC_CONNECTION.Close();
                    MISC_CONNECTION.Dispose();
                }
            }
        }
        private static string getSqlWhereBedingungFilteredRubriken()
        {
            return " AND MessageTyp NOT IN (SELECT MessageTyp FROM " + DatabaseCatalog + "..RubrikenFilter WHERE BenutzerNr = @BenutzerNr) ";
        }
        /// <summary>
        /// The user number is sent as a string of up to 40 characters, read from Konfiguration each
        /// time a command is built.
        /// </summary>
        private static void addParameterBenutzerNr(SqlCommand sqlCommand)
        {
            sqlCommand.Parameters.Add("@BenutzerNr", System.Data.SqlDbType.VarChar, 40);
            sqlCommand.Parameters["@BenutzerNr"].Value = Konfiguration.getBenutzer().BenutzerNr.ToString();
        }
        /// <summary>
        /// 
        /// Legt die Mitteilung in der Tabelle MISC..Nachrichten an. Neuer Indes ist die
        /// MitteilungsId
        /// 
        /// </summary>
        public void insert()
        {
            SqlConnection MISC_CONNECTION = null;
            SqlCommand sqlCommand = null;

            try
            {
                MISC_CONNECTION = DBWork.getConnectionForCatalogMISC();
                MISC_CONNECTION.Open();

                sqlCommand = MISC_CONNECTION.CreateCommand();
                // Allows up to 120 seconds, since the statement may carry a large blob.
                sqlCommand.CommandTimeout = 120;

                sqlCommand.CommandText = "INSERT INTO " + DatabaseCatalog + "..Nachrichten" +
                                         " VALUES (@MitteilungsId, " +
                                         "@IsSofortanzeigen, " +
                                         "@IsAlleApotheken, " +
                                         "@IsOnlyAdmin, " +
                                         "@MessageTyp, " +
                                         "@Anzeigename, " +
                                         "@ApoIK, " +
                                         "@ApoName, " +
                                         "@FileDate, " +
                                         "0, " +
                                         "0, " +
                                         "@UserReadDate, " +
                                         "@Username, " +
                                         "@ReceiveDate, " +
                                         "@NachrichtByteData, " +
                                         "@NachrichtSize, " +
                                         "getDate(), " +
                                         "0)";

                sqlCommand.Parameters.Add("@MitteilungsId", System.Data.SqlDbType.BigInt);
                sqlCommand.Parameters.Add("@IsSofortanzeigen", System.Data.SqlDbType.Bit);
                sqlCommand.Parameters.Add("@IsAlleApotheken", System.Data.SqlDbType.Bit);
                sqlCommand.Parameters.Add("@IsOnlyAdmin", System.Data.SqlDbType.Bit);
                sqlCommand.Parameters.Add("@MessageTyp", System.Data.SqlDbType.VarChar, 64);
                sqlCommand.Parameters.Add("@Anzeigename", System.Data.SqlDbType.VarChar, 256);
                sqlCommand.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                sqlCommand.Parameters.Add("@ApoName", System.Data.SqlDbType.VarChar, 40);
                sqlCommand.Parameters.Add("@FileDate", System.Data.SqlDbType.DateTime);
                sqlCommand.Parameters.Add("@UserReadDate", System.Data.SqlDbType.DateTime);
                sqlCommand.Parameters.Add("@Username", System.Data.SqlDbType.VarChar, 40);
                sqlCommand.Parameters.Add("@ReceiveDate", System.Data.SqlDbType.DateTime);
                // The VarBinary size equals the content length, or 1 when there is no content,
                // matching the single byte written below.
                sqlCommand.Parameters.Add("@NachrichtByteData", System.Data.SqlDbType.VarBinary, (NachrichtByteData != null && NachrichtByteData.Length > 0) ? NachrichtByteData.Length : 1);
                sqlCommand.Parameters.Add("@NachrichtSize", System.Data.SqlDbType.Int);

                sqlCommand.Parameters["@MitteilungsId"].Value           = this.MitteilungsId;
                sqlCommand.Parameters["@IsSofortanzeigen"].Value        = this.IsSofortanzeigen;
                sqlCommand.Parameters["@IsAlleApotheken"].Value         = this.IsAlleApotheken;
                sqlCommand.Parameters["@IsOnlyAdmin"].Value             = this.IsOnlyAdmin;
                sqlCommand.Parameters["@MessageTyp"].Value              = this.MessageTyp;
                sqlCommand.Parameters["@Anzeigename"].Value             = this.Anzeigename;
                sqlCommand.Parameters["@ApoIK"].Value                   = this.ApoIK;
                sqlCommand.Parameters["@ApoName"].Value                 = this.Aponame;
                sqlCommand.Parameters["@FileDate"].Value                = this.FileDate;
                // SQL Server datetime cannot hold dates before 1753, so DateTime.MinValue from the
                // Mitteilung constructor is raised to 1800-01-01. That is the same value the
                // unread filter looks for.
                if (this.UserReadDate.CompareTo(new DateTime(1800, 1, 1)) < 0)
                    sqlCommand.Parameters["@UserReadDate"].Value = new DateTime(1800, 1, 1);
                else
                    sqlCommand.Parameters["@UserReadDate"].Value = this.UserReadDate;

                // Username is always stored empty and ReceiveDate is always taken from the client
                // clock at insert time, whatever the object's own properties hold.
                sqlCommand.Parameters["@Username"].Value                = "";
                sqlCommand.Parameters["@ReceiveDate"].Value             = DateTime.Now;
                // With no content, one byte is written but NachrichtSize is stored as 0. The
                // NachrichtSize <= 1 filters and the size-driven reads therefore treat the row as
                // having no content.
                sqlCommand.Parameters["@NachrichtByteData"].Value       = (NachrichtByteData != null && NachrichtByteData.Length > 0) ? NachrichtByteData : new byte[] { 0x10 };
                sqlCommand.Parameters["@NachrichtSize"].Value           = (NachrichtByteData != null && NachrichtByteData.Length > 0) ? NachrichtByteData.Length : 0; 
                
                sqlCommand.Prepare();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // An exception whose text contains "doppelter" is logged as a warning that the id
                // already exists, and the method returns normally. Every other error is logged and
                // rethrown.
                if(e.ToString().IndexOf("doppelter") >= 0)
                    Log.getInstance().warn(this, "Nachricht mit der ID: " + mitteilungsId.ToString() + " bereits vorhanden.");
                else
                {
                    Log.getInstance().error(this, "Fehler beim INSERT MISC..Nachrichten.", e);
                    throw;
                }
            }
            finally
            {
                if (MISC_CONNECTION != null)
                {
                    MISC_CONNECTION.Close();
                    MISC_CONNECTION.Dispose();
                }
            }
        }
        /// <summary>
        /// 
        /// Aktualisert die Daten in der Tabelle MISC..Nachrichten Spalte NachrichtByteData LastChangeDate und IsCrypted. Nach dem Update ist IsCrypted immer auf TRUE(1)
        /// 
        /// </summary>
        public void saveData(string dataAsBase64, byte[] aesKey256Bit)
        {
            // Created before the try block, so invalid base64 or a failing encryption throws
            // straight to the caller without being logged and before any connection is opened.
            EnCryptedAESData encryptAESData = new EnCryptedAESData(Convert.FromBase64String(dataAsBase64), aesKey256Bit);

            SqlConnection MISC_CONNECTION = null;
            SqlCommand sqlCommand = null;

            try
            {
                // The same string is decoded a second time, so the object holds the plain bytes
                // while the database receives the ciphertext.
                this.NachrichtByteData = Convert.FromBase64String(dataAsBase64);

                MISC_CONNECTION = DBWork.getConnectionForCatalogMISC();
                sqlCommand = MISC_CONNECTION.CreateCommand();
                MISC_CONNECTION.Open();

                sqlCommand.CommandText = "UPDATE " + DatabaseCatalog + "..Nachrichten" +
                                         " SET " +
                                         "NachrichtByteData       = @NachrichtByteData, " +
                                         "NachrichtSize           = @NachrichtSize, " +
                                         "LastChangeDate          = getDate(), " +
                                         "IsCrypted               = 1 "+
                                        " WHERE MitteilungsId       = @MitteilungsId";

                sqlCommand.Parameters.Add("@MitteilungsId", System.Data.SqlDbType.BigInt);
                // The VarBinary size is set to the ciphertext length, or 1 when encryption
                // produced nothing.
                sqlCommand.Parameters.Add("@NachrichtByteData", System.Data.SqlDbType.VarBinary, (encryptAESData != null && encryptAESData.getEnCryptedData().Length > 0) ? encryptAESData.getEnCryptedData().Length : 1);
                sqlCommand.Parameters.Add("@NachrichtSize", System.Data.SqlDbType.Int);

                sqlCommand.Parameters["@MitteilungsId"].Value = mitteilungsId;
                // Empty ciphertext is written as a single byte with NachrichtSize 0, the same
                // convention insert uses, so size filters see no content.
                sqlCommand.Parameters["@NachrichtByteData"].Value = (encryptAESData != null && encryptAESData.getEnCryptedData().Length > 0) ? encryptAESData.getEnCryptedData() : new byte[] { 0x10 };
                sqlCommand.Parameters["@NachrichtSize"].Value = (encryptAESData != null && encryptAESData.getEnCryptedData().Length > 0) ? encryptAESData.getEnCryptedData().Length : 0;

                sqlCommand.Prepare();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: updateSetReadOrViewed\n", e);
                throw;
            }
            finally
            {
                if (MISC_CONNECTION != null)
                {
                    MISC_CONNECTION.Close();
                    MISC_CONNECTION.Dispose();
                }
            }
        }
        /// <summary>
        /// 
        /// Aktualisert die Daten in der Tabelle MISC..Nachrichten Spalte Username und UserReadDate.
        /// 
        /// </summary>
        public void updateSetReadOrViewed()
        {
            SqlConnection MISC_CONNECTION = null;
            SqlCommand sqlCommand = null;

            try
            {
                this.username = Konfiguration.getBenutzer().BenutzerName;
                this.userReadDate = DateTime.Now;

                MISC_CONNECTION = DBWork.getConnectionForCatalogMISC();
                sqlCommand = MISC_CONNECTION.CreateCommand();
                MISC_CONNECTION.Open();

                // LastChangeDate uses server time while UserReadDate uses the client clock, so the
                // two can differ by any clock skew.
                sqlCommand.CommandText = "UPDATE " + DatabaseCatalog + "..Nachrichten" +
                                         " SET " +
                                         "Username          = @Username, " +
                                         "UserReadDate      = @UserReadDate, " +
                                         "LastChangeDate    = getDate() "+ 
                                        " WHERE MitteilungsId = @MitteilungsId";

                sqlCommand.Parameters.Add("@MitteilungsId", System.Data.SqlDbType.BigInt);
                sqlCommand.Parameters.Add("@Username", System.Data.SqlDbType.VarChar, 40);
                sqlCommand.Parameters.Add("@UserReadDate", System.Data.SqlDbType.DateTime);

                sqlCommand.Parameters["@MitteilungsId"].Value = mitteilungsId;
                sqlCommand.Parameters["@Username"].Value = username;
                sqlCommand.Parameters["@UserReadDate"].Value = userReadDate;

                sqlCommand.Prepare();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: updateSetReadOrViewed\n", e);
                throw;
            }
            finally
            {
                if (MISC_CONNECTION != null)
                {
                    MISC_CONNECTION.Close();
                    MISC_CONNECTION.Dispose();
                }
            }
        }

        /// <summary>
        /// 
        /// Liefert die die aktuell größte MitteilungsId zurück ! Rückgabe 0 wenn keine Daten in der Tabelle vorhanden sind !
        /// 
        /// </summary>
        public static long GetMaxMitteilungsId()
        {
            SqlConnection MISC_CONNECTION = null;
            try
            {
                MISC_CONNECTION = DBWork.getConnectionForCatalogMISC();
                MISC_CONNECTION.Open();

                SqlCommand sqlCommand = MISC_CONNECTION.CreateCommand();
                sqlCommand.CommandText = "SELECT IsNull(max(MitteilungsId), 0) FROM " + DatabaseCatalog + "..Nachrichten";
                sqlCommand.Prepare();

                return Convert.ToInt32(sqlCommand.ExecuteScalar());
            }
            catch (Exception e)
            {
                Log.getInstance().error("Nachricht", "Fehler bei Methode GetMaxMitteilungsId()", e);
                throw;
            }
            finally
            {
                if (MISC_CONNECTION != null)
                {
                    MISC_CONNECTION.Close();
                    MISC_CONNECTION.Dispose();
                }
            }
        }
        /// <summary>
        /// 
        /// Löscht die übergene Nachricht aus der Tabelle
        /// 
        /// </summary>
        public static bool Delete(long mitteilungsId)
        {
            SqlConnection conn = null;
            SqlCommand sqlCommand = null;
            try
            {
                conn = DBWork.getConnectionForCatalogMISC();
                sqlCommand = conn.CreateCommand();
                conn.Open();
                sqlCommand.CommandText = "DELETE FROM " + DatabaseCatalog + "..Nachrichten WHERE MitteilungsId = @mitteilungsId";
                sqlCommand.Parameters.Add("@mitteilungsId", System.Data.SqlDbType.BigInt);

                sqlCommand.Parameters["@mitteilungsId"].Value = mitteilungsId;
                sqlCommand.Prepare();

                return sqlCommand.ExecuteNonQuery() > 0;
            }
            catch (Exception e)
            {
                // The exception is flattened into the message text here, unlike the reader
                // methods, which pass it as a separate argument.
                Log.getInstance().error("Nachricht", "Exception bei Methode: Delete():\n\n" + e.ToString());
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
        /// 
        /// Setzt das Flag auf das in dieser Tabelle hinterlegt ist für die übergebene Mitteilung
        /// 
        /// </summary>
        public static bool SetDeleted(long mitteilungsId, bool isDeleted)
        {
            SqlConnection conn = null;
            SqlCommand sqlCommand = null;
            try
            {
                conn = DBWork.getConnectionForCatalogMISC();
                sqlCommand = conn.CreateCommand();
                conn.Open();
                sqlCommand.CommandText = "UPDATE " + DatabaseCatalog + "..Nachrichten SET IsDeleted = @IsDeleted, LastChangeDate = getDate() WHERE MitteilungsId = @mitteilungsId";
                sqlCommand.Parameters.Add("@mitteilungsId", System.Data.SqlDbType.BigInt);
                sqlCommand.Parameters.Add("@IsDeleted", System.Data.SqlDbType.Bit);

                sqlCommand.Parameters["@mitteilungsId"].Value = mitteilungsId;
                sqlCommand.Parameters["@IsDeleted"].Value = isDeleted;
                sqlCommand.Prepare();

                return sqlCommand.ExecuteNonQuery() > 0;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Nachricht", "Exception bei Methode: SetDeleted():\n\n" + e.ToString());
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
        /// 
        /// Setzt das Flag auf das in dieser Tabelle hinterlegt ist für die übergebene Mitteilung
        /// 
        /// </summary>
        public static bool SetFixiert(long mitteilungsId, bool isFixiert)
        {
            SqlConnection conn = null;
            SqlCommand sqlCommand = null;
            try
            {
                conn = DBWork.getConnectionForCatalogMISC();
                sqlCommand = conn.CreateCommand();
                conn.Open();
                sqlCommand.CommandText = "UPDATE " + DatabaseCatalog + "..Nachrichten SET IsFixiert = @IsFixiert, LastChangeDate = getDate() WHERE MitteilungsId = @mitteilungsId";
                sqlCommand.Parameters.Add("@mitteilungsId", System.Data.SqlDbType.BigInt);
                sqlCommand.Parameters.Add("@IsFixiert", System.Data.SqlDbType.Bit);

                sqlCommand.Parameters["@mitteilungsId"].Value = mitteilungsId;
                sqlCommand.Parameters["@IsFixiert"].Value = isFixiert;
                sqlCommand.Prepare();

                return sqlCommand.ExecuteNonQuery() > 0;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Nachricht", "Exception bei Methode: SetFixiert():\n\n" + e.ToString());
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
        /// 
        /// Löscht alle Nachrichten die älter als 90-Tage und nicht fixiert sind !
        /// 
        /// </summary>
        public static void Housekeeping()
        {
            Log.getInstance().info(typeof(Nachricht).Name, "Housekeeping - lösche alle Nachrichten die älter als 90-Tage und nicht als Favorit markiert sind.");
            SqlConnection conn = null;
            SqlCommand sqlCommand = null;
            try
            {
                conn = DBWork.getConnectionForCatalogMISC();
                sqlCommand = conn.CreateCommand();
                conn.Open();
                // The cutoff uses FileDate, not ReceiveDate, so an old file received yesterday is
                // removed at the next run unless it is fixed.
                sqlCommand.CommandText = "DELETE FROM " + DatabaseCatalog + "..Nachrichten WHERE IsFixiert = 0 AND [FileDate] < (getDate() - 90)";

                int ret = sqlCommand.ExecuteNonQuery();
                Log.getInstance().info(typeof(Nachricht).Name, "Housekeeping - Es wurden '" + ret.ToString() + "' Rows gelöscht.");

            }
            catch (Exception e)
            {
                Log.getInstance().error(typeof(Nachricht).Name, "Exception bei Methode: Housekeeping - 90 Tage():\n\n" + e.ToString());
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
        /// Builds the condition without a leading WHERE. Administrators may see all rows, others
        /// only rows with IsOnlyAdmin 0. For a non-administrator with isOnlyUngelesene true, Both
        /// and NotDeleted the result is " IsOnlyAdmin = 0  AND UserReadDate &lt; ... AND isDeleted
        /// = 0 ".
        /// </summary>
        private static string getSqlWhereBedingungNachrichten(bool isOnlySofortanzeige, bool isOnlyUngelesene, FILE_STATE fileState, DELETE_STATE deleteState)
        {
            string sqlWhereBedingungNachrichten = "";

            // Either the administrator flag or membership in the administrator group lifts the
            // IsOnlyAdmin restriction.
            if (Konfiguration.getBenutzer().IsAdministrator || Konfiguration.getBenutzer().isMitgliedBeiAdministartorBenutzergruppe())
            {
                if (isOnlySofortanzeige)
                {
                    sqlWhereBedingungNachrichten = " IsSofortanzeigen = 1 ";
                }
                else
                {
                    // " 1 = 1 " gives a true base condition, so the AND fragments that follow
                    // always have something to join to.
                    sqlWhereBedingungNachrichten = " 1 = 1 ";
                }
            }
            else 
            {
                if (isOnlySofortanzeige)
                {
                    sqlWhereBedingungNachrichten = " IsOnlyAdmin = 0 AND IsSofortanzeigen = 1  ";
                }
                else
                {
                    sqlWhereBedingungNachrichten = " IsOnlyAdmin = 0 ";
                }

            }
            if (isOnlyUngelesene)
            {
                // Unread means a read date before 1800-01-02, that is, still at the 1800-01-01
                // marker; updateSetReadOrViewed writes the current time and lifts the row out of
                // this set.
                sqlWhereBedingungNachrichten += " AND UserReadDate < Convert(varchar(10), '1800-01-02', 104) ";
            }
            switch (fileState)
            {
                case FILE_STATE.HasFileData:
                    // A row needs more than one byte by size to count as having content, so the
                    // single byte written for empty content is never counted.
                    sqlWhereBedingungNachrichten += " AND NachrichtSize > 1 ";
                    break;

                case FILE_STATE.HasNoFileData:
                    sqlWhereBedingungNachrichten += " AND NachrichtSize <= 1 ";
                    break;
                case FILE_STATE.Both:
                    break;
            }

            switch (deleteState)
            {
                case DELETE_STATE.NotDeleted:
                    sqlWhereBedingungNachrichten += "  AND isDeleted = 0 ";
                    break;
                case DELETE_STATE.Deleted:
                    sqlWhereBedingungNachrichten += "  AND isDeleted = 1 ";
                    break;
                case DELETE_STATE.All:
                    break;
            }
            return sqlWhereBedingungNachrichten;
            
        }
        /// <summary>
        /// Compared against the lowercased end of Anzeigename; the values have no leading dot, and
        /// all four are lowercase to match the lowercased name.
        /// </summary>
        private static string EXTENSION_PDF = "pdf";
        private static string EXTENSION_RTF = "rtf";
        private static string EXTENSION_HTML = "html";
        private static string EXTENSION_LINK = "link";
        /// <summary>
        /// 
        /// Aktualisert die Daten in der Tabelle MISC..Nachrichten Spalte NachrichtByteData auf NachrichtSize = verschlüsselte Artikel und IsCrypted auf 1!
        /// Die AES-Key, welcher zum Verschlüsseln benutzt wird, kommt von aussen !
        /// 
        /// </summary>
        public void UpdateNachrichtAsCrypted(string aesKeyBase64)
        {
            SqlConnection conn = null;
            SqlCommand sqlCommand = null;
            try
            {
                // Invalid base64 throws FormatException inside the try block, so it is logged and
                // rethrown before any connection is opened.
                byte[] aesKey256Bit = Convert.FromBase64String(aesKeyBase64);
                EnCryptedAESData encryptAESData = new EnCryptedAESData(this.nachrichtByteData, aesKey256Bit);

                conn = DBWork.getConnectionForCatalogMISC();
                sqlCommand = conn.CreateCommand();
                conn.Open();

                sqlCommand.CommandText = "UPDATE " + DatabaseCatalog + "..Nachrichten" +
                                         " SET NachrichtByteData = @nachrichtByteData, " +
                                         "NachrichtSize = @nachrichtSize, " +
                                         "LastChangeDate = getDate(), " +
                                         "IsCrypted = 1"+
                                         " WHERE MitteilungsId = @mitteilungsId";

                sqlCommand.Parameters.Add("@mitteilungsId", System.Data.SqlDbType.BigInt);
                sqlCommand.Parameters.Add("@nachrichtByteData", System.Data.SqlDbType.VarBinary, (encryptAESData != null && encryptAESData.getEnCryptedData().Length > 0) ? encryptAESData.getEnCryptedData().Length : 1);
                sqlCommand.Parameters.Add("@nachrichtSize", System.Data.SqlDbType.Int);

                sqlCommand.Parameters["@mitteilungsId"].Value = mitteilungsId;
                // Unlike saveData, empty ciphertext is written as it is, and NachrichtSize becomes
                // 0.
                sqlCommand.Parameters["@nachrichtByteData"].Value = encryptAESData.getEnCryptedData();
                sqlCommand.Parameters["@nachrichtSize"].Value = encryptAESData.getEnCryptedData().Length;

                sqlCommand.Prepare();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("Nachricht", "Exception bei Methode: UpdateNachrichtAsCrypted():\n\n" + e.ToString());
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
