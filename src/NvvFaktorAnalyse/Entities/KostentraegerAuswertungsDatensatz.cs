/*
 * XML-serializable result row that splits package counts by Kostentraeger and carries both an
 * apoIK and a bundeslandId next to typeOfValueId. Beside the count and share for each column f2 to
 * f9, it holds an fNDifferenz double per column. Equality takes in type, Kostentraeger IK, apoIK
 * and bundeslandId, while getKey groups rows without the Kostentraeger.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities
{
    [XmlRoot("KostentraegerAuswertungsDatensatz")]
    public class KostentraegerAuswertungsDatensatz
    {
        /// <summary>
        /// Stores a TypeOfValue member as int; the default 0 is Apotheke, not one of the
        /// Kostentraeger members.
        /// </summary>
        [XmlElement("typeOfValueId")]
        public int typeOfValueId = 0;
        [XmlElement("kostentraegerIK")]
        public int kostentraegerIK = 0;
        [XmlElement("nameDesKostentraegers")]
        public string nameDesKostentraegers = null;
        /// <summary>
        /// apoIK and bundeslandId both default to 0 and both enter Equals and getKey, so a row with
        /// only one of them set matches another only when that other's unset field is 0 too.
        /// </summary>
        [XmlElement("apoIK")]
        public int apoIK = 0;
        [XmlElement("bundeslandId")]
        public int bundeslandId = 0;
        [XmlElement("rxPackungenAbsolut")]
        public int rxPackungenAbsolut = 0;
        [XmlElement("packungenInsgesamt")]
        public int packungenInsgesamt = 0;
        [XmlElement("anteilAnGesamtPackungsanzahl")]
        public double anteilAnGesamtPackungsanzahl = 0;
        /// <summary>
        /// Each column repeats the same triple of int count, double share and double difference.
        /// </summary>
        [XmlElement("f2PackungenAbsolut")]
        public int f2PackungenAbsolut = 0;
        [XmlElement("f2AnteilAnGesamtRxPackungen")]
        public double f2AnteilAnGesamtRxPackungen = 0;
        /// <summary>
        /// The fNDifferenz fields are serialized but take part in neither Equals, GetHashCode nor
        /// ToString.
        /// </summary>
        [XmlElement("f2Differenz")]
        public double f2Differenz = 0;
        [XmlElement("f3PackungenAbsolut")]
        public int f3PackungenAbsolut = 0;
        [XmlElement("f3AnteilAnGesamtRxPackungen")]
        public double f3AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f3Differenz")]
        public double f3Differenz = 0;
        [XmlElement("f4PackungenAbsolut")]
        public int f4PackungenAbsolut = 0;
        [XmlElement("f4AnteilAnGesamtRxPackungen")]
        public double f4AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f4Differenz")]
        public double f4Differenz = 0;
        [XmlElement("f5PackungenAbsolut")]
        public int f5PackungenAbsolut = 0;
        [XmlElement("f5AnteilAnGesamtRxPackungen")]
        public double f5AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f5Differenz")]
        public double f5Differenz = 0;
        [XmlElement("f6PackungenAbsolut")]
        public int f6PackungenAbsolut = 0;
        [XmlElement("f6AnteilAnGesamtRxPackungen")]
        public double f6AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f6Differenz")]
        public double f6Differenz = 0;
        [XmlElement("f7PackungenAbsolut")]
        public int f7PackungenAbsolut = 0;
        [XmlElement("f7AnteilAnGesamtRxPackungen")]
        public double f7AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f7Differenz")]
        public double f7Differenz = 0;
        [XmlElement("f8PackungenAbsolut")]
        public int f8PackungenAbsolut = 0;
        [XmlElement("f8AnteilAnGesamtRxPackungen")]
        public double f8AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f8Differenz")]
        public double f8Differenz = 0;
        [XmlElement("f9PackungenAbsolut")]
        public int f9PackungenAbsolut = 0;
        [XmlElement("f9AnteilAnGesamtRxPackungen")]
        public double f9AnteilAnGesamtRxPackungen = 0;
        [XmlElement("f9Differenz")]
        public double f9Differenz = 0;

        public override bool Equals(object obj)
        {
            KostentraegerAuswertungsDatensatz entity = obj as KostentraegerAuswertungsDatensatz;
            // Equality needs type, Kostentraeger IK, apoIK and bundeslandId to match; the name and
            // all counts, shares and differences are ignored.
            return entity != null && this.typeOfValueId == entity.typeOfValueId && this.kostentraegerIK == entity.kostentraegerIK && this.apoIK == entity.apoIK && this.bundeslandId == entity.bundeslandId;
        }

        public override int GetHashCode()
        {
            // Folds the four Equals fields in the same order; unchecked is needed because the
            // constant product overflows int.
            return (((unchecked(-1190774654 * -1521134295) + this.typeOfValueId.GetHashCode()) * -1521134295 + this.kostentraegerIK.GetHashCode()) * -1521134295 + this.apoIK.GetHashCode()) * -1521134295 + this.bundeslandId.GetHashCode();
        }

        public override string ToString()
        {
            return "KostentraegerAuswertungsDatensatz [typeOfValueId=" + this.typeOfValueId + ", kostentraegerIK=" + this.kostentraegerIK + ", nameDesKostentraegers=" + this.nameDesKostentraegers + ", apoIK=" + this.apoIK + ", bundeslandId=" + this.bundeslandId + ", rxPackungenAbsolut=" + this.rxPackungenAbsolut + ", packungenInsgesamt=" + this.packungenInsgesamt + ", anteilAnGesamtPackungsanzahl=" + this.anteilAnGesamtPackungsanzahl + ", f2PackungenAbsolut=" + this.f2PackungenAbsolut + ", f2AnteilAnGesamtRxPackungen=" + this.f2AnteilAnGesamtRxPackungen + ", f3PackungenAbsolut=" + this.f3PackungenAbsolut + ", f3AnteilAnGesamtRxPackungen=" + this.f3AnteilAnGesamtRxPackungen + ", f4PackungenAbsolut=" + this.f4PackungenAbsolut + ", f4AnteilAnGesamtRxPackungen=" + this.f4AnteilAnGesamtRxPackungen + ", f5PackungenAbsolut=" + this.f5PackungenAbsolut + ", f5AnteilAnGesamtRxPackungen=" + this.f5AnteilAnGesamtRxPackungen + ", f6PackungenAbsolut=" + this.f6PackungenAbsolut + ", f6AnteilAnGesamtRxPackungen=" + this.f6AnteilAnGesamtRxPackungen + ", f7PackungenAbsolut=" + this.f7PackungenAbsolut + ", f7AnteilAnGesamtRxPackungen=" + this.f7AnteilAnGesamtRxPackungen + ", f8PackungenAbsolut=" + this.f8PackungenAbsolut + ", f8AnteilAnGesamtRxPackungen=" + this.f8AnteilAnGesamtRxPackungen + ", f9PackungenAbsolut=" + this.f9PackungenAbsolut + ", f9AnteilAnGesamtRxPackungen=" + this.f9AnteilAnGesamtRxPackungen + "]";
        }

        /// <summary>
        /// Builds a grouping key from type, apoIK and bundeslandId without kostentraegerIK, so rows
        /// for different Kostentraeger at the same place share one key although Equals tells them
        /// apart. Example: type 3, apoIK 123456789 and bundeslandId 0 give "3-123456789-0".
        /// </summary>
        public string getKey()
        {
            return this.typeOfValueId + "-" + this.apoIK + "-" + this.bundeslandId;
        }
    }
}
