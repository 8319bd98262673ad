/*
 * Holds one row of a parenteral preparation record as exchanged in XML: billing identifiers, cent
 * amounts, product numbers, batch and manufacturing data, and image and assignment status.
 * XmlSerializer fills the public fields by element name, and the get/set methods give plain access
 * to them. A few helpers derive display values. Dates stored as epoch milliseconds become local
 * DateTime values, cent amounts become euros, the manufacturer key becomes a text, and the Verwurf
 * flag string is tested or returned as a char.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// The root element name is fixed here, independent of the class name.
    /// </summary>
    [XmlRoot("ParenteraliaAktuellDatensatz")]
    public class ParenteraliaAktuellDatensatz {

        [XmlElement("rowId")]
        public int rowId;

        [XmlElement("requestID")]
        public int requestID;

        [XmlElement("parenteraliaId")]
        public int parenteraliaId;

        /// <summary>
        /// Kept as a 16-bit value, like jjmm and position, so an XML value outside the Int16 range
        /// makes deserialization fail.
        /// </summary>
        [XmlElement("jjjj")]
        public Int16 jjjj;
	    [XmlElement("apoIK")]
        public int apoIK;
	    [XmlElement("transaktionsNr")]
        public int transaktionsNr;
	    [XmlElement("fiverxStatus")]
        public byte fiverxStatus;
	    /// <summary>
	    /// Amount in cents, as divided by getGesamtBruttoAsEuro; zuzahlung and taxe use the same
	    /// scale.
	    /// </summary>
	    [XmlElement("gesamtBrutto")]
        public int gesamtBrutto;
	    [XmlElement("zuzahlung")]
        public int zuzahlung;
	    [XmlElement("pzn1")]
        public long pzn1;
	    [XmlElement("faktor1")]
        public int faktor1;
	    [XmlElement("taxe1")]
        public int taxe1;
	    [XmlElement("hashcode")]
        public string hashcode;
	    [XmlElement("lfdChargenNr")]
        public byte lfdChargenNr;
	    [XmlElement("chargenId")]
        public int chargenId;
	    /// <summary>
	    /// Milliseconds since the Unix epoch in UTC, as read by getHerstelldatumAsDateTime;
	    /// eingangsDatum uses the same encoding.
	    /// </summary>
	    [XmlElement("herstellDatum")]
        public long herstellDatum;
	    [XmlElement("herstellNummer")]
        public int herstellNummer;
	    /// <summary>
	    /// Numeric key that getHerstellerSchluesselAsText turns into a label for values 1 to 4.
	    /// </summary>
	    [XmlElement("herstellSchlussel")]
        public byte herstellSchlussel;
        [XmlElement("anzahlApplicationen")]
        public byte anzahlApplicationen;
        [XmlElement("position")]
        public Int16 position;
        [XmlElement("pzn")]
        public long pzn;
        /// <summary>
        /// Unlike faktor1, this factor is a double, so fractional values survive serialization.
        /// </summary>
        [XmlElement("faktor")]
        public double faktor;
        [XmlElement("taxe")]
        public int taxe;
        [XmlElement("faktorKennzeichen")]
        public byte faktorKennzeichen;
        [XmlElement("preisKennzeichen")]
        public byte preisKennzeichen;
        /// <summary>
        /// Read as a flag by isVerwurfNichtVertragsKonform, which compares the whole string, and by
        /// getVerwurfVertragskonformAsChar, which takes its first character.
        /// </summary>
        [XmlElement("verwurfVertragskonform")]
        public string verwurfVertragskonform;
        [XmlElement("rTypName")]
        public string rTypName;
        [XmlElement("version")]
        public string version;
        [XmlElement("eingangsDatum")]
        public long eingangsDatum;
        [XmlElement("rzLieferId")]
        public int rzLieferId;
        /// <summary>
        /// isImRzZugeordnet treats any value above zero as assigned.
        /// </summary>
        [XmlElement("pic")]
        public int pic;
        [XmlElement("jjmm")]
        public Int16 jjmm;
        [XmlElement("idStapel")]
        public long idStapel;
        [XmlElement("abgabedatum")]
        public DateTime abgabedatum;
        [XmlElement("imageStatus")]
        public int imageStatus;
        [XmlElement("isAktuellerAbrMonat")]
        public bool isAktuellerAbrMonat;
	    [XmlElement("artikelName")]
        public string artikelName;
	    [XmlElement("form")]
        public string form;
	    [XmlElement("menge")]
        public string menge;
	    [XmlElement("einheit")]
        public string einheit;
	    [XmlElement("pzn1ArtikelBezeichnung")]
        public string pzn1ArtikelBezeichnung;
	    [XmlElement("abgabedatumParenteralia")]
        public DateTime abgabedatumParenteralia;

        /// <summary>
        /// Required by XmlSerializer, which creates the object empty and then sets each field from
        /// its element.
        /// </summary>
        public ParenteraliaAktuellDatensatz() {
        }

        public int getImageStatus()
        {
            return this.imageStatus;
        }

        public void setImageStatus(int imageStatus)
        {
            this.imageStatus = imageStatus;
        }

        public void setIdStapel(long idStapel) {
            this.idStapel = idStapel;
        }

        public void setAbgabedatum(DateTime abgabedatum) {
            this.abgabedatum = abgabedatum;
        }

        public void setArtikelName(string artikelName) {
            this.artikelName = artikelName;
        }

        public void setForm(string form) {
            this.form = form;
        }

        public void setMenge(string menge) {
            this.menge = menge;
        }

        public void setEinheit(string einheit) {
            this.einheit = einheit;
        }

        public int getRequestID() {
            return requestID;
        }

        public Int16 getJjjj() {
            return jjjj;
        }

        public int getApoIK() {
            return apoIK;
        }

        public int getTransaktionsNr() {
            return transaktionsNr;
        }

        public byte getFiverxStatus() {
            return fiverxStatus;
        }

        public int getGesamtBrutto() {
            return gesamtBrutto;
        }

        public int getZuzahlung() {
            return zuzahlung;
        }

        public long getPzn1() {
            return pzn1;
        }

        public int getFaktor1() {
            return faktor1;
        }

        public int getTaxe1() {
            return taxe1;
        }

        public byte getLfdChargenNr() {
            return lfdChargenNr;
        }

        public int getChargenId() {
            return chargenId;
        }

        public long getHerstellDatum() {
            return herstellDatum;
        }

        public int getHerstellNummer() {
            return herstellNummer;
        }

        public byte getHerstellSchlussel() {
            return herstellSchlussel;
        }

        public byte getAnzahlApplicationen() {
            return anzahlApplicationen;
        }

        public Int16 getPosition() {
            return position;
        }

        public long getPzn() {
            return pzn;
        }

        public double getFaktor() {
            return faktor;
        }

        public int getTaxe() {
            return taxe;
        }

        public byte getFaktorKennzeichen() {
            return faktorKennzeichen;
        }

        public byte getPreisKennzeichen() {
            return preisKennzeichen;
        }

        public string getVerwurfVertragskonform() {
            return verwurfVertragskonform;
        }

        public string getrTypName() {
            return rTypName;
        }

        public string getVersion() {
            return version;
        }

        public long getEingangsDatum() {
            return eingangsDatum;
        }

        public int getRzLieferId() {
            return rzLieferId;
        }

        public int getPic() {
            return pic;
        }

        public Int16 getJjmm() {
            return jjmm;
        }

        public long getIdStapel() {
            return idStapel;
        }

        public DateTime getAbgabedatum() {
            return abgabedatum;
        }

        public string getArtikelName() {
            return artikelName;
        }

        public string getForm() {
            return form;
        }

        public string getMenge() {
            return menge;
        }

        public string getEinheit() {
            return einheit;
        }

        public int getParenteraliaId() {
            return parenteraliaId;
        }

        public void setParenteraliaId(int parenteraliaId) {
            this.parenteraliaId = parenteraliaId;
        }

        public string getPzn1ArtikelBezeichnung() {
            return pzn1ArtikelBezeichnung;
        }

        public void setPzn1ArtikelBezeichnung(string pzn1ArtikelBezeichnung) {
            this.pzn1ArtikelBezeichnung = pzn1ArtikelBezeichnung;
        }

        /// <summary>
        /// True only for the exact string "N". Null, an empty string, a lowercase "n" or "N " with
        /// a trailing space all give false.
        /// </summary>
        public bool isVerwurfNichtVertragsKonform()
        {
            return "N".Equals(this.verwurfVertragskonform);
        }

        /// <summary>
        /// Adds the stored milliseconds to the Unix epoch in UTC, then converts the result to the
        /// machine's local time zone. For example, 86400000 gives midnight UTC one day after the
        /// epoch, shown in local time.
        /// </summary>
        public DateTime getHerstelldatumAsDateTime()
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return dt.AddMilliseconds(herstellDatum).ToLocalTime();
        }

        public DateTime getEingangsdatumAsDateTime()
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return dt.AddMilliseconds(eingangsDatum).ToLocalTime();
        }

        /// <summary>
        /// Divides the cents by 100.0 so the result keeps its fraction; for example, 1234 gives
        /// 12.34. The zero check returns the same 0 the division would.
        /// </summary>
        public double getGesamtBruttoAsEuro()
        {
            if(gesamtBrutto == 0)
            {
                return 0;
            }
            return gesamtBrutto / 100.0D;
        }

        /// <summary>
        /// Same cent-to-euro conversion as getGesamtBruttoAsEuro, applied to zuzahlung; for
        /// example, 500 gives 5.0.
        /// </summary>
        public double getZuzahlungAsEuro()
        {
            if (zuzahlung == 0)
            {
                return 0;
            }
            return zuzahlung / 100.0D;
        }

        /// <summary>
        /// Same conversion again, for the single price in taxe.
        /// </summary>
        public double getTaxeAsEuro()
        {
            if (taxe == 0)
            {
                return 0;
            }
            return taxe / 100.0D;
        }

        /// <summary>
        /// Maps keys 1 to 4 to fixed labels that carry the key number in brackets. Zero, which an
        /// unset field holds, and any other value give "unbekannt".
        /// </summary>
        public string getHerstellerSchluesselAsText() {
		    switch(this.herstellSchlussel) {
            case 1:
                return "Selbsthersteller nach DAV-Vergabe (1)";
            case 2:
                return "Auftragshersteller nach DAV-Vergabe (2)";
            case 3:
                return "Selbsthersteller (3)";
            case 4:
                return "Auftragshersteller (4)";
            default:
                return "unbekannt";
            }
	    }

        /// <summary>
        /// Zero and negative values of pic both count as not assigned.
        /// </summary>
        public bool isImRzZugeordnet() {
            return pic > 0;
        }

        /// <summary>
        /// Returns a space for a null or empty string, so callers always get a char. Otherwise it
        /// returns only the first character, so "Nein" yields 'N'.
        /// </summary>
        public char getVerwurfVertragskonformAsChar() {
            if(verwurfVertragskonform == null)
            {
                return ' ';
            }
            if(verwurfVertragskonform.Length == 0)
            {
                return ' ';
            }
            return verwurfVertragskonform[0];
        }
    }
}
