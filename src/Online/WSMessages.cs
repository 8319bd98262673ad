using System;

namespace De.BradeFen.CommonLib.Objects.Online {
    /// <summary>
    /// Diese Klasse existiert NUR, um bei der WS-Kommunikation in Fehlersituationen
    /// alle Message-Attribut-Infos (siehe XmlMessages im KM_Home) zu bekommen.
    /// </summary>
    public class WSMessages {
        // ABORT-Message: aller gravierender Fehler -> bricht Abarbeitung sofort ab.

        private string abortMessage;
        // USER-Message -> Fehler, das dem Benutzer handfest mitgeteilt werden muss, Bsp: 'Zur Einsendung wurde bei der zugehörigen TA keine P105 Datei gefunden'
        private string userMessage;
        // PROCESS-Message -> Fehler im Abarbeitungsprozess, der aber abgefangen werden kann, Bsp: 'Prozessvariable ist null'
        private string processMessage;

        public WSMessages(string abortMessage, string userMessage, string processMessage) {
            this.abortMessage = abortMessage;
            this.userMessage = userMessage;
            this.processMessage = processMessage;
        }

        /// <summary>
        /// Each message may be null or empty; getCurrentMessage treats both as absent.
        /// </summary>
        public string ProcessMessage {
            get { return processMessage; }
            set { processMessage = value; }
        }

        public string UserMessage {
            get { return userMessage; }
            set { userMessage = value; }
        }

        public string AbortMessage {
            get { return abortMessage; }
            set { abortMessage = value; }
        }

        /// <summary>
        /// Returns the first non-empty message in the order user, abort, process, so a user message
        /// hides an abort message; returns an empty string, never null, when none is set.
        /// </summary>
        public string getCurrentMessage() {
            if (userMessage != null && !userMessage.Equals("")) {
                return userMessage;
            } else if (abortMessage != null && !abortMessage.Equals("")) {
                return abortMessage;
            } else if (processMessage != null && !processMessage.Equals("")) {
                return processMessage;
            }
            return "";
        }
    }
}
