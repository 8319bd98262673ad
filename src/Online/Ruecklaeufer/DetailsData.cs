/*
 * Holds one XML-serializable record as public fields, each tagged so that XmlSerializer reads and
 * writes it as a child element of the same name under a DetailsData root. Callers either let
 * XmlSerializer fill an instance through the parameterless constructor, or use the full
 * constructor, which sets only part of the fields. Java-style get/set pairs wrap most fields. A
 * small set of helpers derives values from the stored fields: a four-digit year from jjmm, euro
 * amounts from integer amounts, yes/no checks on woche, imageStatus and fk2 codes, and the
 * presence of a reference or a note.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer {
    /// <summary>
    /// When XmlSerializer reads a document, any element that is absent leaves its field at the
    /// value the parameterless constructor gives it: 0, false, null, or DateTime.MinValue for
    /// abgabedatum.
    /// </summary>
    [XmlRoot("DetailsData")]
    public class DetailsData {

        /// <summary>
        /// getJJJJ reads jjmm as a number whose digits above the last two are a year offset from
        /// 2000, so the stored value must follow that layout.
        /// </summary>
        [XmlElement("jjmm")]
        public short jjmm;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("pic")]
        public int pic;
        [XmlElement("ta1")]
        public int ta1;
        [XmlElement("stapelId")]
        public long stapelId;
        [XmlElement("transactionsNr")]
        public long transactionsNr;
        [XmlElement("imageStatus")]
        public short imageStatus;
        [XmlElement("fk2")]
        public short fk2;
        [XmlElement("woche")]
        public short woche;
        [XmlElement("kommentar")]
        public string kommentar;
        [XmlElement("abgabedatum")]
        public DateTime abgabedatum;
        /// <summary>
        /// gesamtBrutto and zuzahlung are whole numbers. The matching AsEuro helpers divide them by
        /// 100, so callers that want a decimal amount must go through those helpers and not read
        /// these fields directly.
        /// </summary>
        [XmlElement("gesamtBrutto")]
        public int gesamtBrutto;
        [XmlElement("zuzahlung")]
        public int zuzahlung;
        [XmlElement("versNr")]
        public string versNr;
        /// <summary>
        /// betrSt has no accessor, is not set by the full constructor and does not appear in
        /// ToString, so it is only reached as a public field or through XML.
        /// </summary>
        [XmlElement("betrSt")]
        public string betrSt;
        /// <summary>
        /// The seven pzn, faktor and taxe slots are separate numbered fields, not an array, so any
        /// code that handles all seven has to name each field in turn.
        /// </summary>
        [XmlElement("pzn1")]
        public long pzn1;
        [XmlElement("pzn2")]
        public long pzn2;
        [XmlElement("pzn3")]
        public long pzn3;
        [XmlElement("pzn4")]
        public long pzn4;
        [XmlElement("pzn5")]
        public long pzn5;
        [XmlElement("pzn6")]
        public long pzn6;
        [XmlElement("pzn7")]
        public long pzn7;
        [XmlElement("faktor1")]
        public int faktor1;
        [XmlElement("faktor2")]
        public int faktor2;
        [XmlElement("faktor3")]
        public int faktor3;
        [XmlElement("faktor4")]
        public int faktor4;
        [XmlElement("faktor5")]
        public int faktor5;
        [XmlElement("faktor6")]
        public int faktor6;
        [XmlElement("faktor7")]
        public int faktor7;
        [XmlElement("taxe1")]
        public int taxe1;
        [XmlElement("taxe2")]
        public int taxe2;
        [XmlElement("taxe3")]
        public int taxe3;
        [XmlElement("taxe4")]
        public int taxe4;
        [XmlElement("taxe5")]
        public int taxe5;
        [XmlElement("taxe6")]
        public int taxe6;
        [XmlElement("taxe7")]
        public int taxe7;
        /// <summary>
        /// None of the four referenz fields is set by the full constructor; they get their values
        /// only from setters, direct field access or XML. hasReferenz looks only at referenzJJMM
        /// and referenzPIC.
        /// </summary>
        [XmlElement("referenzJJMM")]
        public short referenzJJMM;
        [XmlElement("referenzPIC")]
        public int referenzPIC;
        [XmlElement("referenzTA1")]
        public int referenzTA1;
        [XmlElement("referenzStapelId")]
        public long referenzStapelId;
        /// <summary>
        /// The original fields have no accessors, are not set by the full constructor and are left
        /// out of ToString.
        /// </summary>
        [XmlElement("originalJJMM")]
        public short originalJJMM;
        [XmlElement("originalPIC")]
        public int originalPIC;
        [XmlElement("originalTA1")]
        public int originalTA1;
        [XmlElement("originalStapelId")]
        public long originalStapelId;
        /// <summary>
        /// isAnderemRezeptZugeordnet has no accessor; it is read and written only as a field or
        /// through XML, although ToString prints it.
        /// </summary>
        [XmlElement("isAnderemRezeptZugeordnet")]
        public bool isAnderemRezeptZugeordnet;
        [XmlElement("isHarteReferenz")]
        public bool isHarteReferenz;
        [XmlElement("imageDataBase64")]
        public string imageDataBase64;
        /// <summary>
        /// hasVermerkDerApotheke inspects this field; no setter exists, so it is filled by XML or
        /// by direct field access.
        /// </summary>
        [XmlElement("vermerkDerApotheke")]
        public string vermerkDerApotheke;
        [XmlElement("sofortversand")]
        public string sofortversand;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object before it
        /// assigns the elements it finds.
        /// </summary>
        public DetailsData() { }

        /// <summary>
        /// Sets 36 fields. betrSt, all referenz and original fields, both bool flags,
        /// imageDataBase64 and vermerkDerApotheke keep their defaults (null, 0 or false) until they
        /// are assigned in some other way.
        /// </summary>
        public DetailsData(
            short jjmm, int apoIK, int pic, int ta1, long stapelId, long transactionsNr, short imageStatus, short fk2, short woche, string kommentar, DateTime abgabedatum,
            int gesamtBrutto, int zuzahlung, String versNr, long pzn1, long pzn2, long pzn3, long pzn4, long pzn5, long pzn6, long pzn7, int faktor1, int faktor2,
            int faktor3, int faktor4, int faktor5, int faktor6, int faktor7, int taxe1, int taxe2, int taxe3, int taxe4, int taxe5, int taxe6, int taxe7, string sofortversand) {

            this.jjmm = jjmm;
            this.apoIK = apoIK;
            this.pic = pic;
            this.ta1 = ta1;
            this.stapelId = stapelId;
            this.transactionsNr = transactionsNr;
            this.imageStatus = imageStatus;
            this.fk2 = fk2;
            this.woche = woche;
            this.kommentar = kommentar;
            this.abgabedatum = abgabedatum;
            this.gesamtBrutto = gesamtBrutto;
            this.zuzahlung = zuzahlung;
            this.versNr = versNr;
            this.pzn1 = pzn1;
            this.pzn2 = pzn2;
            this.pzn3 = pzn3;
            this.pzn4 = pzn4;
            this.pzn5 = pzn5;
            this.pzn6 = pzn6;
            this.pzn7 = pzn7;
            this.faktor1 = faktor1;
            this.faktor2 = faktor2;
            this.faktor3 = faktor3;
            this.faktor4 = faktor4;
            this.faktor5 = faktor5;
            this.faktor6 = faktor6;
            this.faktor7 = faktor7;
            this.taxe1 = taxe1;
            this.taxe2 = taxe2;
            this.taxe3 = taxe3;
            this.taxe4 = taxe4;
            this.taxe5 = taxe5;
            this.taxe6 = taxe6;
            this.taxe7 = taxe7;
            this.sofortversand = sofortversand;
        }

        public short getJjmm() {
            return jjmm;
        }

        public void setJjmm(short jjmm) {
            this.jjmm = jjmm;
        }

        public int getApoIK() {
            return apoIK;
        }

        public void setApoIK(int apoIK) {
            this.apoIK = apoIK;
        }

        public int getPic() {
            return pic;
        }

        public void setPic(int pic) {
            this.pic = pic;
        }

        public int getTA1() {
            return ta1;
        }

        public void setTA1(int ta1) {
            this.ta1 = ta1;
        }

        public short getImageStatus() {
            return imageStatus;
        }

        public void setImageStatus(short imageStatus) {
            this.imageStatus = imageStatus;
        }

        public short getFk2() {
            return fk2;
        }

        public void setFk2(short fk2) {
            this.fk2 = fk2;
        }

        public short getWoche() {
            return this.woche;
        }

        public void setWoche(short woche) {
            this.woche = woche;
        }

        /// <summary>
        /// The test is an exact match: only woche == 5 gives true, and any other value, 0 included,
        /// gives false.
        /// </summary>
        public Boolean is5teWoche() {
            return this.woche == 5;
        }

        public DateTime getAbgabedatum() {
            return abgabedatum;
        }

        public void setAbgabedatum(DateTime abgabedatum) {
            this.abgabedatum = abgabedatum;
        }

        public int getGesamtBrutto() {
            return gesamtBrutto;
        }

        public void setGesamtBrutto(int gesamtBrutto) {
            this.gesamtBrutto = gesamtBrutto;
        }

        public int getZuzahlung() {
            return zuzahlung;
        }

        public void setZuzahlung(int zuzahlung) {
            this.zuzahlung = zuzahlung;
        }

        public string getVersNr() {
            return versNr;
        }

        public void setVersNr(string versNr) {
            this.versNr = versNr;
        }

        public short getReferenzJJMM() {
            return referenzJJMM;
        }

        public void setReferenzJJMM(short referenzJJMM) {
            this.referenzJJMM = referenzJJMM;
        }

        public int getReferenzPIC() {
            return referenzPIC;
        }

        public void setReferenzPIC(int referenzPIC) {
            this.referenzPIC = referenzPIC;
        }

        /// <summary>
        /// Matches imageStatus against exactly one code, as isRuecklaeuferRezept does against
        /// another. Because the codes differ, the two checks can never both be true for the same
        /// record.
        /// </summary>
        public Boolean isFolgemonatRezept() {
            return (imageStatus == 98);
        }

        public Boolean isRuecklaeuferRezept() {
            return (imageStatus == 95);
        }

        /// <summary>
        /// True only for the four listed fk2 codes. This check is independent of imageStatus, so it
        /// can be true together with either status check.
        /// </summary>
        public Boolean isWiedereinreicher() {
            return (fk2 == 85 || fk2 == 86 || fk2 == 95 || fk2 == 96);
        }

        public long getReferenzStapelId() {
            return referenzStapelId;
        }

        public void setReferenzStapelId(long referenzStapelId) {
            this.referenzStapelId = referenzStapelId;
        }

        public long getStapelId() {
            return stapelId;
        }

        public void setStapelId(long stapelId) {
            this.stapelId = stapelId;
        }

        public long getPzn2() {
            return pzn2;
        }

        public void setPzn2(long pzn2) {
            this.pzn2 = pzn2;
        }

        public long getPzn3() {
            return pzn3;
        }

        public void setPzn3(long pzn3) {
            this.pzn3 = pzn3;
        }

        public long getPzn1() {
            return pzn1;
        }

        public void setPzn1(long pzn1) {
            this.pzn1 = pzn1;
        }

        public long getPzn4() {
            return pzn4;
        }

        public void setPzn4(long pzn4) {
            this.pzn4 = pzn4;
        }

        public long getPzn5() {
            return pzn5;
        }

        public void setPzn5(long pzn5) {
            this.pzn5 = pzn5;
        }

        public long getPzn6() {
            return pzn6;
        }

        public void setPzn6(long pzn6) {
            this.pzn6 = pzn6;
        }

        public long getPzn7() {
            return pzn7;
        }

        public void setPzn7(long pzn7) {
            this.pzn7 = pzn7;
        }

        public string getKommentar() {
            return kommentar;
        }

        public void setKommentar(string kommentar) {
            this.kommentar = kommentar;
        }

        public long getTransactionsNr() {
            return transactionsNr;
        }

        public void setTransactionsNr(long transactionsNr) {
            this.transactionsNr = transactionsNr;
        }

        public int getFaktor1() {
            return faktor1;
        }

        public void setFaktor1(int faktor1) {
            this.faktor1 = faktor1;
        }

        public int getFaktor2() {
            return faktor2;
        }

        public void setFaktor2(int faktor2) {
            this.faktor2 = faktor2;
        }

        public int getFaktor3() {
            return faktor3;
        }

        public void setFaktor3(int faktor3) {
            this.faktor3 = faktor3;
        }

        public int getFaktor4() {
            return faktor4;
        }

        public void setFaktor4(int faktor4) {
            this.faktor4 = faktor4;
        }

        public int getFaktor5() {
            return faktor5;
        }

        public void setFaktor5(int faktor5) {
            this.faktor5 = faktor5;
        }

        public int getFaktor6() {
            return faktor6;
        }

        public void setFaktor6(int faktor6) {
            this.faktor6 = faktor6;
        }

        public int getFaktor7() {
            return faktor7;
        }

        public void setFaktor7(int faktor7) {
            this.faktor7 = faktor7;
        }

        public int getTaxe1() {
            return taxe1;
        }

        public void setTaxe1(int taxe1) {
            this.taxe1 = taxe1;
        }

        public int getTaxe2() {
            return taxe2;
        }

        public void setTaxe2(int taxe2) {
            this.taxe2 = taxe2;
        }

        public int getTaxe3() {
            return taxe3;
        }

        public void setTaxe3(int taxe3) {
            this.taxe3 = taxe3;
        }

        public int getTaxe4() {
            return taxe4;
        }

        public void setTaxe4(int taxe4) {
            this.taxe4 = taxe4;
        }

        public int getTaxe5() {
            return taxe5;
        }

        public void setTaxe5(int taxe5) {
            this.taxe5 = taxe5;
        }

        public int getTaxe6() {
            return taxe6;
        }

        public void setTaxe6(int taxe6) {
            this.taxe6 = taxe6;
        }

        public int getTaxe7() {
            return taxe7;
        }

        public void setTaxe7(int taxe7) {
            this.taxe7 = taxe7;
        }

        public string getImageDataBase64() {
            return imageDataBase64;
        }

        public void setImageDataBase64(string imageDataBase64) {
            this.imageDataBase64 = imageDataBase64;
        }

        /// <summary>
        /// This overload with no argument reads the flag. The overload below with the same name and
        /// a bool argument writes it, so they differ only by their parameters.
        /// </summary>
        public Boolean IsHarteReferenz() {
            return isHarteReferenz;
        }

        public void IsHarteReferenz(Boolean isHarteReferenz) {
            this.isHarteReferenz = isHarteReferenz;
        }

        /// <summary>
        /// Leaves out betrSt, the original fields, imageDataBase64, vermerkDerApotheke and
        /// sofortversand. A null string is concatenated as empty text, and abgabedatum is formatted
        /// with the current culture.
        /// </summary>
        public override string ToString() {
            return "DetailsData [jjmm=" + jjmm + ", apoIK=" + apoIK + ", pic=" + pic + ", ta1=" + ta1 + ", stapelId=" + stapelId +
                ", transactionsNr=" + transactionsNr + ", imageStatus=" + imageStatus + ", fk2=" + fk2 + ", woche=" + woche + ", kommentar=" + kommentar +
                ", abgabedatum=" + abgabedatum + ", gesamtBrutto=" + gesamtBrutto + ", zuzahlung=" + zuzahlung + ", versNr=" + versNr + ", pzn1=" + pzn1 +
                ", pzn2=" + pzn2 + ", pzn3=" + pzn3 + ", pzn4=" + pzn4 + ", pzn5=" + pzn5 + ", pzn6=" + pzn6 + ", pzn7=" + pzn7 + ", faktor1=" + faktor1 +
                ", faktor2=" + faktor2 + ", faktor3=" + faktor3 + ", faktor4=" + faktor4 + ", faktor5=" + faktor5 + ", faktor6=" + faktor6 + ", faktor7=" + faktor7 +
                ", taxe1=" + taxe1 + ", taxe2=" + taxe2 + ", taxe3=" + taxe3 + ", taxe4=" + taxe4 + ", taxe5=" + taxe5 + ", taxe6=" + taxe6 + ", taxe7=" + taxe7 + ", referenzJJMM=" + referenzJJMM +
                ", referenzPIC=" + referenzPIC + ", referenzTA1=" + referenzTA1 + ", referenzStapelId=" + referenzStapelId 
                + ", isAnderemRezeptZugeordnet=" + isAnderemRezeptZugeordnet + ", isHarteReferenz=" + isHarteReferenz + "]";
        }

        /// <summary>
        /// Integer division drops the last two digits, and the result is then moved into the 2000s.
        /// Example: jjmm 2403 gives 2403 / 100 = 24, plus 2000, which is 2024. A jjmm of 0 gives
        /// 2000.
        /// </summary>
        public short getJJJJ() {
            int jjjj = (jjmm / 100);
            return (short)(jjjj + 2000);
        }

        /// <summary>
        /// Both values must be strictly positive. Zero or a negative value in either field means
        /// there is no reference, whatever referenzTA1 or referenzStapelId contain.
        /// </summary>
        public Boolean hasReferenz() {
            return (referenzJJMM > 0 && referenzPIC > 0);
        }

        /// <summary>
        /// Divides in double precision. Example: 2599 becomes 25.99, and -150 becomes -1.5. A value
        /// of 0 returns 0 at once.
        /// </summary>
        public double getGesamtBruttoAsEuro() {
            if (gesamtBrutto == 0) {
                return 0;
            }

            return (double)gesamtBrutto / (double)100;
        }

        /// <summary>
        /// Same conversion as for the gross amount. Example: zuzahlung 500 gives 5.0.
        /// </summary>
        public double getZuzahlungAsEuro() {
            if (zuzahlung == 0) {
                return 0;
            }

            return (double)zuzahlung / (double)100;
        }

        /// <summary>
        /// The seven taxe helpers all follow this pattern: 0 stays 0, otherwise the value is
        /// divided by 100. Example: 1234 gives 12.34.
        /// </summary>
        public double getTaxe1AsEuro() {
            if (taxe1 == 0) {
                return 0;
            }

            return (double)taxe1 / (double)100;
        }

        public double getTaxe2AsEuro() {
            if (taxe2 == 0) {
                return 0;
            }

            return (double)taxe2 / (double)100;
        }

        public double getTaxe3AsEuro() {
            if (taxe3 == 0) {
                return 0;
            }

            return (double)taxe3 / (double)100;
        }

        public double getTaxe4AsEuro() {
            if (taxe4 == 0) {
                return 0;
            }

            return (double)taxe4 / (double)100;
        }

        public double getTaxe5AsEuro() {
            if (taxe5 == 0) {
                return 0;
            }

            return (double)taxe5 / (double)100;
        }

        public double getTaxe6AsEuro() {
            if (taxe6 == 0) {
                return 0;
            }

            return (double)taxe6 / (double)100;
        }

        /// <summary>
        /// This is the last of the seven taxe conversions. Any change to the rounding or the
        /// divisor has to be made in all seven methods.
        /// </summary>
        public double getTaxe7AsEuro() {
            if (taxe7 == 0) {
                return 0;
            }

            return (double)taxe7 / (double)100;
        }

        /// <summary>
        /// Null and the empty string both count as no note. A string made only of spaces has a
        /// length above 0 and therefore counts as a note.
        /// </summary>
        public Boolean hasVermerkDerApotheke() {
            if (vermerkDerApotheke == null) {
                return false;
            }

            if (vermerkDerApotheke.Length == 0) {
                return false;
            }

            return true;
        }
    }
}
