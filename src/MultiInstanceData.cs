/*
 * Turns a list of MultiInstance objects into a DataTable named MultiInstance, with one row per
 * object in list order. The table is built once in the constructor, and getDataTable hands out
 * that same table, so later changes to the list or its objects are not reflected.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace De.BradeFen.CommonLib.Objects
{
#pragma warning disable

    public class MultiInstanceData
    {
        List<MultiInstance> listOfMultiInstance;
        DataTable dt;

        public MultiInstanceData(List<MultiInstance> listOfMultiInstance)
        {
            this.listOfMultiInstance = listOfMultiInstance;
            doGenerateTable();
        }

        private void doGenerateTable()
        {
            dt = new DataTable("MultiInstance");
            dt.Columns.Add("Id", System.Type.GetType("System.Int32"));
            dt.Columns.Add("InstanceName", System.Type.GetType("System.String"));
            // The column is named ServerName here, while the source table uses ServerHostName.
            dt.Columns.Add("ServerName", System.Type.GetType("System.String"));
            dt.Columns.Add("Beschreibung", System.Type.GetType("System.String"));
            dt.Columns.Add("IsAktiv", System.Type.GetType("System.String"));
            dt.Columns.Add("LastChange", System.Type.GetType("System.DateTime"));

            foreach (MultiInstance mi in listOfMultiInstance)
            {
                DataRow dr;
                dr = dt.NewRow();

                dr["Id"] = mi.getId();
                dr["InstanceName"] = mi.getInstanceName();
                dr["ServerName"] = mi.getServerHostName();
                dr["Beschreibung"] = mi.getBeschreibung();

                // An active entry gets the text JA, and an inactive entry gets DBNull, so its cell
                // holds no value.
                if (mi.IsAktiv())
                    dr["IsAktiv"] = "JA";
                else
                    dr["IsAktiv"] = DBNull.Value;

                dr["LastChange"] = mi.getLastChangeDate();

                dt.Rows.Add(dr);
            }
        }


        public DataTable getDataTable()
        {
            return dt;
        }


    }
}
