/*
 * Carries a special-payment order as XML-serializable public fields: apoIK, pay-day string, total
 * and fee in cents, an account id and three id/amount pairs. getZahltag parses the pay day through
 * Tools. ToString puts all fields into one text.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    [XmlRoot("SonderzahlungsauftragV2")]
    public class SonderzahlungsauftragV2
    {
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("zahltagDDpMMpYYYY")]
        public string zahltagDDpMMpYYYY;
        [XmlElement("betragInCent")]
        public long betragInCent;
        [XmlElement("gebuehrBetragInCent")]
        public long gebuehrBetragInCent;
        /// <summary>
        /// Each idN belongs with betragNInCent; the constructor and ToString keep these pairs in
        /// the same order 1 to 3.
        /// </summary>
        [XmlElement("idKonto")]
        public int idKonto;
        [XmlElement("id1")]
        public int id1;
        [XmlElement("id2")]
        public int id2;
        [XmlElement("id3")]
        public int id3;
        [XmlElement("betrag1InCent")]
        public long betrag1InCent;
        [XmlElement("betrag2InCent")]
        public long betrag2InCent;
        [XmlElement("betrag3InCent")]
        public long betrag3InCent;

        public SonderzahlungsauftragV2()
        {

        }
        public SonderzahlungsauftragV2(int apoIK, string zahltagDDpMMpYYYY, long betragInCent, long gebuehrBetragInCent, int idKonto,
                                       int id1, int id2, int id3, long betrag1InCent, long betrag2InCent, long betrag3InCent)
        {
            this.apoIK = apoIK;
            this.zahltagDDpMMpYYYY = zahltagDDpMMpYYYY;
            this.betragInCent = betragInCent;
            this.gebuehrBetragInCent = gebuehrBetragInCent;
            this.idKonto = idKonto;
            this.id1 = id1;
            this.id2 = id2;
            this.id3 = id3;
            this.betrag1InCent = betrag1InCent;
            this.betrag2InCent = betrag2InCent;
            this.betrag3InCent = betrag3InCent;
        }

        public DateTime getZahltag()
        {
            return Tools.getDateTimeFromDDpMMpYYYY(zahltagDDpMMpYYYY);
        }

        /// <summary>
        /// Prints betragNInCent under the labels betragIdN and always appends quellSystemId=1, a
        /// constant that is not a field of this class.
        /// </summary>
        public override string ToString()
        {
            return "SonderzahlungsauftragV2 [apoIK=" + apoIK + ", zahltagDDpMMpYYYY=" + zahltagDDpMMpYYYY + ", betragInCent=" + betragInCent + ", gebuehrBetragInCent=" + gebuehrBetragInCent + ", idKonto=" + idKonto + ", id1=" + id1 + ", betragId1=" + betrag1InCent + ", id2=" + id2 + ", betragId2=" + betrag2InCent + ", id3=" + id3 + ", betragId3=" + betrag3InCent + ", quellSystemId=" + 1 + "]";
        }
    }
}
