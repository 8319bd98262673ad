/*
 * Maps a versichertenNr with its packungen and taxeInEuro from XML under explicit element names.
 * The settable person and KassenIK properties are written by XmlSerializer under their own names.
 * MedCheckResource reads only the three fields and fetches person data through a separate lookup.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.MedCheck {
	[XmlRoot("Versichertendaten")]
	public class Versichertendaten {
		[XmlElement("versichertenNr")]
		public string versichertenNr;
		[XmlElement("packungen")]
		public int packungen;
		[XmlElement("taxeInEuro")]
		public double taxeInEuro;

		public int KassenIKVersausweis { get; set; }
		public int KundenNr { get; set; }
		public string Vorname { get; set; }
		public string Nachname { get; set; }
		public string Strasse { get; set; }
		public string Plz { get; set; }
		public string Ort { get; set; }
		public DateTime Geburtstag { get; set; }

		public Versichertendaten() {
		}
	}
}
