/*
 * Holds one scanned prescription image of an order (Auftrag) in memory, together with its review
 * and back-side state, and moves it to and from the apoabgleich Images table over ADO.NET. A new
 * scan is built with the short constructor, which derives the id from the order id and a running
 * number. The static Insert then writes every image of an order, encrypting the TIFF and the front
 * JPG with the order's 256-bit AES key. FromAuftrag and FromImageId read rows back and decrypt
 * them with the same key. Review fields change in memory through setters and reach the database
 * only through update(), while the static Update, SetArchived and UpdatePlausiValues methods write
 * single columns by id without an instance. Each method that issues SQL opens its own connection
 * and closes it in finally; errors are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	/// <summary>
	/// Identity rests on imageId alone: Equals and GetHashCode ignore every other field, so two
	/// instances loaded separately for the same row compare equal and collapse into one entry in
	/// hash-based collections.
	/// </summary>
	public class ImageApoAbgleich
	{
		public const int FKZ_BTM = 555; // Wert in DB 555 - wenn FKZ = 555 dann isBTM()
		public const int FKZ_MUSTER16 = 666;
		/// <summary>
		/// Compared with fkz by isPrivatRezept, just as FKZ_BTM is compared by isBTM; no validation
		/// ties fkz to these values.
		/// </summary>
		public const int FKZ_PRIVAT_REZEPT = 123;

		/// <summary>
		/// Packs order id and running number into one imageId. With auftragsId 42 and lfdNr 7 the
		/// id becomes 42 * 10000 + 7 = 420007, and getRezeptNr reads the last four digits back out.
		/// Running numbers must therefore stay below 10000 to keep ids unique and reversible.
		/// </summary>
		private const int FAKTOR = 10000;
		/// <summary>
		/// isUngeprueft, isUngeprueftMitHinweis, isGeprueftMitHinweis and isGeprueftOK each match a
		/// pair of these values. adjustCheckState only moves between 0 and 1 or between 8 and 9.
		/// </summary>
		public const short CHECKSTATE_UNGEPRUEFT = 0;  // Images.CheckState, 0=ungeprüft, 
		public const short CHECKSTATE_UNGEPRUEFT_MIT_VERMERK = 1;  // Images.CheckState, 1=ungeprüftMitVermerk, 
		public const short CHECKSTATE_GEPRUEFT_MIT_VERMERK = 8;  // Images.CheckState, 8=GeprüftMitVermerk 	plausiState = 1
		public const short CHECKSTATE_GEPRUEFT = 9;  // Images.CheckState, 9=GeprüftOK 			plausiState = 3
		public const short CHECKSTATE_GEPRUEFT_AUTO = 10;  // Images.CheckState, 10=GeprüftOK Automatisch		plausiState = 2
		public const short CHECKSTATE_GEPRUEFT_AUTO_MIT_VERMERK = 11;  // Images.CheckState, 11=GeprüftMitVermerk Automatisch
		public const short CHECKSTATE_UNGEPRUEFT_MANUELL = 12;  // Images.CheckState, 12=ungeprüft, 		plausiState = 4	| manuelle korrekt erfasste Rezepte
		public const short CHECKSTATE_UNGEPRUEFT_MANUELL_MIT_VERMERK = 13;  // Images.CheckState, 13=ungeprüftMitVermerk, 	plausiState = 5 | manuelle korrekt erfasste Rezepte mit Verweis

		/// <summary>
		/// HasBackSignatur counts 1 and 3 as present, and isBackSignaturChecked counts anything but
		/// 0 as checked, so 2 and 4 are checked but absent.
		/// </summary>
		public const byte BACK_SIGNATUR_KEINE_ERKENNUNG = 0;
		public const byte BACK_SIGNATUR_VORHANDEN = 1;
		public const byte BACK_SIGNATUR_NICHT_VORHANDEN = 2;
		public const byte BACK_SIGNATUR_MANUELL_BESTAETIGT = 3;
		public const byte BACK_SIGNATUR_MANUELL_GELOESCHT = 4;

		/// <summary>
		/// These follow the same scheme as the signature states: HasBackDatum accepts 1 and 3, and
		/// isBackDatumChecked rejects only 0.
		/// </summary>
		public const byte BACK_DATUM_KEINE_ERKENNUNG = 0;
		public const byte BACK_DATUM_VORHANDEN = 1;
		public const byte BACK_DATUM_NICHT_VORHANDEN = 2;
		public const byte BACK_DATUM_MANUELL_BESTAETIGT = 3;
		public const byte BACK_DATUM_MANUELL_GELOESCHT = 4;

		/// <summary>
		/// Primary key of the row and the only field used by Equals, GetHashCode and every by-id
		/// SQL statement.
		/// </summary>
		private long imageId;
		private int auftragsId;
		/// <summary>
		/// Plain TIFF bytes in memory. They are encrypted only while insert writes them and are
		/// decrypted again on load.
		/// </summary>
		private byte[] tiffImageData;
		private int muster16Id;

		private short typeOfRecognition;            // Apomat, manuell, Correktur...
		private DateTime createDate;
		private short checkState;                   // siehe CHECKSTATE_... Konstanten
		private string bemerkung;
		private bool isFiveRxDataAvailable;
		private string plausiText;                  // The final Text computed by plausib NOT used for dialog ...
													// for dialog use ...ListOfPlausiProblems()
		private short plausiState = 0;                  // 0=alles okay; 1=Verweis; 2=AutomatischOK; 3=Mustr16ErfOK; 4=Gesichtet
		private bool isUngesichtet = false;
		private int fkz = 0;                            // BTM = 555; Muster16 = 666
		private bool isArchived = false;
		/// <summary>
		/// Encrypted on insert like the TIFF, but only when non-empty; an empty or null array means
		/// the row gets a placeholder instead.
		/// </summary>
		private byte[] jpgByteData;
		/// <summary>
		/// Unlike both front images, this is written and read back without encryption.
		/// </summary>
		private byte[] jpgBackByteData;
		private byte backSignaturState;
		private byte backDatumState;
		/// <summary>
		/// The short constructor leaves the name fields null and geburtsdatum at default(DateTime).
		/// insert turns null names into empty strings and dates before 1800 into 1800-01-01.
		/// </summary>
		private string vorname;
		private string nachname;
		private DateTime geburtsdatum;
		public bool IsArchived	{
			get { return this.isArchived; }
			set { this.isArchived = value; }
		}
		/// <summary>
		/// Builds a freshly scanned image that is not yet in the database. The id is derived from
		/// order and running number, the check state starts as unchecked, the image counts as not
		/// yet viewed, and createDate is the local time of construction.
		/// </summary>
		public ImageApoAbgleich( int auftragsId, int lfdNr, byte[] tiffImageData, byte[] jpgByteData
		, int fkz, byte[] jpgBackByteData, byte backSignaturState, byte backDatumState ) {
			// The cast to long happens before the multiplication, so large order ids do not
			// overflow int arithmetic. For example, 300000 * 10000 would exceed int.MaxValue as an
			// int product.
			this.imageId = (long)auftragsId * FAKTOR + lfdNr;

			this.tiffImageData = tiffImageData;
			this.jpgByteData = jpgByteData;		//not encrypted

			this.auftragsId = auftragsId;
			this.fkz = fkz;

			this.jpgBackByteData = jpgBackByteData;
			this.backSignaturState = backSignaturState;
			this.backDatumState = backDatumState;

			this.muster16Id = 0;
			this.typeOfRecognition = 0;
			this.checkState = CHECKSTATE_UNGEPRUEFT;
			this.createDate = DateTime.Now;
			this.bemerkung = "";
			this.plausiText = "";
			this.plausiState = 0;
			this.isFiveRxDataAvailable = false;
			this.isUngesichtet = true;
		}

		/// <summary>
		/// Rebuilds an image from a complete database row and applies no defaults or checks.
		/// FromImageId and FromAuftrag pass already decrypted image bytes and empty arrays for
		/// absent JPGs.
		/// </summary>
		public ImageApoAbgleich(long imageId, int auftragsId, int muster16Id, byte[] tiffImageData, byte[] jpgByteData, DateTime createDate
		, short typeOfRecognition, short checkState, string bemerkung, bool isFiveRxDataAvailable, string plausiText
		, short plausiState, bool isUngesichtet, int fkz, bool isArchived, byte[] jpgBackByteData, byte backSignaturState
		, byte backDatumState, string vorname, string nachname, DateTime geburtsdatum ) {
			this.imageId = imageId;
			this.auftragsId = auftragsId;
			this.tiffImageData = tiffImageData;
			this.jpgByteData = jpgByteData;
			this.muster16Id = muster16Id;
			this.typeOfRecognition = typeOfRecognition;
			this.createDate = createDate;
			this.checkState = checkState;
			this.bemerkung = bemerkung;
			this.isFiveRxDataAvailable = isFiveRxDataAvailable;
			this.plausiText = plausiText;
			this.plausiState = plausiState;
			this.isUngesichtet = isUngesichtet;
			this.fkz = fkz;

			this.isArchived = isArchived;
			this.jpgBackByteData = jpgBackByteData;
			this.backSignaturState = backSignaturState;
			this.backDatumState = backDatumState;
			this.vorname = vorname;
			this.nachname = nachname;
			this.geburtsdatum = geburtsdatum;
		}
		/// <summary>
		/// Requires the exact runtime type, so an instance of a derived type never equals a base
		/// instance with the same id.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null || this.GetType() != obj.GetType()) {
				return false;
			}
			else {
				return this.imageId == ((ImageApoAbgleich)obj).imageId;
			}
		}
		public override int GetHashCode() {
			// unchecked(13 * 7) is the constant 91, so the hash is the id's hash plus a fixed
			// offset, which stays consistent with Equals.
			return unchecked(13 * 7) + this.imageId.GetHashCode();
		}
		public byte[] JpgBackByteData {
			set { this.jpgBackByteData = value; }
		}
		/// <summary>
		/// Null and zero length both mean that there is no front JPG. insert uses the same test to
		/// decide whether to encrypt and store one.
		/// </summary>
		public bool hasJPG()	{
			return this.jpgByteData != null && this.jpgByteData.Length != 0;
		}

		public int getBackSignaturState() {
			return this.backSignaturState;
		}

		public bool hasJPGBackside()	{
			return this.jpgBackByteData != null && this.jpgBackByteData.Length != 0;
		}
		public bool HasBackSignatur() {
			return ( this.backSignaturState == BACK_SIGNATUR_VORHANDEN || this.backSignaturState == BACK_SIGNATUR_MANUELL_BESTAETIGT );
		}
		/// <summary>
		/// Takes a state, not a flag: pass one of the BACK_SIGNATUR_ values. The byte is stored
		/// unchecked and only reaches the database through insert.
		/// </summary>
		public void setHasBackSignatur( byte hasBackSignatur ) {
			this.backSignaturState = hasBackSignatur;
		}
		public bool isBackSignaturChecked()	{
			return this.backSignaturState != BACK_SIGNATUR_KEINE_ERKENNUNG;
		}
		public int getBackDatumState() {
			return this.backDatumState;
		}
		public bool isBackDatumChecked() {
			return this.backDatumState != BACK_DATUM_KEINE_ERKENNUNG;
		}
		public bool HasBackDatum() {
			return ( this.backDatumState == BACK_DATUM_VORHANDEN || this.backDatumState == BACK_DATUM_MANUELL_BESTAETIGT );
		}
		/// <summary>
		/// Takes one of the BACK_DATUM_ values, stored unchecked just like setHasBackSignatur.
		/// </summary>
		public void setHasBackDatum( byte hasBackDatum ) {
			this.backDatumState = hasBackDatum;
		}
		public bool IsFiveRxDataAvailable {
			get { return this.isFiveRxDataAvailable; }
		}
		public long ImageId {
			get { return this.imageId; }
		}
		public int getAuftragsId() {
			return this.auftragsId;
		}
		public int getMuster16Id() {
			return this.muster16Id;
		}
		/// <summary>
		/// Returns the value just assigned, so the call can be used inside an expression.
		/// </summary>
		public int setMuster16Id( int muster16Id ) {
			return this.muster16Id = muster16Id;
		}
		public byte[] getTiffImageData() {
			return this.tiffImageData;
		}
		public byte[] getJPGByteData() {
			return this.jpgByteData;
		}
		/// <summary>
		/// Encodes the plain, unencrypted TIFF bytes.
		/// </summary>
		public string getTiffImageDataAsBase64() {
			return System.Convert.ToBase64String( this.tiffImageData );
		}
		/// <summary>
		/// The MemoryStream is left open because a Bitmap created from a stream needs that stream
		/// for the bitmap's lifetime. A null byte array makes the MemoryStream constructor throw.
		/// </summary>
		public Bitmap getTiffImageAsBitmap() {
			return new Bitmap( new MemoryStream( this.getTiffImageData() ) );
		}
		public Bitmap getJPGImageAsBitmap() {
			return new Bitmap( new MemoryStream( this.getJPGByteData() ) );
		}
		/// <summary>
		/// Call this only when hasJPGBackside is true: rows without a back side load with an empty
		/// array, which is not a valid image.
		/// </summary>
		public Bitmap getJPGBacksideImageAsBitmap() {
			return new Bitmap( new MemoryStream( this.jpgBackByteData ) );
		}
		/// <summary>
		/// Re-encodes the bitmap as TIFF and replaces the bytes in memory only. update() does not
		/// write image data, so the new bytes reach the database only through insert.
		/// </summary>
		public void setTiffImage( Bitmap bitmap ) {
			MemoryStream memStream = new MemoryStream();
			bitmap.Save( memStream, ImageFormat.Tiff );
			this.tiffImageData = memStream.ToArray();
		}
		public int getFKZ() {
			return this.fkz;
		}
		/// <summary>
		/// This is the length of the plain TIFF, not of the encrypted blob stored in DataSize.
		/// </summary>
		public int getSizeOfTiffImage() {
			return this.tiffImageData.Length;
		}
		public DateTime CreateDate {
			get { return this.createDate; }
			set { this.createDate = value; }
		}
		public short getTypeOfRecog() {
			return this.typeOfRecognition;
		}
		public void setTypeOfRecog( short typeOfRecog ) {
			this.typeOfRecognition = typeOfRecog;
		}
		/// <summary>
		/// Each of these tests compares typeOfRecognition with a single TypeOfRecognition constant.
		/// </summary>
		public bool isNochNichtErkannt() {
			return this.typeOfRecognition == TypeOfRecognition.NOCH_NICHT_ERKANNT;
		}
		public bool isErkennungNichtMoeglich() {
			return this.typeOfRecognition == TypeOfRecognition.ERKENNUNG_NICHT_MOEGLICH;
		}
		public bool isErkanntDurchRZ() {
			return this.typeOfRecognition == TypeOfRecognition.ERKANNT_DURCH_RZ;
		}
		public bool isErfassungDurchApotheke() {
			return this.typeOfRecognition == TypeOfRecognition.ERFASSUNG_DURCH_APO;
		}
		public bool isKorrekturDurchApotheke() {
			return this.typeOfRecognition == TypeOfRecognition.KORREKTUR_DURCH_APO;
		}
		public bool isBestaetigtDurchApotheke() {
			return this.typeOfRecognition == TypeOfRecognition.BESTAETIGT_DURCH_APO;
		}
		public bool isReset2Muster16Erfassung() {
			return this.typeOfRecognition == TypeOfRecognition.RESET_TO_M16_ERFASSUNG;
		}
		/// <summary>
		/// The manual-entry state 12 counts as unchecked here alongside 0. The automatic states 10
		/// and 11 count as checked in isGeprueftOK and isGeprueftMitHinweis.
		/// </summary>
		public bool isUngeprueft() {
			return this.checkState == CHECKSTATE_UNGEPRUEFT || this.checkState == CHECKSTATE_UNGEPRUEFT_MANUELL;
		}
		public bool isUngeprueftMitHinweis() {
			return this.checkState == CHECKSTATE_UNGEPRUEFT_MIT_VERMERK || this.checkState == CHECKSTATE_UNGEPRUEFT_MANUELL_MIT_VERMERK;
		}
		public bool isGeprueftMitHinweis() {
			return this.checkState == CHECKSTATE_GEPRUEFT_MIT_VERMERK || this.checkState == CHECKSTATE_GEPRUEFT_AUTO_MIT_VERMERK;
		}
		public bool isGeprueftOK() {
			return this.checkState == CHECKSTATE_GEPRUEFT || this.checkState == CHECKSTATE_GEPRUEFT_AUTO;
		}
		/// <summary>
		/// Setting the remark also switches the check state between its with-remark and
		/// without-remark variants. Assign only non-null strings, because hasBemerkung reads
		/// Length.
		/// </summary>
		public string Bemerkung {
			get { return this.bemerkung; }
			set {
				this.bemerkung = value;
				this.adjustCheckState();
			}
		}
		public string getPlausiText()	{
			return this.plausiText;
		}
		public short getPlausiState() {
			return this.plausiState;
		}
		/// <summary>
		/// Takes a byte although the field is a short, so only 0 to 255 can be set. The value
		/// reaches the database only through update().
		/// </summary>
		public void setPlausiState(byte plausiState) {
			this.plausiState = plausiState;
		}
		public bool isBTM() {
			return this.fkz == FKZ_BTM;
		}
		/// <summary>
		/// Wraps the stored value in a TypeOfRecognition object just to obtain its description
		/// text.
		/// </summary>
		public string getTypeOfRecognitionDescription()	{
			TypeOfRecognition typeOfRecognition = new TypeOfRecognition( this.typeOfRecognition );
			return typeOfRecognition.getDescription();
		}
		/// <summary>
		/// Only manual check states follow the remark. A state of 9 with a non-empty remark becomes
		/// 8, and 8 with an empty remark becomes 9; 0 and 1 switch the same way. The automatic
		/// states 10 and 11 and the manual-entry states 12 and 13 are left unchanged, so for them
		/// the remark can disagree with the state.
		/// </summary>
		private void adjustCheckState()
		{
			if( this.checkState == CHECKSTATE_GEPRUEFT_MIT_VERMERK || this.checkState == CHECKSTATE_GEPRUEFT )
			{
				this.checkState = this.hasBemerkung() ? CHECKSTATE_GEPRUEFT_MIT_VERMERK : CHECKSTATE_GEPRUEFT;
			}
			else if( this.checkState == CHECKSTATE_UNGEPRUEFT_MIT_VERMERK || this.checkState == CHECKSTATE_UNGEPRUEFT )
			{
				this.checkState = this.hasBemerkung() ? CHECKSTATE_UNGEPRUEFT_MIT_VERMERK : CHECKSTATE_UNGEPRUEFT;
			}
		}
		/// <summary>
		/// Any non-empty string counts, including whitespace only.
		/// </summary>
		public bool hasBemerkung() {
			return this.bemerkung.Length > 0;
		}
		/// <summary>
		/// Unlike Bemerkung, this setter stores the value as given without matching it to the
		/// remark. Setting the remark afterwards lets adjustCheckState correct it.
		/// </summary>
		public short CheckState {
			get { return this.checkState; }
			set { this.checkState = value; }
		}
		public bool IsUngesichtet {
			get { return this.isUngesichtet; }
			set { this.isUngesichtet = value; }
		}

		public string Vorname {
			get { return this.vorname; }
			set { this.vorname = value; }
		}
		public string Nachname {
			get { return this.nachname; }
			set { this.nachname = value; }
		}
		public DateTime Geburtsdatum {
			get { return this.geburtsdatum; }
			set { this.geburtsdatum = value; }
		}

		/// <summary>
		/// Inserts the order's images one by one, each on its own connection and without a
		/// transaction, so earlier rows already exist when a later one fails. The first failure
		/// stops the loop and calls Auftrag.DeleteAuftragAndAllImagesEtc to remove what was
		/// written. It then throws a new exception whose message carries the original error and, if
		/// the cleanup also failed, the cleanup error too.
		/// </summary>
		public static void Insert(Auftrag auftrag, IWin32Window owner) {
			try {
				foreach( ImageApoAbgleich image in auftrag.ListOfApoAbgleichImages.ListOfImages ) {
					image.insert( auftrag.getAESKey256Bit() );
				}
			}
			catch( Exception e ) {
				string msg = "Die gescannten Images konnten NICHT in der Datenbank gespeichert werden!\n" + e.ToString();
				try {
					Auftrag.DeleteAuftragAndAllImagesEtc(auftrag);
				}
				catch( Exception e2 )	{
					msg = msg + "Das Löschen der Images und des Auftrags ID: '" + auftrag.Id + "' ist NICHT möglich!\n" + e2.ToString();
				}
				// The original exception is not attached as inner exception; only its text
				// survives in the message.
				throw new Exception(msg);
			}
		}

		/// <summary>
		/// Writes one row with a positional INSERT, so the VALUES list must keep the table's column
		/// order; adding a column to the table means changing this statement.
		/// </summary>
		public void insert( byte[] aesKey256Bit ) {
			// Encryption runs before the try block, so a failure here propagates without logging
			// and before any connection is opened.
			EnCryptedAESData encryImage = new EnCryptedAESData( this.tiffImageData, aesKey256Bit );
			EnCryptedAESData encryJpgrImage = null;
			if( this.jpgByteData != null && this.jpgByteData.Length != 0 )	{
				encryJpgrImage = new EnCryptedAESData( this.jpgByteData, aesKey256Bit );
			}
			SqlConnection con = null;
			SqlCommand cmd = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				con.Open();
				cmd = con.CreateCommand();
				// Allows 90 seconds instead of ADO.NET's default of 30 for this single-row insert.
				cmd.CommandTimeout = 90;
				// PlausiText and PlausiState are fixed to '' and 0, and LastChangeDate to the
				// server time, so every new row starts without plausibility results whatever the
				// instance holds.
				cmd.CommandText =
				"INSERT INTO apoabgleich..Images VALUES (@imageId, @auftragsId, @muster16Id, @imageByteData, @dataSize, @createDate, @typeOfRecognition, @checkState, " +
				"@bemerkung, @isFiveRxDataAvailable, '', 0, getDate(), @isUngesichtet, @fkz, @isArchived, @JPGByteData, @JPGDataSize, @jpgBackByteData, @jpgBackDataSize, @hasBackSignatur, @hasBackDatum, @vorname, @nachname, @geburtsdatum)";
				cmd.Parameters.Add( "@imageId",                  System.Data.SqlDbType.BigInt     );
				cmd.Parameters.Add( "@auftragsId",               System.Data.SqlDbType.Int        );
				cmd.Parameters.Add( "@muster16Id",               System.Data.SqlDbType.Int        );
				// VarBinary sizes follow the actual blob lengths. For an absent JPG the size 1
				// matches the one-byte placeholder written below.
				cmd.Parameters.Add( "@imageByteData",            System.Data.SqlDbType.VarBinary, encryImage.length() );
				cmd.Parameters.Add( "@dataSize",                 System.Data.SqlDbType.Int        );
				cmd.Parameters.Add( "@JPGByteData",              System.Data.SqlDbType.VarBinary, encryJpgrImage != null ? encryJpgrImage.length() : 1 );
				cmd.Parameters.Add( "@JPGDataSize",              System.Data.SqlDbType.Int        );
				cmd.Parameters.Add( "@createDate",               System.Data.SqlDbType.DateTime   );
				cmd.Parameters.Add( "@typeOfRecognition",        System.Data.SqlDbType.TinyInt    );
				cmd.Parameters.Add( "@checkState",               System.Data.SqlDbType.TinyInt    );
				cmd.Parameters.Add( "@bemerkung",                System.Data.SqlDbType.VarChar, 500 );
				cmd.Parameters.Add( "@isFiveRxDataAvailable",    System.Data.SqlDbType.Bit        );
				cmd.Parameters.Add( "@isUngesichtet",            System.Data.SqlDbType.Bit        );
				cmd.Parameters.Add( "@fkz",                      System.Data.SqlDbType.Int        );
				cmd.Parameters.Add( "@isArchived",               System.Data.SqlDbType.Bit        );
				// This uses the plain back-side length, since that image is not encrypted.
				cmd.Parameters.Add( "@jpgBackByteData",          System.Data.SqlDbType.VarBinary, jpgBackByteData != null && jpgBackByteData.Length != 0 ? jpgBackByteData.Length : 1 );
				cmd.Parameters.Add( "@jpgBackDataSize",          System.Data.SqlDbType.Int        );
				cmd.Parameters.Add( "@hasBackSignatur",          System.Data.SqlDbType.TinyInt    );
				cmd.Parameters.Add( "@hasBackDatum",             System.Data.SqlDbType.TinyInt    );
				cmd.Parameters.Add( "@vorname",                  System.Data.SqlDbType.VarChar, 32  );
				cmd.Parameters.Add( "@nachname",                 System.Data.SqlDbType.VarChar, 32  );
				cmd.Parameters.Add( "@geburtsdatum",             System.Data.SqlDbType.DateTime     );


				cmd.Parameters["@imageId"].Value              = this.imageId;
				cmd.Parameters["@auftragsId"].Value           = this.auftragsId;
				cmd.Parameters["@muster16Id"].Value           = this.muster16Id;
				cmd.Parameters["@imageByteData"].Value        = encryImage.getEnCryptedData();
				cmd.Parameters["@dataSize"].Value             = encryImage.length();
				// An absent JPG is stored as a one-byte placeholder with JPGDataSize 0. Readers
				// decide by the size column, not by the blob, so the placeholder is never
				// decrypted.
				cmd.Parameters["@JPGByteData"].Value          = encryJpgrImage != null ? encryJpgrImage.getEnCryptedData() : new Byte[] { 0x10 };
				cmd.Parameters["@JPGDataSize"].Value          = encryJpgrImage != null ? encryJpgrImage.length() : 0;
				cmd.Parameters["@createDate"].Value           = this.CreateDate;
				cmd.Parameters["@typeOfRecognition"].Value    = this.typeOfRecognition;
				cmd.Parameters["@checkState"].Value           = this.CheckState;
				cmd.Parameters["@bemerkung"].Value            = this.Bemerkung;
				cmd.Parameters["@isFiveRxDataAvailable"].Value = this.isFiveRxDataAvailable;
				// Always true on insert regardless of isUngesichtet, so every new row starts as
				// not yet viewed.
				cmd.Parameters["@isUngesichtet"].Value        = true;
				cmd.Parameters["@fkz"].Value                  = this.fkz;
				cmd.Parameters["@isArchived"].Value           = this.isArchived;
				// The back-side JPG goes in unencrypted; when it is absent, the same placeholder
				// and size-0 convention as for the front JPG applies.
				cmd.Parameters["@jpgBackByteData"].Value      = this.jpgBackByteData != null && this.jpgBackByteData.Length != 0 ? this.jpgBackByteData : new Byte[] { 0x10 };
				cmd.Parameters["@jpgBackDataSize"].Value      = this.jpgBackByteData != null && this.jpgBackByteData.Length != 0 ? this.jpgBackByteData.Length : 0;
				cmd.Parameters["@hasBackSignatur"].Value      = this.backSignaturState;
				cmd.Parameters["@hasBackDatum"].Value         = this.backDatumState;
				// Null names become empty strings, because a parameter whose Value is null counts
				// as not supplied and makes the command fail.
				cmd.Parameters["@vorname"].Value              = this.vorname == null ? "" : this.vorname;
				cmd.Parameters["@nachname"].Value             = this.nachname == null ? "" : this.nachname;
				// SQL Server's datetime type starts in 1753, so default(DateTime) from the short
				// constructor (year 1) would be rejected. Any earlier date is therefore clamped to
				// 1800-01-01.
				if( this.geburtsdatum.CompareTo( new DateTime(1800,1,1) ) < 0 ) {
                        cmd.Parameters["@geburtsdatum"].Value = new DateTime(1800,1,1);
                    }
                else {
					cmd.Parameters["@geburtsdatum"].Value = this.geburtsdatum;
				}
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch( Exception err ) {
				// Logs with the exception object and rethrows with throw, which keeps the original
				// stack trace for the static Insert to report.
				Log.getInstance().error( this, "Fehler beim INSERT apoabgleich..Images.", err );
				throw;
			}
			finally {
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}
		/// <summary>
		/// Writes back only the review columns named in the statement, plus LastChangeDate. Image
		/// data, FKZ, the archive flag, back-side states and names stay as stored; FKZ, archive
		/// flag and names have their own static methods below.
		/// </summary>
		public void update() {
			SqlConnection con = null;
			SqlCommand cmd = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				cmd = con.CreateCommand();
				con.Open();
				cmd.CommandText =
				"UPDATE apoabgleich..Images SET " +
				"         Muster16Id        = @muster16Id " +
				"       , TypeOfRecognition = @typeOfRecognition " +
				"       , CheckState        = @checkState " +
				"       , Bemerkung         = @bemerkung " +
				"       , PlausiText        = @plausiText " +
				"       , PlausiState       = @plausiState " +
				"       , IsUngesichtet     = @isUngesichtet " +
				"       , LastChangeDate    = getDate() " +
				" WHERE ImageId = @imageId";
				cmd.Parameters.Add( "@imageId", System.Data.SqlDbType.BigInt   );
				cmd.Parameters.Add( "@muster16Id", System.Data.SqlDbType.Int   );
				cmd.Parameters.Add( "@typeOfRecognition", System.Data.SqlDbType.TinyInt );
				cmd.Parameters.Add( "@checkState", System.Data.SqlDbType.TinyInt );
				cmd.Parameters.Add( "@bemerkung", System.Data.SqlDbType.VarChar, 500     );
				cmd.Parameters.Add( "@plausiText", System.Data.SqlDbType.VarChar, 1600        );
				cmd.Parameters.Add( "@plausiState", System.Data.SqlDbType.TinyInt );
				cmd.Parameters.Add( "@isUngesichtet", System.Data.SqlDbType.Bit              );

				cmd.Parameters["@imageId"].Value = this.imageId;
				cmd.Parameters["@muster16Id"].Value = this.muster16Id;
				cmd.Parameters["@typeOfRecognition"].Value = this.typeOfRecognition;
				cmd.Parameters["@checkState"].Value = this.CheckState;
				cmd.Parameters["@bemerkung"].Value = this.Bemerkung;
				// Texts longer than 1600 characters are cut to their first 1599 so they fit the
				// 1600-wide parameter.
				cmd.Parameters["@plausiText"].Value = this.plausiText.Length > 1600 ? this.plausiText.Substring(0, 1599) : this.plausiText;
				cmd.Parameters["@plausiState"].Value = this.plausiState;
				// Unlike insert, this writes the instance's current flag, so clearing
				// IsUngesichtet and calling update marks the row as viewed.
				cmd.Parameters["@isUngesichtet"].Value = this.isUngesichtet;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch( Exception e ) {
				Log.getInstance().error( this, "Exception bei Methode: ImageApoAbgleich.update() von apoabgleich..Images:\n\n" + e.ToString() );
				throw;
			}
			finally {
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}

		/// <summary>
		/// Überrschreibt die vom DIVA gelesenen Daten. Verantwortlich: Apotheker
		/// </summary>
		/// <param name="imageId">Image (=Rezept) ID</param>
		public static void Update( long imageId, string vorname, string nachname, DateTime geburtsdatum  ) {
			SqlConnection con = null;
			SqlCommand cmd = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				cmd = con.CreateCommand();
				con.Open();
				// Writes only the three name columns by id, without loading the row. An instance
				// already in memory keeps its old names.
				cmd.CommandText =
				"UPDATE apoabgleich..Images SET " +
				"         Vorname        = @vorname " +
				"       , Nachname       = @nachname " +
				"       , Geburtsdatum   = @geburtsdatum " +
				"       , LastChangeDate = getDate() " +
				" WHERE ImageId = @imageId";
				cmd.Parameters.Add( "@vorname",         System.Data.SqlDbType.VarChar, 32    );
				cmd.Parameters.Add( "@nachname",        System.Data.SqlDbType.VarChar, 32    );
				// Sent as Date, so any time part of geburtsdatum is dropped here, whereas insert
				// sends a full DateTime.
				cmd.Parameters.Add( "@geburtsdatum",    System.Data.SqlDbType.Date           );
				cmd.Parameters.Add( "@imageId",         System.Data.SqlDbType.BigInt         );

				cmd.Parameters["@vorname"].Value        = vorname;
				cmd.Parameters["@nachname"].Value       = nachname;
				cmd.Parameters["@geburtsdatum"].Value   = geburtsdatum;
				cmd.Parameters["@imageId"].Value        = imageId;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch( Exception e ) {
				Log.getInstance().error( "ImageApoAbgleich", "Exception bei Methode: ImageApoAbgleich.Update(imageId, vorname, nachname geburtsdatum) :\n\n" + e.ToString() );
				throw;
			}
			finally {
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}

		/// <summary>
		/// Changes the form code of one row by id. Instances already loaded keep their old fkz, so
		/// isBTM and isPrivatRezept on them still reflect the value from load time.
		/// </summary>
		public static void Update(long imageId, int newFKZ) {
			SqlConnection con = null;
			SqlCommand cmd = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				cmd = con.CreateCommand();
				con.Open();
				cmd.CommandText =
					"UPDATE apoabgleich..Images SET FKZ = @fkz, LastChangeDate = getDate() " +
					" WHERE ImageId = @imageId";
				cmd.Parameters.Add("@fkz", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);

				cmd.Parameters["@fkz"].Value = newFKZ;
				cmd.Parameters["@imageId"].Value = imageId;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch (Exception e) {
				Log.getInstance().error("ImageApoAbgleich", "Exception bei Methode: ImageApoAbgleich.Update( imageId: " + imageId + ", newFKZ: " + newFKZ + ")\n\n", e);
				throw;
			}
			finally {
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}
		/// <summary>
		/// Unlike the other updates, this one leaves LastChangeDate unchanged.
		/// </summary>
		public static void SetArchived(long imageId, Boolean isArchived) {
			SqlConnection con = null;
			SqlCommand cmd = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				cmd = con.CreateCommand();
				con.Open();
				cmd.CommandText =
					"UPDATE apoabgleich..Images SET isArchived = @isArchived WHERE ImageId = @imageId";
				cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);
				cmd.Parameters.Add("@isArchived", System.Data.SqlDbType.Bit);
				cmd.Parameters["@imageId"].Value = imageId;
				cmd.Parameters["@isArchived"].Value = isArchived;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch (Exception e) {
				Log.getInstance().error("ImageApoAbgleich", "Exception bei Methode: SetArchived():\n\n" + e.ToString());
				throw;
			}
			finally {
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}

		/// <summary>
		/// Returns true when a row with this id existed and was changed, false when none matched.
		/// plausiKategorieId is stored in the PlausiState column.
		/// </summary>
		public static Boolean UpdatePlausiValues( long imageId, byte plausiKategorieId, string plausiText ) {
			SqlConnection con = null;
			SqlCommand cmd = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				cmd = con.CreateCommand();
				con.Open();
				cmd.CommandText =
				"UPDATE apoabgleich..Images SET " +
				"         PlausiText        = @plausiText " +
				"       , PlausiState       = @plausiState " +
				"       , LastChangeDate    = getDate() " +
				" WHERE ImageId = @imageId";
				cmd.Parameters.Add( "@imageId", System.Data.SqlDbType.BigInt  );
				cmd.Parameters.Add( "@plausiText", System.Data.SqlDbType.VarChar, 1600    );
				cmd.Parameters.Add( "@plausiState", System.Data.SqlDbType.TinyInt );

				cmd.Parameters["@imageId"].Value = imageId;
				// The same truncation as in update(): texts over 1600 characters keep their first
				// 1599.
				cmd.Parameters["@plausiText"].Value = plausiText.Length > 1600 ? plausiText.Substring(0, 1599) : plausiText;
				cmd.Parameters["@plausiState"].Value = plausiKategorieId;

				cmd.Prepare();
				return ( cmd.ExecuteNonQuery() > 0 );
			}
			catch( Exception e )
			{
				Log.getInstance().error( "ImageApoAgleich", "Exception bei Methode: UpdatePlausiValues() von apoabgleich..Images:\n\n" + e.ToString() );
				throw;
			}
			finally {
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}
		/// <summary>
		/// Loads and decrypts one row by id and returns null when no row has that id. The key must
		/// be the one the order used on insert, since the TIFF and the front JPG are decrypted with
		/// it.
		/// </summary>
		public static ImageApoAbgleich FromImageId( long imageId, byte[] aesKey256Bit ) {
			SqlConnection con = null;
			SqlCommand cmd = null;
			ImageApoAbgleich image = null;
			SqlDataReader dataReader = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				cmd = con.CreateCommand();
				con.Open();
				cmd.CommandText =
					"SELECT * FROM apoabgleich..Images WHERE ImageId = @imageId";
				cmd.Prepare();
				cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);
				cmd.Parameters["@imageId"].Value = imageId;
				dataReader = cmd.ExecuteReader();

				// Ordinals are looked up once before Read; SqlDataReader exposes the result schema
				// as soon as ExecuteReader returns.
				int i_auftragsId                 = dataReader.GetOrdinal("AuftragsId");
				int i_muster16Id                 = dataReader.GetOrdinal("Muster16Id");
				int i_imageByteData              = dataReader.GetOrdinal("ImageByteData");
				int i_dataSize                   = dataReader.GetOrdinal("DataSize");
				int i_JPGByteData                = dataReader.GetOrdinal("JPGByteData");
				int i_JPGDataSize                = dataReader.GetOrdinal("JPGDataSize");
				int i_createDate                 = dataReader.GetOrdinal("CreateDate");
				int i_TypeOfRecognition          = dataReader.GetOrdinal("TypeOfRecognition");
				int i_checkState                 = dataReader.GetOrdinal("CheckState");
				int i_bemerkung                  = dataReader.GetOrdinal("Bemerkung");
				int i_isFiveRxDataAvailable      = dataReader.GetOrdinal("IsFiveRxDataAvailable");
				int i_plausiText                 = dataReader.GetOrdinal("PlausiText");
				int i_plausiState                = dataReader.GetOrdinal("PlausiState");
				int i_isUngesichtet              = dataReader.GetOrdinal("IsUngesichtet");
				int i_fkz                        = dataReader.GetOrdinal("FKZ");
				int i_isArchived                 = dataReader.GetOrdinal("isArchived");
				int i_JPGBackByteData            = dataReader.GetOrdinal("JPGBackByteData");
				int i_JPGBackDataSize            = dataReader.GetOrdinal("JPGBackDataSize");
				int i_HasBackSignatur            = dataReader.GetOrdinal("HasBackSignatur");
				int i_HasBackDatum               = dataReader.GetOrdinal("HasBackDatum");
				int i_vorname                    = dataReader.GetOrdinal("Vorname");
				int i_nachname                   = dataReader.GetOrdinal("Nachname");
				int i_geburtsdatum               = dataReader.GetOrdinal("Geburtsdatum");

				if( dataReader.Read() ) { // we have only one entry
					// DataSize holds the encrypted length written by insert, so exactly that many
					// bytes are copied out of the blob before decryption.
					int    dataSize                  = dataReader.GetInt32(i_dataSize);
					byte[] encryptedTiffImageData    = new byte[dataSize];
					dataReader.GetBytes(i_imageByteData, 0, encryptedTiffImageData, 0, dataSize);
					DeCryptedAESData deCryAESDataTiff  = new DeCryptedAESData(encryptedTiffImageData, aesKey256Bit);

					DeCryptedAESData deCryAESDataJpg = null;
					int jpgDataSize				= dataReader.GetInt32(i_JPGDataSize);
					// A JPGDataSize of 0 marks the placeholder written for a missing JPG, which is
					// skipped; the constructor then gets an empty array.
					if( jpgDataSize > 0 ) {
						byte[] encryptedJpgImageData = new byte[jpgDataSize];
						dataReader.GetBytes( i_JPGByteData, 0, encryptedJpgImageData, 0, jpgDataSize );
						deCryAESDataJpg = new DeCryptedAESData( encryptedJpgImageData, aesKey256Bit );
					}

					int jpgBackDataSize			    = dataReader.GetInt32(i_JPGBackDataSize);
					// The back side is copied raw and not decrypted, matching how insert stores
					// it.
					byte[] jpgBackByteData          = new byte[jpgBackDataSize];
					if( jpgBackDataSize > 0 ) {
						dataReader.GetBytes( i_JPGBackByteData, 0, jpgBackByteData, 0, jpgBackDataSize );
					}

					// Bemerkung and PlausiText are checked for NULL and default to empty strings,
					// which keeps hasBemerkung and the truncation in update usable.
					image = new ImageApoAbgleich(	imageId,
													dataReader.GetInt32(i_auftragsId),
													dataReader.GetInt32(i_muster16Id),
													deCryAESDataTiff.getDeCryptedData(),
													jpgDataSize > 0 ? deCryAESDataJpg.getDeCryptedData() : new Byte[0],
													dataReader.GetDateTime(i_createDate),
													dataReader.GetByte(i_TypeOfRecognition),
													dataReader.GetByte(i_checkState),
													dataReader.IsDBNull(i_bemerkung) ? "" : dataReader.GetString(i_bemerkung),
													dataReader.GetBoolean(i_isFiveRxDataAvailable),
													dataReader.IsDBNull(i_plausiText) ? "" : dataReader.GetString(i_plausiText),
													dataReader.GetByte(i_plausiState),
													dataReader.GetBoolean(i_isUngesichtet),
													dataReader.GetInt32(i_fkz),
													dataReader.GetBoolean(i_isArchived),
													jpgBackDataSize > 0 ? jpgBackByteData : new Byte[0],
													dataReader.GetByte(i_HasBackSignatur),
													dataReader.GetByte(i_HasBackDatum),
													dataReader.GetString(i_vorname),
													dataReader.GetString(i_nachname),
													dataReader.GetDateTime(i_geburtsdatum));
				}
				return image;
			}
			catch( Exception e ) {
				Log.getInstance().error( "ImageApoAbgleich", "Exception bei Methode: FromImageId():\n\n" + e.ToString() );
				throw;
			}
			finally {
                // The reader is closed before its connection, because a SqlDataReader needs its
                // open connection.
                if( dataReader != null ) {
                    dataReader.Close();
                    dataReader.Dispose();
                }
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}
		/// <summary>
		/// Loads every image of the order with one query and decrypts each one with the order's
		/// key. An order without images yields an empty list, not null.
		/// </summary>
		public static ListOfApoAbgleichImages FromAuftrag( Auftrag auftrag ) {
			SqlConnection con = null;
			List<ImageApoAbgleich> list = new List<ImageApoAbgleich>();
			SqlDataReader dataReader = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				SqlCommand cmd = con.CreateCommand();
                // Allows 240 seconds, since the single result carries the blobs of all images of
                // the order.
                cmd.CommandTimeout = 240;
				con.Open();
				// IsNull in the SELECT turns NULL remarks and plausi texts into '', which is why
				// GetString below needs no NULL check for those two columns.
				cmd.CommandText =
					"SELECT ImageId, Muster16Id, ImageByteData, DataSize, CreateDate, TypeOfRecognition, CheckState, IsNull(Bemerkung, '') AS Bemerkung, IsFiveRxDataAvailable, IsNull(PlausiText, '') AS PlausiText, PlausiState, IsUngesichtet, FKZ, isArchived, JPGDataSize, JPGByteData, JPGBackByteData, JPGBackDataSize, HasBackSignatur, HasBackDatum, Vorname ,Nachname, Geburtsdatum FROM apoabgleich..Images WHERE AuftragsId = @auftragsId";
				cmd.Prepare();
				cmd.Parameters.Add("@auftragsId", System.Data.SqlDbType.Int);
				cmd.Parameters["@auftragsId"].Value = auftrag.Id;
				dataReader = cmd.ExecuteReader();

				// first read the column indexes:
				int i_imageId                 = dataReader.GetOrdinal("ImageId");
				int i_muster16Id              = dataReader.GetOrdinal("Muster16Id");
				int i_imageByteData           = dataReader.GetOrdinal("ImageByteData");
				int i_dataSize                = dataReader.GetOrdinal("DataSize");
				int i_JPGByteData             = dataReader.GetOrdinal("JPGByteData");
				int i_JPGDataSize             = dataReader.GetOrdinal("JPGDataSize");
				int i_createDate              = dataReader.GetOrdinal("CreateDate");
				int i_TypeOfRecognition       = dataReader.GetOrdinal("TypeOfRecognition");
				int i_checkState              = dataReader.GetOrdinal("CheckState");
				int i_bemerkung               = dataReader.GetOrdinal("Bemerkung");
				int i_isFiveRxDataAvailable   = dataReader.GetOrdinal("IsFiveRxDataAvailable");
				int i_plausiText              = dataReader.GetOrdinal("PlausiText");
				int i_plausiState             = dataReader.GetOrdinal("PlausiState");
				int i_isUngesichtet           = dataReader.GetOrdinal("IsUngesichtet");
				int i_fkz                     = dataReader.GetOrdinal("FKZ");
				int i_isArchived              = dataReader.GetOrdinal("isArchived");
				int i_JPGBackByteData         = dataReader.GetOrdinal("JPGBackByteData");
				int i_JPGBackDataSize         = dataReader.GetOrdinal("JPGBackDataSize");
				int i_HasBackSignatur         = dataReader.GetOrdinal("HasBackSignatur");
				int i_HasBackDatum            = dataReader.GetOrdinal("HasBackDatum");
				int i_Vorname                 = dataReader.GetOrdinal("Vorname");
				int i_Nachname                = dataReader.GetOrdinal("Nachname");
				int i_Geburtsdatum            = dataReader.GetOrdinal("Geburtsdatum");

				while( dataReader.Read() ) {
					int    dataSize                  = dataReader.GetInt32(i_dataSize);
					byte[] encryptedTiffImageData    = new byte[dataSize];
					dataReader.GetBytes(i_imageByteData, 0, encryptedTiffImageData, 0, dataSize);
					// The key is fetched from the order for each row and each image rather than
					// once before the loop.
					DeCryptedAESData deCryAESDataTiff  = new DeCryptedAESData(encryptedTiffImageData, auftrag.getAESKey256Bit());

					DeCryptedAESData deCryAESDataJpg = null;
					int jpgDataSize				= dataReader.GetInt32(i_JPGDataSize);
					if( jpgDataSize > 0 ) {
						byte[] encryptedJpgImageData = new byte[jpgDataSize];
						dataReader.GetBytes( i_JPGByteData, 0, encryptedJpgImageData, 0, jpgDataSize );
						deCryAESDataJpg = new DeCryptedAESData( encryptedJpgImageData, auftrag.getAESKey256Bit() );
					}

					int jpgBackDataSize			  = dataReader.GetInt32(i_JPGBackDataSize);
					byte[] jpgBackByteData          = new byte[jpgBackDataSize];
					if( jpgBackDataSize > 0 ) {
						dataReader.GetBytes( i_JPGBackByteData, 0, jpgBackByteData, 0, jpgBackDataSize );
					}

					// The order id comes from the passed order instead of the row, so AuftragsId
					// does not need to be selected.
					ImageApoAbgleich image = new ImageApoAbgleich(	dataReader.GetInt64 ( i_imageId ),
																	auftrag.Id,
																	dataReader.GetInt32 ( i_muster16Id ),
																	deCryAESDataTiff.getDeCryptedData(),
																	jpgDataSize > 0 ? deCryAESDataJpg.getDeCryptedData() : new Byte[0],
																	dataReader.GetDateTime( i_createDate ),
																	dataReader.GetByte ( i_TypeOfRecognition ),
																	dataReader.GetByte ( i_checkState ),
																	dataReader.GetString ( i_bemerkung ),
																	dataReader.GetBoolean ( i_isFiveRxDataAvailable ),
																	dataReader.GetString ( i_plausiText ),
																	dataReader.GetByte ( i_plausiState ),
																	dataReader.GetBoolean ( i_isUngesichtet ),
																	dataReader.GetInt32 ( i_fkz ),
																	dataReader.GetBoolean ( i_isArchived ),
																	jpgBackDataSize > 0 ? jpgBackByteData : new Byte[0],
																	dataReader.GetByte ( i_HasBackSignatur ),
																	dataReader.GetByte ( i_HasBackDatum ),
																	dataReader.GetString( i_Vorname ),
																	dataReader.GetString( i_Nachname ),
																	dataReader.GetDateTime( i_Geburtsdatum ));
					list.Add( image );
				}
				return new ListOfApoAbgleichImages( list );
			}
			catch( Exception e ) {
				Log.getInstance().error( "ImageApoAbgleich", "Exception bei Methode: FromAuftrag():\n\n" + e.ToString() );
				throw;
			}
			finally {
                if( dataReader != null ) {
                    dataReader.Close();
                    dataReader.Dispose();
                }
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}
		/// <summary>
		/// Returns true when a row was removed, false when no row had this id.
		/// </summary>
		public static Boolean Delete( long imageId ) {
			SqlConnection con = null;
			SqlCommand cmd = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				cmd = con.CreateCommand();
				con.Open();
				cmd.CommandText =	"DELETE FROM apoabgleich..Images WHERE ImageId = @imageId";
				cmd.Parameters.Add( "@imageId", System.Data.SqlDbType.BigInt );
				cmd.Parameters["@imageId"].Value = imageId;
				cmd.Prepare();

				return ( cmd.ExecuteNonQuery() > 0 );
			}
			catch( Exception e ) {
				Log.getInstance().error( "ImageApoAbgleich", "Exception bei Methode: Delete():\n\n" + e.ToString() );
				throw;
			}
			finally {
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}
		/// <summary>
		/// Logs the id and the configured user's name before deleting, so the log records the
		/// attempt even if the DELETE then fails. Unlike the static Delete, it does not report
		/// whether a row matched.
		/// </summary>
		public void delete() {
			SqlConnection con = null;
			SqlCommand cmd = null;
			try {
				Log.getInstance().info(this, "Image-Id: " + imageId + " wird geloescht von Benutzer: '" + Konfiguration.getBenutzer().BenutzerName + "'");
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				cmd = con.CreateCommand();
				con.Open();
				cmd.CommandText =
					"DELETE FROM apoabgleich..Images WHERE ImageId = @imageId\n";
				cmd.Parameters.Add( "@imageId", System.Data.SqlDbType.BigInt );
				cmd.Parameters["@imageId"].Value = this.ImageId;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch(Exception e) {
				Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + e.ToString() );
				throw;
			}
			finally {
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}
		/// <summary>
		/// Counts the order's rows still marked as not viewed whose PlausiState is 1, 2 or 4. The
		/// table is named without the apoabgleich.. prefix, so it resolves in the connection's
		/// default database.
		/// </summary>
		public static int getAnzahlUngesichtet( int auftragsId ) {
			SqlConnection con = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				con.Open();
				SqlCommand cmd = con.CreateCommand();
				cmd.CommandText =
					"SELECT COUNT(*) AS Anzahl " +
					"FROM Images " +
					"WHERE AuftragsId = @auftragsId " +
					"AND PlausiState IN (1, 2, 4) " +
					"AND IsUngesichtet = 1";
				cmd.Parameters.Add( "@auftragsId", System.Data.SqlDbType.Int );
				cmd.Parameters["@auftragsId"].Value = auftragsId;
				cmd.Prepare();
				// COUNT(*) always returns one row, so ExecuteScalar yields a number even when
				// nothing matches, giving 0.
				return Convert.ToInt32( cmd.ExecuteScalar() );
			}
			catch( Exception e )
			{
				Log.getInstance().error( "Apotheke", "Fehler bei Methode getAnzahlUngesichtet() für AuftragsId:  " + auftragsId, e );
				throw;
			}
			finally {
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}

		/// <summary>
		/// Uses the unprefixed table name like getAnzahlUngesichtet and returns true for any count
		/// above zero.
		/// </summary>
		public static bool IsExisting( long imageId )
		{
			SqlConnection con = null;
			try {
				con = DBWork.getConnectionForCatalogAPOABGLEICH();
				con.Open();
				SqlCommand cmd = con.CreateCommand();
				cmd.CommandText =
					"SELECT COUNT(*) AS Anzahl " +
					"FROM Images " +
					"WHERE ImageId = @imageId";
				cmd.Parameters.Add( "@imageId", System.Data.SqlDbType.BigInt );
				cmd.Parameters["@imageId"].Value = imageId;
				cmd.Prepare();
				return Convert.ToInt32( cmd.ExecuteScalar() ) > 0;
			}
			catch( Exception e )
			{
				Log.getInstance().error( "ImageApoAbgleich", "Fehler bei Methode IsExisting() für Image-Id:  " + imageId, e );
				throw;
			}
			finally {
			    if( con != null ) {
			        con.Close();
			        con.Dispose();
			    }
			}
		}
		/// <summary>
		/// Costs a full database round trip just like IsExisting, since it simply negates that
		/// result.
		/// </summary>
		public static bool IsNotExisting( long imageId )
		{
			return !IsExisting( imageId );
		}
		/// <summary>
		/// Both present gives a confirmation text, and exactly one present names the missing one.
		/// Neither present, including undetected states 0 and 2, gives an empty string.
		/// </summary>
		public string getBacksideStateAsText() {
			if( HasBackDatum() && HasBackSignatur() ) {
				return "Datum && Unterschrift auf Rückseite vorhanden.";
			}
			else if( HasBackDatum() && !HasBackSignatur() ) {
				return "Rückseite: Unterschrift fehlt!";
			}
			else if( !HasBackDatum() && HasBackSignatur() ) {
				return "Rückseite: Datum fehlt!";
			}
			else {
				return "";
			}
		}
		/// <summary>
		/// Red only when exactly one of date and signature is present; both present or both absent
		/// give green.
		/// </summary>
		public Color getColorForBacksideInfo() {
			if( HasBackDatum() && !HasBackSignatur() ) {
				return Color.Red;
			}
			else if( !HasBackDatum() && HasBackSignatur() ) {
				return Color.Red;
			}
			else {
				return Color.Green;
			}
		}

		/// <summary>
		/// Die Rückseite wird als unvollständig angesehen, wenn Datum oder Unterschrift nicht auf der Rückseite vorhanden ist
		/// </summary>
		public bool isDatumUnterschriftAufRueckseiteUnvollstaendig() {
			// Unlike the text and color methods, neither present counts as incomplete here. For
			// example, both states 0 give true here but an empty text and green there.
			if( !HasBackDatum() || !HasBackSignatur() ) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Liefert die Nummer des Rezeptes im Auftrag anhand der Image-Id
		/// </summary>
		public int getRezeptNr() {
			// Die Image-Id enthaelt die Laufende Nummer im Auftrag zuletzt. Ziehe letztes 4 Stellen raus:
			string imageId = this.imageId.ToString() ?? "";
			// Takes the last four decimal digits of the id: 420007 gives "0007" and so 7. The id
			// always has at least four digits when auftragsId is 1 or more, since the id is then
			// at least 10000.
			return Convert.ToInt32( imageId.Substring( imageId.Length - 4 ) );
		}

		public bool isPrivatRezept() {
			// Compares only fkz, so a prescription counts as private only when its form code
			// equals FKZ_PRIVAT_REZEPT.
			return this.fkz == FKZ_PRIVAT_REZEPT;
		}
	}
}
