/*
 * Keeps a list of RetaxBeleg objects alongside a DataTable that holds one row for each of them, so
 * the objects stay reachable by id while the table is shown. The constructor builds the column
 * layout and then fills the rows through AddRetaxBeleg. RemoveRetaxBelegByID drops a matching
 * entry from both the list and the table, and GetRetaxBelegByID searches the list. Besides copied
 * fields, each row gets derived values: period strings, euro amounts from the object's getters,
 * and a pharmacy name looked up by apoIK.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.DTOs;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation
{
    public class RetaxBelegResource
    {
        private DataTable dataTable;
        /// <summary>
        /// When a list is given, this field holds the caller's list itself, so removals here also
        /// change that list. For null it is a new empty list, so removal and lookup never see null.
        /// </summary>
        private List<RetaxBeleg> listOfRetaxBelege;

        public DataTable DataTable
        {
            get { return dataTable; }
        }

        public RetaxBelegResource(List<RetaxBeleg> listOfRetaxBelege)
        {
            this.listOfRetaxBelege = listOfRetaxBelege ?? new List<RetaxBeleg>();

            dataTable = new DataTable("RetaxBelege");

            DefiniereDatenstruktur(dataTable);

            // Tests the parameter, not the field, so a null input ends with an empty table and an
            // empty list.
            if (listOfRetaxBelege == null)
            {
                return;
            }

            FillData(dataTable, listOfRetaxBelege);
        }

        private void DefiniereDatenstruktur(DataTable dt)
        {
            dt.Columns.Add("ID", System.Type.GetType("System.Int64"));
            dt.Columns.Add("SammelRetaxId", System.Type.GetType("System.Int64"));
            dt.Columns.Add("JJJJMM", System.Type.GetType("System.Int32"));
            dt.Columns.Add("JJJJ-MM", System.Type.GetType("System.String"));
            dt.Columns.Add("TA1", System.Type.GetType("System.Int32"));
            dt.Columns.Add("PIC", System.Type.GetType("System.Int32"));
            dt.Columns.Add("StapelId", System.Type.GetType("System.Int64"));
            dt.Columns.Add("HinzugefuegtAm", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("IsErledigt", System.Type.GetType("System.Boolean"));
            // This column may hold DBNull, which AddRetaxBeleg writes for early dates.
            dt.Columns.Add("ErledigtAm", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("UserNameErledigt", System.Type.GetType("System.String"));
            dt.Columns.Add("AkzeptierterBetragApo", System.Type.GetType("System.Double"));
            dt.Columns.Add("RueckforderungsbetragKasse", System.Type.GetType("System.Double"));
            dt.Columns.Add("BuchungsBetrag", System.Type.GetType("System.Double"));
            dt.Columns.Add("Status", System.Type.GetType("System.String"));
            dt.Columns.Add("GutschriftStatus", System.Type.GetType("System.String"));
            dt.Columns.Add("BuchungAmJJJJMM", System.Type.GetType("System.Int32"));
            dt.Columns.Add("BuchungAmJJJJ-MM", System.Type.GetType("System.String"));
            dt.Columns.Add("KostentraegerIK", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Kostentraegername", System.Type.GetType("System.String"));
            dt.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Apothekenname", System.Type.GetType("System.String"));
        }

        private void FillData(DataTable dt, List<RetaxBeleg> listOfRetaxBelege)
        {
            foreach (RetaxBeleg rb in listOfRetaxBelege)
            {
                AddRetaxBeleg(rb);
            }
        }

        /// <summary>
        /// Adds a row only to the table, not to the list. GetRetaxBelegByID and the list part of
        /// RemoveRetaxBelegByID therefore only see objects from the constructor's list.
        /// </summary>
        public void AddRetaxBeleg(RetaxBeleg rb)
        {
            DataRow dr = dataTable.NewRow();

            dr["ID"] = rb.id;
            dr["SammelRetaxId"] = rb.sammelRetaxId;
            dr["JJJJMM"] = rb.jjjjmm;
            dr["JJJJ-MM"] = rb.GetJJJJ_MM();
            dr["TA1"] = rb.ta1;
            dr["PIC"] = rb.pic;
            dr["StapelId"] = rb.stapelId;
            dr["HinzugefuegtAm"] = rb.hinzugefuegtAm;
            dr["IsErledigt"] = rb.isErledigt;
            // Any completion date earlier than Constants.DATETIME_01_01_2010 is written as DBNull,
            // so the cell stays empty instead of showing that early date.
            if (rb.erledigtAm < Constants.DATETIME_01_01_2010)
            {
                dr["ErledigtAm"] = System.DBNull.Value;
            }
            else
            {
                dr["ErledigtAm"] = rb.erledigtAm;
            }
            dr["UserNameErledigt"] = rb.userNameErledigt;
            dr["AkzeptierterBetragApo"] = rb.GetAkzeptierterBetragDerApothekeInEuro();
            dr["RueckforderungsbetragKasse"] = rb.GetRueckforderungsBetragDerKasseInEuro();
            dr["BuchungsBetrag"] = rb.GetBuchungsbetragInEuro();
            dr["Status"] = rb.status;
            dr["GutschriftStatus"] = rb.gutschriftStatus;
            dr["BuchungAmJJJJMM"] = rb.buchungAmJJJJMM;
            dr["BuchungAmJJJJ-MM"] = rb.GetBuchungAmJJJJ_MM();
            dr["KostentraegerIK"] = rb.kostentraegerIK;
            dr["Kostentraegername"] = rb.kostentraegerName;
            dr["ApoIK"] = rb.apoIK;
            // The name is not taken from the object but looked up through PrivatePublicOnlineKey
            // by the row's apoIK.
            dr["Apothekenname"] = PrivatePublicOnlineKey.GetApothekenName(rb.apoIK);

            dataTable.Rows.Add(dr);
        }

        /// <summary>
        /// Removes at most one list entry and at most one table row with the given id, and returns
        /// the same DataTable instance. An id that matches nothing leaves both unchanged.
        /// </summary>
        public DataTable RemoveRetaxBelegByID(long idOfRetaxBelegToRemove)
        {
            // Because the loop walks back from the end, it removes the last list entry with that
            // id; with duplicate ids the others remain.
            for (int i = listOfRetaxBelege.Count - 1; i >= 0; i--)
            {
                if (listOfRetaxBelege[i].id == idOfRetaxBelegToRemove)
                {
                    listOfRetaxBelege.RemoveAt(i);
                    break;
                }
            }

            foreach (DataRow dr in dataTable.Rows)
            {
                // The ID column holds Int64 and is compared through Convert.ToInt64.
                if (System.Convert.ToInt64(dr["ID"].ToString()) == idOfRetaxBelegToRemove)
                {
                    // Leaving the loop right after Remove keeps the foreach from going on over a
                    // Rows collection that has just changed.
                    dataTable.Rows.Remove(dr);
                    break;
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Returns null when no list entry has that id.
        /// </summary>
        public RetaxBeleg GetRetaxBelegByID(long idOfRetaxBeleg)
        {
            return listOfRetaxBelege.FirstOrDefault(e => e.id == idOfRetaxBeleg);
        }

    }
}
