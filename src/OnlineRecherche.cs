/*
 * Loads three sets of CSV records (prescriptions, positions and drug data) into temporary tables
 * in the TMPDB catalog, joins them through a generated view, and keeps the query result as a
 * DataTable. The constructor runs a fixed sequence over one open connection: connection, drug
 * table, prescription table, position table, view, query. Medication lists and
 * pharmaceutical-service data are produced on first request from SQL resources whose placeholders
 * are replaced with the view and table names, then cached in their own DataSets. Dispose drops the
 * view and tables and closes the connection, and it is also called when construction fails.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Data;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects
{
    public class OnlineRecherche : RechercheIF
    {
        public const String CATALOGNAME = "TMPDB";

        /// <summary>
        /// Markers in the view-creation script, each replaced by a generated view or table name
        /// before the script runs; PLATZHALTER_MED_ARZ is the drug-table reference in the
        /// medication-list script that is swapped for the temporary drug table.
        /// </summary>
        public const String PLATZHALTER_VIEW = "###VIEW###"; 
        public const String PLATZHALTER_ARZ = "###ARZ###"; 
        public const String PLATZHALTER_REZ = "###REZ###"; 
        public const String PLATZHALTER_POS = "###POS###"; 
        public const String PLATZHALTER_MED_ARZ = "ARZNEI..Arzneidaten"; 

        /// <summary>
        /// Appended to the result SELECT: sorts by month, then pharmacy IK ascending, then insured
        /// number descending.
        /// </summary>
        private const String RECHERCHE_ORDER_BY_STATEMENT = "\nORDER BY JJMM ASC, ApoIK ASC, VersichertenNr DESC";
        /// <summary>
        /// Name used inside the SQL resources for the result set; it is replaced with the view name
        /// before those scripts run.
        /// </summary>
        private const String TMP_TAB_RECHERCHE = "#TMP_Recherche";

        public const string TABLENAME_REZEPTRECHERCHE = "RezeptsatzRecherche";
        public const string TABLENAME_MEDLISTE_DETAILLIERT = "MedListeDetailliert";
        public const string TABLENAME_MEDLISTE_KUMULIERT = "MedListeKumuliert";
        public const string TABLENAME_PHARMAZEUTISCHE_DIENSTLEISTUNGEN = "PharmazeutischeDienstleistungen";

        private const String TMP_TABLE_LISTE = "#TmpListe";

        private static Log LOGGER = Log.getInstance();

        private String viewName;
        /// <summary>
        /// Shared by every fill; each query overwrites it with a new adapter.
        /// </summary>
        private SqlDataAdapter sqlDataAdapter;

        private SqlConnection con;
        private OnlineArzneimitteldaten onlineArzneimitteldaten;
        private OnlinePositionsdaten onlinePositionsdaten;
        private OnlineRezeptdaten onlineRezeptdaten;

        private bool isMedikamentenlistenVerfuegbar;
        private bool isPharmazeutischeDienstleistungenAvailable;
        private DataTable dataTableOfPharmazeutischeDienstleistungen;

        /// <summary>
        /// Created with the object; the medication and service sets stay empty until first
        /// requested, and an empty set is what tells the getters to run their query.
        /// </summary>
        private DataSet dataSetRecherche = new DataSet();
        private DataSet dataSetMedListeDetailiert = new DataSet();
        private DataSet dataSetMedListeKumuliert = new DataSet();
        private DataSet dataSetPharmazeutischeDienstleistungen = new DataSet();

        public DataSet DataSetRecherche { get { return this.dataSetRecherche; } }
        public DataTable DataTableRecherche { get { return this.dataSetRecherche.Tables[TABLENAME_REZEPTRECHERCHE]; } }
        public bool IsMedikamentenlistenVerfuegbar { get { return this.isMedikamentenlistenVerfuegbar; } }
        public bool IsPharmazeutischeDienstleistungenAvailable { get { return this.isPharmazeutischeDienstleistungenAvailable; } }

        public static string getCatalogName()
        {
            return OnlineRecherche.CATALOGNAME;
        }//getCatalogName()

        public string getViewName()
        {
            if (viewName == null)
            {
                // Created once with a millisecond timestamp and then reused, so createView, the
                // SQL scripts and dropView all refer to the same view.
                this.viewName = "RView" + Tools.getTimeInMilliSecSince1970(); 
            }
            return viewName;
        }

        public string getCatalogViewName()
        {
            // Reads the field directly, so it is only meaningful after getViewName has run, which
            // the constructor does through createView.
            return "TMPDB.." + this.viewName;
        }

        public int getAnzahlTreffer()
        {
            if (dataSetRecherche == null)
            {
                return 0; 
            }
            // Hit count is the row count of the result table filled in the constructor.
            return this.dataSetRecherche.Tables[TABLENAME_REZEPTRECHERCHE].Rows.Count;
        }


        /// <summary>
        /// The drug and prescription objects must exist before the positions object, which receives
        /// both, and createView needs all three table names. If any step throws, Dispose tries to
        /// drop whatever was already created and closes the connection, and the original exception
        /// is then rethrown.
        /// </summary>
        public OnlineRecherche(string[] csvRezeptdatensaetze, string[] csvPositionsdatensaetze, string[] csvArzneimitteldatensaetze)
        {
            try
            {
                getTmpDBConnection();
                this.onlineArzneimitteldaten = new OnlineArzneimitteldaten(csvArzneimitteldatensaetze, this.con, false);
                this.onlineRezeptdaten = new OnlineRezeptdaten(csvRezeptdatensaetze, this.con);
                this.onlinePositionsdaten = new OnlinePositionsdaten(csvPositionsdatensaetze,
                                                                     this.con,
                                                                     this.onlineArzneimitteldaten,
                                                                     this.onlineRezeptdaten);
                createView();
                executeQuery();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Opens the connection only on the first call; later calls reuse it. The returned command
        /// has a 300-second timeout, but the constructor calls this only to open the connection.
        /// </summary>
        private SqlCommand getTmpDBConnection()
        {
            if (this.con == null)
            {
                this.con = DBWork.getConnectionForCatalogTMPDB();
                this.con.Open();
            }
            SqlCommand com = this.con.CreateCommand();
            com.CommandTimeout = 300;
            return com;
        }

        /// <summary>
        /// Runs the medication-list script once against the view and the temporary drug table. The
        /// flag is set only after the script succeeds, so a failed run is retried on the next
        /// request; the exception is logged and rethrown.
        /// </summary>
        private void doGenerateMedikamentenListen()
        {
            try
            {
                SqlCommand com = con.CreateCommand();
                com.CommandText = de.bradefen.commonlib.Properties.Resources.MedListe_erstellen.Replace(TMP_TAB_RECHERCHE, this.getViewName()).Replace(PLATZHALTER_MED_ARZ, this.onlineArzneimitteldaten.getTableName());
                com.CommandTimeout = 300;
                com.ExecuteNonQuery();
                this.isMedikamentenlistenVerfuegbar = true;
            }
            catch (Exception e)
            {
                LOGGER.error(this, "Exception bei Methode: doGenerateMedikamentenListen() Schritt eins des erstellens der Medikamentenliste ", e);
                throw;
            }
        }

        /// <summary>
        /// Ensures the medication-list script has run, then fills the detailed list once. Any table
        /// already in its DataSet means the list was loaded before, and it is returned without a
        /// new query.
        /// </summary>
        public DataTable getMedikamentenListeDetail()
        {
            if (!this.isMedikamentenlistenVerfuegbar)
            {
                doGenerateMedikamentenListen();
            }
            if (dataSetMedListeDetailiert.Tables.Count > 0)
            {
                return this.dataSetMedListeDetailiert.Tables[TABLENAME_MEDLISTE_DETAILLIERT];
            }
            try
            {
                sqlDataAdapter = new SqlDataAdapter(de.bradefen.commonlib.Properties.Resources.MedListe_detailliert, con);
                sqlDataAdapter.Fill(this.dataSetMedListeDetailiert, TABLENAME_MEDLISTE_DETAILLIERT);
                return this.dataSetMedListeDetailiert.Tables[TABLENAME_MEDLISTE_DETAILLIERT];
            }
            catch (Exception e)
            {
                LOGGER.error(this, "Exception bei Methode: getMedikamentenListeDetailAsDataTable()", e);
                throw;
            }
        }

        /// <summary>
        /// Same caching as getMedikamentenListeDetail, using the cumulative resource and its own
        /// DataSet.
        /// </summary>
        public DataTable getMedikamentenListeKumuliert()
        {
            if (!this.isMedikamentenlistenVerfuegbar)
            {
                doGenerateMedikamentenListen();
            }
            if (dataSetMedListeKumuliert.Tables.Count > 0)
            {
                return this.dataSetMedListeKumuliert.Tables[TABLENAME_MEDLISTE_KUMULIERT];
            }

            try
            {
                sqlDataAdapter = new SqlDataAdapter(de.bradefen.commonlib.Properties.Resources.MedListe_kumuliert, con);
                sqlDataAdapter.Fill(this.dataSetMedListeKumuliert, TABLENAME_MEDLISTE_KUMULIERT);
                return this.dataSetMedListeKumuliert.Tables[TABLENAME_MEDLISTE_KUMULIERT];
            }
            catch (Exception e)
            {
                LOGGER.error(this, "Exception bei Methode: getMedikamentenListeKumuliertAsDataTable()", e);
                throw;
            }
        }

        public void dropView()
        {
            // Uses getViewName so the name matches the one used by createView.
            DBWork.DropView(OnlineRecherche.CATALOGNAME, this.getViewName());
        }

        /// <summary>
        /// Each drop has its own try so one failure does not stop the rest; null checks cover a
        /// constructor that failed before all three objects were created, and the connection is
        /// closed last, after the drops.
        /// </summary>
        public void Dispose()
        {
            try { this.dropView(); } 
            catch { }
            try { if (this.onlineArzneimitteldaten != null) this.onlineArzneimitteldaten.dropTable(); } 
            catch { }
            try { if (this.onlineRezeptdaten != null) this.onlineRezeptdaten.dropTable(); } 
            catch { }
            try { if (this.onlinePositionsdaten != null) this.onlinePositionsdaten.dropTable(); } 
            catch { }
            this.dataSetRecherche?.Dispose();
            this.dataSetMedListeDetailiert?.Dispose();
            this.dataSetMedListeKumuliert?.Dispose();
            this.dataSetPharmazeutischeDienstleistungen?.Dispose();
            try { if (con != null) { con?.Close(); con?.Dispose(); } }
            catch { }
        }

        /// <summary>
        /// Fills the script's four placeholders with the view name and the three temporary table
        /// names, then runs it on the shared connection.
        /// </summary>
        private void createView()
        {
            DBWork.executeSQLScript( de.bradefen.commonlib.Properties.Resources.OnlineRezeptsatzView_Create.Replace(OnlineRecherche.PLATZHALTER_VIEW, this.getViewName())
                                                          .Replace(OnlineRecherche.PLATZHALTER_ARZ, this.onlineArzneimitteldaten.TableName)
                                                          .Replace(OnlineRecherche.PLATZHALTER_REZ, this.onlineRezeptdaten.TableName)
                                                          .Replace(OnlineRecherche.PLATZHALTER_POS, this.onlinePositionsdaten.TableName),
                                    this.con);
        }

        private void executeQuery()
        {
            try
            {
                // AbgabedatumDate converts the delivery date to SmallDateTime; BetrStBez starts as
                // an empty varchar(30) column that FillBetriebsstaettenBezeichnung then fills in
                // the same table.
                sqlDataAdapter = new SqlDataAdapter("SELECT Convert(SmallDateTime, r.Abgabedatum) AS AbgabedatumDate, r.*, Convert(Varchar(30), '') AS BetrStBez FROM " + this.getViewName() + " r " + RECHERCHE_ORDER_BY_STATEMENT, this.con);
                sqlDataAdapter.Fill(dataSetRecherche, TABLENAME_REZEPTRECHERCHE);

                new RechercheHelper().FillBetriebsstaettenBezeichnung(this.dataSetRecherche, TABLENAME_REZEPTRECHERCHE);
            }
            catch (Exception e)
            {
                LOGGER.error(this, "Exception bei Methode: executeQuery()", e);
                throw;
            }
        }

        public DataTable getDataTableForPharmazeutischeDienstleistungen()
        {
            // Built on the first call and returned from the field afterwards, even when it has no
            // rows.
            if (this.dataTableOfPharmazeutischeDienstleistungen == null)
            {
                this.generateDataTableForPharmazeutischeDienstleistungen();
            }
            return this.dataTableOfPharmazeutischeDienstleistungen;
        }

        private void generateDataTableForPharmazeutischeDienstleistungen()
        {
            try
            {
                // The resource refers to the result set by the placeholder name, which is swapped
                // for this instance's view.
                String select = de.bradefen.commonlib.Properties.Resources.PharnazeutischeDienstleistungen_SELECT.Replace(TMP_TAB_RECHERCHE, this.getViewName());
                sqlDataAdapter = new SqlDataAdapter(select, this.con);
                sqlDataAdapter.Fill(this.dataSetPharmazeutischeDienstleistungen, TABLENAME_PHARMAZEUTISCHE_DIENSTLEISTUNGEN);
                this.dataTableOfPharmazeutischeDienstleistungen = this.dataSetPharmazeutischeDienstleistungen.Tables[TABLENAME_PHARMAZEUTISCHE_DIENSTLEISTUNGEN];

                // Availability is true only when the query returned at least one row.
                this.isPharmazeutischeDienstleistungenAvailable = this.dataTableOfPharmazeutischeDienstleistungen != null && this.dataTableOfPharmazeutischeDienstleistungen.Rows.Count > 0;
            }
            catch (Exception e)
            {
                LOGGER.error(this, "Exception bei Methode: generateDataTableForPharmazeutischeDienstleistungen()", e);
                throw;
            }
        }
    }
}
