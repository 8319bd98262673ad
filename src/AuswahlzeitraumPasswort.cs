/*
 * Pairs a time value given as a tick count with a description. ToString returns the description,
 * so anything listing the object by ToString shows that text. Both values can be changed after
 * construction.
 */
namespace De.BradeFen.CommonLib.Objects {
	
    public class AuswahlzeitraumPasswort {
        private long auswahlzeitraumPasswortInTicks;
        private string beschreibung;
		
		public AuswahlzeitraumPasswort(long auswahlzeitraumPasswortInTicks, string beschreibung) {
            this.auswahlzeitraumPasswortInTicks = auswahlzeitraumPasswortInTicks;
			this.beschreibung = beschreibung;
        }

        public long AuswahlzeitraumPasswortInTicks {
			get { return auswahlzeitraumPasswortInTicks; }
			set { auswahlzeitraumPasswortInTicks = value; }
		}

		public string Beschreibung {
			get { return beschreibung; }
			set { beschreibung = value; }
		}
		
		public override string ToString() {
			return beschreibung;
		}
		
		
	}
}
