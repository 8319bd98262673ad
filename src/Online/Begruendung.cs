/*
 * Holds one Begruendung entry (its number, text, ruecklaeufer flag and aktion) for XML
 * serialization under a root element named Begruendungen. It offers read-only getters and two
 * helpers that interpret the ruecklaeufer string.
 */
using System;
using System.Xml.Serialization;
namespace De.BradeFen.CommonLib.Objects.Online
{

    [XmlRoot("Begruendungen")]
    public class Begruendung
    {

        [XmlElement("nr")]
        public int nr;

        [XmlElement("begruendungsText")]
        public String begruendungsText;

        [XmlElement("ruecklaeufer")]
        public String ruecklaeufer;

        [XmlElement("aktion")]
        public String aktion; // DOKUMENTIEREN KÖNNEN /ABRECHNUNGSZULÄSSIG EINIGER ARZNEIMITTEL OHNE RÜCKSPRACHE

        public Begruendung() { }

        public Begruendung(int begruendungsNr, String begruendungsText, String ruecklaeufer, String aktion)
        {
            this.nr = begruendungsNr;
            this.begruendungsText = begruendungsText;
            this.ruecklaeufer = ruecklaeufer;
            this.aktion = aktion;
        }

        public String getAktion()
        {
            return aktion;
        }

        public int getNr()
        {
            return nr;
        }

        public String getBegruendungsText()
        {
            return begruendungsText;
        }

        public String getRuecklaeufer()
        {
            return ruecklaeufer;
        }

        /// <summary>
        /// True only for "j" in any case, so "J" and "j" give true while "ja" or "n" give false. A
        /// null ruecklaeufer throws NullReferenceException here.
        /// </summary>
        public bool isRuecklaeufer()
        {
            return ruecklaeufer.ToLower().Equals("j");
        }

        public override String ToString()
        {
            return "Begruendung [nr=" + nr + ", begruendungsText=" + begruendungsText + ", ruecklaeufer=" + ruecklaeufer + ", aktion=" + aktion + "]";
        }

        /// <summary>
        /// Returns the first character exactly as stored, with no case folding, so "J" stays 'J'.
        /// An empty string gives a space, and null still throws.
        /// </summary>
        public char getRuecklaeuferAsChar()
        {
            if (ruecklaeufer.Length == 0)
            {
                return ' ';
            }

            return ruecklaeufer[0];
        }
    }
}
