/*
 * Builds DataTable overviews of Auftrag objects, one row per order with a fixed set of columns.
 * refresh loads recent orders, and generateTables splits them into one cached table per apoIK,
 * named after that IK, while counting per IK the orders that are open for work. The parameterless
 * constructor runs this once. The getDataTable overloads either return a cached table or build a
 * fresh, uncached table from a filtered query. Every row passes through addRow, which applies the
 * visibility limit for users outside the administrator group, using ApoKonfig, which is set to the
 * order's apoIK before its values are read.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    public class AuftragsUebersicht
    {
        /// <summary>
        /// Cached per-apoIK tables filled by generateTables; cleared and rebuilt on every refresh,
        /// and the lookup source for the first mode of getDataTable.
        /// </summary>
        private List<DataTable> listOfDataTables = new List<DataTable>();
        /// <summary>
        /// Per-apoIK tally of orders open for work; only rows written into cached tables are
        /// counted, and it is reset together with the table cache.
        /// </summary>
        private ApoCounter apoCounter = new ApoCounter();

        /// <summary>
        /// Loads the last 70 days right away, so cached tables and counts are available as soon as
        /// the object exists.
        /// </summary>
        public AuftragsUebersicht()
        {
            refresh();
        }

        /// <summary>
        /// Three modes chosen by the arguments: periode null with typeOfService -1 looks up a
        /// cached table and returns null if that apoIK has none; periode null with any other
        /// typeOfService queries all orders of that service type; a non-null periode queries orders
        /// of periode.JJJJMM with the given typeOfService. The last two modes build a new table on
        /// each call, and that table is not added to the cache.
        /// </summary>
        public DataTable getDataTable(int apoIK, Periode periode, int typeOfService)
        {
            // Kurzer Dirty-Hack....
            if (periode == null && typeOfService == -1)
            {
                foreach (DataTable dt in listOfDataTables)
                {
                    // Matching by the full table name, so each IK finds only its own table.
                    // The first table in list order wins.
                    if (dt.TableName == "AuftragsUebersicht" + apoIK.ToString())
                        return dt;
                }
            }
            else if (periode == null && typeOfService != -1)
            {
                DataTable dt = new DataTable();
                defineDataStructureAuftragsUebersicht(dt);
                // ApoKonfig is set to this apoIK before the visible-day count is read from it in
                // the next call.
                ApoKonfig.initialisiereApoIK(apoIK);
                List<Auftrag> listOfAuftraege = Auftrag.GetAlleAuftraegeForApoIKandTypeOfService(apoIK, typeOfService,
                    GetAnzahlTageAuftraegeSichtbarFuerBenutzer());
                foreach (Auftrag a in listOfAuftraege)
                    addRow(a, dt);
                return dt;
            }
            else
            {
                DataTable dt = new DataTable();
                defineDataStructureAuftragsUebersicht(dt);
                ApoKonfig.initialisiereApoIK(apoIK);
                List<Auftrag> listOfAuftraege = Auftrag.GetAlleAuftraegeInJJJJMM(periode.JJJJMM, apoIK, typeOfService,
                    GetAnzahlTageAuftraegeSichtbarFuerBenutzer());
                foreach (Auftrag a in listOfAuftraege)
                    addRow(a, dt);
                return dt;
            }
            // Reached only from the lookup mode when no cached table matches; generateTables
            // relies on this null to know it must create a table.
            return null;
        }

        /// <summary>
        /// Date-range variant: it always builds a fresh, uncached table for the bounds vonJJJJMMTT
        /// and bisJJJJMMTT and the service type. The day limit passed along is -1 for
        /// administrators.
        /// </summary>
        public DataTable getDataTable(int apoIK, int vonJJJJMMTT, int bisJJJJMMTT, int typeOfService)
        {
            DataTable dt = new DataTable();
            defineDataStructureAuftragsUebersicht(dt);
            ApoKonfig.initialisiereApoIK(apoIK);
            List<Auftrag> listOfAuftraege = Auftrag.GetAlleAuftraegeVonJJJJMMTTbisJJJJMMTT(apoIK, vonJJJJMMTT, bisJJJJMMTT, typeOfService,
                GetAnzahlTageAuftraegeSichtbarFuerBenutzer());
            foreach (Auftrag a in listOfAuftraege)
                addRow(a, dt);
            return dt;
        }

        public void refresh()
        {
            // Fixed 70-day window for everyone; the per-user limit is applied later, row by row,
            // in addRow.
            List<Auftrag> listOfAuftraege = Auftrag.GetAlleAuftraegeDerLetzten_X_Tage(70);
            generateTables(listOfAuftraege);
        }

        /// <summary>
        /// apoIK only selects which ApoKonfig supplies the day window for non-administrators. The
        /// loaded orders are not filtered by it here, so tables for every apoIK are rebuilt.
        /// </summary>
        public void refresh(int apoIK)
        {
            List<Auftrag> listOfAuftraege = null;
            ApoKonfig.initialisiereApoIK(apoIK);
            // Example: with anzahlTageAuftraegeSichtbarFuerBenutzer = 30, a normal user loads 30
            // days and an administrator loads 70.
            if (!Konfiguration.getBenutzer().isMitgliedBeiAdministartorBenutzergruppe())
                listOfAuftraege = Auftrag.GetAlleAuftraegeDerLetzten_X_Tage(ApoKonfig.anzahlTageAuftraegeSichtbarFuerBenutzer);
            else
                listOfAuftraege = Auftrag.GetAlleAuftraegeDerLetzten_X_Tage(70);
            generateTables(listOfAuftraege);
        }



        /// <summary>
        /// Both caches are cleared first, so rows and counts never double up across refreshes.
        /// Orders are grouped by apoIK: the first order of an IK creates its table, named
        /// AuftragsUebersicht plus the IK, and later orders reuse that table through the lookup
        /// mode of getDataTable. Tables appear in the order in which their IK first occurs in the
        /// list.
        /// </summary>
        private void generateTables(List<Auftrag> listOfAuftraege)
        {
            listOfDataTables.Clear();
            apoCounter.Clear();
            foreach (Auftrag a in listOfAuftraege)
            {
                int apoIK = a.ApoIK;
                DataTable dt = getDataTable(apoIK, null, -1);
                if (dt == null)
                {
                    dt = new DataTable("AuftragsUebersicht" + a.ApoIK.ToString());
                    defineDataStructureAuftragsUebersicht(dt);
                    // The table must be in the cache before addRow runs, because addRow only
                    // counts orders whose table is found in listOfDataTables.
                    listOfDataTables.Add(dt);
                }
                addRow(a, dt);
            }
        }

        /// <summary>
        /// Defines the 33-column schema shared by cached and ad-hoc tables. addRow writes by these
        /// names, so renaming a column here needs the matching change there.
        /// </summary>
        private void defineDataStructureAuftragsUebersicht(DataTable dt)
        {
            dt.Columns.Add("AuftragsId", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dt.Columns.Add("GesendeteRezepte", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlRezepte", System.Type.GetType("System.Int32"));
            dt.Columns.Add("SendeDatum", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("WorkstationName", System.Type.GetType("System.String"));
            dt.Columns.Add("UserName", System.Type.GetType("System.String"));
            dt.Columns.Add("StatusRZ", System.Type.GetType("System.Int16"));
            dt.Columns.Add("StatusLocal", System.Type.GetType("System.Int16"));
            dt.Columns.Add("Bemerkung", System.Type.GetType("System.String"));
            dt.Columns.Add("QueueNr", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlErkannt", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlApoErfasst", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlApoKorrigiert", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlUnkownM16Id", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlMissingFiveRx", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlGeprueft", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlUngeprueft", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlRot", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlGelb", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlGruen", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlNichtAbrechenbar", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlUngesichtet", System.Type.GetType("System.Int32"));
            dt.Columns.Add("AnzahlVermerke", System.Type.GetType("System.Int32"));
            dt.Columns.Add("StatusRZText", System.Type.GetType("System.String"));
            dt.Columns.Add("StatusLocalText", System.Type.GetType("System.String"));
            dt.Columns.Add("LastChangeDate", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("Auftragsname", System.Type.GetType("System.String"));
            dt.Columns.Add("GesamtBrutto", System.Type.GetType("System.Double"));
            dt.Columns.Add("GesamtZuzahlung", System.Type.GetType("System.Double"));
            dt.Columns.Add("TypeOfService", System.Type.GetType("System.String"));
            dt.Columns.Add("Gesamt500", System.Type.GetType("System.Double"));
            dt.Columns.Add("Anzahl500", System.Type.GetType("System.Int32"));
        }

        /// <summary>
        /// Copies one order into a new row of dt and adds the row only if the current user may see
        /// it. ApoKonfig is initialised for the order's apoIK on each call, which changes that
        /// shared configuration.
        /// </summary>
        private void addRow(Auftrag auftrag, DataTable dt)
        {
            DataRow dr = dt.NewRow();
            dr["AuftragsId"] = auftrag.Id;
            dr["ApoIK"] = auftrag.ApoIK;
            // GesendeteRezepte holds the order's own count, while AnzahlRezepte is the sum of red,
            // yellow and green, e.g. 3 + 1 + 6 = 10.
            dr["GesendeteRezepte"] = auftrag.AnzahlRezepte;
            dr["AnzahlRezepte"] = (auftrag.getAnzahlRot() + auftrag.getAnzahlGelb() + auftrag.getAnzahlGruen());
            dr["SendeDatum"] = auftrag.SendeDatum;
            dr["WorkstationName"] = auftrag.WorkstationName;
            dr["UserName"] = auftrag.UserName;
            dr["StatusRZ"] = auftrag.StatusRZ;
            dr["StatusLocal"] = auftrag.StatusLocal;
            dr["Bemerkung"] = auftrag.Bemerkung;
            // A zero or negative queue number, and each zero count below, is stored as DBNull, so
            // the cell stays empty instead of showing 0.
            if (auftrag.QueueNr <= 0)
                dr["QueueNr"] = System.DBNull.Value;
            else
                dr["QueueNr"] = auftrag.QueueNr;
            if (auftrag.getAnzahlErkannt() == 0)
                dr["AnzahlErkannt"] = System.DBNull.Value;
            else
                dr["AnzahlErkannt"] = auftrag.getAnzahlErkannt();
            if (auftrag.getAnzahlApoErfasst() == 0)
                dr["AnzahlApoErfasst"] = System.DBNull.Value;
            else
                dr["AnzahlApoErfasst"] = auftrag.getAnzahlApoErfasst();
            if (auftrag.getAnzahlApoKorrigiert() == 0)
                dr["AnzahlApoKorrigiert"] = System.DBNull.Value;
            else
                dr["AnzahlApoKorrigiert"] = auftrag.getAnzahlApoKorrigiert();
            if (auftrag.getAnzahlUnkownM16Id() == 0)
                dr["AnzahlUnkownM16Id"] = System.DBNull.Value;
            else
                dr["AnzahlUnkownM16Id"] = auftrag.getAnzahlUnkownM16Id();
            if (auftrag.getAnzahlMissingFiveRx() == 0)
                dr["AnzahlMissingFiveRx"] = System.DBNull.Value;
            else
                dr["AnzahlMissingFiveRx"] = auftrag.getAnzahlMissingFiveRx();
            if (auftrag.getAnzahlGeprueft() == 0)
                dr["AnzahlGeprueft"] = System.DBNull.Value;
            else
                dr["AnzahlGeprueft"] = auftrag.getAnzahlGeprueft();
            if (auftrag.getAnzahlUngeprueft() == 0)
                dr["AnzahlUngeprueft"] = System.DBNull.Value;
            else
                dr["AnzahlUngeprueft"] = auftrag.getAnzahlUngeprueft();
            if (auftrag.getAnzahlRot() == 0)
                dr["AnzahlRot"] = System.DBNull.Value;
            else
                dr["AnzahlRot"] = auftrag.getAnzahlRot();
            if (auftrag.getAnzahlGelb() == 0)
                dr["AnzahlGelb"] = System.DBNull.Value;
            else
                dr["AnzahlGelb"] = auftrag.getAnzahlGelb();
            if (auftrag.getAnzahlGruen() == 0)
                dr["AnzahlGruen"] = System.DBNull.Value;
            else
                dr["AnzahlGruen"] = auftrag.getAnzahlGruen();
            if (auftrag.getAnzahlNichtAbrechenbar() == 0)
                dr["AnzahlNichtAbrechenbar"] = System.DBNull.Value;
            else
                dr["AnzahlNichtAbrechenbar"] = auftrag.getAnzahlNichtAbrechenbar();
            if (auftrag.getAnzahlUngesichtet() == 0)
                dr["AnzahlUngesichtet"] = System.DBNull.Value;
            else
                dr["AnzahlUngesichtet"] = auftrag.getAnzahlUngesichtet();
            if (auftrag.getAnzahlVermerke() == 0)
                dr["AnzahlVermerke"] = System.DBNull.Value;
            else
                dr["AnzahlVermerke"] = auftrag.getAnzahlVermerke();
            // Numeric status codes are turned into display text through RZStatus and LocalStatus.
            RZStatus rzs = new RZStatus(auftrag.StatusRZ);
            LocalStatus ls = new LocalStatus(auftrag.StatusLocal);
            dr["StatusRZText"] = rzs.getDescription();
            dr["StatusLocalText"] = ls.getDescription();
            dr["Auftragsname"] = auftrag.getAuftragsname();
            dr["GesamtBrutto"] = auftrag.getGesamtBruttoAsEuro();
            dr["GesamtZuzahlung"] = auftrag.getGesamtZuzahlungAsEuro();
            dr["Gesamt500"] = auftrag.getGesamt500AsEuro();
            dr["Anzahl500"] = auftrag.Anzahl500;
            dr["LastChangeDate"] = auftrag.getLastChangeDate();
            dr["TypeOfService"] = auftrag.getTypeOfServiceAsString();

            ApoKonfig.initialisiereApoIK(auftrag.ApoIK);
            // Administrators get every row; others only get orders sent after now minus the
            // configured window. Example: with a window of 30 days and an order sent 40 days ago,
            // the row is built but not added.
            if (Konfiguration.getBenutzer().isMitgliedBeiAdministartorBenutzergruppe())
                dt.Rows.Add(dr);
            else if (DateTime.Now.AddDays(-ApoKonfig.anzahlTageAuftraegeSichtbarFuerBenutzer) < auftrag.SendeDatum)
                dt.Rows.Add(dr);

            // Only cached tables count, so ad-hoc tables from getDataTable never change
            // apoCounter. Counting happens whether or not the row passed the visibility test
            // above.
            if (listOfDataTables.Contains(dt) && (auftrag.isBereitZurPruefung() || auftrag.isTeilweiseGeprueft() || auftrag.isMuster16IdsAktualisiert()))
                apoCounter.addApothekenIK(auftrag.ApoIK);
        }



        /// <summary>
        /// Reflects the last generateTables run; it does not query again.
        /// </summary>
        public int getAnzahlBearbeitbareAuftraegeForApoIK(int apoIK)
        {
            return apoCounter.getAnzahlForApothekenIK(apoIK);
        }

        /// <summary>
        /// Returns the configured window in days for normal users and -1 for administrators; this
        /// value is what the Auftrag queries above receive.
        /// </summary>
        public int GetAnzahlTageAuftraegeSichtbarFuerBenutzer()
        {
            if (!Konfiguration.getBenutzer().isMitgliedBeiAdministartorBenutzergruppe())
                return ApoKonfig.anzahlTageAuftraegeSichtbarFuerBenutzer;
            return -1;
        }
    }
}
