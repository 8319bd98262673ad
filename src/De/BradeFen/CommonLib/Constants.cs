/*
 * Collects values shared across the library in one static class: an enum of form names, German
 * user-facing texts and message fragments, mode keywords, numeric codes and limits, and reference
 * DateTime values. Most entries are const, but some are public static fields that any code can
 * reassign at runtime. listOfSonderkennzeichen is a single list shared by the whole process. The
 * only logic lies in two helpers: one classifies an exception by searching its text for two German
 * message fragments, and the other tests a number against a fixed set of values.
 */
using De.BradeFen.CommonLib.Objects.Online;
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib
{
    public static class Constants
    {
        /// <summary>
        /// The members have no explicit numbers, so their values follow declaration order starting
        /// at 0; reordering or inserting members changes the numbers of those after them.
        /// </summary>
        public enum ParentFormName
        {
            eManager,
            recherche,
            retax,
            nvvFaktorAnalyse,
            anlageDerBerichtigungen,
            defaultForm,
            ruecklaeuferGrunde,
            undefinedValue,
            eManagerCore,
            Hochpreisarzneimittel
        }

        /// <summary>
        /// NEW_LINE is CR followed by LF; DBL_NEW_LINE is two of them, which produces one empty
        /// line.
        /// </summary>
        public const string NEW_LINE = "\r\n";

        public const string DBL_NEW_LINE = "\r\n\r\n";

        public const string BUCHSTABE_T = "T";
        public const string BUCHSTABE_P = "P";

        /// <summary>
        /// Plain integers; nothing in this class turns them into a TimeSpan.
        /// </summary>
        public const int EREZEPTDATEN_ABRUF_KARENZZEIT_5_MINUTEN = 5;

        public const int EREZEPTDATEN_ABRUF_KARENZZEIT_1_MINUTE = 1;

        public const string KEIN_E_REZEPT = "kein E-Rezept";
        public const string APOIK_START_26 = "26";

        /// <summary>
        /// These two fragments are not shown to users; isRemoteServerNotAvailable looks for them
        /// inside exception text, so they must match the German wording of the messages it
        /// inspects.
        /// </summary>
        public const string STR_DER_REMOTE_NAME_KONNTE_NICHT = "Der Remotename konnte nicht";
        public const string STR_DIE_VERBINDUNG_MIT_DEM_REMOTESERVER = "Die Verbindung mit dem Remoteserver";
        /// <summary>
        /// Uses bare LF breaks, unlike NEW_LINE; each double break separates two paragraphs of the
        /// message.
        /// </summary>
        public const string STR_KEINE_INTERNET_VERBINDUNG = "Onlineanfrage nicht möglich!\n\nBitte wiederholen Sie Ihre Onlineanfrage, ggf. auch mehrfach!\n\nSollte weiterhin keine Kommunikation möglich sein, prüfen Sie bitte die Internet Verbindung und Ihre Security-/Firewalleinstellungen.";
        public const string STR_AKTION_NICHT_MOEGLICH = "Aktion nicht möglich!";
        
        public const string EXCEPTION_TEXT_DATE_TIME_UEBERLAUF = "SqlDateTime-Ueberlauf";

        public const string TEXT_DAUERT_GGF_MEHRERE_MINUTEN = "Dauert ggf. mehrere Minuten";
        public const string TEXT_NO_DATA_AVAILABLE = "NO DATA AVAILABLE";
        public const string TEXT_REZEPT_LOESCHEN = "Rezept löschen";
        public const string TEXT_FRAGE = "Frage";
        public const string TEXT_NEIN = "Nein";
        public const string TEXT_WARNUNG = "Warnung";
        public const string TEXT_HINWEIS = "Hinweis";
        public const string TEXT_ABBRUCH = "Abbruch";
        public const string TEXT_SCHLIESSEN = "Schließen";
        public const string TEXT_ACHTUNG = "ACHTUNG";
        public const string TEXT_INFO = "Info";
        public const string TEXT_FEHLER = "Fehler";
        public const string TEXT_FEHLERMELDUNG = "Fehlermeldung:";
        public const string TEXT_DELETE_SUCCESSFUL = "DELETE SUCCESSFUL";
        public const string TEXT_OK = "OK";
        /// <summary>
        /// Ends with two LFs, so any text appended to it starts after a blank line.
        /// </summary>
        public const string TEXT_ES_IST_EIN_FEHLER_AUFGETRETEN = "Es ist ein Fehler aufgetreten.\n\n";
        public const string TEXT_ABBRUCH_DURCH_DEN_ANWENDER = "Abbruch durch den Anwender!";
        public const string TEXT_WOLLEN_SIE_DS_REZEPT_LOESCHEN = "Wollen Sie das Rezept wirklich löschen?";
        public const string TEXT_EXCEPTION_BEIM_WIEDERHERSTELLEN_DER_FENSTER_POSITION = "Exception beim Wiederherstellen der Fenstereinstellungen.";
        public const string TEXT_BEREITE_ANZEIGE_DER_DATEN_VOR = "Bereite Anzeige der Daten vor!";
        public const string EXCEPTION_BEIM_SPEICHERN_DER_FENSTER_POSITION = "Exception beim Speichern der Fensterposition";
        public const string TEXT_ZUR_KENNTNIS_GENOMMEN = "Zur Kenntnis genommen";
        public const string TEXT_DER_APOINFODIENST_IST_NICHT_ERREICHBAR = "Der apoinfodienst ist momentan nicht erreichbar.";

        /// <summary>
        /// Mode keywords are upper-case strings joined by hyphens; an ordinary string comparison
        /// against them is case-sensitive.
        /// </summary>
        public const string MODUS_DAUERVERORDNUNGEN_ABRUFEN = "DAUERVERORDNUNGEN-ABRUFEN";
        public const string MODUS_PATTERN_LOESCHEN = "PATTERN-LOESCHEN";
        public const string MODUS_PATTERN_HINZUFUEGEN = "PATTERN-HINZUFUEGEN";
        public const string MODUS_PATTERN_ABRUFEN = "PATTERN-ABRUFEN";
        public const string MODUS_ABRECHNUNG_PAPIERFORM_ABRUFEN = "ABRECHNUNG-PAPIERFORM-ABRUFEN";
        public const string MODUS_ABRECHNUNG_PAPIERFORM_HINZUFUEGEN = "ABRECHNUNG-PAPIERFORM-UPDATEN";
        public const string MODUS_ABRECHNUNG_PAPIERFORM_TERMINIEREN = "ABRECHNUNG-PAPIERFORM-TERMINIEREN";
        public const string MODUS_ABRECHNUNG_PAPIERFORM_HISTORIE_ABRUFEN = "ABRECHNUNG-PAPIERFORM-HISTORIE-ABRUFEN";
        public const string MODUS_ABRECHNUNG_PAPIERFORM_HISTORIE_HINZUFUEGEN = "ABRECHNUNG-PAPIERFORM-HISTORIE-HINZUFUEGEN";

        /// <summary>
        /// These identifiers are held as int, whereas KNAPPSCHAFT_RECKLINGHAUSEN_IK and the other
        /// nine-digit identifiers further down are strings, so comparing the two kinds needs a
        /// conversion.
        /// </summary>
        public const int DEMO_HAUPT_APOTHEKE = 301234561;
        public const int DEMO_FILIALE_1_APOTHEKE = 301234562;
        public const int DEMO_HAUSINTERNE_APOTHEKE = 301234569;
        public const int DEMO_APOABGLEICH_APOTHEKE = 303100245;
        /// <summary>
        /// PZN_AUTIDEM_AS_STRING is text, while the PZN values that follow are long, the same type
        /// as the parameter of isPznWithZuzatzdatenErforderlich.
        /// </summary>
        public const string PZN_AUTIDEM_AS_STRING = "2567573";
        public const long PZN_NICHT_VERFUEFBARKEIT = 2567024;
        public const long PZN_MEHRKOSTEN = 6460725;
        public const long PZN_DAUER_VERORDNUNGS = 2567099;
        /// <summary>
        /// Plain ints; nothing in this class enforces these limits.
        /// </summary>
        public const int MAX_LEN_OF_EREZEPTID = 22;
        public const int MAX_LEN_OF_FUNKTIONSNAME = 32;
        public const int MAX_LEN_OF_INFOTEXT = 128;

        public const int EREZEPT_DETAIL_DATA_MAX_BATCH_SIZE = 200;

        /// <summary>
        /// internal, so it is visible only inside this assembly, unlike the public members.
        /// </summary>
        internal const string EURO_SYMBOL = "€";

        /// <summary>
        /// This field and the other public static fields below that lack const are not readonly
        /// either. They are read at runtime, and any code can assign them new values.
        /// </summary>
        public static String EXCEPTION_TEXT_DATE_KLEINER_01_01_1900 = "Geburtsdatum kleiner 01.01.1900";

        /// <summary>
        /// Its value is one of the entries tested in isPznWithZuzatzdatenErforderlich, so that
        /// method returns true for PZN_REZEPTUR.
        /// </summary>
        public static long PZN_REZEPTUR = 9999011;

        /// <summary>
        /// Each value has DateTimeKind.Unspecified and a time of midnight. DEFAULT_DATUM_01_01_1900
        /// and DATUM_01_01_1900 are separate fields with equal values, so reassigning one leaves
        /// the other unchanged.
        /// </summary>
        public static DateTime DEFAULT_DATUM_01_01_1800 = new DateTime(1800, 1, 1);
        public static DateTime DEFAULT_DATUM_01_01_1900 = new DateTime(1900, 1, 1);
        public static DateTime DATUM_01_01_1900 = new DateTime(1900, 1, 1);
        public static DateTime DATETIME_01_01_2010 = new DateTime(2010, 1, 1);
        public static DateTime DATETIME_01_01_2015 = new DateTime(2015, 1, 1);
        public static DateTime DATETIME_01_03_2021 = new DateTime(2021, 3, 1);
        public static DateTime DATETIME_01_01_2023 = new DateTime(2023, 1, 1);
        public static DateTime DATETIME_01_01_1799 = new DateTime(1799, 1, 1);
        public static DateTime DATETIME_01_01_0001 = new DateTime(1, 1, 1);
        /// <summary>
        /// DATETIME_01_01_1753 equals SqlDateTime.MinValue, so values earlier than it, such as
        /// DATETIME_01_01_0001, cannot be stored in a SQL Server datetime column.
        /// </summary>
        public static DateTime DATETIME_01_01_1753 = new DateTime(1753, 1, 1);
        public static DateTime DATETIME_01_06_2025 = new DateTime(2025, 6, 1);

        /// <summary>
        /// These identifiers are strings, so they are compared as text, digit by digit, including
        /// any leading zeros.
        /// </summary>
        public const string KNAPPSCHAFT_RECKLINGHAUSEN_IK = "109906355";
        public const string ANONYME_ARZT_NR = "987654321";
        public const string ANONYME_BETRIEBSSTAETTEN_NR = "123456789";
        public const string ANONYME_VERSICHERTEN_NR = "XXXXXXXXXX";
        /// <summary>
        /// A dd.MM.yyyy-formatted string, not a DateTime, so it has to be parsed with that format
        /// before any date arithmetic.
        /// </summary>
        public const string ANONYMES_GEBURTSDATUM = "12.12.1912";

        public const int P105_VERSORGUNGSMONAT_2506 = 2506;

        public const int HOUSEKEEPING_ONLINE_KEYS_AFTER_90_DAYS = 90;

        /// <summary>
        /// Starts empty and is one list shared by every caller; List&lt;T&gt; provides no
        /// synchronization for concurrent writers.
        /// </summary>
        public static List<Sonderkennzeichen> listOfSonderkennzeichen = new List<Sonderkennzeichen>();

        /// <summary>
        /// Searches the full ex.ToString() text, which includes the type, message, inner exceptions
        /// and stack trace, so a match inside an inner exception also counts. IndexOf here is
        /// culture-sensitive and case-sensitive, so only the exact German wording is recognised; a
        /// null ex throws NullReferenceException.
        /// </summary>
        public static bool isRemoteServerNotAvailable(Exception ex)
        {
            return ex.ToString().IndexOf(STR_DER_REMOTE_NAME_KONNTE_NICHT) > -1 ||
                   ex.ToString().IndexOf(STR_DIE_VERBINDUNG_MIT_DEM_REMOTESERVER) > -1;
        }

        /// <summary>
        /// Returns true only for the exact values listed; any other number, including 0 and
        /// negatives, returns false. The set contains the value of PZN_REZEPTUR but not
        /// PZN_AUTIDEM_AS_STRING, PZN_NICHT_VERFUEFBARKEIT, PZN_MEHRKOSTEN or
        /// PZN_DAUER_VERORDNUNGS.
        /// </summary>
        public static bool isPznWithZuzatzdatenErforderlich(long pzn)
        {
            if (pzn == 2566993 || pzn == 2567053 || pzn == 2567107 || pzn == 2567113 || pzn == 2567136 || pzn == 2567461 || pzn == 2567478 || pzn == 6460665 || pzn == 6460694 || pzn == 6460702 ||
               pzn == 6460748 || pzn == 6460754 || pzn == 6460866 || pzn == 6460872 || pzn == 6460889 || pzn == 6460895 || pzn == 6460903 || pzn == 6460926 ||
               pzn == 6460932 || pzn == 6460949 || pzn == 6460955 || pzn == 6460961 || pzn == 6460978 || pzn == 6460984 || pzn == 6460990 || pzn == 6461009 || pzn == 6461015 || pzn == 6461021 ||
               pzn == 6461423 || pzn == 6461446 || pzn == 6461506 || pzn == 6461512 || pzn == 9999011 || pzn == 9999086 || pzn == 9999092 || pzn == 9999100 || pzn == 9999123 || pzn == 9999146 ||
               pzn == 9999152 || pzn == 9999169 || pzn == 17717222 || pzn == 17717239 || pzn == 17717268 || pzn == 17717280 || pzn == 17717297 || pzn == 17717305 || pzn == 17717334 || pzn == 17717340)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Static, not const; each string is a complete, centered h1 element in Arial.
        /// </summary>
        public static string DAS_E_REZEPT_KONNTE_NICHT_ABGERUFEN_WERDEN = "<h1 style=\"text-align: center; font-family: Arial;\">Das E-Rezept konnte NICHT abgerufen werden.</h1>";
        public static string DAS_E_REZEPT_IST_IM_RZ_NICHT_VORHANDEN = "<h1 style=\"text-align: center; font-family: Arial;\">Das E-Rezept ist im Rechenzentrum NICHT vorhanden!</h1>";

        /// <summary>
        /// FLAG_FILE_FOR_4K_KEY begins with the text of PATTERN_4K.
        /// </summary>
        public static string FLAG_FILE_FOR_4K_KEY = "4K.cfg";
        public static string PATTERN_4K = "4K";


        /// <summary>
        /// The name starts with a dot and contains spaces and a non-ASCII character.
        /// </summary>
        public static string EREZEPT_DATENSICHERUNG_SIGNALDATEI = ".Wichtig NICHT löschen.txt";
    }
}
