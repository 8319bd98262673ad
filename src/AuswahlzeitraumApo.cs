/*
 * Describes a selected evaluation period, given as from and to months in JJJJMM form, together
 * with the selected pharmacy groups. Its helpers derive other formats from the two month values by
 * arithmetic or string slicing, such as year, month, quarter or the two-digit-year JJMM key, and
 * text forms through Tools. Further helpers look up a group or pharmacy by name among the selected
 * groups, and collect each pharmacy belonging to any of them once.
 */
using System;
using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects {
	
	public class AuswahlZeitraumApo {
		private readonly int vonJJJJMM;
		private readonly int bisJJJJMM;
		private readonly Apothekengruppe[] ausgewaehlteApothekengruppen;
		
		public AuswahlZeitraumApo(int vonJJJJMM, int bisJJJJMM, Apothekengruppe[] ausgewaehlteApothekengruppen) {
			this.vonJJJJMM = vonJJJJMM;
			this.bisJJJJMM = bisJJJJMM;
			this.ausgewaehlteApothekengruppen = ausgewaehlteApothekengruppen;
		}
		
		public int VonJJJJMM {
			get { return vonJJJJMM; }
		}

		public int BisJJJJMM {
			get { return bisJJJJMM; }
		}
		
		
		public Apothekengruppe[] AusgewaehlteApothekengruppen {
			get { return this.ausgewaehlteApothekengruppen; }
		}

		
		public String getVonMonatJahrAsText()
		{
			return Tools.getMonatJahrTextForJJJJMM(vonJJJJMM.ToString());
		}
		
		public String getVonJahrPlusMonatAsText()
		{
			return Tools.getJahrPlusMonatAsTextForJJJJMM(vonJJJJMM.ToString());
		}

		public String getBisMonatJahrAsText()
		{
			return Tools.getMonatJahrTextForJJJJMM(bisJJJJMM.ToString());
		}
		
		public String getBisJahrPlusMonatAsText()
		{
			return Tools.getJahrPlusMonatAsTextForJJJJMM(bisJJJJMM.ToString());
		}
		
		public String getVonQuartalJahrAsText()
		{
			// Taking the value modulo 100 leaves the month, since subtracting 2000 does not change
			// the last two digits; months 1-3 map to quarter 1, 4-6 to 2, and so on. Example:
			// 202405 gives (5 - 1) / 3 + 1 = 2 and the text "2. Q. 2024".
			int qNr = (((this.vonJJJJMM-2000) % 100) - 1 ) / 3 + 1; 
			return qNr.ToString() + ". Q. " + this.vonJJJJMM.ToString().Substring(0,4);
		}	
		
		public String getBisQuartalJahrAsText()
		{
			int qNr = (((this.bisJJJJMM-2000) % 100) - 1 ) / 3 + 1; 
			return qNr.ToString() + ". Q. " + this.bisJJJJMM.ToString().Substring(0,4);
		}	

		public int getVonMonatJJJJMM() {
			return vonJJJJMM;
		}
		
		public int getBisMonatJJJJMM() {
			return bisJJJJMM;
		}
		
		public short getVonJJMM() {
			// Drops the century, e.g. 202403 - 200000 = 2403, the same JJMM form used for the
			// query parameters.
			return (short)(vonJJJJMM - 200000);
		}
		
		public short getBisJJMM() {
			return (short)(bisJJJJMM - 200000);
		}

		public int getVonQuartalJJJJQ()
		{
			int qNr = (((this.vonJJJJMM-2000) % 100) - 1 ) / 3 + 1; 
			// Appends the quarter digit to the year, e.g. 202411 gives 20244.
			return Convert.ToInt32(this.vonJJJJMM.ToString().Substring(0,4) + qNr.ToString());
		}	
		
		public int getBisQuartalJJJJQ()
		{
			int qNr = (((this.bisJJJJMM-2000) % 100) - 1 ) / 3 + 1; 
			return Convert.ToInt32(this.bisJJJJMM.ToString().Substring(0,4) + qNr.ToString());
		}	

		public int getVonJahrJJJJ() {
			// Relies on a six-digit value: characters 1-4 are the year and 5-6 the month. A
			// shorter value makes Substring throw.
			return Convert.ToInt32(this.vonJJJJMM.ToString().Substring(0,4));
		}

		public int getVonMonatMM() {
			return Convert.ToInt32(this.vonJJJJMM.ToString().Substring(4,2));
		}

		public int getBisJahrJJJJ() {
			return Convert.ToInt32(this.bisJJJJMM.ToString().Substring(0,4));
		}
		
		public int getBisMonatMM() {
			return Convert.ToInt32(this.bisJJJJMM.ToString().Substring(4, 2));
		}

		
		public Boolean isOnlyOneApothekengruppe() {
			// Throws when no group array was given, whereas getDistincteApotheken treats that case
			// as empty.
			return (ausgewaehlteApothekengruppen.Length == 1);
		}
		
		
		public String getAusgewaehlteApothekengruppenNamenAsTextListe() {
			String res = "";
			foreach(Apothekengruppe ag in ausgewaehlteApothekengruppen) {
				// Each name is followed by a line break, the last one included.
				res = res + ag.ApoGruppenname + "\n";
			}
			
			return res;
		}
		
		public Apothekengruppe getApothekengruppeForName(String apothekenGruppenName) {
			foreach(Apothekengruppe ag in ausgewaehlteApothekengruppen) {
				// The first group whose name is exactly equal, case included, is returned; no
				// match throws KeinenApothekengruppenNamenGefundenException instead of returning
				// null.
				if (ag.ApoGruppenname.Equals(apothekenGruppenName))
					return ag;
			}
			// Nichts gefunden
			throw new KeinenApothekengruppenNamenGefundenException("Keine Apothekengruppe gefunden mit dem Namen: '" + apothekenGruppenName + "'");
		}
		
		
		/// <summary>
		/// Searches the groups in order and returns only the first pharmacy with that name, as a
		/// one-element array, even if others share it. No match throws
		/// KeinenApothekenNamenGefundenException.
		/// </summary>
		public Apotheke[] getApothekenForName(String apothekenName) {
			foreach(Apothekengruppe ag in ausgewaehlteApothekengruppen) {
				foreach(Apotheke apo in ag.ApothekenMitglieder) {
					if (apo.ApoName.Equals(apothekenName)) {
						return new Apotheke[] { apo };
					}
				}
			}
			// Nichts gefunden
			throw new KeinenApothekenNamenGefundenException("Keine Apotheke gefunden mit dem Namen: '" + apothekenName + "'");
		}

        // Verarbeite neu ausgewählte Apotheken indem ich eine dynamische Liste verwende,
        // da ein Array fixe Größe hat
		public int[] getDistincteApothekenAsApoIK() {
			// Collects the IKs in the order of getDistincteApotheken; ToArray with typeof(int)
			// produces an int array, which the cast then exposes.
			System.Collections.ArrayList distApoAsIk = new System.Collections.ArrayList();
			foreach(Apotheke apo in this.getDistincteApotheken()) {
                distApoAsIk.Add(apo.ApoIK);
			}

            return (int[])distApoAsIk.ToArray(typeof(int));
		}


        // Verarbeite neu ausgewählte Apotheken indem ich eine dynamische Liste verwende,
        // da ein Array fixe Größe hat
        public Apotheke[] getDistincteApotheken() 
        {
			// A missing selection yields an empty array rather than an exception.
			if(ausgewaehlteApothekengruppen == null) {
				return new Apotheke[0];
			}

			System.Collections.ArrayList distApo = new System.Collections.ArrayList();
			foreach(Apothekengruppe ag in ausgewaehlteApothekengruppen) {
				foreach(Apotheke apo in ag.getApothekenMitglieder()) {
                    // Contains compares by Equals, so a pharmacy in several selected groups
                    // appears once, at its first position. The check scans the whole list, so the
                    // cost grows with the square of the member count.
                    if(!distApo.Contains(apo)) 
                    {
                        distApo.Add(apo);
					}
				}
			}

            return (Apotheke[])distApo.ToArray(typeof(Apotheke));
		}

	}
}
