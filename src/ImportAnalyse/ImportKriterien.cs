/*
 * Maps one XML criterion as a kz code with a description, and treats two criteria as equal when
 * their kz matches, whatever the description says.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ImportAnalyse {
	[XmlRoot("ImportKriterien")]
	public class ImportKriterien {
		[XmlElement("kz")]
		public string kz;
		[XmlElement("description")]
		public string description;
		
		public ImportKriterien() {
		}

		/// <summary>
		/// Two null kz values count as equal, and the hash also accepts a null kz.
		/// </summary>
		public override bool Equals(object obj) {
			var kriterien = obj as ImportKriterien;
			return kriterien != null &&
					kz == kriterien.kz;
		}

		public override int GetHashCode() {
			return -1614600656 + EqualityComparer<string>.Default.GetHashCode(kz);
		}
	}
}
