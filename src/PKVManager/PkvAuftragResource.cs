/*
 * Keeps an in-memory DataTable of PKV orders that mirrors PkvAuftrag objects read through the
 * default XPO session, and offers static helpers that fill a PkvAuftrag from address, customer,
 * guardian and entry-form values and check its delivery deadline. The constructor defines the
 * columns, and loadAllPkvAuftraege or reload then fill rows through addRow. weiseRowDatenZu is the
 * one place that maps an order onto a row, and both addRow and updateRow use it. Rows are found by
 * their Oid column, so delete, remove, update and pushAuftragsStatus act on the first row whose
 * Oid matches. pushAuftragsStatus and deletePkvAuftragByOid change both the table row and the
 * stored object, while removePkvAuftragFromDataTable and updateRow touch only the table.
 */
using CommonLib.Objects.PKVManager;
using DevExpress.Xpo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static De.BradeFen.CommonLib.Objects.PKVManager.PkvConstants;
using static De.BradeFen.DBCoreLib.DBWork;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    /// <summary>
    /// Clase para la gestión de los recursos de orders PKV.
    /// </summary>
    public class PkvAuftragResource
    {

        /// <summary>
        /// DataTable con todas las orders PKV.
        /// </summary>
        private DataTable dataTablePkvAuftraege;

        /// <summary>
        /// Obtener el DataTable de pedidos PKV.
        /// </summary>
        public DataTable DataTablePkvAuftraege { get => dataTablePkvAuftraege; set => dataTablePkvAuftraege = value; }

        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        public PkvAuftragResource()
        {
            // The table must exist before reload, addRow or any row lookup, since they all use
            // dataTablePkvAuftraege without a null check; building it here gives every instance an
            // empty table with the full column set.
            defineDataTablePkvAuftraege();
        }

        /// <summary>
        /// Copies only the insurer's name and address parts onto the order; the order is changed in
        /// place and not saved here.
        /// </summary>
        public static void SetPkvAdresseToPkvAuftrag(PkvAdresse pkvAdresse, PkvAuftrag pkvAuftrag)
        {
            pkvAuftrag.PkvName = pkvAdresse.Name;
            pkvAuftrag.PkvStrasse = pkvAdresse.Strasse;
            pkvAuftrag.PkvHausNr = pkvAdresse.HausNr;
            pkvAuftrag.PkvPlz = pkvAdresse.Plz;
            pkvAuftrag.PkvOrt = pkvAdresse.Ort;
        }

        /// <summary>
        /// Copies the customer's personal, address and insurance data onto the order, turning the
        /// numeric salutation into text with AnredeAsText, so LEER or any unknown index ends up as
        /// an empty string; nothing is saved.
        /// </summary>
        public static void SetPkvKundeToPkvAuftrag(PkvKunde pkvKunde, PkvAuftrag pkvAuftrag)
        {
            pkvAuftrag.AnredeKunde = AnredeAsText(pkvKunde.IndexOfAnrede);
            pkvAuftrag.VornameKunde = pkvKunde.Vorname;
            pkvAuftrag.NachnameKunde = pkvKunde.Nachname;
            pkvAuftrag.StrasseKunde = pkvKunde.Strasse;
            pkvAuftrag.HausNrKunde = pkvKunde.HausNr;
            pkvAuftrag.PlzKunde = pkvKunde.Plz;
            pkvAuftrag.OrtKunde = pkvKunde.Ort;
            pkvAuftrag.GeborenKunde = pkvKunde.Geboren;
            pkvAuftrag.HasKaskadierendeAbrech = pkvKunde.HasKaskadierendeAbrech;
            pkvAuftrag.VersichertenNr = pkvKunde.VersichertenNr;
            pkvAuftrag.IndexOfVersichertenstatus = pkvKunde.IndexOfVersichertenstatus;
            pkvAuftrag.Anteil = pkvKunde.Anteil;
            pkvAuftrag.TypeOfFuersorge = pkvKunde.TypeOfFuersorge;
        }

        /// <summary>
        /// Same mapping as for the customer but into the guardian fields of the order; only
        /// salutation, name, address and birth date are copied, and nothing is saved.
        /// </summary>
        public static void SetPkvFuersorgeToPkvAuftrag(PkvFuersorge pkvFuersorge, PkvAuftrag pkvAuftrag)
        {
            pkvAuftrag.AnredeFuersorge = AnredeAsText(pkvFuersorge.IndexOfAnrede);
            pkvAuftrag.VornameFuersorge = pkvFuersorge.Vorname;
            pkvAuftrag.NachnameFuersorge = pkvFuersorge.Nachname;
            pkvAuftrag.StrasseFuersorge = pkvFuersorge.Strasse;
            pkvAuftrag.HausNrFuersorge = pkvFuersorge.HausNr;
            pkvAuftrag.PlzFuersorge = pkvFuersorge.Plz;
            pkvAuftrag.OrtFuersorge = pkvFuersorge.Ort;
            pkvAuftrag.GeborenFuersorge = pkvFuersorge.Geboren;
        }

        /// <summary>
        /// Each edit value is converted on its own, so one bad field does not stop the rest: a
        /// value Convert rejects, such as non-numeric text or a number too large for the target
        /// type, becomes 0 instead of throwing, and a null value also converts to 0. Text is parsed
        /// with the current culture. Example: pzn1EditValue "abc" gives Pzn1 = 0, while a
        /// taxe1EditValue holding the double 12.5 still sets Taxe1 = 12.5.
        /// </summary>
        public static void SetErfassungsdatenToAuftrag(object gesamtBruttoEditValue, object pzn1EditValue, object pzn2EditValue, object pzn3EditValue, 
            object packungen1EditValue, object packungen2EditValue, object packungen3EditValue, object taxe1EditValue, object taxe2EditValue, object taxe3EditValue, 
            DateTime ausstellungsDatum, DateTime abgabeDatum, PkvAuftrag pkvAuftrag)
        {
            try
            {
                pkvAuftrag.GesamtBrutto = Convert.ToDouble(gesamtBruttoEditValue);
            }
            catch
            {
                pkvAuftrag.GesamtBrutto = 0;
            }
            try
            {
                pkvAuftrag.Pzn1 = Convert.ToInt64(pzn1EditValue);
            }
            catch
            {
                pkvAuftrag.Pzn1 = 0;
            }
            try
            {
                pkvAuftrag.Pzn2 = Convert.ToInt64(pzn2EditValue);
            }
            catch
            {
                pkvAuftrag.Pzn2 = 0;
            }
            try
            {
                pkvAuftrag.Pzn3 = Convert.ToInt64(pzn3EditValue);
            }
            catch
            {
                pkvAuftrag.Pzn3 = 0;
            }
            try
            {
                pkvAuftrag.Packungen1 = Convert.ToInt32(packungen1EditValue);
            }
            catch
            {
                pkvAuftrag.Packungen1 = 0;
            }
            try
            {
                pkvAuftrag.Packungen2 = Convert.ToInt32(packungen2EditValue);
            }
            catch
            {
                pkvAuftrag.Packungen2 = 0;
            }
            try
            {
                pkvAuftrag.Packungen3 = Convert.ToInt32(packungen3EditValue);
            }
            catch
            {
                pkvAuftrag.Packungen3 = 0;
            }
            try
            {
                pkvAuftrag.Taxe1 = Convert.ToDouble(taxe1EditValue);
            }
            catch
            {
                pkvAuftrag.Taxe1 = 0;
            }
            try
            {
                pkvAuftrag.Taxe2 = Convert.ToDouble(taxe2EditValue);
            }
            catch
            {
                pkvAuftrag.Taxe2 = 0;
            }
            try
            {
                pkvAuftrag.Taxe3 = Convert.ToDouble(taxe3EditValue);
            }
            catch
            {
                pkvAuftrag.Taxe3 = 0;
            }
            // The time of day is dropped so both dates are stored as whole calendar days.
            pkvAuftrag.AustellungsDatum = ausstellungsDatum.Date;
            pkvAuftrag.AbgabeDatum = abgabeDatum.Date;
        }

        /// <summary>
        /// Eliminar la tabla de datos, recargar todos los pedidos y devolver el DataTable. 
        /// </summary>
        /// <param name="isWithoutStorno">true si las cancelaciones no mostradas en las orders.</param>
        /// <returns>Tabla de datos con todas las orders PKV.</returns>
        public DataTable reload(bool isWithoutStorno)
        {
            // Clear drops the rows but keeps the columns, so the same DataTable instance handed
            // out earlier is refilled rather than replaced.
            dataTablePkvAuftraege.Clear();
            loadAllPkvAuftraege(isWithoutStorno);

            return DataTablePkvAuftraege;
        }

        /// <summary>
        /// The deadline check is the only source of hints; a null or empty result from it adds
        /// nothing, so an order without issues yields an empty list, never null.
        /// </summary>
        public static List<string> CheckPkvAuftragAndGetListOfHinweise(PkvAuftrag pkvAuftrag)
        {
		    List<string> listOfHinweise = new List<string>();

            string hintFristueberschreitung = CheckFristueberschreitung(pkvAuftrag);
            if (hintFristueberschreitung != null && hintFristueberschreitung.Length > 0)
            {
                listOfHinweise.Add(hintFristueberschreitung);
            }

            return listOfHinweise;
        }

        /// <summary>
        /// Measures whole days from issue date to delivery date and returns a German warning text,
        /// or an empty string when the order is within its deadline. A negative span is reported
        /// first, whatever the PZNs. Orders with any PZN in ListOfBtmPzns get a 7-day limit, all
        /// others 90 days, and the limit day itself still passes. Example: issued on the 1st and
        /// delivered on the 8th gives 7 days, which passes; delivery on the 9th gives 8 days and
        /// returns the warning.
        /// </summary>
        private static string CheckFristueberschreitung(PkvAuftrag pkvAuftrag)
	    {
            DateTime abgabeDatum = pkvAuftrag.AbgabeDatum;
		    // Using .Date on both sides makes the span a whole number of days, so TimeSpan.Days
		    // counts calendar days rather than elapsed 24-hour periods.
		    TimeSpan difference = abgabeDatum.Date.Subtract(pkvAuftrag.AustellungsDatum.Date);
		    if ( difference.Days < 0)
		    {
                return "Das Abgabedatum liegt vor dem Ausstellungsdatum!";
            }

		    if ( IsPkvAuftragWithBtmPZNs( pkvAuftrag) )
		    {
			    if ( difference.Days > 7)
			    {
				    return "Es liegt eine Fristüberschreitung des BTM-Rezeptes vor. Die Belieferung muss innerhalb 7 Tagen erfolgen!";
			    }
            } else
            {
                if (difference.Days > 90)
                {
			        return "Es liegt eine Fristüberschreitung vor. Die Belieferung muss innerhalb 90 Tagen erfolgen!";
                }
            }

		    return "";
	    }

	    /// <summary>
	    /// True as soon as any of the three PZN slots equals an entry in ListOfBtmPzns; empty slots
	    /// hold 0 after SetErfassungsdatenToAuftrag, which matches none of the listed values.
	    /// </summary>
	    private static bool IsPkvAuftragWithBtmPZNs(PkvAuftrag pkvAuftrag)
	    {
		    foreach (long btmPzn in ListOfBtmPzns)
		    {
			    if ( pkvAuftrag.Pzn1 == btmPzn || pkvAuftrag.Pzn2 == btmPzn || pkvAuftrag.Pzn3 == btmPzn ) {
				    return true;
			    }
		    }

		    return false;
	    }

        /// <summary>
        /// Appends one row per order without clearing the table first, so calling it directly on a
        /// filled table adds duplicate rows; reload clears the table before calling it. With
        /// isWithoutStorno true, orders in status STORNIERT are filtered out in the query itself.
        /// </summary>
        public DataTable loadAllPkvAuftraege(Boolean isWithoutStorno)
        {
            XPQuery<PkvAuftrag> queryPkvAuftraege = new XPQuery<PkvAuftrag>(DevExpress.Xpo.XpoDefault.Session);

            // Both branches assign an IQueryable, so the loop below does not depend on which
            // filter was chosen.
            IQueryable<PkvAuftrag> pkvAuftraege = null;
            if (isWithoutStorno)
            {
                pkvAuftraege = queryPkvAuftraege.Where(a => a.IndexOfAufragsStatus != (int)AuftragsStatus.STORNIERT);
            } else
            {
                // Select(a => a) is an identity projection that yields every order, whatever its
                // status.
                pkvAuftraege = queryPkvAuftraege.Select(a => a);
            }
            // The query runs against the database when this enumeration starts.
            foreach (PkvAuftrag pkvAuftrag in pkvAuftraege)
            {
                addRow(pkvAuftrag);
            }
            return dataTablePkvAuftraege;
        }

        /// <summary>
        ///  Añadir una linea a partir de los datos de un pedido PKV.
        /// </summary>
        /// <param name="pkvAuftrag">Pedido cliente privat.</param>
        public void addRow(PkvAuftrag pkvAuftrag)
        {
            // NewRow gives a row with the table's columns that is not yet in the table; it is
            // filled before being added, so the table never holds a half-filled row.
            DataRow row = dataTablePkvAuftraege.NewRow();
            weiseRowDatenZu(row, pkvAuftrag);

            dataTablePkvAuftraege.Rows.Add( row );
        }

        /// <summary>
        /// Definir DataTable para representar la lista de orders de cliente particulares.
        /// </summary>
        /// <returns>DataTable definido con las columnas de los orders.</returns>
        private DataTable defineDataTablePkvAuftraege()
        {
            // Column names here must match the keys used in weiseRowDatenZu and in the Oid and
            // status lookups; assigning to a column name the table lacks throws.
            dataTablePkvAuftraege = new DataTable("PkvAuftraege");
            // Type.GetType with these full system names resolves to the core types, the same as
            // typeof(int) and the like.
            dataTablePkvAuftraege.Columns.Add("Oid", System.Type.GetType("System.Int32"));
            dataTablePkvAuftraege.Columns.Add("AuftragsId", System.Type.GetType("System.Int64"));
            dataTablePkvAuftraege.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dataTablePkvAuftraege.Columns.Add("Aponame", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("AnzahlBelege", System.Type.GetType("System.Int32"));

            dataTablePkvAuftraege.Columns.Add("IndexOfAufragsStatus", System.Type.GetType("System.Int32"));
            dataTablePkvAuftraege.Columns.Add("AuftragsStatus", System.Type.GetType("System.String"));

            dataTablePkvAuftraege.Columns.Add("Anrede", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("Vorname", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("Nachname", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("Strasse", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("Plz", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("Ort", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("Geboren", System.Type.GetType("System.DateTime"));
            dataTablePkvAuftraege.Columns.Add("HasKaskadierendeAbrech", System.Type.GetType("System.Boolean"));
            dataTablePkvAuftraege.Columns.Add("VersNr", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("PkvName", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("IndexOfVersichertenStatus", System.Type.GetType("System.Int32"));
            dataTablePkvAuftraege.Columns.Add("Anteil", System.Type.GetType("System.Int32"));
            dataTablePkvAuftraege.Columns.Add("TypeOfFuersorge", System.Type.GetType("System.Int32"));

            dataTablePkvAuftraege.Columns.Add("AnredeFuersorge", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("VornameFuersorge", System.Type.GetType("System.String"));
            dataTablePkvAuftraege.Columns.Add("NachnameFuersorge", System.Type.GetType("System.String"));

            dataTablePkvAuftraege.Columns.Add("LastStateChange", System.Type.GetType("System.DateTime"));
            dataTablePkvAuftraege.Columns.Add("LastDataChange", System.Type.GetType("System.DateTime"));

            dataTablePkvAuftraege.Columns.Add("Created", System.Type.GetType("System.DateTime"));

            return dataTablePkvAuftraege;
        }

        /// <summary>
        /// Definición de los valores de la linea de una orders a partir de os datos del pedido.
        /// </summary>
        /// <param name="row">Linea de la tabla de datos del pedido.</param>
        /// <param name="pkvAuftrag">Pedido cliente privat.</param>
        private void weiseRowDatenZu(DataRow row, PkvAuftrag pkvAuftrag)
        {
            row["Oid"] = pkvAuftrag.Oid;
            row["AuftragsId"] = pkvAuftrag.AuftragsId;
            row["ApoIK"] = pkvAuftrag.ApoIK;
            row["Aponame"] = pkvAuftrag.Aponame;
            row["AnzahlBelege"] = pkvAuftrag.AnzahlBelege;

            row["IndexOfAufragsStatus"] = pkvAuftrag.IndexOfAufragsStatus;
            // The status text is derived here, so an unknown index shows
            // UNBEKANNTER_AUFTRAGSSTATUS instead of failing.
            row["AuftragsStatus"] = AuftragsStatusAsText(pkvAuftrag.IndexOfAufragsStatus);

            row["Anrede"] = pkvAuftrag.AnredeKunde;
            row["Vorname"] = pkvAuftrag.VornameKunde;
            row["Nachname"] = pkvAuftrag.NachnameKunde;
            // Street and house number are joined with a space and trimmed, so a missing house
            // number gives the street alone. Example: "Hauptstraße" + " " + "" becomes
            // "Hauptstraße".
            row["Strasse"] = (pkvAuftrag.StrasseKunde + " " + pkvAuftrag.HausNrKunde).Trim();
            row["Plz"] = pkvAuftrag.PlzKunde;
            row["Ort"] = pkvAuftrag.OrtKunde;
            // Only the date part of the birth date goes into the row.
            row["Geboren"] = pkvAuftrag.GeborenKunde.Date;
            row["HasKaskadierendeAbrech"] = pkvAuftrag.HasKaskadierendeAbrech;
            row["VersNr"] = pkvAuftrag.VersichertenNr;
            row["PkvName"] = pkvAuftrag.PkvName;
            row["IndexOfVersichertenStatus"] = pkvAuftrag.IndexOfVersichertenstatus;
            row["Anteil"] = pkvAuftrag.Anteil;
            row["TypeOfFuersorge"] = pkvAuftrag.TypeOfFuersorge;

            row["AnredeFuersorge"] = pkvAuftrag.AnredeFuersorge;
            row["VornameFuersorge"] = pkvAuftrag.VornameFuersorge;
            row["NachnameFuersorge"] = pkvAuftrag.NachnameFuersorge;

            row["LastStateChange"] = pkvAuftrag.LastStateChange;
            row["LastDataChange"] = pkvAuftrag.LastDataChange;
            row["Created"] = pkvAuftrag.Created;
        }

        /// <summary>
        /// Eliminar un pedido seleccionado por la identificación del objeto XPO.
        /// </summary>
        /// <param name="oid2Delete">ID of the PKV order to eliminar.</param>
        public void deletePkvAuftragByOid(int oid2Delete)
        {
            // Deletes the stored object first, then removes the matching row from the table.
            GetPkvAuftragByOid(oid2Delete).Delete();

            // The loop breaks right after Rows.Remove because removing from the collection while
            // enumerating it would make the next foreach step throw; it also means only the first
            // row with that Oid is removed.
            foreach (DataRow item in dataTablePkvAuftraege.Rows)
            {
                // The cell is read back through ToString and Convert.ToInt32, so the comparison
                // works whatever numeric type the cell holds.
                if (Convert.ToInt32(item["Oid"].ToString()) == oid2Delete)
                {
                    dataTablePkvAuftraege.Rows.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes only the table row and leaves the stored object untouched; if no row matches,
        /// nothing happens.
        /// </summary>
        public void removePkvAuftragFromDataTable(PkvAuftrag pkvAuftragToRemove)
        {
            foreach (DataRow item in dataTablePkvAuftraege.Rows)
            {
                if (Convert.ToInt32(item["Oid"].ToString()) == pkvAuftragToRemove.Oid)
                {
                    dataTablePkvAuftraege.Rows.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Rewrites the first row with a matching Oid from the given order; an order that has no
        /// row yet is not added.
        /// </summary>
        public void updateRow(PkvAuftrag pkvAuftrag)
        {
            foreach (DataRow item in dataTablePkvAuftraege.Rows)
            {
                if (Convert.ToInt32(item["Oid"].ToString()) == pkvAuftrag.Oid)
                {
                    weiseRowDatenZu(item, pkvAuftrag);
                    break;
                }
            }
        }

        /// <summary>
        /// FirstOrDefault returns null when no order has this Oid.
        /// </summary>
        public static PkvAuftrag GetPkvAuftragByOid(int oidOfPkvAuftrag)
        {
            return new XPQuery<PkvAuftrag>(DevExpress.Xpo.XpoDefault.Session).Where(a => a.Oid == oidOfPkvAuftrag).FirstOrDefault();
        }

        /// <summary>
        /// Moves each order in GESENDET, AUFTRAGSEINGANG_BEI_DORDADEX_AVN or
        /// IN_BEARBEITUNG_BEI_DORDADEX_AVN forward one step by adding 1, which relies on those enum
        /// values being consecutive. For example, 5 becomes 6, WARTE_AUF_PKV_ZAHLUNG.
        /// </summary>
        public void pushAuftragsStatus()
        {
            // The timestamp is taken once before the loop, so every order advanced in this call
            // gets the same LastStateChange.
            DateTime dateTimeNow = getDateTimeNow();
            foreach (DataRow item in dataTablePkvAuftraege.Rows)
            {
                int statusIx = Convert.ToInt32(item["IndexOfAufragsStatus"].ToString());
                // Only statuses 3, 4 and 5 advance, one step per call; status 3 reaches 6 after
                // three calls and then stays there, since 6 is not in this set.
                if (statusIx == (int)AuftragsStatus.GESENDET || statusIx == (int)AuftragsStatus.AUFTRAGSEINGANG_BEI_DORDADEX_AVN || statusIx == (int)AuftragsStatus.IN_BEARBEITUNG_BEI_DORDADEX_AVN)
                {
                    int newIx = statusIx + 1;
                    item["IndexOfAufragsStatus"] = newIx;
                    item["AuftragsStatus"] = AuftragsStatusAsText(newIx);
                    item["LastStateChange"] = dateTimeNow;

                    // The row is changed first, then the stored object is loaded by Oid, changed
                    // and saved, so the table shows the new state even before Save runs.
                    PkvAuftrag pkvAuftrag = GetPkvAuftragByOid(Convert.ToInt32(item["Oid"].ToString()));
                    pkvAuftrag.IndexOfAufragsStatus = newIx;
                    pkvAuftrag.LastStateChange = dateTimeNow;
                    pkvAuftrag.Save();
                }
            }
        }
    }
}
