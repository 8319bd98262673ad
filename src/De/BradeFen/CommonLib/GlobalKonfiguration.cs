/*
 * Keeps the program's settings as public static fields of one class and loads them from the
 * GlobalKonfiguration table of the STAMM catalog. getInstance builds the single instance on first
 * use; its constructor reads every row (FeldName, FeldWert, FeldTyp), then uses reflection to copy
 * each value into the public static field of the same name. A field with no matching row keeps its
 * initializer value, so the initializers act as defaults. save and saveFieldname write the fields
 * back through GlobalKonfigurationsParameter, which requires an instance to exist first. The class
 * also holds a list of RechercheIF objects for a later Clean, and builds collation ALTER
 * statements from indexOfDBSortierung.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib
{
    /// <summary>
    /// All settings live in static fields, so the instance matters only as a flag that loading has
    /// run; the reflection loops pick up every public static field, wherever it is declared in the
    /// class.
    /// </summary>
    public class GlobalKonfiguration
    {
        #region Felder
        /// <summary>
        /// These three properties combine the two flags: online only, offline only, or both. If
        /// neither flag is set, all three return false.
        /// </summary>
        public static bool IsOnlineOnly
        {
            get { return isOnline && !isOffline; }
        }

        public static bool IsOfflineOnly
        {
            get { return isOffline && !isOnline; }
        }

        public static bool IsBothOnOffline
        {
            get { return isOffline && isOnline; }
        }
        private static bool isOnline = false;

        public static bool IsOnline
        {
            get { return isOnline; }
            set { isOnline = value; }
        }
        private static bool isOffline = false;

        public static bool IsOffline
        {
            get { return isOffline; }
            set { isOffline = value; }
        }
        private static bool isExternParameterCall = false;

        public static bool IsExternParameterCall
        {
            get { return isExternParameterCall; }
            set { isExternParameterCall = value; }
        }

        /// <summary>
        /// Stays null until getInstance, Reload or reInit builds it; save and saveFieldname throw
        /// NoInstanceOfKonfigurationAvailable while it is null.
        /// </summary>
        private static GlobalKonfiguration globalKonfiguration = null;
        /// <summary>
        /// Holds the rows from the last read, and is null if that read failed. Lookups walk this
        /// array on each call.
        /// </summary>
        private static GlobalKonfigurationsParameter[] globalKonfigurationsParameterArray;
        /// <summary>
        /// Captured once when the type is initialized, so later changes to the current directory
        /// are not reflected here.
        /// </summary>
        private static readonly string applicationStartUpDir = Environment.CurrentDirectory;
        /// <summary>
        /// Cuts the executable path at its last backslash or slash to get the folder. For example,
        /// "C:\App\prog.exe" gives "C:\App".
        /// </summary>
        private static readonly string applicationDir = Application.ExecutablePath.Substring(0, Application.ExecutablePath.LastIndexOfAny("\\/".ToCharArray()));
        /// <summary>
        /// Cuts UserAppDataPath at its last separator, dropping the final segment, so "A\B\C" gives
        /// "A\B".
        /// </summary>
        private static readonly string applicationDataPath = Application.UserAppDataPath.Substring(0, Application.UserAppDataPath.LastIndexOfAny("\\/".ToCharArray()));
        /// <summary>
        /// Compares the text of the version string, so "6.1.7601.0" gives true and "5.1.2600.0"
        /// gives false.
        /// </summary>
        private static readonly bool isVistaOrLater = Environment.OSVersion.Version.ToString().StartsWith("6");
        /// <summary>
        /// Private, so the reflection loops that load, save and print never touch it.
        /// </summary>
        private static List<RechercheIF> rechercheIFList = new List<RechercheIF>();
        
        /// <summary>
        /// From here on, each public static field is a persisted setting: its name must equal
        /// FeldName exactly, and its initializer is used when the table has no row for it or the
        /// row can't be applied.
        /// </summary>
        public static bool isAvPMenuepunkteDatenuebernahmeChecked = false;
        public static bool isMasterPasswortChanged = false;
        public static int imagesSourceBzwDestinationIndex = 1;
        public static string imageHDPfad = "";
        public static string imageCDROMPfad = "";
        public static string einwilligungserklaerungApoIKs = "";
        public static int apoinfodienstServerIndex = 9;
        public static bool isHTTPs = true;
        public static bool isCheckForUpdates = true;
        /// <summary>
        /// Stored and persisted as a string, not a long, so it goes through the "string" branch
        /// when loaded and saved.
        /// </summary>
        public static string lastUpdateInTicks = "634600000000000000";
        public static bool isDontDeleteAbrechungsOnlineData = false;
        public static bool isHiMiDB = true;
        public static bool isAtcDB = true;
        public static bool isHerstellerDB = true;
        public static bool isKassenDB = true;
        public static bool isImporteDB = true;
        /// <summary>
        /// Defaults to the tick count at type initialization. A stored "long" row replaces it.
        /// </summary>
        public static long lastDBUpdateSeekInMS = DateTime.Now.Ticks;

        public static string yekData = "";
        public static string yekOnline = "";
        public static bool isDatenschutz = false;
        public static bool isApokorrekturPlusSwitchDone = false;
        public static bool isApokorrekturPlus = false;
        public static bool isMonthlyUseCount = true;
        public static bool isRL_Management_VIP = false;
        public static bool is2hTimeout = false;
        public static bool isUseSilentForAdhocPruefungAndApokorrektur = false;
        public static string scannerDir = "";
        public static string scannerDirApoarchiv = "";
        /// <summary>
        /// This default is used only if no "string" row named scannerDirApoSoft exists.
        /// </summary>
        public static string scannerDirApoSoft = @"F:\aposoft\kundenakte";
        public static bool isEnabledVisualStyles = true;
        public static bool isApoabgleichPlusTestAnfrage = false;
        public static bool isEingeschraenkterBenutzerAktiviert = false;
        public static bool isGesamtBruttoExportAusblendenAktiviert = false;
        public static bool isAKPAbrechnungsmonateOhneRezepteAusblenden = false;
        public static bool isAKPButtonsOhneRezepteAusblenden = false;
        public static bool isAutomatischABDAArzneiInfosAnzeigen = false;
        public static int apoabgleichPruefungsauswahl = 2;
        
        public static bool isBlinkenBeiNichtAbrechnungsfaehig = true;
        public static bool isWarnOnDataChangeWithoutAdHocCheck = true;
        public static bool isAnfuegenAnListeVorne = true;
        public static bool isFollowAbabgleichTopf = true;
        public static bool isKassenNr10Vorbelegen = false;
        public static int gesamtBruttoInCentSchwellwertGruenBeiApoabgleich = 0;
        public static int gesamtBruttoInCentSchwellwertGelbBeiApoabgleich = 0;
        public static int gesamtBruttoInCentSchwellwertRotBeiApoabgleich = 0;
        public static int gesamtBruttoInCentSchwellwertArztverord = 0;

        public static bool isBenutzerGesamtBruttoAnzeigen = false;
        public static bool isBenutzerZuzahlungAnzeigen = false;
        public static bool isAdminGesamtBruttoAnzeigen = true;
        public static bool isAdminZuzahlungAnzeigen = true;

        public static int indexOfRezeptanzahlAnzeigen = 2;
        public static int indexOfScannerModel = 0;
        public static int indexOfKassennamenAnzeige = 0;

        public static bool isCheckForDatentransferActive = true;
        public static bool isHinweisAufRestHimi = true;

        public static bool isAnmeldungWithBenutzernamen = false;

        public static int indexOfSecurityProtocolType = 4;
        public static int indexOfScanArt = 1;

        public static int defaultGrenzwertRot = 190;
        public static int defaultToleranzDesGrauwerts = 45;
        public static int defaultSpreizung = 35;

        public static int btmGrenzwertRot = 205;
        public static int btmGrauGrenzwert = 212;
        public static int btmGrauToleranz = 20;

        public static int isMuster16RotSchwellwert = 20000;
        public static int isBTMRotSchwellwert = 240;
        /// <summary>
        /// true  = Rohbotversion - kein ApoCheck mit Muster-16-Schein
        /// false = normale Webversion Muster-16-Check erlaubt
        /// </summary>
        public static bool isRohbotApoabgleich = false;
        public static string akpLastApoName = "";

        public static bool isApoCashDemoModus = false;

        public static int daysOfJPGKeeping = 15;
        public static bool isMoveALittleBit = false;
        public static int sqlServerId = 0;
        public static string lastNET462UpdateInTicks = "634600000000000000";
        #endregion

        /// <summary>
        /// Lazily creates the singleton. Because the call touches a static field, all static
        /// initializers have run before the constructor overwrites fields with database values.
        /// </summary>
        public static GlobalKonfiguration getInstance()
        {
            if (globalKonfiguration == null)
            {
                globalKonfiguration = new GlobalKonfiguration();
            }

            return globalKonfiguration;
        }

        /// <summary>
        /// Reading must come before setFields..., which looks up every field in the array read
        /// here. The Tmp folder is created afterwards under the final applicationDataPath.
        /// </summary>
        private GlobalKonfiguration()
        {
            globalKonfigurationsParameterArray = readKonfiguration();
            setFieldsWithGlobalKonfigurationsParameterValues();

            // If the folder can't be created, the error is logged and shown but the constructor
            // still finishes, so the instance exists and loaded values stay in place.
            try
            {
                if (!Directory.Exists(PDFDataPath)) Directory.CreateDirectory(PDFDataPath);   // Anlegen der Verzeichnisse im ApplicationDataPath
            }
            catch (Exception ex)
            {
                String meldung = "Im Anwendungsverzeichnis konnten keine Verzeichnisse angelegt werden.";
                Log.getInstance().error(this, meldung, ex);
                MessageBox.Show(meldung, "Hinweis:", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Always builds a fresh instance, so every field is read from the database again. A field
        /// whose row is gone keeps its current value, not its initializer value.
        /// </summary>
        public static GlobalKonfiguration Reload()
        {
            globalKonfiguration = new GlobalKonfiguration();
            return globalKonfiguration;
        }

        #region Property - Felder

        public static string ApplicationDataPath { get { return applicationDataPath; } }  // -> C:\Dokumente und Einstellungen\<User>\Local Settings\Application Data
        /// <summary>
        /// WindowsTmp is a persisted field, so a stored row can move the help file location away
        /// from the system temp path.
        /// </summary>
        public static string HelpNamespace { get { return Path.Combine(WindowsTmp, "Apo-CDXL.chm"); } }
        /// <summary>
        /// For example, if applicationDataPath is "A\B", this gives "A\B\Tmp".
        /// </summary>
        public static string PDFDataPath { get { return applicationDataPath + "\\Tmp"; } }
        public static string ApplicationStartUpDir { get { return applicationStartUpDir; } }
        public static string ApplicationDir { get { return applicationDir; } }
        public static bool IsVistaOrLater { get { return isVistaOrLater; } }

        public static string EinwilligungserklaerungApoIKs
        {
            get { return einwilligungserklaerungApoIKs; }
            set { einwilligungserklaerungApoIKs = value; }
        }

        /// <summary>
        /// Declared inside the property region but still a public static field, so it is loaded and
        /// saved like the others.
        /// </summary>
        public static bool isZuzahlungsquittungOnlyZeitraum = false;
        public static bool IsZuzahlungsquittungOnlyZeitraum
        {
            get { return isZuzahlungsquittungOnlyZeitraum; }
            set { isZuzahlungsquittungOnlyZeitraum = value; }
        }
        #endregion

        #region Funktion zum Initialisieren der Felder 
        /// <summary>
        /// Always returns false, whatever the settings are.
        /// </summary>
        public static bool isSaveForTestdatenGenerierung()
        {
            return false;
        }

        /// <summary>
        /// Liest die Daten aus der Datenbank und wandelt sie in Objekte der Klasse GlobalKonfigurationsParameter
        /// </summary>
        /// <returns>Liste mit Objekten der Klasse GlobalKonfigurationsParameter</returns>
        private GlobalKonfigurationsParameter[] readKonfiguration()
        {
            // Declared outside the try so the finally block can close whatever was opened before a
            // failure.
            SqlConnection conn = null;
            SqlDataReader reader = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                var cmd = conn.CreateCommand();
                // Allows up to 240 seconds for the select.
                cmd.CommandTimeout = 240;
                cmd.CommandText = "SELECT FeldName, FeldWert, FeldTyp FROM GlobalKonfiguration";
                cmd.Prepare();
                reader = cmd.ExecuteReader();

                // The column positions are looked up once, so each row is read by index instead of
                // by name.
                int ordFeldname = reader.GetOrdinal("FeldName");
                int ordFeldwert = reader.GetOrdinal("FeldWert");
                int ordFeldtyp = reader.GetOrdinal("FeldTyp");
                ArrayList list = new ArrayList();
                while (reader.Read())
                {
                    // GetString throws if any of the three columns holds NULL, so one such row
                    // sends the whole read to the catch and no row is used.
                    GlobalKonfigurationsParameter globalKonfParm =
                        new GlobalKonfigurationsParameter(reader.GetString(ordFeldname),
                            reader.GetString(ordFeldwert),
                            reader.GetString(ordFeldtyp));
                    list.Add(globalKonfParm);
                }
                // Converting with the element type gives a typed array. An empty table gives an
                // empty array, so every field keeps its default.
                return (GlobalKonfigurationsParameter[])list.ToArray(typeof(GlobalKonfigurationsParameter));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                String meldung = "Die GlobalKonfiguration konnte nicht aus der Datenbank gelesen werden. Es werden Standardwerte verwendet.";
                Log.getInstance().error(this, meldung, ex);
                MessageBox.Show(meldung, "Hinweis:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Returning null makes every lookup in setFields... fail on the null array; that
                // error is swallowed there, so every field keeps its current value.
                return null;
            }
            finally
            {
                // Runs on success and failure alike, so the reader and connection are closed even
                // after an exception.
                if (reader != null) reader.Close();
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Visits every public static field. Each one is set only if a row with the same name
        /// exists and its FeldTyp is string, int, long or bool. Any failure is swallowed for that
        /// field alone.
        /// </summary>
        private void setFieldsWithGlobalKonfigurationsParameterValues()
        {
            var typ = typeof(GlobalKonfiguration);

            var flags = BindingFlags.Public | BindingFlags.Static;
            FieldInfo[] fields = typ.GetFields(flags);
            foreach (FieldInfo field in fields)
            {
                {
                    string feldName = field.Name;
                    try
                    {
                        // Throws UnkownGlobalKonfigurationsParameterName when no row matches,
                        // which ends this field's attempt and leaves its value unchanged.
                        GlobalKonfigurationsParameter globalKonfigurationsParameter = getGlobalKonfigurationsParameterForParameterName(feldName);

                        // FeldTyp is compared case-insensitively, so "Int" and "INT" both match. A
                        // FeldTyp outside the four names sets nothing.
                        if (globalKonfigurationsParameter.FeldTyp.ToLower().Equals("string"))
                        {
                            // For a static field the object argument is ignored. If FeldTyp
                            // doesn't match the field's real type, for example "int" on a string
                            // field, SetValue throws and the field is left unchanged.
                            field.SetValue(this, globalKonfigurationsParameter.FeldWert);
                        }
                        if (globalKonfigurationsParameter.FeldTyp.ToLower().Equals("int"))
                        {
                            // Text that isn't a valid Int32, such as "abc" or "3000000000", throws
                            // and leaves the field unchanged.
                            field.SetValue(this, Convert.ToInt32(globalKonfigurationsParameter.FeldWert));
                        }
                        if (globalKonfigurationsParameter.FeldTyp.ToLower().Equals("long"))
                        {
                            field.SetValue(this, Convert.ToInt64(globalKonfigurationsParameter.FeldWert));
                        }
                        if (globalKonfigurationsParameter.FeldTyp.ToLower().Equals("bool"))
                        {
                            // Only "true" in any letter case gives true. Every other text,
                            // including "1" or "yes", gives false.
                            field.SetValue(this, globalKonfigurationsParameter.FeldWert.ToLower().Equals("true"));
                        }
                    }

                    catch (de.bradefen.commonlib.De.BradeFen.CommonLib.Exceptions.UnkownGlobalKonfigurationsParameterName)
                    {
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Sucht in der ArrayList mit GlobalKonfigurationsParametern den gewünschten Parameter
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns>GlobalKonfigurationsParameter Objekt</returns>
        private GlobalKonfigurationsParameter getGlobalKonfigurationsParameterForParameterName(string parameterName)
        {
            // A linear, case-sensitive search over the array, where the first matching row wins if
            // a name appears twice. A null array throws here as well.
            foreach (GlobalKonfigurationsParameter globalKonfigurationsParameter in globalKonfigurationsParameterArray)
            {
                if (globalKonfigurationsParameter.FeldName.Equals(parameterName))
                {
                    return globalKonfigurationsParameter;
                }
            }
            throw new de.bradefen.commonlib.De.BradeFen.CommonLib.Exceptions.UnkownGlobalKonfigurationsParameterName("Unbekannter GlobalKonfigurations Parameter Name: " + parameterName);
        }
        #endregion

        #region public statische Methode zum Speichern eines einzelnen (Array-)Feldes
        /// <summary>
        /// Writes the one field whose name equals feldName. A name that matches no public static
        /// field writes nothing and raises no error.
        /// </summary>
        public static void saveFieldname(string feldName)
        {
            if (globalKonfiguration == null)
            {
                throw new NoInstanceOfKonfigurationAvailable("Die GlobalKonfiguration wurde noch nicht instanziiert - Die Methode save() kann nicht ausgeführt werden.");
            }

            var typ = typeof(GlobalKonfiguration);
            var flags = BindingFlags.Public | BindingFlags.Static;
            FieldInfo[] fields = typ.GetFields(flags);
            foreach (FieldInfo field in fields)
            {
                {
                    string myfeldName = field.Name;
                    if (myfeldName.Equals(feldName))
                    {
                        try
                        {
                            // Uses the field's ToString, so bools are written as "True"/"False",
                            // which the loader reads back correctly because it lowercases before
                            // comparing.
                            string wert = field.GetValue(null).ToString();

                            // The written FeldTyp comes from the field's declared type, so a later
                            // load takes the matching branch. A field of any other type is not
                            // written.
                            if (field.FieldType == typeof(string))
                            {
                                GlobalKonfigurationsParameter globalKonfigurationsParameter = new GlobalKonfigurationsParameter(myfeldName, wert, "string");
                                globalKonfigurationsParameter.save();
                            }
                            if (field.FieldType == typeof(int))
                            {
                                GlobalKonfigurationsParameter globalKonfigurationsParameter = new GlobalKonfigurationsParameter(myfeldName, wert, "int");
                                globalKonfigurationsParameter.save();
                            }
                            if (field.FieldType == typeof(long))
                            {
                                GlobalKonfigurationsParameter globalKonfigurationsParameter = new GlobalKonfigurationsParameter(myfeldName, wert, "long");
                                globalKonfigurationsParameter.save();
                            }
                            if (field.FieldType == typeof(bool))
                            {
                                GlobalKonfigurationsParameter globalKonfigurationsParameter = new GlobalKonfigurationsParameter(myfeldName, wert, "bool");
                                globalKonfigurationsParameter.save();
                            }
                        }
                        catch (UnkownKonfigurationsParameterName ex)
                        {
                            Log.getInstance().error("GlobalKonfiguration", "GlobalKonfigurationsParameter '" + myfeldName + "' konnte NICHT gespeichert werden", ex);
                        }
                    }
                }
            }
        }
        #endregion

        #region public statische Methode zum Speichern per reflection
        /// <summary>
        /// Writes every public static field of type string, int, long or bool, one
        /// GlobalKonfigurationsParameter.save() call each, in the order reflection returns them.
        /// </summary>
        public static void save()
        {
            if (globalKonfiguration == null)
            {
                throw new NoInstanceOfKonfigurationAvailable("Die GlobalKonfiguration wurde noch nicht instanziiert - Die Methode save() kann nicht ausgeführt werden.");
            }

            var typ = typeof(GlobalKonfiguration);
            var flags = BindingFlags.Public | BindingFlags.Static;
            FieldInfo[] fields = typ.GetFields(flags);
            foreach (FieldInfo field in fields)
            {
                {
                    string feldName = field.Name;
                    try
                    {
                        // Only UnkownKonfigurationsParameterName is caught and logged per field.
                        // Any other exception leaves the loop and stops the fields still to come.
                        string wert = field.GetValue(null).ToString();

                        if (field.FieldType == typeof(string))
                        {
                            GlobalKonfigurationsParameter globalKonfigurationsParameter = new GlobalKonfigurationsParameter(feldName, wert, "string");
                            globalKonfigurationsParameter.save();
                        }
                        if (field.FieldType == typeof(int))
                        {
                            GlobalKonfigurationsParameter globalKonfigurationsParameter = new GlobalKonfigurationsParameter(feldName, wert, "int");
                            globalKonfigurationsParameter.save();
                        }
                        if (field.FieldType == typeof(long))
                        {
                            GlobalKonfigurationsParameter globalKonfigurationsParameter = new GlobalKonfigurationsParameter(feldName, wert, "long");
                            globalKonfigurationsParameter.save();
                        }
                        if (field.FieldType == typeof(bool))
                        {
                            GlobalKonfigurationsParameter globalKonfigurationsParameter = new GlobalKonfigurationsParameter(feldName, wert, "bool");
                            globalKonfigurationsParameter.save();
                        }
                    }
                    catch (UnkownKonfigurationsParameterName ex)
                    {
                        Log.getInstance().error("GlobalKonfiguration", "GlobalKonfigurationsParameter '" + feldName + "' konnte NICHT gespeichert werden", ex);
                    }
                }
            }
        }
        #endregion

        #region public statische Methode zum Ausgeben der Konfiguration an die Konsole
        /// <summary>
        /// Writes each public static field's name, value and type to the console, between header
        /// and footer lines.
        /// </summary>
        public static void print()
        {
            System.Console.WriteLine("### GlobalKonfiguration ###");
            var typ = typeof(GlobalKonfiguration);
            var flags = BindingFlags.Public | BindingFlags.Static;
            FieldInfo[] fields = typ.GetFields(flags);
            foreach (FieldInfo field in fields)
            {
                {
                    System.Console.WriteLine("FeldName:" + field.Name);
                    System.Console.WriteLine("\tWert:" + field.GetValue(null).ToString());
                    System.Console.WriteLine("\tType:" + field.FieldType);
                }
            }
            System.Console.WriteLine("### Konfiguration ENDE ###");
        }
        #endregion

        #region public statische Methoden zum Registrieren von IFs für einen Cleanup
        /// <summary>
        /// Removes only the first occurrence if the same object was added more than once.
        /// </summary>
        public static void RemoveRechercheIF(RechercheIF rechercheIF)
        {
            if (rechercheIFList.Contains(rechercheIF))
            {
                rechercheIFList.Remove(rechercheIF);
            }
        }

        /// <summary>
        /// Duplicates are not checked, so one object can be registered, and later disposed, more
        /// than once.
        /// </summary>
        public static void AddRechercheIF(RechercheIF rechercheIF)
        {
            rechercheIFList.Add(rechercheIF);
        }

        /// <summary>
        /// Disposes each registered object but leaves it in the list, so a second Clean calls
        /// Dispose on them again. An exception from one Dispose is ignored and the loop moves on.
        /// </summary>
        public static void Clean()
        {
            foreach (RechercheIF rechercheIF in rechercheIFList)
            {
                try
                {
                    if (rechercheIF != null)
                    {
                        rechercheIF.Dispose();
                    }
                }
                catch
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// Logs the current server and instance, then drops the singleton and loads again, so the
        /// settings come from whatever database DBWork now points to.
        /// </summary>
        public static void reInit()
        {
            Log.getInstance().debug("GlobalKonfiguration", "Aktuelle Multi-DB-Instanz: " + DBWork.getDBServerName() + "\\" + DBWork.getDBInstanceName());
            globalKonfiguration = null;
            GlobalKonfiguration.getInstance();
        }
        #region Methode zum Auslesen der ALTER Statements des Datenbankabgleichs
        /// <summary>
        /// Picks a collation from indexOfDBSortierung: 1 gives Latin1_General_CI_AS, 2 gives
        /// SQL_Latin1_General_CP1_CI_AS, and 0 or any other value gives an empty string, meaning no
        /// statement.
        /// </summary>
        public static string GetSQLAlterStatementForDatenbankSortierung(string catalogName)
        {
            // Doubling ']' keeps the name inside the brackets: "a]b" becomes "[a]]b]". A null name
            // becomes "", giving "[]".
            string quotedCatalogName = (catalogName ?? "").Replace("]", "]]");
            switch (indexOfDBSortierung)
            {
                case 0:
                    { return ""; }
                // The trailing GO is a batch separator for SQL Server script tools, so the result
                // is meant to be run as part of a script, not sent as a single command.
                case 1:
                    { return "ALTER DATABASE[" + quotedCatalogName + "] COLLATE Latin1_General_CI_AS \r\nGO\r\n"; }
                case 2:
                    { return "ALTER DATABASE[" + quotedCatalogName + "] COLLATE SQL_Latin1_General_CP1_CI_AS \r\nGO\r\n"; }
                default:
                    { return ""; }
            }
        }
        #endregion

        /// <summary>
        /// These fields are declared after the methods but are still public static, so loading and
        /// saving include them.
        /// </summary>
        public static long lastDBUpdateP105KundenstammdatenInMS = 0;
        public static bool isP105KundenstammOnlineAktualisierungDeaktiviert = false;
        public static bool isBestandsabgleichFreigeschaltet = false;
        public static bool isCsvBestandsabgleichFreigeschaltet = false;
        public static bool isloggingSQLRezeptRecherche = false;

        public static bool isAutoUpdateOnlineCredentials = true;

        public static bool isMitteilungssystemDeaktiviert = false;

        public static int easyfakturaVorhaltezeitInTagen = 184;
        public static bool isReklamationenOnlineAktualisierungDeaktiviert = false;

        public static long offeneReklamationenLastSuccessfullInTicks = 0;
        public static long dordadexKonstantenLastSuccessfullInTicks = 0;
        public static long resendAnlage3LastSuccessfullInTicks = 0;
        public static long TA7DatensicherungLastSuccessfullInTicks = 0;
        public static long HousekeepingOnlineKeysLastSuccessfullInTicks = 0;

        public static int apoabgleichDeleteAuftraegeAelterAlsXTage = 70;

        public static bool isShowSchulungsVideoIcon = true;

        public static bool isAporadarHintergrundaktualisierungDeaktivieren = false;

        public static bool isPasswordMaximumStrength = false;

        public static int ablaufZeitraumGenehmigungLoeschenInH = 0;

        public static bool isAporadarZugriffsrechteVerwaltungAktiv = false;

        public static string pdfMonatsabrechnungenPfad = "";
        public static string pdfPflegehilfsmittelabrechnungenPfad = "";
        public static string pdfVerrechneteZahlungenAbrechnungenPfad = "";
        public static string pdfDauerverordnungsabrechnungenPfad = "";

        public static bool isCommandLineCallAllowed = false;
        public static bool isEinlieferungsabgleichFreigeschaltet = false;

        public static bool isUmsatzAusgeblendetFuerEManagerEingeschrUser = false;
        /// <summary>
        /// Stores the enum member's name as text, so it is persisted through the "string" branch.
        /// </summary>
        public static string auswahlERezepteOhneQuittungAusgeblendetImEManager = AuswahlERezeptFehlendeQuittungVisible.AuswahlOfERezeptFehlendeQuittung.Disable.ToString();

        public static int indexOfProxyKonfiguration = 0;
        public static string proxyURL = "";
        public static int proxyPort = 8080;

        public static bool deaktiviereEinlieferungsuebersicht = false;

        public static bool isERezeptdatenUpdateForAporadar6MonateOrEManagerRunning = false;

        public static bool isShowColumnCustomZustand = false;

        public static bool isUseTemporaeresDirCTemp = false;

        /// <summary>
        /// https://learn.microsoft.com/en-us/dotnet/api/system.diagnostics.traceeventtype?view=net-8.0
        /// 
        /// public const int Critical = 1;
        /// 
        /// Diagnostics.TraceEventType.Warning gleich 4
        /// 
        /// Diagnostics.TraceEventType.Information gleich 8
        /// </summary>
        public static int logLevel = (int)System.Diagnostics.TraceEventType.Critical;

        public static string pathOfERezeptDatensicherung = "";

        /// <summary>
        /// Read by GetSQLAlterStatementForDatenbankSortierung. Since it is persisted, the stored
        /// row decides the collation, not this default.
        /// </summary>
        public static int indexOfDBSortierung = 0;

        public static string hostnameForPathOfERezeptDatensicherung = "";

        public static bool isZippedERezeptDatensicherung = false;
        /// <summary>
        /// Initialized from the system temp path but persisted like any other field, so save()
        /// writes the current machine's temp path and a later load can replace it.
        /// </summary>
        public static string WindowsTmp = Path.GetTempPath();
    }
}
