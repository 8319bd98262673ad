/*
 * Compares FiveRx prescription records with the prescriptions of an imported billing run, matching
 * them by muster16Id, and turns the unmatched ones into DataTables for display. The constructor
 * stores its inputs and then runs three steps in a fixed order. First it splits the FiveRx records
 * into two lists. Then it fills two summary tables from those lists. Last, it builds one item
 * table per transaction number from the wider list. AktualisierePruefstatus later overwrites the
 * status text in both summary tables, and the two bool methods read only the row counts of those
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using De.BradeFen.CommonLib.Objects.ApoAbgleich;
using De.BradeFen.CommonLib.Objects.CSVAbgleich;
using De.BradeFen.CommonLib.Objects.Faktura;

namespace De.BradeFen.CommonLib.Objects.EasytaxRezeptkontrolle
{
    public class EasytaxAbgleichResource
    {
        /// <summary>
        /// Item tables keyed by muster16Id cast to int, filled only by
        /// GeneriereListOfDataTablesMitVerordnungsPositionenJeTransaktionsNr after a Clear. A
        /// muster16Id that occurs twice in the wider list makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        private Dictionary<int, DataTable> dicOfDataTableWithVerordnungspositionen = new Dictionary<int, DataTable>();

        #region Properties
        /// <summary>
        /// Pharmacy IK passed to the status lookup for rows of prescriptions that were not billed.
        /// </summary>
        public int ApoIK { get; set; }

        public int JJJJMM { get; set; }

        /// <summary>
        /// Input records. The analysis writes ImageStatusAsText into each matched record, so the
        /// caller's objects are changed in place.
        /// </summary>
        public List<FiveRxDiffData> ListOfFiveRxData { get; set; }

        /// <summary>
        /// Billing records searched for each FiveRx record. Only muster16Id, the image status text
        /// and the returned/resubmitted check are read from them.
        /// </summary>
        public List<RezeptCore> ListOfRezeptCore { get; set; }

        /// <summary>
        /// Hier kommen alle FiveRx-Rezepte rein, die im Abgleich nicht gefunden wurden.
        /// </summary>
        public List<FiveRxDiffData> ListOfFiveRxDataNotFoundInAbrechnung { get; set; }

        /// <summary>
        /// Hier kommen alle FiveRx-Rezepte rein, die im Abgleich nicht gefunden wurden oder den ImageStatus 95 oder 98 haben.
        /// </summary>
        public List<FiveRxDiffData> ListOfFiveRxDataNotFoundInAbrechnungOrImageStatusIn95u98 { get; set; }

        /// <summary>
        /// One row per entry of ListOfFiveRxDataNotFoundInAbrechnung, in list order.
        /// </summary>
        public DataTable DataTableEasytaxRezepteNotFound { get; set; }

        /// <summary>
        /// One row per entry of the wider list. It therefore holds every row of
        /// DataTableEasytaxRezepteNotFound plus the matched prescriptions with a
        /// returned/resubmitted status.
        /// </summary>
        public DataTable DataTableEasytaxRezepteNotFoundOrImageStatusIn95u98 { get; set; }
        #endregion

        /// <summary>
        /// Neither list may be null, because the analysis iterates both and would throw
        /// NullReferenceException. All tables and lists exist as soon as construction ends.
        /// </summary>
        public EasytaxAbgleichResource(List<FiveRxDiffData> listOfFiveRxData, List<RezeptCore> listOfRezeptCore, int jjjjmm, int apoIK)
        {
            ListOfFiveRxData = listOfFiveRxData;
            ListOfRezeptCore = listOfRezeptCore;
            JJJJMM = jjjjmm;
            ApoIK = apoIK;

            // Must run first, because both following steps iterate the two lists this call
            // creates; reordering would make them iterate null.
            ErmittleNichtInDerAbrechnungVorhandeneEasytaxRezeptdaten();
            GeneriereDataTableMitNichtInDerAbrechnungVorhandenenEasytaxRezepten();
            // Built from the wider list, so item tables also exist for matched prescriptions with
            // a returned/resubmitted status.
            GeneriereListOfDataTablesMitVerordnungsPositionenJeTransaktionsNr();
        }

        #region Berechnung
        /// <summary>
        /// Both tables get the same schema. The first is filled from the unmatched list, the second
        /// from the wider list.
        /// </summary>
        private void GeneriereDataTableMitNichtInDerAbrechnungVorhandenenEasytaxRezepten()
        {
            DataTableEasytaxRezepteNotFound = new DataTable("easytaxRezepte");
            DataTableEasytaxRezepteNotFoundOrImageStatusIn95u98 = new DataTable("easytaxRezepte95u98");
            DefiniereTabellenStrukturEasytaxRezepteWithoutAbgerechneteRezepte(DataTableEasytaxRezepteNotFound);
            DefiniereTabellenStrukturEasytaxRezepteWithoutAbgerechneteRezepte(DataTableEasytaxRezepteNotFoundOrImageStatusIn95u98);
            FillDataTableEasytaxRezepteOhneAbgerechnetesRezept(DataTableEasytaxRezepteNotFound, ListOfFiveRxDataNotFoundInAbrechnung);
            FillDataTableEasytaxRezepteOhneAbgerechnetesRezept(DataTableEasytaxRezepteNotFoundOrImageStatusIn95u98, ListOfFiveRxDataNotFoundInAbrechnungOrImageStatusIn95u98);
        }

        #region Anlegen von DataTables
        /// <summary>
        /// Each record gets its own table with one row per filled item slot 1 to 7. A slot is
        /// skipped when its PZN is zero or negative. For example, pzn1 = 0, pzn2 = 123 and the rest
        /// 0 give a single row with Verordnungsposition 2. A record with no positive PZN still gets
        /// an empty table registered.
        /// </summary>
        private void GeneriereListOfDataTablesMitVerordnungsPositionenJeTransaktionsNr()
        {
            dicOfDataTableWithVerordnungspositionen.Clear();
            foreach (FiveRxDiffData dataPos in ListOfFiveRxDataNotFoundInAbrechnungOrImageStatusIn95u98)
            {
                // This int value is the key that GetDataTableForTransaktionsNr looks up.
                int transaktionsnr = (int)dataPos.muster16Id;
                DataTable dataTableTemp = new DataTable("VerordPos-" + transaktionsnr);
                DefiniereTabellenStrukturVerordnungspositionen(dataTableTemp);                
                // Registered before the rows are added; the rows land in the same table object
                // that the dictionary holds.
                dicOfDataTableWithVerordnungspositionen.Add(transaktionsnr, dataTableTemp);

                if(dataPos.pzn1 > 0)
                {
                    DataRow dataRow = dataTableTemp.NewRow();
                    // Article name, form and quantity come from a product lookup by PZN and
                    // dispensing date. The same pattern repeats for slots 2 to 7 with their own
                    // PZN, factor and price fields.
                    SimpleArzneimittelData arzneidatensatz = Arzneimitteldatensatz.GetSimpleArzneiData(dataPos.pzn1, dataPos.abgabedatumYYYYMMDD);
                    dataRow["TransaktionsNr"] = transaktionsnr;
                    dataRow["Verordnungsposition"] = 1;
                    dataRow["PZN"] = dataPos.pzn1;
                    dataRow["Artikel"] = arzneidatensatz.Artikelname;
                    dataRow["Form"] = arzneidatensatz.Form;
                    dataRow["Menge"] = arzneidatensatz.Menge;
                    // The factor of the slot is shown as the number of packs.
                    dataRow["Packungen"] = dataPos.faktor1;
                    // Stored prices are in cents and converted to euros for the Double column.
                    dataRow["Taxe"] = Tools.getEuroFromCent(dataPos.taxe1);
                    dataTableTemp.Rows.Add(dataRow);
                }
                if (dataPos.pzn2 > 0)
                {
                    DataRow dataRow = dataTableTemp.NewRow();
                    SimpleArzneimittelData arzneidatensatz = Arzneimitteldatensatz.GetSimpleArzneiData(dataPos.pzn2, dataPos.abgabedatumYYYYMMDD);
                    dataRow["TransaktionsNr"] = transaktionsnr;
                    dataRow["Verordnungsposition"] = 2;
                    dataRow["PZN"] = dataPos.pzn2;
                    dataRow["Artikel"] = arzneidatensatz.Artikelname;
                    dataRow["Form"] = arzneidatensatz.Form;
                    dataRow["Menge"] = arzneidatensatz.Menge;
                    dataRow["Packungen"] = dataPos.faktor2;
                    dataRow["Taxe"] = Tools.getEuroFromCent(dataPos.taxe2);
                    dataTableTemp.Rows.Add(dataRow);
                }
                if (dataPos.pzn3 > 0)
                {
                    DataRow dataRow = dataTableTemp.NewRow();
                    SimpleArzneimittelData arzneidatensatz = Arzneimitteldatensatz.GetSimpleArzneiData(dataPos.pzn3, dataPos.abgabedatumYYYYMMDD);
                    dataRow["TransaktionsNr"] = transaktionsnr;
                    dataRow["Verordnungsposition"] = 3;
                    dataRow["PZN"] = dataPos.pzn3;
                    dataRow["Artikel"] = arzneidatensatz.Artikelname;
                    dataRow["Form"] = arzneidatensatz.Form;
                    dataRow["Menge"] = arzneidatensatz.Menge;
                    dataRow["Packungen"] = dataPos.faktor3;
                    dataRow["Taxe"] = Tools.getEuroFromCent(dataPos.taxe3);
                    dataTableTemp.Rows.Add(dataRow);
                }
                if (dataPos.pzn4 > 0)
                {
                    DataRow dataRow = dataTableTemp.NewRow();
                    SimpleArzneimittelData arzneidatensatz = Arzneimitteldatensatz.GetSimpleArzneiData(dataPos.pzn4, dataPos.abgabedatumYYYYMMDD);
                    dataRow["TransaktionsNr"] = transaktionsnr;
                    dataRow["Verordnungsposition"] = 4;
                    dataRow["PZN"] = dataPos.pzn4;
                    dataRow["Artikel"] = arzneidatensatz.Artikelname;
                    dataRow["Form"] = arzneidatensatz.Form;
                    dataRow["Menge"] = arzneidatensatz.Menge;
                    dataRow["Packungen"] = dataPos.faktor4;
                    dataRow["Taxe"] = Tools.getEuroFromCent(dataPos.taxe4);
                    dataTableTemp.Rows.Add(dataRow);
                }
                if (dataPos.pzn5 > 0)
                {
                    DataRow dataRow = dataTableTemp.NewRow();
                    SimpleArzneimittelData arzneidatensatz = Arzneimitteldatensatz.GetSimpleArzneiData(dataPos.pzn5, dataPos.abgabedatumYYYYMMDD);
                    dataRow["TransaktionsNr"] = transaktionsnr;
                    dataRow["Verordnungsposition"] = 5;
                    dataRow["PZN"] = dataPos.pzn5;
                    dataRow["Artikel"] = arzneidatensatz.Artikelname;
                    dataRow["Form"] = arzneidatensatz.Form;
                    dataRow["Menge"] = arzneidatensatz.Menge;
                    dataRow["Packungen"] = dataPos.faktor5;
                    dataRow["Taxe"] = Tools.getEuroFromCent(dataPos.taxe5);
                    dataTableTemp.Rows.Add(dataRow);
                }
                if (dataPos.pzn6 > 0)
                {
                    DataRow dataRow = dataTableTemp.NewRow();
                    SimpleArzneimittelData arzneidatensatz = Arzneimitteldatensatz.GetSimpleArzneiData(dataPos.pzn6, dataPos.abgabedatumYYYYMMDD);
                    dataRow["TransaktionsNr"] = transaktionsnr;
                    dataRow["Verordnungsposition"] = 6;
                    dataRow["PZN"] = dataPos.pzn6;
                    dataRow["Artikel"] = arzneidatensatz.Artikelname;
                    dataRow["Form"] = arzneidatensatz.Form;
                    dataRow["Menge"] = arzneidatensatz.Menge;
                    dataRow["Packungen"] = dataPos.faktor6;
                    dataRow["Taxe"] = Tools.getEuroFromCent(dataPos.taxe6);
                    dataTableTemp.Rows.Add(dataRow);
                }
                if (dataPos.pzn7 > 0)
                {
                    DataRow dataRow = dataTableTemp.NewRow();
                    SimpleArzneimittelData arzneidatensatz = Arzneimitteldatensatz.GetSimpleArzneiData(dataPos.pzn7, dataPos.abgabedatumYYYYMMDD);
                    dataRow["TransaktionsNr"] = transaktionsnr;
                    dataRow["Verordnungsposition"] = 7;
                    dataRow["PZN"] = dataPos.pzn7;
                    dataRow["Artikel"] = arzneidatensatz.Artikelname;
                    dataRow["Form"] = arzneidatensatz.Form;
                    dataRow["Menge"] = arzneidatensatz.Menge;
                    dataRow["Packungen"] = dataPos.faktor7;
                    dataRow["Taxe"] = Tools.getEuroFromCent(dataPos.taxe7);
                    dataTableTemp.Rows.Add(dataRow);
                }
            }
        }

        /// <summary>
        /// The summary schema shows only the first item slot (PZN1, Artikel1, Packungen1, Taxe1).
        /// All slots are available through GetDataTableForTransaktionsNr. ImageStatus and
        /// PruefStatus hold display text.
        /// </summary>
        private void DefiniereTabellenStrukturEasytaxRezepteWithoutAbgerechneteRezepte(DataTable dt)
        {
            dt.Columns.Add("TransaktionsNr", System.Type.GetType("System.Int32"));
            dt.Columns.Add("RequestId", System.Type.GetType("System.Int32"));
            dt.Columns.Add("LieferId", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Eingangsdatum", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("GesamtBrutto", System.Type.GetType("System.Double"));
            dt.Columns.Add("Zuzahlung", System.Type.GetType("System.Double"));
            dt.Columns.Add("Abgabedatum", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("ImageStatus", System.Type.GetType("System.String"));
            dt.Columns.Add("PruefStatus", System.Type.GetType("System.String"));
            dt.Columns.Add("PZN1", System.Type.GetType("System.Int64"));
            dt.Columns.Add("Artikel1", System.Type.GetType("System.String"));
            dt.Columns.Add("Packungen1", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Taxe1", System.Type.GetType("System.Double"));
        }

        /// <summary>
        /// Schema of the per-transaction item tables. Verordnungsposition is Int16 and holds the
        /// slot number 1 to 7.
        /// </summary>
        private void DefiniereTabellenStrukturVerordnungspositionen(DataTable dt)
        {
            dt.Columns.Add("TransaktionsNr", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Verordnungsposition", System.Type.GetType("System.Int16"));
            dt.Columns.Add("PZN", System.Type.GetType("System.Int64"));
            dt.Columns.Add("Artikel", System.Type.GetType("System.String"));
            dt.Columns.Add("Form", System.Type.GetType("System.String"));
            dt.Columns.Add("Menge", System.Type.GetType("System.String"));
            dt.Columns.Add("Packungen", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Taxe", System.Type.GetType("System.Double"));
        }

        /// <summary>
        /// Adds one row per list entry. The cent amounts GesamtBrutto, Zuzahlung and Taxe1 are
        /// converted to euros.
        /// </summary>
        private void FillDataTableEasytaxRezepteOhneAbgerechnetesRezept(DataTable dt, List<FiveRxDiffData> list)
        {
            foreach (FiveRxDiffData dataPos in list)
            {
                DataRow dataRow = dt.NewRow(); 
                dataRow["TransaktionsNr"] = dataPos.muster16Id;
                dataRow["RequestId"] = dataPos.requestId;
                dataRow["LieferId"] = dataPos.lieferId;
                dataRow["Eingangsdatum"] = dataPos.getEingangsdatum();
                dataRow["GesamtBrutto"] = Tools.getEuroFromCent(dataPos.gesamtBrutto);
                dataRow["Zuzahlung"] = Tools.getEuroFromCent(dataPos.zuzahlung);
                dataRow["Abgabedatum"] = dataPos.getAbgabedatum();
                dataRow["ImageStatus"] = dataPos.ImageStatusAsText;
                // ImageStatusAsText is set only for records matched during the analysis. In the
                // wider list these are the returned/resubmitted prescriptions, so they show
                // "Abgerechnet" instead of a looked-up status.
                if ((dataPos.ImageStatusAsText != null) && (dataPos.ImageStatusAsText.Length > 0))
                {   // Rezept hat einen ImageStatus (wurde also abgerechnet).
                    dataRow["PruefStatus"] = "Abgerechnet";
                }
                else
                {   // Rezept wurde nicht abgerechnet.
                    // Status is looked up by pharmacy IK, transaction number and dispensing date.
                    // When the lookup returns null the cell gets an empty string.
                    EasytaxPruefstatus easytaxPruefstatus = EasytaxPruefstatus.GetPruefstatusFor(ApoIK, (int)dataPos.muster16Id, dataPos.getAbgabedatum());
                    dataRow["PruefStatus"] = (easytaxPruefstatus == null ? "" : EasytaxPruefstatus.GetPruefstatusAsText(easytaxPruefstatus.Pruefstatus));
                }
                dataRow["PZN1"] = dataPos.pzn1;
                // Article name for the summary comes from a lookup by PZN1 and dispensing date.
                dataRow["Artikel1"] = Arzneimitteldatensatz.GetArzneimittelArtikelBezeichnung(dataPos.pzn1, dataPos.abgabedatumYYYYMMDD);
                dataRow["Packungen1"] = dataPos.faktor1;
                dataRow["Taxe1"] = Tools.getEuroFromCent(dataPos.taxe1);
                dt.Rows.Add(dataRow);
            }
        }

        /// <summary>
        /// Returns null when no table exists for the number, for example for a prescription that
        /// matched the billing with a status other than returned/resubmitted.
        /// </summary>
        public DataTable GetDataTableForTransaktionsNr(int transaktionsNr)
        {
            DataTable dataTable = null;
            dicOfDataTableWithVerordnungspositionen.TryGetValue(transaktionsNr, out dataTable);
            return dataTable;
        }
        #endregion
        
        #endregion Berechnung
        
        #region analyze

        /// <summary>
        /// Ermittelt alle FiveRx-Rezepte, die im Abgleich nicht gefunden wurden. Dabei gibt es zwei Gruppen:
        /// - Rezepte, die im Abgleich nicht gefunden wurden (aber temporär beim Apothekenrechenzentrum liegen)
        /// - Wiedereinreicher, das sind die Rezepte, die im Abgleich nicht gefunden wurden, aber mit einem ImgeStatus von 95 oder 98.
        /// </summary>
        private void ErmittleNichtInDerAbrechnungVorhandeneEasytaxRezeptdaten()
        {
            // New lists on every call, so previously collected entries never carry over.
            ListOfFiveRxDataNotFoundInAbrechnung = new List<FiveRxDiffData>();
            ListOfFiveRxDataNotFoundInAbrechnungOrImageStatusIn95u98 = new List<FiveRxDiffData>();
            foreach(FiveRxDiffData dataFromFiveRx in ListOfFiveRxData)
            {   // Durchlaufe alle FiveRx-Rezeptdaten und pruefe, ob es diese in der aktuell importierten Abrechung (ListOfRezeptCore) gibt.
                // Both flags start true, so a record without any match in the billing ends up in
                // both lists.
                bool notFoundInAbrechnung = true;
                bool notFoundOrImageStatusIn95u98 = true;
                // Linear scan of all billing records for each FiveRx record, so the work grows
                // with the product of both list sizes.
                foreach(RezeptCore data in ListOfRezeptCore)
                {   // Iteriere alle CSV-Abrechnungsdaten.
                    if(dataFromFiveRx.muster16Id == data.muster16Id)
                    {   // FiveRx-Rezept wurde in der Abrechung gefunden.
                        notFoundInAbrechnung = false;
                        dataFromFiveRx.ImageStatusAsText = data.getImageStatusAsText();
                        // On a match, membership in the wider list depends only on the billing
                        // record's returned/resubmitted check.
                        notFoundOrImageStatusIn95u98 = data.isImageStatusOfRuecklaeuferOrWiedereinreicher();
                        // The first billing record with the same muster16Id decides; later
                        // duplicates are ignored.
                        break;  // FiveRx-Rezept gefunden.
                    }
                    // else ist wurde nicht gefunden. Suche im nächsten Abrechnungsdatensatz weiter.
                }

                // Example with three records: A has no match, B matches a returned status, C
                // matches a normal status. A lands in both lists, B only in the wider list and C
                // in neither.
                if(notFoundInAbrechnung)
                {   // FiveRx-Rezept wurde im Abgleich der Abrechung nicht gefunden. Also ist es ein Easytax-Rezept, dass beim Apothekenrechenzentrum liegt.
                    ListOfFiveRxDataNotFoundInAbrechnung.Add(dataFromFiveRx);
                }
                // A record can stay in only the first list only if notFoundOrImageStatusIn95u98
                // turned false, which needs a match. So every entry of the first list is also in
                // the second.
                if(notFoundOrImageStatusIn95u98)
                {
                    ListOfFiveRxDataNotFoundInAbrechnungOrImageStatusIn95u98.Add(dataFromFiveRx);
                }
            }
        }
        #endregion analyze

        #region update DataTableEasytaxRezepteNotFound
        /// <summary>
        /// Aktualisiert den Prüfstatus der Datentabelle.
        /// </summary>
        /// <param name="transaktionsNr"></param>
        /// <param name="pruefstatusAsText"></param>
        public void AktualisierePruefstatus(int transaktionsNr, string pruefstatusAsText)
        {
            // Compares via the cell's text parsed back to int. Only the first row with that number
            // is changed in each table.
            foreach(DataRow dataRow in DataTableEasytaxRezepteNotFound.Rows)
            {
                if(Convert.ToInt32(dataRow["TransaktionsNr"].ToString()) == transaktionsNr)
                {
                    dataRow["PruefStatus"] = pruefstatusAsText;
                    break;
                }
            }
            // The same prescription can appear in both tables, so both are updated to keep them
            // consistent.
            foreach (DataRow dataRow in DataTableEasytaxRezepteNotFoundOrImageStatusIn95u98.Rows)
            {
                if (Convert.ToInt32(dataRow["TransaktionsNr"].ToString()) == transaktionsNr)
                {
                    dataRow["PruefStatus"] = pruefstatusAsText;
                    break;
                }
            }
        }

        #endregion

        #region user interface
        public bool IsKomplettAbgeglichen()
        {
            // True when every FiveRx record was found in the billing. Matched returned/resubmitted
            // prescriptions do not prevent this.
            return (DataTableEasytaxRezepteNotFound.Rows.Count < 1);
        }

        public bool IsRuecklaueferOrWiedereinreicherAvailable()
        {
            // The wider table contains all rows of the narrower one plus the matched
            // returned/resubmitted prescriptions. A different count therefore means at least one
            // such prescription exists.
            return (DataTableEasytaxRezepteNotFound.Rows.Count != DataTableEasytaxRezepteNotFoundOrImageStatusIn95u98.Rows.Count);
        }
        #endregion
    }
}
