/*
 * Builds a DataTable named KeyProtokoll from a list of KeyProtokoll records and exposes it through
 * the DataTable property. The constructor first defines the ten columns and then adds one row per
 * record. AddRowToDataTable is public, so callers can append more rows to the same table later.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.Online.OnlineKey
{
    public class KeyProtokollResource
    {
        private List<KeyProtokoll> listOfKeyProtokoll;
        public System.Data.DataTable DataTable
        {
            get
            {
                return dt;
            }
        }
        /// <summary>
        /// The field initializer creates the table before the constructor body runs, so the column
        /// setup can add to it directly.
        /// </summary>
        private System.Data.DataTable dt = new DataTable("KeyProtokoll");

        public KeyProtokollResource(List<KeyProtokoll> listOfKeyProtokoll)
        {
            this.listOfKeyProtokoll = listOfKeyProtokoll;
            // The columns must exist before FillData runs, because the row indexer throws
            // ArgumentException for an unknown column name.
            DefiniereKeyProtokollDatenstruktur();
            FillData();
        }

        private void DefiniereKeyProtokollDatenstruktur()
        {
            dt.Columns.Add("Id", System.Type.GetType("System.Int64"));
            dt.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ApoName", System.Type.GetType("System.String"));
            dt.Columns.Add("Token", System.Type.GetType("System.String"));
            dt.Columns.Add("Grund", System.Type.GetType("System.String"));
            dt.Columns.Add("WorkstationName", System.Type.GetType("System.String"));
            dt.Columns.Add("PCUser", System.Type.GetType("System.String"));
            dt.Columns.Add("ApokompassUser", System.Type.GetType("System.String"));
            dt.Columns.Add("CreateDate", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("IsBothKeys", System.Type.GetType("System.String"));
        }

        private void FillData()
        {
            // A null list makes this foreach throw a NullReferenceException during construction.
            foreach (KeyProtokoll keyProtokoll in listOfKeyProtokoll)
            {
                AddRowToDataTable(keyProtokoll);
            }
        }

        public void AddRowToDataTable(KeyProtokoll kp)
        {
            DataRow dr = dt.NewRow();
            dr["Id"] = kp.id;
            dr["ApoIK"] = kp.apoIK;
            dr["ApoName"] = kp.apoName;
            dr["Token"] = kp.token;
            dr["Grund"] = kp.grund;
            dr["WorkstationName"] = kp.workstationName;
            dr["PCUser"] = kp.pcUser;
            dr["ApokompassUser"] = kp.apokompassUser;
            dr["CreateDate"] = kp.createDate;
            // When isBothKeys is true the cell gets the text JA; when it is false the cell gets
            // DBNull and stays empty, with no separate negative marker.
            if (kp.isBothKeys)
            {
                dr["IsBothKeys"] = "JA";
            }
            else
            {
                dr["IsBothKeys"] = System.DBNull.Value;
            }
            dt.Rows.Add(dr);
        }
    }
}
