/*
 * Holds one prescription image's check data as public fields that round-trip through
 * XmlSerializer, mostly as triplets of a value, an Error text and a state byte, plus seven
 * parallel position slots for pzn, faktor and taxe. Helper methods read these fields: they turn
 * plausiKategorieId into colour categories, cent integers into euro doubles, date strings into
 * DateTime, and the digits in status6789 into flags. Equality, hashing and ordering all depend
 * only on imageId. A linked ImageApoAbgleich must be set through setImageApoAbgleich before
 * hasVermerk or GetTypeOfDosierPattern is called. Two static methods read or update rows in
 * apoabgleich..FlatRezepte directly over ADO.NET.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;

using DevExpress.Xpo;

using static De.BradeFen.CommonLib.Objects.Online.Enums;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich {
  /// <summary>
  /// Each public field carries an XmlElement name and is serialized. The private fields further
  /// down are not serialized, because XmlSerializer writes only public fields and properties, so
  /// the linked image and the change flag are lost after a round trip.
  /// </summary>
  [XmlRoot("FlatRezept")]
  public class FlatRezept : ICloneable ,IComparable<FlatRezept> {
    /// <summary>
    /// Identity key for the whole class: Equals, GetHashCode and CompareTo look only at this value,
    /// so two instances with the same imageId count as the same prescription.
    /// </summary>
    [XmlElement("imageId")]
    public long imageId;
    [XmlElement("apoIK9Stellig")]
    public int apoIK9Stellig;
    [XmlElement("isHilfsmittelRezept")]
    public bool isHilfsmittelRezept;

    [XmlElement("isAdHocPlausi")]
    public bool isAdHocPlausi;

    /// <summary>
    /// Compared against COKategorienErg values by isRot, isGelb, isGruen, isErledigt and
    /// isNotAbrechnungsfaehig; the byte is widened to short for each comparison.
    /// </summary>
    [XmlElement("plausiKategorieId")]
    public byte plausiKategorieId;
    [XmlElement("plausiText")]
    public string plausiText;
    [XmlElement("plausiAufrufCounter")]
    public short plausiAufrufCounter;
    [XmlElement("sniMonat")]
    public short sniMonat;
    [XmlElement("mandantbereich")]
    public byte mandantbereich;
    [XmlElement("isCytoRezept")]
    public bool isCytoRezept;
    [XmlElement("isPruefungAufGenehmigungDerKasse")]
    public bool isPruefungAufGenehmigungDerKasse;
    [XmlElement("isPruefungAufVersorgungsZeitraum")]
    public bool isPruefungAufVersorgungsZeitraum;
    [XmlElement("isPruefungAufEmpfangsbestaetigungDurchVersicherten")]
    public bool isPruefungAufEmpfangsbestaetigungDurchVersicherten;
    [XmlElement("isPruefungAufMassKarte")]
    public bool isPruefungAufMassKarte;
    [XmlElement("isPruefungAufArztUnterschriftStempel")]
    public bool isPruefungAufArztUnterschriftStempel;
    [XmlElement("isPruefungAufFristueberschreitung")]
    public bool isPruefungAufFristueberschreitung;
    [XmlElement("isHerstellerAnzeigen")]
    public bool isHerstellerAnzeigen;
    [XmlElement("isArztBelegNrMitBetriebstaetenNrAbgleich")]
    public bool isArztBelegNrMitBetriebstaetenNrAbgleich;
    [XmlElement("isUseFiveRXDataForPosition")]
    public bool isUseFiveRXDataForPosition;
    [XmlElement("isPruefeZuzahlungGebPflicht")]
    public bool isPruefeZuzahlungGebPflicht;
    [XmlElement("isPruefeAbrechFrist")]
    public bool isPruefeAbrechFrist;
    [XmlElement("isPruefeHinweisDosierung9999011")]
    public bool isPruefeHinweisDosierung9999011;
    [XmlElement("isPruefeNichtVerfuegbarkeitPZNbeiFaktor56")]
    public bool isPruefeNichtVerfuegbarkeitPZNbeiFaktor56;
    [XmlElement("isPruefeEntlassFirstueberschreitung")]
    public bool isPruefeEntlassFirstueberschreitung;
    [XmlElement("isPruefeBTMHoechstmengen")]
    public bool isPruefeBTMHoechstmengen;
    [XmlElement("isPruefeTRezepte")]
    public bool isPruefeTRezepte;
    [XmlElement("isPruefeGuenstigeAbgabeImGenerischenMarkt")]
    public bool isPruefeGuenstigeAbgabeImGenerischenMarkt;
    [XmlElement("isPruefePreisAnker")]
    public bool isPruefePreisAnker;
    [XmlElement("isPruefeNoctu")]
    public bool isPruefeNoctu;
    [XmlElement("indexOfDosierungsCheckBtmFertigArznei")]
    public int indexOfDosierungsCheckBtmFertigArznei;
    [XmlElement("isPruefeDosierungForBTMs")]
    public bool isPruefeDosierungForBTMs;
    [XmlElement("isNichtverfuegbarkeitFaktor5Oder6LiegtVor")]
    public bool isNichtverfuegbarkeitFaktor5Oder6LiegtVor;
    [XmlElement("isRezepturDosierungPzn9999011LiegtVor")]
    public bool isRezepturDosierungPzn9999011LiegtVor;
    [XmlElement("isEntlassFirstueberschreitungDetected")]
    public bool isEntlassFirstueberschreitungDetected;
    [XmlElement("isBTMHoechstmengenDetected")]
    public bool isBTMHoechstmengenDetected;
    [XmlElement("isTRezeptDetected")]
    public bool isTRezeptDetected;
    [XmlElement("isGuenstigeAbgabeImGenerischenMarktDetected")]
    public bool isGuenstigeAbgabeImGenerischenMarktDetected;
    [XmlElement("isPreisAnkerDetected")]
    public bool isPreisAnkerDetected;
    
    
    /// <summary>
    /// From here on, most values come with an Error string and a state byte; the static helpers
    /// IsFieldUnvollstaendig and IsFieldNotAbrechenbar read such a state byte.
    /// </summary>
    [XmlElement("muster16Id")]
    public int muster16Id;
    [XmlElement("muster16IdError")]
    public string muster16IdError;
    [XmlElement("stateMuster16Id")]
    public byte stateMuster16Id;


    /// <summary>
    /// Amount in cents: getZuzahlungAsEuro divides it by 100, so 1250 becomes 12.50.
    /// </summary>
    [XmlElement("gesamtZuzahlung")]
    public int gesamtZuzahlung;
    [XmlElement("gesamtZuzahlungError")]
    public string gesamtZuzahlungError;
    [XmlElement("stateGesamtZuzahlung")]
    public byte stateGesamtZuzahlung;


    /// <summary>
    /// Cent amount compared directly with grenzBetragInCent in isRezeptwertGroesserGleichBetrag and
    /// turned into euros by getGesamtBruttoAsEuro.
    /// </summary>
    [XmlElement("gesamtBrutto")]
    public int gesamtBrutto;
    [XmlElement("gesamtBruttoError")]
    public string gesamtBruttoError;
    [XmlElement("stateGesamtBrutto")]
    public byte stateGesamtBrutto;


    /// <summary>
    /// Kept as text and parsed only on demand by getDateTimeFromString, which accepts lengths 6, 8
    /// or 10 with or without dots; any other text yields DateTime.MinValue.
    /// </summary>
    [XmlElement("abgabeDatum")]
    public string abgabeDatum;
    [XmlElement("abgabeDatumError")]
    public string abgabeDatumError;
    [XmlElement("stateAbgabeDatum")]
    public byte stateAbgabeDatum;

    [XmlElement("ausstellungsDatum")]
    public string ausstellungsDatum;
    [XmlElement("ausstellungsDatumError")]
    public string ausstellungsDatumError;
    [XmlElement("stateAusstellungsDatum")]
    public byte stateAusstellungsDatum;

    [XmlElement("geburtsDatum")]
    public string geburtsDatum;
    [XmlElement("geburtsDatumError")]
    public string geburtsDatumError;
    [XmlElement("stateGeburtsDatum")]
    public byte stateGeburtsDatum;

    [XmlElement("gueltigBisDatum")]
    public string gueltigBisDatum;
    [XmlElement("gueltigBisDatumError")]
    public string gueltigBisDatumError;
    [XmlElement("stateGueltigBisDatum")]
    public byte stateGueltigBisDatum;
    
    /// <summary>
    /// Free text that is searched only for the digits 6, 7, 8 and 9; IsBVG, isHilfsmittel,
    /// isImpfstoff, IsSprStB and wasStatus6789Changed test only whether each digit is present.
    /// </summary>
    [XmlElement("status6789Error")]
    public string status6789Error;
    [XmlElement("status6789")]
    public string status6789;
    [XmlElement("stateStatus6789")]
    public byte stateStatus6789;

    [XmlElement("versichertenNrError")]
    public string versichertenNrError;
    [XmlElement("versichertenNr")]
    public string versichertenNr;
    [XmlElement("stateVersichertenNr")]
    public byte stateVersichertenNr;

    [XmlElement("versichertenStatusError")]
    public string versichertenStatusError;
    [XmlElement("versichertenStatus")]
    public string versichertenStatus;
    [XmlElement("stateVersichertenStatus")]
    public byte stateVersichertenStatus;

    [XmlElement("arztNrNeu")]
    public string arztNrNeu;
    [XmlElement("arztNrNeuError")]
    public string arztNrNeuError;
    [XmlElement("stateArztNrNeu")]
    public byte stateArztNrNeu;

    [XmlElement("kassenIK")]
    public int kassenIK;
    [XmlElement("kassenIKError")]
    public string kassenIKError;
    [XmlElement("stateKassenIK")]
    public byte stateKassenIK;
    /// <summary>
    /// Pipe-separated list of alternative values; getKassenIKAuswahlList splits it and
    /// isChoiceKassenIKAvailable reports whether it is non-empty.
    /// </summary>
    [XmlElement("choiceKassenIK")]
    public string choiceKassenIK;

    [XmlElement("isBegruendungsplichtig")]
    public bool isBegruendungsplichtig;
    [XmlElement("begruendungsplichtigError")]
    public string begruendungsplichtigError;
    [XmlElement("stateBegruendungsplichtig")]
    public byte stateBegruendungsplichtig;

    [XmlElement("isGebuehrenfrei")]
    public bool isGebuehrenfrei;
    [XmlElement("gebuehrenfreiError")]
    public string gebuehrenfreiError;
    [XmlElement("stateGebuehrenfrei")]
    public byte stateGebuehrenfrei;

    [XmlElement("isGebuehrenpflichtig")]
    public bool isGebuehrenpflichtig;
    [XmlElement("gebuehrenpflichtigError")]
    public string gebuehrenpflichtigError;
    [XmlElement("stateGebuehrenpflichtig")]
    public byte stateGebuehrenpflichtig;

    [XmlElement("isNoctu")]
    public bool isNoctu;
    [XmlElement("noctuError")]
    public string noctuError;
    [XmlElement("stateNoctu")]
    public byte stateNoctu;

    [XmlElement("isArbeitsunfall")]
    public bool isArbeitsunfall;
    [XmlElement("arbeitsunfallError")]
    public string arbeitsunfallError;
    [XmlElement("stateArbeitsunfall")]
    public byte stateArbeitsunfall;

    [XmlElement("isAutIdem1")]
    public bool isAutIdem1;
    [XmlElement("autIdem1Error")]
    public string autIdem1Error;
    [XmlElement("stateAutIdem1")]
    public byte stateAutIdem1;

    [XmlElement("isAutIdem2")]
    public bool isAutIdem2;
    [XmlElement("autIdem2Error")]
    public string autIdem2Error;
    [XmlElement("stateAutIdem2")]
    public byte stateAutIdem2;

    [XmlElement("isAutIdem3")]
    public bool isAutIdem3;
    [XmlElement("autIdem3Error")]
    public string autIdem3Error;
    [XmlElement("stateAutIdem3")]
    public byte stateAutIdem3;

    // Prüfvorgaben
    [XmlElement("isPruefungAufVersorgungsZeitraumErforderlich")]
    public bool isPruefungAufVersorgungsZeitraumErforderlich;
    [XmlElement("pruefungAufVersorgungsZeitraumError")]
    public string pruefungAufVersorgungsZeitraumError;
    [XmlElement("isPruefungAufArztUnterschriftStempelErforderlich")]
    public bool isPruefungAufArztUnterschriftStempelErforderlich;
    [XmlElement("pruefungAufArztUnterschriftStempelError")]
    public string pruefungAufArztUnterschriftStempelError;
    [XmlElement("isPruefungAufGenehmigungDerKasseErforderlich")]
    public bool isPruefungAufGenehmigungDerKasseErforderlich;
    [XmlElement("pruefungAufGenehmigungDerKasseError")]
    public string pruefungAufGenehmigungDerKasseError;
    [XmlElement("isPruefungAufMasskarteErforderlich")]
    public bool isPruefungAufMasskarteErforderlich;
    [XmlElement("pruefungAufMasskarteError")]
    public string pruefungAufMasskarteError;
    [XmlElement("isPruefungAufEmfangsbestaetigungDurchVersichertenErforderlich")]
    public bool isPruefungAufEmfangsbestaetigungDurchVersichertenErforderlich;
    [XmlElement("pruefungAufEmfangsbestaetigungDurchVersichertenError")]
    public string pruefungAufEmfangsbestaetigungDurchVersichertenError;

    [XmlElement("isArztbelegNrMitBetrStNrAbgleichErforderlich")]
    public bool isArztbelegNrMitBetrStNrAbgleichErforderlich;

    [XmlElement("isFristCheckErforderlich")]    
    public bool isFristCheckErforderlich;

    // Prüfungsergebnisse
    [XmlElement("pruefungAufVersorgungsZeitraum")]
    public string pruefungAufVersorgungsZeitraum;
    [XmlElement("pruefungAufArztUnterschriftStempel")]
    public string pruefungAufArztUnterschriftStempel;
    [XmlElement("pruefungAufGenehmigungDerKasse")]
    public string pruefungAufGenehmigungDerKasse;
    [XmlElement("pruefungAufMasskarte")]
    public string pruefungAufMasskarte;
    [XmlElement("pruefungAufEmfangsbestaetigungDurchVersicherten")]
    public string pruefungAufEmfangsbestaetigungDurchVersicherten;

    [XmlElement("betriebsstaettenNr")]
    public string betriebsstaettenNr;
    [XmlElement("betriebsstaettenNrError")]
    public string betriebsstaettenNrError;
    [XmlElement("stateBetriebsstaettenNr")]
    public byte stateBetriebsstaettenNr;

    [XmlElement("arztBelegNr")]
    public string arztBelegNr;
    [XmlElement("arztBelegNrError")]
    public string arztBelegNrError;
    [XmlElement("stateArztBelegNr")]
    public byte stateArztBelegNr;

    /// <summary>
    /// Seven parallel position slots: pznN, faktorN and taxeN with the same N describe the same
    /// line, and getPackungsAnzahlAt maps a 1-based position to faktorN.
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
    [XmlElement("pzn1Error")]
    public string pzn1Error;
    [XmlElement("pzn2Error")]
    public string pzn2Error;
    [XmlElement("pzn3Error")]
    public string pzn3Error;
    [XmlElement("pzn4Error")]
    public string pzn4Error;
    [XmlElement("pzn5Error")]
    public string pzn5Error;
    [XmlElement("pzn6Error")]
    public string pzn6Error;
    [XmlElement("pzn7Error")]
    public string pzn7Error;
    [XmlElement("statePZN1")]
    public byte statePZN1;
    [XmlElement("statePZN2")]
    public byte statePZN2;
    [XmlElement("statePZN3")]
    public byte statePZN3;
    [XmlElement("statePZN4")]
    public byte statePZN4;
    [XmlElement("statePZN5")]
    public byte statePZN5;
    [XmlElement("statePZN6")]
    public byte statePZN6;
    [XmlElement("statePZN7")]
    public byte statePZN7;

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
    [XmlElement("faktor1Error")]
    public string faktor1Error;
    [XmlElement("faktor2Error")]
    public string faktor2Error;
    [XmlElement("faktor3Error")]
    public string faktor3Error;
    [XmlElement("faktor4Error")]
    public string faktor4Error;
    [XmlElement("faktor5Error")]
    public string faktor5Error;
    [XmlElement("faktor6Error")]
    public string faktor6Error;
    [XmlElement("faktor7Error")]
    public string faktor7Error;
    [XmlElement("stateFaktor1")]
    public byte stateFaktor1;
    [XmlElement("stateFaktor2")]
    public byte stateFaktor2;
    [XmlElement("stateFaktor3")]
    public byte stateFaktor3;
    [XmlElement("stateFaktor4")]
    public byte stateFaktor4;
    [XmlElement("stateFaktor5")]
    public byte stateFaktor5;
    [XmlElement("stateFaktor6")]
    public byte stateFaktor6;
    [XmlElement("stateFaktor7")]
    public byte stateFaktor7;

    /// <summary>
    /// Cent amounts; isRezeptwertGroesserGleichBetrag adds all seven, and getTaxeNAsEuro divides
    /// each by 100.
    /// </summary>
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
    [XmlElement("taxe1Error")]
    public string taxe1Error;
    [XmlElement("taxe2Error")]
    public string taxe2Error;
    [XmlElement("taxe3Error")]
    public string taxe3Error;
    [XmlElement("taxe4Error")]
    public string taxe4Error;
    [XmlElement("taxe5Error")]
    public string taxe5Error;
    [XmlElement("taxe6Error")]
    public string taxe6Error;
    [XmlElement("taxe7Error")]
    public string taxe7Error;
    [XmlElement("stateTaxe1")]
    public byte stateTaxe1;
    [XmlElement("stateTaxe2")]
    public byte stateTaxe2;
    [XmlElement("stateTaxe3")]
    public byte stateTaxe3;
    [XmlElement("stateTaxe4")]
    public byte stateTaxe4;
    [XmlElement("stateTaxe5")]
    public byte stateTaxe5;
    [XmlElement("stateTaxe6")]
    public byte stateTaxe6;
    [XmlElement("stateTaxe7")]
    public byte stateTaxe7;
    [XmlElement("arztVerordZeile")]
    public string arztVerordZeile;
    [XmlElement("arztVerordZeileError")]
    public string arztVerordZeileError;
    [XmlElement("stateArztVerordZeile")]
    public byte stateArztVerordZeile;

    private bool isGesichetet;

    /// <summary>
    /// Not serialized and null after construction; hasVermerk and GetTypeOfDosierPattern
    /// dereference it, so they throw NullReferenceException until setImageApoAbgleich has been
    /// called.
    /// </summary>
    private ImageApoAbgleich imageApoAbgleich;
    /// <summary>
    /// In-memory flag that is set only through setHasChanges and read by hasChanges; this class
    /// never sets it by itself when a field changes.
    /// </summary>
    private bool isChanged;


    /// <summary>
    /// Delegates to the linked image's hasBemerkung and needs setImageApoAbgleich to have been
    /// called first.
    /// </summary>
    public bool hasVermerk() {
      return imageApoAbgleich.hasBemerkung();
    }


    public void setIsGesichtet(bool value) {
      isGesichetet = value;
    }

    public ImageApoAbgleich getImageApoAbgleich() {
      return imageApoAbgleich;
    }

    public void setImageApoAbgleich(ImageApoAbgleich imageApoAbgleich) {
      this.imageApoAbgleich = imageApoAbgleich;
    }

    public bool hasChanges() {
      return isChanged;
    }

    public void setHasChanges(bool isChanged) {
      this.isChanged = isChanged;
    }

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor; every field starts at its default,
    /// meaning 0, false or null.
    /// </summary>
    public FlatRezept() {
    }

    /// <summary>
    /// Only NOCTU_ROT counts as not billable here, while isRot also accepts APODATEN_ROT and ROT,
    /// so every not-billable record is also red but not the reverse.
    /// </summary>
    public bool isNotAbrechnungsfaehig() { 
      return plausiKategorieId == (short)COKategorienErg.NOCTU_ROT;
    }

    public bool isRot() {
      return plausiKategorieId == (short)COKategorienErg.NOCTU_ROT || plausiKategorieId == (short)COKategorienErg.APODATEN_ROT || plausiKategorieId == (short)COKategorienErg.ROT;
    }

    public bool isGelb() {
      return plausiKategorieId == (short)COKategorienErg.ROEKONTROLLE;
    }

    /// <summary>
    /// NOKATEGORIE counts as green, so a record without a category is treated like a checked green
    /// one.
    /// </summary>
    public bool isGruen() {
      return plausiKategorieId == (short)COKategorienErg.GRUEN || plausiKategorieId == (short)COKategorienErg.NOKATEGORIE;
    }

    public bool isErledigt() {
      return plausiKategorieId == (short)COKategorienErg.ERLEDIGT;
    }

    /// <summary>
    /// Checks the stored total and the sum of the seven position taxes against the limit, so either
    /// one reaching it is enough. For a cytostatic prescription, signalled by the parameter and not
    /// by the isCytoRezept field, taxe2 and taxe3 are left out: taxe1..3 = 1000, 2000, 3000 gives
    /// 6000 minus 5000 = 1000. With gesamtBrutto 5000 and a limit of 4000 the result is still true.
    /// </summary>
    public bool isRezeptwertGroesserGleichBetrag(int grenzBetragInCent, bool isZytoRezept) {
      int retaxBrutto = taxe1 + taxe2 + taxe3 + taxe4 + taxe5 + taxe6 + taxe7;
      if (isZytoRezept==true) {
        retaxBrutto = retaxBrutto - taxe2 - taxe3;  
      }
      return (gesamtBrutto >= grenzBetragInCent || retaxBrutto >= grenzBetragInCent);
    }

    /// <summary>
    /// Converts cents to euros; the zero branch gives the same result as the division. The int
    /// callers are widened to double implicitly, e.g. 1234 becomes 12.34.
    /// </summary>
    private double getDouble(double value) {
      if (value == 0.0) {
        return 0.0;
      } else {
        return value / 100.0;
      }
    }

    public double getZuzahlungAsEuro() {
      return getDouble(gesamtZuzahlung);
    }

    public double getGesamtBruttoAsEuro() {
      return getDouble(gesamtBrutto);
    }

    public double getTaxe1AsEuro() {
      return getDouble(taxe1);
    }

    public double getTaxe2AsEuro() {
      return getDouble(taxe2);
    }

    public double getTaxe3AsEuro() {
      return getDouble(taxe3);
    }

    public double getTaxe4AsEuro() {
      return getDouble(taxe4);
    }

    public double getTaxe5AsEuro() {
      return getDouble(taxe5);
    }

    public double getTaxe6AsEuro() {
      return getDouble(taxe6);
    }

    public double getTaxe7AsEuro() {
      return getDouble(taxe7);
    }

    /// <summary>
    /// Erwartet Daten im Format 'dd.MM.yy' oder 'ddMMyy' oder ddMMyyyy' oder 'dd.MM.yyyy'.
    /// Bei eingabefehler wird DateTime.MinValue zurückgeliefert.
    /// </summary>
    private DateTime getDateTimeFromString(string value) {
      // A dot counts only when IndexOf returns more than 0, so a leading dot falls through to the
      // undotted formats. A null value throws inside the try and also ends as MinValue. The null
      // provider means the current culture, and two-digit years are placed in a century by that
      // culture's calendar; "010520" becomes 1 May 2020.
      try {
        if (value.IndexOf('.') > 0) {
          if (value.Length == 8) {
            return DateTime.ParseExact(value, "dd.MM.yy", null);
          } else if (value.Length == 10) {
            return DateTime.ParseExact(value, "dd.MM.yyyy", null);
          }
        } else {
          if (value.Length == 6) {
            return DateTime.ParseExact(value, "ddMMyy", null);
          } else if (value.Length == 8) {
            return DateTime.ParseExact(value, "ddMMyyyy", null);
          }
        }
        
        return DateTime.MinValue;
      } catch {
        return DateTime.MinValue;
      }
    }

    /// <summary>
    /// Needs the linked image to be set; every image that is not BTM is treated as M16.
    /// </summary>
    public TypeOfDosierPattern GetTypeOfDosierPattern()
    {
      if(getImageApoAbgleich().isBTM())
      {
        return TypeOfDosierPattern.BTM;
      }
      return TypeOfDosierPattern.M16;
    }

    /// <summary>
    /// Callers have to check for DateTime.MinValue, because parse errors are not reported any other
    /// way.
    /// </summary>
    public DateTime getAbgabedatumAsDate() {
      return getDateTimeFromString(abgabeDatum);
    }

    public DateTime getAusstelldatumAsDate() {
      return getDateTimeFromString(ausstellungsDatum);
    }

    public DateTime getGeburtsdatumAsDate() {
      return getDateTimeFromString(geburtsDatum);
    }

    /// <summary>
    /// State 3 marks an incomplete field; since IsFieldNotAbrechenbar treats every non-zero state
    /// as not billable, state 3 is both at once.
    /// </summary>
    public static bool IsFieldUnvollstaendig(byte fieldState) {
      return fieldState == 3;
    }

    public static bool IsFieldNotAbrechenbar(byte fieldState) {
      return fieldState != 0;
    }

    /// <summary>
    /// Requires the exact same runtime type, so a subclass instance never equals a base instance
    /// even when the imageId matches.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj == null || GetType() != obj.GetType()) {
        return false;
      }
      FlatRezept other = (FlatRezept)obj;
      return this.imageId == other.imageId;
    }

    /// <summary>
    /// Derived from imageId alone, which keeps it consistent with Equals: equal ids give equal
    /// hashes.
    /// </summary>
    public override int GetHashCode() {
      return (imageId.ToString() ?? "").GetHashCode();
    }

    /// <summary>
    /// The copy shares the same ImageApoAbgleich instance with the source and also copies the
    /// isChanged and isGesichetet flags; changing the image through one object affects the other.
    /// </summary>
    public object Clone() {
      //teste auf flache kopie
      return this.MemberwiseClone();
    }
    /// <summary>
    /// If the old value is null, the method reports a change only when the current value is
    /// non-empty. Otherwise it compares whether each of the digits 6 to 9 is present, so order and
    /// repeats do not matter: "67" against "76" gives false, and "6" against "68" gives true.
    /// status6789 itself must not be null, because its Length and IndexOf are called without a
    /// check.
    /// </summary>
    public bool wasStatus6789Changed(string oldStatus6789) {
      if (oldStatus6789==null && status6789.Length>0) {
        return true;
      }
      if (oldStatus6789==null && status6789.Length==0) {
        return false;
      }

      //suche in Status nach 6,7,8,9 und vergleiche diese, wenn eines davon anders ist, dann true
      if (status6789.IndexOf("6") >= 0 != oldStatus6789.IndexOf("6") >= 0) {
        return true;
      }
      if (status6789.IndexOf("7") >= 0 != oldStatus6789.IndexOf("7") >= 0) {
        return true;
      }
      if (status6789.IndexOf("8") >= 0 != oldStatus6789.IndexOf("8") >= 0) {
        return true;
      }
      if (status6789.IndexOf("9") >= 0 != oldStatus6789.IndexOf("9") >= 0) {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Passes the parsed date to Tools.getDateYYYYMMTT; an unparseable abgabeDatum arrives there as
    /// DateTime.MinValue.
    /// </summary>
    public int getAbgabedatumAsYYYYMMDD() {
      return Tools.getDateYYYYMMTT(getAbgabedatumAsDate());
    }

    /// <summary>
    /// Pads day, month and year by hand, e.g. 5 March 2021 becomes "05.03.2021"; an unparseable
    /// date becomes "01.01.0001".
    /// </summary>
    public string getAbgabedatumAsDDpMMpYYYY() {
      DateTime dt = getAbgabedatumAsDate();
      int yyyy = dt.Year;
      int MM = dt.Month;
      int dd = dt.Day;
      string yyyyStr = String.Format("{0:D4}", yyyy);
      string MMStr = String.Format("{0:D2}", MM);
      string ddStr = String.Format("{0:D2}", dd);
      return ddStr + "." + MMStr + "." + yyyyStr;
    }

    /// <summary>
    /// The year is cut to two digits with yyyy % 100, so 2021 gives "21" and a failed parse gives
    /// "01.01.01".
    /// </summary>
    public string getAbgabedatumAsDDpMMpYY() {
      DateTime dt = getAbgabedatumAsDate();
      int yyyy = dt.Year;
      int MM = dt.Month;
      int dd = dt.Day;
      string yyStr = String.Format("{0:D2}", yyyy % 100);
      string MMStr = String.Format("{0:D2}", MM);
      string ddStr = String.Format("{0:D2}", dd);
      return ddStr + "." + MMStr + "." + yyStr;
    }

    /// <summary>
    /// Unlike wasStatus6789Changed, these digit checks accept a null status and return false.
    /// </summary>
    internal bool IsBVG() {
      if (status6789 == null) {
        return false;
      } else {
        return status6789.IndexOf("6") > -1;
      }
    }

    internal bool isHilfsmittel() {
      if (status6789 == null) {
        return false;
      } else {
        return status6789.IndexOf("7") > -1;
      }
    }

    internal bool isImpfstoff() {
      if (status6789 == null) {
        return false;
      } else {
        return status6789.IndexOf("8") > -1;
      }
    }

    public bool IsSprStB() {
      if (status6789 == null) {
        return false;
      } else {
        return status6789.IndexOf("9") > -1;
      }
    }

    /// <summary>
    /// Shows only the two identifying fields, not the check results.
    /// </summary>
    public override string ToString() {
      return "imageId: " + imageId + ", apoIK9Stellig: " + apoIK9Stellig;
    }

    /// <summary>
    /// Null and the empty string both mean that no alternatives are available.
    /// </summary>
    public bool isChoiceKassenIKAvailable() {
      if (choiceKassenIK==null || choiceKassenIK.Length==0) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Never returns null. Null or empty input gives an empty list, and empty pieces between pipes
    /// are kept, so "a||b" gives three entries, the middle one empty.
    /// </summary>
    private List<string> getListOfChoices(string data) {
      List<string> list = new List<string>();
      if (data!=null && data.Length>0) {
        string[] splitArray = data.Split(new char[] { '|' });
        if (splitArray != null) {
          foreach (String elem in splitArray) {
            list.Add(elem);
          }
        }
      }
      return list;
    }

    /// <summary>
    /// Builds a new list on every call, so changing the list does not change choiceKassenIK.
    /// </summary>
    public List<string> getKassenIKAuswahlList() {
      return getListOfChoices(choiceKassenIK);
    }

    /// <summary>
    /// Diese liefert den Rezeptwert für eine Image.ImageId.
    /// Ist zu der ImageId kein Eintrag vorhanden, dann wird null zurück geliefert!
    /// </summary>
    public static Rezeptwert getRezeptwertForImageId(long imageId) {
      SqlConnection conn = null;
      SqlCommand cmd = null;
      SqlDataReader rdr = null;

      Rezeptwert rezeptwert = null;
      try {
        // Opens a new connection per call, reads at most the first matching row and returns null
        // when there is none. Any exception is logged together with the imageId and rethrown, and
        // the finally block closes the reader and the connection in both cases.
        conn = DBCoreLib.DBWork.getConnectionForCatalogAPOABGLEICH();
        cmd = conn.CreateCommand();
        conn.Open();

        cmd.CommandText =
          "SELECT GesamtBrutto, GesamtZuzahlung, PlausiKategorie " +
          "FROM apoabgleich..FlatRezepte " +
          "WHERE ImageId = @imageId";

        cmd.Prepare();
        cmd.Parameters.Add("@imageId", SqlDbType.BigInt);
        cmd.Parameters["@imageId"].Value = imageId;

        rdr = cmd.ExecuteReader();
        // Ordinals can be resolved before Read because the result schema is known even when no row
        // matches.
        int gesamtBruttoOrdinal = rdr.GetOrdinal("GesamtBrutto");
        int gesamtZuzahlungOrdinal = rdr.GetOrdinal("GesamtZuzahlung");
        int plausiKategorieOrdinal = rdr.GetOrdinal("PlausiKategorie");

        if (rdr.Read()) {
          double gesamtBrutto = rdr.GetSqlMoney(gesamtBruttoOrdinal).ToDouble();
          double gesamtZuzahlung = rdr.GetSqlMoney(gesamtZuzahlungOrdinal).ToDouble();
          byte plausiKategorie = rdr.GetByte(plausiKategorieOrdinal);
          rezeptwert = new Rezeptwert(gesamtBrutto, gesamtZuzahlung, plausiKategorie);
        }
        return rezeptwert;
      } catch (Exception exp) {
        Log.getInstance().error(nameof(FlatRezept), "Exception bei Methode: " + nameof(getRezeptwertForImageId) + "(): " + imageId + "\n\n" + exp);
        throw;
      } finally {
        if (rdr != null) {
          rdr.Close();
          rdr.Dispose();
        }
        if (conn != null) {
          conn.Close();
          conn.Dispose();
        }
      }
    }

    /// <summary>
    /// Positions are 1-based; 0, 8 or any other value gives -1 instead of throwing.
    /// </summary>
    public int getPackungsAnzahlAt(int position) {
      if (position == 1) {
        return faktor1;
      } else if (position == 2) {
        return faktor2;
      } else if (position == 3) {
        return faktor3;
      } else if (position == 4) {
        return faktor4;
      } else if (position == 5) {
        return faktor5;
      } else if (position == 6) {
        return faktor6;
      } else if (position == 7) {
        return faktor7;
      } else {
        return -1;
      }
    }


    /// <summary>
    /// Compare current instance with another instance. Returns 0 if both instances are equal,
    /// a val less than 0 if the current instance is less than other, and a value larger than 0 if
    /// the current instances is larger than other.
    /// </summary>
    /// <param name="other">Instance to compare with.</param>
    /// <returns>0 if this instance and other are equals, less than 0 if this instance is less than other,
    /// and larger than 0 if this instance is larger than other.</returns>
    public int CompareTo(FlatRezept other)
    {
      // Sorts by imageId in the same way as Equals; a null argument throws NullReferenceException.
      return imageId.CompareTo(other.imageId);
    }

    public static void UpdateSendeDatum(int auftragsId, DateTime sendeDatum)
    {
      SqlConnection conn = null;
      SqlCommand cmd = null;

      try
      {
        // Updates every row of the order, not a single image; when no row matches, nothing is
        // updated and no error is raised.
        conn = DBCoreLib.DBWork.getConnectionForCatalogAPOABGLEICH();
        cmd = conn.CreateCommand();
        conn.Open();

        // getDate() runs on the database server, so LastChangeDate uses the server's clock while
        // Sendedatum comes from the caller.
        cmd.CommandText =
          "UPDATE apoabgleich..FlatRezepte " +
          "SET          Sendedatum           = @sendeDatum " +
          "           , LastChangeDate       = getDate() " +
          "WHERE AuftragsId = @auftragsId";
        
        cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
        // A SQL datetime cannot hold values before the year 1753, so passing DateTime.MinValue
        // makes the command fail, and the error is logged and rethrown.
        cmd.Parameters.Add("@sendeDatum", SqlDbType.DateTime);
        cmd.Parameters["@auftragsId"].Value = auftragsId;
        cmd.Parameters["@sendeDatum"].Value = sendeDatum;
        cmd.Prepare();
        cmd.ExecuteNonQuery();
      }
      catch (Exception e)
      {
        // The exception is passed to the logger as its own argument, and rethrowing with throw
        // keeps the original stack trace for the caller.
        Log.getInstance().error(nameof(FlatRezept), "Exception bei Methode: "+nameof(UpdateSendeDatum)+"() apoabgleich..FlatRezepte():\n\n", e);
        throw;
      }
      finally
      {
        if (conn != null)
        {
          conn.Close();
          conn.Dispose();
        }
      }
    }
  }
}
