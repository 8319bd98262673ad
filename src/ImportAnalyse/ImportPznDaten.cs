/*
 * Maps one XML row of per-package import data, identified by pic and position, with its prices,
 * savings and an importKZ code. The constants name the letter codes defined for importKZ.
 * getAbgabedatumAsDateTime hands the stored date string to Tools for parsing.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ImportAnalyse {
	[XmlRoot("ImportPznDaten")]
	public class ImportPznDaten {
		/// <summary>
		/// importKZ is a plain string, so a value outside these letters is still accepted when the
		/// XML is read.
		/// </summary>
		public const string IMPORT_KZ_ORIGINAL = "O";
		public const string IMPORT_KZ_PreisguenstigerImport = "P";
		public const string IMPORT_KZ_NichtPreisguentsigerImport = "N";
		public const string IMPORT_KZ_NichtBestandteilDesImportmarktes = "X";
		public const string IMPORT_KZ_ALLE = "A";

		[XmlElement("pic")]
		public int pic;
		[XmlElement("position")]
		public int position;
		[XmlElement("apoIK")]
		public int apoIK;
		[XmlElement("kostentraegerIK")]
		public int kostentraegerIK;
		[XmlElement("pzn")]
		public long pzn;
		[XmlElement("abgabedatumDDpMMpYYYY")]
		public string abgabedatumDDpMMpYYYY;
		[XmlElement("faktor")]
		public int faktor;
		[XmlElement("packungen")]
		public int packungen;
		[XmlElement("artikelBezeichung")]
		public string artikelBezeichung;
		[XmlElement("form")]
		public string form;
		[XmlElement("menge")]
		public string menge;
		[XmlElement("umsatzOriginal")]
		public double umsatzOriginal;
		[XmlElement("erzielteEinsparung")]
		public double erzielteEinsparung;
		[XmlElement("weitereMaxEinsparung")]
		public double weitereMaxEinsparung;
		[XmlElement("theoretischerUmsatz")]
		public double theoretischerUmsatz;
		[XmlElement("nettoVKImport")]
		public double nettoVKImport;
		[XmlElement("nettoVKOriginal")]
		public double nettoVKOriginal;
		[XmlElement("importKZ")]
		public string importKZ;
		/// <summary>
		/// pznDesOriginals is a long like pzn, so any leading zeros in the source number are gone
		/// once it is parsed.
		/// </summary>
		[XmlElement("pznDesOriginals")]
		public long pznDesOriginals;
		[XmlElement("herstellerNr")]
		public int herstellerNr;
		[XmlElement("kriterium")]
		public string kriterium;

		public ImportPznDaten() {
		}
		
		/// <summary>
		/// Parsing is left to Tools.getDateTimeFromDDpMMpYYYY, so the stored string must be in the
		/// form that this helper reads.
		/// </summary>
		public DateTime getAbgabedatumAsDateTime() {
			return Tools.getDateTimeFromDDpMMpYYYY(abgabedatumDDpMMpYYYY);
		}

		/// <summary>
		/// A row is identified by pic and position alone; pzn, amounts and codes play no part, and
		/// GetHashCode combines the same two ints.
		/// </summary>
		public override bool Equals(object obj) {
			var data = obj as ImportPznDaten;
			return data != null &&
					pic == data.pic &&
					position == data.position;
		}

		public override int GetHashCode() {
			var hashCode = -781921083;
			hashCode = hashCode * -1521134295 + pic.GetHashCode();
			hashCode = hashCode * -1521134295 + position.GetHashCode();
			return hashCode;
		}

	}
}
