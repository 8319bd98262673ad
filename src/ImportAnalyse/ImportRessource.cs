/*
 * Turns an ImportAnalyseResult into DataTables and lookup indexes, grouped per pharmacy and payer,
 * for display. The constructor runs four passes over the result's lists in a fixed order. The
 * first builds payer summary rows keyed by TypApoIK. The second builds product rows split by
 * import code into five ApoIKKasse-keyed table sets. The third builds PIC lists keyed by product,
 * pharmacy, payer and code, and the fourth groups exchange alternatives by product and dispensing
 * date. The public getters only read these dictionaries and return null or an empty list for
 * unknown keys, while the key classes below give value equality so entries with equal fields share
 * one dictionary slot.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using De.BradeFen.CommonLib.Exceptions;


namespace De.BradeFen.CommonLib.Objects.ImportAnalyse
{
    /// <summary>
    /// Builds all tables and indexes eagerly in the constructor, so a caller needs only the
    /// analysis result and then queries by key.
    /// </summary>
    public class ImportResource
    {
        /// <summary>
        /// Prefix of every exchange table name; getAbgabedatumFromDataTable strips exactly its 10
        /// characters to recover the date text.
        /// </summary>
        private const string AUSTAUSCH = "Austausch-";

        /// <summary>
        /// Importanalyseresult out of Database 
        /// </summary>
        private ImportAnalyseResult importAnalyseResult = null;

        /// <summary>
        /// PIC lists per product, pharmacy, payer and import code; filled by generatePicListen,
        /// read by both getListOfPICsFor overloads.
        /// </summary>
        private Dictionary<PZNApoIKKasseImportKZ, List<PicApoIK>> dicPZNApoIKKasseImportKZ = new Dictionary<PZNApoIKKasseImportKZ, List<PicApoIK>>();
        /// <summary>
        /// Exchange alternatives per product and calendar day; a PZNAbgabedatum key drops the time
        /// of day, so entries from the same day share one list.
        /// </summary>
        private Dictionary<PZNAbgabedatum, List<PznAustausch>> dicPZNAbgabedatum = new Dictionary<PZNAbgabedatum, List<PznAustausch>>();
        /// <summary>
        /// Distinct dispensing days per requested product, in first-seen order; getListOfTablesFor
        /// walks this list to find keys into dicPZNAbgabedatum.
        /// </summary>
        private Dictionary<long, List<DateTime>> dicPZNs = new Dictionary<long, List<DateTime>>();
        /// <summary>
        /// One summary table per type and pharmacy; each imported payer record becomes one row in
        /// the table of its key.
        /// </summary>
        private Dictionary<TypApoIK, DataTable> dicKassenDataTables = new Dictionary<TypApoIK, DataTable>();
        /// <summary>
        /// Exposes the live dictionary itself, so a caller who changes it changes what
        /// getKassenDataTableFor returns.
        /// </summary>
        public Dictionary<TypApoIK, DataTable> DicKassenDataTables { get { return dicKassenDataTables; } }
        /// <summary>
        /// Passes through to the analysis result; throws NullReferenceException if the instance was
        /// built with a null result.
        /// </summary>
        public List<Mandant> ListOfMandanten { get { return importAnalyseResult.ListOfMandanten; } }
        /// <summary>
        /// The next five dictionaries share one row layout (definePZNsDataTable) and differ only in
        /// which import code feeds them: "O", "P", "N", "X", or every code for the "Alle" set.
        /// </summary>
        private Dictionary<ApoIKKasse, DataTable> dicOriginaleDataTables = new Dictionary<ApoIKKasse, DataTable>();
        private Dictionary<ApoIKKasse, DataTable> dicPreisGuenstigeDataTables = new Dictionary<ApoIKKasse, DataTable>();
        private Dictionary<ApoIKKasse, DataTable> dicNichtPreisGuenstigeDataTables = new Dictionary<ApoIKKasse, DataTable>();
        private Dictionary<ApoIKKasse, DataTable> dicNichtRelevantDataTables = new Dictionary<ApoIKKasse, DataTable>();
        private Dictionary<ApoIKKasse, DataTable> dicAlleDataTables = new Dictionary<ApoIKKasse, DataTable>();

        /// <summary>
        /// Step order matters: generatePZNUebersicht throws on an unknown import code, which stops
        /// construction before the PIC lists and alternatives are built. generateAlternativen reads
        /// manufacturer data through Hersteller.getFromDB for each exchange entry.
        /// </summary>
        public ImportResource(ImportAnalyseResult importAnalyseResult)
        {
            this.importAnalyseResult = importAnalyseResult;
            generateKassenUebersicht();
            generatePZNUebersicht();
            generatePicListen();
            generateAlternativen();
        }

        /// <summary>
        /// Groups payer records by type and apoIK. The first record of a key creates the table, and
        /// later ones append rows, so one table can hold many payers.
        /// </summary>
        private void generateKassenUebersicht()
        {
            foreach (ImportKassenDaten kassenDaten in importAnalyseResult.ListOfImportKassenDaten)
            {
                TypApoIK key = new TypApoIK(kassenDaten.typ, kassenDaten.apoIK);
                DataTable dtValue = null;
                // ContainsKey followed by TryGetValue performs two lookups; the value found is the
                // same table that was stored when the key was first seen.
                if (DicKassenDataTables.ContainsKey(key))
                {
                    DicKassenDataTables.TryGetValue(key, out dtValue);
                }
                else
                {
                    // neu anlegen
                    dtValue = defineDataTableKostentraeger(key);
                    DicKassenDataTables.Add(key, dtValue);
                }

                addKassenToDataTable(kassenDaten, dtValue);
            }
        }

        /// <summary>
        /// Copies one payer record into a new row. Three columns are computed through methods on
        /// the record instead of plain fields.
        /// </summary>
        private void addKassenToDataTable(ImportKassenDaten kd, DataTable kassenDataTable)
        {
            DataRow kassenRow = kassenDataTable.NewRow();
            kassenRow["Typ"] = kd.typ;
            kassenRow["ApoIK"] = kd.apoIK;
            kassenRow["KostentraegerIK"] = kd.kostentraegerIK;
            kassenRow["KBZ"] = kd.kbz;
            kassenRow["KassenName"] = kd.kassenName;
            kassenRow["Packungen"] = kd.packungen;
            kassenRow["GuthabenAlt"] = kd.guthabenAlt;
            kassenRow["GuthabenNeu"] = kd.guthabenNeu;
            kassenRow["GuthabenDiff"] = kd.getKuerzungGuthaben();
            // The effective cut is computed for the billing month in JJJJMM form taken from the
            // analysis result.
            kassenRow["EffektiveKuerzung"] = kd.getEffektiveKuerzung(importAnalyseResult.getAbrechnungsmonatAsJJJJMM());
            kassenRow["WertDerOriginale"] = kd.wertOriginale;
            kassenRow["ImportUmsatz"] = kd.importUmsatz;
            kassenRow["ZuErzieltendeEinsparung"] = kd.getZuErzielendeEinsparung();
            kassenRow["ErzielteEinsparung"] = kd.getErzielteEinsparung();
            kassenRow["TheoretischerUmsatz"] = kd.theoretischerUmsatz;
            kassenRow["MaxEinsparung"] = kd.maxEinsparung;

            kassenDataTable.Rows.Add(kassenRow);
        }

        /// <summary>
        /// The table name is Typ followed by ApoIK with no separator, e.g. Typ "X" and ApoIK 123
        /// give "X123". Lookups go through the dictionary key, not this name.
        /// </summary>
        private DataTable defineDataTableKostentraeger(TypApoIK typApoIK)
        {
            DataTable kassenDataTable = new DataTable(typApoIK.Typ + typApoIK.ApoIK.ToString());
            kassenDataTable.Columns.Add("Typ", Type.GetType("System.String"));
            kassenDataTable.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            kassenDataTable.Columns.Add("KostentraegerIK", Type.GetType("System.Int32"));
            kassenDataTable.Columns.Add("KBZ", Type.GetType("System.String"));
            kassenDataTable.Columns.Add("KassenName", Type.GetType("System.String"));
            kassenDataTable.Columns.Add("Packungen", Type.GetType("System.Int32"));
            kassenDataTable.Columns.Add("GuthabenAlt", Type.GetType("System.Double"));
            kassenDataTable.Columns.Add("GuthabenNeu", Type.GetType("System.Double"));
            kassenDataTable.Columns.Add("GuthabenDiff", Type.GetType("System.Double"));
            kassenDataTable.Columns.Add("EffektiveKuerzung", Type.GetType("System.Double"));
            kassenDataTable.Columns.Add("WertDerOriginale", Type.GetType("System.Double"));
            kassenDataTable.Columns.Add("ImportUmsatz", Type.GetType("System.Double"));
            kassenDataTable.Columns.Add("ZuErzieltendeEinsparung", Type.GetType("System.Double"));
            kassenDataTable.Columns.Add("ErzielteEinsparung", Type.GetType("System.Double"));
            kassenDataTable.Columns.Add("TheoretischerUmsatz", Type.GetType("System.Double"));
            kassenDataTable.Columns.Add("MaxEinsparung", Type.GetType("System.Double"));
            return kassenDataTable;
        }

        /// <summary>
        /// Returns the summary table as object, or null when no record had this type and pharmacy.
        /// </summary>
        public object getKassenDataTableFor(TypApoIK typApoIK)
        {
            DataTable returnValue = null;
            DicKassenDataTables.TryGetValue(typApoIK, out returnValue);

            return returnValue;
        }

        /// <summary>
        /// Aggregates product records into per-pharmacy-and-payer tables and, when any client is a
        /// head pharmacy, also into a combined key with pharmacy 0. For example, suppose two
        /// records share a PZN and a payer, one from pharmacy 111 with 2 packs and one from 222
        /// with 3 packs. Then (111,k) shows 2, (222,k) shows 3 and (0,k) shows 5.
        /// </summary>
        private void generatePZNUebersicht()
        {
            foreach (ImportPznDaten itemIPD in importAnalyseResult.ListOfImportPznDaten)
            {
                // Records with zero or negative packs never reach any table, although
                // generatePicListen still lists them.
                if (itemIPD.packungen < 1)
                    continue;

                ApoIKKasse key = new ApoIKKasse(itemIPD.apoIK, itemIPD.kostentraegerIK);
                ApoIKKasse keyHA = null; // hauptapotheke apothekenIK = 0 wird auch erstellt
                // hasHauptApotheke scans the client list again for each record; its answer is the
                // same for every record in one run.
                if (hasHauptApotheke())
                {
                    keyHA = new ApoIKKasse(0, itemIPD.kostentraegerIK);
                }

                // Each record always goes into the "Alle" set and additionally into exactly one
                // code-specific set below.
                addToAlle(itemIPD, key);
                if (keyHA != null)
                {
                    addToAlle(itemIPD, keyHA);
                }

                if (itemIPD.importKZ.Equals("O"))
                {
                    addToOriginale(itemIPD, key);
                    if (keyHA != null)
                    {
                        addToOriginale(itemIPD, keyHA);
                    }
                }
                else if (itemIPD.importKZ.Equals("N"))
                {
                    addToNichtPreisGuenstige(itemIPD, key);
                    if (keyHA != null)
                    {
                        addToNichtPreisGuenstige(itemIPD, keyHA);
                    }
                }
                else if (itemIPD.importKZ.Equals("P"))
                {
                    addToPreisGuenstige(itemIPD, key);
                    if (keyHA != null)
                    {
                        addToPreisGuenstige(itemIPD, keyHA);
                    }
                }
                else if (itemIPD.importKZ.Equals("X"))
                {
                    addToNichtRelevant(itemIPD, key);
                    if (keyHA != null)
                    {
                        addToNichtRelevant(itemIPD, keyHA);
                    }
                }
                else
                {
                    // Any code other than O, N, P or X aborts the whole constructor; rows already
                    // added by earlier records are then discarded with the instance.
                    throw new UnbekanntesImportKennzeichenException("Für die PZN: " + itemIPD.pzn + " wurde ein unbekanntes Import-Kennzeichen '" + itemIPD.importKZ + "' verwendet.");
                }
            }
        }

        /// <summary>
        /// Selects the set by import code; "A", any other string and null all fall to default and
        /// return the "Alle" table. The result is null when that set has no table for the key.
        /// </summary>
        public DataTable getPZNDataTableFor(ApoIKKasse apoIKKasse, string importKZ)
        {
            DataTable returnValue = null;
            switch (importKZ)
            {
                case "O":
                    dicOriginaleDataTables.TryGetValue(apoIKKasse, out returnValue);
                    break;
                case "X":
                    dicNichtRelevantDataTables.TryGetValue(apoIKKasse, out returnValue);
                    break;
                case "N":
                    dicNichtPreisGuenstigeDataTables.TryGetValue(apoIKKasse, out returnValue);
                    break;
                case "P":
                    dicPreisGuenstigeDataTables.TryGetValue(apoIKKasse, out returnValue);
                    break;
                case "A":
                default:
                    dicAlleDataTables.TryGetValue(apoIKKasse, out returnValue);
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Merges a record into the "Alle" table of its key. When a row with the same PZN exists,
        /// Packungen, ErzielteEinsparung and MaxEinsparung are summed into it; otherwise a new row
        /// is added. For example, an existing row with 4 packs and savings 12.5, merged with a
        /// record of 2 packs and 3.0, becomes 6 and 15.5.
        /// </summary>
        private void addToAlle(ImportPznDaten pd, ApoIKKasse key)
        {
            DataTable dtValue = null;
            if (dicAlleDataTables.ContainsKey(key))
            {
                dicAlleDataTables.TryGetValue(key, out dtValue);
                // DataTable.Select uses a filter expression with the numeric PZN inserted as a
                // literal. Only the first match is updated, and the merge keeps each table to one
                // row per PZN.
                DataRow[] drArray = dtValue.Select("PZN = " + pd.pzn);
                if (drArray == null || drArray.Length == 0)
                {
                    addRowToPZNsDataTable(dtValue, pd);
                }
                else
                {
                    // Cell values go through ToString and Convert to turn the boxed column value
                    // back into a number before adding.
                    int packungen = Convert.ToInt32(drArray[0]["Packungen"].ToString());
                    packungen = packungen + pd.packungen;
                    drArray[0]["Packungen"] = packungen;

                    double ee = Convert.ToDouble(drArray[0]["ErzielteEinsparung"].ToString());
                    ee = ee + pd.erzielteEinsparung;
                    drArray[0]["ErzielteEinsparung"] = ee;

                    double maxEe = Convert.ToDouble(drArray[0]["MaxEinsparung"].ToString());
                    maxEe = maxEe + pd.weitereMaxEinsparung;
                    drArray[0]["MaxEinsparung"] = maxEe;
                }
            }
            else
            {
                // The first record for a key creates the table, registers it and becomes its first
                // row, so no table is ever stored empty.
                dtValue = defineDataTablePznAlle(key);
                dicAlleDataTables.Add(key, dtValue);
                addRowToPZNsDataTable(dtValue, pd);
            }
        }

        /// <summary>
        /// Same merge as addToAlle, limited to records with code "O".
        /// </summary>
        private void addToOriginale(ImportPznDaten pd, ApoIKKasse key)
        {
            DataTable dtValue = null;
            if (dicOriginaleDataTables.ContainsKey(key))
            {
                dicOriginaleDataTables.TryGetValue(key, out dtValue);
                DataRow[] drArray = dtValue.Select("PZN = " + pd.pzn);
                if (drArray == null || drArray.Length == 0)
                {
                    addRowToPZNsDataTable(dtValue, pd);
                }
                else
                {
                    int packungen = Convert.ToInt32(drArray[0]["Packungen"].ToString());
                    packungen = packungen + pd.packungen;
                    drArray[0]["Packungen"] = packungen;

                    double ee = Convert.ToDouble(drArray[0]["ErzielteEinsparung"].ToString());
                    ee = ee + pd.erzielteEinsparung;
                    drArray[0]["ErzielteEinsparung"] = ee;

                    double maxEe = Convert.ToDouble(drArray[0]["MaxEinsparung"].ToString());
                    maxEe = maxEe + pd.weitereMaxEinsparung;
                    drArray[0]["MaxEinsparung"] = maxEe;
                }
            }
            else
            {
                dtValue = defineDataTablePznOriginale(key);
                dicOriginaleDataTables.Add(key, dtValue);
                addRowToPZNsDataTable(dtValue, pd);
            }
        }

        /// <summary>
        /// Narrows the month value to short; a four-digit JJMM value fits within the short range.
        /// </summary>
        public short getAbrechnungsmonatAsJJMM()
        {
            return (short)importAnalyseResult.getAbrechnungsmonatAsJJMM();
        }

        public int getAbrechnungsmonatAsJJJJMM()
        {
            return importAnalyseResult.getAbrechnungsmonatAsJJJJMM();
        }

        /// <summary>
        /// Same merge as addToAlle for records with code "N".
        /// </summary>
        private void addToNichtPreisGuenstige(ImportPznDaten pd, ApoIKKasse key)
        {
            DataTable dtValue = null;
            if (dicNichtPreisGuenstigeDataTables.ContainsKey(key))
            {
                dicNichtPreisGuenstigeDataTables.TryGetValue(key, out dtValue);
                DataRow[] drArray = dtValue.Select("PZN = " + pd.pzn);
                if (drArray == null || drArray.Length == 0)
                {
                    addRowToPZNsDataTable(dtValue, pd);
                }
                else
                {
                    int packungen = Convert.ToInt32(drArray[0]["Packungen"].ToString());
                    packungen = packungen + pd.packungen;
                    drArray[0]["Packungen"] = packungen;

                    double ee = Convert.ToDouble(drArray[0]["ErzielteEinsparung"].ToString());
                    ee = ee + pd.erzielteEinsparung;
                    drArray[0]["ErzielteEinsparung"] = ee;

                    double maxEe = Convert.ToDouble(drArray[0]["MaxEinsparung"].ToString());
                    maxEe = maxEe + pd.weitereMaxEinsparung;
                    drArray[0]["MaxEinsparung"] = maxEe;
                }
            }
            else
            {
                dtValue = defineDataTablePznNichtPreisGuenstige(key);
                dicNichtPreisGuenstigeDataTables.Add(key, dtValue);
                addRowToPZNsDataTable(dtValue, pd);
            }
        }

        /// <summary>
        /// Same merge as addToAlle for records with code "P".
        /// </summary>
        private void addToPreisGuenstige(ImportPznDaten pd, ApoIKKasse key)
        {
            DataTable dtValue = null;
            if (dicPreisGuenstigeDataTables.ContainsKey(key))
            {
                dicPreisGuenstigeDataTables.TryGetValue(key, out dtValue);
                DataRow[] drArray = dtValue.Select("PZN = " + pd.pzn);
                if (drArray == null || drArray.Length == 0)
                {
                    addRowToPZNsDataTable(dtValue, pd);
                }
                else
                {
                    int packungen = Convert.ToInt32(drArray[0]["Packungen"].ToString());
                    packungen = packungen + pd.packungen;
                    drArray[0]["Packungen"] = packungen;

                    double ee = Convert.ToDouble(drArray[0]["ErzielteEinsparung"].ToString());
                    ee = ee + pd.erzielteEinsparung;
                    drArray[0]["ErzielteEinsparung"] = ee;

                    double maxEe = Convert.ToDouble(drArray[0]["MaxEinsparung"].ToString());
                    maxEe = maxEe + pd.weitereMaxEinsparung;
                    drArray[0]["MaxEinsparung"] = maxEe;
                }
            }
            else
            {
                dtValue = defineDataTablePznPreisGuenstige(key);
                dicPreisGuenstigeDataTables.Add(key, dtValue);
                addRowToPZNsDataTable(dtValue, pd);
            }
        }

        /// <summary>
        /// For code "X" only Packungen is summed on a repeated PZN; ErzielteEinsparung and
        /// MaxEinsparung keep the values of the row's first record.
        /// </summary>
        private void addToNichtRelevant(ImportPznDaten pd, ApoIKKasse key)
        {
            DataTable dtValue = null;
            if (dicNichtRelevantDataTables.ContainsKey(key))
            {
                dicNichtRelevantDataTables.TryGetValue(key, out dtValue);
                DataRow[] drArray = dtValue.Select("PZN = " + pd.pzn);
                if (drArray == null || drArray.Length == 0)
                {
                    addRowToPZNsDataTable(dtValue, pd);
                }
                else
                {
                    int packungen = Convert.ToInt32(drArray[0]["Packungen"].ToString());
                    packungen = packungen + pd.packungen;
                    drArray[0]["Packungen"] = packungen;
                }
            }
            else
            {
                dtValue = defineDataTablePznNichtRelevant(key);
                dicNichtRelevantDataTables.Add(key, dtValue);
                addRowToPZNsDataTable(dtValue, pd);
            }
        }

        /// <summary>
        /// The five table factories below differ only in the name prefix. The name is prefix +
        /// ApoIK + KassenIK, so pharmacy 0 and payer 123 give "Originale0123".
        /// </summary>
        private DataTable defineDataTablePznOriginale(ApoIKKasse apoIKKasse)
        {
            DataTable pznsDataTable = new DataTable("Originale" + apoIKKasse.ApoIK.ToString() + apoIKKasse.KassenIK.ToString());
            definePZNsDataTable(pznsDataTable);
            return pznsDataTable;
        }

        private DataTable defineDataTablePznPreisGuenstige(ApoIKKasse apoIKKasse)
        {
            DataTable pznsDataTable = new DataTable("PG" + apoIKKasse.ApoIK.ToString() + apoIKKasse.KassenIK.ToString());
            definePZNsDataTable(pznsDataTable);
            return pznsDataTable;
        }

        private DataTable defineDataTablePznNichtPreisGuenstige(ApoIKKasse apoIKKasse)
        {
            DataTable pznsDataTable = new DataTable("NPG" + apoIKKasse.ApoIK.ToString() + apoIKKasse.KassenIK.ToString());
            definePZNsDataTable(pznsDataTable);
            return pznsDataTable;
        }

        private DataTable defineDataTablePznAlle(ApoIKKasse apoIKKasse)
        {
            DataTable pznsDataTable = new DataTable("A" + apoIKKasse.ApoIK.ToString() + apoIKKasse.KassenIK.ToString());
            definePZNsDataTable(pznsDataTable);
            return pznsDataTable;
        }

        private DataTable defineDataTablePznNichtRelevant(ApoIKKasse apoIKKasse)
        {
            DataTable pznsDataTable = new DataTable("X" + apoIKKasse.ApoIK.ToString() + apoIKKasse.KassenIK.ToString());
            definePZNsDataTable(pznsDataTable);
            return pznsDataTable;
        }

        /// <summary>
        /// Common product-row layout for all five sets. KassenName is defined, but
        /// addRowToPZNsDataTable writes no value into it.
        /// </summary>
        private void definePZNsDataTable(DataTable dt)
        {
            dt.Columns.Add("PZN", Type.GetType("System.Int64"));
            dt.Columns.Add("Kurzname", Type.GetType("System.String"));
            dt.Columns.Add("Form", Type.GetType("System.String"));
            dt.Columns.Add("Menge", Type.GetType("System.String"));
            dt.Columns.Add("KassenName", Type.GetType("System.String"));
            dt.Columns.Add("Packungen", Type.GetType("System.Int32"));
            dt.Columns.Add("ErzielteEinsparung", Type.GetType("System.Double"));
            dt.Columns.Add("MaxEinsparung", Type.GetType("System.Double"));
            dt.Columns.Add("Kriterium", Type.GetType("System.String"));
        }

        /// <summary>
        /// Creates a row from a single record. Later records with the same PZN are merged into it
        /// by the addTo methods instead of producing further rows.
        /// </summary>
        private void addRowToPZNsDataTable(DataTable dt, ImportPznDaten pd)
        {
            DataRow pznsRow = dt.NewRow();
            pznsRow["PZN"] = pd.pzn;
            pznsRow["Kurzname"] = pd.artikelBezeichung;
            pznsRow["Form"] = pd.form;
            pznsRow["Menge"] = pd.menge;
            pznsRow["Packungen"] = pd.packungen;
            pznsRow["ErzielteEinsparung"] = pd.erzielteEinsparung;
            pznsRow["MaxEinsparung"] = pd.weitereMaxEinsparung;
            pznsRow["Kriterium"] = pd.kriterium;
            dt.Rows.Add(pznsRow);
        }

        /// <summary>
        /// Builds two indexes from the exchange list: the alternatives per product and day, and the
        /// distinct days per product. The manufacturer name and place are then looked up and
        /// written onto the exchange object itself. Because the list holds that same object, tables
        /// built later by addRowToAustauschPZNsDataTable show these values.
        /// </summary>
        private void generateAlternativen()
        {
            foreach (PznAustausch item in importAnalyseResult.ListOfPznAustausch)
            {
                PZNAbgabedatum key = new PZNAbgabedatum(item.pznAnfrage, item.getAbgabedatumAnfrageAsDateTime());
                List<PznAustausch> listOfPznAustausch = null; ;
                dicPZNAbgabedatum.TryGetValue(key, out listOfPznAustausch);
                if (listOfPznAustausch == null)
                {
                    listOfPznAustausch = new List<PznAustausch>();
                    dicPZNAbgabedatum.Add(key, listOfPznAustausch);
                }

                // Contains uses PznAustausch's Equals, so an entry equal to one already listed for
                // the same product and day is not added twice.
                if (!listOfPznAustausch.Contains(item))
                {
                    listOfPznAustausch.Add(item);
                }

                List<DateTime> listOfAbgabedatum = null;
                dicPZNs.TryGetValue(item.pznAnfrage, out listOfAbgabedatum);
                if (listOfAbgabedatum == null)
                {
                    listOfAbgabedatum = new List<DateTime>();
                    listOfAbgabedatum.Add(item.getAbgabedatumAnfrageAsDateTime());
                    dicPZNs.Add(item.pznAnfrage, listOfAbgabedatum);
                }
                else
                {
                    // Keeps each day only once per product, so one table per day is produced
                    // later.
                    if (!listOfAbgabedatum.Contains(item.getAbgabedatumAnfrageAsDateTime())) listOfAbgabedatum.Add(item.getAbgabedatumAnfrageAsDateTime());
                }

                Hersteller herst = Hersteller.getFromDB(item.herstellerNr);
                item.HerstellerName = herst.getName();
                item.HerstellerOrt = herst.getOrt();
            }
        }

        /// <summary>
        /// Returns one new exchange table per dispensing day of the product, or an empty list when
        /// the product had no exchange entries.
        /// </summary>
        public List<DataTable> getPZNAustauschDataTablesFor(long pzn)
        {
            List<DateTime> listOfAbgabedatum = null;
            dicPZNs.TryGetValue(pzn, out listOfAbgabedatum);

            if (listOfAbgabedatum != null)
            {
                return getListOfTablesFor(pzn, listOfAbgabedatum);
            }
            else
            {
                return new List<DataTable>();
            }
        }

        /// <summary>
        /// Builds fresh DataTables on every call in the order of the stored days. Repeated calls
        /// therefore return distinct table objects with equal content.
        /// </summary>
        private List<DataTable> getListOfTablesFor(long pzn, List<DateTime> listOfAbgabedatum)
        {
            List<DataTable> returnValue = new List<DataTable>();
            foreach (DateTime item in listOfAbgabedatum)
            {
                List<PznAustausch> pznsAustausch = null;
                PZNAbgabedatum key = new PZNAbgabedatum(pzn, item);
                dicPZNAbgabedatum.TryGetValue(key, out pznsAustausch);

                // A day is listed in dicPZNs only together with a list in dicPZNAbgabedatum, so
                // this check normally passes; it guards the lookup rather than the data.
                if (pznsAustausch != null)
                {
                    DataTable dtValue = defineDataTableAustauschPZNs(item);
                    returnValue.Add(dtValue);
                    foreach (PznAustausch item2 in pznsAustausch)
                    {
                        addRowToAustauschPZNsDataTable(dtValue, item2);
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Recovers the date text by dropping the first 10 characters of the table name. Names
        /// shorter than the prefix make Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public string getAbgabedatumFromDataTable(DataTable dt)
        {
            return dt.TableName.Substring(AUSTAUSCH.Length, (dt.TableName.Length - AUSTAUSCH.Length));
        }

        /// <summary>
        /// The name is the prefix plus the calendar day formatted by Tools.getDDpMMpYYYY, which
        /// getAbgabedatumFromDataTable later reverses.
        /// </summary>
        private DataTable defineDataTableAustauschPZNs(DateTime abgabedatum)
        {
            DataTable pznsDataTable = new DataTable(AUSTAUSCH + Tools.getDDpMMpYYYY(abgabedatum.Date));
            pznsDataTable.Columns.Add("PZN", Type.GetType("System.Int64"));
            pznsDataTable.Columns.Add("Kurzname", Type.GetType("System.String"));
            pznsDataTable.Columns.Add("Form", Type.GetType("System.String"));
            pznsDataTable.Columns.Add("Menge", Type.GetType("System.String"));
            pznsDataTable.Columns.Add("ApoEK", Type.GetType("System.Double"));
            pznsDataTable.Columns.Add("ApoVK", Type.GetType("System.Double"));
            pznsDataTable.Columns.Add("ApoVKnettoAlternative", Type.GetType("System.Double"));
            pznsDataTable.Columns.Add("ApoVKnettoOriginal", Type.GetType("System.Double"));
            pznsDataTable.Columns.Add("Einsparung", Type.GetType("System.Double"));
            pznsDataTable.Columns.Add("HerstellerName", Type.GetType("System.String"));
            pznsDataTable.Columns.Add("HerstellerOrt", Type.GetType("System.String"));
            return pznsDataTable;
        }

        /// <summary>
        /// The PZN column holds the alternative product, not the requested one. The manufacturer
        /// columns come from the values set in generateAlternativen.
        /// </summary>
        private void addRowToAustauschPZNsDataTable(DataTable dt, PznAustausch pa)
        {
            DataRow pznsRow = dt.NewRow();
            pznsRow["PZN"] = pa.pznAlternative;
            pznsRow["Kurzname"] = pa.artikelBezeichung;
            pznsRow["Form"] = pa.form;
            pznsRow["Menge"] = pa.menge;
            pznsRow["ApoEK"] = pa.apoEKnetto;
            pznsRow["ApoVK"] = pa.apoVKBrutto;
            pznsRow["ApoVKnettoAlternative"] = pa.nettoVKAlternative;
            pznsRow["ApoVKnettoOriginal"] = pa.nettoVKOrig;
            pznsRow["Einsparung"] = pa.einsparung;
            pznsRow["HerstellerName"] = pa.HerstellerName;
            pznsRow["HerstellerOrt"] = pa.HerstellerOrt;
            dt.Rows.Add(pznsRow);
        }

        /// <summary>
        /// Returns the name of the first client with this IK in list order, or "unbekannt" when
        /// none matches. Several entries with the same IK but different months therefore resolve to
        /// the first.
        /// </summary>
        public string getAponameForApoIK(int apoIK)
        {
            foreach (Mandant mandant in importAnalyseResult.ListOfMandanten)
            {
                if (mandant.apothekenIK == apoIK)
                {
                    return mandant.apoName;
                }
            }

            return "unbekannt";
        }

        /// <summary>
        /// Ermittle für ApothekenIK, ob diese eine Hauptapotheke ist
        /// </summary>
        /// <param name="apoIK"></param>
        /// <returns>true, false wenn kein Eintrag für AIK gefunden</returns>
        public bool isHauptApotheke(int apoIK)
        {
            foreach (Mandant mandant in importAnalyseResult.ListOfMandanten)
            {
                if (mandant.apothekenIK == apoIK && mandant.isHauptApo)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Teste die Liste der Mandanten auf eine Hauptapotheke
        /// </summary>
        /// <returns>true, wenn Hauptapotheke gefunden</returns>
        public bool hasHauptApotheke()
        {
            foreach (Mandant mandant in importAnalyseResult.ListOfMandanten)
            {
                if (mandant.isHauptApo)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Test auf reine Einzelapotheken
        /// </summary>
        /// <returns>true, wenn keine Hauptapotheken in der Liste enthalten</returns>
        public bool hasOnlyEinzelApotheken()
        {
            bool hasHA = false;
            bool hasF = false;
            foreach (Mandant mandant in importAnalyseResult.ListOfMandanten)
            {
                if (mandant.isHauptApo) hasHA = true;
                if (mandant.isFiliale) hasF = true;
            }
            return !hasHA && !hasF;
        }

        /// <summary>
        /// Test nach reinen Filialen
        /// </summary>
        /// <param name="listOfMandanten"></param>
        /// <returns>true, wenn Filialen</returns>
        public bool hasOnlyFilialApotheken(List<Mandant> listOfMandanten)
        {
            foreach (Mandant mandant in listOfMandanten)
            {
                if (mandant.isFiliale == false) return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up by exact code match; an unknown combination yields a new empty list, while a
        /// known one returns the stored list itself, so changes by the caller affect later calls.
        /// </summary>
        public List<PicApoIK> getListOfPICsFor(long pzn, int apoIK, int kostentraegerIK, string importKZ)
        {
            PZNApoIKKasseImportKZ key = new PZNApoIKKasseImportKZ(pzn, apoIK, kostentraegerIK, importKZ);
            List<PicApoIK> returnValue = null;
            dicPZNApoIKKasseImportKZ.TryGetValue(key, out returnValue);
            if (returnValue == null) return new List<PicApoIK>();
            return returnValue;
        }

        /// <summary>
        /// Concatenates the lists for O, N, P and X in that order into a new list; PICs stored
        /// under any other code are not included.
        /// </summary>
        public List<PicApoIK> getListOfPICsFor(long pzn, int apoIK, int kostentraegerIK)
        {
            List<PicApoIK> returnValue = new List<PicApoIK>();
            List<PicApoIK> result = getListOfPICsFor(pzn, apoIK, kostentraegerIK, "O");
            returnValue.AddRange(result);
            List<PicApoIK> result2 = getListOfPICsFor(pzn, apoIK, kostentraegerIK, "N");
            returnValue.AddRange(result2);
            List<PicApoIK> result3 = getListOfPICsFor(pzn, apoIK, kostentraegerIK, "P");
            returnValue.AddRange(result3);
            List<PicApoIK> result4 = getListOfPICsFor(pzn, apoIK, kostentraegerIK, "X");
            returnValue.AddRange(result4);
            return returnValue;
        }

        /// <summary>
        /// Adds one PicApoIK per record, with no merging and including records with zero packs.
        /// Repeated records therefore produce repeated entries.
        /// </summary>
        private void generatePicListen()
        {
            foreach (ImportPznDaten item in importAnalyseResult.ListOfImportPznDaten)
            {
                PZNApoIKKasseImportKZ key = new PZNApoIKKasseImportKZ(item.pzn, item.apoIK, item.kostentraegerIK, item.importKZ);
                List<PicApoIK> listOfPIC = null;
                dicPZNApoIKKasseImportKZ.TryGetValue(key, out listOfPIC);
                if (listOfPIC == null)
                {
                    listOfPIC = new List<PicApoIK>();
                    dicPZNApoIKKasseImportKZ.Add(key, listOfPIC);
                }

                listOfPIC.Add(new PicApoIK(item.pic, item.apoIK));
            }
        }

    }

    /// <summary>
    /// Client entry read from XML. Equality covers only apothekenIK and jjmm, so entries for the
    /// same pharmacy and month count as equal even when names or flags differ.
    /// </summary>
    [XmlRoot("Mandant")]
    public class Mandant
    {
        [XmlElement("apothekenIK")]
        public Int32 apothekenIK;
        [XmlElement("jjmm")]
        public Int32 jjmm;
        [XmlElement("hauptMandant")]
        public string hauptMandant;
        [XmlElement("subMandant")]
        public string subMandant;
        [XmlElement("apoName")]
        public string apoName;
        [XmlElement("hauptApoIk")]
        public int hauptApoIk;
        [XmlElement("isHauptApo")]
        public bool isHauptApo;
        [XmlElement("isFiliale")]
        public bool isFiliale;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public Mandant()
        {
        }

        public override string ToString()
        {
            return "Mandant [apothekenIK=" + apothekenIK + ", jjmm=" + jjmm + ", hauptMandant=" + hauptMandant + ", subMandant=" + subMandant + ", apoName=" + apoName + ", hauptApoIk=" + hauptApoIk + ", isHauptApo=" + isHauptApo + ", isFiliale=" + isFiliale + "]";
        }

        /// <summary>
        /// Uses the same two fields as GetHashCode, so equal entries land in the same hash bucket.
        /// </summary>
        public override bool Equals(Object obj)
        {
            Mandant other = obj as Mandant;
            return other != null && apothekenIK == other.apothekenIK && jjmm == other.jjmm;
        }

        public override int GetHashCode()
        {
            int hashCode = 1097742081;
            hashCode = hashCode * -1521134295 + apothekenIK.GetHashCode();
            hashCode = hashCode * -1521134295 + jjmm.GetHashCode();
            return hashCode;
        }
    }



    /// <summary>
    /// PZN + abgabedatum 
    /// </summary>
    public class PZNAbgabedatum
    {
        private long pzn;
        private DateTime abgabedatum;

        public PZNAbgabedatum(long pzn, DateTime abgabedatum)
        {
            Pzn = pzn;
            this.abgabedatum = abgabedatum.Date;
        }

        /// <summary>
        /// The setters can change a key's hash; a key must not be changed while it is stored in a
        /// dictionary, or it can no longer be found there.
        /// </summary>
        public long Pzn { get => pzn; set => pzn = value; }
        public System.DateTime Abgabedatum { get => abgabedatum;
            set => abgabedatum = value.Date; }

        public override bool Equals(Object obj)
        {
            PZNAbgabedatum other = obj as PZNAbgabedatum;
            return other != null && Pzn == other.Pzn && Abgabedatum == other.Abgabedatum;
        }

        /// <summary>
        /// Combines the fields in the same order as Equals compares them; equal keys give equal
        /// hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 1351644989;
            hashCode = hashCode * -1521134295 + Pzn.GetHashCode();
            hashCode = hashCode * -1521134295 + Abgabedatum.GetHashCode();
            return hashCode;
        }        
    }

    /// <summary>
    /// Pairs a PIC with the pharmacy IK of the record it came from; equal when both numbers match.
    /// </summary>
    public class PicApoIK
    {
        private int pic;
        private int apoIK;

        public PicApoIK(int pic, int apoIK)
        {
            Pic = pic;
            ApoIK = apoIK;
        }

        public int Pic { get => pic; set => pic = value; }
        public int ApoIK { get => apoIK; set => apoIK = value; }

        public override bool Equals(Object obj)
        {
            PicApoIK other = obj as PicApoIK;
            return other != null && Pic == other.Pic && ApoIK == other.ApoIK;
        }

        public override int GetHashCode()
        {
            int hashCode = 1556920708;
            hashCode = hashCode * -1521134295 + Pic.GetHashCode();
            hashCode = hashCode * -1521134295 + ApoIK.GetHashCode();
            return hashCode;
        }
    }

    /// <summary>
    /// Four-part dictionary key. importKZ is compared with string ==, which is case-sensitive, so
    /// "o" and "O" are different keys.
    /// </summary>
    public class PZNApoIKKasseImportKZ
    {
        private Int64 pzn;
        private int apoIK;
        private int kostentragerIK;
        private string importKZ;

        public PZNApoIKKasseImportKZ(long pzn, int apoIK, int kostentragerIK, string importKZ)
        {
            this.pzn = pzn;
            this.apoIK = apoIK;
            this.kostentragerIK = kostentragerIK;
            this.importKZ = importKZ;
        }

        public long Pzn { get => pzn; set => pzn = value; }
        public int ApoIK { get => apoIK; set => apoIK = value; }
        public string ImportKZ { get => importKZ; set => importKZ = value; }
        public int KostentragerIK { get => kostentragerIK; }

        public override bool Equals(Object obj)
        {
            PZNApoIKKasseImportKZ other = obj as PZNApoIKKasseImportKZ;
            return other != null && pzn == other.pzn && apoIK == other.apoIK && kostentragerIK == other.kostentragerIK && importKZ == other.importKZ;
        }

        public override int GetHashCode()
        {
            int hashCode = -2123682817;
            hashCode = hashCode * -1521134295 + pzn.GetHashCode();
            hashCode = hashCode * -1521134295 + apoIK.GetHashCode();
            hashCode = hashCode * -1521134295 + kostentragerIK.GetHashCode();
            // EqualityComparer<string>.Default returns 0 for a null code instead of throwing, so a
            // null import code still yields a valid key.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(importKZ);
            return hashCode;
        }

    }

}
