/*
 * Collects the lists that an import analysis yields, one per record kind, and each starts empty so
 * callers can add to it at once. The billing month is read from the first Mandant only. hasData
 * needs Mandanten, Kassen rows and PZN rows all present, and isDemo scans every Mandant for a
 * small set of fixed IK values.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ImportAnalyse {
	public class ImportAnalyseResult {
		private List<Mandant> listOfMandanten = new List<Mandant>();
		private List<ImportKassenDaten> listOfImportKassenDaten = new List<ImportKassenDaten>();
		private List<ImportPznDaten> listOfImportPznDaten = new List<ImportPznDaten>();
		private List<PznAustausch> listOfPznAustausch = new List<PznAustausch>();
		private List<ImportKriterien> listOfKriterien = new List<ImportKriterien>();

		public List<Mandant> ListOfMandanten {
			get => listOfMandanten; 
			set => listOfMandanten = value; 
		}
		public List<ImportKassenDaten> ListOfImportKassenDaten {
			get => listOfImportKassenDaten; 
			set => listOfImportKassenDaten = value; 
		}
		public List<ImportPznDaten> ListOfImportPznDaten {
			get => listOfImportPznDaten; 
			set => listOfImportPznDaten = value; 
		}
		public List<PznAustausch> ListOfPznAustausch {
			get => listOfPznAustausch; 
			set => listOfPznAustausch = value;
		}
		public List<ImportKriterien> ListOfKriterien {
			get => listOfKriterien; 
			set => listOfKriterien = value; 
		}

		/// <summary>
		/// Turns the first Mandant's jjmm into a four-digit-year month by adding 200000, so jjmm
		/// 2403 gives 202403. With no Mandant it returns 0 rather than indexing an empty list.
		/// </summary>
		public int getAbrechnungsmonatAsJJJJMM() {
			if (listOfMandanten.Count == 0) {
				return 0;
			}
			return listOfMandanten[0].jjmm + 200000;
		}

		public int getAbrechnungsmonatAsJJMM() {
			if (listOfMandanten.Count == 0) {
				return 0;
			}
			return listOfMandanten[0].jjmm;
		}

		/// <summary>
		/// Kriterien and PznAustausch are not required, and an empty Kassen or PZN list alone makes
		/// this false.
		/// </summary>
		public bool hasData() {
			return listOfMandanten.Count > 0 &&
					 listOfImportKassenDaten.Count > 0 &&
					 listOfImportPznDaten.Count > 0;
		}

		/// <summary>
		/// Returns true as soon as any Mandant carries one of four fixed apothekenIK values; an
		/// empty Mandant list gives false.
		/// </summary>
		public bool isDemo() {
			foreach (Mandant mandant in listOfMandanten) {
				if (mandant.apothekenIK == 303100245 ||
					(mandant.apothekenIK == 301234561
					|| mandant.apothekenIK == 301234562
					|| mandant.apothekenIK == 301234563)) {
					return true;
				}
			}
			return false;
		}
	}
}
