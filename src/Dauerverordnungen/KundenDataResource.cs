/*
 * Turns a list of KundenData into a DataTable named DVOKundenstamm for a customer grid, one row
 * per customer, and keeps the list for lookups. The constructor defines the columns first and then
 * fills the rows. FillKundenData also writes each customer's Id, which GetKundenDataForID later
 * matches. Month columns are formatted through Tools.GetJJJJ_MM, and pharmacy names come from
 * PrivatePublicOnlineKey.
 */
using System;
using System.Collections.Generic;
using System.Data;
using De.BradeFen.CommonLib.Objects.Dauerverordnungen.DTOs;

namespace De.BradeFen.CommonLib.Objects.Dauerverordnungen
{
    public class KundenDataResource
    {
        /// <summary>
        /// The same list object the caller passed in, so the Ids written by FillKundenData are
        /// visible both here and to the caller.
        /// </summary>
        private List<KundenData> listOfKundenData;
        
        private DataTable dt = new DataTable("DVOKundenstamm");

        public DataTable DataTableKundenstamm
        {
            get
            {
                return dt;
            }
        }

        public KundenDataResource(List<KundenData> listOfKundenData)
        {
            this.listOfKundenData = listOfKundenData;
            // The columns must exist before filling, because FillKundenData sets row values by
            // column name.
            DefiniereKundenstammDatenstruktur(dt);
            FillKundenData(listOfKundenData);
        }

        private void DefiniereKundenstammDatenstruktur(DataTable dataTable)
        {
            // These names are the keys FillKundenData writes to; a column missing here makes the
            // DataRow indexer throw ArgumentException there.
            dataTable.Columns.Add("ID", Type.GetType("System.Int32"));
            dataTable.Columns.Add("BtnZahlungsplan", Type.GetType("System.String"));
            dataTable.Columns.Add("HasPrescriptions", Type.GetType("System.String"));
            dataTable.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTable.Columns.Add("JJMM", Type.GetType("System.Int32"));
            dataTable.Columns.Add("VersNr", Type.GetType("System.String"));
            dataTable.Columns.Add("NachnameVorname", Type.GetType("System.String"));
            dataTable.Columns.Add("Vorname", Type.GetType("System.String"));
            dataTable.Columns.Add("Nachname", Type.GetType("System.String"));
            dataTable.Columns.Add("Strasse", Type.GetType("System.String"));
            dataTable.Columns.Add("PLZ", Type.GetType("System.String"));
            dataTable.Columns.Add("Ort", Type.GetType("System.String"));
            dataTable.Columns.Add("KassenIK", Type.GetType("System.Int32"));
            dataTable.Columns.Add("KostentraegerIK", Type.GetType("System.Int32"));
            dataTable.Columns.Add("Geburtsdatum", Type.GetType("System.DateTime"));
            dataTable.Columns.Add("GenehmigungsNr", Type.GetType("System.String"));
            dataTable.Columns.Add("GenehmigungsDatum", Type.GetType("System.DateTime"));
            dataTable.Columns.Add("CountOfOpenDeliveries", Type.GetType("System.Int32"));
            dataTable.Columns.Add("abJJJJ_MM", Type.GetType("System.String"));
            dataTable.Columns.Add("JJJJ_MM", Type.GetType("System.String"));
            dataTable.Columns.Add("Aponame", Type.GetType("System.String"));
            dataTable.Columns.Add("HasOpenDeliveries", Type.GetType("System.String"));
        }

        /// <summary>
        /// Searches the list in order and returns true at the first customer with this IK; an empty
        /// list gives false.
        /// </summary>
        public bool isApoIKAvaiable(int apoIK)
        {
            foreach (KundenData item in listOfKundenData)
            {
                if (item.apoIK == apoIK)
                {
                    return true;
                }

            }
            return false;
        }

        public void FillKundenData(List<KundenData> listOfKundenData)
        {
            // IDs start at 1 in each call and follow list order: the third customer gets 3 both in
            // the ID cell and in its Id property.
            int id = 0;
            // Dates on or before this cutoff, including an unset default(DateTime), count as
            // missing and are stored as DBNull, which shows as an empty cell.
            DateTime dtWithoutValue = new DateTime(1900, 1, 1).Date;
            foreach (KundenData item in listOfKundenData)
            {
                DataRow Row;
                Row = dt.NewRow();
                Row["ID"] = ++id;
                item.Id = id;
                Row["BtnZahlungsplan"] = "Öffnen";
                Row["HasPrescriptions"] = item.hasOtherPrescriptions ? "JA" : "";
                Row["ApoIK"] = item.apoIK;
                Row["JJMM"] = item.jjmm;
                Row["VersNr"] = item.versNr;
                Row["Vorname"] = item.vorname;
                Row["Nachname"] = item.name;
                // Builds "Nachname, Vorname". An empty first name leaves only the surname, and an
                // empty surname leaves the text starting with the comma.
                Row["NachnameVorname"] = string.Format("{0}{1}",
                    string.IsNullOrEmpty(item.name) ? "" : item.name,
                    string.IsNullOrEmpty(item.vorname) ? "" : ", " + item.vorname);
                Row["Strasse"] = item.strasse;
                Row["PLZ"] = item.plz;
                Row["Ort"] = item.ort;
                Row["KassenIK"] = item.kassenIK;
                Row["KostentraegerIK"] = item.kostentraegerIK;
                if (item.Geburtsdatum <= dtWithoutValue)
                {
                    Row["Geburtsdatum"] = DBNull.Value;
                }
                else
                {
                    Row["Geburtsdatum"] = item.Geburtsdatum;
                }
                if (item.genehmigungsDatum <= dtWithoutValue)
                {
                    Row["GenehmigungsDatum"] = DBNull.Value;
                }
                else
                {
                    Row["GenehmigungsDatum"] = item.genehmigungsDatum;
                }
                Row["GenehmigungsNr"] = item.genehmigungsNr;
                // Zero leaves the CountOfOpenDeliveries, HasOpenDeliveries and abJJJJ_MM cells
                // empty; a positive count fills all three.
                if (item.countOfOpenDeliveries == 0)
                {
                    Row["CountOfOpenDeliveries"] = DBNull.Value;
                }
                else
                {
                    Row["CountOfOpenDeliveries"] = item.countOfOpenDeliveries;
                }
                if (item.countOfOpenDeliveries > 0)
                {
                    Row["HasOpenDeliveries"] = "JA";
                }
                else
                {
                    Row["HasOpenDeliveries"] = DBNull.Value;
                }
                if (item.countOfOpenDeliveries == 0)
                {
                    Row["abJJJJ_MM"] = DBNull.Value;
                }
                else
                {
                    Row["abJJJJ_MM"] = Tools.GetJJJJ_MM(item.abJJMM);
                }
                Row["JJJJ_MM"] = Tools.GetJJJJ_MM(item.jjmm);
                // Looks up the pharmacy name once per row, even when the same IK comes up
                // repeatedly.
                Row["Aponame"] = PrivatePublicOnlineKey.GetPPOKforApoIK(item.apoIK).ApoName;
                dt.Rows.Add(Row);
            }
        }

        /// <summary>
        /// Matches the Id that FillKundenData assigned; an ID outside 1 to the number of customers
        /// gives null.
        /// </summary>
        public KundenData GetKundenDataForID(int id)
        {
            foreach (var item in listOfKundenData)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

    }
}
