/*
 * Converts a list of Meldung objects for one E-Rezept into numbered rows of a single reusable
 * DataTable.
 */
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    public class MeldungResource
    {
        /// <summary>
        /// Built once in the constructor and refilled on each call, so every returned reference is
        /// this same table.
        /// </summary>
        private DataTable dataTableMeldungen;

        public MeldungResource()
        {
            this.DefineTableStructure();
        }

        private void DefineTableStructure()
        {
            this.dataTableMeldungen = new DataTable("Meldungen");
            this.dataTableMeldungen.Columns.Add("ERezeptId", System.Type.GetType("System.String"));
            // Nr is Int16, so the int counter is converted when it is stored.
            this.dataTableMeldungen.Columns.Add("Nr", System.Type.GetType("System.Int16"));
            this.dataTableMeldungen.Columns.Add("Art", System.Type.GetType("System.String"));
            this.dataTableMeldungen.Columns.Add("Titel", System.Type.GetType("System.String"));
            this.dataTableMeldungen.Columns.Add("Text", System.Type.GetType("System.String"));
            this.dataTableMeldungen.Columns.Add("Fehlercode", System.Type.GetType("System.String"));
        }

        /// <summary>
        /// Clears and refills the table, so a table returned earlier changes with the next call. Nr
        /// counts from 1 in list order, so three messages get 1, 2 and 3. A null list yields an
        /// empty table that keeps its columns.
        /// </summary>
        public DataTable GetDataTableForMeldungen(List<Meldung> listOfMeldungen, string eRezeptId)
        {
            this.dataTableMeldungen.Clear();
            if (listOfMeldungen != null)
            {
                int nr = 0;
                foreach(Meldung meldung in listOfMeldungen)
                {
                    nr++;
                    DataRow row = dataTableMeldungen.NewRow();
                    row["ERezeptId"] = eRezeptId;
                    row["Nr"] = nr;
                    row["Art"] = meldung.art;
                    row["Titel"] = meldung.titel;
                    row["Text"] = meldung.text;
                    row["Fehlercode"] = meldung.fehlercode;
                    this.dataTableMeldungen.Rows.Add(row);
                }
            }
            return this.dataTableMeldungen;
        }
    }
}
