/*
 * Key object that pairs a pharmacy IK with a partial factor; Equals and GetHashCode use exactly
 * these two fields, so instances can key dictionaries and sets.
 */
namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities
{
    internal class ApoIKFaktor
    {
        private int apoIK;
        private short teilFaktor;

        public int ApoIK
        {
            get
            {
                return this.apoIK;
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
                return this.teilFaktor;
            }
            set
            {
                this.teilFaktor = value;
            }
        }

        public ApoIKFaktor(int apoIK, short teilFaktor)
        {
            this.apoIK = apoIK;
            this.teilFaktor = teilFaktor;
        }

        public override bool Equals(object obj)
        {
            ApoIKFaktor entity = obj as ApoIKFaktor;
            return entity != null && this.apoIK == entity.apoIK && this.teilFaktor == entity.teilFaktor;
        }

        public override int GetHashCode()
        {
            // unchecked is needed because the product of the two constants overflows int, which is
            // a compile error in a constant expression. Changing a field while the object is a
            // hash key leaves it unfindable.
            return (unchecked(-127699071 * -1521134295) + this.apoIK.GetHashCode()) * -1521134295 + this.teilFaktor.GetHashCode();
        }

        public override string ToString()
        {
            return this.apoIK + "-" + this.teilFaktor;
        }
    }
}
