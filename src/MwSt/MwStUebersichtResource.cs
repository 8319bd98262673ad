/*
 * Turns a list of VAT overview groups into one DataTable per group and lets callers fetch a table
 * by the group's label. The constructor builds every table at once. Each group gets a table with a
 * fixed column set, its detail rows are copied in with cent amounts converted to euro, and the
 * table is stored in a dictionary under the label. Changes made to the DTOs later do not reach the
 * tables.
 */
using De.BradeFen.CommonLib.Objects.MwSt.DTOs;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.MwSt
{
    public class MwStUebersichtResource
    {
        private List<MwstUebersichtDTO> listOfMwstUebersichtDTO;
        /// <summary>
        /// Maps each bezeichnung to its filled table and is written only during construction.
        /// </summary>
        private Dictionary<string, System.Data.DataTable> dicOfDataTables = new Dictionary<string, DataTable>();

        public MwStUebersichtResource(List<MwstUebersichtDTO> listOfMwstUebersichtDTO)

        {
            this.listOfMwstUebersichtDTO = listOfMwstUebersichtDTO;
            // A null list makes the foreach in GenerateDataTables throw a NullReferenceException.
            GenerateDataTables();
        }

        private void GenerateDataTables()
        {
            foreach (MwstUebersichtDTO mwstUebersicht in listOfMwstUebersichtDTO)
            {
                System.Data.DataTable dtMwst = CreateAndDefineDataTable(mwstUebersicht.bezeichnung);
                // Each group must carry a non-null detail list; otherwise the foreach in
                // FillDataTable throws.
                FillDataTable(dtMwst, mwstUebersicht.listOfMwstDetailDataDTO);
                // Dictionary.Add throws ArgumentException when two groups share a bezeichnung and
                // ArgumentNullException when it is null, which ends construction at that group.
                dicOfDataTables.Add(mwstUebersicht.bezeichnung, dtMwst);
            }
        }

        private void FillDataTable(System.Data.DataTable dt, List<MwstDetailDataDTO> listOfMwstDetailDataDTO)
        {
            foreach (MwstDetailDataDTO detailData in listOfMwstDetailDataDTO)
            {
                DataRow dr = dt.NewRow();
                // A PZN of 0 is stored as DBNull, so the cell stays empty instead of showing 0.
                if (detailData.pzn == 0L)
                {
                    dr["PZN"] = System.DBNull.Value;
                }
                else
                {
                    dr["PZN"] = detailData.pzn;
                }
                dr["Artikelname"] = detailData.artikelName;
                dr["Form"] = detailData.form;
                dr["Menge"] = detailData.menge;
                dr["Packungsgroesse"] = detailData.packungsgroesse;
                dr["Verordnungen"] = detailData.verordnungen;
                dr["Packungen"] = detailData.packungen;
                // The amount columns receive euro decimals from the DTO getters to match their
                // Decimal type; for example, zuzahlungInCent 500 becomes 5.
                dr["Zuzahlung"] = detailData.GetZuzahlungInEuro();
                dr["Taxe"] = detailData.GetTaxeInEuro();
                dr["BerechneteTaxe"] = detailData.GetBerechneteTaxeInEuro();
                dr["Apothekenrabatt"] = detailData.GetApothekenrabattInEuro();
                dr["HerstellerNr"] = detailData.herstellerNr;
                dr["HerstellerName"] = detailData.herstellerName;
                dr["HerstellerStrasse"] = detailData.herstellerStrasse;
                dr["HerstellerPlz"] = detailData.herstellerPlz;
                dr["HerstellerOrt"] = detailData.herstellerOrt;
                dt.Rows.Add(dr);
            }
        }

        /// <summary>
        /// These column names must match the indexer strings in FillDataTable exactly, because a
        /// name that differs makes the row indexer throw ArgumentException. The table takes the
        /// group label as its name.
        /// </summary>
        private System.Data.DataTable CreateAndDefineDataTable(string bezeichnung)
        {
            return new System.Data.DataTable(bezeichnung)
            {
                Columns = {
                    { "PZN", System.Type.GetType("System.Int64") },
                    { "Artikelname", System.Type.GetType("System.String") },
                    { "Form", System.Type.GetType("System.String") },
                    { "Menge", System.Type.GetType("System.String") },
                    { "Packungsgroesse", System.Type.GetType("System.String") },
                    { "Verordnungen", System.Type.GetType("System.Int32") },
                    { "Packungen", System.Type.GetType("System.Int32") },
                    { "Zuzahlung", System.Type.GetType("System.Decimal") },
                    { "Taxe", System.Type.GetType("System.Decimal") },
                    { "BerechneteTaxe", System.Type.GetType("System.Decimal") },
                    { "Apothekenrabatt", System.Type.GetType("System.Decimal") },
                    { "HerstellerNr", System.Type.GetType("System.Int32") },
                    { "HerstellerName", System.Type.GetType("System.String") },
                    { "HerstellerStrasse", System.Type.GetType("System.String") },
                    { "HerstellerPlz", System.Type.GetType("System.String") },
                    { "HerstellerOrt", System.Type.GetType("System.String") }
                }
            };
        }

        /// <summary>
        /// Returns the table built for the label, or null when no group had that label; TryGetValue
        /// throws ArgumentNullException for a null label. Every call returns the same instance, so
        /// a caller's edits are seen by later callers.
        /// </summary>
        public System.Data.DataTable GetDataTableForMwStBez(string bezeichnung)
        {
            System.Data.DataTable dt = null;
            dicOfDataTables.TryGetValue(bezeichnung, out dt);
            return dt;
        }
    }
}
