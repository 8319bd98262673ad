/*
 * Pairs an ApoIK with a KassenIK as a value whose equality and hash both use exactly these two
 * ints, so equal pairs match as dictionary keys or set members.
 */
namespace De.BradeFen.CommonLib.Objects.ImportAnalyse {
	public class ApoIKKasse {
		private int apoIK;
		private int kassenIK;

        public ApoIKKasse(int apoIK, int kassenIK) {
            ApoIK = apoIK;
            KassenIK = kassenIK;
        }

        public int ApoIK { get => apoIK; set => apoIK = value; }
		public int KassenIK { get => kassenIK; set => kassenIK = value; }

		public override bool Equals(object obj) {
			if (obj is ApoIKKasse b) {
				return ApoIK == b.ApoIK && KassenIK == b.KassenIK;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Mixes the same two fields that Equals compares, so equal pairs hash alike. The
		/// properties are settable, so changing a pair after it is stored as a key makes later
		/// lookups miss it.
		/// </summary>
		public override int GetHashCode() {
			var hashCode = 1029892289;
			hashCode = hashCode * -1521134295 + ApoIK.GetHashCode();
			hashCode = hashCode * -1521134295 + KassenIK.GetHashCode();
			return hashCode;
		}
	}
}
