/*
 * Builds a DataTable named VerrechneteZahlungenAbrData with one row per
 * VerrechneteZahlungenAbrechnung, for a month list with fetch and show actions. The columns are
 * defined before the rows are added, since Add writes each cell by column name. GetDataTable
 * returns the single table filled in the constructor.
 */
using De.BradeFen.CommonLib.Objects.Online;
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.PdfMonatsabrechnung
{
    public class MonatsVerrechZahlAbrData
    {
        private List<VerrechneteZahlungenAbrechnung> listOfVerrechneteZahlungenAbr;
        private DataTable dt = new DataTable("VerrechneteZahlungenAbrData");

        /// <summary>
        /// The list is copied into rows once; entries added to it later never show up in the table.
        /// </summary>
        public MonatsVerrechZahlAbrData(List<VerrechneteZahlungenAbrechnung> listOfVerrechneteZahlungenAbr)
        {
            this.listOfVerrechneteZahlungenAbr = listOfVerrechneteZahlungenAbr;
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
            foreach (VerrechneteZahlungenAbrechnung pzAbr in listOfVerrechneteZahlungenAbr)
            {
                Add(pzAbr);
            }
        }

        private void Add(VerrechneteZahlungenAbrechnung pdf)
        {
            DataRow dataRow = dt.NewRow();

            dataRow["JJJJMM"] = pdf.Jjjjmm;
            dataRow["ApoIK"] = pdf.ApoIK;
            string apoName;
            // Any exception here, including a null record from the Apotheke lookup, is caught and
            // PrivatePublicOnlineKey.GetApothekenName supplies the name instead.
            try
            {
                apoName = Apotheke.getAktuellestenApothekenDatensatzForApoIK(pdf.ApoIK).ApoName;
            }
            catch
            {
                apoName = PrivatePublicOnlineKey.GetApothekenName(pdf.ApoIK);
            }
            dataRow["ApoName"] = apoName;
            // Tools turns the JJJJMM value into the month text shown in the row.
            dataRow["MonatJahrText"] = Tools.getMonatJahrTextForJJJJMM(pdf.Jjjjmm);

            // Abrufen appears on every row; when IsLokalVorhanden is false, the Anzeigen cell
            // stays empty and the hint reads "Abruf erforderlich".
            dataRow["BtnAbrufen"] = "Abrufen";
            dataRow["BtnAnzeigen"] = pdf.IsLokalVorhanden ? "Anzeigen" : "";
            dataRow["IsLokalVorhanden"] = pdf.IsLokalVorhanden;
            dataRow["Hinweis"] = pdf.IsLokalVorhanden ? "Verrechnete Zahlungen-Abrechnung kann angezeigt werden." : "Abruf erforderlich";

            dt.Rows.Add(dataRow);
        }
    }
}
