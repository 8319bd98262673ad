using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.Mitteilungssystem
{
    /// <summary>
    /// Eine Mitteilung, wie sie der Online-Service als XML liefert; Nachricht(Mitteilung) legt
    /// daraus die Nachricht in MISC..Nachrichten an. apoIK 0 heißt: für alle Apotheken.
    /// </summary>
    [XmlRoot("Mitteilung")]
    public class Mitteilung
    {
        [XmlElement("id")]
        public long id;
        [XmlElement("isSofortanzeigen")]
        public bool isSofortanzeigen;
        [XmlElement("isAlleApotheken")]
        public bool isAlleApotheken;
        [XmlElement("isOnlyAdmin")]
        public bool isOnlyAdmin;
        [XmlElement("messageType")]
        public string messageType;
        [XmlElement("dateiAnzeigeName")]
        public string dateiAnzeigeName;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("lastModifiedDate")]
        public DateTime lastModifiedDate;
        [XmlElement("base64FileData")]
        public string base64FileData;

        public Mitteilung()
        {
        }

        public DateTime getLastModifiedDate()
        {
            return lastModifiedDate;
        }
    }
}
