/*
 * Pairs the rows of a WaWi CSV export with prescription positions taken from a CSVAbgleichResult,
 * then sorts both sides into DataTables by match status. The constructor does all the work in a
 * fixed order. First it expands each RezeptCore into up to seven PositionCore items that pass a
 * per-pack price threshold. It then applies stored decisions and runs automatic matching: the form
 * id alone in Easytax mode, otherwise a cascade of criteria followed by a PZN-only pass. Last, it
 * adds the columns and fills the tables. Matching changes the shared CSVRow and PositionCore
 * objects in place, and the public helpers let a caller look up items and move or refresh single
 * DataRows afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using De.BradeFen.CommonLib.Objects.ApoAbgleich;

namespace De.BradeFen.CommonLib.Objects.CSVAbgleich {
    public class AbgleichResource {
        /// <summary>
        /// The eight tables form two groups of four, split the same way on the CSV and RZ sides.
        /// The setters replace a table wholesale, so any replacement must already carry the right
        /// columns before the Add, Update and Delete helpers are used on it.
        /// </summary>
        public DataTable DtCsvAlle { get => dtCsvAlle; set => dtCsvAlle = value; }
        public DataTable DtCsvZugeordnete { get => dtCsvZugeordnete; set => dtCsvZugeordnete = value; }
        public DataTable DtCsvNichtZugeordnetet { get => dtCsvNichtZugeordnetet; set => dtCsvNichtZugeordnetet = value; }
        public DataTable DtRzAlle { get => dtRzAlle; set => dtRzAlle = value; }
        public DataTable DtRzZugeordnete { get => dtRzZugeordnete; set => dtRzZugeordnete = value; }
        public DataTable DtRzNichtZugeordnetet { get => dtRzNichtZugeordnetet; set => dtRzNichtZugeordnetet = value; }
        public DataTable DtCsvManuellZugeordnet { get => dtCsvManuellZugeordnet; set => dtCsvManuellZugeordnet = value; }
        public DataTable DtRzManuellZugeordnet { get => dtRzManuellZugeordnet; set => dtRzManuellZugeordnet = value; }
        /// <summary>
        /// True only when every CSV row carries a Vorgangs-Id. It is computed once in the
        /// constructor and is not recomputed when rows change later.
        /// </summary>
        public bool IsCsvDataWithVorgangsIds { get => isCsvDataWithVorgangsIds; set => isCsvDataWithVorgangsIds = value; }
        /// <summary>
        /// Set before matching starts. It chooses matching by form id alone instead of the full
        /// cascade.
        /// </summary>
        public bool IsEasytaxRezeptkontrolle { get; set; }

        /// <summary>
        /// Supplies the RezeptCore list and the per-pack price threshold in cents. It also supplies
        /// the ApothekenIK and Jjmm used to load stored decisions.
        /// </summary>
        private CSVAbgleichResult csvAbgleichResult;
        /// <summary>
        /// Built once in the constructor. Matching changes the Status and
        /// CsvZugeordneterSHA224Hashcode of its items, and list order decides which of several
        /// equally fitting positions a CSV row receives.
        /// </summary>
        private List<PositionCore> listOfPositionenCore;
        /// <summary>
        /// Kept by reference. CSVRow members are assigned through foreach variables, so CSVRow is a
        /// reference type, and all status and assignment changes land on the caller's row objects.
        /// </summary>
        private List<CSVRow> listOfCsvRows;
        private bool isCsvDataWithVorgangsIds;

        /// <summary>
        /// Columns are not added here but in the constructor, after matching. Until then these
        /// tables have no columns.
        /// </summary>
        private DataTable dtCsvAlle = new DataTable();
        private DataTable dtCsvZugeordnete = new DataTable();
        private DataTable dtCsvNichtZugeordnetet = new DataTable();

        private DataTable dtRzAlle = new DataTable();
        private DataTable dtRzZugeordnete = new DataTable();
        private DataTable dtRzNichtZugeordnetet = new DataTable();
        private DataTable dtCsvManuellZugeordnet = new DataTable();
        private DataTable dtRzManuellZugeordnet = new DataTable();

        /// <summary>
        /// The order matters. Positions must exist before matching, and matching sets the statuses
        /// that FillCsvData and FillRzData route by. The columns must be added before filling,
        /// because indexing a DataRow by an unknown column name throws.
        /// </summary>
        public AbgleichResource(CSVAbgleichResult csvAbgleichResult, List<CSVRow> listOfCsvRows, bool isEasytaxRezeptkontrolle) {
            this.csvAbgleichResult = csvAbgleichResult;
            this.listOfCsvRows = listOfCsvRows;
            IsEasytaxRezeptkontrolle = isEasytaxRezeptkontrolle;
            this.listOfPositionenCore = this.getListOfPositionCore(csvAbgleichResult.ListOfRezeptCore, csvAbgleichResult.EinzelTaxeInCent);
            this.isCsvDataWithVorgangsIds = this.pruefeCsvDataAufVorgangsIds();

            // Both branches first apply the stored decisions; Easytax mode then matches by form id
            // only.
            if (IsEasytaxRezeptkontrolle) {
                DoAbgleichEasytaxRezeptkontrolle();
            } else {
                DoAbgleichCSVDataVsApoabgleichData();
            }


            // Each table gets its columns exactly once. Calling a generator twice on the same
            // table would throw, because the column names would repeat.
            this.doGenerateDataTableForWaWiCsvData(this.DtCsvAlle);
            this.doGenerateDataTableForWaWiCsvData(this.DtCsvZugeordnete);
            this.doGenerateDataTableForWaWiCsvData(this.DtCsvNichtZugeordnetet);
            this.doGenerateDataTableForWaWiCsvData(this.DtCsvManuellZugeordnet);

            this.doGenerateDataTableForRzApoabgleichOrHochleistungsRezepte(this.DtRzAlle);
            this.doGenerateDataTableForRzApoabgleichOrHochleistungsRezepte(this.DtRzZugeordnete);
            this.doGenerateDataTableForRzApoabgleichOrHochleistungsRezepte(this.DtRzNichtZugeordnetet);
            this.doGenerateDataTableForRzApoabgleichOrHochleistungsRezepte(this.DtRzManuellZugeordnet);

            // Filling runs last so every row lands in the table that fits its final status.
            this.FillCsvData();
            this.FillRzData();

        }

        /// <summary>
        /// Counts rows with and without a usable Vorgangs-Id; null, empty or the text "0" counts as
        /// missing. It returns true only if none is missing, so an empty list yields true. Example:
        /// ten rows, one of them with "0", log CntOK 9 and CntFalse 1 and return false.
        /// </summary>
        private bool pruefeCsvDataAufVorgangsIds() {
            int cntOk = 0;
            int cntFalse = 0;
            foreach (CSVRow csvRow in listOfCsvRows) {
                if (string.IsNullOrEmpty(csvRow.VorgangsId) || csvRow.VorgangsId.Equals("0")) {
                    cntFalse++;
                } else {
                    cntOk++;
                }
            }
            Log.getInstance().info(this, $"Pruefe CSV-Data der WaWi auf Vorgangs-Ids CntOK: {cntOk}  - CntFalse: {cntFalse}");
            return cntFalse == 0 ? true : false;
        }

        /// <summary>
        /// Diese Methode befüllt die WaWi-DataTables.
        /// </summary>
        private void FillCsvData() {
            // Every row goes into DtCsvAlle and into exactly one of the three status tables. Any
            // status not named in the two conditions, including every Zugeordnet... status, goes
            // to DtCsvZugeordnete.
            foreach (CSVRow csvRow in listOfCsvRows) {
                {
                    DataRow r = DtCsvAlle.NewRow();
                    doFillCsvRow(csvRow, r);
                    DtCsvAlle.Rows.Add(r);
                }


                // Aufgehoben is grouped with the unmatched rows, the same criterion
                // IsCsvDatensatzNichtZugeordnetOderAufgehoben uses.
                if (csvRow.Status == PositionCore.StatusCsv.NichtZugeordnet || csvRow.Status == PositionCore.StatusCsv.Aufgehoben) {
                    DataRow r = DtCsvNichtZugeordnetet.NewRow();
                    doFillCsvRow(csvRow, r);
                    DtCsvNichtZugeordnetet.Rows.Add(r);
                }
                else if(csvRow.Status == PositionCore.StatusCsv.ManuellZugeordnet || csvRow.Status == PositionCore.StatusCsv.ErledigtOhneZuordnung) {
                    DataRow r = DtCsvManuellZugeordnet.NewRow();
                    doFillCsvRow(csvRow, r);
                    DtCsvManuellZugeordnet.Rows.Add(r);
                }
                else {
                    DataRow r = DtCsvZugeordnete.NewRow();
                    doFillCsvRow(csvRow, r);
                    DtCsvZugeordnete.Rows.Add(r);
                }
            }
        }

        /// <summary>
        /// Diese Methode befüllt die RZ-DataTables.
        /// </summary>
        private void FillRzData() {
            // Same routing as FillCsvData, applied to PositionCore items. An automatically matched
            // pair carries the same status on both sides, so it appears in the corresponding table
            // of each side.
            foreach (PositionCore pc in listOfPositionenCore) {
                {
                    DataRow r = DtRzAlle.NewRow();
                    doFillRzRow(pc, r);
                    DtRzAlle.Rows.Add(r);
                }


                if (pc.Status == PositionCore.StatusCsv.NichtZugeordnet || pc.Status == PositionCore.StatusCsv.Aufgehoben) {
                    DataRow r = DtRzNichtZugeordnetet.NewRow();
                    doFillRzRow(pc, r);
                    DtRzNichtZugeordnetet.Rows.Add(r);
                }
                else if(pc.Status == PositionCore.StatusCsv.ManuellZugeordnet || pc.Status == PositionCore.StatusCsv.ErledigtOhneZuordnung) {
                    DataRow r = DtRzManuellZugeordnet.NewRow();
                    doFillRzRow(pc, r);
                    DtRzManuellZugeordnet.Rows.Add(r);
                }
                else {
                    DataRow r = DtRzZugeordnete.NewRow();
                    doFillRzRow(pc, r);
                    DtRzZugeordnete.Rows.Add(r);
                }
            }
        }

        /// <summary>
        /// The target row must come from a table built by doGenerateDataTableForWaWiCsvData,
        /// because RowNr, VorgangsId, JJMMzugeordnet and PositionZugeordnet exist only there.
        /// Hashcode holds the row's own SHA-224 hash.
        /// </summary>
        private void doFillCsvRow(CSVRow cr, DataRow row) {
            row["RowNr"] = cr.RowNr;
            row["PZN"] = cr.Pzn;
            row["Bezeichnung"] = cr.Bezeichnung;
            row["Packungen"] = cr.Menge;
            row["VK"] = cr.Vk;
            row["Abgabedatum"] = cr.Abgabedatum;
            row["Status"] = cr.Status;
            row["StatusText"] = this.GetStatusTextFor(cr.Status);
            row["ImageId"] = cr.ImageId;
            row["AesKey"] = cr.AesKey;
            row["VorgangsId"] = cr.VorgangsId;
            row["Muster16Id"] = cr.Muster16Id;
            row["JJMM"] = cr.Jjmm;
            row["JJMMzugeordnet"] = cr.JjmmZugeordnet;
            row["PositionZugeordnet"] = cr.PositionZugeordnet;
            row["Hashcode"] = cr.Sha224Hashcode;
        }

        /// <summary>
        /// The target row must have the RZ columns. Here Hashcode is the hash of the CSV row this
        /// position is matched to, set by ZuordnungHerstellen or by the stored-decision pass.
        /// </summary>
        private void doFillRzRow(PositionCore pc, DataRow row) {
            row["PZN"] = pc.Pzn;
            row["Bezeichnung"] = pc.Bezeichnung;
            row["Packungen"] = pc.Packungen;
            row["VK"] = pc.Taxe;
            row["Abgabedatum"] = pc.Abgabedatum;
            row["Status"] = pc.Status;
            row["StatusText"] = this.GetStatusTextFor(pc.Status);
            row["ImageId"] = pc.ImageId;
            row["AesKey"] = pc.AesKey;
            row["Muster16Id"] = pc.Muster16Id;
            row["JJMM"] = pc.Jjmm;
            row["Abgabeposition"] = pc.Position;
            row["Hashcode"] = pc.CsvZugeordneterSHA224Hashcode;
        }

        /// <summary>
        /// Produces the label stored in StatusText. Any status without a case here, such as a newly
        /// added enum member, shows as "unbek.".
        /// </summary>
        public string GetStatusTextFor(PositionCore.StatusCsv status) {
            switch (status) {
                case PositionCore.StatusCsv.NichtZugeordnet:
                    return "nicht zugeordnet";
                case PositionCore.StatusCsv.Aufgehoben:
                    return "Aufgehoben";
                case PositionCore.StatusCsv.ErledigtOhneZuordnung:
                    return "Erledigt";
                case PositionCore.StatusCsv.ManuellZugeordnet:
                    return "Manuell zugeordnet";
                case PositionCore.StatusCsv.ZugeordnetPznAbgabedatumM16Id:
                    return "PZN, Abgabedatum u. M-16-Id";
                case PositionCore.StatusCsv.ZugeordnetPznM16Id:
                    return "PZN u. M16Id";
                case PositionCore.StatusCsv.ZugeordnetPznAbgabedaumTaxe:
                    return "PZN, Abgabedatum u. Taxe";
                case PositionCore.StatusCsv.ZugeordnetAbgabedatumM16Id:
                    return "Abgabedatum u. M-16-Id";
                case PositionCore.StatusCsv.ZugeordnetM16Id:
                    return "Muster-16-Id";
                case PositionCore.StatusCsv.ZugeordnetPznAbgabedatum:
                    return "PZN u. Abgabedatum";
                case PositionCore.StatusCsv.ZugeordnetPzn:
                    return "PZN";
                default:
                    return "unbek.";
            }
        }

        /// <summary>
        /// The column types must accept what doFillCsvRow and UpdateCsvDataTable assign. RowNr is
        /// the key that DeleteFromCsvDataTable and UpdateCsvDataTable search by.
        /// </summary>
        private void doGenerateDataTableForWaWiCsvData(DataTable dt) {
            // Gefuellt wird es in FillCsvData()
            dt.Columns.Add("RowNr", typeof(int));
            dt.Columns.Add("PZN", typeof(long));
            dt.Columns.Add("Bezeichnung", typeof(string));
            dt.Columns.Add("Packungen", typeof(long));
            dt.Columns.Add("VK", typeof(Double));
            dt.Columns.Add("Abgabedatum", typeof(DateTime));
            dt.Columns.Add("Status", typeof(int));
            dt.Columns.Add("StatusText", typeof(string));
            dt.Columns.Add("ImageId", typeof(long));
            dt.Columns.Add("AesKey", typeof(string));
            dt.Columns.Add("VorgangsId", typeof(string));
            // Muster16Id is int here but string in the RZ columns, so any code comparing the two
            // columns has to convert one side.
            dt.Columns.Add("Muster16Id", typeof(int));
            dt.Columns.Add("JJMM", typeof(int));
            dt.Columns.Add("JJMMzugeordnet", typeof(int));
            dt.Columns.Add("PositionZugeordnet", typeof(int));
            dt.Columns.Add("Hashcode", typeof(string));
        }

        /// <summary>
        /// ImageId, JJMM and Abgabeposition together form the key that DeleteFromRzDataTable and
        /// UpdateRzDataTable search by.
        /// </summary>
        private void doGenerateDataTableForRzApoabgleichOrHochleistungsRezepte(DataTable dt) {
            // Gefuellt wird es in FillRzData()
            dt.Columns.Add("PZN", typeof(long));
            dt.Columns.Add("Bezeichnung", typeof(string));
            dt.Columns.Add("Packungen", typeof(long));
            dt.Columns.Add("VK", typeof(Double));
            dt.Columns.Add("Abgabedatum", typeof(DateTime));
            dt.Columns.Add("Status", typeof(int));
            dt.Columns.Add("StatusText", typeof(string));
            dt.Columns.Add("ImageId", typeof(long));
            dt.Columns.Add("AesKey", typeof(string));
            dt.Columns.Add("Muster16Id", typeof(string));
            dt.Columns.Add("JJMM", typeof(int));
            dt.Columns.Add("Abgabeposition", typeof(int));
            dt.Columns.Add("Hashcode", typeof(string));
        }

        /// <summary>
        /// After the stored decisions, each open CSV row takes the first unmatched position with
        /// the same non-zero form id. There is no fallback pass, so a row without such a position
        /// keeps its status.
        /// </summary>
        private void DoAbgleichEasytaxRezeptkontrolle() {
            this.ManuelleZuordnungenUndAndereHinzufuegen();
            foreach (CSVRow csvRow in listOfCsvRows) {
                // Rows already decided are skipped here. The isFound guards would also reject
                // them, since their status is no longer NichtZugeordnet.
                if (csvRow.Status != PositionCore.StatusCsv.Aufgehoben && csvRow.Status != PositionCore.StatusCsv.ErledigtOhneZuordnung && csvRow.Status != PositionCore.StatusCsv.ManuellZugeordnet) {
                    bool xFound = false;
                    foreach (PositionCore pos in listOfPositionenCore) {
                        // M16-Id
                        if (this.isFoundM16Id(pos, csvRow)) {
                            pos.Status = PositionCore.StatusCsv.ZugeordnetM16Id;
                            csvRow.Status = PositionCore.StatusCsv.ZugeordnetM16Id;
                            ZuordnungHerstellen(csvRow, pos);
                            xFound = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Greedy matching in CSV list order. Each open row tries the criteria from strictest to
        /// loosest and takes the first position that fits, so later rows can no longer get it.
        /// Example: a row whose PZN, date and form id match position A is paired with A in the
        /// first scan. This holds even if an earlier position B shares only its PZN and date.
        /// </summary>
        private void DoAbgleichCSVDataVsApoabgleichData() {

            // Must run first, so rows and positions decided by hand are no longer NichtZugeordnet
            // and every isFound guard leaves them out.
            this.ManuelleZuordnungenUndAndereHinzufuegen();
            foreach (CSVRow csvRow in listOfCsvRows) {
                if (csvRow.Status != PositionCore.StatusCsv.Aufgehoben && csvRow.Status != PositionCore.StatusCsv.ErledigtOhneZuordnung && csvRow.Status != PositionCore.StatusCsv.ManuellZugeordnet) {
                    bool xFound = false;
                    foreach (PositionCore pos in listOfPositionenCore) {
                        // PZN, Abgabedatum, M16-Id
                        if (this.isFoundPznAbgabedatumAndM16Id(pos, csvRow)) {
                            pos.Status = PositionCore.StatusCsv.ZugeordnetPznAbgabedatumM16Id;
                            csvRow.Status = PositionCore.StatusCsv.ZugeordnetPznAbgabedatumM16Id;
                            ZuordnungHerstellen(csvRow, pos);
                            xFound = true;
                            break;
                        }
                    }

                    // nicht gefunden > nächste Versuch.
                    if (!xFound) {
                        foreach (PositionCore pos in listOfPositionenCore) {
                            // PZN, M16-Id
                            if (this.isFoundPznAndM16Id(pos, csvRow)) {
                                pos.Status = PositionCore.StatusCsv.ZugeordnetPznM16Id;
                                csvRow.Status = PositionCore.StatusCsv.ZugeordnetPznM16Id;
                                ZuordnungHerstellen(csvRow, pos);
                                xFound = true;
                                break;
                            }
                        }

                        // nicht gefunden > nächste Versuch.
                        if (!xFound) {
                            foreach (PositionCore pos in listOfPositionenCore) {
                                // PZN, Abgabedatum, Taxe
                                if (this.isFoundPznAbgabedatumTaxe(pos, csvRow)) {
                                    pos.Status = PositionCore.StatusCsv.ZugeordnetPznAbgabedaumTaxe;
                                    csvRow.Status = PositionCore.StatusCsv.ZugeordnetPznAbgabedaumTaxe;
                                    ZuordnungHerstellen(csvRow, pos);
                                    xFound = true;
                                    break;
                                }
                            }

                            // nicht gefunden > nächste Versuch.
                            if (!xFound) {
                                foreach (PositionCore pos in listOfPositionenCore) {
                                    // Abgabedatum, M16Id
                                    if (this.isFoundAbgabedatumAndM16Id(pos, csvRow)) {
                                        pos.Status = PositionCore.StatusCsv.ZugeordnetAbgabedatumM16Id;
                                        csvRow.Status = PositionCore.StatusCsv.ZugeordnetAbgabedatumM16Id;
                                        ZuordnungHerstellen(csvRow, pos);
                                        xFound = true;
                                        break;
                                    }
                                }

                                // nicht gefunden > nächste Versuch.
                                if (!xFound) {
                                    foreach (PositionCore pos in listOfPositionenCore) {
                                        // M16Id
                                        if (this.isFoundM16Id(pos, csvRow)) {
                                            pos.Status = PositionCore.StatusCsv.ZugeordnetM16Id;
                                            csvRow.Status = PositionCore.StatusCsv.ZugeordnetM16Id;
                                            ZuordnungHerstellen(csvRow, pos);
                                            xFound = true;
                                            break;
                                        }
                                    }

                                    // nicht gefunden > nächste Versuch.
                                    if (!xFound) {
                                        // PZN plus date is the loosest criterion in the cascade;
                                        // PZN alone is held back for the separate pass below.
                                        foreach (PositionCore pos in listOfPositionenCore) {
                                            //  PZN, Abgabedatum
                                            if (this.isFoundPznAbgabedatum(pos, csvRow)) {
                                                pos.Status = PositionCore.StatusCsv.ZugeordnetPznAbgabedatum;
                                                csvRow.Status = PositionCore.StatusCsv.ZugeordnetPznAbgabedatum;
                                                ZuordnungHerstellen(csvRow, pos);
                                                xFound = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Sollten auch in diesem Durchlauf keine Ergebnisse vorliegen, nur die Pzn vergleichen
            foreach(CSVRow csvRow in listOfCsvRows) {
                // This pass starts only after every row has gone through the whole cascade. That
                // way a PZN-only pairing cannot take a position that a later row would have
                // matched on stronger criteria. The status list leaves out rows already decided or
                // matched.
                if (csvRow.Status != PositionCore.StatusCsv.Aufgehoben
                        && csvRow.Status != PositionCore.StatusCsv.ErledigtOhneZuordnung
                        && csvRow.Status != PositionCore.StatusCsv.ManuellZugeordnet
                        && csvRow.Status != PositionCore.StatusCsv.ZugeordnetPznAbgabedatumM16Id
                        && csvRow.Status != PositionCore.StatusCsv.ZugeordnetPznM16Id
                        && csvRow.Status != PositionCore.StatusCsv.ZugeordnetPznAbgabedaumTaxe
                        && csvRow.Status != PositionCore.StatusCsv.ZugeordnetAbgabedatumM16Id
                        && csvRow.Status != PositionCore.StatusCsv.ZugeordnetM16Id
                        && csvRow.Status != PositionCore.StatusCsv.ZugeordnetPznAbgabedatum) {
                    foreach (PositionCore pos in listOfPositionenCore) {
                        //  PZN
                        if (this.isFoundPzn(pos, csvRow)) {
                            pos.Status = PositionCore.StatusCsv.ZugeordnetPzn;
                            csvRow.Status = PositionCore.StatusCsv.ZugeordnetPzn;
                            ZuordnungHerstellen(csvRow, pos);
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Loads the stored decisions for this ApothekenIK and Jjmm and applies each one to every
        /// CSV row with the same SHA-224 hash, so identical rows share a decision.
        /// ErledigtOhneZuordnung and Aufgehoben only set the row status. Decisions with any other
        /// status than the three handled here change nothing.
        /// </summary>
        private void ManuelleZuordnungenUndAndereHinzufuegen() {
            foreach (CsvZuordnung csvZuordnung in CsvZuordnung.GetListeOfCsvZuordnungenFor(csvAbgleichResult.ApothekenIK, csvAbgleichResult.Jjmm)) {
                foreach (CSVRow csvRow in listOfCsvRows) {
                    if (csvZuordnung.HashCode.Equals(csvRow.Sha224Hashcode)) {
                        if (csvZuordnung.StatusCsv == PositionCore.StatusCsv.ErledigtOhneZuordnung) {
                            csvRow.Status = PositionCore.StatusCsv.ErledigtOhneZuordnung;
                        }
                        else if (csvZuordnung.StatusCsv == PositionCore.StatusCsv.Aufgehoben) {
                            csvRow.Status = PositionCore.StatusCsv.Aufgehoben;
                        }
                        else if (csvZuordnung.StatusCsv == PositionCore.StatusCsv.ManuellZugeordnet) {
                            // For a manual assignment, the row receives the target position's key,
                            // ImageId, JjmmZugeordnet and PositionZugeordnet, instead of the key
                            // coming from automatic matching.
                            csvRow.Status = PositionCore.StatusCsv.ManuellZugeordnet;
                            csvRow.JjmmZugeordnet = csvZuordnung.JjmmZugeordnet;
                            csvRow.ImageId = csvZuordnung.ImageId;
                            csvRow.PositionZugeordnet = csvZuordnung.PositionZugeordnet;
                            // The target is found by ImageId, Jjmm and Position, the same key
                            // GetRzPositionCoreFor uses. If the position is not in the list, for
                            // example because it fell below the price threshold, the row is still
                            // marked but no position is.
                            foreach (PositionCore positionCore in listOfPositionenCore) {
                                if (positionCore.ImageId == csvZuordnung.ImageId && positionCore.Jjmm == csvZuordnung.JjmmZugeordnet && positionCore.Position == csvZuordnung.PositionZugeordnet) {
                                    positionCore.Status = PositionCore.StatusCsv.ManuellZugeordnet;
                                    positionCore.CsvZugeordneterSHA224Hashcode = csvRow.Sha224Hashcode;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links a pair in both directions. The row receives the position's ImageId, AesKey, Jjmm
        /// and Position, which locate the position again through GetRzPositionCoreFor, and the
        /// position receives the row's hash. Callers set both statuses before calling.
        /// </summary>
        private static void ZuordnungHerstellen(CSVRow cr, PositionCore pc) {
            cr.ImageId = pc.ImageId;
            cr.AesKey = pc.AesKey;
            cr.JjmmZugeordnet = pc.Jjmm;
            cr.PositionZugeordnet = pc.Position;
            pc.CsvZugeordneterSHA224Hashcode = cr.Sha224Hashcode;
        }

        private bool IsNichtRelevantForAutoZuordnung(PositionCore.StatusCsv statusCsv) {
            // Returns true for every status except unmatched, meaning the item is already taken.
            // Every isFound method rejects a pair when either side returns true here.
            return statusCsv != PositionCore.StatusCsv.NichtZugeordnet;
        }

        private bool isFoundPznAbgabedatumAndM16Id(PositionCore pc, CSVRow cr) {
            if (IsNichtRelevantForAutoZuordnung(pc.Status))
                return false;
            if (IsNichtRelevantForAutoZuordnung(cr.Status))
                return false;

            // The guard passes only pairs where both sides are still unmatched, so a position or
            // row matched in an earlier pass or assigned manually is not matched again. A
            // match also requires a non-zero form id, because 0 on both sides would otherwise pair
            // every row that has no form id.
            return (pc.Pzn == cr.Pzn && DateTime.Compare(pc.Abgabedatum, cr.Abgabedatum) == 0 && pc.Muster16Id == cr.Muster16Id && cr.Muster16Id != 0);
        }

        /// <summary>
        /// Accepts a pair when PZN and date are equal and the position's price per pack exactly
        /// equals the row's Vk. Example: Taxe 30.00 over 3 packs gives 10.00, which matches a Vk of
        /// 10.00 but not 9.99. No form id is needed, so this also pairs rows whose form id is 0 or
        /// differs.
        /// </summary>
        private bool isFoundPznAbgabedatumTaxe(PositionCore pc, CSVRow cr) {
            if (IsNichtRelevantForAutoZuordnung(pc.Status))
                return false;
            if (IsNichtRelevantForAutoZuordnung(cr.Status))
                return false;

            return (pc.Pzn == cr.Pzn && DateTime.Compare(pc.Abgabedatum, cr.Abgabedatum) == 0 && (pc.Taxe / pc.Packungen) == cr.Vk);
        }

        /// <summary>
        /// DateTime.Compare returns 0 only for equal ticks, so both dates must agree including any
        /// time of day.
        /// </summary>
        private bool isFoundPznAbgabedatum(PositionCore pc, CSVRow cr) {
            if (IsNichtRelevantForAutoZuordnung(pc.Status))
                return false;
            if (IsNichtRelevantForAutoZuordnung(cr.Status))
                return false;

            return (pc.Pzn == cr.Pzn && DateTime.Compare(pc.Abgabedatum, cr.Abgabedatum) == 0);
        }

        /// <summary>
        /// Same as the first criterion minus the date, for pairs whose dispensing dates differ.
        /// </summary>
        private bool isFoundPznAndM16Id(PositionCore pc, CSVRow cr) {
            if (IsNichtRelevantForAutoZuordnung(pc.Status))
                return false;
            if (IsNichtRelevantForAutoZuordnung(cr.Status))
                return false;

            return (pc.Pzn == cr.Pzn && pc.Muster16Id == cr.Muster16Id && cr.Muster16Id != 0);
        }

        /// <summary>
        /// Ignores the PZN; the date and the non-zero form id must both agree.
        /// </summary>
        private bool isFoundAbgabedatumAndM16Id(PositionCore pc, CSVRow cr) {
            if (IsNichtRelevantForAutoZuordnung(pc.Status))
                return false;
            if (IsNichtRelevantForAutoZuordnung(cr.Status))
                return false;

            return (DateTime.Compare(pc.Abgabedatum, cr.Abgabedatum) == 0 && pc.Muster16Id == cr.Muster16Id && cr.Muster16Id != 0);
        }

        /// <summary>
        /// Only the non-zero form id must agree. This is the sole criterion in Easytax mode and the
        /// fifth one in the cascade.
        /// </summary>
        private bool isFoundM16Id(PositionCore pc, CSVRow cr) {
            if (IsNichtRelevantForAutoZuordnung(pc.Status))
                return false;
            if (IsNichtRelevantForAutoZuordnung(cr.Status))
                return false;

            return (pc.Muster16Id == cr.Muster16Id && cr.Muster16Id != 0);
        }

        /// <summary>
        /// Unlike the form id criteria, no non-zero requirement applies; equal PZN values are
        /// enough.
        /// </summary>
        private bool isFoundPzn(PositionCore pc, CSVRow cr) {
            if (IsNichtRelevantForAutoZuordnung(pc.Status))
                return false;
            if (IsNichtRelevantForAutoZuordnung(cr.Status))
                return false;

            return (pc.Pzn == cr.Pzn);
        }

        /// <summary>
        /// Expands each RezeptCore into positions for slots 1 to 7, keeping a slot only when its
        /// price per pack reaches the threshold. The threshold comes from cents, e.g. 250 becomes
        /// 2.50; 0 or less keeps it at 0, so any slot with a non-negative price per pack passes.
        /// Example with threshold 10.00: Taxe 25.00 for 2 packs gives 12.50 and is kept, while
        /// 15.00 for 2 packs gives 7.50 and is dropped.
        /// </summary>
        private List<PositionCore> getListOfPositionCore(List<RezeptCore> listOfRezeptCore, int schwellwertEinzelTaxeInCent) {
            double schwellwertEinzelTaxe = 0;
            if (schwellwertEinzelTaxeInCent > 0) {
                schwellwertEinzelTaxe = Math.Round((double)schwellwertEinzelTaxeInCent / 100.0, 2);
            }

            List<PositionCore> listOfPositionCore = new List<PositionCore>();
            foreach (RezeptCore rezeptCore in listOfRezeptCore) {
                {
                    if ((rezeptCore.getTaxe1() / rezeptCore.packungen1) >= schwellwertEinzelTaxe) {
                        // All positions of one prescription share its ImageId, AesKey, date, form
                        // id and Jjmm and start as NichtZugeordnet. The drug name is looked up
                        // once for each kept slot.
                        PositionCore pc = new PositionCore(rezeptCore.imageId, rezeptCore.aesKey, rezeptCore.pzn1, rezeptCore.packungen1, 1, getArzneimittelBezeichnung(rezeptCore.pzn1),
                            rezeptCore.getTaxe1(), rezeptCore.getAbgabedatumAsDateTime(), rezeptCore.getMuster16Id(),
                            rezeptCore.getJjmm(), PositionCore.StatusCsv.NichtZugeordnet);
                        listOfPositionCore.Add(pc);
                    }
                }
                {
                    if ((rezeptCore.getTaxe2() / rezeptCore.packungen2) >= schwellwertEinzelTaxe) {
                        PositionCore pc = new PositionCore(rezeptCore.imageId, rezeptCore.aesKey, rezeptCore.pzn2, rezeptCore.packungen2, 2, getArzneimittelBezeichnung(rezeptCore.pzn2),
                            rezeptCore.getTaxe2(), rezeptCore.getAbgabedatumAsDateTime(), rezeptCore.getMuster16Id(),
                            rezeptCore.getJjmm(), PositionCore.StatusCsv.NichtZugeordnet);
                        listOfPositionCore.Add(pc);
                    }
                }
                {
                    if ((rezeptCore.getTaxe3() / rezeptCore.packungen3) >= schwellwertEinzelTaxe) {
                        PositionCore pc = new PositionCore(rezeptCore.imageId, rezeptCore.aesKey, rezeptCore.pzn3, rezeptCore.packungen3, 3, getArzneimittelBezeichnung(rezeptCore.pzn3),
                            rezeptCore.getTaxe3(), rezeptCore.getAbgabedatumAsDateTime(), rezeptCore.getMuster16Id(),
                            rezeptCore.getJjmm(), PositionCore.StatusCsv.NichtZugeordnet);
                        listOfPositionCore.Add(pc);
                    }
                }
                {
                    if ((rezeptCore.getTaxe4() / rezeptCore.packungen4) >= schwellwertEinzelTaxe) {
                        PositionCore pc = new PositionCore(rezeptCore.imageId, rezeptCore.aesKey, rezeptCore.pzn4, rezeptCore.packungen4, 4, getArzneimittelBezeichnung(rezeptCore.pzn4),
                            rezeptCore.getTaxe4(), rezeptCore.getAbgabedatumAsDateTime(), rezeptCore.getMuster16Id(),
                            rezeptCore.getJjmm(), PositionCore.StatusCsv.NichtZugeordnet);
                        listOfPositionCore.Add(pc);
                    }
                }
                {
                    if ((rezeptCore.getTaxe5() / rezeptCore.packungen5) >= schwellwertEinzelTaxe) {
                        PositionCore pc = new PositionCore(rezeptCore.imageId, rezeptCore.aesKey, rezeptCore.pzn5, rezeptCore.packungen5, 5, getArzneimittelBezeichnung(rezeptCore.pzn5),
                            rezeptCore.getTaxe5(), rezeptCore.getAbgabedatumAsDateTime(), rezeptCore.getMuster16Id(),
                            rezeptCore.getJjmm(), PositionCore.StatusCsv.NichtZugeordnet);
                        listOfPositionCore.Add(pc);
                    }
                }
                {
                    if ((rezeptCore.getTaxe6() / rezeptCore.packungen6) >= schwellwertEinzelTaxe) {
                        PositionCore pc = new PositionCore(rezeptCore.imageId, rezeptCore.aesKey, rezeptCore.pzn6, rezeptCore.packungen6, 6, getArzneimittelBezeichnung(rezeptCore.pzn6),
                            rezeptCore.getTaxe6(), rezeptCore.getAbgabedatumAsDateTime(), rezeptCore.getMuster16Id(),
                            rezeptCore.getJjmm(), PositionCore.StatusCsv.NichtZugeordnet);
                        listOfPositionCore.Add(pc);
                    }
                }
                {
                    if ((rezeptCore.getTaxe7() / rezeptCore.packungen7) >= schwellwertEinzelTaxe) {
                        PositionCore pc = new PositionCore(rezeptCore.imageId, rezeptCore.aesKey, rezeptCore.pzn7, rezeptCore.packungen7, 7, getArzneimittelBezeichnung(rezeptCore.pzn7),
                            rezeptCore.getTaxe7(), rezeptCore.getAbgabedatumAsDateTime(), rezeptCore.getMuster16Id(),
                            rezeptCore.getJjmm(), PositionCore.StatusCsv.NichtZugeordnet);
                        listOfPositionCore.Add(pc);
                    }
                }
            }
            return listOfPositionCore;
        }

        /// <summary>
        /// Returns the short name of the newest drug record for the PZN. It returns "unbek." for
        /// PZN 0, when the lookup throws NoDataFoundException, or when the lookup returns null. Any
        /// other exception reaches the caller, which here is the constructor.
        /// </summary>
        private string getArzneimittelBezeichnung(long pzn) {
            string bezeichnung = "unbek.";
            if (pzn == 0) {
                return bezeichnung;
            }
            De.BradeFen.CommonLib.Objects.Arzneimitteldatensatz arzneimitteldatensatz = null;
            try {
                arzneimitteldatensatz = Arzneimitteldatensatz.GetAktuellstenDatensatzForPZN(pzn);
            } catch (De.BradeFen.CommonLib.Exceptions.NoDataFoundException) {
                return bezeichnung;
            }

            if (arzneimitteldatensatz != null) {
                bezeichnung = arzneimitteldatensatz.Kurzname;
            }
            return bezeichnung;
        }

        /// <summary>
        /// Uses the same criterion that routes a row into DtCsvNichtZugeordnetet in FillCsvData.
        /// </summary>
        public bool IsCsvDatensatzNichtZugeordnetOderAufgehoben(CSVRow csvRow) {
            return csvRow.Status == PositionCore.StatusCsv.NichtZugeordnet || csvRow.Status == PositionCore.StatusCsv.Aufgehoben;
        }

        /// <summary>
        /// Linear search that returns the first row with that RowNr, or null if none has it.
        /// </summary>
        public CSVRow GetCsvRowForRowNr(int rowNr) {
            foreach (CSVRow csvRow in this.listOfCsvRows) {
                if (csvRow.RowNr == rowNr) {
                    return csvRow;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up a position by ImageId, Jjmm and slot number and returns the first match or
        /// null. After a match, a CSV row's ImageId, JjmmZugeordnet and PositionZugeordnet fit this
        /// key.
        /// </summary>
        public PositionCore GetRzPositionCoreFor(long imageId, int jjmm, int abgabeposition) {
            foreach (PositionCore pos in listOfPositionenCore) {
                if (pos.ImageId == imageId && pos.Jjmm == jjmm && pos.Position == abgabeposition) {
                    return pos;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the first DataRow whose RowNr equals the row's. The break after Remove is
        /// required, because changing Rows while a foreach walks it throws on the next step. RowNr
        /// is read through ToString, so a DataRow with a null RowNr would fail to convert.
        /// </summary>
        public void DeleteFromCsvDataTable(DataTable dt, CSVRow csvRow) {
            foreach (DataRow r in dt.Rows) {
                if (System.Convert.ToInt32(r["RowNr"].ToString()) == csvRow.RowNr) {
                    dt.Rows.Remove(r);
                    break;
                }
            }
        }

        /// <summary>
        /// Together with DeleteFromCsvDataTable, this moves a row between status tables after its
        /// status changed. The new DataRow reflects the CSVRow at the moment of the call.
        /// </summary>
        public void AddToCsvDataTable(DataTable dt, CSVRow csvRow) {
            DataRow r = dt.NewRow();
            this.doFillCsvRow(csvRow, r);
            dt.Rows.Add(r);
        }

        /// <summary>
        /// Rewrites every column except RowNr, the search key, and Hashcode. It does nothing if no
        /// row carries that RowNr.
        /// </summary>
        public void UpdateCsvDataTable(DataTable dt, CSVRow csvRow) {
            foreach (DataRow r in dt.Rows) {
                if (System.Convert.ToInt32(r["RowNr"].ToString()) == csvRow.RowNr) {
                    r["PZN"] = csvRow.Pzn;
                    r["Bezeichnung"] = csvRow.Bezeichnung;
                    r["Packungen"] = csvRow.Menge;
                    r["VK"] = csvRow.Vk;
                    r["Abgabedatum"] = csvRow.Abgabedatum;
                    r["Status"] = csvRow.Status;
                    r["StatusText"] = this.GetStatusTextFor(csvRow.Status);
                    r["ImageId"] = csvRow.ImageId;
                    r["AesKey"] = csvRow.AesKey;
                    r["VorgangsId"] = csvRow.VorgangsId;
                    r["Muster16Id"] = csvRow.Muster16Id;
                    r["JJMM"] = csvRow.Jjmm;
                    r["JJMMzugeordnet"] = csvRow.JjmmZugeordnet;
                    r["PositionZugeordnet"] = csvRow.PositionZugeordnet;
                    break;
                }
            }
        }

        /// <summary>
        /// Removes only the first DataRow with the same ImageId, JJMM and Abgabeposition; as in
        /// DeleteFromCsvDataTable, the break keeps the enumeration valid. The table needs the RZ
        /// columns, since Abgabeposition exists only there.
        /// </summary>
        public void DeleteFromRzDataTable(DataTable dt, PositionCore pc) {
            foreach (DataRow r in dt.Rows) {
                long imageId = System.Convert.ToInt64(r["ImageId"].ToString());
                int jjmm = System.Convert.ToInt32(r["JJMM"].ToString());
                int posten = System.Convert.ToInt32(r["Abgabeposition"].ToString());
                if (pc.ImageId == imageId && pc.Jjmm == jjmm && pc.Position == posten) {
                    dt.Rows.Remove(r);
                    break;
                }
            }
        }

        /// <summary>
        /// Appends a snapshot of the position. Together with DeleteFromRzDataTable, it moves a
        /// position between the RZ status tables.
        /// </summary>
        public void AddToRzDataTable(DataTable dt, PositionCore pc) {
            DataRow r = dt.NewRow();
            this.doFillRzRow(pc, r);
            dt.Rows.Add(r);
        }

        /// <summary>
        /// Refreshes only Status, StatusText and Hashcode of the row found by the composite key.
        /// The other columns keep the values they had when the row was added.
        /// </summary>
        public void UpdateRzDataTable(DataTable dt, PositionCore pc) {
            foreach (DataRow r in dt.Rows) {
                long imgId = System.Convert.ToInt64(r["ImageId"].ToString());
                int yymm = System.Convert.ToInt32(r["JJMM"].ToString());
                int position = System.Convert.ToInt32(r["Abgabeposition"].ToString());
                if (pc.ImageId == imgId && pc.Jjmm == yymm && pc.Position == position) {
                    r["Status"] = pc.Status;
                    r["StatusText"] = GetStatusTextFor(pc.Status);
                    r["Hashcode"] = pc.CsvZugeordneterSHA224Hashcode;
                    break;
                }
            }
        }
    }
}
