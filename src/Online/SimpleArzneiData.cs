/*
 * Bundles four values, pzn, abgabeDatum, artikelName and herstellerNr, into one object that
 * XmlSerializer maps to elements under the root SimpleArzneiData.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Einfache Klasse, die eine PZN, ArtikelName, HerstellerNr und ein Abgabedatum ohne pic trägt.
    /// </summary>
    [XmlRoot("SimpleArzneiData")]
    public class SimpleArzneiData
    {
        [XmlElement("pzn")]
        public long pzn;
        /// <summary>
        /// abgabeDatum is a plain int, not a DateTime, so its encoding is left to the code that
        /// fills it.
        /// </summary>
        [XmlElement("abgabeDatum")]
        public int abgabeDatum;
        [XmlElement("artikelName")]
        public string artikelName;
        [XmlElement("herstellerNr")]
        public int herstellerNr;

        /// <summary>
        /// Required by XmlSerializer; the fields start at 0 and null.
        /// </summary>
        public SimpleArzneiData()
        { 
        }

        public SimpleArzneiData(long pzn, int abgabeDatum, string artikelName, int herstellerNr)
        {
            this.pzn = pzn;
            this.abgabeDatum = abgabeDatum;
            this.artikelName = artikelName;
            this.herstellerNr = herstellerNr;
        }

        public override string ToString()
        {
            return "SimpleArzneiData [pzn=" + pzn + ", abgabeDatum=" + abgabeDatum + ", artikelName="
                + artikelName + ", herstellerNr=" + herstellerNr + "]";
        }
    }
}
