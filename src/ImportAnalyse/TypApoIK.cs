using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ImportAnalyse {
    /// <summary>
    /// Pairs an ApoIK with a type code, R or F, and gives both together value equality.
    /// </summary>
    public class TypApoIK {

        public const string TYP_REALE_DATEN = "R";

        public const string TYP_FIKTIVE_DATEN = "F";

        private string typ;

        private int apoIK;

        public TypApoIK( string typ, int apoIK) {
            this.Typ = typ;
            this.ApoIK = apoIK;
        }

        public string Typ {
            get => typ;
            set => typ = value;
        }

        public int ApoIK {
            get => apoIK;
            set => apoIK = value;
        }

        /// <summary>
        /// Equal when both the type code and the ApoIK match. The string comparison is
        /// case-sensitive.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is TypApoIK other) {
                return this.Typ == other.Typ && this.ApoIK == other.ApoIK;
            }

            return false;
        }

        public override int GetHashCode() {
            int hashCode = 2115957203;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Typ);
            hashCode = hashCode * -1521134295 + ApoIK.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Ordinal comparison with "R", so a lowercase "r" counts as not real. A null typ throws
        /// NullReferenceException.
        /// </summary>
        public bool isRealedaten() {
            return typ.Equals(TYP_REALE_DATEN);
        }

    }
}
