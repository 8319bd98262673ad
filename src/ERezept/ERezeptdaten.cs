/*
 * Writes CSV lines into the Rezeptdaten table of the EREZEPT catalog, first bringing the table up
 * to date. If the table is absent it is created from a resource script. If the ERezeptIdX column
 * is missing, it is added with an index and the related views are rebuilt. Each data line then
 * becomes one delete and one insert statement through OnlineRezeptdatensatz.
 */
using de.bradefen.commonlib.Properties;
using De.BradeFen.DBCoreLib;
using System;
using System.Text;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    public class ERezeptdaten : EDatenCore
    {
        private const string TABLENAME_REZEPTDATEN = "Rezeptdaten";

        /// <summary>
        /// Raw lines as given to the constructor; save skips those starting with # and empty ones.
        /// </summary>
        private string[] csvDaten;

        public ERezeptdaten(String[] csvDaten)
        {
            this.csvDaten = csvDaten;
        }

        public void save()
        {
            System.Data.SqlClient.SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                conn.Open();

				// Tabelle für ERezeptdaten anlegen
                if (!DBWork.isTableExistingInCatalog(TABLENAME_REZEPTDATEN, "EREZEPT"))
                {
                    // The resource script carries a table placeholder and a USE TMPDB line; both
                    // are replaced so that it creates Rezeptdaten in EREZEPT.
                    String createScript = Resources.OnlineRezeptdaten_Create.Replace(PLATZHALTER_TABELLE, TABLENAME_REZEPTDATEN).Replace(PLATZHALTER_USE_TMPDB, EDatenCore.USE_EREZEPT);
                    DBWork.executeSQLScript(createScript, conn);
                }

                if(!DBWork.isColumnInTableExistingForCatalog("ERezeptIdX", "Rezeptdaten", "EREZEPT"))
                {
                    // GO splits the ALTER and the CREATE INDEX into separate batches, and WITH
                    // VALUES fills existing rows with the empty default.
                    string sqlStringAlterTableRezeptdaten =
@"ALTER Table Rezeptdaten ADD ERezeptIdX  Varchar(22) DEFAULT '' WITH VALUES
GO
CREATE INDEX RezeptdatenIdx1 On Rezeptdaten (ERezeptIdX)
GO";
                    DBWork.executeSQLScript(sqlStringAlterTableRezeptdaten, conn);

                    var alterDB = AlterDB.getInstance();
                    alterDB.CreateViewsRezeptdatenPlus(true);
                }

                // Tabelle Rezeptdaten des EREZEPT SCHEMAS füllen
                if (csvDaten != null && csvDaten.Length > 0)
                {
                    StringBuilder sqlDeleteStatements = new StringBuilder();
                    StringBuilder sqlInsertStatements = new StringBuilder();
                    foreach (String csvDaten1 in csvDaten)
                    {
                        // A null entry in csvDaten throws here, which aborts the save before any
                        // statement runs.
                        if (!csvDaten1.StartsWith("#") && !csvDaten1.Equals(""))
                        {
                            OnlineRezeptdatensatz odRezeptdatensatz = new OnlineRezeptdatensatz(csvDaten1);
                            sqlDeleteStatements.AppendLine(odRezeptdatensatz.getSQLDeleteStatement(TABLENAME_REZEPTDATEN));
                            sqlInsertStatements.AppendLine(odRezeptdatensatz.getSQLInsertStatement(TABLENAME_REZEPTDATEN, true));
                        }
                    }
                    sqlDeleteStatements.AppendLine("GO");
                    sqlInsertStatements.AppendLine("GO");
                    // All deletes run as one script before all inserts, so no delete from this run
                    // can remove a row that this run inserted.
                    DBWork.executeSQLScript(sqlDeleteStatements.ToString(), conn);
                    DBWork.executeSQLScript(sqlInsertStatements.ToString(), conn);
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception beim Speichern der ERezeptdaten", ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
    }
}
