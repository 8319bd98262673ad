/*
 * Holds a pharmacy's customer number, name, test flag and contact text as an XML-serializable
 * object with Java-style getters and setters. Equality and hashing use only apoIK, so a set or
 * dictionary keeps at most one entry per pharmacy, whatever the other fields hold.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Faktura.DTO {
	[XmlRoot("KundenNrDTO")]
	public class KundenNrDTO {

		[XmlElement("apoIK")]
		public int apoIK;

		[XmlElement("apoName")]
		public String apoName;

		[XmlElement("kundenNr")]
		public int kundenNr;

		[XmlElement("isTest")]
		public bool isTest;

		[XmlElement("kontaktdaten")]
		public String kontaktdaten;

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create the object before it
		/// fills the fields.
		/// </summary>
		public KundenNrDTO() {
		}

		public KundenNrDTO(int apoIK, String apoName, int kundenNr, bool isTest, String kontaktdaten) {
			this.apoIK = apoIK;
			this.apoName = apoName;
			this.kundenNr = kundenNr;
			this.isTest = isTest;
			this.kontaktdaten = kontaktdaten;
		}

		public int getApoIK() {
			return apoIK;
		}

		public void setApoIK(int apoIK) {
			this.apoIK = apoIK;
		}

		public String getApoName() {
			return apoName;
		}

		public void setApoName(String apoName) {
			this.apoName = apoName;
		}

		public int getKundenNr() {
			return kundenNr;
		}

		public bool getIsTest() {
			return isTest;
		}

		public void setIsTest(bool isTest) {
			this.isTest = isTest;
		}

		public void setKundenNr(int kundenNr) {
			this.kundenNr = kundenNr;
		}

		/// <summary>
		/// Two objects with the same apoIK but different customer numbers or names count as equal.
		/// </summary>
		public override bool Equals(object obj) {
			return obj is KundenNrDTO nrDTO &&
					   this.apoIK == nrDTO.apoIK;
		}

		/// <summary>
		/// Hashes only apoIK, which matches Equals: equal objects always share a hash code.
		/// </summary>
		public override int GetHashCode() {
			return 686874417 + this.apoIK.GetHashCode();
		}
	}
}
