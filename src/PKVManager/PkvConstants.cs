/*
 * Holds the shared texts, limits, enums and lookup helpers for the PKV classes, which import them
 * with using static. The enums give the integers that orders and customers store, and the AsText
 * methods turn those integers back into German display text. For values outside an enum these
 * methods fall back to an empty string or a fixed unknown text. InitialisiereXPO sets the default
 * XPO data layer behind the queries that go through XpoDefault.Session.
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    /// <summary>
    /// Clase which contains contants for PKV resources.
    /// </summary>
    public static class PkvConstants
    {
        public const string TEXT_BITTE_KORRIGIEREN = "Bitte anpassen/korrigieren.";

        public const string TEXT_VORMUND = "Vormund";
        public const string TEXT_VORMUNDS = "Vormunds";
        public const string TEXT_VOLLJAEHRIG_MUENDIG = "Volljährig und voll geschäftsfähig";
        public const string TEXT_ERZIEHUNGSBERECHTIGTEN = "Erziehungsberechtigten";
        public const string TEXT_ERZIEHUNGSBERECHTIGTE = "Erziehungsberechtigte(r)";
        public const string TEXT_MINDERJAEHRIG_HAT_ERZIEHUNGSBERECHTIGTEN = "Minderjährig - hat Erziehungsberechtigten";
        public const string TEXT_UNBEKANNTE_FUERSORGEART = "unbekannte Fürsorgeart: ";

        public const string UNBEKANNTER_AUFTRAGSSTATUS = "unbekannter Auftragsstatus";
        public const string FRAU = "Frau";
        public const string HERR = "Herr";
        public const string HERRN = "Herrn";
        public const string JPG = ".JPG";
        public const string JPEG = ".JPEG";
        public const string PKV_PREFIX = "PKV";
        public const string FRONT = "FRONT";
        public const string BACK = "BACK";
        public const string FULL = "FULL";
        public const string ZOOM = "ZOOM";
        public const string ORIGINAL = "Originalgröße";
        public const string GANZE_SEITE = "ganze Seite";
        public const string VORDERSEITE = "Vorderseite";
        public const string RUECKSEITE = "Rückseite";

        public const int PKV_JPG_QUALITY_100 = 100;

        /// <summary>
        /// Lower and upper bounds for a customer's Anteil; nothing in this class checks them.
        /// </summary>
        public const int MIN_ANTEIL = 30;
        public const int MAX_ANTEIL = 90;

        public const int MIN_YEAR_DATENSCHUTZ_EINWILLIGUNG = 2019;

        public readonly static DateTime MIN_GEBOREN_AM = new DateTime(1900, 1, 1);
        /// <summary>
        /// Taken from DateTime.Now once, when the class is first initialized, so in a long-running
        /// process this bound stays at that moment and does not move forward.
        /// </summary>
        public readonly static DateTime MAX_GEBOREN_AM = DateTime.Now;

        /// <summary>
        /// IsPkvAuftragWithBtmPZNs checks orders against this list, and a listed PZN makes the
        /// 7-day limit apply instead of 90 days. It is a mutable List, so entries added at run time
        /// take effect in later checks.
        /// </summary>
        public static readonly List<long> ListOfBtmPzns = new List<long>()
        {
            2567001,
            2040297,
            682778,
            2258004,
            12587826
        };

        /// <summary>
        /// These are plain static fields, not constants, so they can be changed at run time.
        /// </summary>
        public static string APO_NAME = "PKV-Demo-Apotheke";
        public static string APO_INHABER = "Anton Mustermann";
        public static string APO_STRASSE_HAUSNR = "Sonnenweg 10";
        public static string APO_ORT = "Berlin";
        /// <summary>
        /// Built once during class initialization from APO_ORT, which is declared above it;
        /// changing APO_ORT later does not update this value.
        /// </summary>
        public static string APO_PLZ_ORT = "10000 " + APO_ORT;

        /// <summary>
        /// Values start at 1, so the default int 0 matches no salutation and AnredeAsText returns
        /// an empty string for it.
        /// </summary>
        public enum Anrede
        {
            FRAU = 1,
            HERR = 2,
            LEER = 3
        }

        /// <summary>
        /// HasFuersorge counts every value other than VOLLJAEHRIG as needing a guardian, including
        /// values outside this enum.
        /// </summary>
        public enum Fuersorge
        {
            VOLLJAEHRIG = 0,
            MINDERJAEHRIG_BZW_ERZIEHUNGSBERECHTIGTER_ERFORDERLICH = 1,
            VORMUND = 2
        }

        public enum KaskadierendeAbrechnung
        {
            NEIN = 0,
            JA = 1
        }

        public enum TypeOfAbrechnung
        {
            DIREKT = 0,
            PATIENT = 1
        }

        /// <summary>
        /// pushAuftragsStatus advances 3, 4 and 5 by adding 1, so these values must stay
        /// consecutive in this order.
        /// </summary>
        public enum AuftragsStatus
        {
            ZU_SENDEN = 1,
            AM_SENDEN = 2,
            GESENDET = 3,
            AUFTRAGSEINGANG_BEI_DORDADEX_AVN = 4,
            IN_BEARBEITUNG_BEI_DORDADEX_AVN = 5,
            WARTE_AUF_PKV_ZAHLUNG = 6,
            ABGESCHLOSSEN_PKV_VOLLZAHLUNG = 7,
            PKV_TEILZAHLUNG = 8,
            RECHNUNG_AN_VERSICHERTEN_GESTELLT = 9,
            ABGESCHLOSSEN_ZAHLUNG_DURCH_VERSICHERTEN = 10,
            STORNIERT = 11
        }

        public enum Mandant
        {
            AVN = 0,
            DORDADEX = 1
        }

        public enum ViewingMode
        {
            ZOOM = 0,
            FULL = 1
        }

        public static void InitialisiereXPO()
        {
            // Sets the process-wide default data layer; AutoCreateOption.None keeps XPO from
            // creating or altering tables, so the schema must already match the persistent
            // classes. Call this before any query through XpoDefault.Session.
            DevExpress.Xpo.XpoDefault.DataLayer = DevExpress.Xpo.XpoDefault.GetDataLayer("packet size=4096;user id=sa;data source=localhost\\APOCDNEXTGEN;persist security info=True;initial catalog=PKVTest;password=<password>", DevExpress.Xpo.DB.AutoCreateOption.None);
        }

        /// <summary>
        /// Turn a numeric constant about the title in text.
        /// </summary>
        /// <param name="indexOfAnrede">Numeric constant to indicate the title.</param>
        /// <returns>Title in text.</returns>
        public static string AnredeAsText(int indexOfAnrede)
        {
            // LEER and any unknown index fall through to the empty string.
            switch (indexOfAnrede)
            {
                case (int)Anrede.FRAU:
                    return FRAU;
                case (int)Anrede.HERR:
                    return HERR;
            }

            return "";
        }

        /// <summary>
        /// Turn a numeric constant about the title in text.
        /// </summary>
        /// <param name="indexOfAnrede">Numeric constant to indicate the title.</param>
        /// <returns>Title in text.</returns>
        public static string AnredeAsTextExtended(int indexOfAnrede)
        {
            // Same as AnredeAsText except that HERR gives HERRN, the inflected form.
            switch (indexOfAnrede)
            {
                case (int)Anrede.FRAU:
                    return FRAU;
                case (int)Anrede.HERR:
                    return HERRN;
            }

            return "";
        }

        /// <summary>
        /// Turn a numeric constant of the order status in text.
        /// </summary>
        /// <param name="indexOfAuftragsStatus">Numeric constant to indicate the status of order.</param>
        /// <returns>Status of order in text.</returns>
        public static string AuftragsStatusAsText(int indexOfAuftragsStatus)
        {
            switch (indexOfAuftragsStatus)
            {
                case (int)AuftragsStatus.ZU_SENDEN:
                    return "Nur gespeichert - zu senden";
                case (int)AuftragsStatus.AM_SENDEN:
                    return "Am senden";
                case (int)AuftragsStatus.GESENDET:
                    return "Gesendet";
                case (int)AuftragsStatus.AUFTRAGSEINGANG_BEI_DORDADEX_AVN:
                    return "Auftragseingang bei DORDADEX/AVN";
                case (int)AuftragsStatus.IN_BEARBEITUNG_BEI_DORDADEX_AVN:
                    return "In Bearbeitung bei DORDADEX/AVN";
                case (int)AuftragsStatus.WARTE_AUF_PKV_ZAHLUNG:
                    return "Wartet auf Zahlung der PKV";
                case (int)AuftragsStatus.ABGESCHLOSSEN_PKV_VOLLZAHLUNG:
                    return "Abgeschlossen PKV hat gezahlt";
                case (int)AuftragsStatus.PKV_TEILZAHLUNG:
                    return "PKV hat teilweise gezahlt";
                case (int)AuftragsStatus.RECHNUNG_AN_VERSICHERTEN_GESTELLT:
                    return "Rechnung an Versicherten gestellt";
                case (int)AuftragsStatus.ABGESCHLOSSEN_ZAHLUNG_DURCH_VERSICHERTEN:
                    return "Abgeschlossen Versicherter hat gezahlt";
                case (int)AuftragsStatus.STORNIERT:
                    return "Storniert";
            }

            // Unknown indices, including 0, return UNBEKANNTER_AUFTRAGSSTATUS instead of throwing.
            return UNBEKANNTER_AUFTRAGSSTATUS;
        }

        /// <summary>
        /// Example: 1 and 2 return true, and so would 7, since only 0 counts as no guardian.
        /// </summary>
        public static bool HasFuersorge(int typeOfFuersorge)
        {
            return typeOfFuersorge != (int)Fuersorge.VOLLJAEHRIG;
        }

        /// <summary>
        /// Turn a numeric constant of the guardianship type in text.
        /// </summary>
        /// <param name="indexOfFuersorge">Numeric constant to indicate the type of guardianship.</param>
        /// <returns>Type of guardianship in text.</returns>
        public static string FuersorgeAsText(int indexOfFuersorge)
        {
            switch (indexOfFuersorge)
            {
                case (int)Fuersorge.VOLLJAEHRIG:
                    return TEXT_VOLLJAEHRIG_MUENDIG;
                case (int)Fuersorge.MINDERJAEHRIG_BZW_ERZIEHUNGSBERECHTIGTER_ERFORDERLICH:
                    return TEXT_MINDERJAEHRIG_HAT_ERZIEHUNGSBERECHTIGTEN;
                case (int)Fuersorge.VORMUND:
                    return TEXT_VORMUND;
                default:
                    // Unknown values have the index appended, so 5 gives "unbekannte Fürsorgeart:
                    // 5".
                    return TEXT_UNBEKANNTE_FUERSORGEART + indexOfFuersorge.ToString();
            }
        }

        /// <summary>
        /// Works on stored salutation text rather than an index: HERR and HERRN both give HERRN,
        /// FRAU stays FRAU, and anything else, including null, gives an empty string.
        /// </summary>
        public static string ConvertAnredeForBrief(string anrede)
        {
            switch (anrede)
            {
                case PkvConstants.FRAU:
                    return PkvConstants.FRAU;
                case PkvConstants.HERR:
                    return PkvConstants.HERRN;
                case PkvConstants.HERRN:
                    return PkvConstants.HERRN;
            }

            return "";
        }
    }
}
