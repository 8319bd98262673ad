/*
 * Parses one semicolon-separated prescription line of 45 or 46 fields into typed values and
 * renders them as SQL: a DELETE keyed on JJMM and PIC, and a positional INSERT. Numeric fields are
 * parsed with Convert, flag fields are true only for the exact text "1", and three fields accept
 * an empty string as 0. The optional 46th field is the e-prescription id, stored as an empty
 * string when absent. Birth and issue dates are rendered as TT.MM.JJJJ text, with a fixed fallback
 * date when the number does not have the JJJJMMTT shape.
 */
using De.BradeFen.CommonLib.Exceptions;
using System;

namespace De.BradeFen.CommonLib.Objects
{
    public class OnlineRezeptdatensatz
    {
        /// <summary>
        /// Only this exact string counts as true, so "0", "", "true" or " 1" all give false.
        /// </summary>
        private const string TRUE = "1";
        /// <summary>
        /// The only field counts accepted; any other count throws before a field is parsed.
        /// </summary>
        private const int SPALTEN_ANZAHL_WITHOUT_EREZPT_ID = 45;
        private const int SPALTEN_ANZAHL_WITH_EREZEPT_ID = 46;
        private const int MAX_JJJJMMTT = 99991231;

        /// <summary>
        /// Declared in the order of the CSV fields: jjmm is field 0 and eRezeptId is field 45.
        /// </summary>
        private int jjmm;
        private long pic;
        private int apoIK;
        private byte mandantBereich1Stellig;
        private int ta1LfdNr;
        private int ta1RZ;
        private byte abrechnungsKZ;
        private byte fkz;
        private int kostentraegerIK;
        private int interneKostentraegerNr;
        private byte abrechnungsart;
        private byte lfdRechnungsNr;
        private int kassenNrVersAusweis;
        private string versichertenNr;
        private string versichertenNachname;
        private string versichertenVorname;
        private int geburtsdatum;
        private byte versichertenstatus1;
        private int versichertenstatus24;
        private string versichertenstatus5;
        private string betriebsstaettenNr;
        private string arztNr;
        private bool isVaendBedruckung;
        private bool isZahnarztKZ;
        private int gueltigBis;
        private int ausstellungsdatum;
        private int abgabedatum;
        private bool isBVG;
        private bool isHilfsmittel;
        private bool isImpfstoff;
        private bool isSprStB;
        private byte begruendungspflicht;
        private int interneApoNr;
        private int hauptApoIK;
        private int hauptApoInterneNr;
        private int gesamtZuzahlung;
        private int gesamtBrutto;
        private bool isGebuehrenfrei;
        private bool isGebuehrenpflichtig;
        private bool isNoctu;
        private bool isKZSonstige;
        private bool isKZUnfall;
        private bool isKZArbeitsunfall;
        private long idStapel;
        private long muster16ID;
        private string eRezeptId;
        /// <summary>
        /// Getters only; the fields are set solely during parsing, so a record does not change
        /// after construction.
        /// </summary>
        public int JJMM { get { return this.jjmm; } }
        public long PIC { get { return this.pic; } }
        public int ApoIK { get { return this.apoIK; } }
        public byte MandantBereich1Stellig { get { return this.mandantBereich1Stellig; } }
        public int TA1LfdNr { get { return this.ta1LfdNr; } }
        public int TA1RZ { get { return this.ta1RZ; } }
        public byte AbrechnungsKZ { get { return this.abrechnungsKZ; } }
        public byte Fkz { get { return this.fkz; } }
        public int KostentraegerIK { get { return this.kostentraegerIK; } }
        public int InterneKostentraegerNr { get { return this.interneKostentraegerNr; } }
        public byte Abrechnungsart { get { return this.abrechnungsart; } }
        public byte LfdRechnungsNr { get { return this.lfdRechnungsNr; } }
        public int KassenNrVersAusweis { get { return this.kassenNrVersAusweis; } }
        public string VersichertenNr { get { return this.versichertenNr; } }
        public string VersichertenNachname { get { return this.versichertenNachname; } }
        public string VersichertenVorname { get { return this.versichertenVorname; } }
        public int Geburtsdatum { get { return this.geburtsdatum; } }
        public byte Versichertenstatus1 { get { return this.versichertenstatus1; } }
        public int Versichertenstatus24 { get { return this.versichertenstatus24; } }
        public string Versichertenstatus5 { get { return this.versichertenstatus5; } }
        public string BetriebsstaettenNr { get { return this.betriebsstaettenNr; } }
        public string ArztNr { get { return this.arztNr; } }
        public bool IsVaendBedruckung { get { return this.isVaendBedruckung; } }
        public bool IsZahnarztKZ { get { return this.isZahnarztKZ; } }
        public int GueltigBis { get { return this.gueltigBis; } }
        public int Ausstellungsdatum { get { return this.ausstellungsdatum; } }
        public int Abgabedatum { get { return this.abgabedatum; } }
        public bool IsBVG { get { return this.isBVG; } }
        public bool IsHilfsmittel { get { return this.isHilfsmittel; } }
        public bool IsImpfstoff { get { return this.isImpfstoff; } }
        public bool IsSprStB { get { return this.isSprStB; } }
        public byte Begruendungspflicht { get { return this.begruendungspflicht; } }
        public int InterneApoNr { get { return this.interneApoNr; } }
        public int HauptApoIK { get { return this.hauptApoIK; } }
        public int HauptApoInterneNr { get { return this.hauptApoInterneNr; } }
        public int GesamtBrutto { get { return this.gesamtBrutto; } }
        public int GesamtZuzahlung { get { return this.gesamtZuzahlung; } }
        public bool IsGebuehrenfrei { get { return this.isGebuehrenfrei; } }
        public bool IsGebuehrenpflichtig { get { return this.isGebuehrenpflichtig; } }
        public bool IsNoctu { get { return this.isNoctu; } }
        public bool IsKZSonstige { get { return this.isKZSonstige; } }
        public bool IsKZUnfall { get { return this.isKZUnfall; } }
        public bool IsKZArbeitsunfall { get { return this.isKZArbeitsunfall; } }
        public long IdStapel { get { return this.idStapel; } }
        public long Muster16ID { get { return this.muster16ID; } }
        public string ERezeptId { get { return this.eRezeptId; } }

        private char[] trennzeichen = { ';' };

        /// <summary>
        /// Parsing errors reach the caller: a wrong field count as
        /// UngueltigeOnlineRezeptdatenException, a non-numeric or too large number as the exception
        /// Convert throws.
        /// </summary>
        public OnlineRezeptdatensatz(string datenzeile) 
        {
            this.datenzeile2Datensatz(datenzeile);
        }

        private void datenzeile2Datensatz(string datenzeile)
        {
            datenzeile = datenzeile.Replace("\n", "");
            // A count of Int32.MaxValue does not limit the number of parts, and empty fields
            // between separators are kept, so "a;;b" yields three fields and every position stays
            // fixed.
            string[] felder = datenzeile.Split(this.trennzeichen, Int32.MaxValue);
            if (felder.Length != SPALTEN_ANZAHL_WITH_EREZEPT_ID &&
                felder.Length != SPALTEN_ANZAHL_WITHOUT_EREZPT_ID)
            {
                throw new UngueltigeOnlineRezeptdatenException("Ungültige Spaltenanzahl " + felder.Length + " statt: 45 oder 46 (mit E-Rezept-Id).");
            }
            // The first field holds a six-digit year and month; subtracting 200000 leaves a
            // four-digit JJMM, e.g. 202403 becomes 2403.
            this.jjmm = Convert.ToInt32(felder[0]) - 200000;
            // PIC is parsed as a 64-bit number; it is the key used by getRezeptdatensatzForPIC and
            // getSQLDeleteStatement.
            this.pic = Convert.ToInt64(felder[1]);
            this.apoIK = Convert.ToInt32(felder[2]);
            this.mandantBereich1Stellig = Convert.ToByte(felder[3]);
            this.ta1LfdNr = Convert.ToInt32(felder[4]);
            this.ta1RZ = Convert.ToByte(felder[5]);
            this.abrechnungsKZ = Convert.ToByte(felder[6]);
            this.fkz = Convert.ToByte(felder[7]);
            this.kostentraegerIK = Convert.ToInt32(felder[8]);
            this.interneKostentraegerNr = Convert.ToInt32(felder[9]);
            this.abrechnungsart = Convert.ToByte(felder[10]);
            this.lfdRechnungsNr = Convert.ToByte(felder[11]);
            this.kassenNrVersAusweis = Convert.ToInt32(felder[12]);
            // Text fields are stored exactly as read; their quotes are doubled only when the
            // INSERT is built.
            this.versichertenNr = felder[13];
            this.versichertenNachname = felder[14];
            this.versichertenVorname = felder[15];
            this.geburtsdatum = Convert.ToInt32(felder[16]);
            this.versichertenstatus1 = Convert.ToByte(felder[17]);
            this.versichertenstatus24 = Convert.ToInt32(felder[18]);
            this.versichertenstatus5 = felder[19];
            this.betriebsstaettenNr = felder[20];
            this.arztNr = felder[21];
            // Flag fields compare the raw text with TRUE, so they never throw, whatever the field
            // contains.
            this.isVaendBedruckung = felder[22].Equals(TRUE);
            this.isZahnarztKZ = felder[23].Equals(TRUE);
            // An empty validity date becomes 0, whereas Convert.ToInt32("") would throw a
            // FormatException; fields without such a check must be present and numeric.
            this.gueltigBis = felder[24].Equals("") ? 0 : Convert.ToInt32(felder[24]);
            this.ausstellungsdatum = Convert.ToInt32(felder[25]);
            this.abgabedatum = Convert.ToInt32(felder[26]);
            this.isBVG = felder[27].Equals(TRUE);
            this.isHilfsmittel = felder[28].Equals(TRUE);
            this.isImpfstoff = felder[29].Equals(TRUE);
            this.isSprStB = felder[30].Equals(TRUE);
            this.begruendungspflicht = Convert.ToByte(felder[31]);
            this.interneApoNr = Convert.ToInt32(felder[32]);
            // The main-pharmacy IK and its internal number may also be empty and then become 0.
            this.hauptApoIK = felder[33].Equals("") ? 0 : Convert.ToInt32(felder[33]);
            this.hauptApoInterneNr = felder[34].Equals("") ? 0 : Convert.ToInt32(felder[34]);
            this.gesamtZuzahlung = Convert.ToInt32(felder[35]);
            this.gesamtBrutto = Convert.ToInt32(felder[36]);
            this.isGebuehrenfrei = felder[37].Equals(TRUE);
            this.isGebuehrenpflichtig = felder[38].Equals(TRUE);
            this.isNoctu = felder[39].Equals(TRUE);
            this.isKZSonstige = felder[40].Equals(TRUE);
            this.isKZUnfall = felder[41].Equals(TRUE);
            this.isKZArbeitsunfall = felder[42].Equals(TRUE);
            this.idStapel = Convert.ToInt64(felder[43]);
            this.muster16ID = Convert.ToInt64(felder[44]);
            if (felder.Length == SPALTEN_ANZAHL_WITH_EREZEPT_ID)
            {
                // With 46 fields the last index is 45, which equals the 45-column count.
                this.eRezeptId = felder[SPALTEN_ANZAHL_WITHOUT_EREZPT_ID];
            }
            else
            {
                this.eRezeptId = "";
            }
        }

        /// <summary>
        /// A row is identified by month and PIC; both are numbers, so they are inserted unquoted.
        /// </summary>
        public string getSQLDeleteStatement(string tableName)
        {
            return "DELETE FROM " + tableName +
                                  " WHERE JJMM = " + this.jjmm + 
                                  " AND PIC = " + this.pic;
        }

        /// <summary>
        /// Null becomes empty text, and each single quote is doubled so it stays inside the SQL
        /// literal, e.g. ab'c becomes ab''c.
        /// </summary>
        private static string toSqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Writes values only, with no column list, so their order must match the columns of the
        /// target table. Text and the two formatted dates are quoted; flags are written as 1 or 0;
        /// validity and delivery dates are written as raw numbers. Each flag string ends in ", "
        /// itself, so the next value follows without a separator. With isWithERezeptId the
        /// e-prescription id is added, quoted, as the 46th value.
        /// </summary>
        public string getSQLInsertStatement(string tableName, bool isWithERezeptId)
        {
            return "INSERT INTO " + tableName + " " +
                   "VALUES ( " + 
                           this.jjmm + 
                    ", " + this.pic + 
                    ", " + this.apoIK + 
                    ", " + this.mandantBereich1Stellig +
                    ", " + this.ta1LfdNr +
                    ", " + this.ta1RZ +
                    ", " + this.abrechnungsKZ +
                    ", " + this.fkz +
                    ", " + this.kostentraegerIK +
                    ", " + this.interneKostentraegerNr +
                    ", " + this.abrechnungsart +
                    ", " + this.lfdRechnungsNr +
                    ", " + this.kassenNrVersAusweis +
                    ", '" + toSqlText(this.versichertenNr) +
                "', '" + toSqlText(this.versichertenNachname) +
                "', '" + toSqlText(this.versichertenVorname) +
                "', '" + this.getSQLGeburtsDatumTTMMJJJJ() +
                    "', " + this.versichertenstatus1 +
                    ", " + this.versichertenstatus24 +
                ", '" + toSqlText(this.versichertenstatus5) +
                "', '" + toSqlText(this.betriebsstaettenNr) +
                "', '" + toSqlText(this.arztNr) +
                    "', " + (this.isVaendBedruckung ? "1, " : "0, ") + 
                    (this.isZahnarztKZ ? "1, " : "0, ") + 
                    this.gueltigBis +
                ", '" + this.getSQLAusstellungsDatumTTMMJJJJ() +
                    "', " + this.abgabedatum +
                    ", " + (this.isBVG ? "1, " : "0, ") + 
                    (this.isHilfsmittel ? "1, " : "0, ") + 
                    (this.isImpfstoff ? "1, " : "0, ") + 
                    (this.isSprStB ? "1, " : "0, ") + 
                    this.begruendungspflicht +
                    ", " + this.interneApoNr +
                    ", " + this.hauptApoIK +
                    ", " + this.hauptApoInterneNr +
                    ", " + this.gesamtZuzahlung +
                    ", " + this.gesamtBrutto +
                    ", " + (this.isGebuehrenfrei ? "1, " : "0, ") + 
                    (this.isGebuehrenpflichtig ? "1, " : "0, ") + 
                    (this.isNoctu ? "1, " : "0, ") +
                    (this.isKZSonstige ? "1, " : "0, ") +
                    (this.isKZUnfall ? "1, " : "0, ") +
                    (this.isKZArbeitsunfall ? "1, " : "0, ") +
                               this.idStapel +
                    ", " + this.muster16ID + 
                (isWithERezeptId ? 
                    ", '" + toSqlText(this.eRezeptId) + "'" : "") +
                    ")";
        }

        /// <summary>
        /// Reads the number's decimal digits as JJJJMMTT, e.g. 19850307 gives "07.03.1985". A
        /// number with fewer than eight digits, such as 0 for a missing date, makes Substring
        /// throw; the error is logged and "01.01.1900" is returned instead.
        /// </summary>
        public string getSQLGeburtsDatumTTMMJJJJ()
        {
            try
            {
                string nr = this.geburtsdatum.ToString() ?? "";
                string jahr = nr.Substring(0, 4); 
                string monat = nr.Substring(4, 2);
                string tag = nr.Substring(6, 2);
                return tag + "." + monat + "." + jahr;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler bei OnlineRezeptdatensatz.getSQLGeburtsDatumTTMMJJJJ(): " + this.geburtsdatum.ToString(), e);
                return "01.01.1900";
            }
        }

        /// <summary>
        /// Same conversion for the issue date, e.g. 20240115 gives "15.01.2024", with the same
        /// logged fallback to "01.01.1900".
        /// </summary>
        public string getSQLAusstellungsDatumTTMMJJJJ()
        {
            try
            {
                string nr = this.ausstellungsdatum.ToString() ?? "";
                string jahr = nr.Substring(0, 4);
                string monat = nr.Substring(4, 2);
                string tag = nr.Substring(6, 2);
                return tag + "." + monat + "." + jahr;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler bei OnlineRezeptdatensatz.getSQLAusstellungsDatumTTMMJJJJ(): " + this.ausstellungsdatum.ToString(), e);
                return "01.01.1900";
            }
        }
    }
}
