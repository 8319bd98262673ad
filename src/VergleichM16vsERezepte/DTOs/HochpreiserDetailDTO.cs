/*
 * Describes one dispensing record for a pzn, with its stack id, period and patient name fields,
 * shaped for XmlSerializer. The DateTime property is excluded from XML. It is carried instead
 * through a string property written under the element name abgabedatum. Equality combines pzn and
 * jjmm, so several records for one pzn in one period compare equal.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.DTOs
{
    public class HochpreiserDetailDTO
    {

        public Int64 pzn { get; set; }
        public int packungen { get; set; }
        public decimal apoEK { get; set; }
        public decimal apoVK { get; set; }
        public decimal taxeAusgewiesen { get; set; }
        public decimal rohgewinn { get; set; }

        [XmlIgnore]
        public DateTime abgabedatum { get; set; }

        public int abgabedatumJJJJMMDD { get; set; }
        public Int64 idStapel { get; set; }
        public int jjmm { get; set; }
        public int pic { get; set; }
        public int apoIK { get; set; }
        public String versichertenNr { get; set; }
        public String vorname { get; set; }
        public String nachname { get; set; }

        [XmlElement("abgabedatum")]
        public string QuittungsDatumAsString
        {
            get
            {
                // Uses a fixed 24-hour pattern that includes seconds. An unset property is written
                // as DateTime.MinValue in that pattern.
                return abgabedatum.ToString("yyyy-MM-dd HH:mm:ss");
            }

            set
            {
                // DateTime.Parse follows the current culture and throws on null or unparseable
                // text. A malformed abgabedatum element therefore makes deserialization fail.
                abgabedatum = DateTime.Parse(value);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is HochpreiserDetailDTO dTO &&
                   pzn == dTO.pzn &&
                   jjmm == dTO.jjmm;
        }

        public override int GetHashCode()
        {
            return (unchecked(-1101802838 * -1521134295) + pzn.GetHashCode()) * -1521134295 + jjmm.GetHashCode();
        }

        public override string ToString()
        {
            return "HochpreiserDetailDTO [pzn=" + pzn + ", packungen=" + packungen + ", apoEK=" + apoEK + ", apoVK=" + apoVK + ", taxeAusgewiesen=" + taxeAusgewiesen + ", rohgewinn=" + rohgewinn + ", abgabedatum=" + abgabedatum + ", abgabedatumJJJJMMDD=" + abgabedatumJJJJMMDD + ", idStapel=" + idStapel + ", jjmm=" + jjmm + ", pic=" + pic + ", apoIK=" + apoIK + ", versichertenNr=" + versichertenNr + ", vorname=" + vorname + ", nachname=" + nachname + "]";
        }
    }
}
