/*
 * Contains objects for the apoarchiv area. SyncData describes one akte, document or file record,
 * and Tag reads and writes the stamm..Tags table. UebersichtsData loads akten for two lists of
 * ApothekenId through Akte.GetAlleAktenForApotheken and sorts them by type into four lists. It
 * gives four DataTables the same twenty columns and fills one row per akte, looking up ApoName
 * through PrivatePublicOnlineKey and, for EGK akten, the address through AkteAdresse. Afterwards
 * addNewTresorAkte, updateBestehendeAkte and deleteDataRowForAktenId keep the tables in step
 * without reloading, locating rows by their AktenId value. Every Tag database method opens its own
 * connection, logs and rethrows exceptions, and closes the connection in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using De.BradeFen.DBCoreLib;


namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    [XmlRoot("SyncData")]
    public class SyncData
    {
        /// <summary>
        /// Value of lastAction that marks a record as deleted. isDeleted and isLastActionDeleted
        /// both compare against it with String.Equals, which is case-sensitive.
        /// </summary>
        private const string DELETED = "D";

        [XmlElement("akteId")]
        public long akteId;

        [XmlElement("typeOfAkte")]
        public byte typeOfAkte;     // 1 = Kunde, 2 = Rezept, 3 = Apoabgleich, 4/5 = Apotresor

        [XmlElement("docId")]
        public long docId;

        [XmlElement("fileId")]
        public long fileId;

        [XmlElement("apoIK")]
        public int apoIK;

        [XmlElement("lastAction")]
        public string lastAction;

        [XmlElement("tags")]
        public string tags;

        [XmlElement("bezeichnung")]
        public string bezeichnung;

        [XmlElement("hash")]
        public string hash;

        [XmlElement("lastChangeDate")]
        public string lastChangeDate;

        [XmlElement("isWithData")]
        public bool isWithData;

        [XmlElement("sizeInBytes")]
        public long sizeInBytes;

        [XmlElement("isVisible")]
        public byte isVisible;

        [XmlElement("viewState")]
        public int viewState;

        /// <summary>
        /// Uses the same Tools parser as ApoabgleichDiffData.getEingangsdatum, so lastChangeDate
        /// must be in the string format that helper expects.
        /// </summary>
        public DateTime getLastChangeDateAsDateTime()
        {
            return Tools.getApoarchivDateTimeFromString(lastChangeDate);
        }

        public SyncData()
        {
        }

        /// <summary>
        /// typeOfAkte, isVisible and viewState are not parameters; they keep their default of 0
        /// until set directly or by XML deserialization.
        /// </summary>
        public SyncData(long akteId, long docId, long fileId, int apoIK, string lastAction, string tags,
            string bezeichnung, string hash, string lastChangeDate, bool isWithData, long sizeInBytes)
        {
            this.akteId = akteId;
            this.docId = docId;
            this.fileId = fileId;
            this.apoIK = apoIK;
            this.lastAction = lastAction;
            this.tags = tags;
            this.bezeichnung = bezeichnung;
            this.hash = hash;
            this.lastChangeDate = lastChangeDate;
            this.isWithData = isWithData;
            this.sizeInBytes = sizeInBytes;
        }

        public override string ToString()
        {
            return "SyncData [akteId=" + akteId + ", typeOfAkte=" + typeOfAkte + ", docId=" + docId + ", fileId=" + fileId +
                   ", apoIK=" + apoIK + ", lastAction=" + lastAction + ", tags=" + tags + ", bezeichnung=" + bezeichnung +
                   ", hash=" + hash + ", lastChangeDate=" + lastChangeDate + ", isWithData=" + isWithData +
                   ", sizeInBytes=" + sizeInBytes + ", isVisible=" + isVisible + ", viewState=" + viewState + "]";
        }

        // Hilfsfunktionen

        public string getSizeInMBasString()
        {
            // Zero or negative sizes return " 0 MB" directly, so no negative value is ever
            // formatted.
            if (sizeInBytes <= 0)
            {
                return " 0 MB";
            }

            // 1048576 is 1024 × 1024 bytes. For example, 3145728 bytes gives 3.0, which N2 formats
            // as "3.00" or "3,00" depending on the current culture; a leading space and " MB" are
            // added.
            double sizeInMB = sizeInBytes / 1048576.0;
            return " " + sizeInMB.ToString("N2") + " MB";
        }

        public string getStrippedSizeInMBasString()
        {
            // Unlike getSizeInMBasString, akte records and deleted records also report zero, so
            // only live document or file records show a size here.
            if (sizeInBytes <= 0 || isAkte() || isDeleted())
            {
                return " 0 MB";
            }

            double sizeInMB = sizeInBytes / 1048576.0;
            return " " + sizeInMB.ToString("N2") + " MB";
        }

        public bool isAkte()
        {
            // The kind is decided by which ids are set: only akteId for an akte, akteId plus docId
            // for a document, and akteId plus fileId for a file. A record with both docId and
            // fileId set, or with akteId 0, matches none of the three.
            return akteId > 0 && docId == 0 && fileId == 0;
        }

        public bool isDoc()
        {
            return akteId > 0 && docId > 0 && fileId == 0;
        }

        public bool isFile()
        {
            return akteId > 0 && docId == 0 && fileId > 0;
        }

        /// <summary>
        /// Same test as isDeleted. lastAction must not be null, otherwise the Equals call throws a
        /// NullReferenceException.
        /// </summary>
        public bool isLastActionDeleted()
        {
            return lastAction.Equals(DELETED);
        }

        public bool isDeleted()
        {
            return lastAction.Equals(DELETED);
        }

        /// <summary>
        /// Each type test compares typeOfAkte with an Akte constant; isApotresor accepts either of
        /// the two tresor constants.
        /// </summary>
        public bool isKundenBezogen()
        {
            return typeOfAkte == Akte.TYPE_AKTE_EGK;
        }

        public bool isRezeptBezogen()
        {
            return typeOfAkte == Akte.TYPE_AKTE_PIC_JJMM;
        }

        public bool isApoabgleich()
        {
            return typeOfAkte == Akte.TYPE_AKTE_TRANSAKTIONS_NR_JJMM;
        }

        public bool isApotresor()
        {
            return typeOfAkte == Akte.TYPE_AKTE_TRESOR_MIT_PASSWORT || typeOfAkte == Akte.TYPE_AKTE_TRESOR_OHNE_PASSWORT;
        }
    }

    public class Tag
    {
        /// <summary>
        /// Only the two-argument constructor sets it, so a Tag built from a name alone holds 0
        /// until it is fetched again, for example through GetTagForName.
        /// </summary>
        private int tagId;
        private string tagBez;

        /// <summary>
        /// Names longer than 32 characters are cut to their first 32, the same length as the
        /// VarChar parameter used in insert and isExisting. A null name throws on the Length check.
        /// </summary>
        public Tag(string tagBez)
        {
            if (tagBez.Length > 32)
            {
                this.tagBez = tagBez.Substring(0, 32);
            }
            else
            {
                this.tagBez = tagBez;
            }
        }

        /// <summary>
        /// Used for rows read from the database; no truncation is applied on this path.
        /// </summary>
        public Tag(int tagId, string tagBez)
        {
            this.tagId = tagId;
            this.tagBez = tagBez;
        }

        public override string ToString()
        {
            return tagBez;
        }


        public string getTagBez()
        {
            return tagBez;
        }

        /// <summary>
        /// Equality and the hash code use only tagBez, compared case-sensitively. Two tags with
        /// different ids but the same name are equal, while "Foo" and "foo" differ, even though the
        /// database lookups ignore case.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            Tag t = obj as Tag;
            if (t == null)
            {
                return false;
            }

            return tagBez.Equals(t.tagBez);
        }

        public override int GetHashCode()
        {
            return tagBez.GetHashCode();
        }

        /// <summary>
        /// Deletes by tagId, so it needs an instance from GetAlleTags or GetTagForName; with the
        /// default 0 the statement matches only a row whose id is 0.
        /// </summary>
        public void delete()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "DELETE FROM stamm..Tags WHERE tagId = @tagId";
                cmd.Parameters.Add("@tagId", SqlDbType.Int);
                cmd.Parameters["@tagId"].Value = tagId;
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
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public static List<Tag> GetAlleTags()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            List<Tag> list = new List<Tag>();
            SqlDataReader dataReader = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // Rows come back sorted by the Tag column; the column ordinals are resolved once
                // before the loop rather than on every row.
                cmd.CommandText = "SELECT * FROM stamm..Tags ORDER BY Tag";
                cmd.Prepare();

                dataReader = cmd.ExecuteReader();
                int ixTagId = dataReader.GetOrdinal("TagId");
                int ixTag = dataReader.GetOrdinal("Tag");
                while (dataReader.Read())
                {
                    Tag tag = new Tag(dataReader.GetInt32(ixTagId), dataReader.GetString(ixTag));
                    list.Add(tag);
                }

                return list;
            }
            catch (Exception e)
            {
                Log.getInstance()
                    .error("Tag", "Exception bei Methode: GetAlleTags():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection, and this happens on both success and
                // failure.
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Only tagBez is sent. This instance's tagId is not updated afterwards, so delete on it
        /// works only after the tag is fetched again.
        /// </summary>
        public void insert()
        {
            Log.getInstance().info(this, "stamm..Tags - Insert Into DB ...");
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                cmd.CommandText = "INSERT INTO stamm..Tags VALUES (@tag)";
                cmd.Parameters.Add("@tag", SqlDbType.VarChar, 32);
                cmd.Parameters["@tag"].Value = tagBez;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                Log.getInstance().info(this, "Insert erfolgreich!");
            }
            catch (Exception e)
            {
                Log.getInstance()
                    .error("Tag", "Fehler beim INSERT stamm..Tags.", e);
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

        public static bool isExisting(string tagBez)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // Lower on both sides makes the match case-insensitive. The result is true only
                // for exactly one match, so no match and two case variants of the same name both
                // give false.
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM  stamm..Tags WHERE Lower(tag) = Lower(@tag)";

                cmd.Parameters.Add("@tag", SqlDbType.VarChar, 32);
                cmd.Parameters["@tag"].Value = tagBez;

                cmd.Prepare();

                return Convert.ToInt32(cmd.ExecuteScalar()) == 1;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Tag",
                    "Exception bei Methode: isExisting() Tag: '" + tagBez + "' :\n\n" + e.ToString());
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


        public static Tag GetTagForName(string tagBez)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader dataReader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // Case-insensitive like isExisting. If several rows match, only the first row read
                // is returned; null is returned when none matches.
                cmd.CommandText = "SELECT * FROM stamm..Tags WHERE Lower(tag) = Lower(@tag)";

                cmd.Parameters.Add("@tag", SqlDbType.VarChar, 32);
                cmd.Parameters["@tag"].Value = tagBez;

                cmd.Prepare();

                dataReader = cmd.ExecuteReader();
                int ixTagId = dataReader.GetOrdinal("TagId");
                int ixTag = dataReader.GetOrdinal("Tag");

                Tag tag = null;
                if (dataReader.Read())
                {
                    tag = new Tag(dataReader.GetInt32(ixTagId), dataReader.GetString(ixTag));
                }

                return tag;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Tag",
                    "Exception bei Methode: GetTagForName() Tag: '" + tagBez + "' :\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
    }

    public class UebersichtsData
    {
        /// <summary>
        /// The two id lists decide which akten are loaded: tresor akten for the first, EGK and
        /// Rezept akten for the second. Both must be non-null, because init reads their Count.
        /// </summary>
        private List<ApothekenId> listOfApothekenIdsTresor;
        private List<ApothekenId> listOfApothekenIdsKundenakte;
        private List<Akte> listOfTresorAktenPW = new List<Akte>();
        private List<Akte> listOfTresorAkten = new List<Akte>();
        private List<Akte> listOfEGKAkten = new List<Akte>();
        private List<Akte> listOfRezeptAkten = new List<Akte>();
        /// <summary>
        /// Holds the four tables in the order EGK, Rezept, TresorWithoutPW, TresorWithPW, which is
        /// the search order of getDataTableForAktenId.
        /// </summary>
        private List<DataTable> listOfDataTables = new List<DataTable>();
        private DataTable dtTresorWithPW = new DataTable("TresorWithPW");
        private DataTable dtTresorWithoutPW = new DataTable("TresorWithoutPW");
        private DataTable dtEGK = new DataTable("EGK");
        private DataTable dtRezept = new DataTable("Rezept");

        public DataTable DataTableTresorWithPW
        {
            get { return dtTresorWithPW; }
        }

        public DataTable DataTableTresorWithoutPW
        {
            get { return dtTresorWithoutPW; }
        }

        public DataTable DataTableEGK
        {
            get { return dtEGK; }
        }

        public DataTable DataTableRezept
        {
            get { return dtRezept; }
        }

        /// <summary>
        /// All loading runs inside the constructor through init, so the tables are filled once
        /// construction returns.
        /// </summary>
        public UebersichtsData(List<ApothekenId> listOfApothekenIdsTresor, List<ApothekenId> listOfApothekenIdsKundenakte)
        {
            this.listOfApothekenIdsTresor = listOfApothekenIdsTresor;
            this.listOfApothekenIdsKundenakte = listOfApothekenIdsKundenakte;
            init();
        }

        /// <summary>
        /// Must run only once per instance. A second call would add the same akten and tables
        /// again, and DataColumnCollection.Add would throw a DuplicateNameException for the
        /// repeated column names.
        /// </summary>
        public void init()
        {
            if (listOfApothekenIdsTresor.Count > 0)
            {
                // Akten of other types in this result are ignored, and the else-if puts each akte
                // into at most one list.
                List<Akte> tmpListTresor = Akte.GetAlleAktenForApotheken(listOfApothekenIdsTresor);
                foreach (Akte akte in tmpListTresor)
                {
                    if (akte.isApotresorWithPW())
                    {
                        listOfTresorAktenPW.Add(akte);
                    }
                    else if (akte.isApotresorWithoutPW())
                    {
                        listOfTresorAkten.Add(akte);
                    }
                }
            }

            if (listOfApothekenIdsKundenakte.Count > 0)
            {
                // From this result only EGK and Rezept akten are kept; tresor akten returned for
                // these ids are dropped.
                List<Akte> tmpListKundenakte = Akte.GetAlleAktenForApotheken(listOfApothekenIdsKundenakte);
                foreach (Akte akte in tmpListKundenakte)
                {
                    if (akte.isKundenBezogenEGK())
                    {
                        listOfEGKAkten.Add(akte);
                    }
                    else if (akte.isRezeptBezogen())
                    {
                        listOfRezeptAkten.Add(akte);
                    }
                }
            }

            listOfDataTables.Add(dtEGK);
            listOfDataTables.Add(dtRezept);
            listOfDataTables.Add(dtTresorWithoutPW);
            listOfDataTables.Add(dtTresorWithPW);
            generateDataTables();
        }

        /// <summary>
        /// Columns must exist before fillData, which writes each one by name. All four tables share
        /// one schema, so a row reads the same whichever table holds the akte.
        /// </summary>
        private void generateDataTables()
        {
            defineCommonDataStructure(dtTresorWithPW);
            defineCommonDataStructure(dtTresorWithoutPW);
            defineCommonDataStructure(dtEGK);
            defineCommonDataStructure(dtRezept);

            fillData(dtTresorWithPW, listOfTresorAktenPW);
            fillData(dtTresorWithoutPW, listOfTresorAkten);
            fillData(dtEGK, listOfEGKAkten);
            fillData(dtRezept, listOfRezeptAkten);
        }

        private void defineCommonDataStructure(DataTable dt)
        {
            dt.Columns.Add("Aktentyp", Type.GetType("System.String"));
            dt.Columns.Add("Bezeichnung", Type.GetType("System.String"));
            dt.Columns.Add("Tags", Type.GetType("System.String"));
            dt.Columns.Add("AngelegtAm", Type.GetType("System.DateTime"));
            dt.Columns.Add("LastChangeDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("LastAbrufDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("AbrufCounter", Type.GetType("System.Int32"));
            dt.Columns.Add("Size", Type.GetType("System.Double"));
            dt.Columns.Add("AnzahlDocs", Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlFiles", Type.GetType("System.Int32"));
            dt.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dt.Columns.Add("ApoName", Type.GetType("System.String"));
            dt.Columns.Add("AktenId", Type.GetType("System.Int64"));
            dt.Columns.Add("EGK", Type.GetType("System.String"));
            dt.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dt.Columns.Add("TransaktionsNr", Type.GetType("System.Int64"));
            dt.Columns.Add("PIC", Type.GetType("System.Int32"));
            dt.Columns.Add("ImageId", Type.GetType("System.Int64"));
            dt.Columns.Add("Vorname", Type.GetType("System.String"));
            dt.Columns.Add("Nachname", Type.GetType("System.String"));
        }

        /// <summary>
        /// For each akte, ApoName is fetched through PrivatePublicOnlineKey, and for EGK akten the
        /// address is fetched through AkteAdresse, so loading work grows with the number of akten.
        /// </summary>
        private void fillData(DataTable dt, List<Akte> listOfAkten)
        {
            foreach (Akte akte in listOfAkten)
            {
                DataRow dr = dt.NewRow();
                dr["Aktentyp"] = akte.getTypOfAktenAsText();
                dr["Bezeichnung"] = akte.bezeichnung;
                dr["Tags"] = akte.tags;
                dr["AngelegtAm"] = akte.getCreateDate();
                dr["LastChangeDate"] = akte.getLastChangeDate();
                dr["LastAbrufDate"] = akte.getLastAbrufDate();
                dr["AbrufCounter"] = akte.abrufcounter;
                dr["Size"] = akte.getSizeInMB();
                dr["AnzahlDocs"] = akte.anzahlDocs;
                // For Rezept akten the file count is shown one lower, so anzahlFiles 4 gives 3;
                // other types show the stored count.
                dr["AnzahlFiles"] = akte.isRezeptBezogen() ? akte.anzahlFiles - 1 : akte.anzahlFiles;
                dr["ApoIK"] = akte.apoik;
                dr["ApoName"] = PrivatePublicOnlineKey.GetPPOKforApoIK(akte.apoik).ApoName;
                dr["AktenId"] = akte.akteId;
                dr["EGK"] = akte.egk;
                dr["JJMM"] = akte.jjmm;
                dr["TransaktionsNr"] = akte.transaktionsNr;
                dr["PIC"] = akte.pic;
                dr["ImageId"] = akte.imageId;
                if (akte.isKundenBezogenEGK())
                {
                    AkteAdresse akteAdresse = AkteAdresse.GetAkteAdressen(akte.akteId);
                    dr["Vorname"] = akteAdresse.vorname;
                    dr["Nachname"] = akteAdresse.nachname;
                }
                else
                {
                    // Non-EGK akten get empty strings rather than DBNull in the name columns.
                    dr["Vorname"] = "";
                    dr["Nachname"] = "";
                }

                dt.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Fügt eine neue Akte zu einer bestehenden DataTable.
        /// </summary>
        /// <param name="akte"></param>
        /// <returns></returns>
        public bool addNewTresorAkte(Akte akte)
        {
            // Only tresor akten are accepted; any other type leaves dtLocal null and returns false
            // without touching a table. The row is filled the same way as in fillData, so a change
            // to one needs the same change in the other.
            DataTable dtLocal = null;
            if (akte.isApotresorWithPW())
            {
                dtLocal = dtTresorWithPW;
            }

            if (akte.isApotresorWithoutPW())
            {
                dtLocal = dtTresorWithoutPW;
            }

            if (dtLocal == null)
            {
                return false;
            }

            DataRow dr = dtLocal.NewRow();
            dr["Aktentyp"] = akte.getTypOfAktenAsText();
            dr["Bezeichnung"] = akte.bezeichnung;
            dr["Tags"] = akte.tags;
            dr["AngelegtAm"] = akte.getCreateDate();
            dr["LastChangeDate"] = akte.getLastChangeDate();
            dr["LastAbrufDate"] = akte.getLastAbrufDate();
            dr["AbrufCounter"] = akte.abrufcounter;
            dr["Size"] = akte.getSizeInMB();
            dr["AnzahlDocs"] = akte.anzahlDocs;
            dr["AnzahlFiles"] = akte.isRezeptBezogen() ? akte.anzahlFiles - 1 : akte.anzahlFiles;
            dr["ApoIK"] = akte.apoik;
            dr["ApoName"] = PrivatePublicOnlineKey.GetPPOKforApoIK(akte.apoik).ApoName;
            dr["AktenId"] = akte.akteId;
            dr["EGK"] = akte.egk;
            dr["JJMM"] = akte.jjmm;
            dr["TransaktionsNr"] = akte.transaktionsNr;
            dr["PIC"] = akte.pic;
            dr["ImageId"] = akte.imageId;
            if (akte.isKundenBezogenEGK())
            {
                AkteAdresse akteAdresse = AkteAdresse.GetAkteAdressen(akte.akteId);
                dr["Vorname"] = akteAdresse.vorname;
                dr["Nachname"] = akteAdresse.nachname;
            }
            else
            {
                dr["Vorname"] = "";
                dr["Nachname"] = "";
            }

            dtLocal.Rows.Add(dr);
            return true;
        }

        /// <summary>
        /// Aktualisiert die Zeile einer vorhandenen Akte.
        /// </summary>
        /// <param name="akte"></param>
        /// <returns></returns>
        public bool updateBestehendeAkte(Akte akte)
        {
            // The four checks run in sequence, and a later match overwrites an earlier one. If an
            // akte satisfied several, the last matching check, Rezept, would decide the table.
            DataTable dtLocal = null;
            if (akte.isApotresorWithPW())
            {
                dtLocal = dtTresorWithPW;
            }

            if (akte.isApotresorWithoutPW())
            {
                dtLocal = dtTresorWithoutPW;
            }

            if (akte.isKundenBezogenEGK())
            {
                dtLocal = dtEGK;
            }

            if (akte.isRezeptBezogen())
            {
                dtLocal = dtRezept;
            }

            if (dtLocal == null)
            {
                return false;
            }

            // Only an existing row is changed; identifying columns such as AktenId, ApoIK and EGK
            // keep their values. False is returned when the id is not found in the chosen table.
            DataRow dr = getDataRowForAktenId(akte.akteId, dtLocal);
            if (dr == null)
            {
                return false;
            }
            else
            {
                dr["Bezeichnung"] = akte.bezeichnung;
                dr["Tags"] = akte.tags;
                dr["LastAbrufDate"] = akte.getLastAbrufDate();
                dr["LastChangeDate"] = akte.getLastChangeDate();
                dr["LastAbrufDate"] = akte.getLastAbrufDate();
                dr["AbrufCounter"] = akte.abrufcounter;
                dr["Size"] = akte.getSizeInMB();
                dr["AnzahlDocs"] = akte.anzahlDocs;
                dr["AnzahlFiles"] = akte.isRezeptBezogen() ? akte.anzahlFiles - 1 : akte.anzahlFiles;
                if (akte.isKundenBezogenEGK())
                {
                    AkteAdresse akteAdresse = AkteAdresse.GetAkteAdressen(akte.akteId);
                    dr["Vorname"] = akteAdresse.vorname;
                    dr["Nachname"] = akteAdresse.nachname;
                }
                else
                {
                    dr["Vorname"] = "";
                    dr["Nachname"] = "";
                }
            }

            return true;
        }

        /// <summary>
        /// Compares string forms: akteId 42 becomes "42" and matches a stored Int64 of 42, while a
        /// DBNull cell turns into "" and never matches. The first matching row is returned.
        /// </summary>
        private DataRow getDataRowForAktenId(long akteId, DataTable dt)
        {
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["AktenId"].ToString().Equals(akteId + ""))
                {
                    return dr;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches the four tables in list order and returns the first table that holds the id, or
        /// null when none does.
        /// </summary>
        public DataTable getDataTableForAktenId(long akteId)
        {
            foreach (DataTable dt in listOfDataTables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["AktenId"].ToString().Equals(akteId + ""))
                    {
                        return dt;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only the first matching row is removed. The loop ends before Remove is called, so the
        /// Rows collection is not changed while it is being enumerated.
        /// </summary>
        public bool deleteDataRowForAktenId(long akteId, DataTable dt)
        {
            DataRow foundRow = null;
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["AktenId"].ToString().Equals(akteId + ""))
                {
                    foundRow = dr;
                    break;
                }
            }

            if (foundRow != null)
            {
                dt.Rows.Remove(foundRow);
                return true;
            }

            return false;
        }
    }
}
