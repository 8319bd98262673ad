/*
 * Maps an XML element named ZuzahlungZusatzdaten onto PascalCase properties whose element names
 * are lower camel case, read and written through XmlSerializer. Pzn, Taxe and the position fields
 * are ints, and Faktor is a double. Equality and hashing use Pic, Position and
 * ZusatzdatenPosition, so entries are told apart by those three fields alone.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.DTOs
{
    [XmlRoot("ZuzahlungZusatzdaten")]
    public class ZuzahlungZusatzdaten
    {
        [XmlElement("jjmm")]
        public int Jjmm { get; set; }

        [XmlElement("pic")]
        public int Pic { get; set; }

        [XmlElement("pzn1")]
        public int Pzn1 { get; set; }

        [XmlElement("position")]
        public int Position { get; set; }

        [XmlElement("pzn")]
        public int Pzn { get; set; }

        [XmlElement("zusatzdatenPosition")]
        public int ZusatzdatenPosition { get; set; }

        [XmlElement("faktor")]
        public double Faktor { get; set; }

        [XmlElement("taxe")]
        public int Taxe { get; set; }

        [XmlElement("artikelbezeichnung")]
        public string Artikelbezeichnung { get; set; }

        public ZuzahlungZusatzdaten()
        {
        }

        public override string ToString()
        {
            return "ZuzahlungZusatzdaten [pic=" + Pic + ", pzn1=" + Pzn1 + ", position=" + Position + ", pzn=" + Pzn + ", zusatzdatenPosition=" + ZusatzdatenPosition + ", faktor=" + Faktor + ", taxe=" + Taxe + ", artikelbezeichnung=" + Artikelbezeichnung + "]";
        }

        /// <summary>
        /// Jjmm, both PZN fields, Faktor, Taxe and Artikelbezeichnung are ignored, so records that
        /// differ only in these fields compare equal and hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ZuzahlungZusatzdaten;
            return (other != null) && this.Pic == other.Pic && this.Position == other.Position && this.ZusatzdatenPosition == other.ZusatzdatenPosition;
        }

        public override int GetHashCode()
        {
            int hashCode = 346921864;
            hashCode = hashCode * -1521134295 + Pic.GetHashCode();
            hashCode = hashCode * -1521134295 + Position.GetHashCode();
            hashCode = hashCode * -1521134295 + ZusatzdatenPosition.GetHashCode();
            return hashCode;
        }
    }
}
