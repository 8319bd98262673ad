/*
 * Defines the result states of a position comparison as an enum and turns a raw integer state into
 * German display text. GetStatusText takes an int rather than the enum, so callers can pass stored
 * values directly, including values the enum does not define.
 */
namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    public class Position
    {
        public enum Status {
            ABGLEICH_UNDEFINIERT            = -1,
            ABGLEICH_ERFOLGREICH            = 0,
            ABGLEICH_NICHT_RELEVANT         = 1,
            ABGLEICH_NEGATIV                = 2,
            ABGLEICH_NICHT_MOEGLICH_NACHERFASSUNG = 3,
            ABGLEICH_NICHT_MOEGLICH_SONSTIGES = 4,
            ABGLEICH_NICHT_MOEGLICH_ARZT_ZEILE_LEER = 5,
            ABGLEICH_NICHT_MOEGLICH_HILFSMITTEL = 6
            
        }

        /// <summary>
        /// Each case casts an enum member to int for the comparison. Any other value falls to the
        /// default instead of throwing; for example, 9 yields "Statuswert: 9 unbekannt".
        /// </summary>
        public static string GetStatusText(int stateOfPosValue) {
            switch (stateOfPosValue) {
            case (int)Status.ABGLEICH_UNDEFINIERT : return "undefiniert";
            case (int)Status.ABGLEICH_ERFOLGREICH : return "erfolgreich abgeglichen";
            case (int)Status.ABGLEICH_NICHT_RELEVANT : return "nicht relevant";
            case (int)Status.ABGLEICH_NEGATIV : return "abgleich NEGATIV";
            case (int)Status.ABGLEICH_NICHT_MOEGLICH_NACHERFASSUNG : return "abgleich nicht möglich, da Nacherfassung notwendig";
            case (int)Status.ABGLEICH_NICHT_MOEGLICH_SONSTIGES : return "abgleich nicht möglich, da sonstiges";
            case (int)Status.ABGLEICH_NICHT_MOEGLICH_ARZT_ZEILE_LEER : return "abgleich nicht möglich, da Arztzeile LEER";
            case (int)Status.ABGLEICH_NICHT_MOEGLICH_HILFSMITTEL: return "abgleich nicht möglich, da Hilfsmittel";
            default:
                return "Statuswert: " + stateOfPosValue + " unbekannt";
            }
        }
    }
}
