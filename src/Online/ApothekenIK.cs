/*
 * Wraps a single apoIK number in an XML-serializable type whose equality and hash depend only on
 * that number, so instances work as keys in hash-based collections.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{

    [XmlRoot("ApothekenIK")]
    public class ApothekenIK
    {

        [XmlElement("apoIK")]
        public int apoIK;

        public ApothekenIK()
        {
        }

        public ApothekenIK(int apoIK)
        {
            this.apoIK = apoIK;
        }

        public override bool Equals(object obj)
        {
            ApothekenIK other = obj as ApothekenIK;
            // A null argument or an object of another type turns into null through the as-cast and
            // gives false.
            return other != null && apoIK == other.apoIK;
        }

        public override int GetHashCode()
        {
            return 686874417 + apoIK.GetHashCode();
        }
    }
}
