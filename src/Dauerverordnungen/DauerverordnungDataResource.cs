/*
 * Turns a list of PDFDauerverordnung objects into a DataTable with one row per entry, built once
 * in the constructor. The columns are defined first, then each entry is added with a pharmacy
 * name, a month text, and button and hint texts chosen by its IsOnlineData flag. GetDataTable
 * hands out that same table, and nothing in the class rebuilds or refreshes it.
 */
using De.BradeFen.CommonLib.Objects.Dauerverordnungen.Entities;
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.Dauerverordnungen
{
    public class DauerverordnungDataResource
    {
        //
        // Members
        //
        private readonly List<PDFDauerverordnung> listOfPDFDauerverordnungen;
        private DataTable dt = new DataTable("DauerverordnungData");
        
        public DauerverordnungDataResource(List<PDFDauerverordnung> listOfPDFDauerverordnungen)
        {
            // Only the reference is stored; a null list makes the foreach in GenerateDataTable
            // throw during construction.
            this.listOfPDFDauerverordnungen = listOfPDFDauerverordnungen;
            // DefineDataTable must run first, because Add writes to the columns by name and a
            // DataRow throws on a column that does not exist.
            this.DefineDataTable();
            this.GenerateDataTable();
        }

        public DataTable GetDataTable()
        {
            return this.dt;
        }

      
        private void DefineDataTable()
        {
            //
            // Spalten für die Dateninitialisierung
            //
            dt.Columns.Add("JJJJMM", Type.GetType("System.Int32"));
            dt.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dt.Columns.Add("ApoName", Type.GetType("System.String"));
            dt.Columns.Add("BtnAbrufen", Type.GetType("System.String"));
            dt.Columns.Add("BtnAnzeigen", Type.GetType("System.String"));
            dt.Columns.Add("MonatJahrText", Type.GetType("System.String"));
            dt.Columns.Add("IsLokalVorhanden", Type.GetType("System.Boolean"));
            dt.Columns.Add("Hinweis", Type.GetType("System.String"));
        }

        private void GenerateDataTable()
        {
            foreach (PDFDauerverordnung dv in this.listOfPDFDauerverordnungen)
            {
                this.Add(dv);
            }
        }

        private void Add(PDFDauerverordnung dv)
        {
            DataRow dr = dt.NewRow();

            dr["JJJJMM"] = dv.Jjjjmm;
            dr["ApoIK"] = dv.ApoIK;
            string apoName = String.Empty;
            try
            {
                // Any exception from this lookup, including a NullReferenceException if it returns
                // null and ApoName is read, switches to the name from PrivatePublicOnlineKey
                // instead.
                apoName = Apotheke.getAktuellestenApothekenDatensatzForApoIK(dv.ApoIK).ApoName;
            }
            catch
            {
                apoName = PrivatePublicOnlineKey.GetApothekenName(dv.ApoIK);
            }
            dr["ApoName"] = apoName;
            dr["MonatJahrText"] = Tools.getMonatJahrTextForJJJJMM(dv.Jjjjmm);
            dr["BtnAbrufen"] = "Abrufen";
            // IsOnlineData drives three columns: true gives the Anzeigen text, IsLokalVorhanden
            // true and the display hint; false gives an empty button text and the hint that a
            // fetch is required.
            dr["BtnAnzeigen"] = dv.IsOnlineData ? "Anzeigen" : "";
            dr["IsLokalVorhanden"] = dv.IsOnlineData;
            dr["Hinweis"] = dv.IsOnlineData ? "Dauerverordnung kann angezeigt werden." : "Abruf erforderlich";

            dt.Rows.Add(dr);
        }
    }
}
