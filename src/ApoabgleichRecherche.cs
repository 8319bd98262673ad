/*
 * Runs a search on the APOABGLEICH catalog as soon as it is constructed: the caller's join and
 * where fragments are appended to a SELECT INTO a local temp table, whose rows are read back
 * sorted into a DataSet table and passed to RechercheHelper. One SqlConnection is opened lazily
 * and kept open, because a #-prefixed temp table exists only within its own connection, so every
 * later query must reuse it. The two MedListe getters share a one-time generation step from
 * embedded SQL resources and cache their own result DataSets. Dispose releases the data sets and
 * closes the connection.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    public class ApoabgleichRecherche : RechercheIF
    {
        public const string CATALOGNAME = "APOABGLEICH"; 

        public const string PLATZHALTER_MED_ARZ = "ARZNEI..Arzneidaten"; 

        private Log log = Log.getInstance();
        private String sqlWhereBedingung = null;
        private String sqlJoinStm = null;

        private const string APOABGLEICH_RECHERCHE_ORDER_BY_STATEMENT 
            = @"
ORDER BY SendeDatum ASC, JJMMPic ASC"; 

        private DataSet dataSetRecherche= new DataSet();
        private SqlDataAdapter sqlDataAdapter = null;
        private SqlConnection con = null;

        private const String TMP_TAB_RECHERCHE = "#TMP_Recherche ";
        public const String TABLENAME_REZEPTRECHERCHE = "RezeptsatzRecherche";

        public const String TABLENAME_MEDLISTE_DETAILLIERT = "MedListeDetailliert"; 
        public const String TABLENAME_MEDLISTE_KUMULIERT   = "MedListeKumuliert"; 

        private DataSet dataSetMedListeDetailiert    = new DataSet();
        private DataSet dataSetMedListeKumuliert     = new DataSet();

        private const string TMP_TABLE_LISTE = "#TmpListe"; 

        /// <summary>
        /// Set only after the generation script finishes without error, so a failed run is tried
        /// again on the next getter call.
        /// </summary>
        private bool isMedikamentenlistenVerfuegbar = false; 
        
        /// <summary>
        /// Both fragments are concatenated verbatim after the FROM clause, join first, so the where
        /// text must bring its own WHERE keyword; a null fragment concatenates as an empty string.
        /// </summary>
        public ApoabgleichRecherche(string sqlWhereBedingung, string sqlJoinStm)
        {
            this.sqlWhereBedingung = sqlWhereBedingung;
            this.sqlJoinStm = sqlJoinStm; 

            doSucheDatenZusammen(); 
        }

        /// <summary>
        /// Any exception from closing the connection is ignored, so Dispose itself does not throw
        /// from that step.
        /// </summary>
        public void Dispose()
        {
            dataSetRecherche.Dispose(); 
            dataSetMedListeDetailiert.Dispose(); 
            dataSetMedListeKumuliert.Dispose(); 
            try {
                if (con != null) {
                    con.Close();
                    con.Dispose(); 
                }
            }
            catch {}
        }

        /// <summary>
        /// Eigentlicher RechercheMethode aufgerufen vom Konstruktor
        /// </summary>
        public void doSucheDatenZusammen() {
            log.debug(this, "Start Recherche (on apoabgleich) ...");

            // The connection stays open after this call, since #TMP_Recherche and the MedListe
            // queries below run on this same session.
            if (con == null)
            {
                con = DBWork.getConnectionForCatalogTMPDB();
                con.Open();
            }

            SqlCommand commandQuery = con.CreateCommand();
            
            // Allows 300 seconds for the SELECT INTO.
            commandQuery.CommandTimeout = 300; 
            // Besides all source columns, Abgabedatum is also exposed converted to SmallDateTime
            // as AbgabedatumDate.
            commandQuery.CommandText =
@"SELECT Convert(SmallDateTime, Abgabedatum) AS AbgabedatumDate, rez.* " + 
" INTO #TMP_Recherche " + 
" FROM APOABGLEICH..RezeptsatzRecherche rez \n" + sqlJoinStm + sqlWhereBedingung ; 

            try {
                log.debug(this, "Exec Query ... ");

                // The row count returned for the SELECT INTO is only logged, not kept.
                int rows = commandQuery.ExecuteNonQuery();
                log.debug(this, "Anzahl Treffer Rows: " + rows.ToString());
            } catch(Exception e) {
                log.error(this, "Exception bei Methode: doSucheDatenZusammen()\n\n" + commandQuery.CommandText, e);
                throw;
            } finally {
                // Releases an adapter left over from an earlier call before a new one is created
                // below.
                if (sqlDataAdapter != null)
                {
                    sqlDataAdapter.Dispose();
                }
            }

            // Den dataSetRecherche als DataTable zurückliefern...
            try {
                // BetrStBez is added as an empty varchar(30) column before the helper call below;
                // rows are ordered by SendeDatum, then JJMMPic.
                sqlDataAdapter = new SqlDataAdapter(
                    @"SELECT *, Convert(Varchar(30), '') AS BetrStBez FROM #TMP_Recherche " + ApoabgleichRecherche.APOABGLEICH_RECHERCHE_ORDER_BY_STATEMENT, con);

                // DataTableRecherche and getAnzahlTreffer look the table up by this same name.
                sqlDataAdapter.Fill(dataSetRecherche, TABLENAME_REZEPTRECHERCHE);

                // Betriebsstaettenbezeichnung zurückliefern 
                RechercheHelper helper = new RechercheHelper(); 
                helper.FillBetriebsstaettenBezeichnung(dataSetRecherche, ApoabgleichRecherche.TABLENAME_REZEPTRECHERCHE); 
            } catch(Exception e) {
                log.error(this, "Exception bei Methode: verarbeiteQuery()", e);
                throw;
            }
            finally
            {
                log.debug(this, "Ende Recherche!");
            }
        }

        public DataSet DataSetRecherche {
            get { return dataSetRecherche; }
        }

        public DataTable DataTableRecherche
        {
            get { return dataSetRecherche.Tables[TABLENAME_REZEPTRECHERCHE]; }
        }

        public bool IsMedikamentenlistenVerfuegbar {
            get { return isMedikamentenlistenVerfuegbar; }
        }

        public static string getCatalogName() { 
            return CATALOGNAME; 
        }

        /// <summary>
        /// Returns the number of rows read back from the temp table.
        /// </summary>
        public int getAnzahlTreffer()
        {
            if (dataSetRecherche == null) return 0;
            return dataSetRecherche.Tables[TABLENAME_REZEPTRECHERCHE].Rows.Count; 
        }

        /// <summary>
        /// Runs the MedListe_erstellen resource script on the open connection, with the same
        /// 300-second timeout; errors are logged and rethrown.
        /// </summary>
        private void doGenerateMedikamentenListen()
        {
            // Generierung des MedListeDetailliert... ausführen 
            // Liste von Arzneimitteln auf Apotheke 
            
            try
            {
                SqlCommand commandQuery = con.CreateCommand(); 
                commandQuery.CommandText = de.bradefen.commonlib.Properties.Resources.MedListe_erstellen;
                
                // Set CommandTimeout zu 5 Minuten 300Sek
                commandQuery.CommandTimeout = 300;
                commandQuery.ExecuteNonQuery();

                isMedikamentenlistenVerfuegbar = true;
            }
            catch(Exception e)
            {
                log.error(this
                    , "Exception bei Methode: doGenerateMedikamentenListen() Schritt eins des erstellens der Medikamentenliste "
                    , e);
                throw; 
            }
        }

        /// <summary>
        /// Abrufen bzw. Ausführen vom SQL für die detaillierte Medikamentenliste
        /// </summary>
        public DataTable getMedikamentenListeDetail() {

            // Generierung der Medikamentenliste bei Bedarf... 
            if (isMedikamentenlistenVerfuegbar == false) doGenerateMedikamentenListen();

            // A filled DataSet is returned as cached, so the detail query runs at most once per
            // instance.
            if (dataSetMedListeDetailiert.Tables.Count > 0) {
                return dataSetMedListeDetailiert.Tables[ApoabgleichRecherche.TABLENAME_MEDLISTE_DETAILLIERT];
            }

            // Den resource_Query namens MedListe_detailliert ausführen
            try {
                // Runs on the same connection as the generation step, which it follows.
                sqlDataAdapter = new SqlDataAdapter(de.bradefen.commonlib.Properties.Resources.MedListe_detailliert, con);
                
                sqlDataAdapter.Fill(dataSetMedListeDetailiert, ApoabgleichRecherche.TABLENAME_MEDLISTE_DETAILLIERT);
                
                return dataSetMedListeDetailiert.Tables[ApoabgleichRecherche.TABLENAME_MEDLISTE_DETAILLIERT];
            }
            catch(Exception e) {
                log.error(this, "Exception bei Methode: getMedikamentenListeDetailAsDataTable()", e);
                throw;
            }
        }

        /// <summary>
        /// Abrufen bzw. Ausführen vom SQL für die kumulierte Medikamentenliste
        /// </summary>
        public DataTable getMedikamentenListeKumuliert() {

            // Generierung der Medikamentenliste bei Bedarf... 
            if (isMedikamentenlistenVerfuegbar == false) doGenerateMedikamentenListen();

            // Same caching as the detail list: the cumulative query runs only on the first
            // successful call.
            if (dataSetMedListeKumuliert.Tables.Count > 0)
            {
                return dataSetMedListeKumuliert.Tables[ApoabgleichRecherche.TABLENAME_MEDLISTE_KUMULIERT];
            }

            try
            {
                // Kumulierung ausführen 
                sqlDataAdapter = new SqlDataAdapter(de.bradefen.commonlib.Properties.Resources.MedListe_kumuliert, con);

                sqlDataAdapter.Fill(dataSetMedListeKumuliert, ApoabgleichRecherche.TABLENAME_MEDLISTE_KUMULIERT);

                return dataSetMedListeKumuliert.Tables[ApoabgleichRecherche.TABLENAME_MEDLISTE_KUMULIERT];
            }
            catch (Exception e)
            {
                log.error(this
                    , "Exception bei Methode: getMedikamentenListeKumuliertAsDataTable() "
                    , e);
                throw;
            }
        }

        /// <summary>
        /// Always returns null; the property below always reports false, so callers can check that
        /// first.
        /// </summary>
        public DataTable getDataTableForPharmazeutischeDienstleistungen() {
            return null; 
        }

        public bool IsPharmazeutischeDienstleistungenAvailable {
            get { return false; }
        }
    }
}
