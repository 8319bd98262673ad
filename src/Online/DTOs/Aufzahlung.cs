/*
 * Maps an XML element named Aufzahlung onto public int fields through XmlSerializer, one child
 * element per field. The public parameterless constructor is what XmlSerializer needs to create
 * instances when reading.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.DTOs
{
    [XmlRoot("Aufzahlung")]
    public class Aufzahlung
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

        [XmlElement("aufzahlungInCent")]
        public int aufzahlungInCent;

        public Aufzahlung()
        {
        }

        /// <summary>
        /// Only jjmm, pic and stelle count for equality, and apoIK, ta1 and aufzahlungInCent are
        /// ignored. Two records for the same position with different amounts are therefore equal
        /// and collapse into one entry in a set.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Aufzahlung;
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
