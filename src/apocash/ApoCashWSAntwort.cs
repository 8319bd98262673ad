/*
 * Holds the result of one web-service exchange: its direction, whether it succeeded, an info text,
 * a date string and lists of accounts, overview data, payment operations and fee-free advances.
 * The constructor fixes the direction by setting isSendData to the inverse of isReceiveData, so
 * exactly one of them is true, and neither has a setter. Success starts as false and has to be set
 * by the caller. All four lists stay null until a setter assigns them, so readers must check for
 * null.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    public class ApoCashWSAntwort
    { 
        private bool isReceiveData; // false = SendDatenAntwort
        private bool isSendData;
        private bool isErfolgreich;
        /// <summary>
        /// Starts as an empty string, but the setter also accepts null; InfoTextIsEmpty treats both
        /// the same.
        /// </summary>
        private string infoText = "";
        private string dateNowDDpMMpYYYYausRZ;
        private List<Kontoverbindung> listOfKontoverbindungen;
        private List<UebersichtsdatenV2> listOfUebersichtsdatenV2;
        private List<Zahlungsvorgang> listOfZahlungsvorgaenge;
        private List<GebuehrenfreierAbschlag> listOfGebuehrenfreieAbschlaege;

        public string DateNowDDpMMpYYYYausRZ
        {
            get { return dateNowDDpMMpYYYYausRZ; }
            set { dateNowDDpMMpYYYYausRZ = value; }
        }
        public List<Zahlungsvorgang> ListOfZahlungsvorgaenge
        {
            get { return listOfZahlungsvorgaenge; }
            set { listOfZahlungsvorgaenge = value; }
        }
        public List<UebersichtsdatenV2> ListOfUebersichtsdatenV2
        {
            get { return listOfUebersichtsdatenV2; }
            set { listOfUebersichtsdatenV2 = value; }
        }
        public List<Kontoverbindung> ListOfKontoverbindungen
        {
            get { return listOfKontoverbindungen; }
            set { listOfKontoverbindungen = value; }
        }
        public List<GebuehrenfreierAbschlag> ListOfGebuehrenfreieAbschlaege
        {
            get { return listOfGebuehrenfreieAbschlaege; }
            set { listOfGebuehrenfreieAbschlaege = value; }
        }
        public string InfoText
        {
            get { return infoText; }
            set { infoText = value; }
        }

        /// <summary>
        /// Pass true for an answer that carries received data and false for a send answer.
        /// </summary>
        public ApoCashWSAntwort(bool isReceiveData)
        {
            this.isReceiveData = isReceiveData;
            this.isSendData = !isReceiveData;
            this.isErfolgreich = false;
        }

        public bool IsErfolgreich
        {
            get { return isErfolgreich; }
            set { isErfolgreich = value; }
        }
        public bool IsReceiveData
        {
            get { return isReceiveData; }
        }
        public bool IsSendData
        {
            get { return isSendData; }
        }

        /// <summary>
        /// True for null or a zero-length string; a text made only of spaces counts as not empty.
        /// </summary>
        public bool InfoTextIsEmpty()
        {
            return infoText == null || infoText.Length == 0;
        }
    }
}
