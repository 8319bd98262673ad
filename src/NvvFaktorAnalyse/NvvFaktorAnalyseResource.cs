/*
 * Turns an NvvFaktorAnalyseResult into DataTables for three levels of a factor analysis and
 * answers lookups on them. The constructor builds everything at once: one table from the
 * AuswertungsDatensatz list, one table per Kostentraeger key with extra DiffF columns, and
 * medicine tables grouped by pharmacy IK and factor, or by pharmacy IK, Kostentraeger IK and
 * factor. Medicine records are first summed per PZN in two accumulator dictionaries, which also
 * collect the raw records behind each sum. The public getters only read these cached dictionaries,
 * so they return null for unknown keys and hand out the stored table instances.
 */
using De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities;
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse {
    public class NvvFaktorAnalyseResource {
        private NvvFaktorAnalyseResult _nvvFaktorAnalyseResult;

        /// <summary>
        /// Filled once in the constructor and returned as the same instance by Tabelle1, so changes
        /// a caller makes to it are seen by later callers.
        /// </summary>
        private DataTable dtTable1 = new DataTable();

        /// <summary>
        /// Keyed by KostentraegerAuswertungsDatensatz.getKey(); GetKostentraegerDataTable2For can
        /// only find a table if that key matches the string it builds.
        /// </summary>
        private Dictionary<string, DataTable> dicOfKostentraegerDataTables2 = new Dictionary<string, DataTable>();
        private Dictionary<ApoIKFaktor, DataTable> dicOfApoIKFaktorDataTables3 = new Dictionary<ApoIKFaktor, DataTable>();
        private Dictionary<ApoIkKasseFaktor, DataTable> dicOfApoIkKasseFaktorDataTables3 = new Dictionary<ApoIkKasseFaktor, DataTable>();
        /// <summary>
        /// Per pharmacy, factor and PZN, the summed package count; the Kassen variant below also
        /// splits by Kostentraeger IK. Records share an entry only when their keys compare equal
        /// under the key type's Equals and GetHashCode.
        /// </summary>
        private Dictionary<ApoIKFaktorPzn, MedikamentKumuliert> dicOfMedikamenteKumuliertApos = new Dictionary<ApoIKFaktorPzn, MedikamentKumuliert>();
        private Dictionary<ApoIkKasseFaktorPzn, MedikamentKumuliert> dicOfMedikamenteKumuliertKassen = new Dictionary<ApoIkKasseFaktorPzn, MedikamentKumuliert>();
        /// <summary>
        /// Each raw Medikament that went into the matching accumulator, in input order, for
        /// GetListOfImageReferenzForMedikamente.
        /// </summary>
        private Dictionary<ApoIKFaktorPzn, List<Medikament>> dicOfImageReferenzenApos = new Dictionary<ApoIKFaktorPzn, List<Medikament>>();
        private Dictionary<ApoIkKasseFaktorPzn, List<Medikament>> dicOfImageReferenzenKassen = new Dictionary<ApoIkKasseFaktorPzn, List<Medikament>>();
        /// <summary>
        /// Compared with == in SetAnteilUndDiff, so only a difference of exactly 999999 is treated
        /// as this marker.
        /// </summary>
        private double VALUE_FOR_KASSE_NICHT_VORHANDEN = 999999d;

        public DataTable Tabelle1() { return dtTable1; }

        /// <summary>
        /// All tables are built here, so the result must already be complete when it is passed in.
        /// </summary>
        public NvvFaktorAnalyseResource(NvvFaktorAnalyseResult nvvFaktorAnalyseResult) {
            _nvvFaktorAnalyseResult = nvvFaktorAnalyseResult;
            GenrateDataTables();
        }

        /// <summary>
        /// Table 1's columns must exist before its rows are filled. The medicine step runs its own
        /// accumulation first, because the tables are built from the summed dictionaries.
        /// </summary>
        private void GenrateDataTables() {
            DefineAuswertungsDataTableForTabelle1und2(dtTable1, false);
            AddDataToDataTable1(dtTable1);
            generiereDataTablesDerKostentraeger();
            GeneriereDataTablesDerMedikamente();
        }

        /// <summary>
        /// Without diff columns this gives 7 + 8 × 2 = 23 columns; with isWithDiff it gives 7 + 8 ×
        /// 3 = 31. Table 1 uses the first layout and the Kostentraeger tables the second, because
        /// their AddRow writes the DiffF columns.
        /// </summary>
        private void DefineAuswertungsDataTableForTabelle1und2(DataTable dt, bool isWithDiff) {
            dt.Columns.Add("TypeOfValue", Type.GetType("System.Int32"));
            dt.Columns.Add("Name", Type.GetType("System.String"));
            dt.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dt.Columns.Add("BundeslandId", Type.GetType("System.Int32"));
            dt.Columns.Add("KostentraegerIK", Type.GetType("System.Int32"));
            dt.Columns.Add("PackungenRx", Type.GetType("System.Int32"));
            dt.Columns.Add("AnteilRxAnGesamtPackungen", Type.GetType("System.Double"));
            for (int faktor = 2; faktor <= 9; faktor++) {
                dt.Columns.Add("PackungenF" + faktor, Type.GetType("System.Int32"));
                dt.Columns.Add("AnteilF" + faktor, Type.GetType("System.Double"));
                if (isWithDiff) {
                    dt.Columns.Add("DiffF" + faktor, Type.GetType("System.Double"));
                }
            }
        }

        /// <summary>
        /// Layout shared by both kinds of medicine table, with one row per summed PZN.
        /// </summary>
        private void DefineMedikamentenDataTableForTabelle3(DataTable dt) {
            dt.Columns.Add("PZN", Type.GetType("System.Int64"));
            dt.Columns.Add("Artikel", Type.GetType("System.String"));
            dt.Columns.Add("Form", Type.GetType("System.String"));
            dt.Columns.Add("Menge", Type.GetType("System.String"));
            dt.Columns.Add("Packungen", Type.GetType("System.Int32"));
        }

        /// <summary>
        /// Unlike the Kostentraeger rows, zero shares are written here as 0 and not mapped to
        /// DBNull.
        /// </summary>
        private void AddDataToDataTable1(DataTable dt) {
            foreach (AuswertungsDatensatz datensatz in _nvvFaktorAnalyseResult.ListOfAuswertungsDatensaetze) {
                DataRow row = dt.NewRow();
                int apoIK = datensatz.GetApothekenIK();
                string name = "";
                // A row with pharmacy IK 0 keeps the name stored on the record; any other IK takes
                // its name from PrivatePublicOnlineKey.GetApothekenName.
                if (apoIK != 0) {
                    name = PrivatePublicOnlineKey.GetApothekenName(apoIK);
                } else {
                    name = datensatz.name;
                }
                row["TypeOfValue"] = datensatz.typeOfValueId;
                row["Name"] = name;
                row["ApoIK"] = apoIK;
                row["BundeslandId"] = datensatz.GetBundeslandId();
                // Table 1 carries no Kostentraeger split, so this column is always 0 here.
                row["KostentraegerIK"] = 0;
                row["PackungenRx"] = datensatz.rxPackungenAbsolut;
                row["AnteilRxAnGesamtPackungen"] = datensatz.anteilAnGesamtPackungsanzahl;
                row["PackungenF2"] = datensatz.f2PackungenAbsolut;
                row["AnteilF2"] = datensatz.f2AnteilAnGesamtRxPackungen;
                row["PackungenF3"] = datensatz.f3PackungenAbsolut;
                row["AnteilF3"] = datensatz.f3AnteilAnGesamtRxPackungen;
                row["PackungenF4"] = datensatz.f4PackungenAbsolut;
                row["AnteilF4"] = datensatz.f4AnteilAnGesamtRxPackungen;
                row["PackungenF5"] = datensatz.f5PackungenAbsolut;
                row["AnteilF5"] = datensatz.f5AnteilAnGesamtRxPackungen;
                row["PackungenF6"] = datensatz.f6PackungenAbsolut;
                row["AnteilF6"] = datensatz.f6AnteilAnGesamtRxPackungen;
                row["PackungenF7"] = datensatz.f7PackungenAbsolut;
                row["AnteilF7"] = datensatz.f7AnteilAnGesamtRxPackungen;
                row["PackungenF8"] = datensatz.f8PackungenAbsolut;
                row["AnteilF8"] = datensatz.f8AnteilAnGesamtRxPackungen;
                row["PackungenF9"] = datensatz.f9PackungenAbsolut;
                row["AnteilF9"] = datensatz.f9AnteilAnGesamtRxPackungen;
                dt.Rows.Add(row);
            }
        }

        public bool HasApothekenData() {
            return _nvvFaktorAnalyseResult.HasApothekenData();
        }

        /// <summary>
        /// The first record for a key creates that key's table, named after the key; later records
        /// with the same key are appended to it, so a table's rows follow input order.
        /// </summary>
        private void generiereDataTablesDerKostentraeger() {
            foreach (KostentraegerAuswertungsDatensatz kad in _nvvFaktorAnalyseResult.ListOfKostentraegerAuswertungsDatensaetze) {
                DataTable dt;
                string key = kad.getKey();
                if (dicOfKostentraegerDataTables2.ContainsKey(key)) {
                    dicOfKostentraegerDataTables2.TryGetValue(key, out dt);
                    AddRow(dt, kad);
                } else {
                    dt = new DataTable(key);
                    DefineAuswertungsDataTableForTabelle1und2(dt, true);
                    AddRow(dt, kad);
                    dicOfKostentraegerDataTables2.Add(key, dt);
                }
            }
        }

        /// <summary>
        /// A share of exactly 0 becomes DBNull, and so does a difference equal to the marker value.
        /// For example, anteil 0.0 with differenz 999999 leaves both cells empty, while anteil 0.25
        /// with differenz -0.1 writes both values.
        /// </summary>
        private void SetAnteilUndDiff(DataRow row, int faktor, double anteil, double differenz) {
            if (anteil == 0d) {
                row["AnteilF" + faktor] = DBNull.Value;
            } else {
                row["AnteilF" + faktor] = anteil;
            }
            if (differenz == VALUE_FOR_KASSE_NICHT_VORHANDEN) {
                row["DiffF" + faktor] = DBNull.Value;
            } else {
                row["DiffF" + faktor] = differenz;
            }
        }

        /// <summary>
        /// The table must have been defined with isWithDiff true, since SetAnteilUndDiff writes
        /// DiffF2 to DiffF9.
        /// </summary>
        private void AddRow(DataTable dt, KostentraegerAuswertungsDatensatz kad) {
            DataRow row = dt.NewRow();
            row["TypeOfValue"] = kad.typeOfValueId;
            row["Name"] = kad.nameDesKostentraegers;
            row["ApoIK"] = kad.apoIK;
            row["BundeslandId"] = kad.bundeslandId;
            row["KostentraegerIK"] = kad.kostentraegerIK;
            row["PackungenRx"] = kad.rxPackungenAbsolut;
            row["AnteilRxAnGesamtPackungen"] = kad.anteilAnGesamtPackungsanzahl;
            row["PackungenF2"] = kad.f2PackungenAbsolut;
            SetAnteilUndDiff(row, 2, kad.f2AnteilAnGesamtRxPackungen, kad.f2Differenz);
            row["PackungenF3"] = kad.f3PackungenAbsolut;
            SetAnteilUndDiff(row, 3, kad.f3AnteilAnGesamtRxPackungen, kad.f3Differenz);
            row["PackungenF4"] = kad.f4PackungenAbsolut;
            SetAnteilUndDiff(row, 4, kad.f4AnteilAnGesamtRxPackungen, kad.f4Differenz);
            row["PackungenF5"] = kad.f5PackungenAbsolut;
            SetAnteilUndDiff(row, 5, kad.f5AnteilAnGesamtRxPackungen, kad.f5Differenz);
            row["PackungenF6"] = kad.f6PackungenAbsolut;
            SetAnteilUndDiff(row, 6, kad.f6AnteilAnGesamtRxPackungen, kad.f6Differenz);
            row["PackungenF7"] = kad.f7PackungenAbsolut;
            SetAnteilUndDiff(row, 7, kad.f7AnteilAnGesamtRxPackungen, kad.f7Differenz);
            row["PackungenF8"] = kad.f8PackungenAbsolut;
            SetAnteilUndDiff(row, 8, kad.f8AnteilAnGesamtRxPackungen, kad.f8Differenz);
            row["PackungenF9"] = kad.f9PackungenAbsolut;
            SetAnteilUndDiff(row, 9, kad.f9AnteilAnGesamtRxPackungen, kad.f9Differenz);
            dt.Rows.Add(row);
        }

        /// <summary>
        /// Article name, form and quantity are looked up by PZN for the result's dispense date;
        /// "Menge" joins the quantity and its unit with a space.
        /// </summary>
        private void AddRow(DataTable dt, MedikamentKumuliert med) {
            DataRow row = dt.NewRow();
            Arzneimitteldatensatz arzneimittel = _nvvFaktorAnalyseResult.Arzneimitteldaten.getArzneimitteldatensatzForPZNandAbgabedatum(med.Pzn, _nvvFaktorAnalyseResult.GetAbgabedatumJJJJMMTT());
            row["PZN"] = med.Pzn;
            row["Artikel"] = arzneimittel.Kurzname;
            row["Form"] = arzneimittel.Form;
            row["Menge"] = arzneimittel.Menge + " " + arzneimittel.Einheit;
            row["Packungen"] = med.Packungen;
            dt.Rows.Add(row);
        }

        /// <summary>
        /// Builds the pharmacy-level tables first and then the Kostentraeger-level ones. Each
        /// summed PZN becomes one row in the table for its key without the PZN, and rows follow the
        /// dictionary's enumeration order.
        /// </summary>
        private void GeneriereDataTablesDerMedikamente() {
            KumuliereMedikamenteUndBaueImageReferenzenAuf();
            foreach (KeyValuePair<ApoIKFaktorPzn, MedikamentKumuliert> entry in dicOfMedikamenteKumuliertApos) {
                DataTable dt;
                ApoIKFaktor key = new ApoIKFaktor(entry.Key.ApoIK, entry.Key.TeilFaktor);
                if (dicOfApoIKFaktorDataTables3.ContainsKey(key)) {
                    dicOfApoIKFaktorDataTables3.TryGetValue(key, out dt);
                    AddRow(dt, entry.Value);
                } else {
                    // The table takes its name from the ToString of the full key of the entry that
                    // created it.
                    dt = new DataTable(entry.Key.ToString());
                    DefineMedikamentenDataTableForTabelle3(dt);
                    AddRow(dt, entry.Value);
                    dicOfApoIKFaktorDataTables3.Add(key, dt);
                }
            }
            foreach (KeyValuePair<ApoIkKasseFaktorPzn, MedikamentKumuliert> entry in dicOfMedikamenteKumuliertKassen) {
                DataTable dt;
                ApoIkKasseFaktor key = new ApoIkKasseFaktor(entry.Key.ApoIK, entry.Key.KostentraegerIK, entry.Key.TeilFaktor);
                if (dicOfApoIkKasseFaktorDataTables3.ContainsKey(key)) {
                    dicOfApoIkKasseFaktorDataTables3.TryGetValue(key, out dt);
                    AddRow(dt, entry.Value);
                } else {
                    dt = new DataTable(entry.Key.ToString());
                    DefineMedikamentenDataTableForTabelle3(dt);
                    AddRow(dt, entry.Value);
                    dicOfApoIkKasseFaktorDataTables3.Add(key, dt);
                }
            }
        }

        /// <summary>
        /// Each Medikament is counted in four places: two package sums (by pharmacy/factor/PZN and
        /// by pharmacy/Kostentraeger/factor/PZN) and two reference lists under the same keys. A
        /// repeated key creates no second entry; its packages are added to the Packungen of the
        /// MedikamentKumuliert retrieved for that key.
        /// </summary>
        private void KumuliereMedikamenteUndBaueImageReferenzenAuf() {
            foreach (Medikament medikament in _nvvFaktorAnalyseResult.ListOfMedikamente) {
                MedikamentKumuliert kumuliertApo;
                ApoIKFaktorPzn apoKey = new ApoIKFaktorPzn(medikament.apoIK, medikament.teilFaktorNvv, medikament.pzn);
                if (dicOfMedikamenteKumuliertApos.ContainsKey(apoKey)) {
                    dicOfMedikamenteKumuliertApos.TryGetValue(apoKey, out kumuliertApo);
                    kumuliertApo.Packungen += medikament.packungen;
                } else {
                    kumuliertApo = new MedikamentKumuliert(medikament.pzn, medikament.packungen, medikament.apoIK, medikament.teilFaktorNvv);
                    dicOfMedikamenteKumuliertApos.Add(apoKey, kumuliertApo);
                }

                MedikamentKumuliert kumuliertKasse;
                // The same record also feeds this finer key, so the Kassen sums for one pharmacy,
                // factor and PZN add up to that key's pharmacy-level sum.
                ApoIkKasseFaktorPzn kasseKey = new ApoIkKasseFaktorPzn(medikament.apoIK, medikament.kostentraegerIK, medikament.teilFaktorNvv, medikament.pzn);
                if (dicOfMedikamenteKumuliertKassen.ContainsKey(kasseKey)) {
                    dicOfMedikamenteKumuliertKassen.TryGetValue(kasseKey, out kumuliertKasse);
                    kumuliertKasse.Packungen += medikament.packungen;
                } else {
                    kumuliertKasse = new MedikamentKumuliert(medikament.pzn, medikament.packungen, medikament.apoIK, medikament.teilFaktorNvv);
                    dicOfMedikamenteKumuliertKassen.Add(kasseKey, kumuliertKasse);
                }

                List<Medikament> referenzenApo;
                if (dicOfImageReferenzenApos.ContainsKey(apoKey)) {
                    dicOfImageReferenzenApos.TryGetValue(apoKey, out referenzenApo);
                    referenzenApo.Add(medikament);
                } else {
                    referenzenApo = new List<Medikament>();
                    referenzenApo.Add(medikament);
                    dicOfImageReferenzenApos.Add(apoKey, referenzenApo);
                }

                List<Medikament> referenzenKasse;
                if (dicOfImageReferenzenKassen.ContainsKey(kasseKey)) {
                    dicOfImageReferenzenKassen.TryGetValue(kasseKey, out referenzenKasse);
                    referenzenKasse.Add(medikament);
                } else {
                    referenzenKasse = new List<Medikament>();
                    referenzenKasse.Add(medikament);
                    dicOfImageReferenzenKassen.Add(kasseKey, referenzenKasse);
                }
            }
        }

        /// <summary>
        /// Returns null when no medicine was recorded for this combination. Otherwise it returns
        /// the cached table itself, not a copy.
        /// </summary>
        public DataTable GetMedikamentenTable3For(int apoIK, int kostentraegerIK, short teilFaktor) {
            ApoIkKasseFaktor key = new ApoIkKasseFaktor(apoIK, kostentraegerIK, teilFaktor);
            DataTable dt = null;
            dicOfApoIkKasseFaktorDataTables3.TryGetValue(key, out dt);
            return dt;
        }

        public DataTable GetMedikamentenTable3For(int apoIK, short teilFaktor) {
            ApoIKFaktor key = new ApoIKFaktor(apoIK, teilFaktor);
            DataTable dt = null;
            dicOfApoIKFaktorDataTables3.TryGetValue(key, out dt);
            return dt;
        }

        /// <summary>
        /// Builds the key as "typeOfValue-apoIK-bundeslandId", for example 1, 12345, 3 gives
        /// "1-12345-3". With the filter flag set, the result is a filtered copy; otherwise it is
        /// the cached table, or null if the key is unknown.
        /// </summary>
        public DataTable GetKostentraegerDataTable2For(int typeOfValue, int apoIK, short bundeslandId,
                bool isOnlyWithPackugenF2bisF9) {
            string key = typeOfValue.ToString() + "-" + apoIK.ToString() + "-" + bundeslandId.ToString();
            DataTable dt;
            dicOfKostentraegerDataTables2.TryGetValue(key, out dt);
            if (dt != null && isOnlyWithPackugenF2bisF9) {
                return entferneDatenOhnePackungenF2bisF9(dt);
            }
            return dt;
        }

        /// <summary>
        /// Works on a copy so the cached table keeps every row for later unfiltered calls. The loop
        /// runs backwards so deleting a row does not shift the rows still to be checked, and
        /// AcceptChanges then drops the deleted rows from the copy.
        /// </summary>
        private DataTable entferneDatenOhnePackungenF2bisF9(DataTable dt) {
            DataTable copy = dt.Copy();
            for (int i = copy.Rows.Count - 1; i >= 0; i--) {
                DataRow row = copy.Rows[i];
                if (hasNoPackungenF2bisF9(row)) {
                    row.Delete();
                }
            }
            copy.AcceptChanges();
            return copy;
        }

        /// <summary>
        /// Returns true only when all eight columns PackungenF2 to PackungenF9 read as 0. For
        /// example, zeros in F2 to F8 with 3 in F9 give false, so the row is kept.
        /// </summary>
        private bool hasNoPackungenF2bisF9(DataRow row) {
            for (int faktor = 2; faktor <= 9; faktor++) {
                if (Convert.ToInt32(row["PackungenF" + faktor].ToString()) != 0) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the raw Medikament records summed into one pharmacy-level entry, or null if the
        /// key never occurred.
        /// </summary>
        public List<Medikament> GetListOfImageReferenzForMedikamente(int apoIK, short teilFaktor, long pzn) {
            ApoIKFaktorPzn key = new ApoIKFaktorPzn(apoIK, teilFaktor, pzn);
            List<Medikament> list;
            dicOfImageReferenzenApos.TryGetValue(key, out list);
            return list;
        }

        /// <summary>
        /// Same as above, but at the Kostentraeger level; returns null for an unknown combination.
        /// </summary>
        public List<Medikament> GetListOfImageReferenzForMedikamente(int apoIK, int kostentraegerIK, short teilFaktor,
                long pzn) {
            ApoIkKasseFaktorPzn key = new ApoIkKasseFaktorPzn(apoIK, kostentraegerIK, teilFaktor, pzn);
            List<Medikament> list;
            dicOfImageReferenzenKassen.TryGetValue(key, out list);
            return list;
        }

        /// <summary>
        /// Scans for any record of the Apotheke value type, so an empty list also gives true.
        /// </summary>
        public bool HasNoApothekenDataInAuswertungsDatensaetzen() {
            foreach (AuswertungsDatensatz datensatz in _nvvFaktorAnalyseResult.ListOfAuswertungsDatensaetze) {
                if (datensatz.typeOfValueId == (int)NvvHelper.TypeOfValue.Apotheke) {
                    return false;
                }
            }
            return true;
        }
    }
}
