/*
 * Carries the overview data of one apoIK for one month as XML-serializable public fields. These
 * are flags, amounts in cents, up to three advance slots (each an amount, a date string and an
 * id), a residual payment date, deadlines and timestamps, all dates as strings. ToString joins
 * every field into one text. getAbschlaegeDieGueltigSind turns the three slots into Abschlag
 * objects, leaving out each slot whose date is the marker 31.12.9999. Only the parameterless
 * constructor exists, so fields are filled by XmlSerializer or assigned one by one.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    [XmlRoot("UebersichtsdatenV2")]
    public class UebersichtsdatenV2
    {
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("jjmm")]
        public short jjmm; // monat fuer den die Uebersichtsdaten gelten
        [XmlElement("apoName")]
        public string apoName;
        [XmlElement("isAktuellerMonat")]
        public bool isAktuellerMonat; // ist aktueller Monat
        [XmlElement("isBerechtigt")]
        public bool isBerechtigt;
        [XmlElement("eMailAdresse")]
        public string eMailAdresse;
        [XmlElement("isRestzahlung")]
        public bool isRestzahlung;
        [XmlElement("isInAbrechnung")]
        public bool isInAbrechnung;
        [XmlElement("bereitsAusgezahlteBetraegeInCent")]
        public long bereitsAusgezahlteBetraegeInCent;
        [XmlElement("verfuegbarerBetragInCent")]
        public long verfuegbarerBetragInCent;
        /// <summary>
        /// betragAbschlag1 to 3 are in cents: getAbschlaegeDieGueltigSind passes them to Abschlag
        /// as abschlagInCent.
        /// </summary>
        [XmlElement("betragAbschlag1")]
        public long betragAbschlag1;
        /// <summary>
        /// A date of exactly 31.12.9999 in any of the three slot dates marks that slot as unused
        /// for getAbschlaegeDieGueltigSind.
        /// </summary>
        [XmlElement("DDpMMpYYYYDatumAbschlag1")]
        public string DDpMMpYYYYDatumAbschlag1;
        [XmlElement("abschlag1ID")]
        public int abschlag1ID;
        [XmlElement("betragAbschlag2")]
        public long betragAbschlag2;
        [XmlElement("DDpMMpYYYYDatumAbschlag2")]
        public string DDpMMpYYYYDatumAbschlag2;
        [XmlElement("abschlag2ID")]
        public int abschlag2ID;
        [XmlElement("betragAbschlag3")]
        public long betragAbschlag3;
        [XmlElement("DDpMMpYYYYDatumAbschlag3")]
        public string DDpMMpYYYYDatumAbschlag3;
        [XmlElement("abschlag3ID")]
        public int abschlag3ID;
        [XmlElement("DDpMMpYYYYDatumRestzahlung")]
        public string DDpMMpYYYYDatumRestzahlung;
        [XmlElement("zinssatz")]
        public int zinssatz;
        /// <summary>
        /// Declared int, unlike the other cent amounts here, which are long.
        /// </summary>
        [XmlElement("dttbetragInCent")]
        public int dttbetragInCent;
        [XmlElement("kommentar")]
        public string kommentar;
        [XmlElement("DDpMMpYYYYTodayFromRZ")]
        public string DDpMMpYYYYTodayFromRZ;
        [XmlElement("DDpMMpYYYYleerHHdMMdSSFromNavision")]
        public string DDpMMpYYYYleerHHdMMdSSFromNavision;
        [XmlElement("fristBisZumZahltag8terPlusBusDayDDpMMpYYYY")]
        public string fristBisZumZahltag8terPlusBusDayDDpMMpYYYY;
        [XmlElement("fristBisZumZahltag15terPlusBusDayDDpMMpYYYY")]
        public string fristBisZumZahltag15terPlusBusDayDDpMMpYYYY;
        [XmlElement("anstehendeZahlungAsString")]
        public string anstehendeZahlungAsString;
        [XmlElement("maxWunschZahltagDDpMMpYYYY")]
        public string maxWunschZahltagDDpMMpYYYY;

        public UebersichtsdatenV2()
        {

        }

        /// <summary>
        /// String concatenation shows null string fields as empty text and booleans as True or
        /// False.
        /// </summary>
        public override string ToString()
        {
            return "UebersichtsdatenV2 [apoIK=" + apoIK + ", jjmm=" + jjmm + ", apoName=" + apoName + ", isAktuellerMonat=" + isAktuellerMonat + ", isBerechtigt=" + isBerechtigt + ", eMailAdresse=" + eMailAdresse + ", isRestzahlung=" + isRestzahlung + ", isInAbrechnung=" + isInAbrechnung + ", bereitsAusgezahlteBetraegeInCent=" + bereitsAusgezahlteBetraegeInCent + ", verfuegbarerBetragInCent=" + verfuegbarerBetragInCent + ", betragAbschlag1=" + betragAbschlag1 + ", DDpMMpYYYYDatumAbschlag1=" + DDpMMpYYYYDatumAbschlag1 + ", abschlag1ID=" + abschlag1ID + ", betragAbschlag2=" + betragAbschlag2 + ", DDpMMpYYYYDatumAbschlag2=" + DDpMMpYYYYDatumAbschlag2 + ", abschlag2ID=" + abschlag2ID + ", betragAbschlag3=" + betragAbschlag3 + ", DDpMMpYYYYDatumAbschlag3=" + DDpMMpYYYYDatumAbschlag3 + ", abschlag3ID=" + abschlag3ID + ", DDpMMpYYYYDatumRestzahlung=" + DDpMMpYYYYDatumRestzahlung + ", zinssatz=" + zinssatz + ", dttbetragInCent=" + dttbetragInCent + ", kommentar=" + kommentar + ", DDpMMpYYYYTodayFromRZ=" + DDpMMpYYYYTodayFromRZ + ", DDpMMpYYYYleerHHdMMdSSFromNavision=" + DDpMMpYYYYleerHHdMMdSSFromNavision + ", fristBisZumZahltag8terPlusBusDayDDpMMpYYYY=" + fristBisZumZahltag8terPlusBusDayDDpMMpYYYY + ", fristBisZumZahltag15terPlusBusDayDDpMMpYYYY=" + fristBisZumZahltag15terPlusBusDayDDpMMpYYYY + ", anstehendeZahlungAsString=" + anstehendeZahlungAsString + ", maxWunschZahltagDDpMMpYYYY=" + maxWunschZahltagDDpMMpYYYY + "]";
        }

        /// <summary>
        /// Checks the three slots independently and keeps them in order 1, 2, 3. If only slot 2
        /// holds 31.12.9999, the result has two entries, from slots 1 and 3; if all three hold it,
        /// the list is empty. Each date field must be set, because Equals is called on it and a
        /// null value throws.
        /// </summary>
        public List<Abschlag> getAbschlaegeDieGueltigSind()
        {
            List<Abschlag> ret = new List<Abschlag>();

            // Exact string comparison, so the marker only matches when it is written character for
            // character, without extra spaces.
            if (!DDpMMpYYYYDatumAbschlag1.Equals("31.12.9999"))
            {
                // Abschlag keeps the date as a string; it is parsed only when getAbschlagsdatum is
                // called.
                Abschlag abschlag1 = new Abschlag(abschlag1ID, betragAbschlag1, DDpMMpYYYYDatumAbschlag1);
                ret.Add(abschlag1);
            }

            if (!DDpMMpYYYYDatumAbschlag2.Equals("31.12.9999"))
            {
                Abschlag abschlag2 = new Abschlag(abschlag2ID, betragAbschlag2, DDpMMpYYYYDatumAbschlag2);
                ret.Add(abschlag2);
            }

            if (!DDpMMpYYYYDatumAbschlag3.Equals("31.12.9999"))
            {
                Abschlag abschlag3 = new Abschlag(abschlag3ID, betragAbschlag3, DDpMMpYYYYDatumAbschlag3);
                ret.Add(abschlag3);
            }

            return ret;
        }
    }
}
