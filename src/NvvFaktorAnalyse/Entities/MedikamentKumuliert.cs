/*
 * Mutable holder of a PZN and a package count for one pharmacy IK and partial factor; every field
 * has a setter, so a count can be updated in place.
 */
namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities
{
    internal class MedikamentKumuliert
    {
        private long pzn;
        private int packungen;
        private int apoIK;
        private short teilfaktor;

        public long Pzn
        {
            get
            {
                return this.pzn;
            }
            set
            {
                this.pzn = value;
            }
        }

        public int Packungen
        {
            get
            {
                return this.packungen;
            }
            set
            {
                this.packungen = value;
            }
        }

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

        public short Teilfaktor
        {
            get
            {
                return this.teilfaktor;
            }
            set
            {
                this.teilfaktor = value;
            }
        }

        public MedikamentKumuliert(long pzn, int packungen, int apoIK, short teilfaktor)
        {
            this.pzn = pzn;
            this.packungen = packungen;
            this.apoIK = apoIK;
            this.teilfaktor = teilfaktor;
        }

        public override bool Equals(object obj)
        {
            MedikamentKumuliert entity = obj as MedikamentKumuliert;
            // Equality ignores pzn and packungen, so two instances with different PZNs or counts
            // for the same IK and factor are equal and collide as dictionary or set keys.
            return entity != null && this.apoIK == entity.apoIK && this.teilfaktor == entity.teilfaktor;
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields as Equals; since Pzn and Packungen are outside the hash,
            // changing them keeps a keyed instance findable, while changing ApoIK or Teilfaktor
            // does not.
            return (unchecked(-1621356959 * -1521134295) + this.apoIK.GetHashCode()) * -1521134295 + this.teilfaktor.GetHashCode();
        }
    }
}
