/*
 * Turns a list of SammelRetaxScanDoc objects into a DataTable with ID, DocName and CreateDate
 * columns. The constructor first adds the columns and then one row per document through
 * AddSammelRetaxScanDoc, which callers may also use to append rows later. A null list leaves a
 * table with columns but no rows.
 */
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation
{
    public class PdfScanResource
    {
        private DataTable dataTable;
        private List<SammelRetaxScanDoc> listOfSammelRetaxScanDocs;

        public DataTable DataTable
        {
            get { return dataTable; }
        }

        public PdfScanResource(List<SammelRetaxScanDoc> listOfSammelRetaxScanDocs)
        {
            this.listOfSammelRetaxScanDocs = listOfSammelRetaxScanDocs;

            dataTable = new DataTable("SammelRetaxScanDocs");

            DefiniereDatenstruktur(dataTable);

            if (listOfSammelRetaxScanDocs == null)
            {
                return;
            }

            FillData(dataTable, listOfSammelRetaxScanDocs);
        }

        private void DefiniereDatenstruktur(DataTable dt)
        {
            dt.Columns.Add("ID", System.Type.GetType("System.Int64"));
            dt.Columns.Add("DocName", System.Type.GetType("System.String"));
            dt.Columns.Add("CreateDate", System.Type.GetType("System.DateTime"));
        }

        private void FillData(DataTable dt, List<SammelRetaxScanDoc> listOfSammelRetaxScanDocs)
        {
            foreach (SammelRetaxScanDoc srsd in listOfSammelRetaxScanDocs)
            {
                AddSammelRetaxScanDoc(srsd);
            }
        }

        public void AddSammelRetaxScanDoc(SammelRetaxScanDoc srsd)
        {
            DataRow dr = dataTable.NewRow();

            dr["ID"] = srsd.Id;
            // The row shows the name with .pdf appended, so DocName "scan" becomes "scan.pdf". The
            // object's own DocName is not changed.
            dr["DocName"] = srsd.DocName + ".pdf";
            dr["CreateDate"] = srsd.CreateDate;

            dataTable.Rows.Add(dr);
        }

    }
}
