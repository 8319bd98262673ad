/*
 * Carries one Anlage-3 delivery record with apo, person and kasse details, the delivered articles,
 * amounts in cent and a TIF image as Base64, shaped for XmlSerializer. Each DateTime is marked
 * XmlIgnore and travels instead through a string property that formats it on write and parses it
 * on read. The Euro helpers turn cent amounts into display strings, and equality and hashing rest
 * on guid alone.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.P105.Anlage3
{
    public class P105Anlage3SendDataDTO
    {
        public string guid { get; set; }
        public int apoIK { get; set; }
        public string apoName { get; set; }
        public string apoAnschrift { get; set; }
        public int typeOfAnlage { get; set; }
        public int antragsNr { get; set; }
        /// <summary>
        /// lfdNr is a public field rather than a property; XmlSerializer still writes public
        /// fields, so it appears in the XML like the others.
        /// </summary>
        public int lfdNr;
        public bool isBefreitPG51 { get; set; }
        public bool isBeihilfe { get; set; }
        public int versorgungsmonatYYMM { get; set; }
        public string legs { get; set; }
        public string genehmigungskennzeichen { get; set; }
        /// <summary>
        /// The DateTime itself is hidden from XML; the element named genehmigungsdatum comes from
        /// GenehmigungsdatumAsString below, and abgabedatum, geburtsdatum and createDateClient are
        /// paired the same way.
        /// </summary>
        [XmlIgnore]
        public DateTime genehmigungsdatum { get; set; }
        [XmlElement("genehmigungsdatum")]
        public string GenehmigungsdatumAsString
        {
            // Only the date is written, so any time of day is lost on a round trip; an unset value
            // writes 0001-01-01.
            get { return this.genehmigungsdatum.ToString("yyyy-MM-dd"); }
            // DateTime.Parse reads the text with the current culture and throws on null or
            // unparsable input, so a bad date makes deserialization fail.
            set { this.genehmigungsdatum = DateTime.Parse(value); }
        }
        [XmlIgnore]
        public DateTime abgabedatum { get; set; }
        [XmlElement("abgabedatum")]
        public string AbgabedatumAsString
        {
            get { return this.abgabedatum.ToString("yyyy-MM-dd"); }
            set { this.abgabedatum = DateTime.Parse(value); }
        }
        public string versichertenNr { get; set; }
        [XmlIgnore]
        public DateTime geburtsdatum { get; set; }
        [XmlElement("geburtsdatum")]
        public string GeburtsdatumAsString
        {
            get { return this.geburtsdatum.ToString("yyyy-MM-dd"); }
            set { this.geburtsdatum = DateTime.Parse(value); }
        }
        public string vorname { get; set; }
        public string nachname { get; set; }
        public string strasse { get; set; }
        public string plz { get; set; }
        public string ort { get; set; }
        public int kassenIK { get; set; }
        public string kassenname { get; set; }
        public string kassenanschrift { get; set; }
        [XmlIgnore]
        public DateTime createDateClient { get; set; }
        [XmlElement("createDateClient")]
        public string CreateDateClientAsString
        {
            // Unlike the three date-only fields, the client creation time keeps hours, minutes and
            // seconds.
            get { return this.createDateClient.ToString("yyyy-MM-dd HH:mm:ss"); }
            set { this.createDateClient = DateTime.Parse(value); }
        }
        /// <summary>
        /// May be null; ToString guards it with ?.Count.
        /// </summary>
        public List<P105ArtikelBeliefertDTO> listOfBelieferteArtikel { get; set; }
        /// <summary>
        /// All amounts are whole cents, for example 1250 means 12.50 Euro; the InEuro methods below
        /// divide by 100.0 for display.
        /// </summary>
        public int gesamtsummeInCentPG54 { get; set; }
        public int eigenbeteiligungInCentPG54 { get; set; }
        public int zuzahlungInCentPG51 { get; set; }
        public int beihilfeInCent { get; set; }
        public int zahlbetragPatientInCent { get; set; }
        public int zahlbetragKasseInCent { get; set; }
        public string tifImageAsBase64 { get; set; }
        public int apokompassVersion {  get; set; }
        public bool isPG51 { get; set; }
        public bool isPG54 { get; set; }


        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public P105Anlage3SendDataDTO()
        {
        }

        /// <summary>
        /// Vergleich Objekt anhand der GUID des Versanddatensatzes
        /// </summary>
        /// <param name="obj">Das zu vergleichende Objekt</param>
        /// <returns>true, falls es der gleiche Datensatz ist</returns>
        public override bool Equals(object obj)
        {
            // Two records with the same guid are equal regardless of content, and two null guids
            // compare equal.
            return obj is P105Anlage3SendDataDTO dTO && guid == dTO.guid;
        }

        /// <summary>
        /// Hash-Funktion Methode
        /// </summary>
        /// <returns>Den Hash des Objektes</returns>
        public override int GetHashCode()
        {
            // EqualityComparer gives 0 for a null guid, so the hash stays consistent with Equals.
            return -1324198676 + EqualityComparer<string>.Default.GetHashCode(guid);
        }
        public override string ToString()
        {
            // The image is shown by length and the article list by count; both print empty when
            // null.
            return $"P105Anlage3SendData [guid={guid}, apoIK={apoIK}, typeOfAnlage={typeOfAnlage}, antragsNr={antragsNr}, lfdNr={lfdNr}, isBefreit={isBefreitPG51}, isBeihilfe={isBeihilfe}, versorgungsmonatYYMM={versorgungsmonatYYMM}, legs={legs}, genehmigungskennzeichen={genehmigungskennzeichen}, genehmigungsdatum={genehmigungsdatum}, abgabedatum={abgabedatum}, versichertenNr={versichertenNr}, geburtsdatum={geburtsdatum}, kassenIK={kassenIK}, kassenname={kassenname}, kassenanschrift={kassenanschrift}, vorname={vorname}, nachname={nachname}, strasse={strasse}, plz={plz}, ort={ort}, apoName={apoName}, apoAnschrift={apoAnschrift}, createDateClient={createDateClient}, gesamtsummeInCentPG54={gesamtsummeInCentPG54}, eigenbeteiligungInCentPG54={eigenbeteiligungInCentPG54}, zuzahlungInCentPG51={zuzahlungInCentPG51}, beihilfeInCent={beihilfeInCent}, zahlbetragPatientInCent={zahlbetragPatientInCent}, zahlbetragKasseInCent={zahlbetragKasseInCent}, tifImageAsBase64 length={tifImageAsBase64?.Length}, listOfBelieferteArtikel size={listOfBelieferteArtikel?.Count}, apokompassVersion={apokompassVersion}, isPG51={isPG51}, isPG54={isPG54}]";
        }

        /// <summary>
        /// Liefert den Gesamtpreis PG54 in Euro formatiert
        /// </summary>
        public string GesamtSummePG54InEuro()
        {
            // A zero amount yields an empty string, so a zero amount and an unset one look the
            // same on output.
            if (this.gesamtsummeInCentPG54 == 0)
            {
                return "";
            }
            // The custom format keeps two decimals and appends a literal Euro sign, with the
            // decimal separator taken from the current culture. For example, 1234 cent gives 12,34
            // € under German culture and 12.34 € under an English one.
            return String.Format("{0:0.00 €}", this.gesamtsummeInCentPG54 / 100.0);
        }

        /// <summary>
        /// Liefert den Eigenanteil PG54 in Euro formatiert
        /// </summary>
        public string EigenbeteiligungPG54InEuro()
        {
            // Same zero rule and format as above; for example, 500 cent gives 5,00 € under German
            // culture.
            if (this.eigenbeteiligungInCentPG54 == 0)
            {
                return "";
            }
            return String.Format("{0:0.00 €}", this.eigenbeteiligungInCentPG54 / 100.0);
        }

        /// <summary>
        /// Liefert den Gesamtpreis PG51 in Euro formatiert
        /// </summary>
        public string ZuzahlungPG51InEuro()
        {
            // Same pattern for the PG51 amount: zero gives an empty string, otherwise cents
            // divided by 100.0 with two decimals.
            if (this.zuzahlungInCentPG51 == 0)
            {
                return "";
            }
            return String.Format("{0:0.00 €}", this.zuzahlungInCentPG51 / 100.0);
        }

        /// <summary>
        /// Liefert die Beihilfe in Euro formatiert
        /// </summary>
        public string BeihilfeInEuro()
        {
            // Same zero rule and cent-to-Euro formatting for the Beihilfe amount.
            if (this.beihilfeInCent == 0)
            {
                return "";
            }
            return String.Format("{0:0.00 €}", this.beihilfeInCent / 100.0);
        }

        /// <summary>
        /// Liefert den Zahlbetrag des Patienten in Euro formatiert
        /// </summary>
        public string ZahlbetragPatientInEuro()
        {
            // Same zero rule and formatting for the patient's amount.
            if (this.zahlbetragPatientInCent == 0)
            {
                return "";
            }
            return String.Format("{0:0.00 €}", this.zahlbetragPatientInCent / 100.0);
        }

        /// <summary>
        /// Liefert den Zahlbetrag der Pflegekasse in Euro formatiert
        /// </summary>
        public string ZahlbetragKasseInEuro()
        {
            // Same zero rule and formatting for the kasse amount.
            if (this.zahlbetragKasseInCent == 0)
            {
                return "";
            }
            return String.Format("{0:0.00 €}", this.zahlbetragKasseInCent / 100.0);
        }


    }
}
