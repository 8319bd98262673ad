/*
 * Turns a list of dispensed medicines into rows of one reusable DataTable, numbering the rows and
 * adding a manufacturer name to each article name. The constructor builds the column layout once.
 * Each call to GetDataTableForArzneimittelAbgabedaten clears that same table and refills it, so
 * every call returns the same instance. GetHerstellerName looks the manufacturer up in a cache and
 * turns any failure or missing entry into an empty string.
 */
using De.BradeFen.CommonLib.Objects.ERezept.Entities;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    public class ArzneimittelAbgabedatenRessource
    {
        /// <summary>
        /// Created once in the constructor and reused by every call, so a table returned earlier
        /// shows the rows of the latest call.
        /// </summary>
        private DataTable dataTableArzneimittel;

        public ArzneimittelAbgabedatenRessource()
        {
            DefineTableStructure();
        }

        private void DefineTableStructure()
        {
            dataTableArzneimittel = new DataTable("Arzneimittel");
            dataTableArzneimittel.Columns.Add("Stelle", System.Type.GetType("System.Int16"));
            dataTableArzneimittel.Columns.Add("PZN", System.Type.GetType("System.Int64"));
            dataTableArzneimittel.Columns.Add("ArtikelnameHersteller", System.Type.GetType("System.String"));
            dataTableArzneimittel.Columns.Add("Form", System.Type.GetType("System.String"));
            dataTableArzneimittel.Columns.Add("MengeEinheit", System.Type.GetType("System.String"));
            dataTableArzneimittel.Columns.Add("Packungen", System.Type.GetType("System.Int32"));
            dataTableArzneimittel.Columns.Add("PackungsGroesse", System.Type.GetType("System.String"));
        }

        public DataTable GetDataTableForArzneimittelAbgabedaten(List<ArzneimittelAbgabedaten> listOfArzneimitteldaten, string eRezeptId)
        {
            // Clear removes only the rows and keeps the columns, so the schema from
            // DefineTableStructure stays valid for the column names used below.
            dataTableArzneimittel.Clear();

            // A null list returns the emptied table rather than throwing.
            if (listOfArzneimitteldaten != null)
            {
                // Incremented before it is written, so positions start at 1: three medicines get
                // Stelle 1, 2 and 3.
                int stelle = 0;
                foreach (ArzneimittelAbgabedaten o in listOfArzneimitteldaten)
                {
                    stelle++;
                    DataRow dr = this.dataTableArzneimittel.NewRow();
                    dr["Stelle"] = stelle;
                    dr["PZN"] = o.OnlineArzneimitteldatensatz.Pzn;
                    // GetHerstellerName already starts with " | ", so the result has a double
                    // space, e.g. "Kurzname  | Name"; with no manufacturer it ends in a single
                    // trailing space.
                    dr["ArtikelnameHersteller"] = o.OnlineArzneimitteldatensatz.Kurzname + " " + GetHerstellerName(o.OnlineArzneimitteldatensatz.AnbieterNummer);
                    dr["Form"] = o.OnlineArzneimitteldatensatz.Form;
                    dr["MengeEinheit"] = o.OnlineArzneimitteldatensatz.Menge + " " + o.OnlineArzneimitteldatensatz.Einheit;
                    dr["Packungen"] = o.Packungen;
                    dr["PackungsGroesse"] = new PackungsGroesse(o.OnlineArzneimitteldatensatz.Packungsgroesse).ToString();

                    this.dataTableArzneimittel.Rows.Add(dr);
                }
            }
            return this.dataTableArzneimittel;
        }

        public string GetHerstellerName(int herstellerNr)
        {
            Hersteller oHersteller = null;
            try
            {
                // Any exception from the cache lookup is swallowed, and the result is handled like
                // a missing manufacturer.
                oHersteller = Hersteller.getFromCache(herstellerNr);
            } catch
            { }
            if (oHersteller == null)
            {
                return "";
            }
            return " | " + oHersteller.getName();
        }

    }
}
