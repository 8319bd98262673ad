/*
 * Searches prescription data in the DATENUEBERNAHME catalog and holds the hits in memory. The
 * constructor runs the search at once: it copies the matching rows into the session temp table
 * #TMP_Recherche and then loads that table, sorted, into a DataSet. The connection used for this
 * stays open until Dispose, because a # temp table lives only as long as its session.
 * getMedikamentenListeDetail and getMedikamentenListeKumuliert run a resource script on that same
 * connection at most once and cache each list in its own DataSet after the first successful load.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using de.bradefen.commonlib.Properties;

namespace De.BradeFen.CommonLib.Objects.Datenuebernahme
{
    public class RechercheAvPDaten : RechercheIF
    {
        /// <summary>
        /// The catalog name is shared; RezeptAvpDaten.getCatalogName returns this same value.
        /// </summary>
        public const string CATALOGNAME = "DATENUEBERNAHME";
        public const string PLATZHALTER_MED_ARZ = "ARZNEI..Arzneidaten";
        /// <summary>
        /// Sorts the hits by delivery date and then by the pharmacy IK.
        /// </summary>
        private const string DATENUEBENAHME_RECHERCHE_ORDER_BY_STATEMENT = "ORDER BY AbgabedatumYYYYMMDD ASC, ApoIK ASC";

        /// <summary>
        /// The leading # makes SQL Server create a temp table local to this connection's session;
        /// the trailing space separates it from the following " FROM".
        /// </summary>
        private const string TMP_TAB_RECHERCHE = "#TMP_Recherche ";
        public const string TABLENAME_REZEPTRECHERCHE = "RezeptsatzRechercheAvPDaten";
        public const string TABLENAME_MEDLISTE_DETAILLIERT = "MedListeDetailliert";
        public const string TABLENAME_MEDLISTE_KUMULIERT = "MedListeKumuliert";

        private const string TMP_TABLE_LISTE = "#TmpListe";

        /// <summary>
        /// Reused by the search and both list getters; each new query assigns a fresh adapter here.
        /// </summary>
        private SqlDataAdapter sqlDataAdapter = null;
        /// <summary>
        /// Opened once by doSucheDatenZusammen and kept open until Dispose, so later queries run in
        /// the same session as the temp table.
        /// </summary>
        private SqlConnection con;

        /// <summary>
        /// A raw SQL fragment appended directly after the join fragment with no separator, for
        /// example "WHERE ApoIK = 1"; a non-empty join fragment must therefore end in whitespace.
        /// </summary>
        private string sqlWhereBedingung;

        /// <summary>
        /// A raw SQL fragment placed after the source table alias rez and a newline; it may be
        /// empty.
        /// </summary>
        private string sqlJoinStm;

        /// <summary>
        /// Set only after the list script succeeds and never reset, so that script runs at most
        /// once per instance.
        /// </summary>
        private bool isMedikamentenlistenVerfuegbar;

        private System.Data.DataSet dataSetRecherche = new DataSet();


        private System.Data.DataSet dataSetMedListeDetailiert = new DataSet();
        private System.Data.DataSet dataSetMedListeKumuliert = new DataSet();

        private Log log = Log.getInstance();

        /// <summary>
        /// The whole search runs during construction; exceptions from it are rethrown from the
        /// constructor.
        /// </summary>
        public RechercheAvPDaten(string sqlWhereBedingung, string sqlJoinStm)
        {
            this.sqlWhereBedingung = sqlWhereBedingung;
            this.sqlJoinStm = sqlJoinStm;
           
            doSucheDatenZusammen();
        }

        /// <summary>
        /// Closing the connection ends the session, and SQL Server drops #TMP_Recherche and any
        /// other session temp tables with it; errors while closing are swallowed.
        /// </summary>
        public void Dispose()
        {
            dataSetRecherche.Dispose();
            dataSetMedListeDetailiert.Dispose();
            dataSetMedListeKumuliert.Dispose();

            try
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reuses the already open connection if one exists, otherwise opens a new one on the
        /// temporary catalog.
        /// </summary>
        public void doSucheDatenZusammen()
        {
            log.debug(this, "Start Recherche (in AvP-Daten) ...");

            if (con == null)
            {
               con = DBCoreLib.DBWork.getConnectionForCatalogTMPDB();
                con.Open();
            }

            SqlCommand com = con.CreateCommand();
            // Raised to 300 seconds from the provider default of 30.
            com.CommandTimeout = 300; // default 30
            
             // Tab-temporary erstellen ...
            com.CommandText = "SELECT Convert(SmallDateTime, Abgabedatum) AS AbgabedatumDate, rez.* " + 
                "INTO " + TMP_TAB_RECHERCHE + 
                " FROM " + CATALOGNAME + ".." + TABLENAME_REZEPTRECHERCHE + " rez \n" + 
                this.sqlJoinStm + 
                this.sqlWhereBedingung;

           
            try
            {
                 log.debug(this, "Exec Query ... ");

                // SELECT INTO creates #TMP_Recherche with an extra column AbgabedatumDate, which
                // is Abgabedatum converted to smalldatetime, plus every column of rez; the return
                // value is the number of rows copied.
                int result = com.ExecuteNonQuery();

                log.debug(this, "Anzahl Treffer Rows: " + result.ToString());
            }
            catch(Exception exp)
            {
                log.error(this, "Exception bei Methode: doSucheDatenZusammen()\n\n" + com.CommandText, exp);
                // The bare throw rethrows the same exception and keeps its original stack trace.
                throw;
            }
            finally
            {
                // Disposes any adapter from an earlier call before a new one is assigned below; on
                // the first call the field is still null.
                if (sqlDataAdapter != null)
                {
                    sqlDataAdapter.Dispose();
                }
            }


            // jetzt aus der temporären Recherchetabelle die Daten holen ...
            try
            {
                // Reads back from the temp table, which works only because the same open
                // connection created it.
                sqlDataAdapter = new SqlDataAdapter("SELECT * FROM #TMP_Recherche " + DATENUEBENAHME_RECHERCHE_ORDER_BY_STATEMENT, con);
                // Fill creates the table TABLENAME_REZEPTRECHERCHE inside dataSetRecherche;
                // DataTableRecherche and getAnzahlTreffer read it by that name.
                sqlDataAdapter.Fill(dataSetRecherche, TABLENAME_REZEPTRECHERCHE);
            }
            catch (Exception exp)
            {
                log.error(this, "Exception bei Methode: verarbeiteQuery()", exp);
                throw;
            }
            finally
            {
                log.debug(this, "Ende Recherche!");
            }



        }

        public System.Data.DataSet DataSetRecherche
        {
            get { return dataSetRecherche;}
        }


        public System.Data.DataTable DataTableRecherche
        {
            // Returns the table filled by the constructor; construction either fills it or throws.
            get { return dataSetRecherche.Tables[TABLENAME_REZEPTRECHERCHE]; }
        }


        public bool IsMedikamentenlistenVerfuegbar
        {
            get { return isMedikamentenlistenVerfuegbar; }
        }

        public static string getCatalogName()
        {
            return CATALOGNAME;
        }

        /// <summary>
        /// Counts the rows held in memory, which after construction equal the rows copied into the
        /// temp table.
        /// </summary>
        public int getAnzahlTreffer()
        {
            if (dataSetRecherche == null)
            {
                return 0;
            }

            return dataSetRecherche.Tables[TABLENAME_REZEPTRECHERCHE].Rows.Count;
        }

        /// <summary>
        /// Runs the list script on the session connection, so it executes in the same session as
        /// #TMP_Recherche. On failure the flag stays false and the next getter call tries again.
        /// </summary>
        private void doGenerateMedikamentenListen()
        {
            try
            {
                // Erstellen der Medikamentenlisten detailiert (rl) und kumuliert (LM)
                SqlCommand cmd = con.CreateCommand();
            


                cmd.CommandText = global::de.bradefen.commonlib.Properties.Resources.MedListe_erstellen;
                cmd.CommandTimeout = 300;

                cmd.ExecuteNonQuery();

                isMedikamentenlistenVerfuegbar = true;
            }
            catch (Exception exp)
            {
                log.error(this, "Exception bei Methode: doGenerateMedikamentenListen() Schritt eins des erstellens der Medikamentenliste ", exp);
                throw;
            }

        }


        /// <summary>
        /// Runs the list script first if needed, then loads the detailed list once; later calls
        /// return the cached table without querying again.
        /// </summary>
        public DataTable getMedikamentenListeDetail()
        {
            if (!isMedikamentenlistenVerfuegbar)
            {
                doGenerateMedikamentenListen();
            }

            // Any table already in this DataSet counts as loaded.
            if (dataSetMedListeDetailiert.Tables.Count > 0)
            {
                return dataSetMedListeDetailiert.Tables[TABLENAME_MEDLISTE_DETAILLIERT]; // schon der DataTable im Speicher ... 
            }

            try
            {
                // The query text comes from the resource MedListe_detailliert.
                sqlDataAdapter = new SqlDataAdapter(global::de.bradefen.commonlib.Properties.Resources.MedListe_detailliert, con);
                sqlDataAdapter.Fill(dataSetMedListeDetailiert, TABLENAME_MEDLISTE_DETAILLIERT);

                return dataSetMedListeDetailiert.Tables[TABLENAME_MEDLISTE_DETAILLIERT];
                
            }
            catch (Exception exp)
            {
                log.error(this, "Exception bei Methode: getMedikamentenListeDetailAsDataTable()", exp);
                throw;
            }

              
        }


        /// <summary>
        /// Follows the same order as the detail getter, with its own DataSet and the resource
        /// MedListe_kumuliert.
        /// </summary>
        public DataTable getMedikamentenListeKumuliert()
        {
            if (!isMedikamentenlistenVerfuegbar)
            {
                doGenerateMedikamentenListen();
            }

            if (dataSetMedListeKumuliert.Tables.Count > 0)
            {
                return dataSetMedListeKumuliert.Tables[TABLENAME_MEDLISTE_KUMULIERT]; // schon der DataTable im Speicher ... 
            }

            try
            {
                sqlDataAdapter = new SqlDataAdapter(global::de.bradefen.commonlib.Properties.Resources.MedListe_kumuliert, con);
                sqlDataAdapter.Fill(dataSetMedListeKumuliert, TABLENAME_MEDLISTE_KUMULIERT);

                return dataSetMedListeKumuliert.Tables[TABLENAME_MEDLISTE_KUMULIERT];
               
            }
            catch (Exception exp)
            {
                log.error(this, "Exception bei Methode: getMedikamentenListeKumuliertAsDataTable()", exp);
                throw;
            }

        }

        /// <summary>
        /// This search offers no such data: the getter returns null and the matching flag below is
        /// always false.
        /// </summary>
        public DataTable getDataTableForPharmazeutischeDienstleistungen()
        {
            return null;
        }

        public bool IsPharmazeutischeDienstleistungenAvailable
        {
            get { return false; }
        }
    }
}
