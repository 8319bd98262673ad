/*
 * Pairs an order id with a queue number; after construction only the number can be read or
 * changed.
 */
namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	public class QueueNr {

        private int nr;
        private int auftragsId;

        public int Nr {
            get {
                return nr;
            }

            set {
                nr = value;
            }
        }

        public QueueNr(int auftragsId, int nr) {
            this.nr = nr;
            this.auftragsId = auftragsId;
        }

       
    }
}
