/*
 * Maps rows of the stamm..Akten table to Akte objects, which are also XML-serializable, and writes
 * them back. Every database method opens its own connection through
 * DBWork.getConnectionForCatalogSTAMM, runs one parameterized command, logs and rethrows any
 * exception, and closes the connection in a finally block, so no connection is shared between
 * calls. Dates live in the object as strings and are converted with Tools on every read and write.
 * Records are looked up by AkteId, by eGK, by ApoIK plus PIC plus JJMM, or by ApoIK plus
 * TransaktionsNr plus JJMM. Removal is either a hard DELETE or a LastAction of "D" that most
 * lookups can filter out.
 */
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	/// <summary>
	/// XmlSerializer writes each public field under the element name in its XmlElement attribute
	/// and needs the public parameterless constructor below; const and static members are not
	/// serialized.
	/// </summary>
	[XmlRoot("Akte")]
	public class Akte
	{
		/// <summary>
		/// Values of typeOfAkte.
		/// </summary>
		public const byte TYPE_AKTE_EGK = 1;

		/// <summary>
		/// Tested by isPicBezogen and, together with type 3, by isRezeptBezogen.
		/// </summary>
		public const byte TYPE_AKTE_PIC_JJMM = 2;

		/// <summary>
		/// Three predicates test for this code: isApoabgleich, isTransaktionsNrBezogen and
		/// isRezeptBezogen.
		/// </summary>
		public const byte TYPE_AKTE_TRANSAKTIONS_NR_JJMM = 3;

		/// <summary>
		/// Types 4 and 5 together make up isApotresor; this one alone is isApotresorWithPW.
		/// </summary>
		public const byte TYPE_AKTE_TRESOR_MIT_PASSWORT = 4;

		public const byte TYPE_AKTE_TRESOR_OHNE_PASSWORT = 5;

		/// <summary>
		/// A static field, not readonly, computed once at type initialization from the current
		/// user's Personal folder. It is joined with backslashes and ends in one, so a file name
		/// can be appended directly.
		/// </summary>
		public static string TEMP_DIR_APOKOMPASS = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\apokompass" + "\\";

		/// <summary>
		/// The base path is built again here rather than taken from TEMP_DIR_APOKOMPASS.
		/// Reassigning TEMP_DIR_APOKOMPASS at runtime therefore leaves this value unchanged.
		/// </summary>
		public static string TEMP_DIR_AKTEN = (Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\apokompass" + "\\") + "akten" + "\\";

		/// <summary>
		/// The lastAction codes are single characters to fit the Char(1) parameter used by insert
		/// and update. isNew, isDeleted and the other checks compare against string literals, not
		/// these constants, so changing a constant's value does not change those checks.
		/// </summary>
		public const string NEW = "N";

		public const string TRANSFERED = "T";

		public const string DELETED = "D";

		public const string UPDATED_ADD_DEL_DOC_FILES = "U";

		/// <summary>
		/// String.Equals is ordinal and case-sensitive, so "u" (metadata) and "U" (document files)
		/// stay distinct codes.
		/// </summary>
		public const string UPDATED_METADATA = "u";

		/// <summary>
		/// No predicate in this class tests for ERROR or PURGED_BY_RZ.
		/// </summary>
		public const string ERROR = "E";

		public const string PURGED_BY_RZ = "P";

		/// <summary>
		/// Key for IsExisting, GetAkte, delete, SetDeleted and both update methods. The caller sets
		/// it before insert; nothing here generates it.
		/// </summary>
		[XmlElement("akteId")]
		public long akteId;

		/// <summary>
		/// Used as a filter by the PIC and TransaktionsNr lookups. updateAllFields writes it,
		/// update does not.
		/// </summary>
		[XmlElement("apoik")]
		public int apoik;

		/// <summary>
		/// Sent as a VarChar parameter of size 32 in insert and in both updates.
		/// </summary>
		[XmlElement("bezeichnung")]
		public string bezeichnung;

		/// <summary>
		/// A null value is written as an empty string, and ToString logs only its length.
		/// </summary>
		[XmlElement("anmerkung")]
		public string anmerkung;

		/// <summary>
		/// Holds one of the TYPE_AKTE_* codes and is stored as TinyInt; the is* predicates and
		/// getTypOfAktenAsText branch on it.
		/// </summary>
		[XmlElement("typeOfAkte")]
		public byte typeOfAkte;

		/// <summary>
		/// Stored as SmallInt, so the short type matches the column range.
		/// </summary>
		[XmlElement("anzahlDocs")]
		public short anzahlDocs;

		[XmlElement("anzahlFiles")]
		public short anzahlFiles;

		/// <summary>
		/// getSizeInMB derives its value from this field.
		/// </summary>
		[XmlElement("dataSizeBytes")]
		public long dataSizeBytes;

		/// <summary>
		/// Kept as a string in the Tools apoarchiv format. Readers fill it from the DateTime
		/// column, and insert and updateAllFields parse it back with getCreateDate, so it must be
		/// parseable before either call.
		/// </summary>
		[XmlElement("createDate")]
		public string createDate;

		/// <summary>
		/// This field appears in no SQL statement and is not set by the constructor or the readers.
		/// It is filled only by setRezeptData, XML or direct assignment, and is decoded by
		/// getRezeptByteData.
		/// </summary>
		[XmlElement("rezeptDataBase64")]
		public string rezeptDataBase64;

		/// <summary>
		/// Lookup key of GetAkteForEGK (VarChar 22). insert writes null as an empty string, and
		/// neither update method changes it.
		/// </summary>
		[XmlElement("egk")]
		public string egk;

		/// <summary>
		/// Part of the GetAkteForTransaktionsNrAndJJMM key. Neither update method writes it.
		/// </summary>
		[XmlElement("transaktionsNr")]
		public long transaktionsNr;

		/// <summary>
		/// Written only by insert; neither update method changes it.
		/// </summary>
		[XmlElement("imageId")]
		public long imageId;

		/// <summary>
		/// Part of both JJMM lookups and the gate in getRezeptByteData. Neither update method
		/// writes it.
		/// </summary>
		[XmlElement("jjmm")]
		public short jjmm;

		/// <summary>
		/// Part of the GetAkteForPICandJJMM key. Neither update method writes it.
		/// </summary>
		[XmlElement("pic")]
		public int pic;

		[XmlElement("workstationname")]
		public string workstationname;

		[XmlElement("username")]
		public string username;

		/// <summary>
		/// Never read from or written to the table here, and every reader passes "" for it. A
		/// non-empty value comes only from the constructor, XML or assignment, and ToString logs
		/// only its length.
		/// </summary>
		[XmlElement("aesKey")]
		public string aesKey;

		/// <summary>
		/// Sent as VarChar(56).
		/// </summary>
		[XmlElement("sha224Hash")]
		public string sha224Hash;

		/// <summary>
		/// Holds one of the one-letter codes above. The is*, isTransfered and hasNewDocsFile
		/// methods call Equals on it, so it must be non-null before any of them is called.
		/// </summary>
		[XmlElement("lastAction")]
		public string lastAction;

		/// <summary>
		/// insert and both updates replace null or "" with a single space, and every reader trims
		/// it. An empty tag list therefore round-trips as " " in the table and "" in the object.
		/// </summary>
		[XmlElement("tags")]
		public string tags;

		/// <summary>
		/// This field appears in no SQL statement and in neither constructor. Only XML or direct
		/// assignment sets it; ToString prints it.
		/// </summary>
		[XmlElement("isTransComplete")]
		public byte isTransComplete;

		[XmlElement("speicherklasse")]
		public byte speicherklasse;

		/// <summary>
		/// insert fills a null value with 9999-12-31, and updateAllFields writes whatever is
		/// present without a default. update leaves the column untouched.
		/// </summary>
		[XmlElement("purgedate")]
		public string purgedate;

		/// <summary>
		/// insert, update and updateAllFields overwrite it with the current time before writing, so
		/// a caller-supplied value is never stored.
		/// </summary>
		[XmlElement("lastChangeDate")]
		public string lastChangeDate;

		/// <summary>
		/// Written by insert and updateAllFields only; update leaves the column as it is.
		/// </summary>
		[XmlElement("abrufcounter")]
		public int abrufcounter;

		/// <summary>
		/// insert overwrites it with the current time; updateAllFields writes the current field
		/// value; update ignores it.
		/// </summary>
		[XmlElement("lastabrufdate")]
		public string lastabrufdate;

		/// <summary>
		/// Performs the same test as isTransaktionsNrBezogen: true only for typeOfAkte 3.
		/// </summary>
		public bool isApoabgleich()
		{
			return this.typeOfAkte == TYPE_AKTE_TRANSAKTIONS_NR_JJMM;
		}

		/// <summary>
		/// True for types 2 and 3; for example, typeOfAkte 3 gives true and 1 gives false.
		/// </summary>
		public bool isRezeptBezogen()
		{
			return this.typeOfAkte == TYPE_AKTE_PIC_JJMM || this.typeOfAkte == TYPE_AKTE_TRANSAKTIONS_NR_JJMM;
		}

		public bool isKundenBezogenEGK()
		{
			return this.typeOfAkte == TYPE_AKTE_EGK;
		}

		public bool isTransaktionsNrBezogen()
		{
			return this.typeOfAkte == TYPE_AKTE_TRANSAKTIONS_NR_JJMM;
		}

		/// <summary>
		/// True for type 4 or 5, whatever the password variant.
		/// </summary>
		public bool isApotresor()
		{
			return this.typeOfAkte == TYPE_AKTE_TRESOR_MIT_PASSWORT || this.typeOfAkte == TYPE_AKTE_TRESOR_OHNE_PASSWORT;
		}

		public bool isApotresorWithPW()
		{
			return this.typeOfAkte == TYPE_AKTE_TRESOR_MIT_PASSWORT;
		}

		public bool isApotresorWithoutPW()
		{
			return this.typeOfAkte == TYPE_AKTE_TRESOR_OHNE_PASSWORT;
		}

		public bool isPicBezogen()
		{
			return this.typeOfAkte == TYPE_AKTE_PIC_JJMM;
		}

		/// <summary>
		/// Compares with the literal value of DELETED. A null lastAction makes Equals throw a
		/// NullReferenceException.
		/// </summary>
		public bool isDeleted()
		{
			return this.lastAction.Equals("D");
		}

		public bool isNew()
		{
			return this.lastAction.Equals("N");
		}

		public bool isUPDATED_ADD_DEL_DOC_FILES()
		{
			return this.lastAction.Equals("U");
		}

		public bool isUPDATED_METADATA()
		{
			return this.lastAction.Equals("u");
		}

		/// <summary>
		/// XmlSerializer needs this constructor. It leaves strings null and numbers 0, so the
		/// lastAction predicates throw until lastAction is set.
		/// </summary>
		public Akte()
		{
		}

		/// <summary>
		/// Copies each argument into the field of the same meaning; rezeptDataBase64 and
		/// isTransComplete keep their defaults. All readers call it positionally with "" in the
		/// aesKey slot (17th argument), so argument order must not change without changing every
		/// call site.
		/// </summary>
		public Akte(long akteId, int apoIK, string bezeichnung, string anmerkungen, byte typeOfAkte, short anzahlDocs, short anzahlFiles, long dataSize, string createDate, string eGK, long transaktionsNr, long imageId, short jjmm, int pic, string workstationName, string userName, string aesKey, string sha224Hash, string lastAction, string tags, byte speicherklasse, string purgeDate, string lastChangeDate, int abrufCounter, string lastAbrufDate)
		{
			this.akteId = akteId;
			this.apoik = apoIK;
			this.bezeichnung = bezeichnung;
			this.anmerkung = anmerkungen;
			this.typeOfAkte = typeOfAkte;
			this.anzahlDocs = anzahlDocs;
			this.anzahlFiles = anzahlFiles;
			this.dataSizeBytes = dataSize;
			this.createDate = createDate;
			this.egk = eGK;
			this.transaktionsNr = transaktionsNr;
			this.imageId = imageId;
			this.jjmm = jjmm;
			this.pic = pic;
			this.workstationname = workstationName;
			this.username = userName;
			this.aesKey = aesKey;
			this.sha224Hash = sha224Hash;
			this.lastAction = lastAction;
			this.tags = tags;
			this.speicherklasse = speicherklasse;
			this.purgedate = purgeDate;
			this.lastChangeDate = lastChangeDate;
			this.abrufcounter = abrufCounter;
			this.lastabrufdate = lastAbrufDate;
		}

		public string getTypOfAktenAsText()
		{
			// Maps codes 1 to 5 to display text; any other value, such as 0 from a
			// default-constructed object, falls through to the unknown-type text.
			switch (this.typeOfAkte)
			{
				case TYPE_AKTE_EGK:
                    return "Kundenbezogen";
				case TYPE_AKTE_PIC_JJMM:
                    return "Rezeptbezogen.";
				case TYPE_AKTE_TRANSAKTIONS_NR_JJMM:
                    return "Rezeptbezogen - apoabgleich";
				case TYPE_AKTE_TRESOR_MIT_PASSWORT:
                    return "apotresor mit Passwortschutz";
				case TYPE_AKTE_TRESOR_OHNE_PASSWORT:
                    return "apotresor ohne Passwortschutz";

                default:
                    return "unbek. Type von Akte";
			}
		}

		/// <summary>
		/// The four date getters parse their string field with
		/// Tools.getApoarchivDateTimeFromString. insert and the updates use them to fill DateTime
		/// parameters, so each string they read must be in that format.
		/// </summary>
		public DateTime getCreateDate()
		{
			return Tools.getApoarchivDateTimeFromString(this.createDate);
		}

		public DateTime getLastChangeDate()
		{
			return Tools.getApoarchivDateTimeFromString(this.lastChangeDate);
		}

		public DateTime getPurgeDate()
		{
			return Tools.getApoarchivDateTimeFromString(this.purgedate);
		}

		public DateTime getLastAbrufDate()
		{
			return Tools.getApoarchivDateTimeFromString(this.lastabrufdate);
		}

		/// <summary>
		/// Convert.ToBase64String throws ArgumentNullException on a null array. An empty array
		/// gives "", which getRezeptByteData decodes back to an empty array.
		/// </summary>
		public void setRezeptData(byte[] rezeptByteData)
		{
			this.rezeptDataBase64 = Convert.ToBase64String(rezeptByteData);
		}

		/// <summary>
		/// True only when lastAction is exactly "T".
		/// </summary>
		public bool isTransfered()
		{
			return this.lastAction.Equals("T");
		}

		/// <summary>
		/// Performs the same check as isUPDATED_ADD_DEL_DOC_FILES: lastAction "U".
		/// </summary>
		public bool hasNewDocsFile()
		{
			return this.lastAction.Equals("U");
		}

		/// <summary>
		/// Decodes rezeptDataBase64 only when jjmm is above 999. For example, jjmm 1203 returns the
		/// decoded bytes, while jjmm 999 or 0 returns null without reading the field.
		/// </summary>
		public byte[] getRezeptByteData()
		{
			if (this.jjmm > 999)
			{
				// Convert.FromBase64String throws on null or malformed input, so rezeptDataBase64
				// must have been set, for example by setRezeptData.
				return Convert.FromBase64String(this.rezeptDataBase64);
			}
			return null;
		}

        /// <summary>
        /// returns true if a valid AkteId is given
        /// </summary>
        public static bool IsExisting(long aktenId)
		{
			// Counts matching rows instead of loading one, so only existence is returned.
			// Soft-deleted rows (LastAction "D") count too, which means insert also skips an id
			// that SetDeleted has marked.
			SqlConnection sqlconn = null;
			try
			{
				sqlconn = DBWork.getConnectionForCatalogSTAMM();
				sqlconn.Open();
				SqlCommand sqlcomm = sqlconn.CreateCommand();
				sqlcomm.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..Akten WHERE AkteId = @AkteId";
				// The parameter type is declared before Prepare because SqlCommand.Prepare
				// requires an explicit type on every parameter.
				sqlcomm.Parameters.Add("@AkteId", SqlDbType.BigInt);
				sqlcomm.Parameters["@AkteId"].Value = aktenId;
				sqlcomm.Prepare();
				// ExecuteScalar returns the single COUNT value; converting it and testing against
				// 0 turns 0 into false and any positive count into true.
				return Convert.ToInt32(sqlcomm.ExecuteScalar()) > 0;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("Akte", "Fehler bei Methode IsExisting() für Akte-Id:  " + aktenId, ex);
				// A bare throw rethrows the same exception with its original stack trace after
				// logging, so callers still see the failure.
				throw;
			}
			finally
			{
				// The null check covers the case where getConnectionForCatalogSTAMM throws before
				// sqlconn is assigned.
				if (sqlconn != null)
				{
					sqlconn.Close();
					sqlconn.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns the first row whose eGK matches and whose ApoIK passes the registered-pharmacy
		/// filter, or null when none does. With isWithDeleted false, rows marked "D" are excluded.
		/// </summary>
		public static Akte GetAkteForEGK(string egk, List<ApothekenId> listOfRegistrierteApothekenIds, bool isWithDeleted)
		{
			Akte ret = null;
			string zusatz;
			// An empty suffix keeps deleted rows; otherwise an AND condition is appended to drop
			// LastAction "D".
			if (isWithDeleted)
			{
				zusatz = "";
			}
			else
			{
				zusatz = " AND LastAction != 'D'";
			}
			SqlConnection sqlconnZ = null;
			SqlCommand sqlcommandZ = null;
			SqlDataReader sqlreaderZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlcommandZ = sqlconnZ.CreateCommand();
				sqlconnZ.Open();
				// The Tools fragment is concatenated straight after the eGK condition and before
				// the deleted filter, so its text has to read as a continuation of the WHERE
				// clause.
				sqlcommandZ.CommandText = "SELECT * FROM stamm..Akten WHERE eGK = @eGK" + Tools.GetSQLforRegistrierteApoIKs(listOfRegistrierteApothekenIds) + zusatz;
				// Size 22 matches the eGK parameter size used by insert.
				sqlcommandZ.Parameters.Add("@eGK", SqlDbType.VarChar, 22);
				sqlcommandZ.Parameters["@eGK"].Value = egk;
				sqlcommandZ.Prepare();
				sqlreaderZ = sqlcommandZ.ExecuteReader();
				// Ordinals are resolved once from the result schema before reading. GetOrdinal
				// throws IndexOutOfRangeException if a column is missing, so renaming a table
				// column breaks every reader here.
				int accessId = sqlreaderZ.GetOrdinal("AkteId");
				int accessApoIK = sqlreaderZ.GetOrdinal("ApoIK");
				int accessBezeichnung = sqlreaderZ.GetOrdinal("Bezeichnung");
				int accessAnmerkung = sqlreaderZ.GetOrdinal("Anmerkung");
				int accessTypeOfAkte = sqlreaderZ.GetOrdinal("TypeOfAkte");
				int accessAnzahlDocs = sqlreaderZ.GetOrdinal("Anzahl_Docs");
				int accessAnzahlFiles = sqlreaderZ.GetOrdinal("Anzahl_Files");
				int accessDataSizeBytes = sqlreaderZ.GetOrdinal("DataSizeBytes");
				int accessCreateDate = sqlreaderZ.GetOrdinal("CreateDate");
				int accessEGK = sqlreaderZ.GetOrdinal("eGK");
				int accessTransaktionsNr = sqlreaderZ.GetOrdinal("TransaktionsNr");
				int accessImageId = sqlreaderZ.GetOrdinal("ImageId");
				int accessJJMM = sqlreaderZ.GetOrdinal("JJMM");
				int accessPIC = sqlreaderZ.GetOrdinal("PIC");
				int accessWorkstationName = sqlreaderZ.GetOrdinal("WorkstationName");
				int accessUserName = sqlreaderZ.GetOrdinal("UserName");
				int accessSHA224Hash = sqlreaderZ.GetOrdinal("SHA224Hash");
				int accessLastAction = sqlreaderZ.GetOrdinal("LastAction");
				int accessTags = sqlreaderZ.GetOrdinal("Tags");
				int accessSpeicherklasse = sqlreaderZ.GetOrdinal("Speicherklasse");
				int accessPurgeDate = sqlreaderZ.GetOrdinal("PurgeDate");
				int accessLastChangeDate = sqlreaderZ.GetOrdinal("LastChangeDate");
				int accessAbrufCounter = sqlreaderZ.GetOrdinal("AbrufCounter");
				int accessLastAbrufDate = sqlreaderZ.GetOrdinal("LastAbrufDate");
				// Only the first row is read. The query has no ORDER BY, so if several rows match,
				// which one is returned is up to the database.
				if (sqlreaderZ.Read())
				{
				// Every typed Get call throws on a NULL column value, so each read column must be
				// non-null. The DateTime columns become strings through Tools, and Tags is trimmed
				// so the single-space placeholder turns back into "".
				ret = new Akte(sqlreaderZ.GetInt64(accessId), sqlreaderZ.GetInt32(accessApoIK), sqlreaderZ.GetString(accessBezeichnung), sqlreaderZ.GetString(accessAnmerkung), sqlreaderZ.GetByte(accessTypeOfAkte), sqlreaderZ.GetInt16(accessAnzahlDocs), sqlreaderZ.GetInt16(accessAnzahlFiles), sqlreaderZ.GetInt64(accessDataSizeBytes), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessCreateDate)), sqlreaderZ.GetString(accessEGK), sqlreaderZ.GetInt64(accessTransaktionsNr), sqlreaderZ.GetInt64(accessImageId), sqlreaderZ.GetInt16(accessJJMM), sqlreaderZ.GetInt32(accessPIC), sqlreaderZ.GetString(accessWorkstationName), sqlreaderZ.GetString(accessUserName), "", sqlreaderZ.GetString(accessSHA224Hash), sqlreaderZ.GetString(accessLastAction), sqlreaderZ.GetString(accessTags).Trim(), sqlreaderZ.GetByte(accessSpeicherklasse), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessPurgeDate)), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastChangeDate)), sqlreaderZ.GetInt32(accessAbrufCounter), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastAbrufDate)));
				}
				// ret stays null when no row matched, so callers must check for null.
				return ret;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("Akte", "Exception bei Methode: GetAkte():\n\n" + ex);
				throw;
			}
			finally
			{
				// The reader is closed before its connection. Each object is null-checked because
				// an exception may occur before it is assigned.
				if (sqlreaderZ != null)
				{
					sqlreaderZ.Close();
					sqlreaderZ.Dispose();
				}
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
		/// Looks up one record by ApoIK, PIC and JJMM together and returns null when no row
		/// matches. With isWithDeleted false, rows marked "D" are skipped.
		/// </summary>
		public static Akte GetAkteForPICandJJMM(int apoIK, int pic, short jjmm, bool isWithDeleted)
		{
			Akte ret = null;
			string zusatz;
			if (isWithDeleted)
			{
				zusatz = "";
			}
			else
			{
				zusatz = " AND LastAction != 'D'";
			}
			SqlConnection sqlconnZ = null;
			SqlCommand sqlcommandZ = null;
			SqlDataReader sqlreaderZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlcommandZ = sqlconnZ.CreateCommand();
				sqlconnZ.Open();
				// The space before zusatz is harmless when zusatz is empty and separates the AND
				// when it is not.
				sqlcommandZ.CommandText = "SELECT * FROM stamm..Akten WHERE ApoIK = @ApoIK AND PIC = @PIC AND JJMM = @JJMM " + zusatz;
				sqlcommandZ.Parameters.Add("@ApoIK", SqlDbType.Int);
				sqlcommandZ.Parameters.Add("@PIC", SqlDbType.Int);
				// JJMM is sent as SmallInt to match the short field and the column.
				sqlcommandZ.Parameters.Add("@JJMM", SqlDbType.SmallInt);
				sqlcommandZ.Parameters["@ApoIK"].Value = apoIK;
				sqlcommandZ.Parameters["@PIC"].Value = pic;
				sqlcommandZ.Parameters["@JJMM"].Value = jjmm;
				sqlcommandZ.Prepare();
				sqlreaderZ = sqlcommandZ.ExecuteReader();
				int accessId = sqlreaderZ.GetOrdinal("AkteId");
				int accessApoIK = sqlreaderZ.GetOrdinal("ApoIK");
				int accessBezeichnung = sqlreaderZ.GetOrdinal("Bezeichnung");
				int accessAnmerkung = sqlreaderZ.GetOrdinal("Anmerkung");
				int accessTypeOfAkte = sqlreaderZ.GetOrdinal("TypeOfAkte");
				int accessAnzahlDocs = sqlreaderZ.GetOrdinal("Anzahl_Docs");
				int accessAnzahlFiles = sqlreaderZ.GetOrdinal("Anzahl_Files");
				int accessDataSizeBytes = sqlreaderZ.GetOrdinal("DataSizeBytes");
				int accessCreateDate = sqlreaderZ.GetOrdinal("CreateDate");
				int accessEGK = sqlreaderZ.GetOrdinal("eGK");
				int accessTransaktionsNr = sqlreaderZ.GetOrdinal("TransaktionsNr");
				int accessImageId = sqlreaderZ.GetOrdinal("ImageId");
				int accessJJMM = sqlreaderZ.GetOrdinal("JJMM");
				int accessPIC = sqlreaderZ.GetOrdinal("PIC");
				int accessWorkstationName = sqlreaderZ.GetOrdinal("WorkstationName");
				int accessUserName = sqlreaderZ.GetOrdinal("UserName");
				int accessSHA224Hash = sqlreaderZ.GetOrdinal("SHA224Hash");
				int accessLastAction = sqlreaderZ.GetOrdinal("LastAction");
				int accessTags = sqlreaderZ.GetOrdinal("Tags");
				int accessSpeicherklasse = sqlreaderZ.GetOrdinal("Speicherklasse");
				int accessPurgeDate = sqlreaderZ.GetOrdinal("PurgeDate");
				int accessLastChangeDate = sqlreaderZ.GetOrdinal("LastChangeDate");
				int accessAbrufCounter = sqlreaderZ.GetOrdinal("AbrufCounter");
				int accessLastAbrufDate = sqlreaderZ.GetOrdinal("LastAbrufDate");
				// Like the other single-record readers, it takes the first matching row and
				// ignores any further rows.
				if (sqlreaderZ.Read())
				{
				// The aesKey slot is filled with "", so the loaded object never carries a key from
				// the table.
				ret = new Akte(sqlreaderZ.GetInt64(accessId), sqlreaderZ.GetInt32(accessApoIK), sqlreaderZ.GetString(accessBezeichnung), sqlreaderZ.GetString(accessAnmerkung), sqlreaderZ.GetByte(accessTypeOfAkte), sqlreaderZ.GetInt16(accessAnzahlDocs), sqlreaderZ.GetInt16(accessAnzahlFiles), sqlreaderZ.GetInt64(accessDataSizeBytes), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessCreateDate)), sqlreaderZ.GetString(accessEGK), sqlreaderZ.GetInt64(accessTransaktionsNr), sqlreaderZ.GetInt64(accessImageId), sqlreaderZ.GetInt16(accessJJMM), sqlreaderZ.GetInt32(accessPIC), sqlreaderZ.GetString(accessWorkstationName), sqlreaderZ.GetString(accessUserName), "", sqlreaderZ.GetString(accessSHA224Hash), sqlreaderZ.GetString(accessLastAction), sqlreaderZ.GetString(accessTags).Trim(), sqlreaderZ.GetByte(accessSpeicherklasse), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessPurgeDate)), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastChangeDate)), sqlreaderZ.GetInt32(accessAbrufCounter), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastAbrufDate)));
				}
				return ret;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("Akte", "Exception bei Methode: GetAkte():\n\n" + ex);
				throw;
			}
			finally
			{
				if (sqlreaderZ != null)
				{
					sqlreaderZ.Close();
					sqlreaderZ.Dispose();
				}
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
		/// Looks up one record by ApoIK, TransaktionsNr and JJMM together and returns null when
		/// none matches. With isWithDeleted false, rows marked "D" are excluded.
		/// </summary>
		public static Akte GetAkteForTransaktionsNrAndJJMM(int apoIK, long transaktionsNr, short jjmm, bool isWithDeleted)
		{
			Akte ret = null;
			string zusatz;
			if (isWithDeleted)
			{
				zusatz = "";
			}
			else
			{
				zusatz = " AND LastAction != 'D'";
			}
			SqlConnection sqlconnZ = null;
			SqlCommand sqlcommandZ = null;
			SqlDataReader sqlreaderZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlcommandZ = sqlconnZ.CreateCommand();
				sqlconnZ.Open();
				sqlcommandZ.CommandText = "SELECT * FROM stamm..Akten WHERE ApoIK = @ApoIK AND TransaktionsNr = @TransaktionsNr AND JJMM = @JJMM " + zusatz;
				sqlcommandZ.Parameters.Add("@ApoIK", SqlDbType.Int);
				// TransaktionsNr is a long and is sent as BigInt.
				sqlcommandZ.Parameters.Add("@TransaktionsNr", SqlDbType.BigInt);
				sqlcommandZ.Parameters.Add("@JJMM", SqlDbType.SmallInt);
				sqlcommandZ.Parameters["@ApoIK"].Value = apoIK;
				sqlcommandZ.Parameters["@TransaktionsNr"].Value = transaktionsNr;
				sqlcommandZ.Parameters["@JJMM"].Value = jjmm;
				sqlcommandZ.Prepare();
				sqlreaderZ = sqlcommandZ.ExecuteReader();
				int accessId = sqlreaderZ.GetOrdinal("AkteId");
				int accessApoIK = sqlreaderZ.GetOrdinal("ApoIK");
				int accessBezeichnung = sqlreaderZ.GetOrdinal("Bezeichnung");
				int accessAnmerkung = sqlreaderZ.GetOrdinal("Anmerkung");
				int accessTypeOfAkte = sqlreaderZ.GetOrdinal("TypeOfAkte");
				int accessAnzahlDocs = sqlreaderZ.GetOrdinal("Anzahl_Docs");
				int accessAnzahlFiles = sqlreaderZ.GetOrdinal("Anzahl_Files");
				int accessDataSizeBytes = sqlreaderZ.GetOrdinal("DataSizeBytes");
				int accessCreateDate = sqlreaderZ.GetOrdinal("CreateDate");
				int accessEGK = sqlreaderZ.GetOrdinal("eGK");
				int accessTransaktionsNr = sqlreaderZ.GetOrdinal("TransaktionsNr");
				// "imageId" differs in case from the column name used elsewhere.
				// SqlDataReader.GetOrdinal retries case-insensitively when an exact match fails,
				// so it still finds the ImageId column.
				int accessImageId = sqlreaderZ.GetOrdinal("imageId");
				int accessJJMM = sqlreaderZ.GetOrdinal("JJMM");
				int accessPIC = sqlreaderZ.GetOrdinal("PIC");
				int accessWorkstationName = sqlreaderZ.GetOrdinal("WorkstationName");
				int accessUserName = sqlreaderZ.GetOrdinal("UserName");
				int accessSHA224Hash = sqlreaderZ.GetOrdinal("SHA224Hash");
				int accessLastAction = sqlreaderZ.GetOrdinal("LastAction");
				int accessTags = sqlreaderZ.GetOrdinal("Tags");
				int accessSpeicherklasse = sqlreaderZ.GetOrdinal("Speicherklasse");
				int accessPurgeDate = sqlreaderZ.GetOrdinal("PurgeDate");
				int accessLastChangeDate = sqlreaderZ.GetOrdinal("LastChangeDate");
				int accessAbrufCounter = sqlreaderZ.GetOrdinal("AbrufCounter");
				int accessLastAbrufDate = sqlreaderZ.GetOrdinal("LastAbrufDate");
				// Reads at most one row, the first returned.
				if (sqlreaderZ.Read())
				{
				ret = new Akte(sqlreaderZ.GetInt64(accessId), sqlreaderZ.GetInt32(accessApoIK), sqlreaderZ.GetString(accessBezeichnung), sqlreaderZ.GetString(accessAnmerkung), sqlreaderZ.GetByte(accessTypeOfAkte), sqlreaderZ.GetInt16(accessAnzahlDocs), sqlreaderZ.GetInt16(accessAnzahlFiles), sqlreaderZ.GetInt64(accessDataSizeBytes), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessCreateDate)), sqlreaderZ.GetString(accessEGK), sqlreaderZ.GetInt64(accessTransaktionsNr), sqlreaderZ.GetInt64(accessImageId), sqlreaderZ.GetInt16(accessJJMM), sqlreaderZ.GetInt32(accessPIC), sqlreaderZ.GetString(accessWorkstationName), sqlreaderZ.GetString(accessUserName), "", sqlreaderZ.GetString(accessSHA224Hash), sqlreaderZ.GetString(accessLastAction), sqlreaderZ.GetString(accessTags).Trim(), sqlreaderZ.GetByte(accessSpeicherklasse), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessPurgeDate)), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastChangeDate)), sqlreaderZ.GetInt32(accessAbrufCounter), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastAbrufDate)));
				}
				return ret;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("Akte", "Exception bei Methode: GetAkte():\n\n" + ex);
				throw;
			}
			finally
			{
				if (sqlreaderZ != null)
				{
					sqlreaderZ.Close();
					sqlreaderZ.Dispose();
				}
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
        /// returns null if akteId not exist
        /// </summary>
        public static Akte GetAkte(long akteId)
		{
			// Returns null when the id is unknown. There is no LastAction filter, so a
			// soft-deleted record is returned as well.
			Akte ret = null;
			SqlConnection sqlconnZ = null;
			SqlCommand sqlcommandZ = null;
			SqlDataReader sqlreaderZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlcommandZ = sqlconnZ.CreateCommand();
				sqlconnZ.Open();
				// AkteId is used as the sole filter, and the code reads only the first row.
				sqlcommandZ.CommandText = "SELECT * FROM stamm..Akten WHERE AkteId = @AkteId";
				sqlcommandZ.Parameters.Add("@AkteId", SqlDbType.BigInt);
				sqlcommandZ.Parameters["@AkteId"].Value = akteId;
				sqlcommandZ.Prepare();
				sqlreaderZ = sqlcommandZ.ExecuteReader();
				int accessId = sqlreaderZ.GetOrdinal("AkteId");
				int accessApoIK = sqlreaderZ.GetOrdinal("ApoIK");
				int accessBezeichnung = sqlreaderZ.GetOrdinal("Bezeichnung");
				int accessAnmerkung = sqlreaderZ.GetOrdinal("Anmerkung");
				int accessTypeOfAkte = sqlreaderZ.GetOrdinal("TypeOfAkte");
				int accessAnzahlDocs = sqlreaderZ.GetOrdinal("Anzahl_Docs");
				int accessAnzahlFiles = sqlreaderZ.GetOrdinal("Anzahl_Files");
				int accessDataSizeBytes = sqlreaderZ.GetOrdinal("DataSizeBytes");
				int accessCreateDate = sqlreaderZ.GetOrdinal("CreateDate");
				int accessEGK = sqlreaderZ.GetOrdinal("eGK");
				int accessTransaktionsNr = sqlreaderZ.GetOrdinal("TransaktionsNr");
				int accessImageId = sqlreaderZ.GetOrdinal("imageId");
				int accessJJMM = sqlreaderZ.GetOrdinal("JJMM");
				int accessPIC = sqlreaderZ.GetOrdinal("PIC");
				int accessWorkstationName = sqlreaderZ.GetOrdinal("WorkstationName");
				int accessUserName = sqlreaderZ.GetOrdinal("UserName");
				int accessSHA224Hash = sqlreaderZ.GetOrdinal("SHA224Hash");
				int accessLastAction = sqlreaderZ.GetOrdinal("LastAction");
				int accessTags = sqlreaderZ.GetOrdinal("Tags");
				int accessSpeicherklasse = sqlreaderZ.GetOrdinal("Speicherklasse");
				int accessPurgeDate = sqlreaderZ.GetOrdinal("PurgeDate");
				int accessLastChangeDate = sqlreaderZ.GetOrdinal("LastChangeDate");
				int accessAbrufCounter = sqlreaderZ.GetOrdinal("AbrufCounter");
				int accessLastAbrufDate = sqlreaderZ.GetOrdinal("LastAbrufDate");
				if (sqlreaderZ.Read())
				{
				ret = new Akte(sqlreaderZ.GetInt64(accessId), sqlreaderZ.GetInt32(accessApoIK), sqlreaderZ.GetString(accessBezeichnung), sqlreaderZ.GetString(accessAnmerkung), sqlreaderZ.GetByte(accessTypeOfAkte), sqlreaderZ.GetInt16(accessAnzahlDocs), sqlreaderZ.GetInt16(accessAnzahlFiles), sqlreaderZ.GetInt64(accessDataSizeBytes), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessCreateDate)), sqlreaderZ.GetString(accessEGK), sqlreaderZ.GetInt64(accessTransaktionsNr), sqlreaderZ.GetInt64(accessImageId), sqlreaderZ.GetInt16(accessJJMM), sqlreaderZ.GetInt32(accessPIC), sqlreaderZ.GetString(accessWorkstationName), sqlreaderZ.GetString(accessUserName), "", sqlreaderZ.GetString(accessSHA224Hash), sqlreaderZ.GetString(accessLastAction), sqlreaderZ.GetString(accessTags).Trim(), sqlreaderZ.GetByte(accessSpeicherklasse), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessPurgeDate)), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastChangeDate)), sqlreaderZ.GetInt32(accessAbrufCounter), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastAbrufDate)));
				}
				return ret;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("Akte", "Exception bei Methode: GetAkte():\n\n" + ex);
				throw;
			}
			finally
			{
				if (sqlreaderZ != null)
				{
					sqlreaderZ.Close();
					sqlreaderZ.Dispose();
				}
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns every row that passes the registered-pharmacy filter, deleted ones included; the
		/// list is empty, not null, when nothing matches.
		/// </summary>
		public static List<Akte> GetAlleAktenForApotheken(List<ApothekenId> listOfApothekenIds)
		{
			List<Akte> ret = new List<Akte>();
			// The filter text is built before the try block, so an exception from Tools here is
			// neither logged by this method nor surrounded by its cleanup.
			string ZApothekenIdsForSql = Tools.GetSQLforRegistrierteApoIKs(listOfApothekenIds);
			SqlConnection sqlconnZ = null;
			SqlCommand sqlcommandZ = null;
			SqlDataReader sqlreaderZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlcommandZ = sqlconnZ.CreateCommand();
				sqlconnZ.Open();
				// "1=1" gives the appended fragment a condition to continue from, so the WHERE
				// clause stays valid whatever the fragment starts with after it.
				sqlcommandZ.CommandText = "SELECT * FROM stamm..Akten WHERE 1=1 " + ZApothekenIdsForSql;
				sqlcommandZ.Prepare();
				sqlreaderZ = sqlcommandZ.ExecuteReader();
				int accessId = sqlreaderZ.GetOrdinal("AkteId");
				int accessApoIK = sqlreaderZ.GetOrdinal("ApoIK");
				int accessBezeichnung = sqlreaderZ.GetOrdinal("Bezeichnung");
				int accessAnmerkung = sqlreaderZ.GetOrdinal("Anmerkung");
				int accessTypeOfAkte = sqlreaderZ.GetOrdinal("TypeOfAkte");
				int accessAnzahlDocs = sqlreaderZ.GetOrdinal("Anzahl_Docs");
				int accessAnzahlFiles = sqlreaderZ.GetOrdinal("Anzahl_Files");
				int accessDataSizeBytes = sqlreaderZ.GetOrdinal("DataSizeBytes");
				int accessCreateDate = sqlreaderZ.GetOrdinal("CreateDate");
				int accessEGK = sqlreaderZ.GetOrdinal("eGK");
				int accessTransaktionsNr = sqlreaderZ.GetOrdinal("TransaktionsNr");
				int accessImageId = sqlreaderZ.GetOrdinal("imageId");
				int accessJJMM = sqlreaderZ.GetOrdinal("JJMM");
				int accessPIC = sqlreaderZ.GetOrdinal("PIC");
				int accessWorkstationName = sqlreaderZ.GetOrdinal("WorkstationName");
				int accessUserName = sqlreaderZ.GetOrdinal("UserName");
				int accessSHA224Hash = sqlreaderZ.GetOrdinal("SHA224Hash");
				int accessLastAction = sqlreaderZ.GetOrdinal("LastAction");
				int accessTags = sqlreaderZ.GetOrdinal("Tags");
				int accessSpeicherklasse = sqlreaderZ.GetOrdinal("Speicherklasse");
				int accessPurgeDate = sqlreaderZ.GetOrdinal("PurgeDate");
				int accessLastChangeDate = sqlreaderZ.GetOrdinal("LastChangeDate");
				int accessAbrufCounter = sqlreaderZ.GetOrdinal("AbrufCounter");
				int accessLastAbrufDate = sqlreaderZ.GetOrdinal("LastAbrufDate");
				// Unlike the single-record readers, this loop turns every returned row into an
				// Akte.
				while (sqlreaderZ.Read())
				{
					Akte akteTmp = new Akte(sqlreaderZ.GetInt64(accessId), sqlreaderZ.GetInt32(accessApoIK), sqlreaderZ.GetString(accessBezeichnung), sqlreaderZ.GetString(accessAnmerkung), sqlreaderZ.GetByte(accessTypeOfAkte), sqlreaderZ.GetInt16(accessAnzahlDocs), sqlreaderZ.GetInt16(accessAnzahlFiles), sqlreaderZ.GetInt64(accessDataSizeBytes), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessCreateDate)), sqlreaderZ.GetString(accessEGK), sqlreaderZ.GetInt64(accessTransaktionsNr), sqlreaderZ.GetInt64(accessImageId), sqlreaderZ.GetInt16(accessJJMM), sqlreaderZ.GetInt32(accessPIC), sqlreaderZ.GetString(accessWorkstationName), sqlreaderZ.GetString(accessUserName), "", sqlreaderZ.GetString(accessSHA224Hash), sqlreaderZ.GetString(accessLastAction), sqlreaderZ.GetString(accessTags).Trim(), sqlreaderZ.GetByte(accessSpeicherklasse), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessPurgeDate)), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastChangeDate)), sqlreaderZ.GetInt32(accessAbrufCounter), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastAbrufDate)));
					ret.Add(akteTmp);
				}
				return ret;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("Akte", "Exception bei Methode: GetAlleAkten():\n\n" + ex);
				throw;
			}
			finally
			{
				if (sqlreaderZ != null)
				{
					sqlreaderZ.Close();
					sqlreaderZ.Dispose();
				}
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
		/// Loads the whole table. With isWithDeleted false, rows marked "D" are left out; the
		/// result is empty, not null, when nothing qualifies.
		/// </summary>
		public static List<Akte> GetAlleAkten(bool isWithDeleted)
		{
			List<Akte> ret = new List<Akte>();
			string zusatz;
			if (isWithDeleted)
			{
				zusatz = "";
			}
			else
			{
				// This suffix starts with WHERE rather than AND because the base query has no
				// other condition.
				zusatz = " WHERE LastAction != 'D'";
			}
			SqlConnection sqlconnZ = null;
			SqlCommand sqlcommandZ = null;
			SqlDataReader sqlreaderZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlcommandZ = sqlconnZ.CreateCommand();
				sqlconnZ.Open();
				// With isWithDeleted true, the suffix is empty and the statement is an unfiltered
				// SELECT.
				sqlcommandZ.CommandText = "SELECT * FROM stamm..Akten" + zusatz;
				sqlcommandZ.Prepare();
				sqlreaderZ = sqlcommandZ.ExecuteReader();
				int accessId = sqlreaderZ.GetOrdinal("AkteId");
				int accessApoIK = sqlreaderZ.GetOrdinal("ApoIK");
				int accessBezeichnung = sqlreaderZ.GetOrdinal("Bezeichnung");
				int accessAnmerkung = sqlreaderZ.GetOrdinal("Anmerkung");
				int accessTypeOfAkte = sqlreaderZ.GetOrdinal("TypeOfAkte");
				int accessAnzahlDocs = sqlreaderZ.GetOrdinal("Anzahl_Docs");
				int accessAnzahlFiles = sqlreaderZ.GetOrdinal("Anzahl_Files");
				int accessDataSizeBytes = sqlreaderZ.GetOrdinal("DataSizeBytes");
				int accessCreateDate = sqlreaderZ.GetOrdinal("CreateDate");
				int accessEGK = sqlreaderZ.GetOrdinal("eGK");
				int accessTransaktionsNr = sqlreaderZ.GetOrdinal("TransaktionsNr");
				int accessImageId = sqlreaderZ.GetOrdinal("imageId");
				int accessJJMM = sqlreaderZ.GetOrdinal("JJMM");
				int accessPIC = sqlreaderZ.GetOrdinal("PIC");
				int accessWorkstationName = sqlreaderZ.GetOrdinal("WorkstationName");
				int accessUserName = sqlreaderZ.GetOrdinal("UserName");
				int accessSHA224Hash = sqlreaderZ.GetOrdinal("SHA224Hash");
				int accessLastAction = sqlreaderZ.GetOrdinal("LastAction");
				int accessTags = sqlreaderZ.GetOrdinal("Tags");
				int accessSpeicherklasse = sqlreaderZ.GetOrdinal("Speicherklasse");
				int accessPurgeDate = sqlreaderZ.GetOrdinal("PurgeDate");
				int accessLastChangeDate = sqlreaderZ.GetOrdinal("LastChangeDate");
				int accessAbrufCounter = sqlreaderZ.GetOrdinal("AbrufCounter");
				int accessLastAbrufDate = sqlreaderZ.GetOrdinal("LastAbrufDate");
				while (sqlreaderZ.Read())
				{
					Akte akteTmp = new Akte(sqlreaderZ.GetInt64(accessId), sqlreaderZ.GetInt32(accessApoIK), sqlreaderZ.GetString(accessBezeichnung), sqlreaderZ.GetString(accessAnmerkung), sqlreaderZ.GetByte(accessTypeOfAkte), sqlreaderZ.GetInt16(accessAnzahlDocs), sqlreaderZ.GetInt16(accessAnzahlFiles), sqlreaderZ.GetInt64(accessDataSizeBytes), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessCreateDate)), sqlreaderZ.GetString(accessEGK), sqlreaderZ.GetInt64(accessTransaktionsNr), sqlreaderZ.GetInt64(accessImageId), sqlreaderZ.GetInt16(accessJJMM), sqlreaderZ.GetInt32(accessPIC), sqlreaderZ.GetString(accessWorkstationName), sqlreaderZ.GetString(accessUserName), "", sqlreaderZ.GetString(accessSHA224Hash), sqlreaderZ.GetString(accessLastAction), sqlreaderZ.GetString(accessTags).Trim(), sqlreaderZ.GetByte(accessSpeicherklasse), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessPurgeDate)), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastChangeDate)), sqlreaderZ.GetInt32(accessAbrufCounter), Tools.getApoarchivDateTimeAsString(sqlreaderZ.GetDateTime(accessLastAbrufDate)));
					ret.Add(akteTmp);
				}
				return ret;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("Akte", "Exception bei Methode: GetAlleAkten():\n\n" + ex);
				throw;
			}
			finally
			{
				if (sqlreaderZ != null)
				{
					sqlreaderZ.Close();
					sqlreaderZ.Dispose();
				}
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
		/// Removes the row permanently, unlike SetDeleted, which only marks it. An id with no row
		/// deletes nothing, and no error results because the ExecuteNonQuery count is ignored.
		/// </summary>
		public void delete()
		{
			SqlConnection sqlconnZ = null;
			SqlCommand sqlcommandZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlcommandZ = sqlconnZ.CreateCommand();
				sqlconnZ.Open();
				sqlcommandZ.CommandText = "DELETE FROM stamm..Akten WHERE AkteId = @akteId";
				sqlcommandZ.Parameters.Add("@akteId", SqlDbType.BigInt);
				// Uses this instance's akteId, so the object must have been loaded or have its id
				// set.
				sqlcommandZ.Parameters["@akteId"].Value = akteId;
				sqlcommandZ.Prepare();
				sqlcommandZ.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex);
				throw;
			}
			finally
			{
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
		/// Writes this object as a new row unless the id already exists, in which case it returns
		/// without writing or updating anything. Before the database call it mutates this object:
		/// tags, purgedate, lastabrufdate and lastChangeDate may be changed even if the INSERT then
		/// fails.
		/// </summary>
		public void insert()
		{
			// This existence check runs on its own connection before the insert connection is
			// opened.
			if (Akte.IsExisting(akteId))
			{
				return;
			}
			// Keeps the stored Tags non-empty; readers trim the space away again. For example,
			// tags null is stored as " " and read back as "".
			if (tags == null || tags.Equals(""))
			{
				tags = " ";
			}
			// A null purge date becomes 9999-12-31. A purge date set by the caller is kept.
			if (purgedate == null)
			{
				purgedate = Tools.getApoarchivDateTimeAsString(new DateTime(9999, 12, 31));
			}
			// Both dates are set to now, replacing any values the caller supplied.
			lastabrufdate = Tools.getApoarchivDateTimeAsString(DateTime.Now);
			lastChangeDate = Tools.getApoarchivDateTimeAsString(DateTime.Now);
			// ToString runs here before the connection is opened; the log shows only the length of
			// anmerkung and aesKey, not their contents.
			Log.getInstance().info(this, "stamm..Akten - Insert Into DB ...\n" + ToString());
			SqlConnection sqlconnZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlconnZ.Open();
				SqlCommand sqlcommandZ = sqlconnZ.CreateCommand();
				// Allows 240 seconds instead of SqlCommand's default of 30 for this statement.
				sqlcommandZ.CommandTimeout = 240;
				// The VALUES list has no column list, so it binds by position: the 24 parameters
				// must follow the table's column order exactly, and a column added to or reordered
				// in the table breaks this statement.
				sqlcommandZ.CommandText = "INSERT INTO stamm..Akten VALUES (@AkteId, @ApoIK, @Bezeichnung, @Anmerkung, @TypeOfAkte, @Anzahl_Docs, @Anzahl_Files, @DataSizeBytes, @CreateDate, @eGK, @TransaktionsNr, @ImageId, @JJMM, @PIC, @WorkstationName, @UserName, @SHA224Hash, @LastAction, @Tags, @Speicherklasse, @PurgeDate, @LastChangeDate, @AbrufCounter, @LastAbrufDate)";
				sqlcommandZ.Parameters.Add("@AkteId", SqlDbType.BigInt);
				sqlcommandZ.Parameters.Add("@ApoIK", SqlDbType.Int);
				sqlcommandZ.Parameters.Add("@Bezeichnung", SqlDbType.VarChar, 32);
				sqlcommandZ.Parameters.Add("@Anmerkung", SqlDbType.VarChar, 4000);
				sqlcommandZ.Parameters.Add("@TypeOfAkte", SqlDbType.TinyInt);
				sqlcommandZ.Parameters.Add("@Anzahl_Docs", SqlDbType.SmallInt);
				sqlcommandZ.Parameters.Add("@Anzahl_Files", SqlDbType.SmallInt);
				sqlcommandZ.Parameters.Add("@DataSizeBytes", SqlDbType.BigInt);
				sqlcommandZ.Parameters.Add("@CreateDate", SqlDbType.DateTime);
				sqlcommandZ.Parameters.Add("@eGK", SqlDbType.VarChar, 22);
				sqlcommandZ.Parameters.Add("@TransaktionsNr", SqlDbType.BigInt);
				sqlcommandZ.Parameters.Add("@ImageId", SqlDbType.BigInt);
				sqlcommandZ.Parameters.Add("@JJMM", SqlDbType.SmallInt);
				sqlcommandZ.Parameters.Add("@PIC", SqlDbType.Int);
				sqlcommandZ.Parameters.Add("@WorkstationName", SqlDbType.VarChar, 32);
				sqlcommandZ.Parameters.Add("@UserName", SqlDbType.VarChar, 32);
				sqlcommandZ.Parameters.Add("@SHA224Hash", SqlDbType.VarChar, 56);
				sqlcommandZ.Parameters.Add("@LastAction", SqlDbType.Char, 1);
				sqlcommandZ.Parameters.Add("@Tags", SqlDbType.VarChar, 512);
				sqlcommandZ.Parameters.Add("@Speicherklasse", SqlDbType.TinyInt);
				sqlcommandZ.Parameters.Add("@PurgeDate", SqlDbType.DateTime);
				sqlcommandZ.Parameters.Add("@LastChangeDate", SqlDbType.DateTime);
				sqlcommandZ.Parameters.Add("@AbrufCounter", SqlDbType.Int);
				sqlcommandZ.Parameters.Add("@LastAbrufDate", SqlDbType.DateTime);
				sqlcommandZ.Parameters["@AkteId"].Value = akteId;
				sqlcommandZ.Parameters["@ApoIK"].Value = apoik;
				sqlcommandZ.Parameters["@Bezeichnung"].Value = bezeichnung;
				// anmerkung and egk are mapped from null to "", whereas other string fields are
				// passed as they are.
				sqlcommandZ.Parameters["@Anmerkung"].Value = ((anmerkung == null) ? "" : anmerkung);
				sqlcommandZ.Parameters["@TypeOfAkte"].Value = typeOfAkte;
				sqlcommandZ.Parameters["@Anzahl_Docs"].Value = anzahlDocs;
				sqlcommandZ.Parameters["@Anzahl_Files"].Value = anzahlFiles;
				sqlcommandZ.Parameters["@DataSizeBytes"].Value = dataSizeBytes;
				// The date strings are parsed back into DateTime here, so createDate must already
				// be valid when insert is called.
				sqlcommandZ.Parameters["@CreateDate"].Value = getCreateDate();
				sqlcommandZ.Parameters["@eGK"].Value = ((egk == null) ? "" : egk);
				sqlcommandZ.Parameters["@TransaktionsNr"].Value = transaktionsNr;
				sqlcommandZ.Parameters["@ImageId"].Value = imageId;
				sqlcommandZ.Parameters["@JJMM"].Value = jjmm;
				sqlcommandZ.Parameters["@PIC"].Value = pic;
				// ADO.NET treats a parameter whose Value is null as not supplied and the command
				// then fails, so workstationname, username, sha224Hash, lastAction and bezeichnung
				// must be non-null.
				sqlcommandZ.Parameters["@WorkstationName"].Value = workstationname;
				sqlcommandZ.Parameters["@UserName"].Value = username;
				sqlcommandZ.Parameters["@SHA224Hash"].Value = sha224Hash;
				sqlcommandZ.Parameters["@LastAction"].Value = lastAction;
				sqlcommandZ.Parameters["@Tags"].Value = tags;
				sqlcommandZ.Parameters["@Speicherklasse"].Value = speicherklasse;
				sqlcommandZ.Parameters["@PurgeDate"].Value = getPurgeDate();
				sqlcommandZ.Parameters["@LastChangeDate"].Value = getLastChangeDate();
				sqlcommandZ.Parameters["@AbrufCounter"].Value = abrufcounter;
				sqlcommandZ.Parameters["@LastAbrufDate"].Value = getLastAbrufDate();
				sqlcommandZ.Prepare();
				sqlcommandZ.ExecuteNonQuery();
				// This log line is reached only after ExecuteNonQuery returns without throwing.
				Log.getInstance().info(this, "Insert erfolgreich!");
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Fehler beim INSERT stamm..Akten", ex);
				throw;
			}
			finally
			{
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
		/// Overwrites the row with this object's values, except for eGK, TransaktionsNr, ImageId,
		/// JJMM and PIC, which the statement does not touch. It also refreshes lastChangeDate to
		/// now before writing.
		/// </summary>
		public void updateAllFields()
		{
			if (tags == null || tags.Equals(""))
			{
				tags = " ";
			}
			// The refreshed lastChangeDate is stored on the object, so after the call it matches
			// what was written.
			lastChangeDate = Tools.getApoarchivDateTimeAsString(DateTime.Now);
			SqlConnection sqlconnZ = null;
			SqlCommand sqlcommandZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlcommandZ = sqlconnZ.CreateCommand();
				sqlconnZ.Open();
				// The SET list covers ApoIK, CreateDate, PurgeDate, AbrufCounter and
				// LastAbrufDate, which update leaves out. If no row has this AkteId, nothing
				// changes and no error results.
				sqlcommandZ.CommandText = "UPDATE stamm..Akten SET " +
					"         ApoIK          = @ApoIK       " +
					", Bezeichnung    = @Bezeichnung       " +
					", Anmerkung      = @Anmerkung       " +
					", TypeOfAkte     = @TypeOfAkte       " +
					", Anzahl_Docs    = @Anzahl_Docs       " +
					", Anzahl_Files   = @Anzahl_Files       " +
					", DataSizeBytes  = @DataSizeBytes       " +
					", CreateDate     = @CreateDate       " +
					", WorkstationName= @WorkstationName      " +
					", UserName       = @UserName      " +
					", SHA224Hash     = @SHA224Hash      " +
					", LastAction     = @LastAction      " +
					", Tags           = @Tags      " +
					", Speicherklasse = @Speicherklasse      " +
					", PurgeDate      = @PurgeDate      " +
					", LastChangeDate = @LastChangeDate      " +
					", AbrufCounter   = @AbrufCounter      " +
					", LastAbrufDate  = @LastAbrufDate" +
					" WHERE AkteId = @AkteId";
				sqlcommandZ.Parameters.Add("@AkteId", SqlDbType.BigInt);
				sqlcommandZ.Parameters.Add("@ApoIK", SqlDbType.Int);
				sqlcommandZ.Parameters.Add("@Bezeichnung", SqlDbType.VarChar, 32);
				sqlcommandZ.Parameters.Add("@Anmerkung", SqlDbType.VarChar, 4000);
				sqlcommandZ.Parameters.Add("@TypeOfAkte", SqlDbType.TinyInt);
				sqlcommandZ.Parameters.Add("@Anzahl_Docs", SqlDbType.SmallInt);
				sqlcommandZ.Parameters.Add("@Anzahl_Files", SqlDbType.SmallInt);
				sqlcommandZ.Parameters.Add("@DataSizeBytes", SqlDbType.BigInt);
				sqlcommandZ.Parameters.Add("@CreateDate", SqlDbType.DateTime);
				sqlcommandZ.Parameters.Add("@WorkstationName", SqlDbType.VarChar, 32);
				sqlcommandZ.Parameters.Add("@UserName", SqlDbType.VarChar, 32);
				sqlcommandZ.Parameters.Add("@SHA224Hash", SqlDbType.VarChar, 56);
				sqlcommandZ.Parameters.Add("@LastAction", SqlDbType.Char, 1);
				sqlcommandZ.Parameters.Add("@Tags", SqlDbType.VarChar, 512);
				sqlcommandZ.Parameters.Add("@Speicherklasse", SqlDbType.TinyInt);
				sqlcommandZ.Parameters.Add("@PurgeDate", SqlDbType.DateTime);
				sqlcommandZ.Parameters.Add("@LastChangeDate", SqlDbType.DateTime);
				sqlcommandZ.Parameters.Add("@AbrufCounter", SqlDbType.Int);
				sqlcommandZ.Parameters.Add("@LastAbrufDate", SqlDbType.DateTime);
				sqlcommandZ.Parameters["@AkteId"].Value = akteId;
				sqlcommandZ.Parameters["@ApoIK"].Value = apoik;
				sqlcommandZ.Parameters["@Bezeichnung"].Value = bezeichnung;
				sqlcommandZ.Parameters["@Anmerkung"].Value = ((anmerkung == null) ? "" : anmerkung);
				sqlcommandZ.Parameters["@TypeOfAkte"].Value = typeOfAkte;
				sqlcommandZ.Parameters["@Anzahl_Docs"].Value = anzahlDocs;
				sqlcommandZ.Parameters["@Anzahl_Files"].Value = anzahlFiles;
				sqlcommandZ.Parameters["@DataSizeBytes"].Value = dataSizeBytes;
				// As in insert, createDate, purgedate and lastabrufdate must be parseable strings.
				// Unlike insert, no default is filled in for a null purgedate.
				sqlcommandZ.Parameters["@CreateDate"].Value = getCreateDate();
				sqlcommandZ.Parameters["@WorkstationName"].Value = workstationname;
				sqlcommandZ.Parameters["@UserName"].Value = username;
				sqlcommandZ.Parameters["@SHA224Hash"].Value = sha224Hash;
				sqlcommandZ.Parameters["@LastAction"].Value = lastAction;
				sqlcommandZ.Parameters["@Tags"].Value = tags;
				sqlcommandZ.Parameters["@Speicherklasse"].Value = speicherklasse;
				sqlcommandZ.Parameters["@PurgeDate"].Value = getPurgeDate();
				sqlcommandZ.Parameters["@LastChangeDate"].Value = getLastChangeDate();
				sqlcommandZ.Parameters["@AbrufCounter"].Value = abrufcounter;
				sqlcommandZ.Parameters["@LastAbrufDate"].Value = getLastAbrufDate();
				sqlcommandZ.Prepare();
				sqlcommandZ.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: updateAllFields() stamm..Akten():\n\n" + ex);
				throw;
			}
			finally
			{
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
		/// Writes a subset of the fields: the descriptive ones, the counts, the type, the user
		/// data, the hash, lastAction, tags, the storage class and a fresh lastChangeDate. ApoIK,
		/// CreateDate, PurgeDate, AbrufCounter, LastAbrufDate and all key fields keep their stored
		/// values.
		/// </summary>
		public void update()
		{
			if (tags == null || tags.Equals(""))
			{
				tags = " ";
			}
			// lastChangeDate is replaced with the current time on the object before the command is
			// built.
			lastChangeDate = Tools.getApoarchivDateTimeAsString(DateTime.Now);
			SqlConnection sqlconnZ = null;
			SqlCommand sqlcommandZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlcommandZ = sqlconnZ.CreateCommand();
				sqlconnZ.Open();
				// A missing AkteId matches no row and results in no change and no error.
				sqlcommandZ.CommandText = "UPDATE stamm..Akten SET          Bezeichnung    = @Bezeichnung       " +
					", Anmerkung      = @Anmerkung       " +
					", Anzahl_Docs    = @Anzahl_Docs       " +
					", Anzahl_Files   = @Anzahl_Files       " +
					", DataSizeBytes  = @DataSizeBytes       " +
					", TypeOfAkte     = @TypeOfAkte       " +
					", WorkstationName= @WorkstationName      " +
					", UserName       = @UserName      " +
					", SHA224Hash     = @SHA224Hash      " +
					", LastAction     = @LastAction      " +
					", Tags           = @Tags      " +
					", Speicherklasse = @Speicherklasse      " +
					", LastChangeDate = @LastChangeDate" +
					" WHERE AkteId = @AkteId";
				sqlcommandZ.Parameters.Add("@AkteId", SqlDbType.BigInt);
				sqlcommandZ.Parameters.Add("@Bezeichnung", SqlDbType.VarChar, 32);
				sqlcommandZ.Parameters.Add("@Anmerkung", SqlDbType.VarChar, 4000);
				sqlcommandZ.Parameters.Add("@Anzahl_Docs", SqlDbType.SmallInt);
				sqlcommandZ.Parameters.Add("@Anzahl_Files", SqlDbType.SmallInt);
				sqlcommandZ.Parameters.Add("@DataSizeBytes", SqlDbType.BigInt);
				sqlcommandZ.Parameters.Add("@TypeOfAkte", SqlDbType.TinyInt);
				sqlcommandZ.Parameters.Add("@WorkstationName", SqlDbType.VarChar, 32);
				sqlcommandZ.Parameters.Add("@UserName", SqlDbType.VarChar, 32);
				sqlcommandZ.Parameters.Add("@SHA224Hash", SqlDbType.VarChar, 56);
				sqlcommandZ.Parameters.Add("@LastAction", SqlDbType.Char, 1);
				sqlcommandZ.Parameters.Add("@Tags", SqlDbType.VarChar, 512);
				sqlcommandZ.Parameters.Add("@Speicherklasse", SqlDbType.TinyInt);
				sqlcommandZ.Parameters.Add("@LastChangeDate", SqlDbType.DateTime);
				sqlcommandZ.Parameters["@AkteId"].Value = akteId;
				sqlcommandZ.Parameters["@Bezeichnung"].Value = bezeichnung;
				sqlcommandZ.Parameters["@Anmerkung"].Value = ((anmerkung == null) ? "" : anmerkung);
				sqlcommandZ.Parameters["@Anzahl_Docs"].Value = anzahlDocs;
				sqlcommandZ.Parameters["@Anzahl_Files"].Value = anzahlFiles;
				sqlcommandZ.Parameters["@DataSizeBytes"].Value = dataSizeBytes;
				sqlcommandZ.Parameters["@TypeOfAkte"].Value = typeOfAkte;
				sqlcommandZ.Parameters["@WorkstationName"].Value = workstationname;
				sqlcommandZ.Parameters["@UserName"].Value = username;
				sqlcommandZ.Parameters["@SHA224Hash"].Value = sha224Hash;
				sqlcommandZ.Parameters["@LastAction"].Value = lastAction;
				sqlcommandZ.Parameters["@Tags"].Value = tags;
				sqlcommandZ.Parameters["@Speicherklasse"].Value = speicherklasse;
				// Only lastChangeDate goes through the Tools parser here, so this method has no
				// dependency on the other date strings.
				sqlcommandZ.Parameters["@LastChangeDate"].Value = getLastChangeDate();
				sqlcommandZ.Prepare();
				sqlcommandZ.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: update() stamm..Akten():\n\n" + ex);
				throw;
			}
			finally
			{
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
		/// Builds a one-line description used for logging by insert. It prints lengths instead of
		/// contents for anmerkung and aesKey.
		/// </summary>
		public override string ToString()
		{
			try
			{
				// anmerkung is null-checked, but aesKey is not. A null aesKey makes Length throw,
				// and the catch below then returns the exception text instead of the description.
				return "Akte [akteId=" + akteId.ToString() + ", apoik=" + apoik.ToString() + ", bezeichnung=" + bezeichnung + ", anmerkung.Length=" + ((anmerkung == null) ? 0.ToString() : anmerkung.Length.ToString()) + ", typeOfAkte=" + typeOfAkte.ToString() + ", anzahlDocs=" + anzahlDocs.ToString() + ", anzahlFiles=" + anzahlFiles.ToString() + ", dataSizeBytes=" + dataSizeBytes.ToString() + ", createDate=" + createDate + ", egk=" + egk + ", transaktionsNr=" + transaktionsNr.ToString() + " imageId=" + imageId.ToString() + ", jjmm=" + jjmm.ToString() + ", pic=" + pic.ToString() + ", username=" + username + ", workstationname=" + workstationname + ", aesKey.length=" + aesKey.Length.ToString() + ", sha224Hash=" + sha224Hash + ", lastAction=" + lastAction + ", tags=" + tags + ", isTransComplete=" + isTransComplete.ToString() + ", speicherklasse=" + speicherklasse.ToString() + ", purgedate=" + purgedate + ", lastChangeDate=" + lastChangeDate + ", abrufcounter=" + abrufcounter.ToString() + ", lastabrufdate=" + lastabrufdate + "]";
			}
			catch (Exception ex)
			{
				// Any exception while formatting is turned into text, so ToString itself does not
				// throw.
				return "Exception bei Akte ToString(): " + ex;
			}
		}

		/// <summary>
		/// Gives the row lastAction "D" instead of removing it, so it stays retrievable with
		/// isWithDeleted.
		/// </summary>
		public static void SetDeleted(long akteId)
		{
			// Marks the row only. IsExisting and GetAkte still find it, the other lookups hide it
			// when isWithDeleted is false, and an unknown id updates no row without raising an
			// error.
			SqlConnection sqlconnZ = null;
			SqlCommand sqlcommandZ = null;
			try
			{
				sqlconnZ = DBWork.getConnectionForCatalogSTAMM();
				sqlcommandZ = sqlconnZ.CreateCommand();
				sqlconnZ.Open();
				// Only LastAction changes. LastChangeDate and every other column keep their
				// values.
				sqlcommandZ.CommandText = "UPDATE stamm..Akten SET LastAction = 'D' WHERE AkteId = @akteId";
				sqlcommandZ.Parameters.Add("@akteId", SqlDbType.BigInt);
				sqlcommandZ.Parameters["@akteId"].Value = akteId;
				sqlcommandZ.Prepare();
				sqlcommandZ.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error("Akte", "Exception bei Methode: SetDeleted():\n\n" + ex);
				throw;
			}
			finally
			{
				if (sqlconnZ != null)
				{
					sqlconnZ.Close();
					sqlconnZ.Dispose();
				}
			}
		}

		/// <summary>
		/// Converts bytes to mebibytes by dividing by 1024 twice and rounding to two decimals.
		/// </summary>
		public double getSizeInMB()
		{
			// For example, 1572864 bytes gives 1.5 and 1000000 bytes gives 0.953674... rounded to
			// 0.95. Math.Round uses banker's rounding at exact midpoints.
			return Math.Round(dataSizeBytes / 1024d / 1024d, 2);
		}
	}
}
