/*
 * XML-serialisable record of one PZN exchange. It holds the requested PZN, the original and the
 * alternative article with their prices and the saving, the article data and the manufacturer
 * number. Equality and hashing use only the request date and the alternative PZN, so a HashSet or
 * Dictionary keeps one entry per alternative per date.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ImportAnalyse {

    [XmlRoot("PznAustausch")]
    public class PznAustausch {

        [XmlElement("pznAnfrage")]
        public long pznAnfrage;

        [XmlElement("datumAnfrageDDpMMpYYYY")]
        public String datumAnfrageDDpMMpYYYY;

        [XmlElement("pznDesOrig")]
        public long pznDesOrig;

        [XmlElement("nettoVKOrig")]
        public double nettoVKOrig;

        [XmlElement("einsparung")]
        public double einsparung;

        [XmlElement("pznAlternative")]
        public long pznAlternative;

        [XmlElement("nettoVKAlternative")]
        public double nettoVKAlternative;

        [XmlElement("apoEKnetto")]
        public double apoEKnetto;

        [XmlElement("apoVKBrutto")]
        public double apoVKBrutto;

        [XmlElement("artikelBezeichung")]
        public String artikelBezeichung;

        [XmlElement("form")]
        public string form;

        [XmlElement("menge")]
        public string menge;

        [XmlElement("herstellerNr")]
        public int herstellerNr;

        private String herstellerName;

        private String herstellerOrt;

        public PznAustausch() {
        }

        /// <summary>
        /// XmlSerializer also writes public read/write properties, so HerstellerName and
        /// HerstellerOrt appear as elements with these names even without an XmlElement attribute.
        /// </summary>
        public string HerstellerName {
            get => herstellerName;
            set => herstellerName = value;
        }

        public string HerstellerOrt {
            get => herstellerOrt;
            set => herstellerOrt = value;
        }

        /// <summary>
        /// Other fields such as prices and pznAnfrage are ignored, so two exchanges that differ
        /// only there count as equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is PznAustausch p) {
                return this.datumAnfrageDDpMMpYYYY == p.datumAnfrageDDpMMpYYYY && this.pznAlternative == p.pznAlternative;
            }

            return false;
        }

        /// <summary>
        /// Parses the DD.MM.YYYY text through Tools and keeps only the date part.
        /// </summary>
        public DateTime getAbgabedatumAnfrageAsDateTime() {
            return Tools.getDateTimeFromDDpMMpYYYY(this.datumAnfrageDDpMMpYYYY).Date;
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares. Changing either field while the object
        /// sits in a hashed collection makes it unfindable.
        /// </summary>
        public override int GetHashCode() {
            int hashCode = 1671028362;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(datumAnfrageDDpMMpYYYY);
            hashCode = hashCode * -1521134295 + pznAlternative.GetHashCode();
            return hashCode;
        }

    }
}
