/*
 * Represents one drug record from the online drug CSV file and keeps every parsed record in a
 * static per-PZN cache, which later position imports query by PZN and dispensing date. The public
 * constructor parses a 46-field line and then files the record in that cache, skipping it when a
 * cached record for the same PZN already covers its start date. Lookups try this cache first, then
 * the NRF data cache, and finally build a placeholder record, so callers receive a record whenever
 * no exception is thrown. OnlineArzneimitteldaten clears the cache before each import, and
 * getSQLInsertStatement turns a record into one INSERT for the import table.
 */
using System;
using System.Collections.Generic;
using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Repräsentiert einen Datensatz im Online-Arzneimitteldaten-File.
    /// </summary>
    public class OnlineArzneimitteldatensatz
    {
        public const int MAX_ARZNEIMITTEL_PZN = 99999999;
        /// <summary>
        /// Flag columns count as true only when their text equals this value exactly, except the
        /// packing-statistics column, which uses a prefix test.
        /// </summary>
        private const string TRUE = "1";
        private const int SPALTEN_ANZAHL_AB_200801 = 46;

        private const int MAX_JJJJMMTT = 99991231;        // Der 31.Dezember 9999 ist das letzte darstellbare Datum im INT-Format

        private long pzn;
        private int gueltig;
        private int unGueltig;
        private string kurzname;
        private string menge;
        private string einheit;
        private string form;
        private int anbieterNummer;
        private string atcCode;
        private Byte apothekenpflicht;
        private Byte arzneimittel;
        private Byte rezeptpflicht;
        private Byte ampvSGB;
        private Byte ampvAMG;
        private Byte btm;
        private bool isHilfsmittel;
        private Byte packungsgroesse;
        private int apoVK;
        private int apoEK;
        private int keyFestbetragsGruppe;
        private Byte bedingteErstattung;
        private int grosshandelEK;
        private Byte hilfsmittelZumVerbrauch;
        private Byte importArz;
        private Byte lifeStyle;
        private Byte medizinprodukt;
        private Byte mwSt;
        private Byte negativliste;
        private Byte apothekenrabatt;
        private int herstellerrabattOriginale;
        private int herstellerrabattGenerika;
        private int herstellerrabattPreismoratorium;
        private int auswahltabelle;
        private Byte tfg;
        private Byte vertriebsStatus;
        private Byte vertriebsWegApo;
        private Byte vertriebsWegGrosshandel;
        private Byte vertriebsWegKrankenhausApo;
        private Byte vertriebsWegSonstige;
        private Byte verkehrsStatus;
        private long nachfolgePZN;
        private long pznDesOriginals;
        private Byte zuzahlbefreiungTeststreifen;
        private Byte zuzahlbefreiungFestbetrag;
        private bool isRezeptur;
        private bool isPackungsStatistikRelevant;
        /// <summary>
        /// Import date as YYYYMMDD, taken from the current date when a line is parsed and written
        /// as the last column of the INSERT. The two private constructors leave it at 0.
        /// </summary>
        private int jjjjmmdd;

        /// <summary>
        /// Gueltig and UnGueltig can be set from outside. The cache stores the instance itself, so
        /// changing them afterwards also changes later range checks on the cached object.
        /// </summary>
        public int UnGueltig {
           get { return unGueltig; }
            set { this.unGueltig = value; }
        }

        public int Gueltig
        {
            get{ return gueltig; }
            set { this.gueltig = value; }
        }

        public long Pzn
        {
            get { return this.pzn; }
            set { this.pzn = value; }
        }
        // wird aus der KNG-Tabelle abgeleitet
        public bool IsPackungsStatistikRelevant
        {
            // Comes only from the column at index 45 when a line is parsed; the placeholder and
            // NRF-based records always report true.
            get { return this.isPackungsStatistikRelevant; }
        }

        public byte Rezeptpflicht
        {
            get { return rezeptpflicht; }
        }

        /// <summary>
        /// Liefert, ob der Datensatz in der Online-Datei ein Rezeptpflichtiges Arzneimittel ist.
        /// </summary>
        public bool IsRezeptpflichtig
        {
            // Codes 2 and 3 count as prescription-only. Any other value, including the 0 set by
            // both private constructors, gives false.
            get { return (rezeptpflicht == 2) || (rezeptpflicht == 3); }
        }

        public byte Arzneimittel
        {
            get { return arzneimittel; }
        }

        public bool IsArzneimittel
        {
            // Only code 2 counts. The private constructors set 0, so their records never report
            // true.
            get { return (arzneimittel == 2); }
        }

        public string Kurzname
        {
            get { return this.kurzname; }
        }

        public string Form
        {
            get { return this.form; }
        }

        public string Menge
        {
            get { return this.menge; }
        }

        public string Einheit
        {
            get { return this.einheit; }
        }

        public string MengeUndEinheit
        {
            // Joins the parts with single spaces, and empty parts still add their space.
            get { return this.menge + ' ' + this.einheit; }
        }

        public string InfoText
        {
            get { return this.kurzname + ' ' + this.form + ' ' + this.menge + ' ' + this.einheit; }
        }

        public Byte Packungsgroesse
        {
            get { return packungsgroesse; }
        }

        public int AnbieterNummer
        {
            get { return anbieterNummer; }
        }

        /// <summary>
        /// An instance field initializer runs before the constructor body, so the separator is
        /// ready when datenzeile2Datensatz splits the line.
        /// </summary>
        private char[] trennzeichen = { ';' };

        /// <summary>
        /// Extrahiert Informationen aus einer Zeile Datenzeile im Online-Portal-Arzneimittel-CSV-File, besetzt die Felder der Klasse durch den Aufruf von datenzeile2Datensatz.
        /// </summary>
        /// <param name="datenzeile"></param>
        public OnlineArzneimitteldatensatz(string datenzeile)
        {
            // Parsing must come first because addToCache keys on pzn and checks gueltig. A line
            // that fails to parse throws before anything is cached.
            datenzeile2Datensatz(datenzeile);
            addToCache();
        }

        public static OnlineArzneimitteldatensatz getOnlineArzneimitteldatensatzForHilfsmittelNr(long hilfsmittelNr)
        {
            // The returned placeholder is not added to the cache.
            return new OnlineArzneimitteldatensatz(hilfsmittelNr);
        }

        /// <summary>
        /// Hier werden vom letzten OnlineFile die Datensätze gecached, wenn noch nicht bekannt
        /// </summary>
        private void addToCache()
        {
            // The cache holds a list per PZN because one PZN can have several records with
            // different validity ranges.
            if (arzneiDataCacheDIC.ContainsKey(pzn))
            {
                List<OnlineArzneimitteldatensatz> datensatzList = new List<OnlineArzneimitteldatensatz>();
                // TryGetValue replaces the freshly allocated list with the cached one, so the
                // record is appended to the list stored in the dictionary.
                arzneiDataCacheDIC.TryGetValue(pzn, out datensatzList);

                // Prüfung auf Dublette
                foreach (OnlineArzneimitteldatensatz vorhanden in datensatzList)
                {
                    // A record is dropped when an earlier one for the same PZN already covers its
                    // start date. For example, with 20080101 to 20081231 cached, a record starting
                    // 20080601 is skipped and one starting 20090101 is appended.
                    if (vorhanden.isAbgabedatumBetween(gueltig))
                    {
                        // Returning here leaves the new object usable but uncached;
                        // OnlineArzneimitteldaten still adds its INSERT to the script.
                        return;
                    }
                }
                datensatzList.Add(this);
            }
            else
            {
                List<OnlineArzneimitteldatensatz> datensatzList = new List<OnlineArzneimitteldatensatz>();
                datensatzList.Add(this);
                arzneiDataCacheDIC.Add(pzn, datensatzList);
            }
        }

        /// <summary>
        /// Besetzt die Felder der Klasse aus datenzeile. Der Aufbau von datenzeile entspricht dem Aufbau von onlineArzneimitteldaten bis AP-A191
        /// </summary>
        /// <param name="datenzeile"></param>
        private void datenzeile2Datensatz(string datenzeile)
        {
            // Fields are split on ';' only, so a semicolon inside a text value changes the field
            // count and fails the check below.
            String[] datenFelder = datenzeile.Split(trennzeichen);

            // Exactly 46 fields are required. A line with more or fewer throws
            // UngueltigeOnlineArzneimitteldatenException before any field is set.
            if (datenFelder.Length != SPALTEN_ANZAHL_AB_200801)
            {
                throw new UngueltigeOnlineArzneimitteldatenException("Ungültige Spaltenanzahl " + datenFelder.Length.ToString() +
                                                                     " statt: " + SPALTEN_ANZAHL_AB_200801.ToString() );
            }

            // The stored date comes from the clock at parse time, not from the file.
            jjjjmmdd = Convert.ToInt32(Tools.getDateNowYYYYMMTT());

            // Numeric fields go through Convert, which throws FormatException for empty or
            // non-numeric text and OverflowException for values beyond the target type, for
            // example 300 in a byte column.
            pzn = Convert.ToInt64(datenFelder[0]);
            gueltig = Convert.ToInt32(datenFelder[1]);
            unGueltig = Convert.ToInt32(datenFelder[2]);
            kurzname = datenFelder[3];
            menge = datenFelder[4];
            einheit = datenFelder[5];
            form = datenFelder[6];
            anbieterNummer = Convert.ToInt32(datenFelder[7]);
            atcCode = datenFelder[8];
            apothekenpflicht = Convert.ToByte(datenFelder[9]);
            arzneimittel = Convert.ToByte(datenFelder[10]);
            rezeptpflicht = Convert.ToByte(datenFelder[11]);
            ampvSGB = Convert.ToByte(datenFelder[12]);
            ampvAMG = Convert.ToByte(datenFelder[13]);
            btm = Convert.ToByte(datenFelder[14]);
            // The flags at index 15 and 44 are true only for the exact text '1'.
            isHilfsmittel = (datenFelder[15].Equals(TRUE));
            packungsgroesse = Convert.ToByte(datenFelder[16]);
            apoVK = Convert.ToInt32(datenFelder[17]);
            apoEK = Convert.ToInt32(datenFelder[18]);
            keyFestbetragsGruppe = Convert.ToInt32(datenFelder[19]);
            bedingteErstattung = Convert.ToByte(datenFelder[20]);
            grosshandelEK = Convert.ToInt32(datenFelder[21]);
            hilfsmittelZumVerbrauch = Convert.ToByte(datenFelder[22]);
            importArz = Convert.ToByte(datenFelder[23]);
            lifeStyle = Convert.ToByte(datenFelder[24]);
            medizinprodukt = Convert.ToByte(datenFelder[25]);
            mwSt = Convert.ToByte(datenFelder[26]);
            negativliste = Convert.ToByte(datenFelder[27]);
            apothekenrabatt = Convert.ToByte(datenFelder[28]);
            herstellerrabattOriginale = Convert.ToInt32(datenFelder[29]);
            herstellerrabattGenerika = Convert.ToInt32(datenFelder[30]);
            herstellerrabattPreismoratorium = Convert.ToInt32(datenFelder[31]);
            auswahltabelle = Convert.ToInt32(datenFelder[32]);
            tfg = Convert.ToByte(datenFelder[33]);
            vertriebsStatus = Convert.ToByte(datenFelder[34]);
            vertriebsWegApo = Convert.ToByte(datenFelder[35]);
            vertriebsWegGrosshandel = Convert.ToByte(datenFelder[36]);
            vertriebsWegKrankenhausApo = Convert.ToByte(datenFelder[37]);
            vertriebsWegSonstige = Convert.ToByte(datenFelder[38]);
            verkehrsStatus = Convert.ToByte(datenFelder[39]);
            nachfolgePZN = Convert.ToInt64(datenFelder[40]);
            pznDesOriginals = Convert.ToInt64(datenFelder[41]);
            zuzahlbefreiungTeststreifen = Convert.ToByte(datenFelder[42]);
            zuzahlbefreiungFestbetrag = Convert.ToByte(datenFelder[43]);
            isRezeptur = datenFelder[44].Equals(TRUE);
            // Uses a prefix test, so '1' and '10' give true, while '01', '0' or an empty field
            // give false.
            isPackungsStatistikRelevant = datenFelder[45].StartsWith(TRUE);  // da z.B. "10" auch gehen könnte
        }

        private static string sqlText(string wert)
        {
            // Doubles single quotes so the text can sit inside a SQL string literal, for example
            // a'b becomes a''b; null becomes an empty string.
            return (wert ?? "").Replace("'", "''");
        }

        public string getSQLInsertStatement(string tableName)
        {
            // Builds an INSERT without a column list, so its 47 values are matched to the target
            // table by position and must follow its column order. Text fields are quoted and
            // escaped, booleans are written as 1 or 0, and jjjjmmdd comes last.
            return  "INSERT INTO " + tableName + " VALUES ( " +
                     pzn+ ", " +
                     gueltig+ ", " +
                     unGueltig+ ", " +
                     "'" + sqlText(kurzname)+ "', " +
                     "'" + sqlText(menge)+ "', " +
                     "'" + sqlText(einheit)+ "', " +
                     "'" + sqlText(form)+ "', " +
                     anbieterNummer+ ", " +
                     "'" + sqlText(atcCode)+ "', " +
                     apothekenpflicht+ ", " +
                     arzneimittel+ ", " +
                     rezeptpflicht+ ", " +
                     ampvSGB+ ", " +
                     ampvAMG+ ", " +
                     btm+ ", " +
                     ((isHilfsmittel) ? "1, " : "0, ") +
                     packungsgroesse+ ", " +
                     apoVK+ ", " +
                     apoEK+ ", " +
                     keyFestbetragsGruppe+ ", " +
                     bedingteErstattung+ ", " +
                     grosshandelEK+ ", " +
                     hilfsmittelZumVerbrauch+ ", " +
                     importArz+ ", " +
                     lifeStyle+ ", " +
                     medizinprodukt+ ", " +
                     mwSt + ", " +
                     negativliste+ ", " +
                     apothekenrabatt+ ", " +
                     herstellerrabattOriginale+ ", " +
                     herstellerrabattGenerika+ ", " +
                     herstellerrabattPreismoratorium+ ", " +
                     auswahltabelle+ ", " +
                     tfg+ ", " +
                     vertriebsStatus+ ", " +
                     vertriebsWegApo+ ", " +
                     vertriebsWegGrosshandel+ ", " +
                     vertriebsWegKrankenhausApo+ ", " +
                     vertriebsWegSonstige+ ", " +
                     verkehrsStatus+ ", " +
                     nachfolgePZN+ ", " +
                     pznDesOriginals+ ", " +
                     zuzahlbefreiungTeststreifen+ ", " +
                     zuzahlbefreiungFestbetrag+ ", " +
                     ((isRezeptur) ? "1, " : "0, ") +
                     ((isPackungsStatistikRelevant) ? "1, " : "0,") +  // Info aus OnlineKnG
                     jjjjmmdd +
                     ")";
        }

        /// <summary>
        /// Placeholder for a PZN found in neither cache. It is valid from 20000101 to 20790606,
        /// marked as a Hilfsmittel and as relevant for packing statistics, and has all codes and
        /// prices 0.
        /// </summary>
        private OnlineArzneimitteldatensatz(long hilfsmittelNr)
        {
            pzn = hilfsmittelNr;
            gueltig = 20000101;
            unGueltig = 20790606;
            kurzname = "k. A.";
            menge = "";
            einheit = "";
            form = "";
            anbieterNummer = 000;
            atcCode = "";
            apothekenpflicht = 0;
            arzneimittel = 0;
            rezeptpflicht = 0;
            ampvSGB = 0;
            ampvAMG = 0;
            btm = 0;
            isHilfsmittel = true;
            packungsgroesse = 0;
            apoVK = 0;
            apoEK = 0;
            keyFestbetragsGruppe = 0;
            bedingteErstattung = 0;
            grosshandelEK = 0;
            hilfsmittelZumVerbrauch = 0;
            importArz = 0;
            lifeStyle = 0;
            medizinprodukt = 0;
            mwSt = 16;
            negativliste = 0;
            apothekenrabatt = 0;
            herstellerrabattOriginale = 0;
            herstellerrabattGenerika = 0;
            herstellerrabattPreismoratorium = 0;
            auswahltabelle = 0;
            tfg = 0;
            vertriebsStatus = 0;
            vertriebsWegApo = 0;
            vertriebsWegGrosshandel = 0;
            vertriebsWegKrankenhausApo = 0;
            vertriebsWegSonstige = 0;
            verkehrsStatus = 0;
            nachfolgePZN = 0;
            pznDesOriginals = 0;
            zuzahlbefreiungTeststreifen = 0;
            zuzahlbefreiungFestbetrag = 0;
            isRezeptur = false;
            isPackungsStatistikRelevant = true;
        }

        /// <summary>
        /// Wandelt Daten aus dem NRF-Arzneimitteldatensatz in den Online-Datensatz um
        /// </summary>
        /// <param name="arzneimitteldatensatz"></param>
        private OnlineArzneimitteldatensatz(Arzneimitteldatensatz arzneimitteldatensatz)
        {
            // Copies PZN, validity range and the four text values from the NRF record and fills
            // every other field with the same defaults as the placeholder. Only these eight fields
            // can differ from it.
            pzn = arzneimitteldatensatz.Pzn;
            gueltig = arzneimitteldatensatz.Gueltig;
            unGueltig = arzneimitteldatensatz.UnGueltig;
            kurzname = arzneimitteldatensatz.Kurzname;
            menge = arzneimitteldatensatz.Menge;
            einheit = arzneimitteldatensatz.Einheit;
            form = arzneimitteldatensatz.Form;
            // The NRF manufacturer number fills the supplier field.
            anbieterNummer = arzneimitteldatensatz.HerstellerNr;
            atcCode = "";
            apothekenpflicht = 0;
            arzneimittel = 0;
            rezeptpflicht = 0;
            ampvSGB = 0;
            ampvAMG = 0;
            btm = 0;
            isHilfsmittel = true;
            packungsgroesse = 0;
            apoVK = 0;
            apoEK = 0;
            keyFestbetragsGruppe = 0;
            bedingteErstattung = 0;
            grosshandelEK = 0;
            hilfsmittelZumVerbrauch = 0;
            importArz = 0;
            lifeStyle = 0;
            medizinprodukt = 0;
            mwSt = 16;
            negativliste = 0;
            apothekenrabatt = 0;
            herstellerrabattOriginale = 0;
            herstellerrabattGenerika = 0;
            herstellerrabattPreismoratorium = 0;
            auswahltabelle = 0;
            tfg = 0;
            vertriebsStatus = 0;
            vertriebsWegApo = 0;
            vertriebsWegGrosshandel = 0;
            vertriebsWegKrankenhausApo = 0;
            vertriebsWegSonstige = 0;
            verkehrsStatus = 0;
            nachfolgePZN = 0;
            pznDesOriginals = 0;
            zuzahlbefreiungTeststreifen = 0;
            zuzahlbefreiungFestbetrag = 0;
            isRezeptur = false;
            isPackungsStatistikRelevant = true;
        }

        /// <summary>
        /// Nachdem in der Methode OnlineFile die Datumsgrenzen in den Datenzeilen gesetzt wurden kann hiermit ein Kandidat-Datensatz ermittelt werden.
        /// </summary>
        /// <param name="abgabedatumYYYYMMDD">das Datum der Rezeptabgabe</param>
        /// <returns>wahr, falls der Datensatz zum Datum passt</returns>
        public bool isAbgabedatumBetween(int abgabedatumYYYYMMDD)
        {
            // Both bounds are inclusive, and plain integer comparison works because dates are
            // YYYYMMDD. For example, the range 20080101 to 20081231 accepts 20081231 and rejects
            // 20090101.
            return (abgabedatumYYYYMMDD >= gueltig) && (abgabedatumYYYYMMDD <= unGueltig);
        }

        /// <summary>
        /// Löscht die statische Auflistung
        /// </summary>
        public static void ClearArzneimitteldatenCache()
        {
            // OnlineArzneimitteldaten calls this before parsing a new file, so records from an
            // earlier file are no longer found by lookups.
            arzneiDataCacheDIC.Clear();
        }

        /// <summary>
        /// Vergleicht die PZN 
        /// und prüft, ob abgabedatumYYYYMMDD im Zeitraum zwischen gueltig und unGueltig liegt, oder ob bereits eine NRF-Überprüfung durchgeführt wurde und es einen entsprechenen Datensatz gibt.
        /// </summary>
        /// <param name="pzn"></param>
        /// <param name="abgabedatumYYYYMMDD"></param>
        /// <returns></returns>
        public static OnlineArzneimitteldatensatz GetCachedDatensatzForPZNGueltigkeitsDatum(long pzn, int abgabedatumYYYYMMDD)
        {
            if (arzneiDataCacheDIC.ContainsKey(pzn))
            {
                List<OnlineArzneimitteldatensatz> datensatzList = new List<OnlineArzneimitteldatensatz>();
                arzneiDataCacheDIC.TryGetValue(pzn, out datensatzList);

                // The first cached record whose range contains the date is returned, so with
                // overlapping ranges the order of insertion decides.
                foreach (OnlineArzneimitteldatensatz datensatz in datensatzList)
                {
                    if (datensatz.isAbgabedatumBetween(abgabedatumYYYYMMDD))
                    {
                        return datensatz;
                    }
                }
            }

            // Hier wird überprüft, ob der Datensatz bereits in der NRF-Datenbank ist
            Arzneimitteldatensatz nrfDatensatz = Arzneimitteldatensatz.GetCachedDatensatzForPZNGueltigkeitsDatum(pzn, abgabedatumYYYYMMDD);

            // An NRF hit is converted into a new object on every call and is not added to the
            // online cache.
            if (nrfDatensatz != null)
            {
                // wenn ja, dann muss dieser in einen OnlineArzneimitteldatensatz gecastet werden
                return new OnlineArzneimitteldatensatz(nrfDatensatz);
            }

            // Reached when neither cache has a match, including a known PZN whose ranges all miss
            // the date.
            return getOnlineArzneimitteldatensatzForHilfsmittelNr(pzn);
        }

        public PznGueltigVonBis getPznGueltigVonBisKey()
        {
            // Key for the per-import dictionary in OnlineArzneimitteldaten, built from the PZN and
            // both validity dates.
            return new PznGueltigVonBis(this.pzn, this.gueltig, this.unGueltig);
        }

        /// <summary>
        /// Static, so it is shared by all instances and all imports in the process until
        /// ClearArzneimitteldatenCache empties it. Only the public constructor fills it.
        /// </summary>
        private static Dictionary<long, List<OnlineArzneimitteldatensatz>> arzneiDataCacheDIC = new Dictionary<long, List<OnlineArzneimitteldatensatz>>();
    }
}
