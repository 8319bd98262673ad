/*
 * Maps one XML medication record for a versichertenNr with its pzn, name, form, amount, unit,
 * packages and taxe. MedCheckResource groups these records by versichertenNr into one table each,
 * and joins menge and einheit into a single column.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.MedCheck {
	[XmlRoot("MedikamentdatenKumuliert")]
	public class MedikamentdatenKumuliert {
		[XmlElement("versichertenNr")]
		public string versichertenNr;
		[XmlElement("pzn")]
		public long pzn;
		[XmlElement("artikelName")]
		public string artikelName;
		[XmlElement("form")]
		public string form;
		[XmlElement("menge")]
		public string menge;
		[XmlElement("einheit")]
		public string einheit;
		[XmlElement("packungen")]
		public int packungen;
		[XmlElement("taxeInEuro")]
		public double taxeInEuro;

		public MedikamentdatenKumuliert() {
		}
	}
}
