/*
 * Builds an in-memory table of every stored address, sorted by name. The constructor first defines
 * the columns and then adds one row per address read through the default XPO session. Each row is
 * built by addRow, which fills a new row through weiseRowDatenZu, and callers can append more
 * addresses the same way. FromOid runs its own single lookup and does not touch the table.
 */
using System.Data;
using System.Linq;
using DevExpress.Xpo;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    public class PkvAdressenResource
    {
        private DataTable dataTablePkvAdressen;
        public DataTable DataTablePkvAdressen { get => dataTablePkvAdressen; set => dataTablePkvAdressen = value; }

        public PkvAdressenResource()
        {
            // The columns must exist before loading, because weiseRowDatenZu writes to them by
            // name and an unknown column name throws.
            defineDataTablePkvAdressen();
            loadAllPkvAdressen();
        }

        private DataTable defineDataTablePkvAdressen()
        {
            dataTablePkvAdressen = new DataTable("PkvAdressen");
            dataTablePkvAdressen.Columns.Add("Oid", System.Type.GetType("System.Int32"));
            dataTablePkvAdressen.Columns.Add("Name", System.Type.GetType("System.String"));
            dataTablePkvAdressen.Columns.Add("Strasse", System.Type.GetType("System.String"));
            dataTablePkvAdressen.Columns.Add("HausNr", System.Type.GetType("System.String"));
            dataTablePkvAdressen.Columns.Add("Plz", System.Type.GetType("System.String"));
            dataTablePkvAdressen.Columns.Add("Ort", System.Type.GetType("System.String"));
            dataTablePkvAdressen.Columns.Add("LastChangeDate", System.Type.GetType("System.DateTime"));
            return dataTablePkvAdressen;
        }

        public static PkvAdresse? FromOid(int oidOfPkv)
        {
            // Returns null when no stored address has that Oid.
            return new XPQuery<PkvAdresse>(XpoDefault.Session).Where(p => p.Oid == oidOfPkv).FirstOrDefault();
        }

        private void loadAllPkvAdressen()
        {
            var listOfPkvs = new XPQuery<PkvAdresse>(XpoDefault.Session).OrderBy(k => k.Name);
            foreach (var pkvAdresse in listOfPkvs)
            {
                addRow(pkvAdresse);
            }
        }

        public void addRow(PkvAdresse pkvAdresse)
        {
            DataRow row = dataTablePkvAdressen.NewRow();
            weiseRowDatenZu(row, pkvAdresse);
            dataTablePkvAdressen.Rows.Add(row);
        }

        private void weiseRowDatenZu(DataRow row, PkvAdresse pkvAdresse)
        {
            row["Oid"] = pkvAdresse.Oid;
            row["Name"] = pkvAdresse.Name;
            // Street and house number are joined into the Strasse column, and Trim drops the extra
            // space when either part is empty or null, so "Hauptstr." with "5" gives "Hauptstr. 5"
            // and "Hauptstr." with null gives "Hauptstr.". The HausNr column is not written here
            // and stays DBNull.
            row["Strasse"] = (pkvAdresse.Strasse + " " + pkvAdresse.HausNr).Trim();
            row["Plz"] = pkvAdresse.Plz;
            row["Ort"] = pkvAdresse.Ort;
            row["LastChangeDate"] = pkvAdresse.LastChangeDate;
        }
    }
}
