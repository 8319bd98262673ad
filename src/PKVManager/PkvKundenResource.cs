/*
 * Keeps a DataTable of all PkvKunde records, read from XpoDefault.Session, for display. The
 * constructor only defines the columns; a caller fills the table with loadAllPkvKunden or reload,
 * then keeps it in step after edits with addRow, updateRow and deletePkvKundeByOid, which find
 * rows by their Oid column. The static lookups query the same default session and return null when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using De.BradeFen.CommonLib.Objects.Online;
using System.Data;

namespace  De.BradeFen.CommonLib.Objects.PKVManager
{
    public class PkvKundenResource
    {
        private DataTable dataTablePkvKunden;

        public PkvKundenResource()
        {
           defineDataTablePkvKunden();
        }

       /// <summary>
       /// A table set here must carry the columns defineDataTablePkvKunden creates, since
       /// weiseRowDatenZu writes by column name and the DataRow indexer throws on a name the table
       /// lacks.
       /// </summary>
       public DataTable DataTablePkvKunden
        {
            get { return dataTablePkvKunden; }
            set { dataTablePkvKunden = value; }
        }

        /// <summary>
        /// Clearing first matters: loadAllPkvKunden only appends, so without it every reload would
        /// duplicate each customer.
        /// </summary>
        public DataTable reload()
        {
            dataTablePkvKunden.Clear();
            loadAllPkvKunden();
            return DataTablePkvKunden;
        }

 
        public DataTable loadAllPkvKunden()
        {
            // Each stored PkvKunde becomes one new row, in the order the query returns them.
            foreach (PkvKunde pkvKunde in from k in new XPQuery<PkvKunde>(XpoDefault.Session) select k)
            {
                addRow(pkvKunde);
            }

            return DataTablePkvKunden;
        }

        private DataTable defineDataTablePkvKunden()
        {
            // Replaces the field with a fresh table; these column names must match the ones
            // weiseRowDatenZu writes.
            dataTablePkvKunden = new DataTable("PkvKunden");
            dataTablePkvKunden.Columns.Add("Oid", Type.GetType("System.Int32"));
            dataTablePkvKunden.Columns.Add("Anrede", Type.GetType("System.String"));
            dataTablePkvKunden.Columns.Add("Vorname", Type.GetType("System.String"));
            dataTablePkvKunden.Columns.Add("Nachname", Type.GetType("System.String"));
            dataTablePkvKunden.Columns.Add("Strasse", Type.GetType("System.String"));
            dataTablePkvKunden.Columns.Add("HausNr", Type.GetType("System.String"));
            dataTablePkvKunden.Columns.Add("Plz", Type.GetType("System.String"));
            dataTablePkvKunden.Columns.Add("Ort", Type.GetType("System.String"));
            dataTablePkvKunden.Columns.Add("Geboren", Type.GetType("System.DateTime"));
            dataTablePkvKunden.Columns.Add("HasKaskadierendeAbrech", Type.GetType("System.Boolean"));
            dataTablePkvKunden.Columns.Add("VersNr", Type.GetType("System.String"));
            dataTablePkvKunden.Columns.Add("IndexOfVersichertenStatus", Type.GetType("System.Int32"));
            dataTablePkvKunden.Columns.Add("Anteil", Type.GetType("System.Int32"));
            dataTablePkvKunden.Columns.Add("TypeOfFuersorge", Type.GetType("System.Int32"));
            dataTablePkvKunden.Columns.Add("OidOfFuersorge", Type.GetType("System.Int32"));
            dataTablePkvKunden.Columns.Add("LastChangeDate", Type.GetType("System.DateTime"));

            return dataTablePkvKunden;
        }

        public void addRow(PkvKunde pkvKunde)
        {
            DataRow dataRow = dataTablePkvKunden.NewRow();
            weiseRowDatenZu(dataRow, pkvKunde);
            dataTablePkvKunden.Rows.Add(dataRow);
        }

        private void weiseRowDatenZu(DataRow row, PkvKunde pkvKunde)
        {
            row["Oid"] = pkvKunde.Oid;
            // The salutation is stored as text, so the index itself is not kept in the row.
            row["Anrede"] = PkvConstants.AnredeAsText(pkvKunde.IndexOfAnrede);
            row["Vorname"] = pkvKunde.Vorname;
            row["Nachname"] = pkvKunde.Nachname;
            // Street and house number share one cell and Trim drops stray spaces: Strasse
            // "Hauptweg" with empty HausNr gives "Hauptweg", and a null Strasse with HausNr "5"
            // gives "5".
            row["Strasse"] = (pkvKunde.Strasse + " " + pkvKunde.HausNr).Trim();
            row["Plz"] = pkvKunde.Plz;
            row["Ort"] = pkvKunde.Ort;
            // Date drops the time part, so only the day reaches the row.
            row["Geboren"] = pkvKunde.Geboren.Date;
            row["HasKaskadierendeAbrech"] = pkvKunde.HasKaskadierendeAbrech;
            row["VersNr"] = pkvKunde.VersichertenNr;
            row["IndexOfVersichertenStatus"] = pkvKunde.IndexOfVersichertenstatus;
            row["Anteil"] = pkvKunde.Anteil;
            row["TypeOfFuersorge"] = pkvKunde.TypeOfFuersorge;
            row["OidOfFuersorge"] = pkvKunde.OidOfFuersorge;
            row["LastChangeDate"] = pkvKunde.LastChangeDate;
        }

        public void updateRow(PkvKunde pkvKunde)
        {
            foreach (DataRow row in dataTablePkvKunden.Rows)
            {
                // The Oid is compared after a string round trip; only the first matching row is
                // updated, and no match leaves the table unchanged.
                if (Convert.ToInt32(row["Oid"].ToString()) == pkvKunde.Oid)
                {
                    weiseRowDatenZu(row, pkvKunde);
                    return;
                }
            }
        }

        public void deletePkvKundeByOid(int oid2Delete)
        {
            foreach (DataRow row in dataTablePkvKunden.Rows)
            {
                if (Convert.ToInt32(row["Oid"].ToString()) == oid2Delete)
                {
                    // Returning at once matters: removing from Rows while the foreach went on
                    // would make the enumerator throw on its next step.
                    dataTablePkvKunden.Rows.Remove(row);
                    return;
                }
            }
        }

        public static PkvKunde GetPkvKundeByOid(int oidOfPkvKunde)
        {
            // FirstOrDefault yields null when no customer has this Oid, so callers have to test
            // the result.
            return (from k in new XPQuery<PkvKunde>(XpoDefault.Session) where k.Oid == oidOfPkvKunde select k).FirstOrDefault();
        }

        public static PkvFuersorge GetPkvFuersorgeById(int oidOfFuersorge)
        {
            // Same lookup for a Fuersorge record, again null when no Oid matches.
            return (from f in new XPQuery<PkvFuersorge>(XpoDefault.Session) where f.Oid == oidOfFuersorge select f).FirstOrDefault();
        }
    }
}
