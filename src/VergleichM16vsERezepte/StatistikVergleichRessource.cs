/*
 * Turns a list of StatistikDTO entries into a DataTable for a grid and two chart series lists, one
 * for counts and one for euro amounts. The constructor works in a fixed order. It sorts the input
 * by jjmm, highest first, and records the range. It then defines the table columns and fills the
 * table and both chart lists in one pass. The table keeps the descending order, while both chart
 * lists end up ascending because each point is inserted at the front.
 */
using De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.Entities;
using De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte
{
    public class StatistikVergleichRessource
    {

        /// <summary>
        /// The column names defined in DefiniereTabellenStrukturenStatistik must match the string
        /// keys used in FillDataTableStatistik exactly.
        /// </summary>
        public System.Data.DataTable StatistikDataTable { get; set; }
        public System.Data.DataTable HochpreisDataTable { get; set; }

        /// <summary>
        /// A private sorted copy, highest jjmm first. The caller's list keeps its original order.
        /// </summary>
        private List<StatistikDTO> listOfStatistikDTOs;

        /// <summary>
        /// Set once from the lowest and highest jjmm of the input. Changing them later through the
        /// setters does not affect the table or charts already built.
        /// </summary>
        public int VonJJMM { get; set; }
        public int BisJJMM { get; set; }

        public List<AnzahlChartSerie> ListOfAnzahlChartSerie { get; set; }

        public List<TaxeChartSeries> ListOfTaxeChartSerie { get; set; }

        public StatistikVergleichRessource(List<StatistikDTO> listOfStatistikDTOs)
        {
            // For example, input jjmm 2302, 2301, 2303 becomes 2303, 2302, 2301. A null list
            // throws ArgumentNullException here.
            this.listOfStatistikDTOs = listOfStatistikDTOs.OrderByDescending(dto => dto.jjmm).ToList();
            // Max and Min throw InvalidOperationException on an empty list, so at least one
            // StatistikDTO is required. With a single element, VonJJMM equals BisJJMM.
            this.BisJJMM = this.listOfStatistikDTOs.Max(dto => dto.jjmm);
            this.VonJJMM = this.listOfStatistikDTOs.Min(dto => dto.jjmm);

            // The columns must exist before filling, because FillDataTableStatistik calls NewRow
            // and writes by column name. Swapping these two calls would hit a null table.
            DefiniereTabellenStrukturenStatistik();

            FillDataTableStatistik();
        }


        private void DefiniereTabellenStrukturenStatistik()
        {
            this.StatistikDataTable = new DataTable("VergleichsstatistikM16vsERezepte");

            // Type.GetType with these full names resolves to int, string and decimal. Counts are
            // Int32, while amounts and percentages are Decimal.
            this.StatistikDataTable.Columns.Add("JJMM", Type.GetType("System.Int32"));
            this.StatistikDataTable.Columns.Add("Zeitraum", Type.GetType("System.String"));

            this.StatistikDataTable.Columns.Add("AnzahlGesamt", Type.GetType("System.Int32"));
            // Each measure gets a Vorjahr percentage column, and every measure except Gesamt also
            // gets an AnGesamt share column. The values are copied from the DTO, not computed
            // here.
            this.StatistikDataTable.Columns.Add("ProzAnzahlGesamtVorjahr", Type.GetType("System.Decimal"));

            this.StatistikDataTable.Columns.Add("TaxeGesamt", Type.GetType("System.Decimal"));
            this.StatistikDataTable.Columns.Add("ProzTaxeGesamtVorjahr", Type.GetType("System.Decimal"));

            this.StatistikDataTable.Columns.Add("AnzahlM16", Type.GetType("System.Int32"));
            this.StatistikDataTable.Columns.Add("ProzAnzahlM16Vorjahr", Type.GetType("System.Decimal"));
            this.StatistikDataTable.Columns.Add("ProzAnzahlM16AnGesamt", Type.GetType("System.Decimal"));

            this.StatistikDataTable.Columns.Add("AnzahlERezepte", Type.GetType("System.Int32"));
            this.StatistikDataTable.Columns.Add("ProzAnzahlERezepteVorjahr", Type.GetType("System.Decimal"));
            this.StatistikDataTable.Columns.Add("ProzAnzahlERezepteAnGesamt", Type.GetType("System.Decimal"));

            this.StatistikDataTable.Columns.Add("TaxeM16", Type.GetType("System.Decimal"));
            this.StatistikDataTable.Columns.Add("ProzTaxeM16Vorjahr", Type.GetType("System.Decimal"));
            this.StatistikDataTable.Columns.Add("ProzTaxeM16AnGesamt", Type.GetType("System.Decimal"));

            this.StatistikDataTable.Columns.Add("TaxeERezepte", Type.GetType("System.Decimal"));
            this.StatistikDataTable.Columns.Add("ProzTaxeERezepteVorjahr", Type.GetType("System.Decimal"));
            this.StatistikDataTable.Columns.Add("ProzTaxeERezepteAnGesamt", Type.GetType("System.Decimal"));

            this.StatistikDataTable.Columns.Add("AnzahlHochpreiser", Type.GetType("System.Int32"));
            this.StatistikDataTable.Columns.Add("ProzAnzahlHochpreiserVorjahr", Type.GetType("System.Decimal"));
            this.StatistikDataTable.Columns.Add("ProzAnzahlHochpreiserAnGesamt", Type.GetType("System.Decimal"));

            this.StatistikDataTable.Columns.Add("TaxeHochpreiser", Type.GetType("System.Decimal"));
            this.StatistikDataTable.Columns.Add("ProzTaxeHochpreiserVorjahr", Type.GetType("System.Decimal"));
            this.StatistikDataTable.Columns.Add("ProzTaxeHochpreiserAnGesamt", Type.GetType("System.Decimal"));
        }

        private void FillDataTableStatistik()
        {
            this.ListOfAnzahlChartSerie = new List<AnzahlChartSerie>();
            this.ListOfTaxeChartSerie = new List<TaxeChartSeries>();

            foreach (StatistikDTO dto in this.listOfStatistikDTOs)
            {

                // The label is logged before each of the three outputs is built, so the last
                // logged step shows where a DTO failed.
                Log.getInstance().info(this, "Anzahl Zeitraum: " + dto.zeitraum);
                AnzahlChartSerie anzchartserie = new AnzahlChartSerie();
                anzchartserie.Zeitraum = dto.zeitraum;
                anzchartserie.Papierrezepte = dto.anzahlM16;
                anzchartserie.ERezepte = dto.anzahlERezepte;
                anzchartserie.Hochpreiser = dto.anzahlHochpreiser;
                anzchartserie.Gesamt = dto.anzahlGesamt;
                // Inserting at index 0 while walking the descending list reverses it. For example,
                // 2303, 2302, 2301 ends up as 2301, 2302, 2303.
                this.ListOfAnzahlChartSerie.Insert(0, anzchartserie);

                Log.getInstance().info(this, "Taxe Zeitraum: " + dto.zeitraum);
                TaxeChartSeries taxecharserie = new TaxeChartSeries();
                taxecharserie.Zeitraum = dto.zeitraum;
                taxecharserie.Papierrezepte = dto.taxeM16InEuro;
                taxecharserie.ERezepte = dto.taxeERezeptInEuro;
                taxecharserie.Hochpreiser = dto.taxeHochpreiserInEuro;
                taxecharserie.Gesamt = dto.taxeGesamtInEuro;
                this.ListOfTaxeChartSerie.Insert(0, taxecharserie);

                Log.getInstance().info(this, "Grid Zeitraum: " + dto.zeitraum);
                // NewRow only creates a row with the table's schema. The row stays outside the
                // table until Rows.Add below.
                DataRow row = this.StatistikDataTable.NewRow();
                row["JJMM"] = dto.jjmm;
                row["Zeitraum"] = dto.zeitraum;
                row["AnzahlGesamt"] = dto.anzahlGesamt;
                // Using a column name not defined above would make this indexer throw
                // ArgumentException.
                row["ProzAnzahlGesamtVorjahr"] = dto.prozentAnzahlGesamtVorjahr;
                row["TaxeGesamt"] = dto.taxeGesamtInEuro;
                row["ProzTaxeGesamtVorjahr"] = dto.prozentTaxeGesamtVorjahr;

                row["AnzahlM16"] = dto.anzahlM16;
                row["ProzAnzahlM16Vorjahr"] = dto.prozentAnzahlM16Vorjahr;
                row["ProzAnzahlM16AnGesamt"] = dto.prozentAnzahlM16AnGesamt;

                row["AnzahlERezepte"] = dto.anzahlERezepte;
                row["ProzAnzahlERezepteVorjahr"] = dto.prozentAnzahlERezepteVorjahr;
                row["ProzAnzahlERezepteAnGesamt"] = dto.prozentAnzahlERezepteAnGesamt;

                row["TaxeM16"] = dto.taxeM16InEuro;
                row["ProzTaxeM16Vorjahr"] = dto.prozentTaxeM16Vorjahr;
                row["ProzTaxeM16AnGesamt"] = dto.prozentTaxeM16AnGesamt;

                row["TaxeERezepte"] = dto.taxeERezeptInEuro;
                row["ProzTaxeERezepteVorjahr"] = dto.prozentTaxeERezepteVorjahr;
                row["ProzTaxeERezepteAnGesamt"] = dto.prozentTaxeERezepteAnGesamt;

                row["AnzahlHochpreiser"] = dto.anzahlHochpreiser;
                row["ProzAnzahlHochpreiserVorjahr"] = dto.prozentAnzahlHochpreiserVorjahr;
                row["ProzAnzahlHochpreiserAnGesamt"] = dto.prozentAnzahlHochpreiserAnGesamt;

                row["TaxeHochpreiser"] = dto.taxeHochpreiserInEuro;
                row["ProzTaxeHochpreiserVorjahr"] = dto.prozentTaxeHochpreiserVorjahr;
                row["ProzTaxeHochpreiserAnGesamt"] = dto.prozentTaxeHochpreiserAnGesamt;

                // Rows.Add appends, so the grid keeps the descending jjmm order of the sorted
                // list.
                this.StatistikDataTable.Rows.Add(row);
            }
        }
    }
}
