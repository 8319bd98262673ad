/*
 * Describes one payment operation of an apoIK as XML-serializable public fields: id, deletability,
 * order timestamp, payment day, current and original amounts in cents, status, bank details and
 * payment kind. The three get methods parse the stored strings into DateTime values through Tools,
 * and ToString joins the fields into one text. ZahlungsContainer groups these objects by apoIK.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    [XmlRoot("Zahlungsvorgang")]
    public class Zahlungsvorgang
    {
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("id")]
        public int id;
        [XmlElement("isDeleteable")]
        public bool isDeleteable;
        [XmlElement("beauftragtAmDDpMMpYYYYleerHHsMMsSS")]
        public string beauftragtAmDDpMMpYYYYleerHHsMMsSS;
        [XmlElement("zahlungAmDDpMMpYYYY")]
        public string zahlungAmDDpMMpYYYY;
        [XmlElement("zahlbetragInCent")]
        public long zahlbetragInCent;
        [XmlElement("originalAbschlagsBetragInCent")]
        public long originalAbschlagsBetragInCent;
        [XmlElement("originalZahltagDDpMMpYYYY")]
        public string originalZahltagDDpMMpYYYY;
        [XmlElement("zahlungsStatus")]
        public string zahlungsStatus;
        [XmlElement("bankName")]
        public string bankName;
        [XmlElement("kontoInhaber")]
        public string kontoInhaber;
        [XmlElement("iban")]
        public string iban;
        [XmlElement("bic")]
        public string bic;
        [XmlElement("zahlungsArt")]
        public string zahlungsArt;

        public Zahlungsvorgang()
        {

        }
        /// <summary>
        /// Takes id before apoIK and has no parameter for originalZahltagDDpMMpYYYY, which stays
        /// null unless XmlSerializer or a later assignment fills it; getOriginalZahltagAmDate
        /// depends on that.
        /// </summary>
        public Zahlungsvorgang(int id, int apoIK, bool isDeleteable, string beauftragtAmDDpMMpYYYYleerHHsMMsSS, string zahlungAmDDpMMpYYYY, long zahlbetragInCent, long originalAbschlagsBetragInCent, 
                               string zahlungsStatus, string bankName, string kontoInhaber, string iban, string bic, string zahlungsArt)
        {
            this.apoIK = apoIK;
            this.id = id;
            this.isDeleteable = isDeleteable;
            this.beauftragtAmDDpMMpYYYYleerHHsMMsSS = beauftragtAmDDpMMpYYYYleerHHsMMsSS;
            this.zahlungAmDDpMMpYYYY = zahlungAmDDpMMpYYYY;
            this.zahlbetragInCent = zahlbetragInCent;
            this.originalAbschlagsBetragInCent = originalAbschlagsBetragInCent;
            this.zahlungsStatus = zahlungsStatus;
            this.bankName = bankName;
            this.kontoInhaber = kontoInhaber;
            this.iban = iban;
            this.bic = bic;
            this.zahlungsArt = zahlungsArt;
        }

        /// <summary>
        /// The order timestamp has a time part and goes through the date-and-time parser, while the
        /// two payment days use the date-only parser.
        /// </summary>
        public DateTime getBeauftragtAmDateTime()
        {
            return Tools.getDateTimeFromDDpMMpYYYYleerHHsMMsSS(beauftragtAmDDpMMpYYYYleerHHsMMsSS);
        }

        public DateTime getZahlungAmDate()
        {
            return Tools.getDateTimeFromDDpMMpYYYY(zahlungAmDDpMMpYYYY);
        }

        public DateTime getOriginalZahltagAmDate()
        {
            return Tools.getDateTimeFromDDpMMpYYYY(originalZahltagDDpMMpYYYY);
        }

        /// <summary>
        /// Omits originalZahltagDDpMMpYYYY, and null strings show as empty text.
        /// </summary>
        public override string ToString()
        {
            return "Zahlungsvorgang [apoIK=" + apoIK + ", id=" + id + ", isDeleteable=" + isDeleteable + ", beauftragtAmDDpMMpYYYYleerHHsMMsSS=" + beauftragtAmDDpMMpYYYYleerHHsMMsSS + ", zahlungAmDDpMMpYYYY=" + zahlungAmDDpMMpYYYY + ", zahlbetragInCent=" + zahlbetragInCent + ", originalAbschlagsBetragInCent=" + originalAbschlagsBetragInCent +", zahlungsStatus=" + zahlungsStatus + ", bankName=" + bankName + ", kontoInhaber=" + kontoInhaber + ", iban=" + iban + ", bic=" + bic + ", zahlungsArt=" + zahlungsArt + "]";
        }
    }
}
