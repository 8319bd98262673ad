/*
 * Holds one physician master record and all database access for the Stamm..Arzt table, each
 * operation opening its own connection from DBWork and closing it in a finally block. Failures are
 * logged and rethrown, and some writes show a warning box when no row changed. Two in-memory
 * stores sit beside the table: five lazily filled autocomplete collections for the entry form, and
 * a dictionary of reduced ArztSatz records keyed by ArztNr that must be filled by fillArztCache
 * and kept current through updateArztCache. Editing conflicts are handled by writing a timestamp
 * into BearbeitetAm and a user id into BearbeitetVon: isLockRecordFirst takes the lock,
 * isLockRecordContinue refreshes it and isUnLockRecord writes the given values back.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Objects {
	/// <summary>
	/// Arzt-Stammsatz mit Datenbankzugriff, Sperrverwaltung und Zwischenspeicher.
	/// </summary>
	public class Arzt {
		/// <summary>
		/// Reduced copy of a physician row (number, name, address, birthday) kept in arztCacheDIC;
		/// unlike Arzt its properties are settable, so updateArztCache can change an entry in
		/// place.
		/// </summary>
		public class ArztSatz {
			public ArztSatz(string arztNr, string titel, string vorname, string nachname, string strasse, string plz,
				string ort, DateTime geburtstag) {
				ArztNr = arztNr;
				Titel = titel;
				Vorname = vorname;
				Nachname = nachname;
				Strasse = strasse;
				Plz = plz;
				Ort = ort;
				Geburtstag = geburtstag;
			}

			public string ArztNr {
				get;
				set;
			}

			public string Titel {
				get;
				set;
			}

			public string Vorname {
				get;
				set;
			}

			public string Nachname {
				get;
				set;
			}

			public string Strasse {
				get;
				set;
			}

			public string Plz {
				get;
				set;
			}

			public string Ort {
				get;
				set;
			}

			public DateTime Geburtstag {
				get;
				set;
			}
		}

		/// <summary>
		/// Values for the Sex field, which is written as a TinyInt parameter.
		/// </summary>
		public const byte SEX_UNBENANNT = 0;			// unbenannt
		public const byte SEX_FRAU = 1;					// weiblich
		public const byte SEX_MANN = 2;					// männlich
		private const string NL = "\n";					// Newline
		/// <summary>
		/// Mode codes passed to doInsertUpdateArzt; they select the INSERT or UPDATE statement
		/// text.
		/// </summary>
		public const int MODE_INSERT = 1;				// SaveMode insert
		public const int MODE_UPDATE = 2;				// SaveMode update

		#region member
		/// <summary>
		/// All string fields start as empty strings, and getStempel and updateAutoCompleteDaten
		/// read their Length, so the constructor should not be given null strings.
		/// </summary>
		private string arztNr = "";						// Ärztenummer
		private Byte sex = 0;							// Geschlecht
		private string titel = "";						// akademischer Grad oder Berufsbezeichnung
		private string vorname = "";					// Vorname des Arztes
		private string nachname = "";					// Nachname des Arztes
		private string strasse = "";					// Straße
		private string plz = "";						// Postleitzahl
		private string ort = "";						// Ort/Gemeinde
		private string telefon = "";					// Telefonnummer
		private string fax = "";						// Telefaxnummer
		private string eMail = "";						// eMail-Adresse
		/// <summary>
		/// An unset DateTime here is DateTime.MinValue, which lies below SqlDateTime.MinValue, so
		/// doInsertUpdateArzt writes it as SQL NULL.
		/// </summary>
		private DateTime geburtstag;					// Geburtstag
		private string anspNachname = "";				// Name des Arztbriefempfängers
		private string anspVorname = "";				// Vorname des Arztbriefempfängers
		private string anspTelefon = "";				// Telefonnummer des Arztbriefempfängers
		private string bemerkung = "";					// Bemerkungstext
		private string fachgebiet = "";					// Fachgebietstext des Arztes
		/// <summary>
		/// AngelegtAm and BearbeitetAm follow the same rule as Geburtstag: values at or below
		/// SqlDateTime.MinValue are saved as NULL.
		/// </summary>
		private DateTime angelegtAm;					// Erstellungszeitpunkt
		private int angelegtVon;						// User, der den Zeitstempel 'AngelegtAm' erzeugt hat
		private DateTime bearbeitetAm;					// Bearbeitungszeitpunkt
		private int bearbeitetVon;						// User, der den Zeitstempel 'BearbeitetAm' erzeugt hat
		#endregion

		/// <summary>
		/// Copies every value without checks; instances are not changed after construction, because
		/// every property has only a getter.
		/// </summary>
		public Arzt(string arztNr, byte sex, string titel, string vorname, string nachname, string strasse, string plz, 
				string ort, string telefon, string fax, string eMail, DateTime geburtstag, string anspNachname,
				string anspVorname, string anspTelefon, string bemerkung, string fachgebiet, DateTime angelegtAm,
				int angelegtVon, DateTime bearbeitetAm, int bearbeitetVon) {
			this.arztNr = arztNr;
			this.sex = sex;
			this.titel = titel;
			this.vorname = vorname;
			this.nachname = nachname;
			this.strasse = strasse;
			this.plz = plz;
			this.ort = ort;
			this.telefon = telefon;
			this.fax = fax;
			this.eMail = eMail;
			this.geburtstag = geburtstag;
			this.anspNachname = anspNachname;
			this.anspVorname = anspVorname;
			this.anspTelefon = anspTelefon;
			this.bemerkung = bemerkung;
			this.fachgebiet = fachgebiet;
			this.angelegtAm = angelegtAm;
			this.angelegtVon = angelegtVon;
			this.bearbeitetAm = bearbeitetAm;
			this.bearbeitetVon = bearbeitetVon;
		}

		// Properties
		public string ArztNr {
			get {
				return (this.arztNr);
			}
		}

		public byte Sex {
			get {
				return (this.sex);
			}
		}

		public string Titel {
			get {
				return (this.titel);
			}
		}

		public string Vorname {
			get {
				return (this.vorname);
			}
		}

		public string Nachname {
			get {
				return (this.nachname);
			}
		}

		public string Strasse {
			get {
				return (this.strasse);
			}
		}

		public string Plz {
			get {
				return (this.plz);
			}
		}

		public string Ort {
			get {
				return (this.ort);
			}
		}

		public string Telefon {
			get {
				return (this.telefon);
			}
		}

		public string Fax {
			get {
				return (this.fax);
			}
		}

		public string EMail {
			get {
				return (this.eMail);
			}
		}

		public DateTime Geburtstag {
			get {
				return (this.geburtstag);
			}
		}

		public string AnspNachname {
			get {
				return (this.anspNachname);
			}
		}

		public string AnspVorname {
			get {
				return (this.anspVorname);
			}
		}

		public string AnspTelefon {
			get {
				return (this.anspTelefon);
			}
		}

		public string Bemerkung {
			get {
				return (this.bemerkung);
			}
		}

		public string Fachgebiet {
			get {
				return (this.fachgebiet);
			}
		}

		public DateTime AngelegtAm {
			get {
				return (this.angelegtAm);
			}
		}

		public int AngelegtVon {
			get {
				return (this.angelegtVon);
			}
		}

		public DateTime BearbeitetAm {
			get {
				return (this.bearbeitetAm);
			}
		}

		public int BearbeitetVon {
			get {
				return (this.bearbeitetVon);
			}
		}

		/// <summary>
		/// Liefert eine String¬Repräsentation des Arzt¬Objektes.
		/// </summary>
		/// <returns>String</returns>
		public override string ToString() {
			// Trim applies only to the name part in the parentheses; the place part is appended
			// after it and is not trimmed.
			return (this.nachname + " " +
				Tools.IIFString(string.IsNullOrEmpty(this.vorname), "", ", " + this.vorname)).Trim() +
				Tools.IIFString(string.IsNullOrEmpty(this.ort), "", ", " + this.ort);
		}

		// Autocomplete
		private static AutoCompleteStringCollection	autoCompleteTitel;			// Wertevorrat für Titel
		/// <summary>
		/// All five collections are created together by fillAutoCompleteDaten, so when one is
		/// non-null all of them are.
		/// </summary>
		private static AutoCompleteStringCollection	autoCompleteNachname;		// Wertevorrat für Nachname
		private static AutoCompleteStringCollection	autoCompleteVorname;		// Wertevorrat für Vorname
		private static AutoCompleteStringCollection	autoCompleteStrasse;		// Wertevorrat für Strasse
		private static AutoCompleteStringCollection autoCompleteOrt;			// Wertevorrat für Ort

		/// <summary>
		/// Ermittelt Autocomple-String-Collection für Titel
		/// </summary>
		/// <returns></returns>
		public static AutoCompleteStringCollection getAutoCompleteTitel() {
			// Lazy load: the first getter call whose field is null runs one query that fills all
			// five collections. Because the fields are assigned before that query runs, a failed
			// query leaves them non-null, and later getters do not query again.
			if (autoCompleteTitel == null) {
				fillAutoCompleteDaten();
			}
			return autoCompleteTitel;
		}

		/// <summary>
		/// Ermittelt Autocomple-String-Collection für Nachname
		/// </summary>
		/// <returns></returns>
		public static AutoCompleteStringCollection getAutoCompleteNachname() {
			if (autoCompleteNachname == null) {
				fillAutoCompleteDaten();
			}
			return autoCompleteNachname;
		}

		/// <summary>
		/// Ermittelt Autocomple-String-Collection für Vorname
		/// </summary>
		/// <returns></returns>
		public static AutoCompleteStringCollection getAutoCompleteVorname() {
			if (autoCompleteVorname == null) {
				fillAutoCompleteDaten();
			}
			return autoCompleteVorname;
		}

		/// <summary>
		/// Ermittelt Autocomple-String-Collection für Strasse
		/// </summary>
		/// <returns></returns>
		public static AutoCompleteStringCollection getAutoCompleteStrasse() {
			if (autoCompleteStrasse == null) {
				fillAutoCompleteDaten();
			}
			return autoCompleteStrasse;
		}

		/// <summary>
		/// Ermittelt Autocomple-String-Collection für Ort
		/// </summary>
		/// <returns></returns>
		public static AutoCompleteStringCollection getAutoCompleteOrt() {
			if (autoCompleteOrt == null) {
				fillAutoCompleteDaten();
			}
			return autoCompleteOrt;
		}

		/// <summary>
		/// Ermittelt die im Ärzte Catalog gespeicherten Titel, Vornamen, Ort und Strassen und stellt
		/// diese als AutoCompleteStringCollection zur Eingabe zur Verfügung.
		/// </summary>
		private static void fillAutoCompleteDaten() {
			// Reads Titel, Vorname, Nachname, Strasse and Ort from every row and collects each
			// distinct non-empty value. Streets are shortened to the street name first, so the
			// list offers names without house numbers.
			SqlConnection sqlConn = null;
			SqlDataReader sdr = null;
			// Clearing empties the old instances for anyone who still holds them; the fields are
			// then pointed at new instances below, which such holders do not see.
			if (autoCompleteTitel != null) {
				autoCompleteTitel.Clear();
			}
			if (autoCompleteNachname != null) {
				autoCompleteNachname.Clear();
			}
			if (autoCompleteVorname != null) {
				autoCompleteVorname.Clear();
			}
			if (autoCompleteStrasse != null) {
				autoCompleteStrasse.Clear();
			}
			if (autoCompleteOrt != null) {
				autoCompleteOrt.Clear();
			}
			autoCompleteTitel = new AutoCompleteStringCollection();
			autoCompleteNachname = new AutoCompleteStringCollection();
			autoCompleteVorname = new AutoCompleteStringCollection();
			autoCompleteStrasse = new AutoCompleteStringCollection();
			autoCompleteOrt = new AutoCompleteStringCollection();
			try {
				// The connection comes from DBWork for the STAMM catalog; every database method in
				// this class gets one the same way and disposes it in its finally block.
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlComm = sqlConn.CreateCommand();
				sqlConn.Open();
				sqlComm.CommandText = "SELECT" + NL +
					"   Titel" + NL +
					" , Vorname" + NL +
					" , Nachname" + NL +
					" , Strasse" + NL +
					" , Plz" + NL +
					" , Ort" + NL +
					"FROM" + NL +
					"   Stamm..Arzt";
				sdr = sqlComm.ExecuteReader();
				while (sdr.Read()) {
					string titel = Tools.getStringField(sdr, "Titel");
					string nachname = Tools.getStringField(sdr, "Nachname");
					string vorname = Tools.getStringField(sdr, "Vorname");
					string strasse = Tools.getStringField(sdr, "Strasse");
					string ort = Tools.getStringField(sdr, "Ort");
					// Hausnummer aus Strasse entfernen
					int p = strasse.LastIndexOf(' ');
					// The cut is made at the last space only when that space is not the first
					// character. For example, "Hauptstr. 5" has its last space at index 9 and
					// becomes "Hauptstr.". A street without a space keeps its full text here.
					if (p > 0) {
						strasse = strasse.Substring(0, p); // z.B. "Eiffestraße"
					}
					// Rest der Hausnummer entfernen
					while (strasse.Length > 0 && Tools.IsNumeric(strasse.Substring(strasse.Length - 1, 1))) {
						// Removes one trailing character at a time while Tools.IsNumeric accepts
						// it, trimming after each step. Assuming single digits are accepted,
						// "Parkallee 10 A" first becomes "Parkallee 10" and then "Parkallee". The
						// length check stops the loop on an empty string.
						strasse = strasse.Remove(strasse.Length - 1);
						// alle Extras wegschneiden
						strasse = strasse.Trim();
					}
					// leere Inhalte nicht aufnehmen
					if (titel.Length > 0 && !autoCompleteTitel.Contains(titel)) {
						// The Contains check skips values already collected, so each distinct
						// non-empty value appears once per collection.
						autoCompleteTitel.Add(titel);
					}
					if (nachname.Length > 0 && !autoCompleteNachname.Contains(nachname)) {
						autoCompleteNachname.Add(nachname);
					}
					if (vorname.Length > 0 && !autoCompleteVorname.Contains(vorname)) {
						autoCompleteVorname.Add(vorname);
					}
					if (strasse.Length > 0 && !autoCompleteStrasse.Contains(strasse)) {
						autoCompleteStrasse.Add(strasse);
					}
					// doppelte Orte nicht aufnehmen
					if (ort.Length > 0 && !autoCompleteOrt.Contains(ort)) {
						autoCompleteOrt.Add(ort);
					}
				}
			} catch (System.Exception e) {
				// The exception is logged with its full text and rethrown, so callers still see
				// the failure; the finally block closes the reader and connection in both cases.
				Log.getInstance().error(nameof(Arzt), "Exception bei Methode: fillAutoCompleteDaten():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sdr != null) {
					sdr.Close();
				}
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
		}

		/// <summary>
		/// Fügt neue Eingaben dem jeweiligen AutoComplete¬StringCollection hinzu.
		/// </summary>
		/// <param name="arzt">Objekt, von dessen Feldern der Inhalt dem entspr. AutoComplete-String-Collection hinzugefügt wird.</param>
		private static void updateAutoCompleteDaten(Arzt arzt) {
			// Does nothing until fillAutoCompleteDaten has run, since checking one collection
			// covers all five. Unlike the full load, the street is added exactly as stored, house
			// number included.
			if (autoCompleteTitel == null) {
				return;
			}
			if (arzt.Titel.Length > 0 && !autoCompleteTitel.Contains(arzt.Titel)) {
				autoCompleteTitel.Add(arzt.Titel);
			}
			if (arzt.Nachname.Length > 0 && !autoCompleteNachname.Contains(arzt.Nachname)) {
				autoCompleteNachname.Add(arzt.Nachname);
			}
			if (arzt.Vorname.Length > 0 && !autoCompleteVorname.Contains(arzt.Vorname)) {
				autoCompleteVorname.Add(arzt.Vorname);
			}
			if (arzt.Strasse.Length > 0 && !autoCompleteStrasse.Contains(arzt.Strasse)) {
				autoCompleteStrasse.Add(arzt.Strasse);
			}
			if (arzt.Ort.Length > 0 && !autoCompleteOrt.Contains(arzt.Ort)) {
				autoCompleteOrt.Add(arzt.Ort);
			}
		}

		#region ArztCache
		/// <summary>
		/// Public and static, so it is shared by the whole process. Keys are ArztNr values compared
		/// with the default string comparer, which is ordinal and case-sensitive.
		/// </summary>
		public static Dictionary<string, ArztSatz> arztCacheDIC = new Dictionary<string, ArztSatz>();
		/// <summary>
		/// Set to true only after a complete, successful fillArztCache run, and reset to false at
		/// the start of each run.
		/// </summary>
		public static bool isArztCacheFilled = false;

		/// <summary>
		/// Füllt Caching-Tabelle Arzt-Stamm in den Speicher
		/// </summary>
		/// <returns></returns>
		public static void fillArztCache() {
			// Rebuilds the cache from the whole table, with no entry per row kept from before. If
			// the query fails, or two rows share an ArztNr so that Dictionary.Add throws, the
			// exception is logged and rethrown; the dictionary then holds the rows read so far and
			// isArztCacheFilled stays false.
			SqlConnection sqlConn = null;
			SqlDataReader sdr = null;
			// Clearing and resetting the flag first means readers never see old entries mixed with
			// a new load that reports itself as complete.
			arztCacheDIC.Clear();
			isArztCacheFilled = false;
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlComm = sqlConn.CreateCommand();
				sqlConn.Open();
				sqlComm.CommandText = "SELECT"  + NL +
					"   Arz.ArztNr" + NL +
					" , Arz.Titel" + NL +
					" , Arz.Vorname" + NL +
					" , Arz.Nachname" + NL +
					" , Arz.Strasse" + NL +
					" , Arz.Plz" + NL +
					" , Arz.Ort" + NL +
					" , Arz.Geburtstag" + NL +
					"FROM" + NL +
					"   Stamm..Arzt Arz";
				sdr = sqlComm.ExecuteReader();
				while (sdr.Read()) {
					string arztNr = Tools.getStringField(sdr, "ArztNr");
					ArztSatz zArzt = new ArztSatz(arztNr, Tools.getStringField(sdr, "Titel"), Tools.getStringField(sdr, "Vorname"),
						Tools.getStringField(sdr, "Nachname"), Tools.getStringField(sdr, "Strasse"), Tools.getStringField(sdr, "Plz"),
						Tools.getStringField(sdr, "Ort"), Tools.getDateTimeField(sdr, "Geburtstag"));
					arztCacheDIC.Add(arztNr, zArzt);
				}
				// The reader is closed here and set to null so the finally block does not close it
				// a second time.
				sdr.Close();
				sdr = null;
			} catch (System.Exception e) {
				Log.getInstance().error("fillArztCache", "Fehler beim Ermitteln der gecachten Arztdaten", e);
				throw;
			} finally {
				// Aufräumen
				if (sdr != null) {
					sdr.Close();
				}
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
			// Reached only when the try block finished without an exception, because the catch
			// rethrows.
			isArztCacheFilled = true;
		}

		/// <summary>
		/// Aktualisieren eines einzelnen Datemsatz im Caching-Tabelle Arzt-Stamm, durch ändern des Schlüssel
		/// oder wenn Arzt nicht gefunden wurde
		/// </summary>
		/// <param name="arztNr"></param>
		/// <param name="aktArztNr"></param>
		/// <param name="arzt"></param>
		public static void updateArztCache(string arztNr, string aktArztNr, Arzt arzt) {
			// Alten Arzt definitiv entfernen
			if (arztNr != aktArztNr) {
				// arztNr is the key the record had before editing and aktArztNr the key it has
				// now; a renumbered record loses its old entry here. Dictionary.Remove rejects a
				// null key, so arztNr must not be null when the two differ.
				arztCacheDIC.Remove(arztNr);
			}
			// Bei NULL kommt das leere Formular ohne neuen Cache-Eintrag
			if (string.IsNullOrEmpty(aktArztNr) || arzt == null) {
				// An empty new number or a null Arzt only removes the entry, as above, and adds
				// nothing.
				return;
			}
			ArztSatz zArzt = null;
			// When the number is unchanged, this finds the existing entry and updates its fields
			// in place. After a renumbering the old key was just removed, so the lookup fails and
			// the else branch adds a new entry under aktArztNr.
			if (arztCacheDIC.TryGetValue(arztNr, out zArzt)) {
				zArzt.Titel = arzt.Titel;
				zArzt.Nachname = arzt.Nachname;
				zArzt.Vorname = arzt.Vorname;
				zArzt.Strasse = arzt.Strasse;
				zArzt.Plz = arzt.Plz;
				zArzt.Ort = arzt.Ort;
				zArzt.Geburtstag = arzt.Geburtstag;
			} else {
				zArzt = new ArztSatz(aktArztNr, arzt.Titel, arzt.Vorname, arzt.Nachname, arzt.Strasse, arzt.Plz, arzt.Ort, arzt.Geburtstag);
				// Bei einem Double-Exception wird nichts gemacht, dann Satz neu laden!
				try {
					// If aktArztNr is already a key, Add throws and the empty catch swallows it,
					// leaving the existing entry as it was; fillArztCache must then be run to
					// correct it.
					arztCacheDIC.Add(aktArztNr, zArzt);
				} catch {
					;
				}
			}
		}

		/// <summary>
		/// Prüfung, ob gecachte Zelle existiert.
		/// </summary>
		/// <param name="arztNr">Arztnummer</param>
		/// <returns></returns>
		public static bool isCachedArztNrExists(string arztNr) {
			// Looks only in memory, so it returns false for every number until fillArztCache has
			// run. A null arztNr makes ContainsKey throw.
			return arztCacheDIC.ContainsKey(arztNr);
		}
		#endregion

		/// <summary>
		/// Ermittelt Daten einer angegebenen Ärztenummer.
		/// </summary>
		/// <param name="arztNr">Ärztenummer</param>
		/// <returns>Datensatz als Objekt</returns>
		public static Arzt getArztForNr(string arztNr) {
			// Returns null when no row has this number; when several rows match, the first row the
			// reader yields is used.
			SqlConnection sqlConn = null;
			SqlCommand sqlComm = null;
			Arzt arzt = null;
			SqlDataReader sdr = null;
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				sqlComm = sqlConn.CreateCommand();
				sqlConn.Open();
				sqlComm.CommandText = "SELECT * FROM Stamm..Arzt WHERE ArztNr = @arztNr";
				sqlComm.Parameters.Add("@arztNr", SqlDbType.NVarChar, 9);
				sqlComm.Parameters["@arztNr"].Value = arztNr;
				sqlComm.Prepare();
				sdr = sqlComm.ExecuteReader();
				// HasRows is checked before Read so that the method returns null for an unknown
				// number instead of reading from an empty result.
				if (sdr.HasRows) {
					sdr.Read();
					arzt = getArztFromSdr(sdr);
				}
				return (arzt);
			} catch (System.Exception e) {
				Log.getInstance().error(nameof(Arzt), "Exception bei Methode: getArztForNr():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sdr != null) {
					sdr.Close();
				}
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
		}

		/// <summary>
		/// Ermittelt alle Arztdaten.
		/// </summary>
		/// <returns>Array aud Arzt-Objekten</returns>
		public static Arzt[] getAllArztAsObject() {
			// Loads every row through getArztFromSdr in reader order; an empty table yields an
			// empty array, not null.
			SqlConnection sqlConn = null;
			SqlDataReader sdr = null;
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlComm = sqlConn.CreateCommand();
				sqlConn.Open();
				sqlComm.CommandText = "SELECT * FROM Stamm..Arzt";
				sqlComm.Prepare();
				sdr = sqlComm.ExecuteReader();
				ArrayList arztFAL = new ArrayList();
				while (sdr.Read()) {
					Arzt arztSatz = getArztFromSdr(sdr);
					arztFAL.Add(arztSatz);
				}
				// ToArray with the element type turns the untyped ArrayList into a typed Arzt
				// array.
				return ((Arzt[])arztFAL.ToArray(typeof(Arzt)));
			} catch (System.Exception e) {
				Log.getInstance().error(nameof(Arzt), "Fehler beim Ermitteln der Ärzte", e);
				throw;
			} finally {
				// Aufräumen
				if (sdr != null) {
					sdr.Close();
				}
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
		}

		/// <summary>
		/// Erzeugung eines Objektes aus einem Daten-Reader
		/// </summary>
		/// <param name="sdr"></param>
		/// <returns></returns>
		private static Arzt getArztFromSdr(SqlDataReader sdr) {
			// Expects the reader to be on a row with all columns named below, which the SELECT *
			// queries in getArztForNr and getAllArztAsObject provide. Conversion of NULL values is
			// left to the Tools field readers.
			return new Arzt(
				Tools.getStringField(sdr, "ArztNr")					// ArztNr
				, Tools.getByteField(sdr, "Sex")					// Sex
				, Tools.getStringField(sdr, "Titel")				// Titel
				, Tools.getStringField(sdr, "Vorname")				// Vorname
				, Tools.getStringField(sdr, "Nachname")				// Nachname
				, Tools.getStringField(sdr, "Strasse")				// Strasse
				, Tools.getStringField(sdr, "Plz")					// Plz
				, Tools.getStringField(sdr, "Ort")					// Ort
				, Tools.getStringField(sdr, "Telefon")				// Telefon
				, Tools.getStringField(sdr, "Fax")					// Fax
				, Tools.getStringField(sdr, "EMail")				// EMail
				, Tools.getDateTimeField(sdr, "Geburtstag")			// Geburtstag
				, Tools.getStringField(sdr, "AnspNachname")			// AnspNachname
				, Tools.getStringField(sdr, "AnspVorname")			// AnspVorname
				, Tools.getStringField(sdr, "AnspTelefon")			// AnspTelefon
				, Tools.getStringField(sdr, "Bemerkung")			// Bemerkung
				, Tools.getStringField(sdr, "Fachgebiet")			// Fachgebiet
				, Tools.getDateTimeField(sdr, "AngelegtAm")			// AngelegtAm
				, Tools.getIntField(sdr, "AngelegtVon")				// AngelegtVon
				, Tools.getDateTimeField(sdr, "BearbeitetAm")		// BearbeitetAm
				, Tools.getIntField(sdr, "BearbeitetVon")			// BearbeitetVon
			);
		}

		/// <summary>
		/// Löschen eines Arzt-Datensatzes.
		/// </summary>
		/// <param name="arztNr">Arztnummer</param>
		/// <returns></returns>
		public static bool doDeleteArzt(string arztNr) {
			// Returns true when at least one row was deleted and false for an unknown number.
			// arztCacheDIC and the autocomplete collections are not changed here.
			SqlConnection sqlConn = null;
			bool done = false;
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlComm = sqlConn.CreateCommand();
				sqlConn.Open();
				sqlComm.CommandText = "DELETE FROM Stamm..Arzt WHERE ArztNr = @arztNr";
				sqlComm.Parameters.Add("@arztNr", SqlDbType.NVarChar, 9);
				sqlComm.Parameters["@arztNr"].Value = arztNr;
				sqlComm.Prepare();
				done = sqlComm.ExecuteNonQuery() > 0;
			} catch (System.Exception e) {
				Log.getInstance().error(nameof(Arzt), "Exception bei Methode: doDeleteArzt():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
			return (done);
		}

		/// <summary>
		/// Löschen des gesamten Arzt-Stammes.
		/// </summary>
		/// <returns></returns>
		public static bool doDeleteAllArzt() {
			// Removes every row without a WHERE clause; returns false when the table was already
			// empty.
			SqlConnection sqlConn = null;
			bool done = false;
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlComm = sqlConn.CreateCommand();
				sqlConn.Open();
				sqlComm.CommandText = "DELETE FROM Stamm..Arzt";
				done = sqlComm.ExecuteNonQuery() > 0;
			} catch (System.Exception e) {
				Log.getInstance().error(nameof(Arzt), "Exception bei Methode: doDeleteAllArzt():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
			return (done);
		}

		/// <summary>
		/// Einfügen des Arzt¬Satzes.
		/// </summary>
		/// <returns></returns>
		public bool doInsertArzt() {
			// Passes an empty original number; it is still bound to @ArztNrOrg, which the INSERT
			// text does not use.
			return (doInsertUpdateArzt(MODE_INSERT, ""));
		}

		/// <summary>
		/// Updaten des Arzt-Satzes.
		/// </summary>
		/// <param name="arztNrOrg">Key: Ärztenummer des Original-Datesatzes</param>
		/// <returns></returns>
		public bool doUpdateArzt(string arztNrOrg) {
			// arztNrOrg selects the row to overwrite, and this.arztNr is written as its new
			// number, so a record can be renumbered. Zero matching rows gives false plus a warning
			// box.
			return (doInsertUpdateArzt(MODE_UPDATE, arztNrOrg));
		}

		/// <summary>
		/// Insert oder Update eines Arztstammsatzes
		/// </summary>
		/// <param name="insertUpdate"></param>
		/// <param name="arztNrOrg"></param>
		/// <returns></returns>
		private bool doInsertUpdateArzt(byte insertUpdate, string arztNrOrg) {
			// Binds every field of this instance, so an UPDATE rewrites all columns, including
			// AngelegtAm and AngelegtVon. The result is true only if at least one row was
			// affected.
			string sql = "";
			SqlConnection sqlConn = null;
			SqlDateTime sqlDateTimeIsNull = SqlDateTime.Null;
			bool done = false;

			// Any mode other than the two constants leaves sql empty, and executing the command
			// then throws into the catch block.
			switch (insertUpdate) {
				case MODE_INSERT:
					sql = "INSERT INTO stamm..Arzt (ArztNr, Sex, Titel, Vorname, Nachname, Strasse, Plz, Ort, Telefon,"
						+ " Fax, EMAil, Geburtstag, AnspNachname, AnspVorname, AnspTelefon, Bemerkung, Fachgebiet,"
						+ " AngelegtAm, AngelegtVon, BearbeitetAm, BearbeitetVon)"
						+ " Values (@ArztNr, @Sex, @Titel, @Vorname, @Nachname, @Strasse, @Plz, @Ort, @Telefon,"
						+ " @Fax, @EMAil, @Geburtstag, @AnspNachname, @AnspVorname, @AnspTelefon, @Bemerkung,"
						+ " @Fachgebiet, @AngelegtAm, @AngelegtVon, @BearbeitetAm, @BearbeitetVon)";
					break;
				case MODE_UPDATE:
					sql = "UPDATE stamm..Arzt SET"
						+ " ArztNr = @ArztNr"
						+ ", Sex = @Sex"
						+ ", Titel = @Titel"
						+ ", Vorname = @Vorname"
						+ ", Nachname = @Nachname"
						+ ", Strasse = @Strasse"
						+ ", Plz = @Plz"
						+ ", Ort = @Ort"
						+ ", Telefon = @Telefon"
						+ ", Fax = @Fax"
						+ ", EMail = @EMail"
						+ ", Geburtstag = @Geburtstag"
						+ ", AnspNachname = @AnspNachname"
						+ ", AnspVorname = @AnspVorname"
						+ ", AnspTelefon = @AnspTelefon"
						+ ", Bemerkung = @Bemerkung"
						+ ", Fachgebiet = @Fachgebiet"
						+ ", AngelegtAm = @AngelegtAm"
						+ ", AngelegtVon = @AngelegtVon"
						+ ", BearbeitetAm = @BearbeitetAm"
						+ ", BearbeitetVon = @BearbeitetVon"
						+ " WHERE ArztNr = @ArztNrOrg";
					break;
			}
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				sqlConn.Open();
				SqlCommand sqlComm = new SqlCommand(sql, sqlConn);
				// Passing true adds @ArztNrOrg as well, so the assignment below always finds that
				// parameter in both modes.
				getSqlCommandParameter(ref sqlComm, true);

				sqlComm.Parameters["@ArztNrOrg"].Value = arztNrOrg;
				sqlComm.Parameters["@ArztNr"].Value = this.arztNr;
				sqlComm.Parameters["@Sex"].Value = this.sex;
				sqlComm.Parameters["@Titel"].Value = this.titel;
				sqlComm.Parameters["@Vorname"].Value = this.vorname;
				sqlComm.Parameters["@Nachname"].Value = this.nachname;
				sqlComm.Parameters["@Strasse"].Value = this.strasse;
				sqlComm.Parameters["@Plz"].Value = this.plz;
				sqlComm.Parameters["@Ort"].Value = this.ort;
				sqlComm.Parameters["@Telefon"].Value = this.telefon;
				sqlComm.Parameters["@Fax"].Value = this.fax;
				sqlComm.Parameters["@EMail"].Value = this.eMail;
				// SqlDateTime.MinValue.Value is the smallest date SQL Server's datetime accepts;
				// an unset DateTime falls below it and is stored as NULL. Geburtstag goes to a
				// SmallDateTime parameter, whose range is narrower, so a date outside that range
				// fails at execution and reaches the catch block.
				if (this.Geburtstag <= SqlDateTime.MinValue.Value) {
					sqlComm.Parameters["@Geburtstag"].Value = sqlDateTimeIsNull;
				} else {
					sqlComm.Parameters["@Geburtstag"].Value = this.geburtstag;
				}
				sqlComm.Parameters["@AnspNachname"].Value = this.anspNachname;
				sqlComm.Parameters["@AnspVorname"].Value = this.anspVorname;
				sqlComm.Parameters["@AnspTelefon"].Value = this.anspTelefon;
				sqlComm.Parameters["@Bemerkung"].Value = this.bemerkung;
				sqlComm.Parameters["@Fachgebiet"].Value = this.fachgebiet;
				if (this.AngelegtAm <= SqlDateTime.MinValue.Value) {
					sqlComm.Parameters["@AngelegtAm"].Value = sqlDateTimeIsNull;
				} else {
					sqlComm.Parameters["@AngelegtAm"].Value = this.angelegtAm;
				}
				sqlComm.Parameters["@AngelegtVon"].Value = this.AngelegtVon;
				if (this.BearbeitetAm <= SqlDateTime.MinValue.Value) {
					sqlComm.Parameters["@BearbeitetAm"].Value = sqlDateTimeIsNull;
				} else {
					sqlComm.Parameters["@BearbeitetAm"].Value = this.bearbeitetAm;
				}
				sqlComm.Parameters["@BearbeitetVon"].Value = this.bearbeitetVon;

				// Zero affected rows is reported to the user with a warning box rather than an
				// exception, and the method then returns false.
				if (sqlComm.ExecuteNonQuery() > 0) {
					done = true;
				} else {
					MessageBox.Show("Datensatz wurde nicht gespeichert.", nameof(Arzt), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			} catch (System.Exception e) {
				Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateArzt():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
			return done;
		}

		/// <summary>
		/// Generierung aller benötigten Parameter für ein SQL-Kommando
		/// </summary>
		/// <param name="sqlCmd"></param>
		/// <param name="isRealValues"></param>
		public static void getSqlCommandParameter(ref SqlCommand sqlCmd, bool isRealValues) {
			// Declares typed, sized parameters matching the Arzt columns. With isRealValues false,
			// @ArztNrOrg is left out, for statements that need no original key.
			if (isRealValues) {
				sqlCmd.Parameters.Add(new SqlParameter("@ArztNrOrg", SqlDbType.NVarChar, 9));
			}
			sqlCmd.Parameters.Add(new SqlParameter("@ArztNr", SqlDbType.NVarChar, 9));
			sqlCmd.Parameters.Add(new SqlParameter("@Sex", SqlDbType.TinyInt));
			sqlCmd.Parameters.Add(new SqlParameter("@Titel", SqlDbType.NVarChar, 15));
			sqlCmd.Parameters.Add(new SqlParameter("@Vorname", SqlDbType.NVarChar, 30));
			sqlCmd.Parameters.Add(new SqlParameter("@Nachname", SqlDbType.NVarChar, 30));
			sqlCmd.Parameters.Add(new SqlParameter("@Strasse", SqlDbType.NVarChar, 40));
			sqlCmd.Parameters.Add(new SqlParameter("@Plz", SqlDbType.NVarChar, 10));
			sqlCmd.Parameters.Add(new SqlParameter("@Ort", SqlDbType.NVarChar, 40));
			sqlCmd.Parameters.Add(new SqlParameter("@Telefon", SqlDbType.NVarChar, 30));
			sqlCmd.Parameters.Add(new SqlParameter("@Fax", SqlDbType.NVarChar, 30));
			sqlCmd.Parameters.Add(new SqlParameter("@EMail", SqlDbType.NVarChar, 50));
			sqlCmd.Parameters.Add(new SqlParameter("@Geburtstag", SqlDbType.SmallDateTime));
			sqlCmd.Parameters.Add(new SqlParameter("@AnspNachname", SqlDbType.NVarChar, 30));
			sqlCmd.Parameters.Add(new SqlParameter("@AnspVorname", SqlDbType.NVarChar, 30));
			sqlCmd.Parameters.Add(new SqlParameter("@AnspTelefon", SqlDbType.NVarChar, 30));
			sqlCmd.Parameters.Add(new SqlParameter("@Bemerkung", SqlDbType.NVarChar, 200));
			sqlCmd.Parameters.Add(new SqlParameter("@Fachgebiet", SqlDbType.NVarChar, 60));
			sqlCmd.Parameters.Add(new SqlParameter("@AngelegtAm", SqlDbType.DateTime));
			sqlCmd.Parameters.Add(new SqlParameter("@AngelegtVon", SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
			sqlCmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
		}

		/// <summary>
		/// Prüfung, ob der augebene Bezeichner bereits vorhanden ist.
		/// </summary>
		/// <param name="arztNr">Arztnummer</param>
		/// <returns>bool, true = Ärztenummer ist bereits vorhanden.</returns>
		public static bool isArztNrExists(string arztNr) {
			// Only checks whether a row exists; the row contents are not read.
			SqlConnection sqlConn = null;
			SqlDataReader sdr = null;
			bool nrFound = false;
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlComm = sqlConn.CreateCommand();
				sqlConn.Open();
				sqlComm.CommandText = "SELECT * FROM stamm..Arzt WHERE ArztNr = @arztNr";
				sqlComm.Parameters.Add("@arztNr", SqlDbType.NVarChar, 9);
				sqlComm.Parameters["@arztNr"].Value = arztNr;
				sqlComm.Prepare();
				sdr = sqlComm.ExecuteReader();
				// HasRows is true when the query returned at least one row, which is enough
				// without calling Read.
				nrFound = sdr.HasRows;
			} catch (System.Exception e) {
				Log.getInstance().error(nameof(Arzt), "Exception bei Methode: isArztNrExists():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sdr != null) {
					sdr.Close();
				}
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
			return (nrFound);
		}

		/// <summary>
		/// Prüfung, ob der augebene Nachname, Vorname und Geburtsdatum bereits vorhanden ist.
		/// </summary>
		/// <param name="nachname">Nachname</param>
		/// <param name="vorname">Vorname</param>
		/// <param name="geburtstag">Geburtstag</param>
		/// <returns>Ärztenummer des gefundenen Satzes, sonst Leerstring.</returns>
		public static string isNameVornameGeburtstagExists(string nachname, string vorname, DateTime geburtstag) {
			// Returns the ArztNr of the first row the reader yields when several rows match, and
			// an empty string when none match.
			SqlConnection sqlConn = null;
			SqlDataReader sdr = null;
			string arztNr = "";
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlComm = sqlConn.CreateCommand();
				sqlConn.Open();
				// Exact equality is used, so a row whose Geburtstag is NULL never matches. The
				// birthday is bound as SmallDateTime, which stores whole minutes.
				sqlComm.CommandText = "SELECT * FROM stamm..Arzt WHERE Nachname = @nachname AND Vorname = "
					+ "@vorname AND Geburtstag = @geburtstag";
				sqlComm.Parameters.Add("@nachname", SqlDbType.VarChar, 30);
				sqlComm.Parameters.Add("@vorname", SqlDbType.VarChar, 30);
				sqlComm.Parameters.Add("@geburtstag", SqlDbType.SmallDateTime);
				sqlComm.Parameters["@nachname"].Value = nachname;
				sqlComm.Parameters["@vorname"].Value = vorname;
				sqlComm.Parameters["@geburtstag"].Value = geburtstag;
				sqlComm.Prepare();
				sdr = sqlComm.ExecuteReader();
				// Only the first row is read; duplicates beyond it are ignored.
				if (sdr.HasRows) {
					sdr.Read();
					arztNr = Tools.getStringField(sdr, "ArztNr");
				}
			} catch (System.Exception e) {
				Log.getInstance().error(nameof(Arzt), "Exception bei Methode: isNameVornameGeburtstagExists():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sdr != null) {
					sdr.Close();
				}
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
			return (arztNr);
		}

		/// <summary>
		/// Sperrt den Datensatz, unter Voraussetzung, daß dieser durch keinen anderen Nutzer gesperrt ist.
		/// Dann wird ein neuer Zeitstempel gesetzt gegeben BearbeitetVon, BearbeitetAm gesetzt.
		/// </summary>
		/// <param name="arztNr">Zu sperrende Arztnummer</param>
		/// <param name="bearbeitetAm">Zuordnung Lock zu einem Dokument, ist der Original-Zeitstempel, entspricht
		/// die im DB eingetragenen, dann wird Lock akzeptiert, sonst mit Hinweis abgelehnt</param>
		/// <param name="bearbeitetVon">User, die den Arzt bearbeiten will</param>
		/// <returns>true, wenn der Datensatz gesperrt werden konnte</returns>
		public static bool isLockRecordContinue(string arztNr, DateTime bearbeitetAm, int bearbeitetVon) {
			// Writes the caller's timestamp plus one minute and the caller's user id into the row,
			// without comparing them to the stored lock. It returns true when the row exists;
			// otherwise it shows a warning and returns false.
			SqlConnection sqlConn = null;
			SqlDateTime sqlDateTimeIsNull = new SqlDateTime();
			SqlDataReader sdr = null;
			bool done = false;
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlComm = sqlConn.CreateCommand();
				sqlConn.Open();
				// The extra minute keeps the stored value ahead of the caller's own timestamp,
				// matching the offset used by isLockRecordFirst.
				bearbeitetAm = bearbeitetAm.AddMinutes(1);
				sqlComm.CommandText = "UPDATE stamm..Arzt SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon WHERE ArztNr =@arztNr";
				sqlComm.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
				sqlComm.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
				sqlComm.Parameters.Add(new SqlParameter("@ArztNr", SqlDbType.NVarChar, 9));
				if (bearbeitetAm <= SqlDateTime.MinValue.Value) {
					sqlComm.Parameters["@BearbeitetAm"].Value = sqlDateTimeIsNull;
				} else {
					sqlComm.Parameters["@BearbeitetAm"].Value = bearbeitetAm;
				}
				sqlComm.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
				sqlComm.Parameters["@ArztNr"].Value = arztNr;

				// Zero affected rows means no row has this number.
				if (sqlComm.ExecuteNonQuery() > 0) {
					done = true;
				} else {
					MessageBox.Show("Datensatz konnte nicht gesperrt werden.", nameof(Arzt), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			} catch (System.Exception e) {
				Log.getInstance().error(nameof(Arzt), "Exception bei Methode: isLockRecordContinue():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sdr != null) {
					sdr.Close();
				}
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
			return (done);
		}

		/// <summary>
		/// Prüft die Sperrung für einen Arzt¬Stammsatz, der bearbeitet werden soll.
		/// </summary>
		/// <param name="arztNr">AZrtnummer</param>
		/// <param name="bearbeitetAm">erster BearbeitetAm-Lock¬Zeitstempel</param>
		/// <param name="bearbeitetVon">User, der verändern will.</param>
		/// <param name="bearbeitetAmVorLock">BearbeitetAm-Lock¬Zeitstempel aus der DB.</param>
		/// <param name="bearbeitetVonVorLock">User, der do den Satz zu verändern will, aus der DB</param>
		/// <returns></returns>
		public static bool isLockRecordFirst(string arztNr, DateTime bearbeitetAm, int bearbeitetVon,
				ref DateTime bearbeitetAmVorLock, ref int bearbeitetVonVorLock) {
			// bearbeitetAm is the timestamp the caller holds for the record. The method first
			// reads the stored BearbeitetAm and BearbeitetVon into the ref parameters; when no row
			// exists they become SqlDateTime.MinValue and 0. A stored timestamp at or after the
			// caller's means someone else holds the lock, so it warns and returns false. Otherwise
			// it writes the caller's timestamp plus one minute together with the caller's user id.
			string sqlUpdate = "";
			string sqlSelect = "";
			SqlConnection sqlConn = null;
			SqlDateTime sqlDateTimeIsNull = new SqlDateTime();
			SqlDataReader sdr = null;
			bool done = false;
			sqlSelect = "SELECT * FROM stamm..Arzt WHERE ArztNr =@arztNr";
			// The WHERE clause repeats the check inside the UPDATE itself: DATEADD subtracts the
			// minute added in code, so the row is taken only if the stored value is NULL or still
			// older than the caller's timestamp. For example, a caller passes 10:00 and the row
			// holds 09:58: 10:01 is written because 09:58 < 10:00. If another session writes 10:01
			// between the SELECT and this UPDATE, the condition fails and no row changes.
			sqlUpdate = "UPDATE stamm..Arzt SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon WHERE ArztNr = @arztNr " +
				"AND (BearbeitetAm IS NULL OR BearbeitetAm < DATEADD(minute, -1, @BearbeitetAm))";

			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand sqlComm = sqlConn.CreateCommand();
				sqlConn.Open();
				sqlComm.CommandText = sqlSelect;
				sqlComm.Parameters.Add(new SqlParameter("@ArztNr", SqlDbType.NVarChar, 9));
				sqlComm.Parameters["@ArztNr"].Value = arztNr;
				sdr = sqlComm.ExecuteReader();
				// Read is used directly; the ref parameters are set on every path, so callers
				// always get values back.
				if (sdr.Read()) {
					bearbeitetAmVorLock = Tools.getDateTimeField(sdr, "BearbeitetAm");
					bearbeitetVonVorLock = Tools.getIntField(sdr, "BearbeitetVon");
				} else {
					bearbeitetAmVorLock = SqlDateTime.MinValue.Value;
					bearbeitetVonVorLock = 0;
				}
				if (sdr != null) {
					sdr.Close();
					sdr = null;
				}

				// The return inside try still runs the finally block, so the connection is closed
				// on this path too.
				if (bearbeitetAmVorLock >= bearbeitetAm) {
					MessageBox.Show("Datensatz ist im Zugriff. " + bearbeitetAmVorLock.ToString(), nameof(Arzt), MessageBoxButtons.OK
						, MessageBoxIcon.Warning);
					return (done);
				}

				// Aktualisierung
				bearbeitetAm = bearbeitetAm.AddMinutes(1);
				// The same open connection is reused for a new command, because the reader on it
				// was already closed.
				sqlComm = new SqlCommand(sqlUpdate, sqlConn);
				sqlComm.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
				sqlComm.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
				sqlComm.Parameters.Add(new SqlParameter("@ArztNr", SqlDbType.NVarChar, 9));
				if (bearbeitetAm <= SqlDateTime.MinValue.Value) {
					sqlComm.Parameters["@BearbeitetAm"].Value = sqlDateTimeIsNull;
				} else {
					sqlComm.Parameters["@BearbeitetAm"].Value = bearbeitetAm;
				}
				sqlComm.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
				sqlComm.Parameters["@ArztNr"].Value = arztNr;
				// Zero rows means the guarded UPDATE found the lock taken or the row missing; in
				// that case a warning box is shown and false is returned.
				if (sqlComm.ExecuteNonQuery() > 0) {
					done = true;
				} else {
					MessageBox.Show("Datensatz konnte nicht gesperrt werden.", nameof(Arzt), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			} catch (System.Exception e) {
				Log.getInstance().error(nameof(Arzt), "Exception bei Methode: isLockRecord():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sdr != null) {
					sdr.Close();
				}
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
			return (done);
		}

		/// <summary>
		/// Bei Beendigung der Dokument-Bearbeitung wird die Lock-Zeitstempel aufgehoben.
		/// </summary>
		/// <param name="arztNr">Arztnummer des Arztes, der für die Bearbeitung frei gegeben wird</param>
		/// <param name="bearbeitetAm">BearbeitetAm des Users.</param>
		/// <param name="bearbeitetVon">User-ID des Aufrufenden.</param>
		/// <returns></returns>
		public static bool isUnLockRecord(string arztNr, DateTime bearbeitetAm, int bearbeitetVon) {
			// Writes the given BearbeitetAm and BearbeitetVon unconditionally, whoever holds the
			// lock. Passing a timestamp at or below SqlDateTime.MinValue stores NULL, which lets
			// isLockRecordFirst take the record again.
			string sql = "";
			SqlConnection sqlConn = null;
			SqlDateTime sqlDateTimeIsNull = new SqlDateTime();
			SqlDataReader sdr = null;
			SqlCommand sqlComm = null;
			bool done = false;
			sql = "UPDATE stamm..Arzt SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon WHERE ArztNr = @ArztNr";
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				sqlConn.Open();
				sqlComm = new SqlCommand(sql, sqlConn);
				sqlComm.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
				sqlComm.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
				sqlComm.Parameters.Add(new SqlParameter("@ArztNr", SqlDbType.NVarChar, 9));
				// The comparison against SqlDateTime.MinValue is what allows DateTime.MinValue as
				// a "no timestamp" value.
				if (bearbeitetAm <= SqlDateTime.MinValue.Value) {
					sqlComm.Parameters["@BearbeitetAm"].Value = sqlDateTimeIsNull;
				} else {
					sqlComm.Parameters["@BearbeitetAm"].Value = bearbeitetAm;
				}
				sqlComm.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
				// A null number is sent as DBNull, which matches no row under SQL comparison, so
				// the call shows the warning and returns false.
				sqlComm.Parameters["@ArztNr"].Value = (object)arztNr ?? DBNull.Value;
				if (sqlComm.ExecuteNonQuery() > 0) {
					done = true;
				} else {
					MessageBox.Show("Datensatz konnte nicht entsperrt werden.", nameof(Arzt), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			} catch (System.Exception e) {
				Log.getInstance().error(nameof(Arzt), "Exception bei Methode: isUnLockRecord():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sdr != null) {
					sdr.Close();
				}
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
			return (done);
		}

		/// <summary>
		/// Generierung einer CSV-Datei aus der Tabelle Arzt mit C:\Arzt.csv als Ausgabepfad.
		/// </summary>
		public static void writeArztToCSV() {
			// Loads the whole table into a DataSet and writes it through CSVWriter to a fixed file
			// on drive C. The file is overwritten, and the system's default ANSI encoding is used.
			SqlConnection sqlConn = null;
			SqlDataReader sdr = null;
			try {
				sqlConn = DBWork.getConnectionForCatalogSTAMM();
				sqlConn.CreateCommand();
				sqlConn.Open();
				// The adapter uses the connection that is already open; the data is held fully in
				// memory before writing.
				SqlDataAdapter Adapter = new SqlDataAdapter("SELECT * FROM Stamm..Arzt", sqlConn);
				DataSet Daten = new DataSet();
				Adapter.Fill(Daten, "Arzt");
				DataTable dtbArzt = Daten.Tables[0];

				// Write Art to CSV file
				StreamWriter sr = new StreamWriter("C:\\Arzt.CSV", false, System.Text.Encoding.Default);
				// The two boolean arguments are options defined by CSVWriter; the flush and close
				// that follow ensure the buffered text reaches the file.
				CSVWriter.WriteToStream(sr, dtbArzt, true, true);
				sr.Flush();
				sr.Close();
			} catch (System.Exception e) {
				Log.getInstance().error(nameof(Arzt), "Exception bei Methode: writeArztToCSV():" + NL + NL + e.ToString());
				throw;
			} finally {
				// Aufräumen
				if (sdr != null) {
					sdr.Close();
				}
				if (sqlConn != null) {
					sqlConn.Close();
					sqlConn.Dispose();
				}
			}
		}

		/// <summary>
		/// Builds a multi-line stamp with lines for field of practice, name, street, postcode with
		/// place, and phone. Example: "Innere Medizin", "Dr. Anna Meier", "Hauptstr. 5", "28195
		/// Melveria", then "Tel. " and the number. Empty parts at either end vanish in the outer
		/// Trim, while an empty middle part leaves a blank line. The phone line gets its prefix
		/// only when a number exists.
		/// </summary>
		public string getStempel() {
			return (this.fachgebiet
				+ NL + (this.titel + " " + this.vorname + " " + this.nachname + " ").Trim()
				+ NL + this.strasse
				+ NL + (this.plz + " " + this.ort).Trim()
				+ NL + (this.telefon.Length > 0 ? "Tel. " + this.telefon : "")
			).Trim();
		}

		/// <summary>
		/// One-line address. Example: "Dr. Anna Meier, Hauptstr. 5, 28195 Melveria". The separators
		/// stay even when a part is empty.
		/// </summary>
		public string getArztInfo() {
			// The inner Trim removes spaces left by an empty title or first name; the outer Trim
			// only affects the two ends of the whole line.
			return ((this.titel + " " + this.vorname + " " + this.nachname + " ").Trim() + ", " + this.strasse
				+ ", " + this.plz + " " + this.ort).Trim();
		}
	}
}
