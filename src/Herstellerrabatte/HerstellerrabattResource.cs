/*
 * Builds every DataTable for a manufacturer rebate report in the constructor from one
 * ResultOfHerstellerrabattData. The kumuliert list fills five overview tables: one with every row
 * and one for each Positionskennzeichen. Zero amounts in those rows become DBNull. The
 * Betriebsstaetten list fills one summary table, and each of its rows also gets a detail table.
 * That detail table is stored in dicOfKeyDataTable under the row's
 * "betrstNr-typeOfRezept-typeOfAbwicklung" key, which callers pass to
 * GetDataTableForBetriebsstaettenDetailDatenByKey. Schemas have to exist before the fills, and
 * nothing rebuilds the tables after construction.
 */
using De.BradeFen.CommonLib.Objects.Herstellerrabatte.DTOs;
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.Herstellerrabatte
{
    public class HerstellerrabattResource
    {
        /// <summary>
        /// Plain string codes; the constructor filters with the Positionskennzeichen objects, whose
        /// Kz values are the same letters.
        /// </summary>
        public const string POSITIONSKENNZEICHEN_N_HERSTELLER_ZAHLT_AN_KASSE = "N";
        public const string POSITIONSKENNZEICHEN_J_APO_ZAHLT_AN_KASSE = "J";
        public const string POSITIONSKENNZEICHEN_A_HERSTELLER_ZAHLT_AN_APO = "A";
        public const string POSITIONSKENNZEICHEN_K_SELBSTABRECHNUNG = "K";

        /// <summary>
        /// Read only during construction; the tables built from it do not change when its lists are
        /// changed later.
        /// </summary>
        private ResultOfHerstellerrabattData resultOfHerstellerrabattData;

        public DataTable DataTableAlle { get; set; }
        public DataTable DataTablePositionskennzeichenN { get; set; }
        public DataTable DataTablePositionskennzeichenJ { get; set; }
        public DataTable DataTablePositionskennzeichenA { get; set; }
        public DataTable DataTablePositionskennzeichenK { get; set; }
        public DataTable DataTableBetriebsstaetten { get; set; }
        /// <summary>
        /// Filled during construction with one detail table per summary row, keyed by the text
        /// stored in that row's Key column.
        /// </summary>
        public Dictionary<string, DataTable> dicOfKeyDataTable = new Dictionary<string, DataTable>();


        public HerstellerrabattResource(ResultOfHerstellerrabattData resultOfHerstellerrabattData)
        {
            this.resultOfHerstellerrabattData = resultOfHerstellerrabattData;

            this.DataTableAlle = new DataTable("Alle");
            DataTablePositionskennzeichenN = new DataTable("Alle");
            DataTablePositionskennzeichenJ = new DataTable("PosKzJ");
            DataTablePositionskennzeichenA = new DataTable("PosKzA");
            DataTablePositionskennzeichenK = new DataTable("PosKzK");
            DataTableBetriebsstaetten = new DataTable("BetrSt");
            // Columns must exist before AddDataToUebersichtsTable runs, because its rows set cells
            // by column name and a missing column throws.
            DefineDataTableUebersicht(DataTableAlle);
            DefineDataTableUebersicht(DataTablePositionskennzeichenN);
            DefineDataTableUebersicht(DataTablePositionskennzeichenJ);
            DefineDataTableUebersicht(DataTablePositionskennzeichenA);
            DefineDataTableUebersicht(DataTablePositionskennzeichenK);

            DefineDataTableBetriebsstaetten(DataTableBetriebsstaetten);

            // A null code disables the filter, so this table takes every kumuliert row.
            AddDataToUebersichtsTable(DataTableAlle, null);
            AddDataToUebersichtsTable(DataTablePositionskennzeichenN, Positionskennzeichen.N_HERSTELLER_ZAHLT_AN_KASSE);
            AddDataToUebersichtsTable(DataTablePositionskennzeichenJ, Positionskennzeichen.J_APOTHEKE_ZAHLT_AN_KASSE);
            AddDataToUebersichtsTable(DataTablePositionskennzeichenA, Positionskennzeichen.A_HERSTELLER_ZAHLT_AN_APOTHEKE);
            AddDataToUebersichtsTable(DataTablePositionskennzeichenK, Positionskennzeichen.K_SELBSTABRECHNUNG);

            FillBetriebsstaettenDataTablesWithData();
        }

        private void DefineDataTableUebersicht(DataTable dt)
        {
            dt.Columns.Add("RowNr", System.Type.GetType("System.Int32"));
            dt.Columns.Add("HerstellerZeileNr", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Positionskennzeichen", System.Type.GetType("System.String"));
            dt.Columns.Add("HerstellerNr", System.Type.GetType("System.Int32"));
            dt.Columns.Add("GroupId", System.Type.GetType("System.Int32"));
            dt.Columns.Add("GroupText", System.Type.GetType("System.String"));
            dt.Columns.Add("Packungen", System.Type.GetType("System.Double"));
            dt.Columns.Add("OriginalRabattInEuro", System.Type.GetType("System.Double"));
            dt.Columns.Add("GenerikaRabattInEuro", System.Type.GetType("System.Double"));
            dt.Columns.Add("PreisMoratoriumRabattInEuro", System.Type.GetType("System.Double"));
            dt.Columns.Add("ImpfstoffRabattInEuro", System.Type.GetType("System.Double"));
            dt.Columns.Add("SummeRabatteInEuro", System.Type.GetType("System.Double"));
        }

        /// <summary>
        /// Copies the kumuliert rows into dt, either all of them or only those whose code matches,
        /// and writes DBNull for a zero manufacturer number and for zero amounts, so those cells
        /// show as empty instead of 0.
        /// </summary>
        private void AddDataToUebersichtsTable(DataTable dt, Positionskennzeichen positionskennzeichen)
        {
            foreach (HerstellerrabatteKumuliert hrk in resultOfHerstellerrabattData.listOfHerstellerrabattKumuliertReceived)
            {
                // The comparison is an exact, case-sensitive string match against Kz; a row whose
                // positionsKennzeichen is null throws here once a filter is set.
                if (positionskennzeichen == null || hrk.positionsKennzeichen.Equals(positionskennzeichen.Kz)) {
                    DataRow dr = dt.NewRow();
                    dr["RowNr"] = hrk.rowNr;
                    dr["HerstellerZeileNr"] = hrk.herstellerZeileNr;
                    dr["Positionskennzeichen"] = hrk.positionsKennzeichen;
                    // Manufacturer number 0 marks rows without a manufacturer and is stored as
                    // DBNull.
                    if (hrk.herstellerNr == 0)
                    {
                        dr["HerstellerNr"] = DBNull.Value;
                    } else 
                    { 
                        dr["HerstellerNr"] = hrk.herstellerNr;
                    }
                    dr["GroupId"] = hrk.groupId;
                    // Only group 3 gets "€" appended directly, with no space in between; other
                    // groups keep their text unchanged.
                    dr["GroupText"] = (hrk.groupId == 3) ? hrk.groupText + "€" : hrk.groupText;
                    dr["Packungen"] = hrk.packungen;
                    // The double is compared exactly with 0, so a rounding residue such as
                    // 0.0000001 is still stored as a value and not as DBNull; the same holds for
                    // the amounts below.
                    if (hrk.originalRabattInEuro == 0)
                    {
                        dr["OriginalRabattInEuro"] = DBNull.Value;
                    } else
                    {
                        dr["OriginalRabattInEuro"] = hrk.originalRabattInEuro;
                    }
                    if (hrk.generikaRabattInEuro == 0)
                    {
                        dr["GenerikaRabattInEuro"] = DBNull.Value;
                    } else
                    {
                        dr["GenerikaRabattInEuro"] = hrk.generikaRabattInEuro;
                    }
                    if (hrk.preismoratoriumInEuro == 0)
                    {
                        dr["PreisMoratoriumRabattInEuro"] = DBNull.Value;
                    } else
                    {
                        dr["PreisMoratoriumRabattInEuro"] = hrk.preismoratoriumInEuro;
                    }
                    if (hrk.impfstoffRabattInEuro == 0)
                    {
                        dr["ImpfstoffRabattInEuro"] = DBNull.Value;
                    } else
                    {
                        dr["ImpfstoffRabattInEuro"] = hrk.impfstoffRabattInEuro;
                    }
                    if (hrk.summeInEuro == 0)
                    {
                        dr["SummeRabatteInEuro"] = DBNull.Value;
                    }
                    else
                    {
                        dr["SummeRabatteInEuro"] = hrk.summeInEuro;
                    }
                    
                    dt.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Summary table with one row per Betriebsstaette combination; its Key column links each
        /// row to its detail table in dicOfKeyDataTable.
        /// </summary>
        private void DefineDataTableBetriebsstaetten(DataTable dataTableBetriebsstaetten)
        {
            dataTableBetriebsstaetten.Columns.Add("RowNr", System.Type.GetType("System.Int32"));
            dataTableBetriebsstaetten.Columns.Add("Key", System.Type.GetType("System.String"));
            dataTableBetriebsstaetten.Columns.Add("BetrStNr", System.Type.GetType("System.String"));
            dataTableBetriebsstaetten.Columns.Add("BetrStName", System.Type.GetType("System.String"));
            dataTableBetriebsstaetten.Columns.Add("TypeOfRezept", System.Type.GetType("System.String"));
            dataTableBetriebsstaetten.Columns.Add("TypeOfAbwicklung", System.Type.GetType("System.String"));
            dataTableBetriebsstaetten.Columns.Add("Rezeptanzahl", System.Type.GetType("System.Int32"));
            dataTableBetriebsstaetten.Columns.Add("Packungen", System.Type.GetType("System.Decimal"));
            dataTableBetriebsstaetten.Columns.Add("GesamtBrutto", System.Type.GetType("System.Decimal"));
            dataTableBetriebsstaetten.Columns.Add("Zuzahlung", System.Type.GetType("System.Decimal"));
            dataTableBetriebsstaetten.Columns.Add("OriginalRabatt", System.Type.GetType("System.Decimal"));
            dataTableBetriebsstaetten.Columns.Add("GenerikaRabatt", System.Type.GetType("System.Decimal"));
            dataTableBetriebsstaetten.Columns.Add("PreisMoratoriumRabatt", System.Type.GetType("System.Decimal"));
            dataTableBetriebsstaetten.Columns.Add("ImpfstoffRabatt", System.Type.GetType("System.Decimal"));
            dataTableBetriebsstaetten.Columns.Add("Aporabatt", System.Type.GetType("System.Decimal"));
            dataTableBetriebsstaetten.Columns.Add("GesamtHerstellerrabatt", System.Type.GetType("System.Decimal"));
        }

        /// <summary>
        /// Detail layout: house number has no column of its own and is merged into Strasse, and
        /// einheit is merged into Menge.
        /// </summary>
        private void DefineDataTableBetriebsstaettenDetails(DataTable dtDetails)
        {
            dtDetails.Columns.Add("RowNr", System.Type.GetType("System.Int32"));
            dtDetails.Columns.Add("HerstellerNr", System.Type.GetType("System.Int32"));
            dtDetails.Columns.Add("HerstellerName", System.Type.GetType("System.String"));
            dtDetails.Columns.Add("Strasse", System.Type.GetType("System.String"));
            dtDetails.Columns.Add("Plz", System.Type.GetType("System.String"));
            dtDetails.Columns.Add("Ort", System.Type.GetType("System.String"));
            dtDetails.Columns.Add("PZN", System.Type.GetType("System.Int64"));
            dtDetails.Columns.Add("Artikelname", System.Type.GetType("System.String"));
            dtDetails.Columns.Add("Form", System.Type.GetType("System.String"));
            dtDetails.Columns.Add("Menge", System.Type.GetType("System.String"));
            dtDetails.Columns.Add("Herstellerabgabepreis", System.Type.GetType("System.Decimal"));
            dtDetails.Columns.Add("Rezeptanzahl", System.Type.GetType("System.Int32"));
            dtDetails.Columns.Add("Packungen", System.Type.GetType("System.Decimal"));
            dtDetails.Columns.Add("GesamtBrutto", System.Type.GetType("System.Decimal"));
            dtDetails.Columns.Add("Zuzahlung", System.Type.GetType("System.Decimal"));
            dtDetails.Columns.Add("OriginalRabatt", System.Type.GetType("System.Decimal"));
            dtDetails.Columns.Add("GenerikaRabatt", System.Type.GetType("System.Decimal"));
            dtDetails.Columns.Add("PreisMoratoriumRabatt", System.Type.GetType("System.Decimal"));
            dtDetails.Columns.Add("ImpfstoffRabatt", System.Type.GetType("System.Decimal"));
            dtDetails.Columns.Add("Aporabatt", System.Type.GetType("System.Decimal"));
            dtDetails.Columns.Add("GesamtHerstellerrabatt", System.Type.GetType("System.Decimal"));
        }

        /// <summary>
        /// For each summary row, adds a line to DataTableBetriebsstaetten and then builds that
        /// row's detail table under the same key.
        /// </summary>
        private void FillBetriebsstaettenDataTablesWithData()
        {
            // Pre-incremented when written, so RowNr starts at 1 and continues across the whole
            // list.
            int rowNr = 0;
            foreach (HerstellerrabattNachBetrStKumulDTO hrnbsk in resultOfHerstellerrabattData.listOfHerstellerrabattNachBetriebsstaettenReceived)
            {
                // With betrstNr "B1", typeOfRezept "T" and typeOfAbwicklung "A" the key is
                // "B1-T-A"; two summaries that produce the same text make the later dictionary Add
                // throw.
                string key = $"{hrnbsk.betrstNr}-{hrnbsk.typeOfRezept}-{hrnbsk.typeOfAbwicklung}";
                DataRow drBetr = DataTableBetriebsstaetten.NewRow();
                drBetr["RowNr"] = ++rowNr;
                drBetr["Key"] = key;
                drBetr["BetrStNr"] = hrnbsk.betrstNr;
                // A number with no Betriebsstaette found leaves the name empty instead of failing
                // the row.
                Betriebsstaetten oTempBetrSt = Betriebsstaetten.getBetriebsstaettenForNr(hrnbsk.betrstNr);
                drBetr["BetrStName"] = (oTempBetrSt != null) ? oTempBetrSt.Bezeichnung : "";
                drBetr["TypeOfRezept"] = hrnbsk.typeOfRezept;
                drBetr["TypeOfAbwicklung"] = hrnbsk.typeOfAbwicklung;
                drBetr["Rezeptanzahl"] = hrnbsk.anzahlRezepte;
                drBetr["Packungen"] = hrnbsk.packungen;
                drBetr["GesamtBrutto"] = hrnbsk.gesamtBruttoInEuro;
                drBetr["Zuzahlung"] = hrnbsk.zuzahlungInEuro;
                drBetr["OriginalRabatt"] = hrnbsk.originalRabattInEuro;
                drBetr["GenerikaRabatt"] = hrnbsk.generikaRabattInEuro;
                drBetr["PreisMoratoriumRabatt"] = hrnbsk.preismoratoriumInEuro;
                drBetr["ImpfstoffRabatt"] = hrnbsk.impfstoffRabattInEuro;
                drBetr["Aporabatt"] = hrnbsk.aporabattInEuro;
                drBetr["GesamtHerstellerrabatt"] = hrnbsk.gesamtHerstellerrabattInEuro;

                DataTableBetriebsstaetten.Rows.Add(drBetr);

                // Details laden
                FillBetriebsstaettenDataTablesWithDetailData(hrnbsk.listOfHerstellerrabattDetailDTO, key);
            }
        }

        /// <summary>
        /// Builds a new table named after the key, with row numbers restarting at 1, and registers
        /// it in dicOfKeyDataTable.
        /// </summary>
        private void FillBetriebsstaettenDataTablesWithDetailData(List<HerstellerrabattDetailDTO> listOfHerstellerrabattDetailDTO, string key)
        {
            DataTable dtDetails = new DataTable(key);
            DefineDataTableBetriebsstaettenDetails(dtDetails);

            int rowNr = 0;
            // A null list throws here, so each summary has to carry a list, even an empty one.
            foreach (HerstellerrabattDetailDTO o in listOfHerstellerrabattDetailDTO)
            {
                DataRow dr = dtDetails.NewRow();
                dr["RowNr"] = ++rowNr;
                dr["HerstellerNr"] = o.herstellerNummer;
                dr["HerstellerName"] = o.firmenName;
                // Trim removes the joining space when a part is missing: "Hauptweg" with an empty
                // hausNr gives "Hauptweg", and two nulls give "".
                dr["Strasse"] = (o.strasse + " " + o.hausNr).Trim();
                dr["Plz"] = o.plz;
                dr["Ort"] = o.ort;
                dr["PZN"] = o.pzn;
                dr["Artikelname"] = o.kurzName;
                dr["Form"] = o.form;
                // Not trimmed, unlike Strasse, so an empty menge with einheit "ml" gives " ml".
                dr["Menge"] = (o.menge + " " + o.einheit);
                dr["Herstellerabgabepreis"] = o.herstellerAbgabePreisInEuro;

                dr["Rezeptanzahl"] = o.anzahlRezepte;
                dr["Packungen"] = o.packungen;
                dr["GesamtBrutto"] = o.gesamtBruttoInEuro;
                dr["Zuzahlung"] = o.zuzahlungInEuro;
                dr["OriginalRabatt"] = o.originalRabattInEuro;
                dr["GenerikaRabatt"] = o.generikaRabattInEuro;
                dr["PreisMoratoriumRabatt"] = o.preismoratoriumInEuro;
                dr["ImpfstoffRabatt"] = o.impfstoffRabattInEuro;
                dr["Aporabatt"] = o.aporabattInEuro;
                // Sums only the original, generika and preismoratorium amounts; 1.00 + 2.00 + 0.50
                // gives 3.50 even if the impfstoff rebate is 4.00, while the summary row copies
                // gesamtHerstellerrabattInEuro from the DTO instead.
                dr["GesamtHerstellerrabatt"] = (o.originalRabattInEuro + o.generikaRabattInEuro + o.preismoratoriumInEuro);

                dtDetails.Rows.Add(dr);
            }
            // Dictionary.Add throws ArgumentException on a key that already exists, which stops
            // the constructor.
            this.dicOfKeyDataTable.Add(key, dtDetails);

        }

        /// <summary>
        /// Returns null for an unknown key, because TryGetValue sets the out value to null; a null
        /// key throws ArgumentNullException.
        /// </summary>
        public DataTable GetDataTableForBetriebsstaettenDetailDatenByKey(string key)
        {
            DataTable dt;
            dicOfKeyDataTable.TryGetValue(key, out dt);
            return dt;
        }
    }
}
