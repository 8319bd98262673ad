/*
 * Holds one level of an ATC code as a read-only pair of code and name; ATC2 to ATC5 add nothing
 * but renamed constructor parameters, so all five levels behave alike.
 */
namespace De.BradeFen.CommonLib.Objects {
    public class ATC1 {
        private string atc;
        private string bezeichnung;

        public ATC1(string atc1, string bezeichnung1) {
            this.atc = atc1;
            this.bezeichnung = bezeichnung1;
        }

        public string ATC {
            get {
                return atc;
            }
        }

        public string Bezeichnung {
            get {
                return bezeichnung;
            }
        }

        /// <summary>
        /// Returns the name, not the code, for display.
        /// </summary>
        public override string ToString() {
            return bezeichnung;
        }

        /// <summary>
        /// Empty means a zero-length code, regardless of the name; a null code throws here.
        /// </summary>
        public bool isEmpty() {
            return atc.Length < 1;
        }

    }//endof ATC1

    public class ATC2 : ATC1 {
        public ATC2(string atc2, string bezeichnung2) : base(atc2, bezeichnung2) {
        }

    }//endof ATC2

    public class ATC3 : ATC1 {
        public ATC3(string atc3, string bezeichnung3) : base(atc3, bezeichnung3) {
        }

    }//endof ATC3

    public class ATC4 : ATC1 {
        public ATC4(string atc4, string bezeichnung4) : base(atc4, bezeichnung4) {
        }

    }//endof ATC4

    public class ATC5 : ATC1 {
        public ATC5(string atc5, string bezeichnung5) : base(atc5, bezeichnung5) {
        }

    }//endof ATC5
}
