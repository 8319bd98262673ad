/*
 * Key object for pharmacy IK, Kostentraeger IK and partial factor; the three fields drive Equals,
 * GetHashCode and ToString alike, so two instances match only when all three agree.
 */
namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities
{
    internal class ApoIkKasseFaktor
    {
        private int apoIK;
        /// <summary>
        /// Sits between the two other fields in the constructor, Equals, hash and ToString, so the
        /// text order is pharmacy, Kostentraeger, factor.
        /// </summary>
        private int kostentraegerIK;
        private short teilFaktor;

        public int ApoIK
        {
            get
            {
                return apoIK;
            }
            set
            {
                this.apoIK = value;
            }
        }

        public int KostentraegerIK
        {
            get
            {
                return kostentraegerIK;
            }
            set
            {
                this.kostentraegerIK = value;
            }
        }

        public short TeilFaktor
        {
            get
            {
                return teilFaktor;
            }
            set
            {
                this.teilFaktor = value;
            }
        }

        public ApoIkKasseFaktor(int apoIK, int kostentraegerIK, short teilFaktor)
        {
            this.apoIK = apoIK;
            this.kostentraegerIK = kostentraegerIK;
            this.teilFaktor = teilFaktor;
        }

        public override bool Equals(object obj)
        {
            ApoIkKasseFaktor entity = obj as ApoIkKasseFaktor;
            return entity != null && this.apoIK == entity.apoIK && this.kostentraegerIK == entity.kostentraegerIK && this.teilFaktor == entity.teilFaktor;
        }

        public override int GetHashCode()
        {
            // unchecked is required because the constant product overflows int; the fields are
            // folded in as pharmacy IK, Kostentraeger IK, then factor.
            return ((unchecked(2027951056 * -1521134295) + this.apoIK.GetHashCode()) * -1521134295 + this.kostentraegerIK.GetHashCode()) * -1521134295 + this.teilFaktor.GetHashCode();
        }

        public override string ToString()
        {
            // Example: pharmacy 123456789, Kostentraeger 101234567 and factor 2 give
            // "123456789-101234567-2".
            return this.apoIK + "-" + this.kostentraegerIK + "-" + this.teilFaktor;
        }
    }
}
