/*
 * Key object for pharmacy IK, partial factor and PZN together; equality and hash use all three, so
 * it keeps apart entries that ApoIKFaktor would merge.
 */
namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities
{
    internal class ApoIKFaktorPzn
    {
        private int apoIK;
        private short teilFaktor;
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

        public ApoIKFaktorPzn(int apoIK, short teilFaktor, long pzn)
        {
            this.apoIK = apoIK;
            this.teilFaktor = teilFaktor;
            this.pzn = pzn;
        }

        public override bool Equals(object obj)
        {
            ApoIKFaktorPzn entity = obj as ApoIKFaktorPzn;
            // The as-cast yields null for any other type, so an ApoIKFaktor with the same IK and
            // factor is never equal to this.
            return entity != null && this.apoIK == entity.apoIK && this.teilFaktor == entity.teilFaktor && this.pzn == entity.pzn;
        }

        public override int GetHashCode()
        {
            // Folds the three fields in the same order that Equals checks them; unchecked keeps
            // the overflowing constant product compilable.
            return ((unchecked(-220711972 * -1521134295) + this.apoIK.GetHashCode()) * -1521134295 + this.teilFaktor.GetHashCode()) * -1521134295 + this.pzn.GetHashCode();
        }

        public override string ToString()
        {
            // Example: IK 123456789, factor 4 and PZN 1234567 give "123456789-4-1234567".
            return this.apoIK + "-" + this.teilFaktor + "-" + this.pzn;
        }
    }
}
