/*
 * Ranks how a PZN or product name was matched and turns the stored integer level into German
 * display text.
 */
namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	public class Qualitaet {
        /// <summary>
        /// Values are spread in thousands, from 10000 for a direct PZN match down to 0 for no
        /// match.
        /// </summary>
        public enum Level {
            PZN_UEBEREINSTUMMUNG = 10000,
            ARTIKELNAME_UEBEREINSTIMMUNG = 5000,
            PZN_UND_ARTIKELNAME_SUBSTITUTION = 4000,
            PZN_MIT_SUBSTITUTION = 3000,
            ARTIKELNAME_MIT_SUBSTITUTION = 2000,
            KEINE_UEBEREINSTIMMUNG = 0
        };

        /// <summary>
        /// Maps only the six exact Level values; any other number, such as 2500 lying between two
        /// levels, yields "unbekannt" instead of an error.
        /// </summary>
        public static string getQualitaetAsString(int qualitaet) {
            switch (qualitaet) {
                case (int)Level.PZN_UEBEREINSTUMMUNG: return "PZN Übereinstimmung";
                case (int)Level.ARTIKELNAME_UEBEREINSTIMMUNG: return "Produktname Übereinstimmung";
                case (int)Level.PZN_UND_ARTIKELNAME_SUBSTITUTION: return "PZN u. Produktnamen Subsitution";
                case (int)Level.PZN_MIT_SUBSTITUTION: return "PZN mit Subsitution";
                case (int)Level.ARTIKELNAME_MIT_SUBSTITUTION: return "Produktnamen mit Subsitution";
                case (int)Level.KEINE_UEBEREINSTIMMUNG: return "Keine Übereinstimmungen";
                default: return "unbekannt";
            }
        }
    }
}
