/*
 * Carries an advance-payment order as public fields, which XmlElement maps to elements under an
 * Abschlagsauftrag root. XmlSerializer needs the parameterless constructor, while code builds
 * instances with the full one. getZahltag turns the stored pay-day string into a DateTime via
 * Tools.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    [XmlRoot("Abschlagsauftrag")]
    public class Abschlagsauftrag
    {
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("id")]
        public int id; // von 1 beginnend fuer apoIK
        [XmlElement("zahltagDDpMMpYYYY")]
        public string zahltagDDpMMpYYYY;
        /// <summary>
        /// Amounts stay whole cents as long, so no rounding happens in this class.
        /// </summary>
        [XmlElement("betragInCent")]
        public long betragInCent;
        [XmlElement("gebuehrBetragInCent")]
        public long gebuehrBetragInCent;

        public Abschlagsauftrag()
        {
            
        }
        public Abschlagsauftrag(int apoIK, int id, string zahltagDDpMMpYYYY, long betragInCent, long gebuehrBetragInCent)
        {
            this.apoIK = apoIK;
            this.id = id;
            this.zahltagDDpMMpYYYY = zahltagDDpMMpYYYY;
            this.betragInCent = betragInCent;
            this.gebuehrBetragInCent = gebuehrBetragInCent;
        }

        public DateTime getZahltag()
        {
            return Tools.getDateTimeFromDDpMMpYYYY(zahltagDDpMMpYYYY);
        }
    }
}
