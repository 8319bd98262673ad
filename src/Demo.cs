/*
 * Defines the IKs of the demo pharmacies, the in-house demo IK, a matching IK and a trade-fair IK.
 * It also provides checks that test a single IK or a comma-separated IK list against these
 * constants.
 */
using System;


namespace De.BradeFen.CommonLib.Objects
{
    public class Demo
    {
        public const int DEMO_HAUPT_APOIK_301234561 = 301234561;
        public const int DEMO_FILIALE1_APOIK_301234562 = 301234562;
        public const int DEMO_FILIALE2_APOIK_301234563 = 301234563;
        public const int DEMO_FILIALE3_APOIK_301234564 = 301234564;
        public const int DEMO_HAUS_INTERNES_APOIK_301234569 = 301234569;

        public const int DEMO_APOABGLEICH_303100245 = 303100245;

        public const int MESSE_APOTHEKEN_IK_302404843 = 302404843;


        /// <summary>
        /// Only the main demo pharmacy and Filiale 1 match; Filiale 2, Filiale 3 and the in-house
        /// IK give false.
        /// </summary>
        public static bool isDemoAnfrageOfDemoHauptOrFiliale1Apotheke(int apoIK)
        {
            if (apoIK == DEMO_HAUPT_APOIK_301234561 || apoIK == DEMO_FILIALE1_APOIK_301234562)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Each check is a plain substring search, not a split on commas, so an entry such as
        /// "3012345610" also matches 301234561. The argument must not be null. Five constants are
        /// searched; Filiale 3 and the trade-fair IK are not among them.
        /// </summary>
        public static bool isDemoApoIKVorhanden(String kommaSeparierteApothekenListe)
        {
            if (kommaSeparierteApothekenListe.IndexOf(DEMO_HAUPT_APOIK_301234561.ToString()) >= 0) return true;
            if (kommaSeparierteApothekenListe.IndexOf(DEMO_FILIALE1_APOIK_301234562.ToString()) >= 0) return true;
            if (kommaSeparierteApothekenListe.IndexOf(DEMO_FILIALE2_APOIK_301234563.ToString()) >= 0) return true;
            if (kommaSeparierteApothekenListe.IndexOf(DEMO_HAUS_INTERNES_APOIK_301234569.ToString()) >= 0) return true;
            if (kommaSeparierteApothekenListe.IndexOf(DEMO_APOABGLEICH_303100245.ToString()) >= 0) return true;

            return false;
        }

        /// <summary>
        /// True only for exactly 302404843.
        /// </summary>
        public static bool IsMesseApothekenIK(int apoIK)
        {
            if (apoIK == MESSE_APOTHEKEN_IK_302404843)
                return true;
            else
                return false;
        }
    }
}
