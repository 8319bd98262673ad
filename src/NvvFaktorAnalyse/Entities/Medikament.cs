/*
 * XML-serializable medication record identified by jjmm, pic and position, carrying pharmacy IK,
 * Kostentraeger IK, teilFaktorNvv, PZN and package count. Equality and hash use only the three
 * identifying fields.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities
{
    [XmlRoot("Medikament")]
    public class Medikament
    {
        [XmlElement("jjmm")]
        public short jjmm = 0;
        [XmlElement("pic")]
        public int pic = 0;
        [XmlElement("position")]
        public short position = 0;
        [XmlElement("apoIK")]
        public int apoIK = 0;
        [XmlElement("kostentraegerIK")]
        public int kostentraegerIK = 0;
        [XmlElement("teilFaktorNvv")]
        public short teilFaktorNvv = 0;
        [XmlElement("pzn")]
        public long pzn = 0;
        /// <summary>
        /// It has no explicit initializer, but as an int field it still starts at 0 like the
        /// others.
        /// </summary>
        [XmlElement("packungen")]
        public int packungen;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object before it
        /// fills the fields from XML.
        /// </summary>
        public Medikament()
        {
        }

        public Medikament(short jjmm, int pic, short position, int apoIK, int kostentraegerIK, short teilFaktorNvv, long pzn, int packungen)
        {
            this.jjmm = jjmm;
            this.pic = pic;
            this.position = position;
            this.apoIK = apoIK;
            this.kostentraegerIK = kostentraegerIK;
            this.teilFaktorNvv = teilFaktorNvv;
            this.pzn = pzn;
            this.packungen = packungen;
        }

        public override bool Equals(object obj)
        {
            Medikament entity = obj as Medikament;
            // Two records with the same jjmm, pic and position are equal even when PZN, IKs,
            // factor or package counts differ.
            return entity != null && this.jjmm == entity.jjmm && this.pic == entity.pic && this.position == entity.position;
        }

        public override int GetHashCode()
        {
            return ((unchecked(-744110924 * -1521134295) + this.jjmm.GetHashCode()) * -1521134295 + this.pic.GetHashCode()) * -1521134295 + this.position.GetHashCode();
        }

        public override string ToString()
        {
            return "Medikamente [jjmm=" + this.jjmm + ", pic=" + this.pic + ", position=" + this.position + ", apoIK=" + this.apoIK + ", kostentraegerIK=" + this.kostentraegerIK + ", teilFaktorNvv=" + this.teilFaktorNvv + ", pzn=" + this.pzn + ", packungen=" + this.packungen + "]";
        }

        public int getJJJJMM()
        {
            // Adds 200000 to the four-digit year-month, so jjmm values 0 to 9912 become 200000 to
            // 209912, the year 20YY followed by the month.
            return this.jjmm + 200000;
        }
    }
}
