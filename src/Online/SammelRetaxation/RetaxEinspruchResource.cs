/*
 * Holds a list of RetaxEinspruch objects and a DataTable with one row for each, keyed by a running
 * number rather than by id. The constructor writes the numbers 1, 2, 3 and onward into the
 * objects' nr fields before the table exists, then builds the columns and adds the rows. Removal
 * and lookup both match on that nr.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.DTOs;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation
{
    public class RetaxEinspruchResource
    {
        /// <summary>
        /// Ends up as the last number the constructor gave out, which equals the entry count; it is
        /// 0 for a null or empty list.
        /// </summary>
        private int nr;
        private DataTable dataTable;
        private List<RetaxEinspruch> listOfRetaxEinsprueche;

        public DataTable DataTable
        {
            get { return dataTable; }
        }

        public int Nr
        {
            get
            {
                return nr;
            }
            set
            {
                nr = value;
            }
        }

        public RetaxEinspruchResource(List<RetaxEinspruch> listOfRetaxEinsprueche)
        {
            this.listOfRetaxEinsprueche = listOfRetaxEinsprueche ?? new List<RetaxEinspruch>();

            // Numbering changes the caller's objects, since re.nr is set on each of them.
            if (listOfRetaxEinsprueche != null)
            {
                foreach (RetaxEinspruch re in listOfRetaxEinsprueche)
                {
                    // Pre-increment makes the first entry 1: for three entries nr becomes 1, 2, 3
                    // and the field stays at 3.
                    re.nr = ++nr;
                }
            }

            dataTable = new DataTable("RetaxEinsprueche");

            DefiniereDatenstruktur(dataTable);

            if (listOfRetaxEinsprueche == null)
            {
                return;
            }

            FillData(dataTable, listOfRetaxEinsprueche);
        }

        private void DefiniereDatenstruktur(DataTable dt)
        {
            dt.Columns.Add("Nr", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ID", System.Type.GetType("System.Int64"));
            dt.Columns.Add("SammelRetaxId", System.Type.GetType("System.Int64"));
            dt.Columns.Add("Betreff", System.Type.GetType("System.String"));
            dt.Columns.Add("HinzugefuegtAm", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("StatusEinspruch", System.Type.GetType("System.String"));
        }

        private void FillData(DataTable dt, List<RetaxEinspruch> listOfRetaxEinsprueche)
        {
            foreach (RetaxEinspruch re in listOfRetaxEinsprueche)
            {
                AddRetaxEinspruch(re);
            }
        }

        /// <summary>
        /// Copies re.nr as it is; no number is assigned or advanced here. A caller adding later
        /// must set a nr that is not already in use, or removal by Nr may hit another row.
        /// </summary>
        public void AddRetaxEinspruch(RetaxEinspruch re)
        {
            DataRow dr = dataTable.NewRow();

            dr["Nr"] = re.nr;
            dr["ID"] = re.id;
            dr["SammelRetaxId"] = re.sammelRetaxId;
            dr["HinzugefuegtAm"] = re.hinzugefuegtAm;
            dr["Betreff"] = re.betreff;
            dr["StatusEinspruch"] = re.status;

            dataTable.Rows.Add(dr);
        }

        /// <summary>
        /// Removes the last list entry and the first table row with that nr, at most one of each,
        /// and returns the same table instance.
        /// </summary>
        public DataTable RemoveRetaxEinspruchByNr(int nrOfRetaxEinspruchToRemove)
        {
            for (int i = listOfRetaxEinsprueche.Count - 1; i >= 0; i--)
            {
                if (listOfRetaxEinsprueche[i].nr == nrOfRetaxEinspruchToRemove)
                {
                    listOfRetaxEinsprueche.RemoveAt(i);
                    break;
                }
            }

            foreach (DataRow dr in dataTable.Rows)
            {
                if (System.Convert.ToInt32(dr["Nr"].ToString()) == nrOfRetaxEinspruchToRemove)
                {
                    dataTable.Rows.Remove(dr);
                    break;
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Returns the first RetaxEinspruch with that nr, or null when none matches.
        /// </summary>
        public RetaxEinspruch GetRetaxBelegByNr(int nrOfRetaxEinspruch)
        {
            return listOfRetaxEinsprueche.FirstOrDefault(e => e.nr == nrOfRetaxEinspruch);
        }

    }
}
