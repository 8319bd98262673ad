/*
 * Carries one notification setup for an apoIK: whether it is active, the main and optional e-mail
 * recipients, the interval in days and which events trigger a notice. It is a plain property bag
 * with no logic beyond ToString.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ApoRadar.DTOs {
    public class NotifyConfigData {

        public int apoIK { get; set; }
        public string aponame { get; set; }
        public bool isActivated { get; set; }
        public string eMailAdresse { get; set; }
        /// <summary>
        /// The constructor does not initialize this list, so it stays null until a caller assigns
        /// one.
        /// </summary>
        public List<string> optionaleEMailAdressen { get; set; }
        public int notifyIntervallInDays { get; set; }
        public bool isNotifyOnChangeOfValue { get; set; }
        public bool isNotifyForRuecklaeufer { get; set; }
        public bool isNotifyForHashcodeRezepteOhneZusatzdaten { get; set; }

        public NotifyConfigData() {
        }

        public override string ToString() {
            return "NotifyConfigData [apoIK=" + apoIK + ", aponame=" + aponame + ", isActivated=" + isActivated
                + ", eMailAdresse=" + eMailAdresse + ", optionaleEMailAdressen=" + optionaleEMailAdressen
                + ", notifyIntervallInDays=" + notifyIntervallInDays + ", isNotifyOnChangeOfValue=" + isNotifyOnChangeOfValue
                + ", isNotifyForRuecklaeufer=" + isNotifyForRuecklaeufer
                + ", isNotifyForHashcodeRezepteOhneZusatzdaten=" + isNotifyForHashcodeRezepteOhneZusatzdaten + "]";
        }
    }
}
