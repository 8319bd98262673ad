/*
 * Key object combining pharmacy IK, Kostentraeger IK, partial factor and PZN; all four fields take
 * part in Equals, GetHashCode and ToString, in that order.
 */
namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities
{
    internal class ApoIkKasseFaktorPzn
    {
        private int apoIK;
        private int kostentraegerIK;
        private short teilFaktor;
        /// <summary>
        /// PZN is a long, unlike the int IK fields, so hashing goes through long.GetHashCode, which
        /// folds the upper and lower 32 bits into one int.
        /// </summary>
        private long pzn;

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

        public long Pzn
        {
            get
            {
                return pzn;
            }
            set
            {
                this.pzn = value;
            }
        }

        public ApoIkKasseFaktorPzn(int apoIK, int kostentraegerIK, short teilFaktor, long pzn)
        {
            this.apoIK = apoIK;
            this.kostentraegerIK = kostentraegerIK;
            this.teilFaktor = teilFaktor;
            this.pzn = pzn;
        }

        public override bool Equals(object obj)
        {
            ApoIkKasseFaktorPzn entity = obj as ApoIkKasseFaktorPzn;
            // Returns false for null and for every other type, including an ApoIkKasseFaktor with
            // matching fields, because the as-cast yields null.
            return entity != null && this.apoIK == entity.apoIK && this.kostentraegerIK == entity.kostentraegerIK && this.teilFaktor == entity.teilFaktor && this.pzn == entity.pzn;
        }

        public override int GetHashCode()
        {
            // unchecked keeps the overflowing constant product compilable; the property setters
            // change hashed fields, so an instance must not be mutated while it keys a dictionary
            // or set.
            return (((unchecked(-1209108605 * -1521134295) + this.apoIK.GetHashCode()) * -1521134295 + this.kostentraegerIK.GetHashCode()) * -1521134295 + this.teilFaktor.GetHashCode()) * -1521134295 + this.pzn.GetHashCode();
        }

        public override string ToString()
        {
            return this.apoIK + "-" + this.kostentraegerIK + "-" + this.teilFaktor + "-" + this.pzn;
        }
    }
}
