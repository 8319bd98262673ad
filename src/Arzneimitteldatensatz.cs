/*
 * Represents one row of the Arzneidaten table and moves it between three sources: a
 * semicolon-separated text line of 46 fields, a SqlDataReader row, or a placeholder filled with
 * fixed defaults. A stored row is identified by its PZN together with its Gueltig and UnGueltig
 * values, and the instance methods that check, update or delete a row filter on that key, so these
 * fields must still equal the stored row when they run. The static lookups select rows by PZN,
 * optionally narrowed to the row whose inclusive Gueltig–UnGueltig range contains a given date.
 * The cached lookup keeps every record it has returned in a static per-PZN list and never throws
 * for a missing PZN; it substitutes the placeholder instead. Each database method opens its own
 * connection from DBWork and closes and disposes it in finally, so no connection is held between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    public class Arzneimitteldatensatz
    {
        /// <summary>
        /// Static cache shared by every caller in the process, keyed by PZN, holding every record
        /// returned so far for that PZN with differing validity ranges. It is filled only by
        /// GetCachedDatensatzForPZNGueltigkeitsDatum and emptied only by
        /// ClearArzneimitteldatenCache; entries are never refreshed, so database changes made after
        /// a record was cached are not seen until the cache is cleared.
        /// </summary>
        private static Dictionary<long, List<Arzneimitteldatensatz>> arzneiDataCacheDIC = new Dictionary<long, List<Arzneimitteldatensatz>>();


        public const long MAX_ARZNEIMITTEL_PZN = 99999999;

        /// <summary>
        /// Boolean text fields count as true only when they equal this text exactly; "true", " 1"
        /// or "01" are read as false.
        /// </summary>
        private const string TRUE = "1";
        /// <summary>
        /// Exact number of ';'-separated fields a line must split into;
        /// doVerarbeiteCSVDatenZeileAb200801 rejects any other count.
        /// </summary>
        private const int SPALTEN_ANZAHL_AB_200801 = 46;
        /// <summary>
        /// Used in the text-line constructor as the exclusive upper bound for the jjjjmm argument.
        /// </summary>
        private const int MAX_JJJJMMTT = 99991231;

        private long pzn;
        private int gueltig;
        private int unGueltig;
        private string kurzname;
        private string menge;
        private string einheit;
        private string form;
        private int anbieterNummer;
        private string atcCode;
        private byte apothekenpflicht;
        private byte arzneimittel;
        private byte rezeptpflicht;
        private byte ampvSGB;
        private byte ampvAMG;
        private byte btm;
        private bool isHilfsmittel;
        private byte packungsgroesse;
        private int apoVK;
        private int apoEK;
        private int keyFestbetragsGruppe;
        private byte bedingteErstattung;
        private int grosshandelEK;
        private byte hilfsmittelZumVerbrauch;
        private byte importArz;
        private byte lifeStyle;
        private byte medizinprodukt;
        private byte mwSt;
        private byte negativliste;
        private byte apothekenrabatt;
        private int herstellerrabattOriginale;
        private int herstellerrabattGenerika;
        private int herstellerrabattPreismoratorium;
        private int auswahltabelle;
        private byte tfg;
        private byte vertriebsStatus;
        private byte vertriebsWegApo;
        private byte vertriebsWegGrosshandel;
        private byte vertriebsWegKrankenhausApo;
        private byte vertriebsWegSonstige;
        private byte verkehrsStatus;
        private long nachfolgePZN;
        private long pznDesOriginals;
        private byte zuzahlbefreiungTeststreifen;
        private byte zuzahlbefreiungFestbetrag;
        private bool isRezeptur;
        private bool isPackungsStatistikRelevant;
        private int jjjjmmdd;

        /// <summary>
        /// Single separator passed to string.Split; a field containing ';' would raise the field
        /// count and cause the line to be rejected.
        /// </summary>
        private char[] trennzeichen = ";".ToCharArray();
        private Log log = Log.getInstance();


        /// <summary>
        /// Builds a record from one text line. jjjjmmdd is stored before the range check, and the
        /// line is parsed only when jjjjmm is at least 200801 and below MAX_JJJJMMTT; for example
        /// 200712 throws UngueltigeArzneimitteldatenDateiException before any field is read, while
        /// 200801 proceeds to parsing.
        /// </summary>
        public Arzneimitteldatensatz(string csvDataZeile, int jjjjmm, int jjjjmmdd)
        {
            this.jjjjmmdd = jjjjmmdd;

            if (jjjjmm >= 200801 && jjjjmm < MAX_JJJJMMTT)
            {
                doVerarbeiteCSVDatenZeileAb200801(csvDataZeile);
            }
            else
            {
                throw new UngueltigeArzneimitteldatenDateiException("Die Arzneimitteldaten für " + Tools.getMonatJahrTextForJJJJMM(jjjjmm) + " können NICHT verarbeitet werden!");
            }
        }


        /// <summary>
        /// Builds a record from the current row of an open reader; the caller must already have
        /// called Read. Columns are looked up by name, and each Get call throws if the column is
        /// missing, holds DBNull or has a different SQL type, so the table schema must match these
        /// typed getters. The JJMM column is read into jjjjmmdd, the same field that
        /// getSQLInsertStatement writes last.
        /// </summary>
        public Arzneimitteldatensatz(SqlDataReader sdr)
        {
            this.pzn = sdr.GetInt64(sdr.GetOrdinal("PZN"));
            this.gueltig = sdr.GetInt32(sdr.GetOrdinal("Gueltig"));
            this.unGueltig = sdr.GetInt32(sdr.GetOrdinal("UnGueltig"));
            this.kurzname = sdr.GetString(sdr.GetOrdinal("Kurzname"));
            this.menge = sdr.GetString(sdr.GetOrdinal("Menge"));
            this.einheit = sdr.GetString(sdr.GetOrdinal("Einheit"));
            this.form = sdr.GetString(sdr.GetOrdinal("Form"));
            this.anbieterNummer = sdr.GetInt32(sdr.GetOrdinal("AnbieterNr"));
            this.atcCode = sdr.GetString(sdr.GetOrdinal("ATCCode"));
            this.apothekenpflicht = sdr.GetByte(sdr.GetOrdinal("Apothekenpflicht"));
            this.arzneimittel = sdr.GetByte(sdr.GetOrdinal("Arzneimittel"));
            this.rezeptpflicht = sdr.GetByte(sdr.GetOrdinal("Rezeptpflicht"));
            this.ampvSGB = sdr.GetByte(sdr.GetOrdinal("AMPVSGB"));
            this.ampvAMG = sdr.GetByte(sdr.GetOrdinal("AMPVAMG"));
            this.btm = sdr.GetByte(sdr.GetOrdinal("BTM"));
            this.isHilfsmittel = sdr.GetBoolean(sdr.GetOrdinal("IsHilfsmittel"));
            this.packungsgroesse = sdr.GetByte(sdr.GetOrdinal("Packungsgroesse"));
            this.apoVK = sdr.GetInt32(sdr.GetOrdinal("ApoVK"));
            this.apoEK = sdr.GetInt32(sdr.GetOrdinal("ApoEK"));
            this.keyFestbetragsGruppe = sdr.GetInt32(sdr.GetOrdinal("KeyFestbetragsGruppe"));
            this.bedingteErstattung = sdr.GetByte(sdr.GetOrdinal("BedingteErstattung"));
            this.grosshandelEK = sdr.GetInt32(sdr.GetOrdinal("GrosshandelEK"));
            this.hilfsmittelZumVerbrauch = sdr.GetByte(sdr.GetOrdinal("HMzumVerbrauch"));
            this.importArz = sdr.GetByte(sdr.GetOrdinal("Import"));
            this.lifeStyle = sdr.GetByte(sdr.GetOrdinal("Lifestyle"));
            this.medizinprodukt = sdr.GetByte(sdr.GetOrdinal("Medizinprodukt"));
            this.mwSt = sdr.GetByte(sdr.GetOrdinal("MwSt"));
            this.negativliste = sdr.GetByte(sdr.GetOrdinal("Negativliste"));
            this.apothekenrabatt = sdr.GetByte(sdr.GetOrdinal("Apothekenrabatt"));
            this.herstellerrabattOriginale = sdr.GetInt32(sdr.GetOrdinal("HerstellerRabattOriginale"));
            this.herstellerrabattGenerika = sdr.GetInt32(sdr.GetOrdinal("HerstellerRabattGenerika"));
            this.herstellerrabattPreismoratorium = sdr.GetInt32(sdr.GetOrdinal("HerstellerRabattPreisMora"));
            this.auswahltabelle = sdr.GetInt32(sdr.GetOrdinal("Auswahltabelle"));
            this.tfg = sdr.GetByte(sdr.GetOrdinal("TFG"));
            this.vertriebsStatus = sdr.GetByte(sdr.GetOrdinal("VertriebsStatus"));
            this.vertriebsWegApo = sdr.GetByte(sdr.GetOrdinal("VertriebsWegApo"));
            this.vertriebsWegGrosshandel = sdr.GetByte(sdr.GetOrdinal("VertriebsWegGrosshandel"));
            this.vertriebsWegKrankenhausApo = sdr.GetByte(sdr.GetOrdinal("VertriebsWegKrankenhausApo"));
            this.vertriebsWegSonstige = sdr.GetByte(sdr.GetOrdinal("VertriebsWegSonstige"));
            this.verkehrsStatus = sdr.GetByte(sdr.GetOrdinal("VerkehrsStatus"));
            this.nachfolgePZN = sdr.GetInt64(sdr.GetOrdinal("Nachfolge_PZN"));
            this.pznDesOriginals = sdr.GetInt64(sdr.GetOrdinal("PZN_des_Originals"));
            this.zuzahlbefreiungTeststreifen = sdr.GetByte(sdr.GetOrdinal("ZuzahlBefreiTeststreifen"));
            this.zuzahlbefreiungFestbetrag = sdr.GetByte(sdr.GetOrdinal("ZuzahlBefreiFestbetrag"));
            this.isRezeptur = sdr.GetBoolean(sdr.GetOrdinal("IsRezeptur"));
            this.isPackungsStatistikRelevant = sdr.GetBoolean(sdr.GetOrdinal("IsPackungsStatistikRelevant"));
            this.jjjjmmdd = sdr.GetInt32(sdr.GetOrdinal("JJMM"));
        }


        /// <summary>
        /// Reads the reader to its end and builds one record per row, in the order the query
        /// returned them; a reader with no rows yields an empty list, not null. The reader is left
        /// open for the caller to close.
        /// </summary>
        private static List<Arzneimitteldatensatz> getArzneimitteldatensaetzeFromSqlDataReader(SqlDataReader sdr)
        {
            List<Arzneimitteldatensatz> allArzneimitteldatensaetze = new List<Arzneimitteldatensatz>();

            while (sdr.Read())
            {
                Arzneimitteldatensatz arzneimitteldatensatz = new Arzneimitteldatensatz(sdr);
                allArzneimitteldatensaetze.Add(arzneimitteldatensatz);
            }

            return allArzneimitteldatensaetze;
        }


        public override string ToString()
        {
            return kurzname;
        }


        /// <summary>
        /// Returns the placeholder for PZN 0 with an empty name and the Hilfsmittel flag cleared,
        /// so ToString and Kurzname give "" rather than the placeholder's default text.
        /// </summary>
        public static Arzneimitteldatensatz LeerDatensatz()
        {
            return new Arzneimitteldatensatz(0) { kurzname = "", isHilfsmittel = false };
        }


        /// <summary>
        /// Placeholder record: all codes, prices and PZN references are zero or empty and the
        /// Hilfsmittel flag is set. Its range makes isAbgabedatumBetween true for any date value
        /// from 20000101 to 20790606 inclusive. jjjjmmdd is not assigned here and stays 0, which is
        /// what getSQLInsertStatement would write for it.
        /// </summary>
        private Arzneimitteldatensatz(long hilfsmittelNr)
        {
            this.pzn = hilfsmittelNr;
            this.gueltig = 20000101;
            this.unGueltig = 20790606;
            this.kurzname = "k. A."; // Bitte beachten! Es wird bei Bedarf ein Hilfsmittelartikelname im HilfsmittelDatensatz mitgeliefert!
            this.menge = "";
            this.einheit = "";
            this.form = "";
            this.anbieterNummer = 0;
            this.atcCode = "";
            this.apothekenpflicht = 0;
            this.arzneimittel = 0;
            this.rezeptpflicht = 0;
            this.ampvSGB = 0;
            this.ampvAMG = 0;
            this.btm = 0;
            this.isHilfsmittel = true;
            this.packungsgroesse = 0;
            this.apoVK = 0;
            this.apoEK = 0;
            this.keyFestbetragsGruppe = 0;
            this.bedingteErstattung = 0;
            this.grosshandelEK = 0;
            this.hilfsmittelZumVerbrauch = 0;
            this.importArz = 0;
            this.lifeStyle = 0;
            this.medizinprodukt = 0;
            this.mwSt = 16;
            this.negativliste = 0;
            this.apothekenrabatt = 0;
            this.herstellerrabattOriginale = 0;
            this.herstellerrabattGenerika = 0;
            this.herstellerrabattPreismoratorium = 0;
            this.auswahltabelle = 0;
            this.tfg = 0;
            this.vertriebsStatus = 0;
            this.vertriebsWegApo = 0;
            this.vertriebsWegGrosshandel = 0;
            this.vertriebsWegKrankenhausApo = 0;
            this.vertriebsWegSonstige = 0;
            this.verkehrsStatus = 0;
            this.nachfolgePZN = 0;
            this.pznDesOriginals = 0;
            this.zuzahlbefreiungTeststreifen = 0;
            this.zuzahlbefreiungFestbetrag = 0;
            this.isRezeptur = false;
            this.isPackungsStatistikRelevant = true;
        }


        /// <summary>
        /// Placeholder for a given number that carries a caller-supplied article name in place of
        /// the default short name.
        /// </summary>
        public Arzneimitteldatensatz(long hilfsmittelNr, string artikelName)
        : this(hilfsmittelNr)
        {
            this.kurzname = artikelName;
        }


        public int UnGueltig
        {
            get { return unGueltig; }
            set { unGueltig = value; }
        }


        public int Gueltig
        {
            get { return gueltig; }
            set { gueltig = value; }
        }


        public long Pzn
        {
            get { return pzn; }
            set { pzn = value; }
        }


        public bool IsPackungsStatistikRelevant
        {
            get { return isPackungsStatistikRelevant; }
        }


        public byte Rezeptpflicht
        {
            get { return rezeptpflicht; }
        }


        /// <summary>
        /// True only for the codes 2 and 3; every other code, including 0 in the placeholder, gives
        /// false.
        /// </summary>
        public bool IsRezeptpflichtig
        {
            get { return rezeptpflicht == 2 || rezeptpflicht == 3; }
        }


        public byte Arzneimittel
        {
            get { return arzneimittel; }
        }


        /// <summary>
        /// True only for code 2; the raw code is available through Arzneimittel.
        /// </summary>
        public bool IsArzneimittel
        {
            get { return arzneimittel == 2; }
        }


        public string Kurzname 
        {
            get { return kurzname; }
        }


        public string Form
        {
            get { return form; }
        }


        public string Menge
        {
            get { return menge; }
        }


        public string Einheit
        {
            get { return einheit; }
        }
        
        public byte PackungsGroesse
        {
            get { return packungsgroesse; }
        }


        /// <summary>
        /// Joins quantity and unit with one space; with both empty the result is a single space.
        /// </summary>
        public string MengeUndEinheit
        {
            get { return menge + " " + einheit; }
        }


        /// <summary>
        /// Joins name, form, quantity and unit with single spaces without trimming, so empty parts
        /// leave doubled spaces; getInfoShortText is the variant with wider gaps and a trimmed
        /// unit.
        /// </summary>
        public string InfoText
        {
            get { return kurzname + " " + form + " " + menge + " " + einheit; }
        }


        public int HerstellerNr
        {
            get { return anbieterNummer; }
        }


        /// <summary>
        /// Splits the line on ';' and maps each field by position, so the column order of the input
        /// file is fixed. Numeric fields go through Convert, which throws FormatException for empty
        /// or non-numeric text and OverflowException for values out of range, for example "256" in
        /// a byte field; any such failure aborts the constructor with the fields parsed so far
        /// already assigned. Text fields are taken as they are, without trimming.
        /// </summary>
        private void doVerarbeiteCSVDatenZeileAb200801(string csvDataZeile)
        {
            string[] felder = csvDataZeile.Split(trennzeichen);

            // Example: a line with 45 separators splits into 46 fields and passes; a trailing
            // separator after the last field makes 47 and throws.
            if (felder.Length != SPALTEN_ANZAHL_AB_200801)
            {
                throw new UngueltigeArzneimitteldatenDateiException("Ungültige Spaltenanzahl " + felder.Length + " statt: " + SPALTEN_ANZAHL_AB_200801);
            }

            pzn = Convert.ToInt64(felder[0]);
            gueltig = Convert.ToInt32(felder[1]);
            unGueltig = Convert.ToInt32(felder[2]);
            kurzname = felder[3];
            menge = felder[4];
            einheit = felder[5];
            form = felder[6];
            anbieterNummer = Convert.ToInt32(felder[7]);
            atcCode = felder[8];
            apothekenpflicht = Convert.ToByte(felder[9]);
            arzneimittel = Convert.ToByte(felder[10]);
            rezeptpflicht = Convert.ToByte(felder[11]);
            ampvSGB = Convert.ToByte(felder[12]);
            ampvAMG = Convert.ToByte(felder[13]);
            btm = Convert.ToByte(felder[14]);
            // Field 15 and fields 44 and 45 are flags compared against TRUE rather than converted,
            // so any text other than "1" yields false instead of an exception.
            isHilfsmittel = felder[15].Equals(TRUE);
            packungsgroesse = Convert.ToByte(felder[16]);
            apoVK = Convert.ToInt32(felder[17]);
            apoEK = Convert.ToInt32(felder[18]);
            keyFestbetragsGruppe = Convert.ToInt32(felder[19]);
            bedingteErstattung = Convert.ToByte(felder[20]);
            grosshandelEK = Convert.ToInt32(felder[21]);
            hilfsmittelZumVerbrauch = Convert.ToByte(felder[22]);
            importArz = Convert.ToByte(felder[23]);
            lifeStyle = Convert.ToByte(felder[24]);
            medizinprodukt = Convert.ToByte(felder[25]);
            mwSt = Convert.ToByte(felder[26]);
            negativliste = Convert.ToByte(felder[27]);
            apothekenrabatt = Convert.ToByte(felder[28]);
            herstellerrabattOriginale = Convert.ToInt32(felder[29]);
            herstellerrabattGenerika = Convert.ToInt32(felder[30]);
            herstellerrabattPreismoratorium = Convert.ToInt32(felder[31]);
            auswahltabelle = Convert.ToInt32(felder[32]);
            tfg = Convert.ToByte(felder[33]);
            vertriebsStatus = Convert.ToByte(felder[34]);
            vertriebsWegApo = Convert.ToByte(felder[35]);
            vertriebsWegGrosshandel = Convert.ToByte(felder[36]);
            vertriebsWegKrankenhausApo = Convert.ToByte(felder[37]);
            vertriebsWegSonstige = Convert.ToByte(felder[38]);
            verkehrsStatus = Convert.ToByte(felder[39]);
            nachfolgePZN = Convert.ToInt64(felder[40]);
            pznDesOriginals = Convert.ToInt64(felder[41]);
            zuzahlbefreiungTeststreifen = Convert.ToByte(felder[42]);
            zuzahlbefreiungFestbetrag = Convert.ToByte(felder[43]);
            isRezeptur = felder[44].Equals(TRUE);
            isPackungsStatistikRelevant = felder[45].Equals(TRUE);
        }


        /// <summary>
        /// Returns a fresh placeholder for the given number; GetDatensatzForPZNGueltigkeitsDatum
        /// uses it as the silent fallback when no row is found or the query fails.
        /// </summary>
        public static Arzneimitteldatensatz getArzneimitteldatensatzForHilfsmittelNr(long hilfsmittelNr)
        {
            return new Arzneimitteldatensatz(hilfsmittelNr);
        }


        /// <summary>
        /// Doubles each single quote so a text value can sit inside a quoted SQL literal; for
        /// example a'b becomes a''b. A null input stays null, and string concatenation in
        /// getSQLInsertStatement then turns it into an empty literal ''.
        /// </summary>
        private static string maskiereSqlText(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }


        /// <summary>
        /// Builds a literal INSERT without a column list, so the 47 values must follow the column
        /// order of the Arzneidaten table exactly: the 46 line fields in parsing order followed by
        /// jjjjmmdd. Text fields are quoted and passed through maskiereSqlText, numbers are written
        /// through their default ToString, and the three flags are written as 1 or 0. Adding or
        /// moving a field requires changing the table, this statement, the parser and the reader
        /// constructor together.
        /// </summary>
        public string getSQLInsertStatement()
        {
            return "INSERT INTO Arzneidaten VALUES ( " +
                pzn + ", " +
                gueltig + ", " +
                unGueltig + ", '" +
                maskiereSqlText(kurzname) + "', '" +
                maskiereSqlText(menge) + "', '" +
                maskiereSqlText(einheit) + "', '" +
                maskiereSqlText(form) + "', " +
                anbieterNummer + ", '" +
                maskiereSqlText(atcCode) + "', " +
                apothekenpflicht + ", " +
                arzneimittel + ", " +
                rezeptpflicht + ", " +
                ampvSGB + ", " +
                ampvAMG + ", " +
                btm + ", " +
                (isHilfsmittel ? "1, " : "0, ") +
                packungsgroesse + ", " +
                apoVK + ", " +
                apoEK + ", " +
                keyFestbetragsGruppe + ", " +
                bedingteErstattung + ", " +
                grosshandelEK + ", " +
                hilfsmittelZumVerbrauch + ", " +
                importArz + ", " +
                lifeStyle + ", " +
                medizinprodukt + ", " +
                mwSt + ", " +
                negativliste + ", " +
                apothekenrabatt + ", " +
                herstellerrabattOriginale + ", " +
                herstellerrabattGenerika + ", " +
                herstellerrabattPreismoratorium + ", " +
                auswahltabelle + ", " +
                tfg + ", " +
                vertriebsStatus + ", " +
                vertriebsWegApo + ", " +
                vertriebsWegGrosshandel + ", " +
                vertriebsWegKrankenhausApo + ", " +
                vertriebsWegSonstige + ", " +
                verkehrsStatus + ", " +
                nachfolgePZN + ", " +
                pznDesOriginals + ", " +
                zuzahlbefreiungTeststreifen + ", " +
                zuzahlbefreiungFestbetrag + ", " +
                (isRezeptur ? "1, " : "0, ") +
                (isPackungsStatistikRelevant ? "1, " : "0,") +
                jjjjmmdd + ")";
        }


        /// <summary>
        /// Reports whether any stored row for this PZN has an inclusive range containing this
        /// record's Gueltig. Example: a stored row 20080101–20080630 and a record with Gueltig
        /// 20080401 give a count of 1 and true; the record's own UnGueltig is ignored. Errors are
        /// logged and rethrown unchanged.
        /// </summary>
        public bool isExistsWithSameGueltigkeitsbereichInDB()
        {
            SqlConnection arzneiCon = null;
            SqlCommand readCmd = null;

            try
            {
                arzneiCon = DBWork.getConnectionForCatalogARZNEI();
                readCmd = arzneiCon.CreateCommand();

                arzneiCon.Open();
                // BETWEEN includes both bounds, so a Gueltig equal to the stored Gueltig or
                // UnGueltig counts as contained.
                readCmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM Arzneidaten WHERE PZN = @pzn AND @gueltig BETWEEN Gueltig AND UnGueltig";

                readCmd.Parameters.Add("@pzn", SqlDbType.BigInt);
                readCmd.Parameters.Add("@gueltig", SqlDbType.Int);
                readCmd.Parameters["@pzn"].Value = pzn;
                readCmd.Parameters["@gueltig"].Value = gueltig;
                readCmd.Prepare();

                return Convert.ToInt32(readCmd.ExecuteScalar()) > 0;
            }
            catch (Exception exc)
            {
                log.error(this, "Exception bei Methode: isExistsWithSameGueltigkeitsbereichInDB():\n\n", exc);
                throw;
            }
            finally
            {
                if (arzneiCon != null)
                {
                    arzneiCon.Close();
                    arzneiCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Stricter than isExistsWithSameGueltigkeitsbereichInDB: true only when a row has the same
        /// PZN and exactly the same Gueltig and UnGueltig values, which is the same key that the
        /// update and delete methods filter on.
        /// </summary>
        public bool isExistingInDB()
        {
            SqlConnection arzneiCon = null;
            SqlCommand readCmd = null;

            try
            {
                arzneiCon = DBWork.getConnectionForCatalogARZNEI();
                readCmd = arzneiCon.CreateCommand();

                arzneiCon.Open();
                readCmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM Arzneidaten WHERE PZN = @pzn AND Gueltig = @gueltig AND UnGueltig = @unGueltig";

                readCmd.Parameters.Add("@pzn", SqlDbType.BigInt);
                readCmd.Parameters.Add("@gueltig", SqlDbType.Int);
                readCmd.Parameters.Add("@unGueltig", SqlDbType.Int);
                readCmd.Parameters["@pzn"].Value = pzn;
                readCmd.Parameters["@gueltig"].Value = gueltig;
                readCmd.Parameters["@unGueltig"].Value = unGueltig;
                readCmd.Prepare();

                return Convert.ToInt32(readCmd.ExecuteScalar()) > 0;
            }
            catch (Exception exc)
            {
                log.error(this, "Exception bei Methode: isExistingInDB():\n\n", exc);
                throw;
            }
            finally
            {
                if (arzneiCon != null)
                {
                    arzneiCon.Close();
                    arzneiCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Der neue eindeutige UnGueltigkeitsschlüssel ist JJJJMMTT!
        /// </summary>
        /// <param name="newUnGueltigJJJJMMTT">Das Datum in JJJJMMTT</param>
        public void doUpdateUnGueltigkeitsdatumJJJJMMTT(int newUnGueltigJJJJMMTT)
        {
            SqlConnection arzneiCon = null;
            SqlCommand writeCmd = null;

            try
            {
                arzneiCon = DBWork.getConnectionForCatalogARZNEI();
                writeCmd = arzneiCon.CreateCommand();

                arzneiCon.Open();
                writeCmd.CommandText = "UPDATE Arzneidaten SET UnGueltig = @newUnGueltigJJJJMMTT WHERE PZN = @pzn AND Gueltig = @gueltig AND UnGueltig = @unGueltig";

                writeCmd.Parameters.Add("@newUnGueltigJJJJMMTT", SqlDbType.Int);
                writeCmd.Parameters.Add("@pzn", SqlDbType.BigInt);
                writeCmd.Parameters.Add("@gueltig", SqlDbType.Int);
                writeCmd.Parameters.Add("@unGueltig", SqlDbType.Int);
                writeCmd.Parameters["@newUnGueltigJJJJMMTT"].Value = newUnGueltigJJJJMMTT;
                writeCmd.Parameters["@pzn"].Value = pzn;
                writeCmd.Parameters["@gueltig"].Value = gueltig;
                writeCmd.Parameters["@unGueltig"].Value = unGueltig;
                writeCmd.Prepare();

                writeCmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                // The logged text repeats the statement with the values filled in, only for the
                // log; the command itself uses parameters.
                log.error(this, "Exception bei Methode: doUpdateUnGueltigkeitsdatumJJJJMMTT():\n\n SQL-Stm:\nUPDATE Arzneidaten SET UnGueltig = " + newUnGueltigJJJJMMTT + " WHERE PZN = " + pzn + " AND Gueltig = " + this.gueltig + " AND UnGueltig = " + this.unGueltig, exc);
                throw;
            }
            finally
            {
                if (arzneiCon != null)
                {
                    arzneiCon.Close();
                    arzneiCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Deletes the stored rows matching this record's PZN, Gueltig and UnGueltig; if the
        /// in-memory values differ from the stored ones, nothing is deleted and no error is raised.
        /// </summary>
        public void delete()
        {
            SqlConnection arzneiCon = null;
            SqlCommand writeCmd = null;

            try
            {
                arzneiCon = DBWork.getConnectionForCatalogARZNEI();
                writeCmd = arzneiCon.CreateCommand();

                arzneiCon.Open();
                writeCmd.CommandText = "DELETE FROM Arzneidaten WHERE PZN = @pzn AND Gueltig = @gueltig AND UnGueltig = @unGueltig";

                writeCmd.Parameters.Add("@pzn", SqlDbType.BigInt);
                writeCmd.Parameters.Add("@gueltig", SqlDbType.Int);
                writeCmd.Parameters.Add("@unGueltig", SqlDbType.Int);
                writeCmd.Parameters["@pzn"].Value = pzn;
                writeCmd.Parameters["@gueltig"].Value = gueltig;
                writeCmd.Parameters["@unGueltig"].Value = unGueltig;
                writeCmd.Prepare();

                writeCmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                log.error(this, "Exception bei Methode: delete()", exc);
                throw;
            }
            finally
            {
                if (arzneiCon != null)
                {
                    arzneiCon.Close();
                    arzneiCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Runs the literal statement from getSQLInsertStatement; the command has no parameters,
        /// and any database error, such as a column count mismatch or a key conflict, is logged and
        /// rethrown unchanged.
        /// </summary>
        public void insert()
        {
            SqlConnection arzneiCon = null;
            SqlCommand writeCmd = null;

            try
            {
                arzneiCon = DBWork.getConnectionForCatalogARZNEI();
                writeCmd = arzneiCon.CreateCommand();

                arzneiCon.Open();
                writeCmd.CommandText = getSQLInsertStatement();
                writeCmd.Prepare();

                writeCmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                log.error(this, "Exception bei Methode: Insert()", exc);
                throw;
            }
            finally
            {
                if (arzneiCon != null)
                {
                    arzneiCon.Close();
                    arzneiCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Empties the shared cache; the next cached lookup for any PZN queries the database again.
        /// </summary>
        public static void ClearArzneimitteldatenCache()
        {
            arzneiDataCacheDIC.Clear();
        }


        /// <summary>
        /// Sucht im Cache nach dem jewllieigen Datensatz entsprechend dem Abgabedatum.
        /// Falls der Artikel im Cache noch nicht vorhanden wahr, wird dieser abgelegt.
        /// </summary>
        public static Arzneimitteldatensatz GetCachedDatensatzForPZNGueltigkeitsDatum(long pzn, int abgabedatumYYYYMMDD)
        {
            // Lookup path: if the PZN is cached, its list is scanned in insertion order and the
            // first record whose inclusive range contains the date is returned. On a miss the
            // database is queried in silent mode and the result is appended, so a PZN can collect
            // several records with different ranges. Because silent mode returns a placeholder
            // when nothing is found or the query fails, the placeholder is cached too, and its
            // range then answers every later date from 20000101 to 20790606 for that PZN that no
            // earlier list entry matched.
            if (arzneiDataCacheDIC.ContainsKey(pzn))
            {
                // aus cache holen
                List<Arzneimitteldatensatz> artikelList = new List<Arzneimitteldatensatz>();
                // TryGetValue replaces the list created on the line above with the cached one;
                // that new list is never used.
                arzneiDataCacheDIC.TryGetValue(pzn, out artikelList);

                foreach (Arzneimitteldatensatz ameliDS in artikelList)
                {
                    if (ameliDS.isAbgabedatumBetween(abgabedatumYYYYMMDD))
                    {
                        return ameliDS;
                    }
                }

                // kann nicht gefunden werden (d.h. noch nicht im Cache)
                Arzneimitteldatensatz newArzneiDs = Arzneimitteldatensatz.GetDatensatzForPZNGueltigkeitsDatum(pzn, abgabedatumYYYYMMDD, true);
                // The appended record is the reader row or the placeholder; appending goes into
                // the list held by the dictionary, so no re-insertion is needed.
                artikelList.Add(newArzneiDs);
                return newArzneiDs;
            }
            else
            {
                // noch nicht im Cache  
                Arzneimitteldatensatz newArzneiDs = Arzneimitteldatensatz.GetDatensatzForPZNGueltigkeitsDatum(pzn, abgabedatumYYYYMMDD, true);
                List<Arzneimitteldatensatz> artikelList = new List<Arzneimitteldatensatz>();
                artikelList.Add(newArzneiDs);

                arzneiDataCacheDIC.Add(pzn, artikelList);
                return newArzneiDs;
            }
        }


        /// <summary>
        /// Returns the first row whose inclusive range contains the given date; if several rows
        /// overlap, whichever the server returns first wins, since no ORDER BY is given. With
        /// isSilent true, both a missing row and any exception, including a connection failure,
        /// produce a placeholder and nothing is logged; with isSilent false both end in an
        /// ArzneimitteldatensatzException.
        /// </summary>
        public static Arzneimitteldatensatz GetDatensatzForPZNGueltigkeitsDatum(long pzn, int gueltigkeitsDatum, bool isSilent)
        {
            SqlConnection arzneiCon = null;
            SqlCommand readCmd = null;
            SqlDataReader reader = null;
            Arzneimitteldatensatz arzneimitteldatensatz = null;

            try
            {
                arzneiCon = DBWork.getConnectionForCatalogARZNEI();
                readCmd = arzneiCon.CreateCommand();

                arzneiCon.Open();
                readCmd.CommandText = "SELECT * FROM Arzneidaten WHERE PZN = @pzn AND @gueltig BETWEEN Gueltig AND UnGueltig";

                readCmd.Parameters.Add("@pzn", SqlDbType.BigInt);
                readCmd.Parameters.Add("@gueltig", SqlDbType.Int);
                readCmd.Parameters["@pzn"].Value = pzn;
                readCmd.Parameters["@gueltig"].Value = gueltigkeitsDatum;
                readCmd.Prepare();

                reader = readCmd.ExecuteReader();

                if (reader.Read())
                {
                    arzneimitteldatensatz = new Arzneimitteldatensatz(reader);
                }
                else
                {
                    if (isSilent)
                    {
                        return Arzneimitteldatensatz.getArzneimitteldatensatzForHilfsmittelNr(pzn);
                    }
                    else
                    {
                        // This exception is thrown inside the try, so the catch below intercepts
                        // it, logs it and rethrows it wrapped in a second
                        // ArzneimitteldatensatzException.
                        throw new ArzneimitteldatensatzException("KEIN Arzneimitteldatensatz vorhanden für PZN: " + pzn + " Gültigkeitsdatum: " + gueltigkeitsDatum);
                    }
                }

                return arzneimitteldatensatz;
            }
            catch (Exception exc)
            {
                if (isSilent)
                {
                    return Arzneimitteldatensatz.getArzneimitteldatensatzForHilfsmittelNr(pzn);
                }
                else
                {
                    Log.getInstance().error("Arzneimitteldatensatz", "Exception bei Methode: getDatensatzForPZNGueltigkeitsDatum():\n\n", exc);
                    throw new ArzneimitteldatensatzException("Exception bei Methode: getDatensatzForPZNGueltigkeitsDatum()", exc);
                }
            }
            finally
            {
                // The reader is closed before the connection; both are closed even when a value
                // was returned from inside the try.
                if (reader != null)
                {
                    reader.Close();
                }

                if (arzneiCon != null)
                {
                    arzneiCon.Close();
                    arzneiCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Returns the stored row with the highest UnGueltig for the PZN, whatever its range. No
        /// row gives NoDataFoundException, which passes straight through the first catch; every
        /// other error is logged and wrapped in an ArzneimitteldatensatzException.
        /// </summary>
        public static Arzneimitteldatensatz GetAktuellstenDatensatzForPZN(long pzn)
        {
            SqlConnection arzneiCon = null;
            SqlCommand readCmd = null;
            SqlDataReader reader = null;
            Arzneimitteldatensatz arzneimitteldatensatz = null;

            try
            {
                arzneiCon = DBWork.getConnectionForCatalogARZNEI();
                readCmd = arzneiCon.CreateCommand();

                arzneiCon.Open();
                readCmd.CommandText = "SELECT * FROM Arzneidaten WHERE PZN = @pzn ORDER BY UnGueltig DESC";

                readCmd.Parameters.Add("@pzn", SqlDbType.BigInt);
                readCmd.Parameters["@pzn"].Value = pzn;
                readCmd.Prepare();

                reader = readCmd.ExecuteReader();

                if (reader.Read())
                {
                    arzneimitteldatensatz = new Arzneimitteldatensatz(reader);
                }
                else
                {
                    throw new NoDataFoundException("KEIN Arzneimitteldatensatz vorhanden für PZN: " + pzn);
                }

                return arzneimitteldatensatz;
            }
            catch (NoDataFoundException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                Log.getInstance().error("Arzneimitteldatensatz", "Exception bei Methode: getAktuellstenDatensatzForPZN():\n\n", exc);
                throw new ArzneimitteldatensatzException("Exception bei Methode: getAktuellstenDatensatzForPZN()", exc);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (arzneiCon != null)
                {
                    arzneiCon.Close();
                    arzneiCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Returns all stored rows for the PZN, the one with the highest UnGueltig first. An empty
        /// result throws inside the try, so the caller sees it, like every other error, as a logged
        /// ArzneimitteldatensatzException wrapping the original one; the method never returns an
        /// empty list.
        /// </summary>
        public static List<Arzneimitteldatensatz> GetArzneimitteldatensaetzeForPZN(long pzn)
        {
            SqlConnection arzneiCon = null;
            SqlCommand readCmd = null;
            SqlDataReader reader = null;

            try
            {
                arzneiCon = DBWork.getConnectionForCatalogARZNEI();
                readCmd = arzneiCon.CreateCommand();

                arzneiCon.Open();
                readCmd.CommandText = "SELECT * FROM Arzneidaten WHERE PZN = @pzn ORDER BY UnGueltig DESC";

                readCmd.Parameters.Add("@pzn", SqlDbType.BigInt);
                readCmd.Parameters["@pzn"].Value = pzn;
                readCmd.Prepare();

                reader = readCmd.ExecuteReader();
                List<Arzneimitteldatensatz> arzneimitteldatensaetzList = Arzneimitteldatensatz.getArzneimitteldatensaetzeFromSqlDataReader(reader);

                if (arzneimitteldatensaetzList == null || arzneimitteldatensaetzList.Count < 1)
                {
                    throw new ArzneimitteldatensatzException("KEIN(E) Arzneimitteldatensätze vorhanden für PZN: '" + pzn + "'");
                }

                return arzneimitteldatensaetzList;
            }
            catch (Exception exc)
            {
                Log.getInstance().error("Arzneimitteldatensatz", "Exception bei Methode: getDatensatzForPZNGueltigkeitsDatum():\n\n", exc);
                throw new ArzneimitteldatensatzException("Exception bei Methode: getDatensatzForPZNGueltigkeitsDatum()", exc);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (arzneiCon != null)
                {
                    arzneiCon.Close();
                    arzneiCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Inclusive on both ends: for a range 20080101–20080630, the values 20080101 and 20080630
        /// are inside, and 20080701 is outside.
        /// </summary>
        public bool isAbgabedatumBetween(int abgabedatumYYYYMMDD)
        {
            return abgabedatumYYYYMMDD >= this.gueltig && abgabedatumYYYYMMDD <= this.unGueltig;
        }


        /// <summary>
        /// Writes PZN and range to the console; printInfoLang below produces the same output.
        /// </summary>
        public void printInfo()
        {
            Console.WriteLine("PZN: " + this.Pzn + "   Gueltig: " + Gueltig + "   unGueltig: " + UnGueltig);
        }


        public void printInfoLang()
        {
            Console.WriteLine("PZN: " + this.Pzn + "   Gueltig: " + Gueltig + "   unGueltig: " + UnGueltig);
        }


        /// <summary>
        /// Compares every field, including the period and the load stamp. Text fields are
        /// compared without regard to case. A null text field, or a null
        /// argument, throws.
        /// </summary>
        public bool isEqualFull(Arzneimitteldatensatz arzneimitteldatensatz)
        {
            // For records built from a text line, jjjjmmdd is the constructor argument; for
            // records read from the database it comes from the JJMM column, so a text-line record
            // and its stored copy compare equal only if these two values agree.
            if (this.pzn != arzneimitteldatensatz.pzn ||
                this.gueltig != arzneimitteldatensatz.gueltig ||
                this.unGueltig != arzneimitteldatensatz.unGueltig ||
                !this.kurzname.Equals(arzneimitteldatensatz.kurzname, StringComparison.CurrentCultureIgnoreCase) ||
                !this.menge.Equals(arzneimitteldatensatz.menge, StringComparison.CurrentCultureIgnoreCase) ||
                !this.einheit.Equals(arzneimitteldatensatz.einheit, StringComparison.CurrentCultureIgnoreCase) ||
                !this.form.Equals(arzneimitteldatensatz.form, StringComparison.CurrentCultureIgnoreCase) ||
                this.anbieterNummer != arzneimitteldatensatz.anbieterNummer ||
                !this.atcCode.Equals(arzneimitteldatensatz.atcCode, StringComparison.CurrentCultureIgnoreCase) ||
                this.apothekenpflicht != arzneimitteldatensatz.apothekenpflicht ||
                this.arzneimittel != arzneimitteldatensatz.arzneimittel ||
                this.rezeptpflicht != arzneimitteldatensatz.rezeptpflicht ||
                this.ampvSGB != arzneimitteldatensatz.ampvSGB ||
                this.ampvAMG != arzneimitteldatensatz.ampvAMG ||
                this.btm != arzneimitteldatensatz.btm ||
                this.isHilfsmittel != arzneimitteldatensatz.isHilfsmittel ||
                this.packungsgroesse != arzneimitteldatensatz.packungsgroesse ||
                this.apoVK != arzneimitteldatensatz.apoVK ||
                this.apoEK != arzneimitteldatensatz.apoEK ||
                this.keyFestbetragsGruppe != arzneimitteldatensatz.keyFestbetragsGruppe ||
                this.bedingteErstattung != arzneimitteldatensatz.bedingteErstattung ||
                this.grosshandelEK != arzneimitteldatensatz.grosshandelEK ||
                this.hilfsmittelZumVerbrauch != arzneimitteldatensatz.hilfsmittelZumVerbrauch ||
                this.importArz != arzneimitteldatensatz.importArz ||
                this.lifeStyle != arzneimitteldatensatz.lifeStyle ||
                this.medizinprodukt != arzneimitteldatensatz.medizinprodukt ||
                this.mwSt != arzneimitteldatensatz.mwSt ||
                this.negativliste != arzneimitteldatensatz.negativliste ||
                this.apothekenrabatt != arzneimitteldatensatz.apothekenrabatt ||
                this.herstellerrabattOriginale != arzneimitteldatensatz.herstellerrabattOriginale ||
                this.herstellerrabattGenerika != arzneimitteldatensatz.herstellerrabattGenerika ||
                this.herstellerrabattPreismoratorium != arzneimitteldatensatz.herstellerrabattPreismoratorium ||
                this.auswahltabelle != arzneimitteldatensatz.auswahltabelle ||
                this.tfg != arzneimitteldatensatz.tfg ||
                this.vertriebsStatus != arzneimitteldatensatz.vertriebsStatus ||
                this.vertriebsWegApo != arzneimitteldatensatz.vertriebsWegApo ||
                this.vertriebsWegGrosshandel != arzneimitteldatensatz.vertriebsWegGrosshandel ||
                this.vertriebsWegKrankenhausApo != arzneimitteldatensatz.vertriebsWegKrankenhausApo ||
                this.vertriebsWegSonstige != arzneimitteldatensatz.vertriebsWegSonstige ||
                this.verkehrsStatus != arzneimitteldatensatz.verkehrsStatus ||
                this.nachfolgePZN != arzneimitteldatensatz.nachfolgePZN ||
                this.pznDesOriginals != arzneimitteldatensatz.pznDesOriginals ||
                this.zuzahlbefreiungTeststreifen != arzneimitteldatensatz.zuzahlbefreiungTeststreifen ||
                this.zuzahlbefreiungFestbetrag != arzneimitteldatensatz.zuzahlbefreiungFestbetrag ||
                this.isRezeptur != arzneimitteldatensatz.isRezeptur ||
                this.isPackungsStatistikRelevant != arzneimitteldatensatz.isPackungsStatistikRelevant ||
                this.jjjjmmdd != arzneimitteldatensatz.jjjjmmdd)
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Skips Gueltig and UnGueltig but still compares jjjjmmdd and every other field, with text
        /// compared without regard to case under the current culture. A null argument or a null
        /// text field on this instance throws NullReferenceException.
        /// </summary>
        public bool isEqualWithoutDatumsbereich(Arzneimitteldatensatz arzneimitteldatensatz)
        {
            if (this.pzn != arzneimitteldatensatz.pzn ||
                !this.kurzname.Equals(arzneimitteldatensatz.kurzname, StringComparison.CurrentCultureIgnoreCase) ||
                !this.menge.Equals(arzneimitteldatensatz.menge, StringComparison.CurrentCultureIgnoreCase) ||
                !this.einheit.Equals(arzneimitteldatensatz.einheit, StringComparison.CurrentCultureIgnoreCase) ||
                !this.form.Equals(arzneimitteldatensatz.form, StringComparison.CurrentCultureIgnoreCase) ||
                this.anbieterNummer != arzneimitteldatensatz.anbieterNummer ||
                !this.atcCode.Equals(arzneimitteldatensatz.atcCode, StringComparison.CurrentCultureIgnoreCase) ||
                this.apothekenpflicht != arzneimitteldatensatz.apothekenpflicht ||
                this.arzneimittel != arzneimitteldatensatz.arzneimittel ||
                this.rezeptpflicht != arzneimitteldatensatz.rezeptpflicht ||
                this.ampvSGB != arzneimitteldatensatz.ampvSGB ||
                this.ampvAMG != arzneimitteldatensatz.ampvAMG ||
                this.btm != arzneimitteldatensatz.btm ||
                this.isHilfsmittel != arzneimitteldatensatz.isHilfsmittel ||
                this.packungsgroesse != arzneimitteldatensatz.packungsgroesse ||
                this.apoVK != arzneimitteldatensatz.apoVK ||
                this.apoEK != arzneimitteldatensatz.apoEK ||
                this.keyFestbetragsGruppe != arzneimitteldatensatz.keyFestbetragsGruppe ||
                this.bedingteErstattung != arzneimitteldatensatz.bedingteErstattung ||
                this.grosshandelEK != arzneimitteldatensatz.grosshandelEK ||
                this.hilfsmittelZumVerbrauch != arzneimitteldatensatz.hilfsmittelZumVerbrauch ||
                this.importArz != arzneimitteldatensatz.importArz ||
                this.lifeStyle != arzneimitteldatensatz.lifeStyle ||
                this.medizinprodukt != arzneimitteldatensatz.medizinprodukt ||
                this.mwSt != arzneimitteldatensatz.mwSt ||
                this.negativliste != arzneimitteldatensatz.negativliste ||
                this.apothekenrabatt != arzneimitteldatensatz.apothekenrabatt ||
                this.herstellerrabattOriginale != arzneimitteldatensatz.herstellerrabattOriginale ||
                this.herstellerrabattGenerika != arzneimitteldatensatz.herstellerrabattGenerika ||
                this.herstellerrabattPreismoratorium != arzneimitteldatensatz.herstellerrabattPreismoratorium ||
                this.auswahltabelle != arzneimitteldatensatz.auswahltabelle ||
                this.tfg != arzneimitteldatensatz.tfg ||
                this.vertriebsStatus != arzneimitteldatensatz.vertriebsStatus ||
                this.vertriebsWegApo != arzneimitteldatensatz.vertriebsWegApo ||
                this.vertriebsWegGrosshandel != arzneimitteldatensatz.vertriebsWegGrosshandel ||
                this.vertriebsWegKrankenhausApo != arzneimitteldatensatz.vertriebsWegKrankenhausApo ||
                this.vertriebsWegSonstige != arzneimitteldatensatz.vertriebsWegSonstige ||
                this.verkehrsStatus != arzneimitteldatensatz.verkehrsStatus ||
                this.nachfolgePZN != arzneimitteldatensatz.nachfolgePZN ||
                this.pznDesOriginals != arzneimitteldatensatz.pznDesOriginals ||
                this.zuzahlbefreiungTeststreifen != arzneimitteldatensatz.zuzahlbefreiungTeststreifen ||
                this.zuzahlbefreiungFestbetrag != arzneimitteldatensatz.zuzahlbefreiungFestbetrag ||
                this.isRezeptur != arzneimitteldatensatz.isRezeptur ||
                this.isPackungsStatistikRelevant != arzneimitteldatensatz.isPackungsStatistikRelevant ||
                this.jjjjmmdd != arzneimitteldatensatz.jjjjmmdd)
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Tests only whether the other record's Gueltig lies inside this record's inclusive range,
        /// so it is not symmetric. Example: this 20080101–20080630 and other starting 20080401 give
        /// true, while swapping the two records gives false when the other one ends before
        /// 20080101.
        /// </summary>
        public bool isSameGueltigkeitsbereich(Arzneimitteldatensatz arzneimitteldatensatz)
        {
            return arzneimitteldatensatz.Gueltig >= this.gueltig && arzneimitteldatensatz.Gueltig <= this.unGueltig ? true : false;
        }


        /// <summary>
        /// Returns the largest JJMM stored for the PZN; the server-side IsNull turns the NULL that
        /// max yields on no rows into 0, so an unknown PZN returns 0 instead of throwing.
        /// </summary>
        public static int GetMaxJJMMForPZN(long pzn)
        {
            SqlConnection arzneiCon = null;
            SqlCommand readCmd = null;

            try
            {
                arzneiCon = DBWork.getConnectionForCatalogARZNEI();
                readCmd = arzneiCon.CreateCommand();

                arzneiCon.Open();
                readCmd.CommandText = "SELECT IsNull(max(JJMM), 0) AS JJMM FROM Arzneidaten WHERE PZN = @pzn";

                readCmd.Parameters.Add("@pzn", SqlDbType.BigInt);
                readCmd.Parameters["@pzn"].Value = pzn;
                readCmd.Prepare();

                return Convert.ToInt32(readCmd.ExecuteScalar());
            }
            catch (Exception exc)
            {
                Log.getInstance().error("Arzneimitteldatensatz", "Exception bei Methode: getMaxJJMMForPZN():\n\n", exc);
                throw;
            }
            finally
            {
                if (arzneiCon != null)
                {
                    arzneiCon.Close();
                    arzneiCon.Dispose();
                }
            }
        }


        /// <summary>
        /// Separates name, form and quantity with three spaces and trims only the unit; a null unit
        /// throws NullReferenceException.
        /// </summary>
        public string getInfoShortText()
        {
            return kurzname + "   " + form + "   " + menge + " " + einheit.Trim();
        }


        /// <summary>
        /// Two records are equal when PZN and Gueltig match, regardless of UnGueltig or any other
        /// field; a subclass instance is never equal to a base instance because the runtime types
        /// must be identical.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            Arzneimitteldatensatz vergleichsObjekt = obj as Arzneimitteldatensatz;
            if (vergleichsObjekt == null)
            {
                return false;
            }
            else
            {
                return this.pzn == vergleichsObjekt.pzn && this.gueltig == vergleichsObjekt.gueltig ? true : false;
            }
        }


        public override int GetHashCode()
        {
            // Hashes the concatenated decimal texts of PZN and Gueltig, which is consistent with
            // Equals because equal records give equal text. Different pairs can collide, for
            // example PZN 1 with Gueltig 23 and PZN 12 with Gueltig 3 both give "123", which only
            // costs extra Equals calls in hashed collections.
            return (pzn.ToString() + gueltig.ToString()).GetHashCode();
        }


        /// <summary>
        /// PZN 0 returns an empty name without any lookup. Otherwise the cached silent lookup is
        /// used, so an unknown PZN or a failed query yields the placeholder's default short name
        /// rather than an exception or an empty string.
        /// </summary>
        public static string GetArzneimittelArtikelBezeichnung(long pzn, int jjjjmmdd)
        {
            string bezeichnung = "";

            if (pzn == 0)
            {
                return bezeichnung;
            }

            Arzneimitteldatensatz arzneimitteldatensatz = null;
            try
            {
                arzneimitteldatensatz = GetCachedDatensatzForPZNGueltigkeitsDatum(pzn, jjjjmmdd);
            }
            catch (NoDataFoundException)
            {
                return bezeichnung;
            }            

            if (arzneimitteldatensatz != null)
            {
                bezeichnung = arzneimitteldatensatz.Kurzname;
            }

            return bezeichnung;
        }


        /// <summary>
        /// Starts from a result with the given PZN and empty name, form and quantity, which is
        /// returned unchanged for PZN 0. Otherwise the cached record supplies name, form and
        /// quantity; the quantity joins amount and unit with a space and is trimmed, so for the
        /// placeholder, with both empty, it stays "".
        /// </summary>
        public static SimpleArzneimittelData GetSimpleArzneiData(long pzn, int jjjjmmdd)
        {
            SimpleArzneimittelData simpleAmeliData = new SimpleArzneimittelData(pzn, "", "", "");

            if (pzn == 0)
            {
                return simpleAmeliData;
            }

            Arzneimitteldatensatz arzneimitteldatensatz = null;
            try
            {
                arzneimitteldatensatz = GetCachedDatensatzForPZNGueltigkeitsDatum(pzn, jjjjmmdd);
                if (arzneimitteldatensatz != null)
                {
                    simpleAmeliData.Artikelname = arzneimitteldatensatz.kurzname;
                    simpleAmeliData.Form = arzneimitteldatensatz.form;
                    simpleAmeliData.Menge = (arzneimitteldatensatz.menge + " " + arzneimitteldatensatz.einheit).Trim();
                }
                return simpleAmeliData;
            }
            catch (NoDataFoundException)
            {
                return simpleAmeliData;
            }
        }
    }
}
