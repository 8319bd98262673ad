/*
 * Holds one entry of an AnlageDerBerichtigungen record as public fields, each tagged with
 * XmlElement so that XmlSerializer maps it to a child element of the same name under an
 * AnlageDerBerichtigungenData root. Deserialization uses the parameterless constructor and then
 * fills the fields directly. The longer constructor sets only the core settlement fields. All
 * other fields keep their defaults until they are assigned directly or through the get/set pairs,
 * which are plain field accessors. Amounts are held as double, and getVerrechnetenBetragAsEuro
 * derives one signed booked amount from gutschrift and belastung.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{

    [XmlRoot("AnlageDerBerichtigungenData")]
    public class AnlageDerBerichtigungenData
    {

        [XmlElement("abrechnungsTyp")]
        public String abrechnungsTyp;

        [XmlElement("kassenIK")]
        public int kassenIK;

        [XmlElement("kassenName")]
        public String kassenName;

        [XmlElement("apoIK")]
        public int apoIK;

        [XmlElement("abrechJJMM")]
        public short abrechJJMM;

        [XmlElement("jjmm")]
        public short jjmm; //jjmm

        [XmlElement("pic")]
        public int pic;

        [XmlElement("ta1")]
        public int ta1;

        [XmlElement("stapelId")]
        public long stapelId;

        [XmlElement("grund")]
        public String grund;

        [XmlElement("text")]
        public String text;

        [XmlElement("anzahlRezepte")]
        public int anzahlRezepte;

        [XmlElement("gutschrift")]
        public double gutschrift;

        [XmlElement("belastung")]
        public double belastung;

        [XmlElement("belegNummer")]
        public String belegNummer;

        [XmlElement("zeilenNummer")]
        public int zeilenNummer;
        
        [XmlElement("vermerk")]
        public String vermerk;

        [XmlElement("base64Image")]
        public String base64Image;

        [XmlElement("isAK")]
        public bool isAK;

        [XmlElement("btrStNr")]
        public String btrStNr;

        [XmlElement("rechnungsNr")]
        public string rechnungsNr;

        [XmlElement("bearbeitungsNr")]
        public string bearbeitungsNr;

        [XmlElement("kontakt")]
        public string kontakt;

        [XmlElement("zusatztext")]
        public string zusatztext;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object before it
        /// fills the fields, so this must stay even though it is empty.
        /// </summary>
        public AnlageDerBerichtigungenData()
        {

        }

        /// <summary>
        /// Only these twelve values are set here. pic, stapelId, belegNummer, zeilenNummer,
        /// vermerk, base64Image, isAK, btrStNr, rechnungsNr, bearbeitungsNr, kontakt and zusatztext
        /// stay at 0, null or false until set separately.
        /// </summary>
        public AnlageDerBerichtigungenData(String abrechnungsTyp, int kassenIK, String kassenName, int apoIK,
                short abrechJJMM, short jjmm, int ta1, String grund, String text, int anzahlRezepte,
                double gutschrift, double belastung)
        {
            this.abrechnungsTyp = abrechnungsTyp;
            this.kassenIK = kassenIK;
            this.kassenName = kassenName;
            this.apoIK = apoIK;
            this.abrechJJMM = abrechJJMM;
            this.jjmm = jjmm; //jjmm
            this.ta1 = ta1;
            this.grund = grund;
            this.text = text;
            this.anzahlRezepte = anzahlRezepte;
            this.gutschrift = gutschrift;
            this.belastung = belastung;
        }

        public String getAbrechnungsTyp()
        {
            return abrechnungsTyp;
        }

        public void setAbrechnungsTyp(String abrechnungsTyp)
        {
            this.abrechnungsTyp = abrechnungsTyp;
        }

        public int getKassenIK()
        {
            return kassenIK;
        }

        public void setKassenIK(int kassenIK)
        {
            this.kassenIK = kassenIK;
        }

        public String getKassenName()
        {
            return kassenName;
        }

        public void setKassenName(String kassenName)
        {
            this.kassenName = kassenName;
        }

        public int getApoIK()
        {
            return apoIK;
        }

        public void setApoIK(int apoIK)
        {
            this.apoIK = apoIK;
        }

        public short getAbrechJJMM()
        {
            return abrechJJMM;
        }

        public void setAbrechJJMM(short abrechJJMM)
        {
            this.abrechJJMM = abrechJJMM;
        }

        public short getJjmm()
        {
            return jjmm;
        }

        public void setJjmm(short jjmm)
        {
            this.jjmm = jjmm;
        }

        public int getPic()
        {
            return pic;
        }

        public void setPic(int pic)
        {
            this.pic = pic;
        }

        public int getTa1()
        {
            return ta1;
        }

        public void setTa1(int ta1)
        {
            this.ta1 = ta1;
        }

        public long getStapelId()
        {
            return stapelId;
        }

        public void setStapelId(long stapelId)
        {
            this.stapelId = stapelId;
        }

        public String getGrund()
        {
            return grund;
        }

        public void setGrund(String grund)
        {
            this.grund = grund;
        }

        public String getText()
        {
            return text;
        }

        public void setText(String text)
        {
            this.text = text;
        }

        public int getAnzahlRezepte()
        {
            return anzahlRezepte;
        }

        public void setAnzahlRezepte(int anzahlRezepte)
        {
            this.anzahlRezepte = anzahlRezepte;
        }

        public double getGutschrift()
        {
            return gutschrift;
        }

        public void setGutschrift(double gutschrift)
        {
            this.gutschrift = gutschrift;
        }

        public double getBelastung()
        {
            return belastung;
        }

        public void setBelastung(double belastung)
        {
            this.belastung = belastung;
        }
        
        public String getVermerk()
        {
            return vermerk;
        }
        
        public void setVermerk(String vermerk)
        {
            this.vermerk = vermerk;
        }

        public String getBase64Image()
        {
            return base64Image;
        }

        public void setBase64Image(String base64Image)
        {
            this.base64Image = base64Image;
        }

        /// <summary>
        /// Returns the stored double unchanged, with no scaling or rounding, so it gives the same
        /// value as getGutschrift.
        /// </summary>
        public double getGutschriftAsEuro()
        {
            return gutschrift;
        }

        /// <summary>
        /// Like getGutschriftAsEuro, this returns the raw field without conversion.
        /// </summary>
        public double getBelastungAsEuro()
        {
            return belastung;
        }

        /// <summary>
        /// Picks a single amount from the two fields. For example, gutschrift 12.5 with belastung
        /// -3.0 gives 12.5, gutschrift 0 with belastung -3.0 gives -3.0, and gutschrift 0 with
        /// belastung 4.0 gives 0.0.
        /// </summary>
        public double getVerrechnetenBetragAsEuro()
        {
            // A positive credit wins, whatever belastung holds, because this check runs first.
            if (gutschrift > 0.0)
            {
                return gutschrift;
            }

            // A charge counts only when it is negative, so its sign carries through to the result.
            if (belastung < 0.0)
            {
                return belastung;
            }

            // Reached when gutschrift is zero or negative and belastung is zero or positive.
            return 0.0;
        }

        public override String ToString()
        {
            // Concatenation turns null strings into empty text and formats the doubles with the
            // current culture. The whole base64Image string is included, so the output can grow as
            // large as the image data.
            return "AnlageDerBerichtigungenData [abrechnungsTyp=" + abrechnungsTyp + ", kassenIK=" + kassenIK + ", kassenName=" + kassenName + ", apoIK=" + apoIK
                    + ", abrechJJMM=" + abrechJJMM + ", jjmm=" + jjmm + ", pic=" + pic + ", ta1=" + ta1 + ", stapelId=" + stapelId + ", grund=" + grund + ", text=" + text
                    + ", anzahlRezepte=" + anzahlRezepte + ", gutschrift=" + gutschrift + ", belastung=" + belastung + ", belegNummer=" + belegNummer
                    + ", zeilenNummer=" + zeilenNummer + ", vermerk=" + vermerk + ", base64Image=" + base64Image + ", isAK=" + isAK + ", btrStNr=" + btrStNr
                    + ", rechnungsNr=" + rechnungsNr + ", bearbeitungsNr=" + bearbeitungsNr + ", kontakt=" + kontakt + ", zusatztext=" + zusatztext + "]";
        }
    }
}
