/*
 * Wraps a recognition type number together with a German description, which the constructor
 * chooses once from the short constants listed here. Both values are then read-only through getNr
 * and getDescription.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    public class TypeOfRecognition
    {
        /// <summary>
        /// The constructor switch recognizes the numbers 0 to 6. StorageImage.typeOfRecognition
        /// uses the same short type.
        /// </summary>
        public const short NOCH_NICHT_ERKANNT               = 0;
        public const short ERKENNUNG_NICHT_MOEGLICH         = 1;
        public const short ERKANNT_DURCH_RZ                 = 2;
        public const short ERFASSUNG_DURCH_APO              = 3;
        public const short KORREKTUR_DURCH_APO              = 4;
        public const short BESTAETIGT_DURCH_APO             = 5;
        public const short RESET_TO_M16_ERFASSUNG           = 6;
        
        private short       nr;
        private String      description;
        
        /// <summary>
        /// The switch maps each known constant to its text. Any other number, for example 7, is
        /// still stored in nr but gets the description "unbekannt".
        /// </summary>
        public TypeOfRecognition(short nr) {
            this.nr = nr;
            
            switch (nr) {
                case NOCH_NICHT_ERKANNT: { description = "noch nicht erkannt";                 break;}
                case ERKENNUNG_NICHT_MOEGLICH: { description = "Erkennung nicht möglich";      break;}
                case ERKANNT_DURCH_RZ: { description = "Erkannt durch RZ";                     break;}
                case ERFASSUNG_DURCH_APO: { description = "Erfassung durch Apotheke";          break;}
                case KORREKTUR_DURCH_APO: { description = "Korrektur durch Apotheke";          break;}
                case BESTAETIGT_DURCH_APO: { description = "Bestätigt durch Apotheke";         break;}
                case RESET_TO_M16_ERFASSUNG: { description = "zurück zur Muster-16 Id Erfasssung";         break;}
                default:
                    description = "unbekannt";
                    break;
            }
        }

        
        public short getNr()          { return nr;   }
        public String getDescription(){ return description;  }
    }
}
