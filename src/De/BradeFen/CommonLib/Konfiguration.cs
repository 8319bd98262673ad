/*
 * Keeps per-user application settings in public static fields and stores them in the Konfiguration
 * table of the STAMM catalog as one row per field, holding the field name, the value as text and a
 * type tag. A caller must first go through getInstance or initialisiereBenutzer. That records the
 * user, reads that user's rows and copies each matching row into the field of the same name by
 * reflection. It reloads only when the user number changes. save and saveFieldname walk the same
 * public static fields the other way, turning each value into text with ToString and handing it to
 * KonfigurationsParameter.save. The remaining static methods decide from workstation and login
 * pairs, online keys and pharmacy IK checks whether test, development, hotline or pharmacy-role
 * behaviour applies.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib
{
    /// <summary>
    /// Never constructed from outside, because both constructors are private; all settings live in
    /// static fields, so the instance returned by getInstance mainly serves as a handle for the
    /// private instance methods.
    /// </summary>
    public class Konfiguration
    {

        #region Attribute

        /// <summary>
        /// Cached instance for getInstance; while it is null, save and saveFieldname refuse to run.
        /// </summary>
        private static Konfiguration konfiguration = null;

        /// <summary>
        /// Current user whose BenutzerNr keys every row read and written; it is set through
        /// setBenutzer before readKonfiguration runs, because the query uses it.
        /// </summary>
        private static De.BradeFen.CommonLib.Objects.Benutzer benutzer = null;

        /// <summary>
        /// Rows last read for the current user; this is null when the read failed, and save and
        /// saveFieldname then throw instead of writing.
        /// </summary>
        private static KonfigurationsParameter[] konfigurationsParameterArray;

        
        /// <summary>
        /// Private, so the reflection loops that only see public static fields never load, save or
        /// print it; its value therefore lasts only for the running process.
        /// </summary>
        private static bool isBenutzerWechselnGesperrt = false;

        /// <summary>
        /// Every public static field from here on is persisted automatically: its name is the
        /// FeldName key in the database and its initializer is the default used when no row exists.
        /// Renaming a field leaves its old row unread. A field of any type other than bool,
        /// decimal, int, long or string triggers a message box on every save.
        /// </summary>
        public static bool isTopTenMenueAvaiable = false;

        /// <summary>
        /// Whatever is stored for this field is overwritten with true at the end of every load, so
        /// its saved value never takes effect.
        /// </summary>
        public static bool isGrafikMenueAvailable = true;

        public static bool isNurFavoritenMenueAvailable = false;
        public static bool isGrafikMenueSameColor = false;
        /// <summary>
        /// Colours are kept as ARGB ints so they round-trip through the "int" type tag; with full
        /// alpha the value is negative, e.g. FromArgb(100, 139, 203).ToArgb() is 0xFF648BCB, which
        /// is -10187829 as an int, and Convert.ToInt32 parses that back unchanged.
        /// </summary>
        public static int rgbColorForMenueSameColor = Color.FromArgb(100, 139, 203).ToArgb();

        public static int lastMainKarteiReiterNr = 1;

        public static int lastStatistikenKarteiReiterNr = 3;
        public static string lastRibbonPageName = "ribbonPageEinstellungen";

        public static bool isSortierungProMenue = false;
        public static bool isMenuesAusblendenOhneBerechtigung = true;

        public static int anzahlEintraegeTop10 = 10;
        public static bool isShowFavoritenCheckBox = true;
        public static bool isShowFavoritenUpDown = false;
        public static int spaltenAnzahlImHauptmenue = 2;
        public static bool isDynamischeSpaltenanzahl = false;
        public static string lastTabellenDatenExportPath = "";
        public static bool isProzentualeBenchmarkDarstellung = true;
        public static bool isLineChartLegendeVisible = true;
        public static bool isBarChartLegendeVisible = true;
        public static bool isBarChartRotated = false;
        public static bool isLineChartLabelsVisible = false;
        public static bool isBarChartLabelsVisible = false;
        public static bool isLineChartXAchsenBeschriftungSenkrecht = false;
        public static bool isBarChartXAchsenBeschriftungSenkrecht = false;


        public static bool isZugriffsrechteAuswahlDarstellungMitHaken = false;


        public static bool isIndividuelleDruckSteuerung = false;
        public static string druckerNameImages = "";
        public static string druckerNameEinwilligungserklärung = "";
        public static string druckerNameZuzahlungQuittungMed = "";
        public static string druckerNameZuzahlungQuittungSeriendruck = "";
        public static string druckerNameEtiketten = "";
        public static string druckerNameSonstige = "";
        public static string druckerNameChart = "";

        public static string lastBackupPath = "";

        public static string skinName = "iMaginary";


        public static int rgbColorFor100000 = Color.FromArgb(238, 232, 170).ToArgb();
        public static int rgbColorFor200000 = Color.FromArgb(230, 230, 250).ToArgb();
        public static int rgbColorFor300000 = Color.FromArgb(100, 149, 237).ToArgb();
        public static int rgbColorFor400000 = Color.FromArgb(240, 128, 128).ToArgb();
        public static int rgbColorFor510000 = Color.FromArgb(255, 69, 0).ToArgb();
        public static int rgbColorFor520000 = Color.FromArgb(255, 215, 0).ToArgb();
        public static int rgbColorFor530000 = Color.FromArgb(192, 0, 0).ToArgb();
        public static int rgbColorFor540000 = Color.FromArgb(192, 0, 192).ToArgb();
        public static int rgbColorFor550000 = Color.FromArgb(0, 128, 0).ToArgb();
        public static int rgbColorFor600000 = Color.FromArgb(128, 128, 255).ToArgb();
        public static int rgbColorFor700000 = Color.FromArgb(147, 112, 219).ToArgb();
        public static int rgbColorFor800000 = Color.FromArgb(144, 238, 144).ToArgb();
        public static int rgbColorFor900000 = Color.LightSkyBlue.ToArgb();



        public static bool isQuittungPrintBelegNrChecked = true;
        public static bool isQuittungPrintTaxeChecked = false;
        public static int quittungDruckLayoutSelectedIndex = -1;
        public static int quittungDruckDetailsSelectedIndex = 0;
        public static int quittungDruckPrintPreviewSelectedIndex = 1;
        public static int quittungDruckStempelDruckSelectedIndex = 0;
        /// <summary>
        /// Stored with type tag "decimal", so its text form follows the current culture on both
        /// save and load.
        /// </summary>
        public static decimal quittungDruckMinBetrag = 10;
        public static int selectionColor = Color.FromArgb(194, 241, 173).ToArgb();



        public static bool isAutoPopup = true;
        public static bool isAutoExpand = true;
        public static int pixelOffSetFromTop = 0;
        public static bool isUseWindowMemory = true;



        public static bool isChipCardReaderExist = false;
        public static int chipCardReaderTyp = 0;

        // Der Benutzer kann selektieren, ob er für vorhandene Rezepte auto Abgerufen- Status haben will
        // Einseitige Messe- oder Demo-Apotheke in Fokus!
        public static bool isAutoAbrufBeiWeiterenVorhandenRezepten = false;

        public static bool isRetaxManagementAnsichtAktiv = true;
        public static bool isErledigtVorgaengeAusblenden = false;
        public static string apoabgleichMonatsauswahl = "Alles anzeigen";
        public static string lastHiMiAdhocApoName = "";
        // Hochpreisträger
        public static bool isImagesNICHTabrufenHochpreis = false;
        // Hausmesse Flyer
        public static bool isHausmesseFlyerNichtMehrAnzeigen = false;
        public static int cntViewsHausmesseFlyer = 0;

        public static int indexOfBelegnummer = 0;
        /// <summary>
        /// The name suggests cents, so the default 120000 would read as 1200.00 euros if that unit
        /// holds; the class itself only stores and loads the number.
        /// </summary>
        public static int betragInCentHochpreis = 120000;
        public static bool isUnvollstaendigeKundendatenHervorheben = true;
        public static bool isPDFsOpenWithExternViewer = false;


        public static bool isImageNextToTable = false;
        public static int widthOfImageNearTable = 812;
        // Veralten was zwingt im Apothekenabgleich erledigt zu setzen?
        public static bool isAskForApoabgleichErledigSetzen = true;
        // CSV-Abgleich
        public static int csvBestandsAbgleichEinzelTaxeInEuro = 500;
        // Easytax
        public static int easytaxAbgleichEinzelTaxeInEuro = 0;
        // Images bei den Importen?
        public static bool isImagesAnzeigenImporte = true;
        // NV-Faktor-Analyse
        public static bool isTheoUmsatzGleichNullAusblenden = true;
        public static bool isShowDruckVorschau = false;
        public static bool isNvvFaktorFolgen = true;
        public static bool isShowOnlyKassenWithPackungenF2bisF9 = true;
        public static bool isKopieFuerBeihilfeDrucken = true;
        public static bool isShowDruckVorschau105 = true;
        public static bool isUseArztVerordZeilenAnsichtAlsRezept = true;
        // CSV-Abgleich
        public static bool isCsvAbgleichVorgangsIdFromRowNr = false;
        // Letzter Name des CSV-Abgleichs
        public static string csvAbgleichLastApoName = "";
        // Letzter Name des easytax Vorgangs
        public static string easytaxRezeptkontrolleLastApoName = "";
        public static int indexOfSelectedCsvAbgleichVariante = 1;
        // Easy-Faktura: Steuerung um specifische Daten zu markieren
        public static string easyfakturaMonatsauswahl = "Alles anzeigen";
        // Steponomics - Dosierempfehlung
        public static bool IsCloseFormOnAddDosierPattern = true;
        public static bool IsDosierPatternInfoVorgehensweiseAusblenden = false;
        public static string lastApoForBelegerfassung = "";
        public static bool IsPrintAufzahlungBeiOnlineZuzahlungsquittung = true;
        public static bool IsPrintZusatzdatenBeiOnlineZuzahlungsquittung = false;
        public static bool IsERezeptImageAnzeigen = true;
        public static bool IsZustandArtLeerzeilenEntfernenAktive = true;
        public static int SplitterPosEAbgabeEVerordnung = 296;
        public static int SplitterPosEAbgabe = 271;
        public static int SplitterPosEVerordnung = 415;
        public static int SplitterPosBeidesArzneimittel = 145;
        public static int SplitterPosOnlyEAbgabeArzneimittel = 175;
        public static bool IsEAbgabedatenArzneimittelVisible = true;
        public static bool IsEAbgabedatenArzneimittelRechercheVisible = true;
        public static bool IsEVerordnungObenRecherche = false;
        public static bool IsPrintWithHeaderAndFooter = false;
        public static int HeightOfImagePageForERezept = 1100;
        public static bool IsERezeptMeldungenVisible = true;
        public static int ZoomOfWebBrowserEManager = 100;
        public static int ZoomOfWebBrowserEManagerCore = 60;
        public static int ZoomOfWebBrowserRecherche = 90;
        public static int ZoomOfWebBrowserRetax = 60;
        public static int ZoomOfWebBrowserNvvFaktorAnalyse = 60;
        public static int ZoomOfAnlageDerBerichtigungen = 60;
        public static int ZoomOfRuecklaeufergruende = 60;
        public static int ZoomOfDefaultForm = 60;
        public static int SplitterPosRetax = 400;
        public static int SplitterPosBottomRetax = 585;
        public static int SplitterPosHorizontalNvvFaktorAnalyse = 165;
        public static int SplitterPosVertikalNvvFaktorAnalyse = 550;
        public static int SplitterPosHorizontalAnlageDerBerichtigungen = 307;
        public static int SplitterPosVertikalAnlageDerBerichtigungen = 570;
        public static int SplitterPosHorizontalRuecklaeufergruende = 307;
        public static int SplitterPosVertikalRuecklaeufergruende = 570;
        public static int SplitterPosHorizontalEManagerCore = 307;
        public static int SplitterPosVertikalEManagerCore = 570;
        public static int EManagerPanelTopHeight = 202;
        public static int EManagerPanelPanelBottomHeight = 259;
        public static int EManagerPanelBottomLeftWidth = 473;
        public static bool IsDvoZahlungsplanNachSendenSchliessen = false;
        public static bool IsDvoShowZahlungsplanOnOpening = true;
        public static bool IsDvoShowAdresse = false;
        public static int IndexOfDvoAktuelleVersorgung = 1;
        public static bool isEManagerVorPruefungInReiterAlleAusblenden = false;
        public static bool isEManagerStornierteInReiterAlleAusblenden = true;
        public static bool isEManagerZeilenEinfaerben = true;
        public static bool isLeereReiterAnzeigen = true;
        public static bool isZusatzdatenHinweisAusblenden = false;

        public static bool isShowDialogForCaptureGenehmigungskennzeichen = true;
        public static bool isDetermineGenehmigungsinfosFromDb = true;
        public static bool isShowInfomsgAnlage3AnsRZSendenNichtAnzeigen = false;
        public static bool isLoadingImagesOnlineForAnlageDerBerichtigungen = false;
        public static int valueOfSplitterPositionM16vsERezepte = 256;

        #endregion

        // INFO #######################################################################################################################################            
        // INFO #######################################################################################################################################
        // INFO Im Konstruktor wird der momentane Benutzer übergeben um einfach eine Benutzerspezifische Konfiguration zur Verfügung zu haben
        // INFO Die Konfiguration sollte diese Klasse Konfiguration dann daraufhin BESSER reprÃ¤sentieren

        // INFO #######################################################################################################################################
        #region C O N S T R U C T O R      AREA

        private Konfiguration()
        {

        }

        /// <summary>
        /// Only getInstance calls this constructor, and static konfiguration is still null at that
        /// moment, so initialisiereKonfiguration creates a second instance through the
        /// parameterless constructor and assigns it; getInstance then overwrites that reference
        /// with this outer instance.
        /// </summary>
        private Konfiguration(Benutzer benutzer)
        {
            // INFO für den Fall, dass die Konfiguration doch initial mit einem Benutzer aufgerufen wird
            initialisiereKonfiguration(benutzer);
        }

        #endregion C O N S T R U C T O R      AREA

        // INFO #######################################################################################################################################


        // INFO #######################################################################################################################################
        #region public M E T H O D E N         AREA
                                
        public static Konfiguration getInstance(Benutzer benutzer)
        {
            // The first call loads the given user's settings. Later calls with the same BenutzerNr
            // return the cached instance without touching the database, so changes made in the
            // database meanwhile are not seen.
            if (konfiguration == null) // INFO bei der ersten Instanziierung einer Konfiguration an dieser Stelle noch einmal das "Konfiguration setzen"
            {
                konfiguration = new Konfiguration(benutzer);
            }
            else if (Konfiguration.benutzer.BenutzerNr != benutzer.BenutzerNr) // INFO falls die Konfiguration schon vorhanden ist ist zu prÃ¼fen, ob der Benutzer gewechselt hat... falls ja, dann muss die Konfiguration neu eingelesen werden
            {
                // A different user reuses the same instance but rereads all rows. Fields that have
                // no row for the new user keep the previous user's values, not their initializers.
                konfiguration.initialisiereKonfiguration(benutzer);
            }

            return konfiguration;
        }

        /// <summary>
        /// Only a second name for getInstance, with identical caching and reload rules.
        /// </summary>
        public static Konfiguration initialisiereBenutzer(Benutzer benutzer)
        {
            return getInstance(benutzer);
        }


        /// <summary>
        /// An instance method that writes the static field, so the user is shared by every instance
        /// and by the static save methods.
        /// </summary>
        private void setBenutzer(Benutzer value)
        {
            benutzer = value;
        }


        /// <summary>
        /// Returns null until getInstance has run once.
        /// </summary>
        public static Benutzer getBenutzer()
        {
            return benutzer;
        }

                
        /// <summary>
        /// Dumps every persisted setting to the console as name, value and type; it walks the same
        /// public static fields that load and save use, so its output shows exactly what save would
        /// write.
        /// </summary>
        public static void print()
        {
            Console.WriteLine("### Konfiguration ###");
            Type type = typeof(Konfiguration);
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
            foreach (FieldInfo fieldInfo in type.GetFields(flags))
            {
                Console.WriteLine("FeldName:"+ fieldInfo.Name);
                // GetValue takes null because the fields are static.
                Console.WriteLine("\tWert:" + fieldInfo.GetValue(null).ToString());
                Console.WriteLine("\tType:" + fieldInfo.FieldType);
            }
            Console.WriteLine("### Konfiguration ENDE ###");
        }

        /// <summary>
        /// Liefert den aktuellen Hostnamen der Maschine
        /// </summary>
        /// <returns></returns>
        public static String getHostName()
        {
            // Looked up from the operating system on every call, not cached.
            return Dns.GetHostName();
        }

        #endregion public M E T H O D E N         AREA

        // INFO #######################################################################################################################################


        // INFO #######################################################################################################################################
        #region private M E T H O D E N         AREA

            private void initialisiereKonfiguration(Benutzer benutzer)
            {
                // Reached with konfiguration still null only during the first construction. A
                // reload for a new user finds it set and keeps the existing instance.
                if (konfiguration == null)
                    konfiguration = new Konfiguration();
            
                // Must come before readKonfiguration, because the query reads the user number from
                // the static benutzer field.
                konfiguration.setBenutzer(benutzer);

                // INFO folgende Methode ruft die KonfigurationsParameter aus der DB und fÃ¼llt das globale Array konfigurationsParameterArray
                konfigurationsParameterArray = readKonfiguration(); 

                // INFO folgende Methode fÃ¼llt die Felder der Klasse Konfiguration mit den passenden Werten aus dem globalen Array
                setFieldsWithKonfigurationsParameterValues();
            }


            /// <summary>
            /// Fills each public static field from the row whose FeldName equals the field name,
            /// converting by the stored FeldTyp tag. Any failure leaves just that field at its
            /// current value and the loop continues. When the read failed and the array is null,
            /// the foreach in the lookup throws for every field, so nothing changes apart from the
            /// forced flag below.
            /// </summary>
            private void setFieldsWithKonfigurationsParameterValues()
            {
                Type type = typeof(Konfiguration);
                BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
                foreach (FieldInfo fieldInfo in type.GetFields(flags))
                {
                    String feldName = fieldInfo.Name;

                    // A stored tag that does not fit the field type makes SetValue throw
                    // ArgumentException, e.g. an "int" row for a bool field. A value that does not
                    // parse makes Convert throw FormatException or OverflowException. The general
                    // catch below swallows both.
                    try
                    {
                        // INFO finde die Wertsetzung
                        KonfigurationsParameter parameter = getKonfigurationsParameterForParameterName(feldName);
                        // The tag comparison ignores case ("Bool" and "BOOL" both match), but the
                        // FeldName match in the lookup is case-sensitive.
                        if (parameter.FeldTyp.ToLower().Equals("bool"))
                        {
                            // save writes bool.ToString(), i.e. "True" or "False"; after lowering,
                            // only "true" gives true, so any other text, including "1", loads as
                            // false.
                            fieldInfo.SetValue(this, parameter.FeldWert.ToLower().Equals("true"));
                        }
                        else if (parameter.FeldTyp.ToLower().Equals("decimal"))
                        {
                            // Convert.ToDecimal uses the current culture, as does decimal.ToString
                            // in save. A value such as 10.5 saved as "10,5" under a German culture
                            // therefore reads back as 10.5 only under a culture with the same
                            // decimal separator.
                            fieldInfo.SetValue(this, Convert.ToDecimal(parameter.FeldWert));
                        }
                        else if (parameter.FeldTyp.ToLower().Equals("int"))
                        {
                            // Negative text such as "-1" parses normally; text outside the Int32
                            // range throws OverflowException and the field keeps its value.
                            fieldInfo.SetValue(this, Convert.ToInt32(parameter.FeldWert));
                        }
                        else if (parameter.FeldTyp.ToLower().Equals("long"))
                        {
                            fieldInfo.SetValue(this, Convert.ToInt64(parameter.FeldWert));
                        }
                        else if (parameter.FeldTyp.ToLower().Equals("string"))
                        {
                            // String rows are taken as stored with no conversion, so an empty
                            // FeldWert yields an empty setting.
                            fieldInfo.SetValue(this, parameter.FeldWert);
                        }
                        else
                        {
                            // Reached only when a row exists for the field but carries an
                            // unrecognised tag; the box blocks the UI thread once per such field
                            // during each load.
                            MessageBox.Show("KonfigurationsParameter '" + feldName + "' konnte NICHT gesetzt werden - fehlende Typenauswertung", "Konfiguration");
                        }
                    }
                    catch (UnkownKonfigurationsParameterName)
                    {
                        // INFO für dieses Feld konnte nichts gefunden werden
                    }
                    catch (Exception)
                    {
                        // INFO für dieses Feld konnte nichts gefunden werden
                    }

                }
                // Runs after the loop on every load, including a load whose read failed.
                isGrafikMenueAvailable = true;
            }


            /// <summary>
            /// Linear scan that returns the first row with an exactly equal name, so with duplicate
            /// names the order in which the reader delivered rows decides. No match throws, which
            /// the caller treats as "no stored value".
            /// </summary>
            private KonfigurationsParameter getKonfigurationsParameterForParameterName(String parameterName)
            {
                foreach (KonfigurationsParameter parameter in konfigurationsParameterArray)
                {
                    if (parameter.FeldName.Equals(parameterName)){
                        return parameter;
                    }
                }
                throw new UnkownKonfigurationsParameterName("Unbekannter Konfigurations Parameter Name: "+ parameterName);
            }

            /// <summary>
            /// Returns null on any failure, including a closed database or a NULL in any of the
            /// three columns, because GetString throws on DBNull. The error goes to the console
            /// and the log, and save() then refuses to overwrite the stored values.
            /// </summary>
            private KonfigurationsParameter[] readKonfiguration()
            {
                // Declared outside the try so the finally block can close whatever was opened
                // before a failure.
                SqlConnection cnn = null;
                SqlDataReader dataReader = null;

                try
                {


                    // Each read opens and disposes its own connection, so nothing is held between
                    // loads.
                    cnn = DBWork.getConnectionForCatalogSTAMM();
                    cnn.Open();

                    SqlCommand cmd = cnn.CreateCommand();
                    // Allows the query up to 240 seconds before SqlClient gives up.
                    cmd.CommandTimeout = 240;
                    cmd.CommandText = "SELECT FeldName, FeldWert, FeldTyp FROM Konfiguration WHERE BenutzerNr = @benutzerNr";
                    cmd.Parameters.Add("@benutzerNr", SqlDbType.Int);
                    // The user number goes in as a typed parameter rather than being concatenated
                    // into the SQL text.
                    cmd.Parameters["@benutzerNr"].Value = benutzer.BenutzerNr;

                    cmd.Prepare();

                    dataReader = cmd.ExecuteReader();

                    // Ordinals are resolved once before the loop, and a missing column throws
                    // here, which leads to the null return.
                    int feldNameIndex = dataReader.GetOrdinal("FeldName");
                    int feldWertIndex = dataReader.GetOrdinal("FeldWert");
                    int feldTypIndex = dataReader.GetOrdinal("FeldTyp");

                    // Rows are collected untyped and converted to a typed array at the end. An
                    // empty result gives an empty array, not null, so save still works and every
                    // field keeps its default.
                    ArrayList parameterList = new ArrayList();
                    while (dataReader.Read())
                    {
                        // Each row also carries the current user number, so the parameters know
                        // which user they belong to.
                        KonfigurationsParameter parameter = new KonfigurationsParameter(benutzer.BenutzerNr, dataReader.GetString(feldNameIndex), dataReader.GetString(feldWertIndex), dataReader.GetString(feldTypIndex));
                        parameterList.Add(parameter);     
                    }
                    return (KonfigurationsParameter[]) parameterList.ToArray(typeof (KonfigurationsParameter));

                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Log.getInstance().error("Konfiguration", "Die Konfiguration konnte nicht aus der Datenbank gelesen werden.", e);
                    return null;
                }
                finally
                {
                    // The reader is closed before the connection it depends on; both checks cover
                    // failures that occur before either object was created.
                    if (dataReader != null)
                    {
                        dataReader.Close();
                    }
                    if (cnn != null)
                    {
                        cnn.Close();
                        cnn.Dispose();
                    }
                }
            }

        #endregion private M E T H O D E N         AREA




        // Verändern von Konfiguration
        #region public K O N F I G U R A T I O N    M E T H O D E N      AREA

        public static void save()
        {
            // All three must be set, so an earlier load that failed (array null) blocks writing
            // until a later load succeeds.
            if (Konfiguration.konfiguration == null || Konfiguration.benutzer == null || konfigurationsParameterArray == null)
            {
                throw new NoInstanceOfKonfigurationAvailable("Die Konfiguration wurde noch nicht für einen Benutzer instanziiert - Die Methode save() kann nicht ausgeführt werden.");
            }


            // Writes every public static field, not only the changed ones, so one call produces
            // one KonfigurationsParameter.save per field.
            Type type = typeof(Konfiguration);
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
            foreach (FieldInfo fieldInfo in type.GetFields(flags))
            {
                String feldName = fieldInfo.Name;

                // Only UnkownKonfigurationsParameterName is caught and logged here. Any other
                // exception from ToString or KonfigurationsParameter.save leaves the loop, and the
                // fields after that one are not written in that call.
                try
                {
                    // INFO erzeuge neuen KonfigurationsParameter - Beginn streng typisiert
                    string feldWert = fieldInfo.GetValue(null).ToString();

                    // Type tags written here are the same lower-case strings the loader compares
                    // against, which keeps each value round-trippable. Int32 and Int64 map to
                    // "int" and "long".
                    if (fieldInfo.FieldType == typeof(bool))
                    {
                        KonfigurationsParameter parameter = new KonfigurationsParameter(Konfiguration.benutzer.BenutzerNr, feldName, feldWert, "bool");
                        parameter.save();
                    }
                    else if (fieldInfo.FieldType == typeof(decimal))
                    {
                        KonfigurationsParameter parameter = new KonfigurationsParameter(Konfiguration.benutzer.BenutzerNr, feldName, feldWert, "decimal");
                        parameter.save();
                    }
                    else if (fieldInfo.FieldType == typeof(Int32)) // INFO int
                    {
                        KonfigurationsParameter parameter = new KonfigurationsParameter(Konfiguration.benutzer.BenutzerNr, feldName, feldWert, "int");
                        parameter.save();
                    }
                    else if (fieldInfo.FieldType == typeof(Int64)) // INFO long
                    {
                        KonfigurationsParameter parameter = new KonfigurationsParameter(Konfiguration.benutzer.BenutzerNr, feldName, feldWert, "long");
                        parameter.save();
                    }
                    else if (fieldInfo.FieldType == typeof(string))
                    {
                        KonfigurationsParameter parameter = new KonfigurationsParameter(Konfiguration.benutzer.BenutzerNr, feldName, feldWert, "string");
                        parameter.save();
                    }
                    else
                    {
                        // Shown for every field of an unsupported type on every save, since the
                        // type check does not depend on the stored rows.
                        MessageBox.Show("KonfigurationsParameter '" + feldName + "' konnte NICHT gespeichert werden - fehlende Typenspeicherung", "Konfiguration");
                    }

                }
                catch (UnkownKonfigurationsParameterName e)
                {
                    // The field name is logged so that one failed field can be found without
                    // stopping the others.
                    Log.getInstance().error("Konfiguration", "KonfigurationsParameter '" + feldName + "' konnte NICHT gespeichert werden", e);
                }

            }
        }





        /// <summary>
        /// Persists a single setting by name with the same conversion and type tags as save. The
        /// name must match the field name exactly, including case. An unknown name matches no
        /// field, so nothing is written and no error is raised.
        /// </summary>
        public static void saveFieldname(String feldName) 
        {
            // Same precondition as save, so a single setting also cannot be written before a
            // successful load for a user.
            if (Konfiguration.konfiguration == null || Konfiguration.benutzer == null || konfigurationsParameterArray == null)
            {
                throw new NoInstanceOfKonfigurationAvailable("Die Konfiguration wurde noch nicht für einen Benutzer instanziiert - Die Methode save() kann nicht ausgeführt werden.");
            }

            Type type = typeof(Konfiguration);
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
            foreach (FieldInfo fieldInfo in type.GetFields(flags))
            {
                String fieldName2 = fieldInfo.Name;

                try
                {
                    // ensures that only the wanted fieldname is stored
                    if ( ! fieldName2.Equals(feldName) ) continue;

                    // Reached only for the matching field, so at most one row is written per call.
                    string feldWert = fieldInfo.GetValue(null).ToString();

                    if (fieldInfo.FieldType == typeof(bool))
                    {
                        KonfigurationsParameter parameter = new KonfigurationsParameter(Konfiguration.benutzer.BenutzerNr, fieldName2, feldWert, "bool");
                        parameter.save();
                    }
                    else if (fieldInfo.FieldType == typeof(decimal))
                    {
                        KonfigurationsParameter parameter = new KonfigurationsParameter(Konfiguration.benutzer.BenutzerNr, fieldName2, feldWert, "decimal");
                        parameter.save();
                    }
                    else if (fieldInfo.FieldType == typeof(Int32)) // INFO int
                    {
                        KonfigurationsParameter parameter = new KonfigurationsParameter(Konfiguration.benutzer.BenutzerNr, fieldName2, feldWert, "int");
                        parameter.save();
                    }
                    else if (fieldInfo.FieldType == typeof(Int64)) // INFO long
                    {
                        KonfigurationsParameter parameter = new KonfigurationsParameter(Konfiguration.benutzer.BenutzerNr, fieldName2, feldWert, "long");
                        parameter.save();
                    }
                    else if (fieldInfo.FieldType == typeof(string))
                    {
                        KonfigurationsParameter parameter = new KonfigurationsParameter(Konfiguration.benutzer.BenutzerNr, fieldName2, feldWert, "string");
                        parameter.save();
                    }
                    else
                    {
                        MessageBox.Show("KonfigurationsParameter '" + fieldName2 + "' konnte NICHT gespeichert werden - fehlende Typenspeicherung", "Konfiguration");
                    }

                }
                catch (UnkownKonfigurationsParameterName e)
                {
                    // Logs the failure rather than throwing, so the caller gets no signal that
                    // this setting was not stored.
                    Log.getInstance().error("Konfiguration", "KonfigurationsParameter '" + fieldName2 + "' konnte NICHT gespeichert werden", e);
                }
            }

        }

        #endregion public K O N F I G U R A T I O N    M E T H O D E N      AREA

        #region public zum BENUTZERWECHSEL

        // benutzen für MDIFormMain
        public static bool IsBenutzerWechselnGesperrt
        {
            // Exposed as a property over the private field, which keeps this flag out of the
            // reflection-based load, save and print.
            get { return isBenutzerWechselnGesperrt; }
            set
            {
                isBenutzerWechselnGesperrt = value;
            }
        }
        #endregion

        /// <summary>
        /// True as soon as any one of the listed IK numbers reports as online; the || stops at the
        /// first hit, so the later checks do not run after one succeeds.
        /// </summary>
        public static bool arePPOKForDemoOrApoAbgleichAvailable()
        {
            // PPOK-Apothekenabgleich
            // is for Demo-Apotheke, Messe-Apotheke and for IKs 303100245
            return PrivatePublicOnlineKey.IsApothekeOnline(301234561) ||
                   PrivatePublicOnlineKey.IsApothekeOnline(301234562) ||
                   PrivatePublicOnlineKey.IsApothekeOnline(303100245);
        }


        /// <summary>
        /// Checks fixed pairs of machine name and login first, then the listed IKs through
        /// Apotheke.hasApoIKAbrechnungsdaten. The IK checks run only when no pair matched. Every
        /// pair listed here also makes IsEntwicklungssystem true.
        /// </summary>
        public static bool isTestsystem()
        {
            // The machine name must match exactly, including case, while the login is lowered
            // first, so a login typed in any case matches the lower-case literal.
            if (Environment.MachineName.Equals("ws01.example") && Environment.UserName.ToLower().Equals("user.a"))
            {
                return true;
            }

            if (Environment.MachineName.Equals("ws02.example") && Environment.UserName.ToLower().Equals("user.a"))
            {
                return true;
            }

            if (Environment.MachineName.Equals("ws03.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws04.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws05.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws06.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }


            // The first IK that has billing data is enough, and the checks stop there.
            if (Apotheke.hasApoIKAbrechnungsdaten(301234561))  // INFO DemoApo Nr 1
            {
                return true;
            }
            if (Apotheke.hasApoIKAbrechnungsdaten(301234562))  // INFO DemoApo Nr 2
            {
                return true;
            }
            if (Apotheke.hasApoIKAbrechnungsdaten(303100245))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decided only by fixed pairs of machine name and login, compared the same way as in
        /// isTestsystem. Every pair in isHotlineSysteme also appears here, so a hotline workstation
        /// always counts as pharmacy role too.
        /// </summary>
        public static bool isApothekenRolle()
        {
            if (Environment.MachineName.Equals("ws07.example") && Environment.UserName.ToLower().Equals("user.c"))
            {
                return true;
            }

            if (Environment.MachineName.Equals("ws08.example") && Environment.UserName.ToLower().Equals("user.d"))
            {
                return true;
            }

            if (Environment.MachineName.Equals("ws09.example") && Environment.UserName.ToLower().Equals("user.e"))
            {
                return true;
            }

            if (Environment.MachineName.Equals("ws10.example") && Environment.UserName.ToLower().Equals("user.e"))
            {
                return true;
            }

            if (Environment.MachineName.Equals("ws11.example") && Environment.UserName.ToLower().Equals("user.e"))
            {
                return true;
            }

            if (Environment.MachineName.Equals("ws12.example") && Environment.UserName.ToLower().Equals("user.f"))
            {
                return true;
            }


            if (Environment.MachineName.Equals("ws01.example") && Environment.UserName.ToLower().Equals("user.a"))
            {
                return true;
            }

            if (Environment.MachineName.Equals("ws02.example") && Environment.UserName.ToLower().Equals("user.a"))
            {
                return true;
            }

            if (Environment.MachineName.Equals("ws03.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws04.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws05.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws10.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws13.example") && Environment.UserName.ToLower().Equals("user.g"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws14.example") && Environment.UserName.ToLower().Equals("user.h"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A smaller list of machine name and login pairs than isApothekenRolle, checked in the
        /// same way; no database or key lookup is involved.
        /// </summary>
        public static bool isHotlineSysteme()
        {
            if (Environment.MachineName.Equals("ws07.example") && Environment.UserName.ToLower().Equals("user.c"))
            {
                return true; 
            }
            if (Environment.MachineName.Equals("ws08.example") && Environment.UserName.ToLower().Equals("user.d"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws09.example") && Environment.UserName.ToLower().Equals("user.e"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws11.example") && Environment.UserName.ToLower().Equals("user.e"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws12.example") && Environment.UserName.ToLower().Equals("user.f"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws14.example") && Environment.UserName.ToLower().Equals("user.h"))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Pairs matched with exact machine-name case and lower-cased login. It covers every pair
        /// that isTestsystem accepts plus one more, and unlike isTestsystem it never falls back to
        /// IK checks.
        /// </summary>
        public static bool IsEntwicklungssystem()
        {
            if (Environment.MachineName.Equals("ws12.example") && Environment.UserName.ToLower().Equals("user.f"))
            {
                return true;
            }



            if (Environment.MachineName.Equals("ws01.example") && Environment.UserName.ToLower().Equals("user.a"))
            {
                return true;
            }

            if (Environment.MachineName.Equals("ws02.example") && Environment.UserName.ToLower().Equals("user.a"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws04.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws03.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws05.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }
            if (Environment.MachineName.Equals("ws06.example") && Environment.UserName.ToLower().Equals("user.b"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The buttons show unless the online key for the named IK exists. If that key exists, they
        /// show only for members of the administrator user group or on hotline or development
        /// workstations. The first check needs no user. The second needs getBenutzer to be set, so
        /// it relies on an earlier getInstance.
        /// </summary>
        public static bool Is4ButtonsOnRezeptrechercheBerechtigtBzwVisible()
        {
            if (!PrivatePublicOnlineKey.IsOnlineKeyForApothekenIK301234569Existing())
            {
                return true;
            }
            if (getBenutzer().isMitgliedBeiAdministartorBenutzergruppe())
            {
                return true;
            }
            // Reached only for a non-administrator on an installation where that key exists.
            if (isHotlineSysteme() || IsEntwicklungssystem())
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Simply forwards the Apotheke check, without any workstation test.
        /// </summary>
        public static bool isHiMiAdHocTestsystem()
        {
            return Apotheke.AreDemoApothekenOrMesseApothekeAvailable();
        }


        /// <summary>
        /// True on any development workstation even when Apotheke reports no beta testers.
        /// </summary>
        public static bool AreDauerverordnungsBetaTesterAvailable()
        {
            return Apotheke.AreDauerverordnungsBetaTesterAvailable() || IsEntwicklungssystem();
        }
        
    }
}
