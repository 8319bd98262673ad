/*
 * Maps an XML element named FiktiveZuzahlung onto public int fields through XmlSerializer. It has
 * the same field set and key rule as Aufzahlung, except that the amount is fiktiveZuzahlungInCent.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.DTOs
{
    [XmlRoot("FiktiveZuzahlung")]
    public class FiktiveZuzahlung
    {
        [XmlElement("jjmm")]
        public int jjmm;

        [XmlElement("apoIK")]
        public int apoIK;

        [XmlElement("pic")]
        public int pic;

        [XmlElement("ta1")]
        public int ta1;

        [XmlElement("stelle")]
        public int stelle;

        [XmlElement("fiktiveZuzahlungInCent")]
        public int fiktiveZuzahlungInCent;

        public FiktiveZuzahlung()
        {
        }

        /// <summary>
        /// Equality uses jjmm, pic and stelle, while apoIK, ta1 and the amount do not count.
        /// GetHashCode mixes the same three fields, so the two stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as FiktiveZuzahlung;
            return (other != null) && this.jjmm == other.jjmm && this.pic == other.pic && this.stelle == other.stelle;
        }

        public override int GetHashCode()
        {
            int hashCode = -297595254;
            hashCode = hashCode * -1521134295 + jjmm.GetHashCode();
            hashCode = hashCode * -1521134295 + pic.GetHashCode();
            hashCode = hashCode * -1521134295 + stelle.GetHashCode();
            return hashCode;
        }
    }
}
