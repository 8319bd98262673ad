/*
 * Describes an evaluation by id and bezeichnung, together with its KostentraegerIK list. Identity
 * rests on id alone, and ToString yields bezeichnung, so anything that shows the object through
 * ToString shows the name.
 */
using De.BradeFen.CommonLib.Objects.Online;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.MedCheck {
	[XmlRoot("MedCheckAuswertung")]
	public class MedCheckAuswertung {
		public int id { get; set; }
		public string bezeichnung { get; set; }
		public List<KostentraegerIK> listOfKostentraegerIKs { get; set; }
		
		public MedCheckAuswertung() {
		}

		/// <summary>
		/// Objects with equal ids match even when their bezeichnung or IK lists differ.
		/// </summary>
		public override bool Equals(object obj) {
			var auswertung = obj as MedCheckAuswertung;
			return auswertung != null &&
					id == auswertung.id;
		}

		public override int GetHashCode() {
			return 1877310944 + id.GetHashCode();
		}

		public override string ToString() {
			return bezeichnung;
		}

	}
}
