using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using De.BradeFen.CommonLib.Interfaces;
using de.bradefen.commonlib.Properties;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{

    /// <summary>
    ///     Import der Statistik-Stammdaten.
    /// </summary>
    public class LoadData
    {


        /// <summary>
        /// Name of the version table; each row holds one reference data set's TabName, DataFrom
        /// stand (YYYYMMDD) and LoadedOn time.
        /// </summary>
        public const string TABLENAME           = "LoadData";

        public const string CATALOGNAME         = "STAMM";

        public const string FILE_ATC_ZIP        = "ATC.zip";
        public const string FILE_HERSTELLER_ZIP = "Hersteller.zip";
        public const string FILE_IMPORTE_ZIP    = "Importe.zip";
        /// <summary>
        /// The insurer file name carries a year, so a newer delivery under a different name is not
        /// picked up without changing this constant.
        /// </summary>
        public const string FILE_KASSEN_ZIP     = "Kassen-2022.zip";
        public const string FILE_HIMI_DATEN_ZIP = "HiMiDaten.zip";

        public const string TAB_ATC          = "ATC";
        public const string TAB_HERSTELLER   = "Hersteller";
        public const string TAB_IMPORTE      = "Importe";
        public const string TAB_KASSEN       = "Kassen";
        public const string TAB_HIMI_DATEN   = "HiMiDaten";

        /// <summary>
        /// Concatenated directly with the file names, so it must end with a path separator.
        /// </summary>
        public string dataPath;

        /// <summary>
        ///     Wenn true, dann wird die Datenstand unbeachtet neu/erneut eingelesen.
        /// </summary>
        private bool isForce;
        public  bool IsForce { get => isForce;  set => isForce = value; }

        /// <summary>
        /// Creating an instance always runs the table script, so the LoadData table exists before
        /// any stand is read.
        /// </summary>
        public LoadData( String dataPath )
        {
            this.dataPath = dataPath;
            CreateTable();
        }

        public static String getCatalogName() 
        {
            return CATALOGNAME;
        }

        public static String getTabellenName()
        {
            return TABLENAME;
        }

        public static String getCatalogTabellenName()
        {
            return CATALOGNAME + ".." + TABLENAME;
        }

        /// <summary>
        ///     Erzeuge die Tabelle LoadData im Catalog 'STAMM' 
        ///     bzw. Methode aufrufen einmalig, ansonsten ist Tab. schon vorhanden .
        /// </summary>
        public static void CreateTable()
        {
            try
            {
                Log.getInstance().info( TABLENAME, "Erzeuge ggf. neue Tabelle " + getCatalogTabellenName() + " ..." );
                DBWork.executeSQLScript( Resources.LoadData, CATALOGNAME );
                Log.getInstance().info( TABLENAME, getCatalogTabellenName() + " erfolgreich erzeugt oder schon vorhanden!" );
            }
            catch (Exception ex)
            {
                Log.getInstance().error( TABLENAME, "Exception beim Erzeugen der neue Tabelle: '" + getCatalogTabellenName() + "'\n\n", ex );
                throw;
            }
        }

        /// <summary>
        /// Loads the medical aids zip when it exists and is newer than the stored stand, copies the
        /// aids into the drug data, then records the new stand; returns true only when a newer
        /// stand was loaded. A failed copy throws and leaves the stored stand as it was.
        /// </summary>
        public bool loadHiMiDaten()
        { 
            bool isDatenLoaded = false;
            String dataFile1 = dataPath + FILE_HIMI_DATEN_ZIP;

            if (!File.Exists( dataFile1 ))
            {
                return isDatenLoaded;
            }

            // 0 means no row in LoadData yet (IsNull in the query), which later selects Insert
            // over Update.
            int currStandHilfsmitteldatenYYYYMMDD = GetStandHilfsmitteldatenYYYYMMDD();

            // MERKE: die Anwendung sollte neu gestartet werden!
            int neuerStandHilfsmitteldatenYYYYMMDD = Hilfsmitteldaten.FillTableHilfsmitteldaten( 
                currStandHilfsmitteldatenYYYYMMDD, dataFile1, isForce );

            // Falls eine neue Aenderungsdatei gelesen worden ist, dann deren Datum in DB merken:
            if (neuerStandHilfsmitteldatenYYYYMMDD > currStandHilfsmitteldatenYYYYMMDD)
            {
                isDatenLoaded = true;
                Hilfsmitteldaten.clearCache(); // ist nicht noetig, da Anwendung neu zu starten ist
                // Nachdem neue Hilfsmitteldaten-Daten, nun noch in Arzneimitteldaten hinzufügen;
                // der neue Stand wird erst danach gemerkt, damit ein Fehler beim Kopieren beim
                // nächsten Laden wiederholt wird:
                doAddHiMi2Arzneidaten();
                // FALLS DB-ARTIKELDATEI FEHLT
                // ARTIKELDATEI NEU EINSPIELEN
                if (currStandHilfsmitteldatenYYYYMMDD == 0)
                {
                    Insert( neuerStandHilfsmitteldatenYYYYMMDD, TAB_HIMI_DATEN );
                }
                // FALLS DB-ARTIKELDATEI VORHANDEN (UPDATE)
                else
                {
                    Update( neuerStandHilfsmitteldatenYYYYMMDD, TAB_HIMI_DATEN );
                }
            }
            return isDatenLoaded;

        }

        /// <summary>
        /// Same pattern as loadHiMiDaten for the manufacturer zip, without any follow-up step.
        /// </summary>
        public bool loadHersteller()
        {
            bool isDatenLoaded = false;
            String dataFile1 = dataPath + FILE_HERSTELLER_ZIP;

            if( !File.Exists( dataFile1 ) )
            {
                return isDatenLoaded;
            }

            int currStandHerstellerYYYYMMDD = GetStandHerstellerYYYYMMDD();

            int neuerStandHerstellerYYYYMMDD = Hersteller.FillTableHersteller( currStandHerstellerYYYYMMDD, dataFile1, isForce );

            // Falls eine neue Aenderungsdatei gelesen worden ist, dann deren Datum in DB merken:
            if( neuerStandHerstellerYYYYMMDD > currStandHerstellerYYYYMMDD )
            {
                isDatenLoaded = true;
                // FALLS DB-HERSTELLERDATEI FEHLT
                // HERSTELLERDATEI NEU EINSPIELEN
                if( currStandHerstellerYYYYMMDD == 0 )
                {
                    Insert( neuerStandHerstellerYYYYMMDD, TAB_HERSTELLER );
                }
                // FALLS DB-HERSTELLERDATEI VORHANDEN (UPDATE)
                else
                {
                    Update( neuerStandHerstellerYYYYMMDD, TAB_HERSTELLER );
                }
            }
            return isDatenLoaded;

        }

        /// <summary>
        /// Same pattern for the ATC classification zip.
        /// </summary>
        public bool loadATC()
        {
            bool isDatenLoaded = false;
            String dataFile1 = dataPath + FILE_ATC_ZIP;

            if( !File.Exists( dataFile1 ) ) {
                return isDatenLoaded;
            }

            int currStandATCYYYYMMDD = GetStandATCYYYYMMDD();

            int neuerStandATCYYYYMMDD = ATC.FillTableATC( currStandATCYYYYMMDD, dataFile1, isForce );

            // Falls eine neue Aenderungsdatei gelesen worden ist, dann deren Datum in DB merken:
            if( neuerStandATCYYYYMMDD > currStandATCYYYYMMDD ) {
                isDatenLoaded = true;
                // FALLS DB-ARTIKELDATEI FEHLT
                // ARTIKELDATEI NEU EINSPIELEN
                if( currStandATCYYYYMMDD == 0 ) {
                    Insert( neuerStandATCYYYYMMDD, TAB_ATC );
                }
                // FALLS DB-ARTIKELDATEI VORHANDEN (UPDATE)
                else {
                    Update( neuerStandATCYYYYMMDD, TAB_ATC );
                }
            }
            return isDatenLoaded;

        }

        /// <summary>
        /// Same pattern for the insurer zip.
        /// </summary>
        public bool loadKassen()
        {
            bool isDatenLoaded = false;
            String dataFile1 = dataPath + FILE_KASSEN_ZIP;

            if( !File.Exists( dataFile1 ) )
            {
                return isDatenLoaded;
            }

            int currStandKassenYYYYMMDD = GetStandKassenYYYYMMDD();

            int neuerStandKassenYYYYMMDD = Kassen.FillTableKassen( currStandKassenYYYYMMDD, dataFile1, isForce );

            // Falls eine neue Aenderungsdatei gelesen worden ist, dann deren Datum in DB merken:
            if( neuerStandKassenYYYYMMDD > currStandKassenYYYYMMDD )
            {
                isDatenLoaded = true;
                // FALLS DB-KASSENDATEI FEHLT
                // KASSENDATEI NEU EINSPIELEN
                if( currStandKassenYYYYMMDD == 0 )
                {
                    Insert( neuerStandKassenYYYYMMDD, TAB_KASSEN );
                }
                // FALLS DB-KASSENDATEI VORHANDEN (UPDATE)
                else
                {
                    Update( neuerStandKassenYYYYMMDD, TAB_KASSEN );
                }
            }
            return isDatenLoaded;

        }

        /// <summary>
        /// Same pattern for parallel imports; guiIF is passed through to the fill method.
        /// </summary>
        public bool loadImporte( GuiIF guiIF )
        {
            bool isDatenLoaded = false;
            String dataFile1 = dataPath + FILE_IMPORTE_ZIP;

            if( !File.Exists( dataFile1 ) ) {
                return isDatenLoaded;
            }

            int currStandImporteYYYYMMDD = GetStandImporteYYYYMMDD();

            int neuerStandImporteYYYYMMDD = Importe.FillTableImporte( 
                currStandImporteYYYYMMDD, dataFile1, guiIF, isForce );

            // Falls eine neue Aenderungsdatei gelesen worden ist, dann deren Datum in DB merken:
            if( neuerStandImporteYYYYMMDD > currStandImporteYYYYMMDD ) {
                isDatenLoaded = true;
                // FALLS DB-ARTIKELDATEI FEHLT
                // ARTIKELDATEI NEU EINSPIELEN
                if( currStandImporteYYYYMMDD == 0 ) {
                    Insert( neuerStandImporteYYYYMMDD, TAB_IMPORTE );
                }
                // FALLS DB-ARTIKELDATEI VORHANDEN (UPDATE)
                else {
                    Update( neuerStandImporteYYYYMMDD, TAB_IMPORTE );
                }
            }
            return isDatenLoaded;

        }

        public static int GetStandHilfsmitteldatenYYYYMMDD()
        {
            return GetStandYYYYMMDD( TAB_HIMI_DATEN ); 
        }

        public static int GetStandHerstellerYYYYMMDD()
        {
            return GetStandYYYYMMDD( TAB_HERSTELLER );
        }

        public static int GetStandKassenYYYYMMDD()
        {
            return GetStandYYYYMMDD( TAB_KASSEN );
        }

        public static int GetStandATCYYYYMMDD()
        {
            return GetStandYYYYMMDD( TAB_ATC );
        }

        public static int GetStandImporteYYYYMMDD()
        {
            return GetStandYYYYMMDD( TAB_IMPORTE );
        }

        /// <summary>
        /// Returns the stored stand as an int in YYYYMMDD form, e.g. 20240115; ExecuteScalar gives
        /// null when no row exists and Convert.ToInt32(null) yields 0, so a missing row and a null
        /// DataFrom both read as 0.
        /// </summary>
        private static int GetStandYYYYMMDD( String tabName )
        {

            SqlConnection con = null;

            SqlCommand cmd = null;

            try
            {

                con = DBWork.getConnectionForCatalogSTAMM();

                cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "SELECT IsNull(DataFrom, 0) AS DataFrom "
                                + "FROM stamm..LoadData WHERE TabName = @tabName";

                // Length 40 matches the parameter size used by Update and Insert for the same
                // column.
                cmd.Parameters.Add( "@tabName", SqlDbType.VarChar, 40 );

                cmd.Parameters["@tabName"].Value = tabName;

                cmd.Prepare();

                return Convert.ToInt32( cmd.ExecuteScalar() );

            }
            catch (Exception ex)
            {
                Log.getInstance().error( TABLENAME, "Fehler beim Ermitteln des Stand (YYYYMMDD) für: " + tabName, ex );
                throw;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Overwrites the stand and load time for an existing TabName row; if no row exists nothing
        /// is changed and no error is raised.
        /// </summary>
        private void Update( int dateiStandYYYYMMDD, String tabName )
        {

            SqlConnection con = null;

            SqlCommand cmd = null;

            try
            {

                con = DBWork.getConnectionForCatalogSTAMM();

                cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "UPDATE LoadData SET "
                                + "        DataFrom = @dateiStandYYYYMMDD, "
                                + "        LoadedOn = getDate() "
                                + " WHERE TabName  = @tabName";

                cmd.Parameters.Add( "@dateiStandYYYYMMDD", SqlDbType.Int );

                cmd.Parameters.Add( "@tabName", SqlDbType.VarChar, 40 );

                cmd.Parameters["@dateiStandYYYYMMDD"].Value = dateiStandYYYYMMDD;

                cmd.Parameters["@tabName"].Value = tabName;

                cmd.Prepare();

                cmd.ExecuteNonQuery();


            }
            catch( Exception e )
            {
                Log.getInstance().error( this, "Exception bei Methode: Update():\n\n" + e.ToString() );
                throw;
            }
            finally
            {
                // falls noch geoeffnet, Verbindung schliessen
                if( con != null )
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Relies on the column order of LoadData being TabName, DataFrom, LoadedOn, since no
        /// column list is given.
        /// </summary>
        public void Insert( int dateiStandYYYYMMDD, String tabName )
        {
            SqlConnection con = null;

            SqlCommand cmd = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();

                cmd = con.CreateCommand();

                con.Open();

                cmd.CommandText = "INSERT INTO LoadData VALUES (@tabName, @dateiStandYYYYMMDD, getDate())";

                cmd.Parameters.Add( "@tabName", SqlDbType.VarChar, 40 );

                cmd.Parameters.Add( "@dateiStandYYYYMMDD", SqlDbType.Int );

                cmd.Parameters["@tabName"].Value = tabName;

                cmd.Parameters["@dateiStandYYYYMMDD"].Value = dateiStandYYYYMMDD;

                cmd.Prepare();

                cmd.ExecuteNonQuery();

            }
            catch( Exception e )
            {
                Log.getInstance().error( this, "Exception bei Methode: Insert():\n\n" + e.ToString() );
                throw;
            }
            finally
            {
                // falls noch geoeffnet, Verbindung schliessen
                if( con != null )
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }


        /// <summary>
        ///     Nachdem neue Hilfsmittel-Daten geladen wurden, diese auch noch in
        ///         Arzneimitteldaten hinzufügt, damit diese Hilfsmittel dann über 
        ///         die Anwendung (MedikamentenListeM-Triple-AH-Export) verfügbar sind.
        /// </summary>
        private void doAddHiMi2Arzneidaten()
        {
            try
            {
                Log.getInstance().info( this, "Add Hilfsmitteldaten zu Arzneimitteldaten hinzufügen ..." );

                Arzneimitteldaten.InitialisiereArzneimitteldatenbank();

                // Only the medical aid rows with LfdNr 0 are copied into the drug data.
                var hilfsmittelListe = Hilfsmitteldaten.getAllFromDBWhereLfdNrGleichNull();

                int counter = 0;

                foreach (Hilfsmitteldatensatz himiDatensatz in hilfsmittelListe)
                {

                    counter++;

                    Arzneimitteldatensatz mediDatensatz = new Arzneimitteldatensatz
                                                          (
                                                              Convert.ToInt64( himiDatensatz.HimiNr ), himiDatensatz.ArtkelName 
                                                          );

                    // Dann schon vorhandene Datensätze loeschen, nachfolgend neu anlegen 
                    if (mediDatensatz.isExistingInDB())
                    {
                        mediDatensatz.delete();
                    }

                    // Daten-Satz in DB anlegen:
                    mediDatensatz.insert();  

                    // Jedes x-te Datensatz kurze Protokoll-Infos anzeigen:
                    if( counter % 100 == 0) {
                        Log.getInstance().info( this, "Habe bereits " + counter.ToString() + " Hilfsmitteldatensätze von "
                            + hilfsmittelListe.Count.ToString() + " verarbeitet." );
                    }
                }
                Log.getInstance().info( this, "ERFOLGREICH die Hilfsmitteldaten zu den Arzneimitteldaten hinzufügt!" );
            }
            catch( Exception e )
            {
                Log.getInstance().error( this, "Exception bei Add Hilfsmitteldaten zu Arzneimitteldaten hinzufügen!", e );
                throw;
            }

        }

    }
}
