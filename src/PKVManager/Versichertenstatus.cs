
/*
 * Turns an integer status code into German display text, with a percentage added for code 1.
 */
namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    public class Versichertenstatus
    {
        /// <summary>
        /// Ends with a space so the percentage can be appended directly.
        /// </summary>
        public const string BEIHILFEBERECHTIGT_MIT_PKV_ANTEIL = "Beihilfeberechtigt mit PKV Anteil von ";
        public const string VOLLVERSICHERT = "Vollversichert";
        public const string VOLLVERSICHERT_MIT_SELBSTBETEILIGUNG = "Vollversichert mit Selbstbeteiligung";
        public const string VOLLVERSICHERT_OHNE_SELBSTBETEILIGUNG = "Vollversichert ohne Selbstbeteiligung";
        public const string UNBEKANNTER_VERSICHERTENSTATUS = "unbekannter Versichertenstatus";

        public enum Status
        {
            /// <summary>
            /// Codes start at 1, so 0, the value of an unset int, falls to the default text.
            /// </summary>
            BEIHILFEBERECHTIGT_MIT_PKV_ANTEIL_IN_PROZENT = 1, VOLLVERSICHERT = 2, VOLLVERSICHERT_MIT_SELBSTBETEILIGUNG = 3,
            VOLLVERSICHERT_OHNE_SELBSTBETEILIGUNG = 4
        };


        public static string VersichertenStatusAsText(int indexOfVersichertenStatus)
        {
            // Passes 0 as the percentage, so code 1 reads "...Anteil von 0 %" through this
            // overload.
            return VersichertenStatusAsText(indexOfVersichertenStatus,0);
        }

        public static string VersichertenStatusAsText(int indexOfVersichertenStatus,int anteilInProzent)
        {
            switch (indexOfVersichertenStatus)
            {
                case (int)Status.BEIHILFEBERECHTIGT_MIT_PKV_ANTEIL_IN_PROZENT:
                    // E.g. code 1 with 50 gives "Beihilfeberechtigt mit PKV Anteil von 50 %".
                    return BEIHILFEBERECHTIGT_MIT_PKV_ANTEIL + anteilInProzent.ToString() + " %";
                case (int)Status.VOLLVERSICHERT:
                    return VOLLVERSICHERT;
                case (int)Status.VOLLVERSICHERT_MIT_SELBSTBETEILIGUNG:
                    return VOLLVERSICHERT_MIT_SELBSTBETEILIGUNG;
                case (int)Status.VOLLVERSICHERT_OHNE_SELBSTBETEILIGUNG:
                    return VOLLVERSICHERT_OHNE_SELBSTBETEILIGUNG;
                // Any other code, including 0 and negatives, gives the unknown-status text.
                default:
                    return UNBEKANNTER_VERSICHERTENSTATUS;
            }
        }
    }

    
}
