/*
 * Loads Auftrag records and presents them as DataTables for display. The constructor calls
 * Refresh, which builds one cached table per ApoIK from all Aufträge. getDataTable serves that
 * cached table only when no Periode and the type ALL are requested; any other combination, and the
 * date-range overload, runs a fresh query and builds a new table. Every table gets the same
 * columns from defineDataStructureAuftragsUebersicht and is filled row by row through AddRow.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace De.BradeFen.CommonLib.Objects.Faktura
{
    /// <summary>
    /// Strukturiert die Performance-Ansicht für die Auftragsanzeigen des invoice
    /// kapselt die Berechnungen der DataTabels, um bei den Abfragen schneller liefern zu können
    /// </summary>
    public class FakturaAuftragsResource
    {
        /// <summary>
        /// Liste mit DataTable für die einzelnen Apotheken 
        /// </summary>
        private List<DataTable> listOfDataTables = new List<DataTable>();

        /// <summary>
        /// AddRow uses this to turn the type and status enums into display text.
        /// </summary>
        private FakturaHelper fakturaHelper = new FakturaHelper();

        public FakturaAuftragsResource()
        {
            // Fills the cache during construction, so creating this object already loads all
            // Aufträge from the database.
            Refresh();
        }

        /// <summary>
        /// Call this again to pick up Aufträge added since the last load. Tables handed out earlier
        /// are not changed; later calls get newly built tables.
        /// </summary>
        public void Refresh()
        {
            List<Auftrag> listOfAuftraege = Auftrag.GetAlleAuftraege();
            generateTables(listOfAuftraege);
        }

        private void generateTables(List<Auftrag> listOfAuftraege)
        {
            // Clearing first stops a repeated Refresh from leaving old tables next to the new
            // ones.
            listOfDataTables.Clear();

            foreach (Auftrag auftrag in listOfAuftraege)
            {
                int apoIK = auftrag.ApoIK;
                // Reuses the cache branch of getDataTable to find a table already made in this
                // pass. For Aufträge with ApoIK 1, 2, 1, the result is two tables, and the table
                // for ApoIK 1 holds two rows.
                DataTable dataTableForApo = this.getDataTable(apoIK, null, (int)Auftrag.TYPE_OF_AUFTRAG.ALL);
                if (dataTableForApo == null)
                {
                    // The table name ends with the ApoIK. getDataTable finds cached tables by this
                    // exact name, so the naming must stay in step with it.
                    dataTableForApo = new DataTable("AuftragsUebersicht" + auftrag.ApoIK.ToString());
                    this.defineDataStructureAuftragsUebersicht(dataTableForApo);

                    listOfDataTables.Add(dataTableForApo);
                }

                this.AddRow(auftrag, dataTableForApo);
            }
        }

        /// <summary>
        /// Liefert für die übergebenen Parameter die entsprechende Tabelle zum Anzeigen auf der Daten-GUI
        /// </summary>
        public DataTable getDataTable(int apoIK, Periode periode, int typeOfAuftrag)
        {
            // The cache is used only when both filters are unset. If no table exists for this
            // ApoIK, control falls through to the null return.
            if ((periode == null) && (typeOfAuftrag == (int)Auftrag.TYPE_OF_AUFTRAG.ALL))
            {
                // bereits kalkulierte Daten verwenden
                foreach (DataTable singleTable in listOfDataTables)
                {
                    // Cached tables are matched by an exact name comparison.
                    if (singleTable.TableName == "AuftragsUebersicht" + apoIK.ToString()) return singleTable;
                }
            }
            else
            {
                // No Periode but a specific type: all Aufträge of this pharmacy and type,
                // regardless of date.
                if ((periode == null) && (typeOfAuftrag != (int)Auftrag.TYPE_OF_AUFTRAG.ALL))
                {
                    DataTable dt = new DataTable();
                    defineDataStructureAuftragsUebersicht(dt);
                    // alle Aufträge dieser Apotheke ohne Ansehen des Datums
                    List<Auftrag> listOfAuftraege = Auftrag.GetAlleAuftraegeForApoIKandTypeOfAuftrag(apoIK, typeOfAuftrag);
                    foreach (Auftrag auftrag in listOfAuftraege)
                    {
                        AddRow(auftrag, dt);
                    }
                    return dt;
                }
                else
                {
                    // die Aufträge dieser Apotheke sowie Zeitbereich
                    DataTable dt = new DataTable();
                    defineDataStructureAuftragsUebersicht(dt);
                    // Here the Periode is non-null, and typeOfAuftrag, including ALL, is passed on
                    // to the query unchanged.
                    List<Auftrag> listOfAuftraege = Auftrag.GetAlleAuftraegeInJJJJMM(periode.JJJJMM, apoIK, typeOfAuftrag);
                    foreach (Auftrag auftrag in listOfAuftraege)
                    {
                        AddRow(auftrag, dt);
                    }
                    return dt;
                }
            }
            // Reached only from the cache branch when no Aufträge exist for the ApoIK, so callers
            // must handle null.
            return null;
        }

        /// <summary>
        /// Never uses the cache. The two bounds and typeOfService go to the query unchanged.
        /// </summary>
        public DataTable getDataTable(int apoIK, int vonJJJJMMTT, int bisJJJJMMTT, int typeOfService)
        {
            DataTable dt = new DataTable();
            defineDataStructureAuftragsUebersicht(dt);
            List<Auftrag> listOfAuftraege = Auftrag.GetAlleAuftraegeVonJJJJMMTTbisJJJJMMTT(apoIK, vonJJJJMMTT, bisJJJJMMTT, typeOfService);
            foreach (Auftrag auftrag in listOfAuftraege)
            {
                AddRow(auftrag, dt);
            }
            return dt;
        }


        /// <summary>
        /// AddRow writes to these columns by name, so any added or renamed column must be changed
        /// in both places.
        /// </summary>
        private void defineDataStructureAuftragsUebersicht(DataTable dt)
        {
            dt.Columns.Add("VorgangsId", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ApoName", System.Type.GetType("System.String"));
            dt.Columns.Add("AnzahlBelege", System.Type.GetType("System.Int32"));
            dt.Columns.Add("SendDate", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("CreateDate", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("TypeOfAuftrag", System.Type.GetType("System.String"));
            dt.Columns.Add("Workstation", System.Type.GetType("System.String"));
            dt.Columns.Add("UserName", System.Type.GetType("System.String"));
            dt.Columns.Add("StatusId", System.Type.GetType("System.Int16"));
            dt.Columns.Add("StatusText", System.Type.GetType("System.String"));
            dt.Columns.Add("Bezeichnung", System.Type.GetType("System.String"));
            dt.Columns.Add("CntDeletedImages", System.Type.GetType("System.Int32"));
        }


        /// <summary>
        /// Fills a new row from the Auftrag and appends it to the given table.
        /// </summary>
        private void AddRow(Auftrag auftrag, DataTable dt)
        {
            DataRow dr = dt.NewRow();

            dr["VorgangsId"] = auftrag.VorgangsId;
            dr["ApoIK"] = auftrag.ApoIK;
            dr["ApoName"] = auftrag.ApoName;
            dr["AnzahlBelege"] = auftrag.AnzahlBelege;
            dr["SendDate"] = auftrag.SendDate;
            dr["CreateDate"] = auftrag.CreateDate;
            // Yields "Alle", "GKV", "PKV", or "unbekannt: " plus the number for any other value.
            dr["TypeOfAuftrag"] = fakturaHelper.GetTypeOfAuftragTextFor(auftrag.TypeOfAuftrag);
            dr["Workstation"] = auftrag.Workstation;
            dr["UserName"] = auftrag.Username;
            dr["StatusId"] = (int) auftrag.StatusId;
            // StatusId is stored both as a number and as readable text, so both columns come from
            // the same value.
            dr["StatusText"] = fakturaHelper.GetStatusTextFor(auftrag.StatusId);
            dr["Bezeichnung"] = auftrag.Bezeichnung;
            dr["CntDeletedImages"] = auftrag.CntDeletedImages;

            // NewRow only creates a row with the table's schema; the row becomes part of the table
            // only here.
            dt.Rows.Add(dr);
        }
    }
}
