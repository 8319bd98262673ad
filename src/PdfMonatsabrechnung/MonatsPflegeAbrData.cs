/*
 * Builds a DataTable with one row per PflegeAbrechnung for a month list with fetch and show
 * actions. DefineDataTable runs before GenerateDataTable because Add fills each row by column
 * name, and GetDataTable returns the single table built in the constructor. Each row takes its
 * ApoName from the Apotheke lookup or a fallback.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace  De.BradeFen.CommonLib.Objects.PdfMonatsabrechnung
{
    public class MonatsPflegeAbrData
    {
        private List<PflegeAbrechnung> listOfPflegeAbrechnungen;
        private DataTable dt = new DataTable("MonatsPflegeAbrData");

        /// <summary>
        /// The list is walked once here; changes to it afterwards are not mirrored in the table.
        /// </summary>
        public MonatsPflegeAbrData(List<PflegeAbrechnung> listOfPflegeAbrechnungen)
        {
            this.listOfPflegeAbrechnungen = listOfPflegeAbrechnungen;
            DefineDataTable();
            GenerateDataTable();
        }

        public DataTable GetDataTable()
        {
            return dt;
        }

        private void DefineDataTable()
        {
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
            foreach (PflegeAbrechnung pdf in listOfPflegeAbrechnungen)
            {
                Add(pdf);
            }
        }

        private void Add(PflegeAbrechnung pdf)
        {
            DataRow dataRow = dt.NewRow();

            dataRow["JJJJMM"] = pdf.Jjjjmm;
            dataRow["ApoIK"] = pdf.ApoIK;
            string apoName;
            // Any failure of the Apotheke lookup, including a null record, switches to
            // PrivatePublicOnlineKey.GetApothekenName.
            try
            {
                apoName = Apotheke.getAktuellestenApothekenDatensatzForApoIK(pdf.ApoIK).ApoName;
            }
            catch
            {
                apoName = PrivatePublicOnlineKey.GetApothekenName(pdf.ApoIK);
            }
            dataRow["ApoName"] = apoName;
            dataRow["MonatJahrText"] = Tools.getMonatJahrTextForJJJJMM(pdf.Jjjjmm);

            // Abrufen is always offered; Anzeigen, the flag and the hint text depend on
            // IsLokalVorhanden, e.g. false gives an empty button and "Abruf erforderlich".
            dataRow["BtnAbrufen"] = "Abrufen";
            dataRow["BtnAnzeigen"] = pdf.IsLokalVorhanden ? "Anzeigen" : "";
            dataRow["IsLokalVorhanden"] = pdf.IsLokalVorhanden;
            dataRow["Hinweis"] = pdf.IsLokalVorhanden ? "Pflege-Abrechnung kann angezeigt werden." : "Abruf erforderlich";

            dt.Rows.Add(dataRow);
        }
    }
}
