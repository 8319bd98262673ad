/*
 * Wraps a list of MehrkostenPrint entries and, in the constructor, converts them into a DataTable
 * named Mehrkosten with one row per entry, in list order. Amounts go in as euros and both dates as
 * parsed DateTime values. The table is built only once, so later changes to the list do not reach
 * it unless Dt is replaced.
 */
using De.BradeFen.CommonLib.Objects.Mehrkosten;
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.Mehrkosten {
	public class MehrkostenResource {
		private List<MehrkostenPrint> listOfMehrkostenPrint;
		private DataTable dt;

		public DataTable Dt { get => dt; set => dt = value; }

		/// <summary>
		/// The list must not be null, because generateDataTable iterates it directly. The same list
		/// object is kept and returned by getListOfMehrkostenPrint.
		/// </summary>
		public MehrkostenResource(List<MehrkostenPrint> listOfMehrkostenPrint) {
			this.listOfMehrkostenPrint = listOfMehrkostenPrint;
			generateDataTable();
		}

		public List<MehrkostenPrint> getListOfMehrkostenPrint() {
			return listOfMehrkostenPrint;
		}

		private void defineDataTable() {
			Dt = new DataTable("Mehrkosten");
			Dt.Columns.Add("Monat", typeof(string));
			Dt.Columns.Add("JJJJMM", typeof(int));
			Dt.Columns.Add("Jahr", typeof(int));
			Dt.Columns.Add("TA1", typeof(int));
			Dt.Columns.Add("ApoIK", typeof(int));
			Dt.Columns.Add("KassenIK", typeof(int));
			Dt.Columns.Add("KostentraegerIK", typeof(int));
			Dt.Columns.Add("PZN", typeof(long));
			Dt.Columns.Add("Packungen", typeof(int));
			Dt.Columns.Add("BetragInEuro", typeof(double));
			Dt.Columns.Add("Abgabedatum", typeof(DateTime));
			Dt.Columns.Add("Ausstellungsdatum", typeof(DateTime));
			Dt.Columns.Add("Artikelname", typeof(string));
			Dt.Columns.Add("Form", typeof(string));
			Dt.Columns.Add("Menge", typeof(string));
			Dt.Columns.Add("Einheit", typeof(string));
		}

		private void generateDataTable() {
			defineDataTable();
			foreach (MehrkostenPrint mp in listOfMehrkostenPrint) {
				add(mp);
			}
		}

		/// <summary>
		/// An entry whose abgabeDatum or ausstellungsDatum cannot be parsed throws here and ends
		/// construction. A null date string becomes DateTime.MinValue rather than DBNull, and Menge
		/// and Einheit stay in separate columns.
		/// </summary>
		private void add(MehrkostenPrint mp) {
			DataRow row = Dt.NewRow();
			row["Monat"] = mp.monat;
			row["JJJJMM"] = mp.jjjjmm;
			row["Jahr"] = mp.jjjj;
			row["TA1"] = mp.ta1;
			row["ApoIK"] = mp.apoIK;
			row["KassenIK"] = mp.kassenIK;
			row["KostentraegerIK"] = mp.kostentraeger;
			row["PZN"] = mp.pzn;
			row["Packungen"] = mp.packungen;
			row["BetragInEuro"] = mp.BetragInEuro;
			row["Artikelname"] = mp.artikelName;
			row["Form"] = mp.form;
			row["Menge"] = mp.menge;
			row["Einheit"] = mp.einheit;
			row["Abgabedatum"] = mp.AbgabeDatumAsDateTime;
			row["Ausstellungsdatum"] = mp.AusstellungsDatumAsDateTime;
			Dt.Rows.Add(row);
		}
	}
}
