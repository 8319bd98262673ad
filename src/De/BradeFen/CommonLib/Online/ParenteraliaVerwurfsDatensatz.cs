/*
 * Holds one discard record of a parenteral preparation for a pharmacy IK and billing month. The
 * public fields carry XmlElement names, so XmlSerializer can read and write instances. Java-style
 * getters expose most fields, and setters exist only for the four article text fields. Helper
 * methods convert the cent amounts to euros, turn a millisecond timestamp into local time, map the
 * manufacturer key to text and test the contract-conformity flag.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Online
{
    [XmlRoot("ParenteraliaVerwurfsDatensatz")]
    public class ParenteraliaVerwurfsDatensatz
    {
        [XmlElement("rowId")]
        public int rowId;
        /// <summary>
        /// Two-digit year and month, e.g. 2103; getJJJJMM adds 200000, which yields 202103 and so
        /// assumes a year in the 2000s.
        /// </summary>
        [XmlElement("jjmm")]
        public short jjmm;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("transactionNr")]
        public int transactionNr;
        [XmlElement("requestId")]
        public int requestId;
        [XmlElement("pic")]
        public int pic;
        [XmlElement("nummer")]
        public int nummer;
        [XmlElement("idChargen")]
        public int idChargen;
        [XmlElement("position")]
        public short position;
        [XmlElement("gesamtBrutto")]
        public int gesamtBrutto;
        [XmlElement("zuzahlung")]
        public int zuzahlung;
        [XmlElement("pzn")]
        public long pzn;
        /// <summary>
        /// faktor is a double here, while faktor1 further down is an int.
        /// </summary>
        [XmlElement("faktor")]
        public double faktor;
        [XmlElement("taxe")]
        public int taxe;
        [XmlElement("hashcode")]
        public String hashcode;
        [XmlElement("faktorKennzeichen")]
        public int faktorKennzeichen;

        /// <summary>
        /// isVerwurfNichtVertragsKonform calls Equals on this field, so it must not be null; the
        /// default is a single space, which counts as not "N".
        /// </summary>
        [XmlElement("verwurfVertragsKonform")]
        public String verwurfVertragsKonform = " ";

        [XmlElement("fehlerText")]
        public String fehlerText = "";
        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, converted by getHerstelldatumAsDateTime.
        /// </summary>
        [XmlElement("herstellDatum")]
        public long herstellDatum;
        [XmlElement("herstellerNummer")]
        public long herstellerNummer;
        /// <summary>
        /// Values 1 to 4 have texts in getHerstellerSchluesselAsText; any other value shows as
        /// "unbekannt".
        /// </summary>
        [XmlElement("herstellerSchluessel")]
        public short herstellerSchluessel;
        [XmlElement("anzahlApplicationen")]
        public short anzahlApplicationen;
        [XmlElement("idStapel")]
        public long idStapel;
        [XmlElement("abgabedatum")]
        public DateTime abgabedatum;
        [XmlElement("artikelName")]
        public String artikelName = "";
        [XmlElement("form")]
        public String form = "";
        [XmlElement("menge")]
        public String menge = "";
        [XmlElement("einheit")]
        public String einheit = "";


        /// <summary>
        /// ta1, pzn1, faktor1, taxe1 and pzn1ArtikelBezeichnung are serialized and exposed through
        /// getters but are not used in any calculation here.
        /// </summary>
        [XmlElement("ta1")]
        public int ta1;
        [XmlElement("pzn1")]
        public long pzn1;
        [XmlElement("faktor1")]
        public int faktor1;
        [XmlElement("taxe1")]
        public int taxe1;
        [XmlElement("pzn1ArtikelBezeichnung")]
        public String pzn1ArtikelBezeichnung;
        /// <summary>
        /// preisKennzeichen and the fields below it have no getters; they are reached through the
        /// public fields and appear in ToString.
        /// </summary>
        [XmlElement("preisKennzeichen")]
        public int preisKennzeichen;



        [XmlElement("betrStNr")]
        public String betrStNr;
        [XmlElement("arztNr")]
        public String arztNr;
        [XmlElement("versNr")]
        public String versNr;
        [XmlElement("pznHerstellerNr")]
        public int pznHerstellerNr;
        /// <summary>
        /// The three rebate fields are cent amounts that getSummeHerstellerRabatteAsEuro adds up.
        /// </summary>
        [XmlElement("herstellerRabattOriginale")]
        public int herstellerRabattOriginale;
        [XmlElement("herstellerRabattGenerika")]
        public int herstellerRabattGenerika;
        [XmlElement("herstellerRabattPreisMora")]
        public int herstellerRabattPreisMora;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; the string fields keep their
        /// initializers, and the rest start at their type defaults.
        /// </summary>
        public ParenteraliaVerwurfsDatensatz()
        {
        }



        /// <summary>
        /// Example: jjmm = 2103 gives 2103 + 200000 = 202103.
        /// </summary>
        public int getJJJJMM()
        {
            return jjmm + 200000;
        }

        public short getJJMM()
        {
            return jjmm;
        }

        public int getApoIK()
        {
            return apoIK;
        }

        public int getTransactionNr()
        {
            return transactionNr;
        }

        public int getRequestId()
        {
            return requestId;
        }

        public int getPic()
        {
            return pic;
        }

        public int getNummer()
        {
            return nummer;
        }

        public int getIdChargen()
        {
            return idChargen;
        }

        public short getPosition()
        {
            return position;
        }

        public int getGesamtBrutto()
        {
            return gesamtBrutto;
        }

        public int getZuzahlung()
        {
            return zuzahlung;
        }

        public long getPzn()
        {
            return pzn;
        }

        public double getFaktor()
        {
            return faktor;
        }

        public int getTaxe()
        {
            return taxe;
        }

        public int getFaktorKennzeichen()
        {
            return faktorKennzeichen;
        }

        public String getVerwurfVertragsKonform()
        {
            return verwurfVertragsKonform;
        }

        public String getFehlerText()
        {
            return fehlerText;
        }

        public long getHerstellDatum()
        {
            return herstellDatum;
        }

        public long getHerstellerNummer()
        {
            return herstellerNummer;
        }

        public short getHerstellerSchluessel()
        {
            return herstellerSchluessel;
        }

        public short getAnzahlApplicationen()
        {
            return anzahlApplicationen;
        }

        public long getIdStapel()
        {
            return idStapel;
        }

        public String getArtikelName()
        {
            return artikelName;
        }

        /// <summary>
        /// The four article text setters let the name, form, amount and unit be filled in after the
        /// record is created.
        /// </summary>
        public void setArtikelName(String artikelName)
        {
            this.artikelName = artikelName;
        }

        public String getForm()
        {
            return form;
        }

        public void setForm(String form)
        {
            this.form = form;
        }

        public String getMenge()
        {
            return menge;
        }

        public void setMenge(String menge)
        {
            this.menge = menge;
        }

        public String getEinheit()
        {
            return einheit;
        }

        public void setEinheit(String einheit)
        {
            this.einheit = einheit;
        }

        public DateTime getAbgabedatum()
        {
            return abgabedatum;
        }

        public int getTA1()
        {
            return ta1;
        }

        public long getPZN1()
        {
            return pzn1;
        }

        public int getFaktor1()
        {
            return faktor1;
        }

        public int getTaxe1()
        {
            return taxe1;
        }

        public String getPZN1Artikelbezeichnung()
        {
            return pzn1ArtikelBezeichnung;
        }

        /// <summary>
        /// Lists every field, including rowId, which has no getter.
        /// </summary>
        public override String ToString()
        {
            return "ParenteraliaVerwurfsDatensatz [rowId=" + rowId + ", jjmm=" + jjmm + ", apoIK=" + apoIK +
                    ", transactionNr=" + transactionNr + ", requestId=" + requestId + ", pic=" + pic +
                    ", nummer=" + nummer + ", idChargen=" + idChargen + ", position=" + position +
                    ", gesamtBrutto=" + gesamtBrutto + ", zuzahlung=" + zuzahlung + ", pzn=" + pzn +
                    ", faktor=" + faktor + ", taxe=" + taxe + ", faktorKennzeichen=" + faktorKennzeichen +
                    ", verwurfVertragsKonform=" + verwurfVertragsKonform + ", fehlerText=" + fehlerText +
                    ", herstellDatum=" + herstellDatum + ", herstellerNummer=" + herstellerNummer +
                    ", herstellerSchluessel=" + herstellerSchluessel + ", anzahlApplicationen=" + anzahlApplicationen
                    + ", idStapel=" + idStapel + ", abgabedatum=" + abgabedatum + ", artikelName=" + artikelName +
                    ", form=" + form + ", menge=" + menge + ", einheit=" + einheit +
                    ", ta1=" + ta1 + ", pzn1=" + pzn1 + ", faktor1=" + faktor1
                    + ", taxe1=" + taxe1 + ", pzn1ArtikelBezeichnung=" + pzn1ArtikelBezeichnung
                    + ", preisKennzeichen=" + preisKennzeichen + ", betrStNr=" + betrStNr + ", arztNr=" + arztNr
                    + ", versNr=" + versNr + ", pznHerstellerNr=" + pznHerstellerNr
                    + ", herstellerRabattOriginale=" + herstellerRabattOriginale + ", herstellerRabattGenerika="
                    + herstellerRabattGenerika + ", herstellerRabattPreisMora=" + herstellerRabattPreisMora + "]";
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "n", "J" or " " all give false.
        /// </summary>
        public bool isVerwurfNichtVertragsKonform()
        {
            return verwurfVertragsKonform.Equals("N");
        }

        /// <summary>
        /// Example: herstellDatum = 0 gives 1970-01-01 00:00 UTC, shown in the machine's local time
        /// zone.
        /// </summary>
        public DateTime getHerstelldatumAsDateTime()
        {
            DateTime reference = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return reference.AddMilliseconds(herstellDatum).ToLocalTime();
        }

        /// <summary>
        /// Cents to euros, e.g. 12345 gives 123.45.
        /// </summary>
        public double getGesamtBruttoAsEuro()
        {
            if (gesamtBrutto == 0)
                return 0D;

            return (gesamtBrutto) / 100.0;
        }

        /// <summary>
        /// The sum is formed in int before dividing, e.g. 100 + 250 + 0 = 350 gives 3.5; in an
        /// unchecked context a sum beyond int.MaxValue wraps first.
        /// </summary>
        public double getSummeHerstellerRabatteAsEuro()
        {
            int summeRabatte = herstellerRabattOriginale + herstellerRabattGenerika + herstellerRabattPreisMora;

            if (summeRabatte == 0)
                return 0D;

            return summeRabatte / 100.0;
        }


        /// <summary>
        /// Cents to euros, e.g. 500 gives 5.0.
        /// </summary>
        public double getZuzahlungAsEuro()
        {
            if (zuzahlung == 0)
                return 0D;
            return zuzahlung / 100.0;
        }

        /// <summary>
        /// Cents to euros, e.g. 9999 gives 99.99.
        /// </summary>
        public double getTaxeAsEuro()
        {
            if (taxe == 0)
                return 0D;
            return taxe / 100.0;
        }

        /// <summary>
        /// Example: a key of 3 returns "Selbsthersteller (3)"; 0 falls through the switch to
        /// "unbekannt".
        /// </summary>
        public String getHerstellerSchluesselAsText()
        {
            switch (herstellerSchluessel)
            {

                case 1:
                    return "Selbsthersteller nach DAV-Vergabe (1)";


                case 2:
                    return "Auftragshersteller nach DAV-Vergabe (2)";


                case 3:
                    return "Selbsthersteller (3)";


                case 4:
                    return "Auftragshersteller (4)";

            }

            return "unbekannt";
        }
    }
}
