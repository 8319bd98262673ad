/*
 * Turns a processing-state code into an immutable object carrying the code and its German
 * description, which the constructor computes once.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	public class RZStatus {

        /// <summary>
        /// Negative codes mark recognition problems, 0 and 1 waiting or running processing, and 2
        /// to 4 the steps of retrieval and correction by the pharmacy.
        /// </summary>
        public const short ERKENNUNG_NICHT_MOEGLICH = -3;
        public const short FEHLER_BEI_DER_ERKENNUNG = -2;
        public const short ERKENNUNG_WIEDERHOLEN = -1;
        public const short WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN = 0;
        public const short IN_VERARBEITUNG_BEI_DORDADEX_AVN = 1;
        public const short WARTET_AUF_ABRUF_DURCH_APOTHEKE = 2;
        public const short AUFTRAG_DURCH_APOTHEKE_ABGERUFEN = 3;
        public const short AUFTRAG_M16Ids_DURCH_APOTHEKE_ERFASST_KORRIGIERT = 4;
        
        /// <summary>
        /// No setters exist, so a status is changed by constructing a new RZStatus rather than by
        /// editing one.
        /// </summary>
        private short nr;
        private String description;

        /// <summary>
        /// Any code outside -3 to 4, for example 7, is kept as given while its description becomes
        /// "unbekannt", so getNr can return a value that none of the constants names.
        /// </summary>
        public RZStatus(short nr) {
            this.nr = nr;
            switch (nr) {
                case ERKENNUNG_NICHT_MOEGLICH: this.description = "Erkennung nicht möglich"; break;
                case FEHLER_BEI_DER_ERKENNUNG: this.description = "Fehler bei der Erkennung"; break;
                case ERKENNUNG_WIEDERHOLEN: this.description = "Erkennung wiederholen"; break;
                case WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN: this.description = "wartet auf Verarbeitung bei DORDADEX/AVN"; break;
                case IN_VERARBEITUNG_BEI_DORDADEX_AVN: this.description = "in Verarbeitung bei DORDADEX/AVN"; break;
                case WARTET_AUF_ABRUF_DURCH_APOTHEKE: this.description = "wartet auf Abruf durch Apotheke"; break;
                case AUFTRAG_DURCH_APOTHEKE_ABGERUFEN: this.description = "Auftrag durch Apotheke abgerufen"; break;
                case AUFTRAG_M16Ids_DURCH_APOTHEKE_ERFASST_KORRIGIERT: this.description = "Auftrag/Muster-16 Id`s durch Apotheke erfasst/korrigiert"; break;
                default: this.description = "unbekannt"; break;
            }
        }

        public short getNr() {
            return nr;
        }

        public String getDescription() {
            return description;
        }
    }
}
