/*
 * Builds the data behind a list of Sammel-Retax cases. The constructor keeps only the newest
 * version of each case id, looks up an online key per apoIK, and fills one DataTable with a row
 * per case. DataTableForApoIkAndFilterIndex builds later filtered tables from the same
 * deduplicated list. The two completion counters are shared state: each table definition resets
 * them and each filled row increments one, so they describe whichever table was built last. Delete
 * and GetSammelRetaxForID work on the in-memory list only.
 */
using De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.DTOs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation
{
    public class SammelRetaxResource
    {

        /// <summary>
        /// Filter choices for DataTableForApoIkAndFilterIndex; any other index yields a table with
        /// columns but no rows.
        /// </summary>
        public const int FILTER_INDEX_KEIN_FILTER_ALLE = 0;
        public const int FILTER_INDEX_MIT_EINSPRUCH = 1;
        public const int FILTER_INDEX_OHNE_EINSPRUCH = 2;
        public const int FILTER_INDEX_BEARBEITUNGS_ABGESCHLOSSEN = 3;
        public const int FILTER_INDEX_BEARBEITUNG_NICHT_ABGESCHLOSSEN = 4;
        public const int FILTER_INDEX_REKLA_VORGANG_VON_DORDADEX_GARMETRO = 5;
        public const int FILTER_INDEX_REKLA_VORGANG_VON_APOTHEKE_SELBST = 6;


        /// <summary>
        ///     KEINE_AUSWAHL   == Der Benutzer hat keine der Optionen gewählt
        ///                        aber den Dialog OK bestätigt.
        ///     NEW_EINZEL_RETAX == eine NEUE Einzel-Retax wurde gewählt.
        ///     NEW_SAMMEL_RETAX == eine NEUE Sammel-Retax wurde gewählt.
        ///     ADD_TO_SAMMEL_RETAX = eine bereits vorhandene Sammel-Retax
        ///                         wurde gewählt, nun werden weitere Beläge 
        ///                         hinzugefügt/ergänzt.
        /// </summary>
        public enum KindOfRetax
        {
            KEINE_AUSWAHL = -1,
            NEW_EINZEL_RETAX = 0,
            NEW_SAMMEL_RETAX = 1,
            ADD_TO_SAMMEL_RETAX = 2
        }

        /// <summary>
        /// Stored as an int in the scan document table; the filter compares these values with
        /// SammelRetax.typeOfRetax after casting them to long.
        /// </summary>
        public enum TypeOfRetax
        {
            ANGELEGT_VON_APOTHEKE = 0,
            ANGELEHGT_VON_DORDADEX_GARMETRO = 1,
            ANGELEGT_VON_UNIT_TEST = 9
        }

        public int CountOfRetaxAbgeschlossen { get => countOfRetaxAbgeschlossen; }
        public int CountOfRetaxNichtAbgeschlossen { get => countOfRetaxNichtAbgeschlossen; }

        public DataTable DataTableSammelRetaxeForAllApoIKs { get => dataTableSammelRetaxeForAllApoIKs; }

        private int countOfRetaxAbgeschlossen;
        private int countOfRetaxNichtAbgeschlossen;

        private DataTable dataTableSammelRetaxeForAllApoIKs;

        private List<SammelRetax> sortedListOfSammelRetaxForApoIKs;

        /// <summary>
        /// Holds at most one key per apoIK; an apoIK is added only when GetPPOKforApoIK returned a
        /// key for it.
        /// </summary>
        private List<PrivatePublicOnlineKey> listOfBerechtigtePPOKeysWithSammelRetaxData = new List<PrivatePublicOnlineKey>();
        private RetaxHelper retaxHelper = new RetaxHelper();
        /// <summary>
        /// apoIKs whose key lookup returned null; their cases still get rows in the table.
        /// </summary>
        public List<int> listOfApoIKsWithFehlendePPOKs = new List<int>();

        /// <summary>
        /// OrderByDescending sorts by angelegtAm, newest first, and DistinctBy keeps the first
        /// element per id, so only the newest version of each case survives; for example, id 7
        /// created at two times keeps the later one. A null list throws from OrderByDescending. The
        /// sorted list must exist before the key lookup and the row fill that follow.
        /// </summary>
        public SammelRetaxResource(List<SammelRetax> listOfSammelRetax)
        {
            // Filter!
            // Aktuells Version aus der Historie (Wiederholungen) holen, so dass ORDER BY im SQL entfällt.
            // Liste nochmal sortieren mit Linq...zeigt aber auch nochmal: sortieren nach Datum ist sinnvoll,
            // da ich gefiltert habe.
            sortedListOfSammelRetaxForApoIKs = listOfSammelRetax.OrderByDescending(e => e.angelegtAm).DistinctBy(entity => entity.id).ToList();

            // Needs the sorted list set above, and logs each apoIK it looks up.
            FetchAndFillPPOKs();

            dataTableSammelRetaxeForAllApoIKs = new DataTable("SammelRetaxVorgaengeForApoIKs");

            // Columns are added before any row is filled, and the counters are reset here, so
            // afterwards they count only this table's rows.
            DefiniereDatenstrukturSammelRetaxVorgaenge(dataTableSammelRetaxeForAllApoIKs);

            FillSammelRetaxDataForApoIKs(sortedListOfSammelRetaxForApoIKs, dataTableSammelRetaxeForAllApoIKs);
        }

        private void FetchAndFillPPOKs()
        {
            foreach (var sr in sortedListOfSammelRetaxForApoIKs)
            {
                // The lookup is skipped once a key for this apoIK is already held.
                if (!listOfBerechtigtePPOKeysWithSammelRetaxData.Exists(entity => entity.ApoIK == sr.apoIK))
                {
                    Log.getInstance().info(this, "APOIK: " + sr.apoIK.ToString() + " with Sammel-Retax Data");

                    var ppok = PrivatePublicOnlineKey.GetPPOKforApoIK(sr.apoIK);
                    if (ppok == null)
                    {
                        Log.getInstance().info(this, "Es ist KEIN Online-Key für das APOIK: " + sr.apoIK.ToString() +
                                                     " vorhanden - die zugehörige Sammel-Retax der Haupt- oder Filial-Apotheke kann NICHT angezeigt werden.");
                        listOfApoIKsWithFehlendePPOKs.Add(sr.apoIK);
                    }
                    else
                    {
                        listOfBerechtigtePPOKeysWithSammelRetaxData.Add(ppok);
                    }
                }
            }
        }
        /// <summary>
        /// Defines fifteen typed columns whose names FillRowWithData writes to; a name used there
        /// but not defined here throws when the row is filled. Resets both counters, so each call
        /// starts a new count.
        /// </summary>
        private void DefiniereDatenstrukturSammelRetaxVorgaenge(DataTable dataTable)
        {
            countOfRetaxAbgeschlossen = 0;
            countOfRetaxNichtAbgeschlossen = 0;

            dataTable.Columns.Add("ID", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("AngelegtAm", System.Type.GetType("System.DateTime"));
            dataTable.Columns.Add("RetaxVom", System.Type.GetType("System.DateTime"));
            dataTable.Columns.Add("Status", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Kategorie", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Sachbearbeiter", System.Type.GetType("System.String"));
            dataTable.Columns.Add("RueckforderungsbetragKasse", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("AkzeptierterBetragApo", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("AnzahlRezepte", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("AnzahlEinsprueche", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("VorgangsNr", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Aponame", System.Type.GetType("System.String"));
            dataTable.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("RetaxAbgeschlossen", System.Type.GetType("System.String"));
            dataTable.Columns.Add("StatusEinspruch", System.Type.GetType("System.String"));
        }


        /// <summary>
        /// Appends one row per list entry in list order. It does not reset the counters, so a
        /// second call on the same table adds the rows again and counts them again.
        /// </summary>
        public void FillSammelRetaxDataForApoIKs(List<SammelRetax> listOfSammelRetaxForApoIKs, DataTable dt)
        {
            foreach (var entry in listOfSammelRetaxForApoIKs)
            {
                DataRow row = dt.NewRow();
                FillRowWithData(entry, row);
                dt.Rows.Add(row);
            }
        }
        private void FillRowWithData(SammelRetax sr, DataRow row)
        {
            row["ID"] = sr.id;
            row["AngelegtAm"] = sr.angelegtAm;
            row["RetaxVom"] = sr.retaxVom;
            row["Status"] = sr.status;
            row["Kategorie"] = sr.kategorie;
            row["Sachbearbeiter"] = sr.sachbearbeiter;
            row["RueckforderungsbetragKasse"] = sr.GetGesamtRueckforderungsBetragDerKasseInEuro();
            row["AkzeptierterBetragApo"] = sr.GetGesamtAkzeptierterBetragDerApothekeInEuro();

            // Zero counts are stored as DBNull so the cell stays empty; for example, no belege
            // gives an empty AnzahlRezepte, and three gives 3.
            if (sr.setOfRetaxBelege.Count < 1)
                row["AnzahlRezepte"] = DBNull.Value;
            else
                row["AnzahlRezepte"] = sr.setOfRetaxBelege.Count;

            if (sr.setOfRetaxEinsprueche.Count < 1)
                row["AnzahlEinsprueche"] = DBNull.Value;
            else
                row["AnzahlEinsprueche"] = sr.setOfRetaxEinsprueche.Count;

            row["VorgangsNr"] = sr.vorgangsNr;
            row["Aponame"] = PrivatePublicOnlineKey.GetApothekenName(sr.apoIK);
            row["ApoIK"] = sr.apoIK;

            // Besides setting the column, each row increments exactly one of the two counters.
            if (sr.isErledigt)
            {
                row["RetaxAbgeschlossen"] = "JA";
                countOfRetaxAbgeschlossen++;
            }

            else
            {
                row["RetaxAbgeschlossen"] = DBNull.Value;
                countOfRetaxNichtAbgeschlossen++;
            }

            // The status shown is that of the einspruch RetaxHelper picks as the newest.
            var einspruch = retaxHelper.GetAktuellstenRetaxEinspruchFrom(sr);

            if (einspruch == null) // Kein Einspruch vorhanden.
                row["StatusEinspruch"] = DBNull.Value;
            else
                row["StatusEinspruch"] = einspruch.status;
        }

        /// <summary>
        /// Returns null when no case has that id; after deduplication the list holds each id at
        /// most once, so there is at most one match.
        /// </summary>
        public SammelRetax GetSammelRetaxForID(long idOfSammelRetax)
        {
            return sortedListOfSammelRetaxForApoIKs.FirstOrDefault(e => e.id == idOfSammelRetax);
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by the caller affect this object.
        /// </summary>
        public List<PrivatePublicOnlineKey> ListOfPrivatePublicOnlineKeysWithSammelRetaxData()
        {
            return listOfBerechtigtePPOKeysWithSammelRetaxData;
        }
        private void AddRow(SammelRetax sr, DataTable dt)
        {
            DataRow row = dt.NewRow();
            FillRowWithData(sr, row);
            dt.Rows.Add(row);
        }

        /// <summary>
        /// Builds a new table named from the apoIK and the filter index, for example "0-1" for all
        /// apoIKs with einsprueche. A case gets a row when its apoIK matches or apoIK is 0, when
        /// IsRetaxVomEqualsOrBefore accepts the date, and when the filter condition holds. Filling
        /// resets and recounts the shared counters, so afterwards they reflect this table and not
        /// the constructor's.
        /// </summary>
        public DataTable DataTableForApoIkAndFilterIndex(int apoIK, int indexOfFilter, DateTime filterVergleichsDatum)
        {
            var dt = new DataTable(apoIK.ToString() + "-" + indexOfFilter.ToString());

            DefiniereDatenstrukturSammelRetaxVorgaenge(dt);

            foreach (SammelRetax sr in sortedListOfSammelRetaxForApoIKs)
            {
                // 0 == alle Apos
                if (sr.apoIK == apoIK || apoIK == 0)
                {
                    // Cases that fail the date check are left out under every filter index.
                    if (sr.IsRetaxVomEqualsOrBefore(filterVergleichsDatum))
                    {
                        if (indexOfFilter == FILTER_INDEX_KEIN_FILTER_ALLE)
                        {
                            AddRow(sr, dt);
                        }
                        else if (indexOfFilter == FILTER_INDEX_MIT_EINSPRUCH && sr.HasEinspruch())
                        {
                            AddRow(sr, dt);
                        }
                        else if (indexOfFilter == FILTER_INDEX_OHNE_EINSPRUCH && !sr.HasEinspruch())
                        {
                            AddRow(sr, dt);
                        }
                        else if (indexOfFilter == FILTER_INDEX_BEARBEITUNGS_ABGESCHLOSSEN && sr.isErledigt)
                        {
                            AddRow(sr, dt);
                        }
                        else if (indexOfFilter == FILTER_INDEX_BEARBEITUNG_NICHT_ABGESCHLOSSEN && !sr.isErledigt)
                        {
                            AddRow(sr, dt);
                        }
                        else if (indexOfFilter == FILTER_INDEX_REKLA_VORGANG_VON_DORDADEX_GARMETRO && sr.typeOfRetax == (long)TypeOfRetax.ANGELEHGT_VON_DORDADEX_GARMETRO)
                        {
                            AddRow(sr, dt);
                        }
                        else if (indexOfFilter == FILTER_INDEX_REKLA_VORGANG_VON_APOTHEKE_SELBST && sr.typeOfRetax == (long)TypeOfRetax.ANGELEGT_VON_APOTHEKE)
                        {
                            AddRow(sr, dt);
                        }
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Removes the case, by id, from the in-memory list only; rows and counters already built
        /// stay as they are, and later filtered tables no longer include it.
        /// </summary>
        public void Delete(SammelRetax sammelRetax)
        {
            sortedListOfSammelRetaxForApoIKs.RemoveAll(entity => entity.id == sammelRetax.id);
        }

        /// <summary>
        /// Chooses the text by count: 0, 1 and larger counts each get their own wording; for
        /// example, 4 gives "4 abgeschlossene Vorgänge."
        /// </summary>
        public string CountOfAbgeschlosseneAsText()
        {
            if (countOfRetaxAbgeschlossen == 0)
                return "Keine abgeschlossenen Vorgänge.";
            if (countOfRetaxAbgeschlossen == 1)
                return "1 abgeschlossener Vorgang.";
            else
                return string.Format("{0} abgeschlossene Vorgänge.", countOfRetaxAbgeschlossen);
        }
        /// <summary>
        /// Same wording rules as CountOfAbgeschlosseneAsText, applied to the not-completed counter.
        /// </summary>
        public string CountOfNichtAbgeschlosseneAsText()
        {
            if (countOfRetaxNichtAbgeschlossen == 0)
                return "Keine nicht abgeschlossenen Vorgänge.";
            if (countOfRetaxNichtAbgeschlossen == 1)
                return "1 nicht abgeschlossener Vorgang.";
            else
                return string.Format("{0} nicht abgeschlossene Vorgänge.", countOfRetaxNichtAbgeschlossen);
        }
    }
}
