/*
 * XML-serialisable record of one pharmacy's access data. It pairs dordadex AVN provider, product
 * and pharmacy identification with avpConnectX URL, version, ApoIK and password, and with avpWeb
 * customer number, user name and password. The parameterless constructor lets XmlSerializer create
 * it and fill each field from the child element named in its attribute.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.HiMiAdhoc {

    [XmlRoot("HimiZugangsdaten")]
    public class HimiZugangsdaten
    {
        [XmlElement("dordadexAvnGUID")]
        public String dordadexAvnGUID;

        [XmlElement("dordadexAvnAnbieterName")]
        public String dordadexAvnAnbieterName;

        [XmlElement("dordadexAvnProduktName")]
        public String dordadexAvnProduktName;

        [XmlElement("avpConnectXURL")]
        public String avpConnectXURL;

        [XmlElement("avpConnectXVersion")]
        public String avpConnectXVersion;

        [XmlElement("dordadexAvnApoIK")]
        public int dordadexAvnApoIK;

        [XmlElement("dordadexAvnApothekenName")]
        public String dordadexAvnApothekenName;

        [XmlElement("avpConnectXApoIK")]
        public int avpConnectXApoIK;

        [XmlElement("avpConnectXPasswort")]
        public String avpConnectXPasswort;

        [XmlElement("avpWebKundenNr")]
        public String avpWebKundenNr;

        [XmlElement("avpWebBenutzerName")]
        public String avpWebBenutzerName;

        [XmlElement("avpWebPasswort")]
        public String avpWebPasswort;

        public HimiZugangsdaten()
        {
        }

        /// <summary>
        /// Returns only dordadexAvnApothekenName, so a list control or debugger shows the pharmacy
        /// name; this is null when that element was missing from the XML.
        /// </summary>
        public override string ToString() {
            return this.dordadexAvnApothekenName;
        }

        /// <summary>
        /// Puts the pharmacy name and the avpWeb customer number, user name and password into one
        /// line of text, separated by three spaces; null fields turn into empty text in the
        /// concatenation.
        /// </summary>
        public string getInfo() {
            return this.dordadexAvnApothekenName + ": Kunden-Nr. " + this.avpWebKundenNr +
                "   Benutzername: " + this.avpWebBenutzerName + "   Passwort: " + this.avpWebPasswort;
        }

    }
}
