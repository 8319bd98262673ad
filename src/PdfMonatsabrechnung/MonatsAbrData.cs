/*
 * Turns a list of PDFAbrechnung entries into a DataTable with one row per monthly statement, for a
 * view that offers fetch and show actions. The constructor defines the columns before adding rows,
 * because each row is filled by column name. The table is built once, and getDataTable hands out
 * that same instance.
 */
using System;
using System.Collections.Generic;
using System.Data;

//Description: Data of the pdf-Abrechnung for the type "Monatsabrechung"

namespace  De.BradeFen.CommonLib.Objects.PdfMonatsabrechnung
{
    public class MonatsAbrData
    {
        private List<PDFAbrechnung>  listOfPDFAbrechnungen;
        private DataTable dt = new DataTable("MonatsAbrData");

        /// <summary>
        /// The list is read only here; later changes to it do not reach the table.
        /// </summary>
        public MonatsAbrData(List<PDFAbrechnung> listOfPDFAbrechnungen)
        {
            this.listOfPDFAbrechnungen = listOfPDFAbrechnungen;
            defineDataTable();
            generateDataTable();
        }

        public DataTable getDataTable()
        {
            return dt;
        }

        private void defineDataTable()
        {
            dt.Columns.Add("JJJJMM", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ApoName", System.Type.GetType("System.String"));
            dt.Columns.Add("BtnAbrufen", System.Type.GetType("System.String"));
            dt.Columns.Add("BtnAnzeigen", System.Type.GetType("System.String"));
            dt.Columns.Add("MonatJahrText", System.Type.GetType("System.String"));
            dt.Columns.Add("IsLokalVorhanden", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("Hinweis", System.Type.GetType("System.String"));
        }

        private void generateDataTable()
        {
            foreach (PDFAbrechnung pdf in listOfPDFAbrechnungen)
            {
                add(pdf);
            }
        }

        private void add(PDFAbrechnung pdf)
        {
            DataRow dataRow = dt.NewRow();

            dataRow["JJJJMM"] = pdf.Jjjjmm;
            dataRow["ApoIK"] = pdf.ApoIK;
            string apoName;
            // Any exception from the Apotheke lookup, including a null result whose ApoName access
            // throws, falls back to PrivatePublicOnlineKey.GetApothekenName.
            try
            {
                apoName = Apotheke.getAktuellestenApothekenDatensatzForApoIK(pdf.ApoIK).ApoName;
            }
            catch
            {
                apoName = PrivatePublicOnlineKey.GetApothekenName(pdf.ApoIK);
            }
            dataRow["ApoName"] = apoName;
            // The JJJJMM value is turned into readable month text by Tools.
            dataRow["MonatJahrText"] = Tools.getMonatJahrTextForJJJJMM(pdf.Jjjjmm);

            // Every row offers Abrufen; the Anzeigen button, the IsLokalVorhanden flag and the
            // hint all follow IsOnlineData.
            dataRow["BtnAbrufen"] = "Abrufen";
            dataRow["BtnAnzeigen"] = pdf.IsOnlineData? "Anzeigen" : "";
            dataRow["IsLokalVorhanden"] = pdf.IsOnlineData;
            dataRow["Hinweis"] = pdf.IsOnlineData ? "Abrechnung kann angezeigt werden." : "Abruf erforderlich";
            

            dt.Rows.Add(dataRow);
        }

     
    }

}
