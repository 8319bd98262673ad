/*
 * Reads and writes customer rows of the Stamm..Kunden table in SQL Server. Most methods open their
 * own connection and close it in a finally block; the *WithCon methods instead use, or open and
 * hand back, a connection owned by the caller. Instances are mostly read-only snapshots, built by
 * getKundenFromSdr or the constructor and written back by doInsertKunden/doUpdateKunden, which
 * take their parameter definitions from getSqlCommandParameter. Two pieces of static state are
 * shared across callers: the autocomplete lists plus dicPlzOrt, loaded lazily and extended after
 * each save, and versKundenCacheDIC, filled by fillVersKundenCache and patched by
 * updateVersKundenCache. Editing is guarded by a timed lock in BearbeitetAm/BearbeitetVon, taken
 * by isLockRecordFirst, renewed by isLockRecordContinue and released by isUnLockRecord.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Windows.Forms;
//
using De.BradeFen.DBCoreLib;
//
using DevExpress.Xpo;

namespace De.BradeFen.CommonLib.Objects
{   
    public class Kunden
    {
        /// <summary>
        /// One entry of versKundenCacheDIC: customer data stored under one insurance number, plus
        /// that customer's current insurance number and its KassenIK. fillVersKundenCache first
        /// passes "" and 0 for the last two and fills them in a second pass. All properties are
        /// settable, so entries are patched in place rather than replaced.
        /// </summary>
        public class VersKundeSatz
        {
            public VersKundeSatz(string versichertenNr, int kundenNr, string titel, string vorname, string nachname, string strasse, 
                    string plz, string ort, DateTime geburtstag, bool isHausApoModel, DateTime lastRezept, string aktVersichertenNr, int aktKassenNrVersAusweis)
            {
                VersichertenNr = versichertenNr;
                KundenNr = kundenNr;
                Titel = titel;
                Vorname = vorname;
                Nachname = nachname;
                Strasse = strasse;
                Plz = plz;
                Ort = ort;
                Geburtstag = geburtstag;
                IsHausApoModel = isHausApoModel;
                LastRezept = lastRezept;
                AktVersichertenNr = aktVersichertenNr;
                AktKassenNrVersAusweis = aktKassenNrVersAusweis;
            }
            public string VersichertenNr { get; set; }
            public int KundenNr { get; set; }
            public string Titel { get; set; }
            public string Vorname { get; set; }
            public string Nachname { get; set; }
            public string Strasse { get; set; }
            public string Plz { get; set; }
            public string Ort { get; set; }
            public DateTime Geburtstag { get; set; }
            public bool IsHausApoModel { get; set; }
            public DateTime LastRezept { get; set; }
            public string AktVersichertenNr { get; set; }
            public int AktKassenNrVersAusweis { get; set; }
        }

        /// <summary>
        /// Line break that separates the log header from the exception text in this class's error
        /// messages.
        /// </summary>
        private const string NL = "\n";
        /// <summary>
        /// Values stored in the TinyInt column Sex; addStandardKunden creates its customers with 0.
        /// </summary>
        public const byte SEX_UNBENANNT = 0;
        public const byte SEX_FRAU = 1;
        public const byte SEX_MANN = 2;
        /// <summary>
        /// Reserved customer numbers of the two standard customers created by addStandardKunden.
        /// isStandardKunden tests for exactly these two values. fillAutoCompleteDaten leaves them
        /// out by reading only KundenNr &gt; 0.
        /// </summary>
        public const int STANDARDNR = -1;
        public const int PSEUDONR = -2;
        /// <summary>
        /// Mode values for doInsertUpdateKunden. They are int constants, but its parameter is a
        /// byte, which C# accepts because the constant values fit.
        /// </summary>
        public const int MODE_INSERT = 1;
        public const int MODE_UPDATE = 2;

        /// <summary>
        /// These fields mirror the Stamm..Kunden columns of the same names. The constructor sets
        /// them once; afterwards only geburtstag and isBeihilfeberechtigt can change, through their
        /// setters.
        /// </summary>
        private int kundenNr;
        private byte sex;
        private string titel;
        private string vorname;
        private string nachname;
        private string strasse;
        private string plz;
        private string ort;
        private string telefon;
        private string fax;
        private string eMail;
        private DateTime geburtstag;
        private string anspNachname;
        private string anspVorname;
        private string anspTelefon;
        private string bemerkung;
        private DateTime lastRezept;
        private bool isAmLeben;
        private DateTime angelegtAm;
        private int angelegtVon;
        private DateTime bearbeitetAm;
        private int bearbeitetVon;
        /// <summary>
        /// A value of 0 means no card: doInsertUpdateKunden writes it as NULL.
        /// </summary>
        private long apothekenCardNr;
        private bool isHausApoModel;
        /// <summary>
        /// Not written by the INSERT or UPDATE in doInsertUpdateKunden. Only
        /// doSaveZuzahlungBisJJJJMM stores it, and it saves values of zero or less as NULL.
        /// </summary>
        private int zuzahlungBisJJJJMM;
        private bool isEinwilligung;
        private bool isBeihilfeberechtigt;

        /// <summary>
        /// Maps a postal code to the distinct place names seen with it, so two customers with the
        /// same code but different places give a list of two. fillAutoCompleteDaten rebuilds it and
        /// updateAutoCompleteDaten extends it. It is public and mutable, and callers read it
        /// directly.
        /// </summary>
        public static Dictionary<string, ArrayList> dicPlzOrt = new Dictionary<string, ArrayList>();
        /// <summary>
        /// These autocomplete sources are created lazily. fillAutoCompleteDaten creates all five
        /// together, which is why the getters and updateAutoCompleteDaten can each check a single
        /// one for null.
        /// </summary>
        private static System.Windows.Forms.AutoCompleteStringCollection autoCompleteTitel;
        private static System.Windows.Forms.AutoCompleteStringCollection autoCompleteNachname;
        private static System.Windows.Forms.AutoCompleteStringCollection autoCompleteVorname;
        private static System.Windows.Forms.AutoCompleteStringCollection autoCompleteStrasse;
        private static System.Windows.Forms.AutoCompleteStringCollection autoCompleteOrt;

        /// <summary>
        /// Keyed by insurance number only. If the database returns several rows with the same
        /// VersNr but different KassenIK, the cache keeps just the first.
        /// </summary>
        public static Dictionary<string, VersKundeSatz> versKundenCacheDIC = new Dictionary<string, VersKundeSatz>();
        /// <summary>
        /// False while fillVersKundenCache runs and after it fails. It becomes true only once both
        /// of its passes have completed.
        /// </summary>
        public static bool isVersKundenCacheFilled = false;

        /// <summary>
        /// Stores every value as passed, without checks or conversion. MinValue dates and a card
        /// number of 0 are kept as they are here; they become NULL only when doInsertUpdateKunden
        /// writes them.
        /// </summary>
        public Kunden(int kundenNr, byte sex, string titel, string vorname, string nachname, string strasse,
                      string plz, string ort, string telefon, string fax, string eMail, DateTime geburtstag,
                      string anspNachname, string anspVorname, string anspTelefon, string bemerkung,
                      DateTime lastRezept, bool isAmLeben, DateTime angelegtAm, int angelegtVon, DateTime bearbeitetAm,
                      int bearbeitetVon, long apothekenCardNr, bool isHausApoModel, int zuzahlungBisJJJJMM, bool isEinwilligung, bool isBeihilfeberechtigt)
        {
            this.kundenNr = kundenNr;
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
            this.lastRezept = lastRezept;
            this.isAmLeben = isAmLeben;
            this.angelegtAm = angelegtAm;
            this.angelegtVon = angelegtVon;
            this.bearbeitetAm = bearbeitetAm;
            this.bearbeitetVon = bearbeitetVon;
            this.apothekenCardNr = apothekenCardNr;
            this.isHausApoModel = isHausApoModel;
            this.zuzahlungBisJJJJMM = zuzahlungBisJJJJMM;
            this.isEinwilligung = isEinwilligung;
            this.isBeihilfeberechtigt = isBeihilfeberechtigt;
        }

        public int KundenNr
        {
            get { return kundenNr;}
        }
        public byte Sex
        {
            get { return sex; }
        }
        public string Titel
        {
            get { return titel; }
        }
        public string Vorname
        {
            get { return vorname; }
        }
        public string Nachname
        {
            get { return nachname; }
        }
        public string Strasse
        {
            get { return strasse; }
        }
        public string Plz
        {
            get { return plz; }
        }
        public string Ort
        {
            get { return ort; }
        }
        public string Telefon
        {
            get { return telefon; }
        }
        public string Fax
        {
            get { return fax; }
        }
        public string EMail
        {
            get { return eMail; }
        }
        /// <summary>
        /// One of only two writable properties. The setter changes the in-memory value only;
        /// nothing reaches the database until a save method runs.
        /// </summary>
        public DateTime Geburtstag
        {
            get { return geburtstag; }
            set { geburtstag = value; }
        }
        public string AnspNachname
        {
            get { return anspNachname; }
        }
        public string AnspVorname
        {
            get { return anspVorname; }
        }
        public string AnspTelefon
        {
            get { return anspTelefon; }
        }
        public string Bemerkung
        {
            get { return bemerkung; }
        }
        public DateTime LastRezept
        {
            get { return lastRezept; }
        }
        public bool IsAmLeben
        {
            get { return isAmLeben; }
        }
        public DateTime AngelegtAm
        {
            get { return angelegtAm; }
        }
        public int AngelegtVon
        {
            get { return angelegtVon; }
        }
        public DateTime BearbeitetAm
        {
            get { return bearbeitetAm; }
        }
        public int BearbeitetVon
        {
            get { return bearbeitetVon; }
        }
        public long ApothekenCardNr
        {
            get { return apothekenCardNr; }
        }
        public bool IsHausApoModel
        {
            get { return isHausApoModel; }
        }
        public int ZuzahlungBisJJJJMM
        {
            get { return zuzahlungBisJJJJMM; }
        }
        public bool IsEinwilligung
        {
            get { return isEinwilligung; }
        }
        /// <summary>
        /// Writable like Geburtstag. The new value is stored only by a later doInsertKunden or
        /// doUpdateKunden.
        /// </summary>
        public bool IsBeihilfeberechtigt
        {
            get { return isBeihilfeberechtigt; }
            set { isBeihilfeberechtigt = value; }
        }

        /// <summary>
        /// Trim removes the leading space when vorname is empty. For example, vorname "" and
        /// nachname "N" with street "S", postal code "P" and place "O" give "N, S, P O".
        /// </summary>
        public override string ToString()
        {
            return (vorname + " " + nachname).Trim() + ", " + strasse + ", " + plz + " " + ort;
        }

        /// <summary>
        /// Each getter triggers the load on first use. Because fillAutoCompleteDaten fills all five
        /// lists and dicPlzOrt in one pass, the first call to any getter also prepares the others.
        /// Exceptions from the load reach the caller.
        /// </summary>
        public static AutoCompleteStringCollection getAutoCompleteTitel()
        {
            if (autoCompleteTitel == null)
                fillAutoCompleteDaten();

            return autoCompleteTitel;
        }

        public static AutoCompleteStringCollection getAutoCompleteNachname()
        {
            if (autoCompleteNachname == null)
                fillAutoCompleteDaten();

            return autoCompleteNachname;
        }
        
        public static AutoCompleteStringCollection getAutoCompleteVorname()
        {
            if (autoCompleteVorname == null)
                fillAutoCompleteDaten();

            return autoCompleteVorname;
        }
        
        public static AutoCompleteStringCollection getAutoCompleteStrasse()
        {
            if (autoCompleteStrasse == null)
                fillAutoCompleteDaten();

            return autoCompleteStrasse;
        }
        
        public static AutoCompleteStringCollection getAutoCompleteOrt()
        {
            if (autoCompleteOrt == null)
                fillAutoCompleteDaten();

            return autoCompleteOrt;
        }

        /* Lädt die vorhandenen Daten in die Autocomplete-Liste. */
        private static void fillAutoCompleteDaten()
        {
            SqlConnection con = null;
            SqlDataReader rdr = null;

            // The earlier collections are emptied before they are replaced. A control that still
            // holds a former instance therefore ends up with an empty list rather than stale
            // entries.
            if (autoCompleteTitel != null)
                autoCompleteTitel.Clear();
            if (autoCompleteNachname != null)
                autoCompleteNachname.Clear();
            if (autoCompleteVorname != null)
                autoCompleteVorname.Clear();
            if (autoCompleteStrasse != null)
                autoCompleteStrasse.Clear();
            if (autoCompleteOrt != null)
                autoCompleteOrt.Clear();


            autoCompleteTitel = new AutoCompleteStringCollection();
            autoCompleteNachname = new AutoCompleteStringCollection();
            autoCompleteVorname = new AutoCompleteStringCollection();
            autoCompleteStrasse = new AutoCompleteStringCollection();
            autoCompleteOrt = new AutoCompleteStringCollection();

            // dicPlzOrt stays the same dictionary instance; only its content is rebuilt.
            dicPlzOrt.Clear();

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                // KundenNr > 0 leaves out the standard customers -1 and -2 and any other
                // non-positive numbers, so they never appear as suggestions.
                cmd.CommandText = "SELECT\n" +
                                "   Titel\n" +
                                " , Vorname\n" +
                                " , Nachname\n" +
                                " , Strasse\n" +
                                " , Plz\n" +
                                " , Ort\n" +
                                "FROM\n" +
                                "   Stamm..Kunden\n" +
                                "WHERE\n" +
                                "   KundenNr > 0";
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    // The Length checks below need non-null strings from these Tools getters; a
                    // null would throw and end the whole load through the catch block.
                    string titel = Tools.getStringField(rdr, "Titel");
                    string nachname = Tools.getStringField(rdr, "Nachname");
                    string vorname = Tools.getStringField(rdr, "Vorname");
                    string strasse = Tools.getStringField(rdr, "Strasse");
                    string ort = Tools.getStringField(rdr, "Ort");
                    string plz = Tools.getStringField(rdr, "Plz");

                    // Drops the last space-separated word, so "Long Road 12a" becomes "Long Road".
                    // If the street has no space, or its only space is at index 0, the street is
                    // left unchanged.
                    int posSpace = strasse.LastIndexOf(' ');
                    if (posSpace > 0)
                    {
                        strasse = strasse.Substring(0, posSpace);
                    }
                    //Abschluss evtl. vorhandener numerischer Anhänge
                    while (strasse.Length > 0 && Tools.IsNumeric(strasse.Substring(strasse.Length - 1, 1)))
                    {
                        // Removes one trailing character per pass and trims what remains. "Weg12"
                        // loses "2" and then "1", provided Tools.IsNumeric accepts each of them,
                        // and ends as "Weg". The Length guard stops the loop once the string is
                        // empty.
                        strasse = strasse.Remove(strasse.Length -1).Trim();                            
                    }

                    // Checking Contains before Add keeps each list free of duplicates and empty
                    // strings.
                    if (titel.Length > 0 && !autoCompleteTitel.Contains(titel))
                        autoCompleteTitel.Add(titel);
                    if (nachname.Length > 0 && !autoCompleteNachname.Contains(nachname))
                        autoCompleteNachname.Add(nachname);
                    if (vorname.Length > 0 && !autoCompleteVorname.Contains(vorname))
                        autoCompleteVorname.Add(vorname);
                    if (strasse.Length > 0 && !autoCompleteStrasse.Contains(strasse))
                        autoCompleteStrasse.Add(strasse);
                    if (ort.Length > 0 && !autoCompleteOrt.Contains(ort))
                        autoCompleteOrt.Add(ort);

                    // A pair enters dicPlzOrt only when both parts are present. A code seen again
                    // gets the place appended unless its list already contains it.
                    if (plz.Length > 0 && ort.Length > 0)
                    {
                        ArrayList al;
                        if (dicPlzOrt.TryGetValue(plz, out al))
                        {
                            if (!al.Contains(ort))
                            {
                                al.Add(ort);                                
                            }
                        }
                        else
                        {
                            al = new ArrayList();
                            al.Add(ort);                            
                            dicPlzOrt.Add(plz, al);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown. The five collections already exist at this
                // point and may be only partly filled, so the null checks in the getters will not
                // start another load.
                Log.getInstance().error("Kunden", "Exception bei Methode: fillAutoCompleteDaten():" + NL + NL + ex.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before the connection, on both success and failure.
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /* Neue Daten in der Autocomplete-Liste hinterlegen. */
        private static void updateAutoCompleteDaten(Kunden kunden)
        {
            // There is nothing to extend until the lists have been loaded once. Before that, the
            // getters read the saved row straight from the database.
            if (autoCompleteTitel == null)
                return;

            // Adds each non-empty value that is not listed yet. Strasse is added as entered,
            // without the house-number stripping that fillAutoCompleteDaten applies.
            if (kunden.Titel.Length > 0 && !autoCompleteTitel.Contains(kunden.Titel))
                autoCompleteTitel.Add(kunden.Titel);
            if (kunden.Nachname.Length > 0 && !autoCompleteNachname.Contains(kunden.Nachname))
                autoCompleteNachname.Add(kunden.Nachname);
            if (kunden.Vorname.Length > 0 && !autoCompleteVorname.Contains(kunden.Vorname))
                autoCompleteVorname.Add(kunden.Vorname);
            if (kunden.Strasse.Length > 0 && !autoCompleteStrasse.Contains(kunden.Strasse))
                autoCompleteStrasse.Add(kunden.Strasse);
            // dicPlzOrt is touched only when the place is new to autoCompleteOrt. A known place
            // under a new postal code therefore reaches dicPlzOrt only at the next full load.
            if (kunden.Ort.Length > 0 && !autoCompleteOrt.Contains(kunden.Ort))
            {
                autoCompleteOrt.Add(kunden.Ort);

                if (kunden.Plz.Length > 0 && kunden.Ort.Length > 0)
                {
                    ArrayList al;
                    if (dicPlzOrt.TryGetValue(kunden.Plz, out al))
                    {
                        if (!al.Contains(kunden.Ort))
                        {
                            al.Add(kunden.Ort);
                        }
                    }
                    else
                    {
                        al = new ArrayList();
                        al.Add(kunden.Ort);
                        dicPlzOrt.Add(kunden.Plz, al);
                    }
                }
            }
        }

        /* Alle im System vorliegenden VersichertenenNr-Kundendaten ermitteln und per Statischem Dictionary-Cache bereitstellen */
        public static void fillVersKundenCache()
        {
            SqlConnection con = null;
            SqlDataReader rdr = null;

            // The cache is cleared and marked unfilled first, so readers see an empty, not-ready
            // cache if a later step throws.
            versKundenCacheDIC.Clear();
            isVersKundenCacheFilled = false;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                // The LEFT OUTER JOIN keeps insurance numbers that have no matching customer.
                // Their customer columns come back as NULL and pass through the Tools getters.
                cmd.CommandText = "SELECT\n" +
                                  "   VNr.VersNr\n" +
                                  " , VNr.KassenIK\n" +
                                  " , VNr.KundenNr\n" +
                                  " , Kun.Titel\n" +
                                  " , Kun.Vorname\n" +
                                  " , Kun.Nachname\n" +
                                  " , Kun.Strasse\n" +
                                  " , Kun.Plz\n" +
                                  " , Kun.Ort\n" +
                                  " , Kun.Geburtstag\n" +
                                  " , Kun.IsHausApoModel\n" +
                                  " , Kun.LastRezept\nFROM\n" +
                                  "   Stamm..VersichertenNr VNr\n" +
                                  "LEFT OUTER JOIN\n" +
                                  "   Stamm..Kunden Kun ON\n" +
                                  "   VNr.KundenNr = Kun.KundenNr";
                rdr = cmd.ExecuteReader();

                string versichertenNr;
                int kundenNr;
                while (rdr.Read())
                {
                    versichertenNr = Tools.getStringField(rdr, "VersNr");
                    int kassenIK = Tools.getIntField(rdr, "KassenIK");
                    kundenNr = Tools.getIntField(rdr, "KundenNr");
                    // The first row per VersNr wins and later duplicates are skipped. The trailing
                    // "" and 0 are filled in by the second pass below.
                    if (!versKundenCacheDIC.ContainsKey(versichertenNr))
                        versKundenCacheDIC.Add(versichertenNr, new VersKundeSatz(versichertenNr, kundenNr,
                                                                                 Tools.getStringField(rdr, "Titel"),
                                                                                 Tools.getStringField(rdr, "Vorname"),
                                                                                 Tools.getStringField(rdr, "Nachname"),
                                                                                 Tools.getStringField(rdr, "Strasse"),
                                                                                 Tools.getStringField(rdr, "Plz"),
                                                                                 Tools.getStringField(rdr, "Ort"),
                                                                                 Tools.getDateTimeField(rdr, "Geburtstag"),
                                                                                 Tools.getBooleanField(rdr, "IsHausApoModel"),
                                                                                 Tools.getDateTimeField(rdr, "LastRezept"),
                                                                                 "",
                                                                                 0
                                                                                 ));
                }
                // The reader has to be closed here because the loop below sends more commands on
                // the same connection. SqlClient allows only one open reader per connection unless
                // multiple active result sets are enabled.
                rdr.Close();
                rdr = null;

                // Second pass: for each entry, asks VersichertenNr for the customer's current
                // number, using the open connection. Without a current number the entry gets ""
                // and 0. Only the entries change while the values are enumerated, not the
                // dictionary, so the enumeration stays valid.
                foreach (VersKundeSatz versKundeSatz in versKundenCacheDIC.Values)
                {
                    VersichertenNr vn = VersichertenNr.getAktuelleVersNrWithCon(con, versKundeSatz.KundenNr);
                    string aktVersichertenNr;
                    int aktKassenNrVersAusweis;
                    if (vn == null)
                    {
                        aktVersichertenNr = "";
                        aktKassenNrVersAusweis = 0;
                    }
                    else
                    {
                        aktVersichertenNr = vn.VersNr;
                        aktKassenNrVersAusweis = vn.KassenIK;
                    }
                    versKundeSatz.AktVersichertenNr = aktVersichertenNr;
                    versKundeSatz.AktKassenNrVersAusweis = aktKassenNrVersAusweis;
                }
                isVersKundenCacheFilled = true;
            }
            catch (Exception oex)
            {
                // Rethrown after logging. isVersKundenCacheFilled stays false, and the cache may
                // hold only part of the rows.
                Log.getInstance().error(nameof(fillVersKundenCache), "Fehler beim Ermitteln der Kundendaten", oex);
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /* VersichertenNr-Kundendaten aktualisieren, falls sich die aktuelle Versichertennummer geändert hat, diese löschen, um auf die neue verweisen zu können */
        public static void updateVersKundenCache(string versNr, int kassenNrVersAusweis, string aktVersNr, int aktKassenNrVersAusweis, Kunden kunden)
        {
            // Removes the old key when the number has changed. With versNr "A" and aktVersNr "B",
            // "A" no longer resolves. When both numbers are equal, the entry stays so it can be
            // updated in place below.
            VersKundeSatz vks = null;

            if (versNr != aktVersNr)
                versKundenCacheDIC.Remove(versNr);

            // An empty new number or a missing customer ends the update here, after any removal
            // above.
            if (string.IsNullOrEmpty(aktVersNr) || kunden == null)
                return;

            // This lookup can only succeed when versNr equals aktVersNr, because otherwise versNr
            // was just removed. In that case name, address, birth date and flags are refreshed,
            // while VersichertenNr and both Akt fields keep their values.
            if (versKundenCacheDIC.TryGetValue(versNr, out vks))
            {
                vks.Titel = kunden.Titel;
                vks.Nachname = kunden.Nachname;
                vks.Vorname = kunden.Vorname;
                vks.Strasse = kunden.Strasse;
                vks.Plz = kunden.Plz;
                vks.Ort = kunden.Ort;
                vks.Geburtstag = kunden.Geburtstag;
                vks.IsHausApoModel = kunden.IsHausApoModel;
                vks.LastRezept = kunden.LastRezept;
            }
            else
            {
                // Otherwise a new entry is built under aktVersNr. Dictionary.Add throws when that
                // key already exists; the empty catch swallows this, so the existing entry for
                // aktVersNr stays as it was.
                vks = new VersKundeSatz(aktVersNr, kunden.kundenNr, kunden.Titel, kunden.Vorname, kunden.Nachname, kunden.Strasse, kunden.Plz, kunden.Ort, kunden.Geburtstag, kunden.IsHausApoModel, kunden.LastRezept, aktVersNr, aktKassenNrVersAusweis);
                try
                {
                    versKundenCacheDIC.Add(aktVersNr, vks);
                }
                catch
                {

                }
            }
        }
      
        /* Prüfen, ob eine bestimmte VersichertenNr schon im Cache liegt */
        public static bool isCachedVersNrExists(string versNr, int kassenNrVersAusweis)
        {
            // Checks the key only. The answer reflects the cache, which stays empty until
            // fillVersKundenCache has run.
            return versKundenCacheDIC.ContainsKey(versNr);
        }

        /* Liefert true wenn es sich um einen Standardkunden handelt, der nicht editierbar, 
         * aber für Kunden- und Rezeptsuche und -eingabe wichtig ist */
        public static bool isStandardKunden(int kundenNr)
        {
            return (kundenNr == STANDARDNR || kundenNr == PSEUDONR);
        }

        /// <summary>
        /// Returns null when no row matches. When rows exist, only the first one is read and turned
        /// into an instance.
        /// </summary>
        public static Kunden getKundenForNr(int kundenNr)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;
            Kunden retKunden = null;
            SqlDataReader rdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "SELECT * FROM Stamm..Kunden WHERE KundenNr = @KundenNr";
                // The number is passed as a typed Int parameter rather than spliced into the SQL
                // text.
                cmd.Parameters.Add("@KundenNr", SqlDbType.Int);
                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Prepare();

                rdr = cmd.ExecuteReader();

                if (rdr.HasRows)
                {
                    rdr.Read();
                    retKunden = getKundenFromSdr(rdr);
                }
                return retKunden;
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: getKundenForNr():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Works like getKundenForNr but is keyed by card number. If several rows share a card
        /// number, the query has no ORDER BY, so whichever row the server returns first is used.
        /// </summary>
        public static Kunden getKundenForApothekenCardNr(long apothekenCardNr)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;
            Kunden retKunden = null;
            SqlDataReader rdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "SELECT * FROM Stamm..Kunden WHERE ApothekenCardNr = @ApothekenCardNr";
                cmd.Parameters.Add("@ApothekenCardNr", SqlDbType.BigInt);
                cmd.Parameters["@ApothekenCardNr"].Value = apothekenCardNr;
                cmd.Prepare();

                rdr = cmd.ExecuteReader();

                if (rdr.HasRows)
                {
                    rdr.Read();
                    retKunden = getKundenFromSdr(rdr);
                }
                return retKunden;
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: getKundenForApothekenCardNr():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads the current row by column name, so the caller must already have moved the reader
        /// onto a row with Read. It serves the Kunden-only queries and also the joined
        /// VersichertenNr queries, whose SELECT * includes all Kunden columns.
        /// </summary>
        private static Kunden getKundenFromSdr(SqlDataReader sdr)
        {
            return new Kunden(
            Tools.getIntField(sdr, "KundenNr"),
            Tools.getByteField(sdr, "Sex"),
            Tools.getStringField(sdr, "Titel"),
            Tools.getStringField(sdr, "Vorname"),
            Tools.getStringField(sdr, "Nachname"),
            Tools.getStringField(sdr, "Strasse"),
            Tools.getStringField(sdr, "Plz"),
            Tools.getStringField(sdr, "Ort"),
            Tools.getStringField(sdr, "Telefon"),
            Tools.getStringField(sdr, "Fax"),
            Tools.getStringField(sdr, "EMail"),
            Tools.getDateTimeField(sdr, "Geburtstag"),
            Tools.getStringField(sdr, "AnspNachname"),
            Tools.getStringField(sdr, "AnspVorname"),
            Tools.getStringField(sdr, "AnspTelefon"),
            Tools.getStringField(sdr, "Bemerkung"),
            Tools.getDateTimeField(sdr, "LastRezept"),
            Tools.getBooleanField(sdr, "IsAmLeben"),
            Tools.getDateTimeField(sdr, "AngelegtAm"),
            Tools.getIntField(sdr, "AngelegtVon"),
            Tools.getDateTimeField(sdr, "BearbeitetAm"),
            Tools.getIntField(sdr, "BearbeitetVon"),
            Tools.getInt64Field(sdr, "ApothekenCardNr"),
            Tools.getBooleanField(sdr, "IsHausApoModel"),
            Tools.getIntField(sdr, "ZuzahlungBisJJJJMM"),
            Tools.getBooleanField(sdr, "IsEinwilligung"),
            Tools.getBooleanField(sdr, "IsBeihilfeberechtigt")
            );
        }

        /// <summary>
        /// Returns true when at least one row was deleted and false when the number does not exist.
        /// Errors are logged and rethrown. The statement removes only the Kunden row.
        /// </summary>
        public static bool doDeleteKunde(int kundenNr)
        {
            SqlConnection con = null;
            bool retVal = false;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "DELETE FROM Stamm..Kunden WHERE KundenNr = @kundenNr";
                cmd.Parameters.Add("@kundenNr", SqlDbType.Int);
                cmd.Parameters["@kundenNr"].Value = kundenNr;
                cmd.Prepare();

                retVal = (cmd.ExecuteNonQuery() > 0);
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: doDeleteKunde():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Deletes every row, standard customers included, which addStandardKunden can create
        /// again. It returns true only if the table held rows.
        /// </summary>
        public static bool doDeleteAllKunden()
        {
            SqlConnection con = null;
            bool retVal = false;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "DELETE FROM Stamm..Kunden";                
                retVal = (cmd.ExecuteNonQuery() > 0);
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: doDeleteAllKunden():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Both wrappers return true only when their statement affected a row; otherwise the user
        /// sees a warning box and false comes back.
        /// </summary>
        public bool doInsertKunden()
        {
            return doInsertUpdateKunden(MODE_INSERT);
        }

        public bool doUpdateKunden()
        {
            return doInsertUpdateKunden(MODE_UPDATE);
        }

        /// <summary>
        /// Builds the INSERT or UPDATE text for the mode, binds every column from the instance
        /// properties, and executes the statement on a fresh connection.
        /// </summary>
        private bool doInsertUpdateKunden(byte insertUpdate)
        {
            string dbCmd = "";
            SqlConnection con = null;
            SqlDateTime sqlNull = SqlDateTime.Null;
            bool retVal = false;

            // A mode other than the two constants would leave dbCmd empty; both public callers
            // pass one of them.
            switch (insertUpdate)
            {
                case MODE_INSERT:
                    Log.getInstance().info(this, "MODE_INSERT Kunde");
                    // Lists every column except ZuzahlungBisJJJJMM, which only
                    // doSaveZuzahlungBisJJJJMM writes.
                    dbCmd = "INSERT INTO stamm..Kunden " +
                            "(KundenNr, Sex, Titel, Vorname, Nachname, Strasse, Plz, Ort, Telefon, Fax, EMAil, Geburtstag, " +
                            "AnspNachname, AnspVorname, AnspTelefon, Bemerkung, LastRezept, IsAmLeben, " +
                            "AngelegtAm, AngelegtVon, " +
                            "BearbeitetAm, BearbeitetVon, " +
                            "ApothekenCardNr, " +
                            "IsHausApoModel, " +
                            "IsEinwilligung, " +
                            "IsBeihilfeberechtigt" +                            
                            ") Values (" +
                            "@KundenNr, @Sex, @Titel, @Vorname, @Nachname, @Strasse, @Plz, @Ort, @Telefon, @Fax, @EMAil, @Geburtstag, @AnspNachname, @AnspVorname, @AnspTelefon, @Bemerkung, @LastRezept, @IsAmLeben, " +
                            "@AngelegtAm, @AngelegtVon, " +
                            "@BearbeitetAm, @BearbeitetVon, " +
                            "@ApothekenCardNr, " +
                            "@IsHausApoModel, " +
                            "@IsEinwilligung, " +
                            "@IsBeihilfeberechtigt" +                            
                            ")";

                    break;
                case MODE_UPDATE:
                    Log.getInstance().info(this, "MODE_UPDATE Kunde");
                    // KundenNr is both set and used in the WHERE clause from the same parameter,
                    // so an update cannot change the key. The row is found by the instance's own
                    // KundenNr.
                    dbCmd = "UPDATE stamm..Kunden SET " +
                            "KundenNr = @KundenNr, Sex = @Sex, Titel = @Titel, Vorname = @Vorname, Nachname = @Nachname, Strasse = @Strasse, Plz = @Plz, Ort = @Ort, Telefon = @Telefon, " +
                            "Fax = @Fax, EMail = @EMail, Geburtstag = @Geburtstag, AnspNachname = @AnspNachname, AnspVorname = @AnspVorname, AnspTelefon = @AnspTelefon, Bemerkung = @Bemerkung, LastRezept = @LastRezept, IsAmLeben = @IsAmLeben, " +
                            "AngelegtAm = @AngelegtAm, AngelegtVon = @AngelegtVon, " +
                            "BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon, " +
                            "ApothekenCardNr = @ApothekenCardNr, " +
                            "IsHausApoModel = @IsHausApoModel, " +
                            "IsEinwilligung = @IsEinwilligung, " +
                            "IsBeihilfeberechtigt = @IsBeihilfeberechtigt" +
                            " WHERE KundenNr = @KundenNr";
                    break;
            }

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();

                con.Open();

                SqlCommand cmd = new SqlCommand(dbCmd, con);
                // Passing false leaves out @ZuzahlungBisJJJJMM, matching both statements above.
                // Every parameter named in the text must be added here, or execution fails.
                getSqlCommandParameter(ref cmd, false);

                sqlNull = SqlDateTime.Null;

                cmd.Parameters["@KundenNr"].Value = KundenNr;
                cmd.Parameters["@Sex"].Value = Sex;
                cmd.Parameters["@Titel"].Value = Titel;
                cmd.Parameters["@Vorname"].Value = Vorname;
                cmd.Parameters["@Nachname"].Value = Nachname;
                cmd.Parameters["@Strasse"].Value = Strasse;
                cmd.Parameters["@Plz"].Value = Plz;
                cmd.Parameters["@Ort"].Value = Ort;
                cmd.Parameters["@Telefon"].Value = Telefon;
                cmd.Parameters["@Fax"].Value = Fax;
                cmd.Parameters["@EMail"].Value = EMail;
                // Dates at or before SqlDateTime.MinValue (1 January 1753) are sent as NULL. For
                // example, DateTime.MinValue, year 1, becomes NULL instead of causing an
                // out-of-range error.
                if (Geburtstag <= SqlDateTime.MinValue.Value)
                    cmd.Parameters["@Geburtstag"].Value = sqlNull;
                else
                    cmd.Parameters["@Geburtstag"].Value = Geburtstag;
                cmd.Parameters["@AnspNachname"].Value = AnspNachname;
                cmd.Parameters["@AnspVorname"].Value = AnspVorname;
                cmd.Parameters["@AnspTelefon"].Value = AnspTelefon;
                cmd.Parameters["@Bemerkung"].Value = Bemerkung;
                cmd.Parameters["@IsEinwilligung"].Value = IsEinwilligung;
                cmd.Parameters["@IsBeihilfeberechtigt"].Value = IsBeihilfeberechtigt;
                
                if (LastRezept <= SqlDateTime.MinValue.Value)
                    cmd.Parameters["@LastRezept"].Value = sqlNull;
                else
                    cmd.Parameters["@LastRezept"].Value = LastRezept;
                cmd.Parameters["@IsAmLeben"].Value = IsAmLeben;
                if (AngelegtAm <= SqlDateTime.MinValue.Value)
                    cmd.Parameters["@AngelegtAm"].Value = sqlNull;
                else
                    cmd.Parameters["@AngelegtAm"].Value = AngelegtAm;
                cmd.Parameters["@AngelegtVon"].Value = AngelegtVon;
                if (BearbeitetAm <= SqlDateTime.MinValue.Value)
                    cmd.Parameters["@BearbeitetAm"].Value = sqlNull;
                else
                    cmd.Parameters["@BearbeitetAm"].Value = BearbeitetAm;
                cmd.Parameters["@BearbeitetVon"].Value = BearbeitetVon;
                // A card number of 0 is stored as NULL, matching the "no card" meaning in the
                // constructor values.
                if (ApothekenCardNr == 0)
                    cmd.Parameters["@ApothekenCardNr"].Value = sqlNull;
                else
                    cmd.Parameters["@ApothekenCardNr"].Value = ApothekenCardNr;
                cmd.Parameters["@IsHausApoModel"].Value = IsHausApoModel;
                cmd.Parameters["@IsEinwilligung"].Value = IsEinwilligung;
                cmd.Parameters["@IsBeihilfeberechtigt"].Value = IsBeihilfeberechtigt;                

                // Zero affected rows, for instance when an UPDATE names a KundenNr that is not in
                // the table, show a warning box and return false without throwing.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    retVal = true;
                    Log.getInstance().info(this, "INSERT/UPDATE des Kunden war erfolgreich!");
                }
                else
                {
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "Kunden", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Log.getInstance().info(this, string.Format("Kunden-Datensatz - KundenNr.: {0} wurde nicht gespeichert.", KundenNr));
                }

                // Runs after a successful save and also after the zero-row warning, adding the
                // instance's values to the autocomplete lists if they are loaded.
                updateAutoCompleteDaten(this);
            }
            catch (Exception exp)
            {
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateKunden():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            return retVal;
        }

        public static void getSqlCommandParameter(ref SqlCommand sqlCmd, bool isAllValues)
        {
            sqlCmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));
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
            sqlCmd.Parameters.Add(new SqlParameter("@LastRezept", SqlDbType.SmallDateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@IsAmLeben", SqlDbType.Bit));
            sqlCmd.Parameters.Add(new SqlParameter("@AngelegtAm", SqlDbType.DateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@AngelegtVon", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@ApothekenCardNr", SqlDbType.BigInt));
            sqlCmd.Parameters.Add(new SqlParameter("@IsHausApoModel", SqlDbType.Bit));
            sqlCmd.Parameters.Add(new SqlParameter("@IsEinwilligung", SqlDbType.Bit));
            sqlCmd.Parameters.Add(new SqlParameter("@IsBeihilfeberechtigt", SqlDbType.Bit));
            if (isAllValues)
                sqlCmd.Parameters.Add(new SqlParameter("@ZuzahlungBisJJJJMM", SqlDbType.Int));            
        }

        /// <summary>
        /// Writes this instance's ZuzahlungBisJJJJMM to the row given by the kundenNr argument,
        /// which does not have to be this instance's number. Zero or negative values are saved as
        /// NULL. The affected row count is ignored.
        /// </summary>
        public void doSaveZuzahlungBisJJJJMM(int kundenNr)
        {
            SqlConnection con = null;
           
            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "UPDATE stamm..Kunden SET ZuzahlungBisJJJJMM = @ZuzahlungBisJJJJMM WHERE KundenNr = @kundenNr";
                cmd.Parameters.Add("@kundenNr", SqlDbType.Int);
                cmd.Parameters.Add(new SqlParameter("@ZuzahlungBisJJJJMM", SqlDbType.Int));
                cmd.Parameters["@kundenNr"].Value = kundenNr;
                if (ZuzahlungBisJJJJMM > 0)
                    cmd.Parameters["@ZuzahlungBisJJJJMM"].Value = ZuzahlungBisJJJJMM;
                else
                    cmd.Parameters["@ZuzahlungBisJJJJMM"].Value = DBNull.Value;
                cmd.Prepare();

                cmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                Log.getInstance().error(this, "Exception bei Methode: doSaveZuzahlungBisJJJJMM():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }        

        /* Datum LastRezept sichern */
        public static void doSaveLastRezeptWithCon(int kundenNr, DateTime lastRezept, ref SqlConnection con)
        {            
            // With a null con, a new connection is opened and handed back through ref; the caller
            // then owns it and must close it, because this method never closes a connection. An
            // open connection passed in is simply reused.
            try
            {
                if (con == null)
                {
                    con = DBWork.getConnectionForCatalogSTAMM();
                    con.Open();
                }

                SqlCommand cmd = con.CreateCommand();
                //
                cmd.CommandText = "UPDATE stamm..Kunden SET LastRezept = @LastRezept WHERE KundenNr = @kundenNr";
                cmd.Parameters.Add("@kundenNr", SqlDbType.Int);
                cmd.Parameters.Add(new SqlParameter("@LastRezept", SqlDbType.SmallDateTime));
                cmd.Parameters["@kundenNr"].Value = kundenNr;
                //
                if (lastRezept <= SqlDateTime.MinValue.Value)
                    cmd.Parameters["@LastRezept"].Value = SqlDateTime.Null;
                else
                    cmd.Parameters["@LastRezept"].Value = lastRezept;
                // The NULL mapping for early dates above matches doInsertUpdateKunden. The row
                // count is ignored, so an unknown kundenNr passes without notice.
                cmd.Prepare();
                //
                cmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: doSaveLastRezeptWithCon():" + NL + NL + exp.ToString());
                throw;
            }
        }

        /* Einwilligung des Kunden sichern */
        public static void doSaveIsEinwilligunWithCon(int kundenNr, bool isEinwilligung, ref SqlConnection con)
        {            
            // Handles the connection like doSaveLastRezeptWithCon: a null con is replaced by an
            // opened one that the caller must close.
            try
            {
                if (con == null)
                {
                    con = DBWork.getConnectionForCatalogSTAMM();
                    con.Open();
                }

                SqlCommand cmd = con.CreateCommand();
                //
                cmd.CommandText = "UPDATE stamm..Kunden SET IsEinwilligung = @IsEinwilligung WHERE KundenNr = @KundenNr";
                cmd.Parameters.Add("@KundenNr", SqlDbType.Int);
                cmd.Parameters.Add(new SqlParameter("@IsEinwilligung", SqlDbType.Bit));
                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Parameters["@IsEinwilligung"].Value = isEinwilligung;
                cmd.Prepare();
                //
                cmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: doSaveIsEinwilligunWithCon():" + NL + NL + exp.ToString());
                throw;
            }
        }

        /* Prüfen, ob eine Kundennummer schon angelegt wurde */
        public static bool isKundenNrExists(int kundenNr)
        {
            // Only HasRows is checked and no row is read. Each call opens its own connection, and
            // getFreeKundenNr repeats this for every number it probes.
            SqlConnection con = null;
            SqlDataReader rdr = null;
            bool retVal = false;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "SELECT * FROM stamm..Kunden WHERE KundenNr = @kundenNr";

                cmd.Parameters.Add("@kundenNr", SqlDbType.Int);
                cmd.Parameters["@kundenNr"].Value = kundenNr;
                cmd.Prepare();

                rdr = cmd.ExecuteReader();

                retVal = rdr.HasRows;
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: isKundenNrExists():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            return retVal;
        }

        /* Prüfen, ob die übergebenen Namensdaten schon angelegt wurden, Rückgabe ist die Kundennummer */
        public static int isNameVornameGeburtstagExists(string nachname, string vorname, DateTime geburtstag)
        {
            SqlConnection con = null;
            SqlDataReader rdr = null;
            int retVal = 0;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                // Both names must match exactly. The method returns the KundenNr of the first
                // matching row, or 0 when nothing matches.
                cmd.CommandText = "SELECT * FROM stamm..Kunden WHERE Nachname = @nachname AND Vorname = @vorname";

                cmd.Parameters.Add("@nachname", SqlDbType.VarChar, 30);
                cmd.Parameters.Add("@vorname", SqlDbType.VarChar, 30);
                cmd.Parameters.Add("@geburtstag", SqlDbType.SmallDateTime);

                cmd.Parameters["@nachname"].Value = nachname;
                cmd.Parameters["@vorname"].Value = vorname;
                // With DateTime.MinValue the birthday condition is not appended, so any birthday
                // matches. The declared @geburtstag still receives Tools.SqlSmallDateTimeZero,
                // which the query text then never uses. Any other date appends AND Geburtstag =
                // @geburtstag.
                if (geburtstag == DateTime.MinValue)
                    geburtstag = Tools.SqlSmallDateTimeZero;
                else
                    cmd.CommandText += " AND Geburtstag = @geburtstag";
                cmd.Parameters["@geburtstag"].Value = geburtstag;
                cmd.Prepare();

                rdr = cmd.ExecuteReader();

                if (rdr.HasRows)
                {
                    rdr.Read();                    
                    retVal = Tools.getIntField(rdr, "KundenNr");
                }
            }
            catch (Exception exp)
            {
                // The logged birthday may already be the value substituted above.
                Log.getInstance().error("Kunden", "Exception bei Methode: isNameVornameGeburtstagExists() bei Kunde:" + NL +
                                  "Nachname: " + nachname + "  Vorname: " + vorname + "  Geb: " + geburtstag.ToString() + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Renews a lock that is already held: sets BearbeitetAm to now plus one minute and
        /// BearbeitetVon to the caller, whoever held the lock before. It returns false with a
        /// warning when no row has this number.
        /// </summary>
        public static bool isLockRecordContinue(int kundenNr, int bearbeitetVon)
        {
            SqlConnection con = null;
            SqlDataReader rdr = null;
            bool retVal = false;

            // Both methods that set a lock take their base time from DBWork.getDateTimeNow, so the
            // stored lock times share one source.
            DateTime tempLockTime = DBWork.getDateTimeNow();

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                // For example, 10:00:00 gives a lock until 10:01:00; the holder has to renew
                // within that minute to keep it.
                tempLockTime = tempLockTime.AddMinutes(1);

                cmd.CommandText = "UPDATE stamm..Kunden SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon WHERE KundenNr = @KundenNr";
                cmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                cmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));

                SqlDateTime sqlNull = SqlDateTime.Null;
                if (tempLockTime <= SqlDateTime.MinValue.Value)
                    cmd.Parameters["@BearbeitetAm"].Value = sqlNull;
                else
                    cmd.Parameters["@BearbeitetAm"].Value = tempLockTime;

                cmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                cmd.Parameters["@KundenNr"].Value = kundenNr;

                if (cmd.ExecuteNonQuery() > 0)
                {
                    retVal = true;
                }
                else
                {
                    MessageBox.Show("Datensatz konnte nicht gesperrt werden.", "Kunden", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: isLockRecordContinue():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Takes the edit lock on one customer row and hands back the previous BearbeitetAm and
        /// BearbeitetVon through ref, so isUnLockRecord can restore them later. It returns true
        /// only when the conditional UPDATE changed the row.
        /// </summary>
        public static bool isLockRecordFirst(int kundenNr, int bearbeitetVon, ref DateTime bearbeitetAmVorLock, ref int bearbeitetVonVorLock)
        {
            string dbCmd = "";
            string dbSelectCmd = "";
            SqlConnection con = null;
            SqlDateTime sqlNull = new SqlDateTime();
            SqlDataReader rdr = null;
            bool retVal = false;
            DateTime tempLockTime = DBWork.getDateTimeNow();            

            dbSelectCmd = "SELECT * FROM stamm..Kunden WHERE KundenNr =@kundenNr";
            // The WHERE clause checks the lock again inside the statement. @BearbeitetAm is now
            // plus one minute, so DATEADD(minute, -1, ...) is now, and only a NULL or already
            // expired BearbeitetAm lets the update through.
            dbCmd = "UPDATE stamm..Kunden SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon WHERE KundenNr = @kundenNr " +
                    "AND (BearbeitetAm IS NULL OR BearbeitetAm < DATEADD(minute, -1, @BearbeitetAm))";

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = dbSelectCmd;

                cmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));
                cmd.Parameters["@KundenNr"].Value = kundenNr;
                rdr = cmd.ExecuteReader();
                // A missing row yields SqlDateTime.MinValue and 0, which passes the check below.
                // The UPDATE then affects no row, and the method returns false with a warning.
                if (rdr.Read())
                {
                    bearbeitetAmVorLock = Tools.getDateTimeField(rdr, "BearbeitetAm");
                    bearbeitetVonVorLock = Tools.getIntField(rdr, "BearbeitetVon");                    
                }
                else
                {
                    bearbeitetAmVorLock = SqlDateTime.MinValue.Value;
                    bearbeitetVonVorLock = 0;
                }

                if (rdr != null)
                {
                    rdr.Close();
                    rdr = null;
                }

                // A stored time at or after now means another lock is still running. With now at
                // 10:00:00, a stored 10:00:40 blocks; a stored 09:59:50 passes, and the new lock
                // runs until 10:01:00.
                if (bearbeitetAmVorLock >= tempLockTime)
                {
                    MessageBox.Show("Datensatz ist im Zugriff. " + bearbeitetAmVorLock.ToString(), "Kunden", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Returns false here; the ref values have already been filled.
                    return retVal;
                }

                tempLockTime = tempLockTime.AddMinutes(1);

                // A new command is built because the first one still carries the SELECT text.
                cmd = new SqlCommand(dbCmd, con);
                cmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                cmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));

                sqlNull = SqlDateTime.Null;
                if (tempLockTime <= SqlDateTime.MinValue.Value)
                    cmd.Parameters["@BearbeitetAm"].Value = sqlNull;
                else
                    cmd.Parameters["@BearbeitetAm"].Value = tempLockTime;

                cmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                cmd.Parameters["@KundenNr"].Value = kundenNr;

                // Zero rows also covers another station taking the lock between the SELECT and
                // this UPDATE, because the WHERE clause checks again.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    retVal = true;
                }
                else
                {
                    MessageBox.Show("Datensatz konnte nicht gesperrt werden.", "Kunden", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: isLockRecord():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Writes the given values back without any condition. Normally these are the values that
        /// isLockRecordFirst returned through ref. A date at or before SqlDateTime.MinValue clears
        /// BearbeitetAm to NULL. It returns false with a warning when no row has this number.
        /// </summary>
        public static bool isUnLockRecord(int kundenNr, DateTime bearbeitetAm, int bearbeitetVon)
        {
            string dbCmd = "";
            SqlConnection con = null;
            SqlDateTime sqlNull = new SqlDateTime();
            SqlDataReader rdr = null;
            SqlCommand cmd = null;
            bool retVal = false;

            dbCmd = "UPDATE stamm..Kunden SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon WHERE KundenNr = @KundenNr";

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();

                con.Open();

                cmd = new SqlCommand(dbCmd, con);
                cmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                cmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));

                sqlNull = SqlDateTime.Null;
                if (bearbeitetAm <= SqlDateTime.MinValue.Value)
                    cmd.Parameters["@BearbeitetAm"].Value = sqlNull;
                else
                    cmd.Parameters["@BearbeitetAm"].Value = bearbeitetAm;

                cmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                cmd.Parameters["@KundenNr"].Value = kundenNr;

                if (cmd.ExecuteNonQuery() > 0)
                {
                    retVal = true;
                }
                else
                {
                    MessageBox.Show("Datensatz konnte nicht entsperrt werden.", "Kunden", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: isUnLockRecord():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Creates or overwrites the two standard customers together with their insurance numbers.
        /// The third array element is the insurance-number string.
        /// </summary>
        public static void addStandardKunden()
        {
            ArrayList al = new ArrayList();

            // STANDARDNR.ToString() gives "-1", which Convert.ToInt32 turns back into -1 below;
            // PSEUDONR works the same way with -2.
            al.Add(new string[] { STANDARDNR.ToString(), "Standard Nr.", "0" });
            al.Add(new string[] { PSEUDONR.ToString(), "Pseudo Nr.", "1" });

            foreach (string[] sa in al)
            {
                int kundenNr = Convert.ToInt32(sa[0]);
                string nachname = sa[1];
                string versNr = sa[2];

                /* Kunde anlegen (falls nicht vorhanden) */
                Kunden kunden = new Kunden(kundenNr, 0, "", "", nachname, "", "", "", "", "", "", SqlDateTime.MinValue.Value, "", "", "", "",
                                           SqlDateTime.MinValue.Value, false, System.DateTime.Today, 0,
                                           SqlDateTime.MinValue.Value, 0, 0, false, 0, false, false);
                // An existing row is overwritten with these blank values, so edits to a standard
                // customer are reset. The MinValue dates become NULL on saving, and AngelegtAm is
                // set to today.
                if (!Kunden.isKundenNrExists(kundenNr))
                    kunden.doInsertKunden();
                else
                    kunden.doUpdateKunden();

                /* Versicherter anlegen (falls nicht vorhanden) */
                DateTime vonDat = Convert.ToDateTime("01.01.2000");
                // The start date is parsed from "01.01.2000" with the current culture.
                // SqlDateTime.MaxValue, 31 December 9999, serves as the open end date.
                DateTime bisDat = (DateTime)SqlDateTime.MaxValue;
                VersichertenNr versichertenNr = new VersichertenNr(kundenNr, versNr, 0, vonDat, bisDat, true);
                // Insert or update is chosen per pair of insurance number and customer number.
                if (!VersichertenNr.isVersNrKundenNrExists(versNr, kundenNr))
                    versichertenNr.doInsertVersichertenNr();
                else
                    versichertenNr.doUpdateVersichertenNr();
            }
        }

        /// <summary>
        /// Dumps the whole Kunden table through a DataSet into a fixed file, overwriting it because
        /// append is false and writing in Encoding.Default. If the folder does not exist, the
        /// StreamWriter constructor throws, and the catch block logs and rethrows.
        /// </summary>
        public static void writeKundenToCSV()
        {
            SqlConnection con = null;
            SqlDataReader rdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                con.CreateCommand();

                con.Open();

                // SqlDataAdapter.Fill uses the connection that is already open and leaves it open;
                // the finally block closes it.
                SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM Stamm..Kunden", con);
                DataSet ds = new DataSet();
                da.Fill(ds, "Kunden");
                DataTable dataTable = ds.Tables[0];

                StreamWriter sw = new StreamWriter(@"C:\Temp\Kunden.CSV", false, System.Text.Encoding.Default);
                CSVWriter.WriteToStream(sw, dataTable, true, true);
                sw.Flush();
                sw.Close();
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: writeKundenToCSV():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /* RückgabeWert ist der letzte Rezeptdatum für eine Kundennr */
        public static DateTime GetLastRezeptForKundenNr(int kundenNr, DevExpress.XtraBars.Ribbon.RibbonStatusBar statusBar, DevExpress.XtraBars.BarStaticItem barStaticItem)
        {
            // DateTime.MinValue is the "not found" result. It is returned by every early exit, by
            // a search without hits, and after any exception, which is logged through
            // Tools.doFehlerLog and not rethrown.
            DateTime retVal = DateTime.MinValue;
            int abgabeDatum = 0;
            string versNrs = "";

            if (GlobalKonfiguration.IsOnlineOnly)
                return retVal;

            // The first and last entries of this array set the range of years to search.
            string[] alleAbrMonate = Apotheke.getAlleVorliegendenAbrechnungsMonateAsJJJJMM();

            if (alleAbrMonate.Length == 0)
                return retVal;

            List<VersichertenNr> versNrList = new List<VersichertenNr>(VersichertenNr.getAllVersNrForKundenNrAsObject(kundenNr));
            int paramIndex = 0;
            foreach (Objects.VersichertenNr vnr in versNrList)
            {
                // Builds one placeholder per insurance number, so two numbers give
                // "@VersNr0,@VersNr1,". The trailing comma is removed below, and the numbers
                // themselves are bound as parameters.
                versNrs += "@VersNr" + paramIndex.ToString() + ",";
                paramIndex++;
            }

            // Without insurance numbers the IN list would be empty, so the method returns early.
            if (versNrs.Length > 0)
                versNrs = versNrs.Remove(versNrs.LastIndexOf(','));
            else
                return retVal;

            SqlConnection con = null;
            SqlDataReader rdr = null;

            try
            {
                int endeHistory = 0;
                int beginnHistory = 0;

                beginnHistory = Convert.ToInt32(alleAbrMonate[0].Substring(0, 4)); // das aktuellste Jahr, von dem Daten existieren
                endeHistory = Convert.ToInt32(alleAbrMonate[alleAbrMonate.Length - 1].Substring(0, 4)); //das älteste Jahr für das Daten vorliegen

                // Walks the years from newest to oldest and skips years without an APO catalog.
                // Months from 2024 back to 2021, for example, probe APO2024, APO2023, APO2022 and
                // APO2021.
                for (int year = beginnHistory; year >= endeHistory; year--)
                {
                    if (statusBar != null)
                        Tools.setStatusBar(statusBar, barStaticItem, "Daten für das Jahr " + year.ToString() + " werden ermittelt");

                    if (DBWork.isDatabaseCatalogExisting("APO" + year.ToString()))
                    {
                        // One connection, opened for the first existing year, serves all later
                        // years, because each query names its catalog explicitly.
                        if (con == null)
                        {
                            con = DBWork.getConnectionForCatalogAPO(year);
                            con.Open();
                        }

                        SqlCommand cmd = con.CreateCommand();
                        cmd.CommandText = "SELECT\n" +
                                      "   MAX(Abgabedatum) AS Abgabedatum\n" +
                                      "FROM\n" +
                                      "   APO" + year.ToString() + "..Rezeptdaten RZPT \n" +
                                      "WHERE\n" +
                                      "   VersichertenNr in (" + versNrs + ")";
                        // Each year gets a fresh command with its own parameters; a null VersNr is
                        // sent as DBNull.
                        for (int idx = 0; idx < versNrList.Count; idx++)
                            cmd.Parameters.AddWithValue("@VersNr" + idx.ToString(), (object)versNrList[idx].VersNr ?? DBNull.Value);

                        rdr = cmd.ExecuteReader();
                        // MAX returns one row even when nothing matches, so the comparison
                        // decides. The first year that yields a larger value ends the search, and
                        // its still-open reader is closed in the finally block.
                        if (rdr.HasRows)
                        {
                            rdr.Read();
                            if (abgabeDatum < Tools.getIntField(rdr, "Abgabedatum"))
                            {
                                abgabeDatum = Tools.getIntField(rdr, "Abgabedatum");
                                break; //im aktuellsten Jahr mit Daten wurde der letzte Datensatz gefunden
                            }
                        }
                        rdr.Close();
                    }
                }

                // Abgabedatum holds year, month and day as digits. 20240315 becomes "15.03.2024",
                // which Convert.ToDateTime parses with the current culture.
                if (abgabeDatum > 0)
                    retVal = Convert.ToDateTime(abgabeDatum.ToString().Substring(6, 2) + "." + abgabeDatum.ToString().Substring(4, 2) + "." + abgabeDatum.ToString().Substring(0, 4));
            }
            catch (Exception exp)
            {
                Tools.doFehlerLog("Kunden", "GetLastRezeptForKundenNr", exp);
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
            return retVal;
        }      

        /// <summary>
        /// Starts at MAX(KundenNr)+1 and counts upward until isKundenNrExists reports a free
        /// number. A start of 0, as when only customers -1 and -2 exist (MAX is -1), is replaced by
        /// 100000.
        /// </summary>
        public static int getFreeKundenNr()
        {
            int iKundenNr = 1;

            try
            {
                iKundenNr = getNewKundenNr();
                if (iKundenNr == 0)
                    iKundenNr = 100000;

                // The upper bound is 999999999. Going past it returns 0, which callers have to
                // treat as no free number. Every probe opens its own connection.
                while (iKundenNr <= 999999999 && isKundenNrExists(iKundenNr))
                {
                    iKundenNr++;
                }
                if (iKundenNr > 999999999)
                    iKundenNr = 0;

                return iKundenNr;
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: getFreeKundenNr():" + NL + NL + exp.ToString());
                throw;
            }
        }

        /// <summary>
        /// MAX always returns one row, so the result is the highest number plus one; a highest
        /// number of 100041 gives 100042.
        /// </summary>
        public static int getNewKundenNr()
        {
            SqlConnection con = null;
            SqlCommand cmd = null;
            int iKundenNr = 1;
            SqlDataReader rdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "SELECT Max(KundenNr) AS KundenNr FROM Stamm..Kunden";

                rdr = cmd.ExecuteReader();

                if (rdr.HasRows)
                {
                    rdr.Read();
                    iKundenNr = Tools.getIntField(rdr, "KundenNr") + 1;
                }

                return iKundenNr;
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: getNewKundenNr():" + NL + NL + exp.ToString());
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        //Kundendaten aus der Versichertennr besorgen, ohne IK
        public static List<Kunden> getKundenForVersNr(string versNr)
        {
            // Returns every customer linked to the insurance number, which can be more than one,
            // and an empty list when none is linked. VersNr is sent as VarChar(12).
            SqlConnection con = null;
            SqlDataReader rdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "SELECT\n" +
                                " * \n" +
                                "FROM\n" +
                                "   Stamm..VersichertenNr VNr\n" +
                                "LEFT OUTER JOIN\n" +
                                "   Stamm..Kunden KD\n" +
                                "ON\n" +
                                "   VNr.KundenNr = KD.KundenNr\n" +
                                "WHERE\n" +
                                "   VersNr=@VersNr";

                cmd.Parameters.Add("@VersNr", SqlDbType.VarChar,12);
                cmd.Parameters["@VersNr"].Value = versNr;
                cmd.Prepare();

                rdr = cmd.ExecuteReader();

                List<Kunden> kundenList = new List<Kunden>();
                while (rdr.Read())
                    kundenList.Add(getKundenFromSdr(rdr));

                return kundenList;
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Fehler beim Ermitteln der Kunden anhand der Versichertennummer", exp);
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        //Kundendaten aus der Versichertennr besorgen, mit IK
        public static List<Kunden> getKundenForVersNrKassenIK(string versNr, int kassenIK)
        {
            SqlConnection con = null;
            SqlDataReader rdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                // Narrows getKundenForVersNr to a single KassenIK; the result is still a list.
                cmd.CommandText = "SELECT\n" +
                                " * \n" +
                                "FROM\n" +
                                "   Stamm..VersichertenNr VNr\n" +
                                "LEFT OUTER JOIN\n" +
                                "   Stamm..Kunden KD\n" +
                                "ON\n" +
                                "   VNr.KundenNr = KD.KundenNr\n" +
                                "WHERE\n" +
                                "   VersNr=@VersNr\n" +
                                "AND\n" +
                                "   KassenIK=@KassenIK";

                cmd.Parameters.Add("@VersNr", SqlDbType.VarChar, 12);
                cmd.Parameters.Add("@KassenIK", SqlDbType.Int);
                cmd.Parameters["@VersNr"].Value = versNr;
                cmd.Parameters["@KassenIK"].Value = kassenIK;
                cmd.Prepare();

                rdr = cmd.ExecuteReader();

                List<Kunden> kundenList = new List<Kunden>();
                while (rdr.Read())
                    kundenList.Add(getKundenFromSdr(rdr));

                return kundenList;
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Fehler beim Ermitteln der Kunden anhand der Versichertennummer", exp);
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /* alle vorhandenen Kundendaten besorgen */
        public static List<Kunden> getAllKunden()
        {
            SqlConnection con = null;
            SqlDataReader rdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();

                con.Open();

                // Has no filter, so the standard customers -1 and -2 are included when present,
                // unlike in the autocomplete load.
                cmd.CommandText = "SELECT\n" +
                                " * \n" +
                                "FROM\n" +
                                "   Stamm..Kunden KD";

                cmd.Prepare();

                rdr = cmd.ExecuteReader();

                List<Kunden> kundenList = new List<Kunden>();
                while (rdr.Read())
                    kundenList.Add(getKundenFromSdr(rdr));

                return kundenList;
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Fehler beim Ermitteln der Kunden anhand der Versichertennummer", exp);
                throw;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        // Geburtsdatum upgraden
        public static void UpdateGeburtsdatum(int kundenNr, DateTime geburtsdatum)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                cmd = con.CreateCommand();

                con.Open();

                // The date is passed unchanged, without the MinValue-to-NULL mapping that
                // doInsertUpdateKunden applies. The affected row count is ignored.
                cmd.CommandText = "UPDATE stamm..Kunden SET Geburtstag = @Geburtstag WHERE KundenNr = @KundenNr";
                cmd.Parameters.Add("@KundenNr", SqlDbType.Int);
                cmd.Parameters.Add("@Geburtstag", SqlDbType.SmallDateTime);
                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Parameters["@Geburtstag"].Value = geburtsdatum;
                cmd.Prepare();

                cmd.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: UpdateGeburtsdatum()", exp);
                throw;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }
    }
}
