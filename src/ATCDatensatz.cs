/*
 * Bundles the five levels of an ATC classification as ATC1 to ATC5 objects, each built from a code
 * string and a description string, and joins the level codes into the full ATC code. A record is
 * built either from ten strings or from existing level objects.
 */
using System;

namespace De.BradeFen.CommonLib.Objects {

	
	public class ATCDatensatz {
		private ATC1 atc1 = null;
		private ATC2 atc2 = null;
		private ATC3 atc3 = null;
		private ATC4 atc4 = null;
		private ATC5 atc5 = null;
		
		public ATC1 Atc1 {
			get { return this.atc1; }
		}
		
		public ATC2 Atc2 {
			get { return this.atc2; }
		}
		
		public ATC3 Atc3 {
			get { return this.atc3; }
		}
		
		public ATC4 Atc4 {
			get { return this.atc4; }
		}
		
		public ATC5 Atc5 {
			get { return this.atc5; }
		}
		

		public ATCDatensatz(String atc1, String atc2, String atc3, String atc4, String atc5,
		                    String bezeichnung1, String bezeichnung2, String bezeichnung3, String bezeichnung4, String bezeichnung5) {
			this.atc1 = new ATC1(atc1, bezeichnung1);
			this.atc2 = new ATC2(atc2, bezeichnung2);
			this.atc3 = new ATC3(atc3, bezeichnung3);
			this.atc4 = new ATC4(atc4, bezeichnung4);
			this.atc5 = new ATC5(atc5, bezeichnung5);
		}
		
		
		public ATCDatensatz(ATC1 atc1, ATC2 atc2, ATC3 atc3, ATC4 atc4, ATC5 atc5) {
			this.atc1 = atc1;
			this.atc2 = atc2;
			this.atc3 = atc3;
			this.atc4 = atc4;
			this.atc5 = atc5;
		}
		
		
		/// <summary>
		/// Builds a record from ten empty strings, for cases that need a record without
		/// classification.
		/// </summary>
		public static ATCDatensatz getLeerDatensatz() {
			return new ATCDatensatz("", "", "", "", "", "", "", "", "", "");
		}
		
		public string ATCCode {
			// Concatenates the level codes in order 1 to 5. A level passed as null to the second
			// constructor makes this throw a NullReferenceException.
			get { return atc1.ATC + atc2.ATC + atc3.ATC + atc4.ATC + atc5.ATC; }
		}
		
	}
}
