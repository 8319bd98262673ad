/*
 * XML-serializable result row whose kind is given by typeOfValueId and whose identifier is read as
 * a pharmacy IK or a Bundesland id depending on that kind. Each public field maps to an XML
 * element of the same name and holds a package count or a share, for the whole row and for the
 * columns f2 to f9. Identity rests only on typeOfValueId plus identifier.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities
{
    [XmlRoot("AuswertungsDatensatz")]
    public class AuswertungsDatensatz
    {
        /// <summary>
        /// Holds a TypeOfValue member as int; the default 0 equals TypeOfValue.Apotheke, the first
        /// enum member, so a row whose type was never set counts as a pharmacy row.
        /// </summary>
        [XmlElement("typeOfValueId")]
        public int typeOfValueId = 0;
        /// <summary>
        /// Its meaning depends on typeOfValueId: GetApothekenIK and GetBundeslandId hand it out
        /// only for their matching type.
        /// </summary>
        [XmlElement("identifier")]
        public int identifier = 0;
        [XmlElement("name")]
        public string name = null;
        [XmlElement("rxPackungenAbsolut")]
        public int rxPackungenAbsolut = 0;
        [XmlElement("packungenInsgesamt")]
        public int packungenInsgesamt = 0;
        [XmlElement("anteilAnGesamtPackungsanzahl")]
        public double anteilAnGesamtPackungsanzahl = 0;
        /// <summary>
        /// Each fN column pairs an int package count with a double share; nothing in this class
        /// computes the share from the count, so the two are set independently.
        /// </summary>
        [XmlElement("f2PackungenAbsolut")]
        public int f2PackungenAbsolut = 0;
        [XmlElement("f2AnteilAnGesamtRxPackungen")]
        public double f2AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f3PackungenAbsolut")]
        public int f3PackungenAbsolut = 0;
        [XmlElement("f3AnteilAnGesamtRxPackungen")]
        public double f3AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f4PackungenAbsolut")]
        public int f4PackungenAbsolut = 0;
        [XmlElement("f4AnteilAnGesamtRxPackungen")]
        public double f4AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f5PackungenAbsolut")]
        public int f5PackungenAbsolut = 0;
        [XmlElement("f5AnteilAnGesamtRxPackungen")]
        public double f5AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f6PackungenAbsolut")]
        public int f6PackungenAbsolut = 0;
        [XmlElement("f6AnteilAnGesamtRxPackungen")]
        public double f6AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f7PackungenAbsolut")]
        public int f7PackungenAbsolut = 0;
        [XmlElement("f7AnteilAnGesamtRxPackungen")]
        public double f7AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f8PackungenAbsolut")]
        public int f8PackungenAbsolut = 0;
        [XmlElement("f8AnteilAnGesamtRxPackungen")]
        public double f8AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f9PackungenAbsolut")]
        public int f9PackungenAbsolut = 0;
        [XmlElement("f9AnteilAnGesamtRxPackungen")]
        public double f9AnteilAnGesamtRxPackungen = 0;

        /// <summary>
        /// Compares only type and identifier, so two rows for the same entity with different counts
        /// are equal; List.Contains or a HashSet lookup finds a row by these two values alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            AuswertungsDatensatz entity = obj as AuswertungsDatensatz;
            return entity != null && this.typeOfValueId == entity.typeOfValueId && this.identifier == entity.identifier;
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, keeping equal rows on equal hashes; unchecked is
            // needed because the constant product overflows int.
            return (unchecked(-87363710 * -1521134295) + this.typeOfValueId.GetHashCode()) * -1521134295 + this.identifier.GetHashCode();
        }

        public override string ToString()
        {
            return "AuswertungsDatensatz [typeOfValueId=" + this.typeOfValueId + ", identifier=" + this.identifier + ", name=" + this.name + ", rxPackungenAbsolut=" + this.rxPackungenAbsolut + ", packungenInsgesamt=" + this.packungenInsgesamt + ", anteilAnGesamtPackungsanzahl=" + this.anteilAnGesamtPackungsanzahl + ", f2PackungenAbsolut=" + this.f2PackungenAbsolut + ", f2AnteilAnGesamtRxPackungen=" + this.f2AnteilAnGesamtRxPackungen + ", f3PackungenAbsolut=" + this.f3PackungenAbsolut + ", f3AnteilAnGesamtRxPackungen=" + this.f3AnteilAnGesamtRxPackungen + ", f4PackungenAbsolut=" + this.f4PackungenAbsolut + ", f4AnteilAnGesamtRxPackungen=" + this.f4AnteilAnGesamtRxPackungen + ", f5PackungenAbsolut=" + this.f5PackungenAbsolut + ", f5AnteilAnGesamtRxPackungen=" + this.f5AnteilAnGesamtRxPackungen + ", f6PackungenAbsolut=" + this.f6PackungenAbsolut + ", f6AnteilAnGesamtRxPackungen=" + this.f6AnteilAnGesamtRxPackungen + ", f7PackungenAbsolut=" + this.f7PackungenAbsolut + ", f7AnteilAnGesamtRxPackungen=" + this.f7AnteilAnGesamtRxPackungen + ", f8PackungenAbsolut=" + this.f8PackungenAbsolut + ", f8AnteilAnGesamtRxPackungen=" + this.f8AnteilAnGesamtRxPackungen + ", f9PackungenAbsolut=" + this.f9PackungenAbsolut + ", f9AnteilAnGesamtRxPackungen=" + this.f9AnteilAnGesamtRxPackungen + "]";
        }

        /// <summary>
        /// Returns identifier only for Apotheke rows and 0 otherwise, so a result of 0 cannot tell
        /// a non-pharmacy row from an identifier of 0.
        /// </summary>
        internal int GetApothekenIK()
        {
            if (this.typeOfValueId == (int)NvvHelper.TypeOfValue.Apotheke)
            {
                return this.identifier;
            }
            return 0;
        }

        /// <summary>
        /// The result is a boxed int, also the 0 for non-Bundesland rows; == on two such objects
        /// compares references, so callers need to unbox or use Equals.
        /// </summary>
        internal object GetBundeslandId()
        {
            if (this.typeOfValueId == (int)NvvHelper.TypeOfValue.Bundesland)
            {
                return this.identifier;
            }
            return 0;
        }
    }
}
