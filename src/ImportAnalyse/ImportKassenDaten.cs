/*
 * Carries one XML-mapped row of import figures for an apoIK and a kostentraegerIK, and derives
 * savings values from them. The target saving is 2 percent of theoretischerUmsatz and the achieved
 * saving is wertOriginale minus importUmsatz. Their difference is getKuerzungGuthaben, which
 * getEffektiveKuerzung uses to reduce guthabenAlt in quarter-end months. The intermediate results
 * pass through Tools.round with two places.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ImportAnalyse {
	[XmlRoot("ImportKassenDaten")]
	public class ImportKassenDaten {
		[XmlElement("typ")]
		public string typ;
		[XmlElement("apoIK")]
		public int apoIK;
		[XmlElement("kostentraegerIK")]
		public int kostentraegerIK;
		[XmlElement("kbz")]
		public string kbz;
		[XmlElement("kassenName")]
		public string kassenName;
		[XmlElement("faktor")]
		public int faktor;
		[XmlElement("packungen")]
		public int packungen;
		[XmlElement("guthabenNeu")]
		public double guthabenNeu;
		[XmlElement("guthabenAlt")]
		public double guthabenAlt;
		[XmlElement("theoretischerUmsatz")]
		public double theoretischerUmsatz;
		[XmlElement("importUmsatz")]
		public double importUmsatz;
		[XmlElement("wertOriginale")]
		public double wertOriginale;
		[XmlElement("maxEinsparung")]
		public double maxEinsparung;

		public ImportKassenDaten() {
		}

		/// <summary>
		/// Example: a theoretischerUmsatz of 1000.00 gives 2 * 1000 / 100 = 20.00, and a turnover
		/// of exactly zero returns 0 at once.
		/// </summary>
		public double getZuErzielendeEinsparung() {
			if (theoretischerUmsatz == 0d) {
				return 0;
			}
			return Tools.round(2d * theoretischerUmsatz / 100d, 2);
		}

		/// <summary>
		/// Example: wertOriginale 1000.00 and importUmsatz 985.00 give 15.00; the result is
		/// negative when importUmsatz exceeds wertOriginale.
		/// </summary>
		public double getErzielteEinsparung() {
			return Tools.round(wertOriginale - importUmsatz, 2);
		}

		/// <summary>
		/// The result is negative when the achieved saving falls short of the target; with the
		/// figures above, 15.00 - 20.00 gives -5.00.
		/// </summary>
		public double getKuerzungGuthaben() {
			return Tools.round(getErzielteEinsparung() - getZuErzielendeEinsparung(), 2);
		}

		// relevant ist hier der letzte Monat des Quartals (JJJJ03, JJJJ06, JJJJ09, JJJJ12)
		// wir wollen wissen, ob wir mit der Abgabe in diesem Monat das Guthaben auf NULL
		// gebracht (guthabenNeu=0)  haben , 
		// oder ob wir LfA Guthaben zum Einbehalt bringen. Von diesem LfA Guthaben laut Kalkulation
		// ziehe ich den kuerzungsbetrag ab und erhalte ein effektives Guthaben

		public double getEffektiveKuerzung(int jjjjmm) {
			// Takes the month from a JJJJMM value, so 202403 gives 3. For other months, and
			// whenever guthabenNeu is not exactly zero, the result is 0. With guthabenAlt 50.00
			// and a getKuerzungGuthaben of -5.00 the result is 45.00, while a zero or positive
			// value leaves guthabenAlt unchanged.
			int mm = (jjjjmm % 100);
			if (mm == 3 || mm == 6 || mm == 9 || mm == 12) {
				if (guthabenNeu == 0) {
					if (getKuerzungGuthaben() < 0) {
						return guthabenAlt - Math.Abs(getKuerzungGuthaben());
					} else {
						return guthabenAlt;
					}
				} else {
					return 0;
				}
			}
			return 0;
		}

		public override string ToString() {
			return "ImportKassenDaten [typ=" + typ + ", apoIK=" + apoIK + ", kostentraegerIK=" + kostentraegerIK + ", kbz=" + kbz + ", kassenName=" + kassenName + ", faktor=" + faktor + ", packungen=" + packungen + ", guthabenNeu=" + guthabenNeu + ", guthabenAlt=" + guthabenAlt + ", theoretischerUmsatz=" + theoretischerUmsatz + ", importUmsatz=" + importUmsatz + ", wertOriginale=" + wertOriginale + ", maxEinsparung=" + maxEinsparung + "]";
		}

		/// <summary>
		/// Identity is typ, apoIK and kostentraegerIK only, so rows with different amounts still
		/// count as equal. GetHashCode mixes the same three fields, and EqualityComparer accepts a
		/// null typ.
		/// </summary>
		public override bool Equals(object obj) {
			var data = obj as ImportKassenDaten;
			return data != null &&
					typ == data.typ &&
					apoIK == data.apoIK &&
					kostentraegerIK == data.kostentraegerIK;
		}

		public override int GetHashCode() {
			var hashCode = 975665690;
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(typ);
			hashCode = hashCode * -1521134295 + apoIK.GetHashCode();
			hashCode = hashCode * -1521134295 + kostentraegerIK.GetHashCode();
			return hashCode;
		}

	}
}
