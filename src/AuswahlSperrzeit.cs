/*
 * Holds a lock duration in milliseconds with a description; ToString returns the description, so
 * anything listing the object by ToString shows that text.
 */
namespace De.BradeFen.CommonLib.Objects {
	
	public class AuswahlSperrzeit {
		private int sperrzeitInMS;
		private string beschreibung;
		
		public AuswahlSperrzeit(int sperrzeitInMS, string beschreibung) {
            this.sperrzeitInMS = sperrzeitInMS;
            this.beschreibung = beschreibung;
        }

		public string Beschreibung {
			get { return beschreibung; }
			set { beschreibung = value; }
		}

		public int SperrzeitInMS {
			get { return sperrzeitInMS; }
			set { sperrzeitInMS = value; }
		}

		public override string ToString() {
			return beschreibung;
		}
		
		
	}
}
