using System;
namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    /// <summary>
    /// Stati, den die Rezepte (Images) von ApoAbgleich bzw. DORDADEX haben.
    /// </summary>
    public class LocalStatus
    {
        // Rezept hat Muster-16 mit ganz gedruckter 16 und Avoxa hat eindeutigen Treffer in FiveRX
        // dieser Zustand kann nur von der DORDADEX gesetzt werden
        /// <summary>
        /// Muster-16 mit ganz gedruckter 16 erkannt und Avoxa hat eindeutigen Treffer in FiveRx - wird von DORDADEX gesetzt.
        /// </summary>
        public const Int16 ZU_SENDEN = 0;

        /// <summary>
        /// Muster-16 mit ganz gedruckter 16 erkannt und Avoxa hat eindeutigen Treffer in FiveRx - wird nach Update von DORDADEX gesetzt.
        /// </summary>
        public const Int16 WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN = 1;

        /// <summary>
        /// Muster-16 wird von DORDADEX/AVN bearbeitet ...   kann nur von DORDADEX/AVN gesetzt werden  ...  
        /// (1) entweder in der Bearbeitung von FiveRx-Daten 
        /// (2) oder bei nicht ganz gedruckter 16 oder nicht eindeutigem Treffer bzw. raten ist nicht ausreichend.
        /// </summary>
        public const Int16 IN_VERARBEITUNG_BEI_DORDADEX_AVN = 2;

        /// <summary>
        /// Muster-16 ist bearbeitet (gedruckte 16 + FiveRx / oder keine 16 / usw.) - nur DORDADEX/AVN darf setzen.
        /// </summary>
        public const Int16 BEREIT_ZUR_PRUEFUNG = 3;

        /// <summary>
        /// Muster-16 wird bei ApoMan in Prüfung durch user_apoabgleich (Benutzer) bearbeitet. 
        /// Wenn Benutzer abbricht, dann wieder ganz zurücksetzen, ebenfalls wieder zurücksetzen ist notwendig, 
        /// wenn Programm beendet wird (via shutdownHook).
        /// Wird von ApoDBMgr gesetzt!
        /// </summary>
        public const Int16 IN_PRUEFUNG = 4;

        /// <summary>
        /// Nicht alle Muster-16 sind komplett geprueft ...
        /// 
        /// Wird von ApoDBMgr gesetzt!
        /// </summary>
        public const Int16 TEILWEISE_GEPRUEFT = 5;

        /// <summary>
        /// Alle Muster-16 einer Gruppe sind geprueft. 
        /// Folgende Werte sind jetzt im Muster-16 gesetzt:
        /// - rezeptValidierungsergebnis
        /// - rezeptBasisTestErgebnis
        /// - rezeptAbgabeDatum
        /// - tarifVerarbeitungsergebnis
        /// - taxe
        /// - taxeVoll
        /// - sonstigeKosten
        /// - userComment
        /// - 16-TB-Geprueft-Von
        /// </summary>
        public const Int16 MUSTER16IDS_AKTUALISIERT = 6;

        /// <summary>
        /// Muster-16 ist geprüft - ganz feddig.
        /// </summary>
        public const Int16 PRUEFUNG_ABGESCHLOSSEN = 999;

        private Int16 nr;
        private string description;

        public LocalStatus(Int16 nr)
        {
            this.nr = nr;
            // Any number without its own case, for example 7, gets the description "unbekannt"
            // while still keeping that number.
            switch (nr)
            {
                case ZU_SENDEN:
                    description = "zu senden";
                    break;
                case WARTET_AUF_VERARBEITUNG_BEI_DORDADEX_AVN:
                    description = "wartet auf Verarbeitung bei DORDADEX/AVN";
                    break;
                case IN_VERARBEITUNG_BEI_DORDADEX_AVN:
                    description = "in Verarbeitung bei DORDADEX/AVN";
                    break;
                case BEREIT_ZUR_PRUEFUNG:
                    description = "bereit zur Prüfung";
                    break;
                case IN_PRUEFUNG:
                    description = "in Prüfung";
                    break;
                case TEILWEISE_GEPRUEFT:
                    description = "teilweise geprüft";
                    break;
                case MUSTER16IDS_AKTUALISIERT:
                    description = "Muster-16-Ids aktualisiert";
                    break;
                case PRUEFUNG_ABGESCHLOSSEN:
                    description = "Prüfung abgeschlossen";
                    break;
                default:
                    description = "unbekannt";
                    break;
            }
        }

        public Int16 getNr()
        {
            return this.nr;
        }

        public string getDescription()
        {
            return this.description;
        }
    }
}
