/*
 * Describes one bank account of an apoIK as XML-serializable public fields. It gives a display
 * text and orders accounts so that standard accounts come first when sorted.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    [XmlRoot("Kontoverbindung")]
    public class Kontoverbindung : IComparable<Kontoverbindung>
    {
        [XmlElement("id")]
        public int id;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("bezeichnung")]
        public string bezeichnung;
        [XmlElement("bankName")]
        public string bankName;
        [XmlElement("kontoInhaber")]
        public string kontoInhaber;
        [XmlElement("iban")]
        public string iban;
        [XmlElement("bic")]
        public string bic;
        [XmlElement("isStandardkonto")]
        public bool isStandardkonto;

        public Kontoverbindung()
        {

        }
        public Kontoverbindung(int id, int apoIK, string bezeichnung, string bankName, string kontoInhaber, string iban, string bic, bool isStandardkonto)
        {
            this.id = id;
            this.apoIK = apoIK;
            this.bezeichnung = bezeichnung;
            this.bankName = bankName;
            this.kontoInhaber = kontoInhaber;
            this.iban = iban;
            this.bic = bic;
            this.isStandardkonto = isStandardkonto;
        }

        /// <summary>
        /// Joins bank name, IBAN and holder with " - "; string concatenation shows null fields as
        /// empty text.
        /// </summary>
        public override string ToString()
        {
            return bankName + " - " + iban + " - " + kontoInhaber;
        }

        /// <summary>
        /// Ranks only by isStandardkonto: a standard account before a non-standard one gives -1,
        /// the reverse gives 1, and two of the same kind compare equal with 0. A null other also
        /// gives -1, so this instance sorts first. List.Sort is not stable, so accounts of equal
        /// rank may change their relative order.
        /// </summary>
        public int CompareTo(Kontoverbindung other)
        {
            if (other == null)
            {
                return -1;
            }

            if (this.isStandardkonto)
            {
                if (other.isStandardkonto)
                {
                    return 0;
                }
                return -1;
            }
            if (other.isStandardkonto)
            {
                return 1;
            }
            return 0;
        }
    }
}
