/*
 * Carries one article record as XML-serializable public fields, each mapped to a child element of
 * the same name under an ArzneiInfo root. Most flags and descriptions are plain strings and prices
 * are doubles. The two validity values are ints written as yyyyMMdd, which the getters convert to
 * DateTime.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{

    [XmlRoot("ArzneiInfo")]
    public class ArzneiInfo
    {
        // pzn
        [XmlElement("pzn")]
        public long pzn;

        // gueltigYYYYMMDD
        [XmlElement("gueltigYYYYMMDD")]
        public int gueltigYYYYMMDD;

        // ungueltigYYYYMMDD
        [XmlElement("ungueltigYYYYMMDD")]
        public int ungueltigYYYYMMDD;

        // vertriebsStatus
        [XmlElement("vertriebsStatus")]
        public string vertriebsStatus;

        // artikelname
        [XmlElement("artikelname")]
        public string artikelname;

        // form
        [XmlElement("form")]
        public string form;

        // menge
        [XmlElement("menge")]
        public string menge;

        // apoEK
        [XmlElement("apoEK")]
        public double apoEK;

        // apoVK
        [XmlElement("apoVK")]
        public double apoVK;

        // grosshandelEK
        [XmlElement("grosshandelEK")]
        public double grosshandelEK;

        // nichtEndgueltigerApoVK
        [XmlElement("nichtEndgueltigerApoVK")]
        public String nichtEndgueltigerApoVK;

        // arzneimittel
        [XmlElement("arzneimittel")]
        public string arzneimittel;

        // rezeptpflicht
        [XmlElement("rezeptpflicht")]
        public string rezeptpflicht;

        // apopflicht
        [XmlElement("apopflicht")]
        public string apopflicht;

        // medizinProdukt
        [XmlElement("medizinProdukt")]
        public string medizinProdukt;

        // hilfsmittel
        [XmlElement("hilfsmittel")]
        public string hilfsmittel;

        // impfstoff
        [XmlElement("impfstoff")]
        public string impfstoff;

        // ampvAMG
        [XmlElement("ampvAMG")]
        public string ampvAMG;

        // ampvSGB
        [XmlElement("ampvSGB")]
        public string ampvSGB;

        // atcBez1
        [XmlElement("atcBez1")]
        public string atcBez1;

        // atcBez2
        [XmlElement("atcBez2")]
        public string atcBez2;

        // atcBez3
        [XmlElement("atcBez3")]
        public string atcBez3;

        // atcBez4
        [XmlElement("atcBez4")]
        public string atcBez4;

        // atcBez5
        [XmlElement("atcBez5")]
        public string atcBez5;

        // herstellerNr
        [XmlElement("herstellerNr")]
        public int herstellerNr;

        /// <summary>
        /// XmlSerializer creates the object through this constructor and then fills every field
        /// from the matching element.
        /// </summary>
        public ArzneiInfo()
        {

        }

        /// <summary>
        /// Turns the int into its decimal text and parses it with the exact pattern yyyyMMdd,
        /// reading four year, two month and two day digits. The null provider means the current
        /// culture is used. An unset value of 0, or any number that is not eight digits forming a
        /// real calendar date, makes ParseExact throw FormatException.
        /// </summary>
        public DateTime getGueltigkeitsdatum()
        {
            return DateTime.ParseExact(gueltigYYYYMMDD + "", "yyyyMMdd", null);
        }

        /// <summary>
        /// Follows the same parsing rules as getGueltigkeitsdatum, so an ungueltigYYYYMMDD left at
        /// 0 throws instead of returning an open-ended date.
        /// </summary>
        public DateTime getUngueltigkeitsdatum()
        {
            return DateTime.ParseExact(ungueltigYYYYMMDD + "", "yyyyMMdd", null);
        }

    }
}
