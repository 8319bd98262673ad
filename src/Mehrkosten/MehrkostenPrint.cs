/*
 * Holds one Mehrkosten entry as XML-mapped public fields with matching property wrappers, and
 * derives display values from them. The amount in euros comes from betragInCent, and DateTime
 * values come from the two date strings. Entries count as equal when ta1 and jjjjmm match,
 * whatever the other fields hold. MehrkostenResource reads the fields and the derived values to
 * build one table row per entry.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Mehrkosten {
	[XmlRoot("MehrkostenPrint")]
	public class MehrkostenPrint {
		[XmlElement("ta1")]
		public int ta1;
		[XmlElement("jjjj")]
		public int jjjj;
		[XmlElement("jjjjmm")]
		public int jjjjmm;
		[XmlElement("apoIK")]
		public int apoIK;
		[XmlElement("kassenIK")]
		public int kassenIK;
		[XmlElement("kostentraeger")]
		public int kostentraeger;
		[XmlElement("abgabeDatum")]
		public string abgabeDatum;
		[XmlElement("ausstellungsDatum")]
		public string ausstellungsDatum;
		[XmlElement("packungen")]
		public int packungen;
		[XmlElement("pzn")]
		public long pzn;
		[XmlElement("betragInCent")]
		public int betragInCent;
		[XmlElement("monat")]
		public string monat;
		[XmlElement("artikelName")]
		public string artikelName;
		[XmlElement("form")]
		public string form;
		[XmlElement("menge")]
		public string menge;
		[XmlElement("einheit")]
		public string einheit;

		/// <summary>
		/// Each wrapper reads and writes the same field that the XML attribute maps, so setting
		/// either one changes both.
		/// </summary>
		public int Ta1 { get => ta1; set => ta1 = value; }
		public int Jjjj { get => jjjj; set => jjjj = value; }
		public int ApoIK { get => apoIK; set => apoIK = value; }
		public int Jjjjmm { get => jjjjmm; set => jjjjmm = value; }
		public int KassenIK { get => kassenIK; set => kassenIK = value; }
		public int Kostentraeger { get => kostentraeger; set => kostentraeger = value; }
		public string AbgabeDatum { get => abgabeDatum; set => abgabeDatum = value; }
		public int Packungen { get => packungen; set => packungen = value; }
		public long Pzn { get => pzn; set => pzn = value; }
		public int BetragInCent { get => betragInCent; set => betragInCent = value; }
		public string Monat { get => monat; set => monat = value; }
		public string ArtikelName { get => artikelName; set => artikelName = value; }
		public string Form { get => form; set => form = value; }
		public string Menge { get => menge; set => menge = value; }
		public string Einheit { get => einheit; set => einheit = value; }
		/// <summary>
		/// Divides by 100.0 so that the fraction is kept: 1234 gives 12.34, where integer division
		/// would give 12.
		/// </summary>
		public double BetragInEuro {
			get {
				if (betragInCent != 0) {
					return betragInCent / 100.0;
				} else {
					return 0;
				}
			}
		}

		/// <summary>
		/// Convert.ToDateTime parses with the current culture, so the string must follow that
		/// culture's date format. A null string yields DateTime.MinValue, and unreadable text
		/// throws FormatException.
		/// </summary>
		public DateTime AbgabeDatumAsDateTime {
			get {
				return Convert.ToDateTime(abgabeDatum);
			}
		}
		
		/// <summary>
		/// Parses the same way as AbgabeDatumAsDateTime, with the same dependence on culture and
		/// the same exceptions.
		/// </summary>
		public DateTime AusstellungsDatumAsDateTime {
			get {
				return Convert.ToDateTime(ausstellungsDatum);
			}
		}

        public MehrkostenPrint() {
		}

		/// <summary>
		/// Copies every argument into its field; ta1 goes through the Ta1 property, which writes
		/// the same field.
		/// </summary>
		public MehrkostenPrint(int ta1, int jjjj, int jjjjmm, int apoIK, int kassenIK, int kostentraeger, string abgabeDatum, string ausstellungsDatum, int packungen, long pzn, int betragInCent, string monat, string artikelName, string form, string menge, string einheit) {
			Ta1 = ta1;
			this.jjjj = jjjj;
			this.jjjjmm = jjjjmm;
			this.apoIK = apoIK;
			this.kassenIK = kassenIK;
			this.kostentraeger = kostentraeger;
			this.abgabeDatum = abgabeDatum;
			this.ausstellungsDatum = ausstellungsDatum;
			this.packungen = packungen;
			this.pzn = pzn;
			this.betragInCent = betragInCent;
			this.monat = monat;
			this.artikelName = artikelName;
			this.form = form;
			this.menge = menge;
			this.einheit = einheit;
		}

		/// <summary>
		/// Only Ta1 and jjjjmm decide equality and the hash. Two entries with one ta1 in one month
		/// therefore collapse into one in a set or as dictionary keys, even when their pzn or
		/// amount differ.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj is MehrkostenPrint b) {
				return (Ta1 == b.Ta1 && jjjjmm == b.jjjjmm);
			} else {
				return false;
			}
		}

		public override int GetHashCode() {
			var hashCode = -1343801556;
			hashCode = hashCode * -1521134295 + Ta1.GetHashCode();
			hashCode = hashCode * -1521134295 + jjjjmm.GetHashCode();
			return hashCode;
		}

		public override string ToString() {
			return "MehrkostenPrint [ta1=" + Ta1 + ", jjjj=" + jjjj + ", jjjjmm=" + jjjjmm + ", apoIK=" + apoIK + ", kassenIK=" + kassenIK + ", kostentraeger=" + kostentraeger + ", abgabeDatum=" + abgabeDatum + ", ausstellungsDatum=" + ausstellungsDatum + ", packungen=" + Packungen + ", pzn=" + pzn + ", betragInCent=" + betragInCent + ", monat=" + monat + ", artikelName=" + artikelName + ", form=" + form + ", menge=" + menge + ", einheit=" + einheit + "]";
		}
	}
}
