/*
 * Maps an accounting-type code, passed as a string of digits, to German text at three levels of
 * detail and one combination. getShortBeschreibung and getBeschreibung share one grouping of codes
 * into §300, §302 and §105 and differ only in wording. getDetailBeschreibung names each single
 * code, and getGesamtBeschreibung joins a grouped text with a detail text. The first three return
 * an empty string for null or whitespace-only input and parse anything else with Convert.ToInt32,
 * so non-numeric text throws a FormatException and values outside the int range throw an
 * OverflowException.
 */
using System;

namespace De.BradeFen.CommonLib.Objects
{
    public class AbrechnungsArt
    {

        //
        // gibt eine Kurzbeschreibung der Abrechnungsart zurück
        //
        public static String getShortBeschreibung(String abrechnungsArt)
        {

            // Without this check Convert.ToInt32 would turn null into 0 and report §300, while
            // blank text would throw.
            if (abrechnungsArt == null)
            {
                return "";
            }

            if (abrechnungsArt.Trim().Equals(""))
            {
                return "";
            }
            
            // The string is parsed untrimmed, because the parse itself accepts leading and
            // trailing spaces, so " 7 " yields 7.
            int art = Convert.ToInt32(abrechnungsArt);

            // The groups are tested in this order and each code belongs to at most one of them;
            // codes in none, such as 12, 14, 16, 17, 41 to 49 or any negative value, reach the
            // fallback.
            if (art == 0 || art == 1 || art == 3 || art == 4 || art == 7 ||
                art == 8 || art == 10 || art == 11 || art == 13 || art == 15 ||
                art == 18 || art == 19 || art == 20 || art == 21 || art == 50 ||
                art == 70 || art == 71 || art == 72
                )
            {
                return "§300";
            }

            // 31 lies inside 22 to 40 but is excluded here so that it falls through to the §105
            // test, for example 30 gives §302 and 31 gives §105.
            if (art == 2 || art == 5 || art == 9 ||
                (art >= 22 && art <= 40 && art != 31)

                )
            {
                return "§302";
            }

            if (art == 6 || art == 31)
            {
                return "§105";

            }


            return "unbek.";

        }

        //
        // gibt eine Beschriebung der Abrechnungsart zurück
        //
        public static String getBeschreibung(String abrechnungsArt)
        {

            if (abrechnungsArt == null)
            {
                return "";
            }

            if (abrechnungsArt.Trim().Equals(""))
            {
                return "";
            }
            
            int art = Convert.ToInt32(abrechnungsArt);

            if (art == 0 || art == 1 || art == 3 || art == 4 || art == 7 ||
                art == 8 || art == 10 || art == 11 || art == 13 || art == 15 ||
                art == 18 || art == 19 || art == 20 || art == 21 || art == 50 ||
                art == 70 || art == 71 || art == 72
                )
            {
                return "nach §300 abgerechnet";
            }

            if (art == 2 || art == 5 || art == 9 ||
                (art >= 22 && art <= 40 && art != 31)
                )
            {
                return "nach §302 abgerechnet";
            }

            if (art == 6 || art == 31)
            {
                return "nach §105 abgerechnet";
            }

            // The raw argument is echoed, so "099" yields "unbekannte Abrechnungsart: 099" here,
            // while getDetailBeschreibung appends the parsed value and yields "unbekannte
            // Abrechnungsart: 99".
            return "unbekannte Abrechnungsart: " + abrechnungsArt;

        }

        /// <summary>
        /// Names each code on its own, independently of the grouping above: code 2 and codes 41 to
        /// 49 get a text here although 2 is grouped under §302 and 41 to 49 under no group, and 12,
        /// 14, 16 and 17 have detail texts but fall into the unknown group.
        /// </summary>
        public static String getDetailBeschreibung(String abrechnungsArt)
        {
            if (abrechnungsArt == null)
            {
                return "";
            }

            if (abrechnungsArt.Trim().Equals(""))
            {
                return "";
            }

            int art = Convert.ToInt32(abrechnungsArt);

            if (art == 0) return "Heimversorgung";
            if (art == 1) return "Arzneimittel";
            if (art == 2) return "z. Z. nicht belegt";
            if (art == 3) return "Hilfsmittel";
            if (art == 4) return "Krankenhaus";
            if (art == 5) return "Sonder-HM-Berlin";
            if (art == 6) return "Pflegehilfsmittel";
            if (art == 7) return "Krankenhaus Blutkonserven";
            if (art == 8) return "Krankenhäuser Integrierte Versorgung";
            if (art == 9) return "HM-Abrechnung §302 für Apotheken";
            if (art == 10) return "Versandapotheken";
            if (art == 11) return "Blutspendezentren";
            if (art == 12) return "BVG Bundesknappschaft NRW";
            if (art == 13) return "Blutzuckermessung der Barmer";
            if (art == 14) return "Versandapotheke Hilfsmittel";
            if (art == 15) return "Blister Rezepte";
            if (art == 16) return "Abrechnung 7x4 Pharma";
            if (art == 17) return "Diabetesfußrezepte";
            if (art == 18) return "KrHs Blutgerinnungspräparate";
            if (art == 19) return "enterale Ernährung";
            if (art == 20) return "Sanitätshaus §300";
            if (art == 21) return "Sanitätshaus PC";

            if (art == 22) return "Sanitätshaus §302";
            if (art == 23) return "Sanitätshaus §302 Skonto";
            if (art == 24) return "Sanitätshaus §302 Rollator";
            if (art == 25) return "Sanitätshaus §302 Prolene Netz";
            if (art == 26) return "Sanitätshaus §302 Inkontinenz";
            if (art == 27) return "Sanitätshaus §300 nach §302 ab";
            if (art == 28) return "Sanitätshaus §302 Ernährung";
            if (art == 29) return "Pflegehilfsmittel §302";
            if (art == 30) return "Sanitätshaus BVG";
            if (art == 31) return "Sanitätshaus Pflege";
            if (art == 32) return "HM Versorgungspausch. BVG §302";
            if (art == 33) return "HM Versorgungspausch. MFR §302";
            if (art == 34) return "HM ohne Versorgungsp. BVG §302";
            if (art == 35) return "HM ohne Versorgungsp. MFR §302";
            if (art == 36) return "HM §302 Selektivverträge Apo";
            if (art == 37) return "Hilfsmittel §302";
            if (art == 38) return "HM §302 sonstige Verträge";
            if (art == 39) return "Blutkons. u. Konzentr. AOK Hes";
            if (art == 40) return "Sonderabrechnung §302 manuell";
            if (art == 41) return "z. Z. nicht belegt";
            if (art == 42) return "z. Z. nicht belegt";
            if (art == 43) return "z. Z. nicht belegt";
            if (art == 44) return "z. Z. nicht belegt";
            if (art == 45) return "z. Z. nicht belegt";
            if (art == 46) return "z. Z. nicht belegt";
            if (art == 47) return "z. Z. nicht belegt";
            if (art == 48) return "z. Z. nicht belegt";
            if (art == 49) return "z. Z. nicht belegt";
            if (art == 50) return "Sonderabrechnung §300 manuell";
            if (art == 70) return "Apokorrektur+ Zuzahlung";
            if (art == 71) return "Apokorrektur+ Tax";
            if (art == 72) return "ApoKorrektur Brief an Kasse";

            // Reached for codes 51 to 69, codes above 72 and negative values, since 0 to 50 and 70
            // to 72 are all listed.
            return "unbekannte Abrechnungsart: " + art.ToString();

        }

        /// <summary>
        /// For example "31" gives "nach §105 abgerechnet - Sanitätshaus Pflege", and null or blank
        /// input gives " - " because both parts are empty. The input is parsed twice, so invalid
        /// text throws in getBeschreibung before the detail part runs.
        /// </summary>
        public static String getGesamtBeschreibung(String abrechnungsArt)
        {
            return getBeschreibung(abrechnungsArt) + " - " + getDetailBeschreibung(abrechnungsArt);
        }
    }
}
