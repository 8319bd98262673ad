/*
 * Turns a MedCheckResult into DataTables and lookups. It builds one table with a row per
 * Versichertendaten, enriched with customer details, one medication table per versichertenNr, and
 * lists of ImageAccess grouped by versichertenNr plus pzn. Everything is built once in the
 * constructor, tables first and image lookups second, and nothing is rebuilt later, so the result
 * must be fully filled before it is passed in. Callers then read DataTableVersicherten and fetch
 * per-person tables and image lists by key.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.MedCheck {
	public class MedCheckResource {
		private MedCheckResult medCheckResult;
		public DataTable DataTableVersicherten { get; set; }
		private Dictionary<string, DataTable> dicMedKumuDataTables = new Dictionary<string, DataTable>();
		private Dictionary<string, List<ImageAccess>> dicVersichertenPZNListOfImageAccess = new Dictionary<string, List<ImageAccess>>();

		/// <summary>
		/// ListOfVersichertendaten, ListOfMedikamentdatenKumuliert and ListOfImageAccess are
		/// iterated without null checks, so each must be set, even if empty, or construction
		/// throws.
		/// </summary>
		public MedCheckResource(MedCheckResult medCheckResult) {
			this.medCheckResult = medCheckResult;
			generateDataTables();
			generateImageAccessInfos();
		}

		private void generateDataTables() {
			generateVerichertenDataTable();
			generiereMedikamentDataTables();
		}

		private void generateVerichertenDataTable() {
			defineDataTableVersichertenKumuliert();
			foreach (Versichertendaten data in medCheckResult.ListOfVersichertendaten) {
				addVersichertenDataToDataTable(data);
			}
		}

		private void defineDataTableVersichertenKumuliert() {
			DataTableVersicherten = new DataTable("VersicherteKumuliert");
			DataTableVersicherten.Columns.Add("VersNr", typeof(string)); // data.versichertenNr
			DataTableVersicherten.Columns.Add("KassenIK", typeof(int)); // verssausweis
			DataTableVersicherten.Columns.Add("Packungen", typeof(int)); // data.packungen
			DataTableVersicherten.Columns.Add("Taxe", typeof(double)); // data.taxeInEuro
			DataTableVersicherten.Columns.Add("Vorname", typeof(string)); // kunden
			DataTableVersicherten.Columns.Add("Nachname", typeof(string)); // kunden
			DataTableVersicherten.Columns.Add("Strasse", typeof(string)); // kunden
			DataTableVersicherten.Columns.Add("Plz", typeof(string)); // kunden
			DataTableVersicherten.Columns.Add("Ort", typeof(string)); // kunden
			DataTableVersicherten.Columns.Add("Geburtstag", typeof(DateTime)); // kunden
			DataTableVersicherten.Columns.Add("KundenNr", typeof(int)); // verssausweis & kunden
		}

		/// <summary>
		/// VersNr, Packungen and Taxe are written before any lookup, so they are filled even when
		/// no customer is found. Every path adds the row exactly once.
		/// </summary>
		private void addVersichertenDataToDataTable(Versichertendaten data) {
			DataRow row = DataTableVersicherten.NewRow();
			row["VersNr"] = data.versichertenNr;
			row["Packungen"] = data.packungen;
			row["Taxe"] = data.taxeInEuro;
			// The KassenIK column is filled from this lookup, not from
			// Versichertendaten.KassenIKVersausweis. A null record here, or a null customer for
			// its KundenNr, leaves the personal columns blank through setVersichertendatenLeer.
			VersichertenNr verssausweis = VersichertenNr.GetAktuellstenVersichertenNrDatensatzFor(data.versichertenNr);
			if (verssausweis == null) {
				setVersichertendatenLeer(row);
				DataTableVersicherten.Rows.Add(row);
				return;
			}
			Kunden kunde = Kunden.getKundenForNr(verssausweis.KundenNr);
			if (kunde == null) {
				setVersichertendatenLeer(row);
				DataTableVersicherten.Rows.Add(row);
				return;
			}
			row["KassenIK"] = verssausweis.KassenIK;
			row["Vorname"] = kunde.Vorname;
			row["Nachname"] = kunde.Nachname;
			row["Strasse"] = kunde.Strasse;
			row["Plz"] = kunde.Plz;
			row["Ort"] = kunde.Ort;
			row["Geburtstag"] = kunde.Geburtstag;
			row["KundenNr"] = kunde.KundenNr;
			DataTableVersicherten.Rows.Add(row);
		}

		/// <summary>
		/// Text columns get empty strings, while the int and DateTime columns get DBNull, because
		/// those typed columns cannot hold an empty string.
		/// </summary>
		private static void setVersichertendatenLeer(DataRow row) {
			row["KassenIK"] = DBNull.Value;
			row["Vorname"] = "";
			row["Nachname"] = "";
			row["Strasse"] = "";
			row["Plz"] = "";
			row["Ort"] = "";
			row["Geburtstag"] = DBNull.Value;
			row["KundenNr"] = DBNull.Value;
		}

		private void generiereMedikamentDataTables() {
			foreach (MedikamentdatenKumuliert m in medCheckResult.ListOfMedikamentdatenKumuliert) {
				DataTable dt = null;
				string versNr = m.versichertenNr;
				// A versichertenNr seen for the first time creates a table named after it, and
				// later records with the same number are appended to that table, so each person
				// gets one table in input order. The number must not be null, since Dictionary
				// rejects null keys.
				if (dicMedKumuDataTables.TryGetValue(versNr, out dt)) {
					addMedikamentDataToDataTable(m, dt);
				} else {
					dt = defineDataTableMedikamenteKumuliert(versNr);
					addMedikamentDataToDataTable(m, dt);
					dicMedKumuDataTables.Add(versNr, dt);
				}
			}
		}
		private DataTable defineDataTableMedikamenteKumuliert(string versNr) {
			DataTable dt = new DataTable("MedikamenteKumuliert-" + versNr);
			dt.Columns.Add("PZN", typeof(long));
			dt.Columns.Add("Artikel", typeof(string));
			dt.Columns.Add("Form", typeof(string));
			dt.Columns.Add("Menge", typeof(string));
			dt.Columns.Add("Packungen", typeof(int));
			dt.Columns.Add("Taxe", typeof(double));
			return dt;
		}

		private void addMedikamentDataToDataTable(MedikamentdatenKumuliert data, DataTable dt) {
			DataRow row = dt.NewRow();
			row["PZN"] = data.pzn;
			row["Artikel"] = data.artikelName;
			row["Form"] = data.form;
			// Joins menge and einheit with a space and trims the result, so "100" and "ml" give
			// "100 ml", while a null einheit leaves just "100".
			row["Menge"] = (data.menge + " " + data.einheit).Trim();
			row["Packungen"] = data.packungen;
			row["Taxe"] = data.taxeInEuro;
			dt.Rows.Add(row);
		}

		/// <summary>
		/// Returns null, not an empty table, for a versichertenNr that has no medication records.
		/// </summary>
		public DataTable getKumulierteMedikamentenDataTableForVersNr(string versNr) {
			DataTable dt = null;
			dicMedKumuDataTables.TryGetValue(versNr, out dt);
			return dt;
		}

		private void generateImageAccessInfos() {
			foreach (ImageAccess ia in medCheckResult.ListOfImageAccess) {
				// The key is versichertenNr followed by the decimal digits of pzn, so "A123" and
				// 4567 give "A1234567". Records that share a key stay in input order in one list.
				string key = ia.versichertenNr + ia.pzn;
				List<ImageAccess> listOfImageAccess = null;
				if (dicVersichertenPZNListOfImageAccess.TryGetValue(key, out listOfImageAccess)) {
					listOfImageAccess.Add(ia);
				} else {
					listOfImageAccess = new List<ImageAccess>();
					listOfImageAccess.Add(ia);
					dicVersichertenPZNListOfImageAccess.Add(key, listOfImageAccess);
				}
			}
		}

		/// <summary>
		/// pzn arrives as text and is appended as given, so it must match what long.ToString
		/// writes, without leading zeros. An unknown key yields a new empty list, while a match
		/// returns the stored list itself, so changes made to it persist.
		/// </summary>
		public List<ImageAccess> GetListOfImageAccess(string versichertenNr, string pzn) {
			string key = versichertenNr + pzn;
			List<ImageAccess> listOfImageAccess = null;
			if (dicVersichertenPZNListOfImageAccess.TryGetValue(key, out listOfImageAccess)) {
				return listOfImageAccess;
			} else {
				return new List<ImageAccess>();
			}
		}
	}
}
