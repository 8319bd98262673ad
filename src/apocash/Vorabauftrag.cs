/*
 * Carries an advance order for an apoIK as XML-serializable public fields: id, pay-day string,
 * amount and fee in cents and an account id. Only the parameterless constructor exists, so the
 * fields are set after creation or by XmlSerializer.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    [XmlRoot("Vorabauftrag")]
    public class Vorabauftrag
    {
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("id")]
        public int id; // von 1 beginnend fuer apoIK
        [XmlElement("zahltagDDpMMpYYYY")]
        public string zahltagDDpMMpYYYY;
        [XmlElement("betragInCent")]
        public long betragInCent;
        [XmlElement("gebuehrBetragInCent")]
        public long gebuehrBetragInCent;
        [XmlElement("idKonto")]
        public int idKonto;

        public Vorabauftrag()
        {

        }

        /// <summary>
        /// Parses the stored string on each call; a value left null or malformed reaches Tools
        /// unchanged.
        /// </summary>
        public DateTime getZahltag()
        {
            return Tools.getDateTimeFromDDpMMpYYYY(zahltagDDpMMpYYYY);
        }
    }
}
