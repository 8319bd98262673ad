/*
 * Holds an evaluation's parameters and outcome: the id and bezeichnung, a JJJJMM range, pharmacy
 * and Kostentraeger IKs, an age flag and the result lists. No list is initialised, so each one
 * stays null until it is assigned. MedCheckResource reads the Versicherten, Medikament and
 * ImageAccess lists directly.
 */
using De.BradeFen.CommonLib.Objects.Online;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.MedCheck {
	public class MedCheckResult {
		public int AuswertungsId { get; set; }
		public string Bezeichnung { get; set; }
		public int VonJJJJMM { get; set; }
		public int BisJJJJMM { get; set; }
		public List<int> ListOfApoIKs { get; set; }
		public bool IsVersicherterAtLeast18Years { get; set; }
		public List<KostentraegerIK> ListOfKostentraegerIKs { get; set; }
		public List<Versichertendaten> ListOfVersichertendaten { get; set; }
		public List<MedikamentdatenKumuliert> ListOfMedikamentdatenKumuliert { get; set; }
		public List<ImageAccess> ListOfImageAccess { get; set; }
		/// <summary>
		/// HasData is a plain flag set by whoever fills the object; nothing here derives it from
		/// the lists.
		/// </summary>
		public bool HasData { get; set; }

		
		public MedCheckResult() {
		}
	}
}
