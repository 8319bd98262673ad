/*
 * Copies a RevisionsHistorie DTO into a three-column DataTable, one row per revision entry in list
 * order. The constructor builds the columns before AddData fills them, and the DataTable property
 * exposes that same table.
 */
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using System;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    /*
     * Init für DataTable
     */
    public class RevisionsHistorieResource
    {
        private DataTable dt;

        public DataTable DataTable => dt;

        
        public RevisionsHistorieResource(RevisionsHistorie revisionsHistorie)
        {
            GeneriereTabellenStruktur();
            AddData(revisionsHistorie);
        }


        private void GeneriereTabellenStruktur()
        {
            dt = new DataTable("RevisionsHistorie");
            dt.Columns.Add("Zeitpunkt", Type.GetType("System.DateTime"));
            dt.Columns.Add("FiveRxStatusText", Type.GetType("System.String"));
            dt.Columns.Add("RevisionsId", Type.GetType("System.Int64"));
        }


        private void AddData(RevisionsHistorie revisionsHistorie)
        {
            // An empty list yields a table with columns and no rows.
            foreach (var revisionsData in revisionsHistorie.listOfRevisionsData)
            {
                DataRow dr = dt.NewRow();
                dr["Zeitpunkt"] = revisionsData.zeitpunkt;
                dr["FiveRxStatusText"] = revisionsData.fiveRxStatusText;
                dr["RevisionsId"] = revisionsData.revisionsId;
                dt.Rows.Add(dr);
            }
        }
    }
}
