/*
 * Builds an in-memory DataTable for one ApoIK, with one row per state and six count columns. The
 * constructor fetches a list of month keys from Tools, defines the columns, then adds one row per
 * record from ZustandAnzahl.ErmittleERezeptStatusArtOverviewData, passing it the ApoIK, the month
 * list and the restricted-view flag. Counts of zero are stored as DBNull. That lets
 * GetDataTableWithoutLeerzeilen drop rows without any count from a copy, while GetDataTable hands
 * out the table itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using De.BradeFen.CommonLib.Objects.ERezept.Entities; 

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    /// <summary>
    /// Erstellt eine Tabelle zur Anzeige im Reiter Status 
    /// </summary>
    public class ERezeptStatusResource
    {
        /// <summary>
        /// Beinhaltet die Tabelle für die Anzeige
        /// </summary>
        private DataTable dt;


        private int apoIK;

        private bool isRestrictedView;

        public List<int> ListOfLast6MonthsJJMMs
        {
            get => listOfLast6MonthsJJMMs;
            set => listOfLast6MonthsJJMMs = value;
        }

        /// <summary>
        /// Set once in the constructor; assigning a new list later does not rebuild or refill the
        /// table.
        /// </summary>
        private List<int> listOfLast6MonthsJJMMs;

        /// <summary>
        /// The order matters: the month list must be set before AddData passes it to the query, and
        /// the columns must exist before AddData creates rows with NewRow.
        /// </summary>
        public ERezeptStatusResource(int apoIK, bool isRestrictedView)
        {
            this.apoIK = apoIK;
            this.isRestrictedView = isRestrictedView;
            this.listOfLast6MonthsJJMMs = Tools.GetListOfLast6MonthOfJJMM();
            GeneriereTabellenStruktur();
            AddData();
        }

        /// <summary>
        /// Liefert die erstelle Status Tabelle
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataTable()
        {
            return dt;
        }

        /// <summary>
        /// Liefert die erstelle Status Tabelle ohne der Leerzeilen
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataTableWithoutLeerzeilen()
        {
            // Works on a copy so the table returned by GetDataTable keeps its empty rows. Rows are
            // gathered first and removed in a second loop because removing them inside the first
            // loop would change the collection being enumerated.
            DataTable result = dt.Copy();
            List<DataRow> leerzeilen = new List<DataRow>();
            foreach (DataRow dr in result.Rows)
            {
                // A DBNull cell turns into an empty string, so a row whose six counts were all
                // zero counts as empty, because AddData stored them as DBNull. A row with Anzahl3
                // = 5 and the other counts 0 stays.
                if (string.IsNullOrEmpty(dr["Anzahl1"].ToString()) &&
                    string.IsNullOrEmpty(dr["Anzahl2"].ToString()) &&
                    string.IsNullOrEmpty(dr["Anzahl3"].ToString()) &&
                    string.IsNullOrEmpty(dr["Anzahl4"].ToString()) &&
                    string.IsNullOrEmpty(dr["Anzahl5"].ToString()) &&
                    string.IsNullOrEmpty(dr["Anzahl6"].ToString()))
                {
                    leerzeilen.Add(dr);
                }
            }

            foreach (DataRow leerzeile in leerzeilen)
            {
                result.Rows.Remove(leerzeile);
            }

            return result;
        }

        private void GeneriereTabellenStruktur()
        {
            dt = new DataTable("ERezeptStatusOverview");
            dt.Columns.Add("RowId", Type.GetType("System.Int16"));
            dt.Columns.Add("Zustand", Type.GetType("System.String"));
            dt.Columns.Add("Anzahl1", Type.GetType("System.Int32"));
            dt.Columns.Add("Anzahl2", Type.GetType("System.Int32"));
            dt.Columns.Add("Anzahl3", Type.GetType("System.Int32"));
            dt.Columns.Add("Anzahl4", Type.GetType("System.Int32"));
            dt.Columns.Add("Anzahl5", Type.GetType("System.Int32"));
            dt.Columns.Add("Anzahl6", Type.GetType("System.Int32"));

        }

        private void AddData()
        {
            // Each returned record becomes one row; an empty result leaves a table that has its
            // columns but no rows.
            foreach (ZustandAnzahlRezepteData erZADa in Entities.ZustandAnzahl.ErmittleERezeptStatusArtOverviewData(apoIK, this.listOfLast6MonthsJJMMs, isRestrictedView))
            {
                DataRow dr = dt.NewRow();
                dr["RowId"] = erZADa.RowId;
                dr["Zustand"] = erZADa.ZustandText;
                // Zero is written as DBNull rather than 0 so the cell shows blank and the row can
                // later be recognised as empty.
                if (erZADa.Anzahl1 == 0)
                {
                    dr["Anzahl1"] = DBNull.Value;
                }
                else
                {
                    dr["Anzahl1"] = erZADa.Anzahl1;
                }

                if (erZADa.Anzahl2 == 0)
                {
                    dr["Anzahl2"] = DBNull.Value;
                }
                else
                {
                    dr["Anzahl2"] = erZADa.Anzahl2;
                }

                if (erZADa.Anzahl3 == 0)
                {
                    dr["Anzahl3"] = DBNull.Value;
                }
                else
                {
                    dr["Anzahl3"] = erZADa.Anzahl3;
                }

                if (erZADa.Anzahl4 == 0)
                {
                    dr["Anzahl4"] = DBNull.Value;
                }
                else
                {
                    dr["Anzahl4"] = erZADa.Anzahl4;
                }

                if (erZADa.Anzahl5 == 0)
                {
                    dr["Anzahl5"] = DBNull.Value;
                }
                else
                {
                    dr["Anzahl5"] = erZADa.Anzahl5;
                }

                if (erZADa.Anzahl6 == 0)
                {
                    dr["Anzahl6"] = DBNull.Value;
                }
                else
                {
                    dr["Anzahl6"] = erZADa.Anzahl6;
                }

                dt.Rows.Add(dr);
            }
        }
    }
}
