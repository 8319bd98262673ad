/*
 * Carries a request for a number of envelopes for one pharmacy, with a postal address, as an
 * XML-serializable object. Equality and hashing use only apoIK. ToString lists every field for log
 * output.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Faktura.DTO {

	[XmlRoot("PkvBriefAnforderungDTO")]
	public class PkvBriefAnforderungDTO {

		[XmlElement("apoIK")]
		public int apoIK;

		[XmlElement("anzahlPkvUmschlaege")]
		public int anzahlPkvUmschlaege;

		[XmlElement("empfaenger")]
		public string empfaenger;

		[XmlElement("adresszusatz")]
		public string adresszusatz;

		[XmlElement("strasse")]
		public string strasse;

		[XmlElement("plz")]
		public string plz;

		[XmlElement("ort")]
		public string ort;

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create the object before it fills
		/// the public fields.
		/// </summary>
		public PkvBriefAnforderungDTO() {
		}

		public PkvBriefAnforderungDTO(int apoIK, int anzahlPkvUmschlaege, string empfaenger, string adresszusatz, string strasse, string plz, string ort) {
			this.apoIK = apoIK;
			this.anzahlPkvUmschlaege = anzahlPkvUmschlaege;
			this.empfaenger = empfaenger;
			this.adresszusatz = adresszusatz;
			this.strasse = strasse;
			this.plz = plz;
			this.ort = ort;
		}

		/// <summary>
		/// Two requests for the same apoIK are equal even if the envelope count or address differs,
		/// so a set keeps only one of them.
		/// </summary>
		public override bool Equals(object obj) {
			return obj is PkvBriefAnforderungDTO value &&
					   this.apoIK == value.apoIK;
		}

		public override int GetHashCode() {
			return 686874417 + this.apoIK.GetHashCode();
		}

		/// <summary>
		/// String concatenation prints a null address field as nothing, for example "adresszusatz=,
		/// strasse=" when adresszusatz is null.
		/// </summary>
		public override string ToString() {
			return "PkvBriefAnforderungDTO [apoIK=" + apoIK + ", anzahlPkvUmschlaege=" + anzahlPkvUmschlaege + ", empfaenger=" + empfaenger + ", adresszusatz=" + adresszusatz + ", strasse=" +
			  strasse + ", plz=" + plz + ", ort=" + ort + "]";
		}
	}
}
