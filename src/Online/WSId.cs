namespace De.BradeFen.CommonLib.Objects.Online {

    /// <summary>
    ///  mit Werten (Name, Attribute) analog zu Class XmlId
    /// </summary>
    public class WSId {

        /// <summary>
        /// Application names used as WSId.ApplicationName values.
        /// </summary>
        public const string APP_NAME_P105_FORMULAR_ID = "P105-Formular-Id";
        public const string APP_NAME_APOABGLEICH_AUFTRAGS_ID = "ApoAbgleich-Autrags-Id";

        private string applicationName;
        private string id;
        private WSMessages wsMessages;
        private bool isValid;

        /// <summary>
        /// A WSId built only from name and id starts invalid and with empty messages, never with
        /// null WsMessages.
        /// </summary>
        public WSId(string applicationName, string id) {
            this.applicationName = applicationName;
            this.id = id;
            this.isValid = false;
            this.wsMessages = new WSMessages("", "", "");
        }

        public WSId(string applicationName, string id, bool isValid, WSMessages wsMessages) {
            this.applicationName = applicationName;
            this.id = id;
            this.isValid = isValid;
            this.wsMessages = wsMessages;
        }
        
        /// <returns> true, wenn WSId-Objekt gültig ist -> heißt auch: Anmeldung war erfolgreich und New_ID ist gültig!</returns>
        public bool IsValid {
            get { return isValid; }
            set { isValid = value; }
        }

        public WSMessages WsMessages {
            get { return wsMessages; }
            set { wsMessages = value; }
        }

        /// <returns> Applikation-Name, entspräche XmlId.Name</returns>
        public string ApplicationName {
            get { return applicationName; }
            set { applicationName = value; }
        }
        
        /// <returns> ID, entspräche XmlId.Value</returns>
        public string Id {
            get { return id; }
            set { id = value; }
        }
    }
}
