/*
 * Turns a list of history entities into a DataTable for display, either for Auge history or for
 * own-state history. The constructor overload fixes the action, DefineDataTable builds only that
 * action's columns, and GenerateDataTableFor then adds one row per entity, so the columns must
 * exist before rows are filled. The table for the other action stays null. GetDataTable hands out
 * whichever table matches the requested action.
 */
using De.BradeFen.CommonLib.Objects.ERezept.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    /*
     * => DataTable für:
     *      - das vorhandene DataSet (.xsd) kann zwar per Forms-Designer angeleget werden und ist typisiert
     *        - die dortige Typisierung hat aber verschiedene Nachteilen, welche hier vermeidet werden können:
     *          - Abhängigkeit von Form-Klassen wird dabei komplett vermieden
     *          - DataTable und Columns sind typisiert
     *          - die Col-Initialisierung ist abgekapselt
     */
    public class EManagerHistorieResource
    {
        /// <summary>
        /// Set once by the constructor; both builder methods read it to choose which table to
        /// create and fill.
        /// </summary>
        private readonly Aktion aktion;

        private readonly List<AugeHistorie> listOfAugeHistorie;
        private readonly List<EigeneZustandsHistorie> listOfEigeneZustandsHistorie;

        private DataTable dtAugeHistorie;
        private DataTable dtEigeneZustandsHistorie;


        public EManagerHistorieResource(List<AugeHistorie> listOfAugeHistorie)
        {
            this.listOfAugeHistorie = listOfAugeHistorie;
            this.aktion = Aktion.ERezeptAngehakt;
            DefineDataTable();
            GenerateDataTableFor();
        }


        public EManagerHistorieResource(List<EigeneZustandsHistorie> listOfEigeneZustandsHistorie)
        {
            this.listOfEigeneZustandsHistorie = listOfEigeneZustandsHistorie;
            this.aktion = Aktion.EigenerZustandAktualisiert;
            DefineDataTable();
            GenerateDataTableFor();
        }


        /// <summary>
        /// Any action other than ERezeptAngehakt returns the own-state table, so asking for the
        /// table this instance was not built for returns null.
        /// </summary>
        public DataTable GetDataTable(Aktion aktion)
        {
            if (aktion == Aktion.ERezeptAngehakt)
            {
                return dtAugeHistorie;
            }
            else
            {
                return dtEigeneZustandsHistorie;
            }
        }


        private void DefineDataTable()
        {
            if (aktion == Aktion.ERezeptAngehakt)
            {
                dtAugeHistorie = new DataTable("AugeHistorieData");
                dtAugeHistorie.Columns.Add("IsAuge", Type.GetType("System.Boolean"));
                dtAugeHistorie.Columns.Add("CreateUser", Type.GetType("System.String"));
                dtAugeHistorie.Columns.Add("CreateDate", Type.GetType("System.DateTime"));
            }
            else if (aktion == Aktion.EigenerZustandAktualisiert)
            {
                dtEigeneZustandsHistorie = new DataTable("EigeneZustandsHistorieData");
                dtEigeneZustandsHistorie.Columns.Add("Id", Type.GetType("System.Int32"));
                dtEigeneZustandsHistorie.Columns.Add("Stelle", Type.GetType("System.Int32"));
                dtEigeneZustandsHistorie.Columns.Add("ZustandsText", Type.GetType("System.String"));
                dtEigeneZustandsHistorie.Columns.Add("CreateUser", Type.GetType("System.String"));
                dtEigeneZustandsHistorie.Columns.Add("CreateDate", Type.GetType("System.DateTime"));
            }
        }


        private void GenerateDataTableFor()
        {
            if (aktion == Aktion.ERezeptAngehakt)
            {
                // Rows follow the list order; an empty list leaves a table with columns and no
                // rows.
                foreach (var entity in listOfAugeHistorie)
                {
                    DataRow dr = dtAugeHistorie.NewRow();

                    dr["IsAuge"] = entity.IsAuge;
                    dr["CreateUser"] = entity.CreateUser;
                    dr["CreateDate"] = entity.CreateDate;

                    dtAugeHistorie.Rows.Add(dr);
                }
            }
            else if (aktion == Aktion.EigenerZustandAktualisiert)
            {
                int tableId = 0; // Id in DataTable
                // lastStelle starts at 0, so a first group with Stelle 0 gets Id 0, while any
                // other first group gets Id 1.
                int lastStelle = 0; // gleiche "Stelle" zusammenfassen unter "Id" zusammenfassen
                
                // Sorting makes equal Stelle values adjacent, so each group gets exactly one Id,
                // and the stable OrderBy keeps list order inside a group. Example: Stelle 5, 2, 5
                // sorts to 2, 5, 5; 2 differs from 0 so Id becomes 1, then 5 gives Id 2, and the
                // second 5 stays at Id 2.
                var listSortedByStelle = listOfEigeneZustandsHistorie.OrderBy(e => e.Stelle).ToList();
                foreach (var entity in listSortedByStelle)
                {
                    DataRow dr = dtEigeneZustandsHistorie.NewRow();

                    // neue Gruppierung bedeutet eine neue (DataTable-) ID:
                    if (lastStelle != entity.Stelle)
                    {
                        tableId++;
                        lastStelle = entity.Stelle;
                    }
                    
                    
                    dr["Id"] = tableId;
                    dr["Stelle"] = entity.Stelle;
                    dr["ZustandsText"] = entity.ZustandsText;
                    dr["CreateUser"] = entity.CreateUser;
                    dr["CreateDate"] = entity.CreateDate;

                    dtEigeneZustandsHistorie.Rows.Add(dr);
                }
            }
        }
    }
}
