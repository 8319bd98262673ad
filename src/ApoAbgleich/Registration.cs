/*
 * Wraps a PrivatePublicOnlineKey with a validity flag, and both stay editable through properties.
 */
namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	public class Registration {

        private PrivatePublicOnlineKey ppok;
        private bool isValid;

        /// <summary>
        /// A registration built from the key alone starts out invalid until IsValid is set or the
        /// two-argument constructor is used.
        /// </summary>
        public Registration(PrivatePublicOnlineKey ppok) {
            this.ppok = ppok;
            this.isValid = false;
        }

        public Registration(PrivatePublicOnlineKey ppok,bool isValid) {
            this.ppok = ppok;
            this.isValid = isValid;
        }

        public PrivatePublicOnlineKey PPoK {
            get {
                return this.ppok;
            }

            set {
                this.ppok = value;
            }
        }

        public bool IsValid {
            get {
                return this.isValid;
            }

            set {
                this.isValid = value;
            }
        }
    }
}
