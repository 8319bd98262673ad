/*
 * Holds one pharmacy's switches for the plausibility checks, keyed by apoIK, in a form
 * XmlSerializer can read and write under the root element PlausiConfig. Each public field maps to
 * an XmlElement of the same name. The PrivatePublicOnlineKey sits in a private field reached
 * through explicit get and set methods, so it is not part of the XML. getDefault builds a starting
 * configuration through the full constructor, ToString and ToStringFull render it for display, and
 * Equals and GetHashCode treat two configurations as the same whenever their apoIK matches,
 * whatever their flags.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    [XmlRoot("PlausiConfig")]
    public class PlausiConfig {
        public const int SCANART_SW = 0;
        public const int SCANART_FARBE = 1;
        /// <summary>
        /// The CHECK_ values are plain sequential codes, not bit flags: CHECK_C_AundB has its own
        /// value 2, whereas combining A (0) and B (1) bitwise would only give 1.
        /// </summary>
        public const int CHECK_A_ARZTVERORDNUNG = 0;
        public const int CHECK_B_ABRECHNUNGSFAEHIG = 1;
        public const int CHECK_C_AundB = 2;
        public const string SEND = "send";
        public const string RECEIVE = "receive";

        /// <summary>
        /// Pharmacy identifier and the only field Equals and GetHashCode look at, so it must be set
        /// before an instance goes into a hash-based collection and must not change while it is
        /// there.
        /// </summary>
        [XmlElement("apoIK")]
        public int apoIK;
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
        [XmlElement("isPruefungAufFirstueberschreitung")]
        public bool isPruefungAufFirstueberschreitung;
        [XmlElement("isHerstellerAnzeigen")]
        public bool isHerstellerAnzeigen;
        [XmlElement("isArztBelegNrMitBetriebstaetenNrAbgleich")]
        public bool isArztBelegNrMitBetriebstaetenNrAbgleich;
        [XmlElement("isUseFiveRXOnlineData")]
        public bool isUseFiveRXOnlineData;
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
        /// <summary>
        /// Stage number for the dosage check on BTM and finished medicines, serialized as a plain
        /// int with no range check here; getDefault sets it to 0.
        /// </summary>
        [XmlElement("indexOfDosierungsCheckBtmFertigArznei")]
        public int indexOfDosierungsCheckBtmFertigArznei;
        [XmlElement("isPruefeDosierungForBTMs")]
        public bool isPruefeDosierungForBTMs;
        [XmlElement("isPruefePreisAnkerAutIdem")]
        public bool isPruefePreisAnkerAutIdem;
        /// <summary>
        /// Kept out of the XML because XmlSerializer writes only public fields and properties;
        /// callers must attach it with setPrivatePublicOnlineKey after deserializing or
        /// constructing.
        /// </summary>
        private PrivatePublicOnlineKey ppok;

        public PrivatePublicOnlineKey getPrivatePublicOnlineKey() {
            return this.ppok;
        }

        public void setPrivatePublicOnlineKey(PrivatePublicOnlineKey ppok) {
            this.ppok = ppok;
        }

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; it leaves every flag false, apoIK 0
        /// and the key null until the XML values are filled in.
        /// </summary>
        public PlausiConfig() {}
        
        /// <summary>
        /// Takes every serialized setting positionally in field order, so a call with two booleans
        /// swapped still compiles; the key is not a parameter and stays null.
        /// </summary>
        public PlausiConfig(int apoIK,
            bool isPruefungAufGenehmigungDerKasse,
            bool isPruefungAufVersorgungsZeitraum,
            bool isPruefungAufEmpfangsbestaetigungDurchVersicherten,
            bool isPruefungAufMassKarte, bool isPruefungAufArztUnterschriftStempel,
            bool isPruefungAufFirstueberschreitung,
            bool isHerstellerAnzeigen,
            bool isArztBelegNrMitBetriebstaetenNrAbgleich,
            bool isUseFiveRXOnlineData,
            bool isPruefeZuzahlungGebPflicht,
            bool isPruefeAbrechFrist,
            bool isPruefeHinweisDosierung9999011,
            bool isPruefeNichtVerfuegbarkeitPZNbeiFaktor56,
            bool isPruefeEntlassFirstueberschreitung,
            bool isPruefeBTMHoechstmengen,
            bool isPruefeTRezepte,
            bool isPruefeGuenstigeAbgabeImGenerischenMarkt,
            bool isPruefePreisAnker,
            bool isPruefeNoctu,
            int indexOfDosierungsCheckBtmFertigArznei,
            bool isPruefeDosierungForBTMs,
            bool isPruefePreisAnkerAutIdem) {

            this.apoIK = apoIK;
            this.isPruefungAufGenehmigungDerKasse = isPruefungAufGenehmigungDerKasse;
            this.isPruefungAufVersorgungsZeitraum = isPruefungAufVersorgungsZeitraum;
            this.isPruefungAufEmpfangsbestaetigungDurchVersicherten = isPruefungAufEmpfangsbestaetigungDurchVersicherten;
            this.isPruefungAufMassKarte = isPruefungAufMassKarte;
            this.isPruefungAufArztUnterschriftStempel = isPruefungAufArztUnterschriftStempel;
            this.isPruefungAufFirstueberschreitung = isPruefungAufFirstueberschreitung;
            this.isHerstellerAnzeigen = isHerstellerAnzeigen;
            this.isArztBelegNrMitBetriebstaetenNrAbgleich = isArztBelegNrMitBetriebstaetenNrAbgleich;
            this.isUseFiveRXOnlineData = isUseFiveRXOnlineData;
            this.isPruefeZuzahlungGebPflicht = isPruefeZuzahlungGebPflicht;
            this.isPruefeAbrechFrist = isPruefeAbrechFrist;
            this.isPruefeHinweisDosierung9999011 = isPruefeHinweisDosierung9999011;
            this.isPruefeNichtVerfuegbarkeitPZNbeiFaktor56 = isPruefeNichtVerfuegbarkeitPZNbeiFaktor56;
            this.isPruefeEntlassFirstueberschreitung = isPruefeEntlassFirstueberschreitung;
            this.isPruefeBTMHoechstmengen = isPruefeBTMHoechstmengen;
            this.isPruefeTRezepte = isPruefeTRezepte;
            this.isPruefeGuenstigeAbgabeImGenerischenMarkt = isPruefeGuenstigeAbgabeImGenerischenMarkt;
            this.isPruefePreisAnker = isPruefePreisAnker;
            this.isPruefeNoctu = isPruefeNoctu;
            this.indexOfDosierungsCheckBtmFertigArznei = indexOfDosierungsCheckBtmFertigArznei;
            this.isPruefeDosierungForBTMs = isPruefeDosierungForBTMs;
            this.isPruefePreisAnkerAutIdem = isPruefePreisAnkerAutIdem;
        }

        public static PlausiConfig getDefault(int apoIK) {
            // Every flag is true except ArztBelegNr/BetriebstaetenNr matching, Zuzahlung against
            // Geb.-Pflicht, the 9999011 dosage hint, the Faktor 56 check, BTM maximum quantities
            // and BTM dosage, and the dosage stage is 0. The values follow the constructor's
            // parameter order, so the eighth boolean is the ArztBelegNr flag.
            return new PlausiConfig(apoIK, true, true, true, true, true, true, true, false, true, false, true, false, false, true, false, true, true, true, true, 0, false, true);
        }

        /// <summary>
        /// Returns the pharmacy name from the attached key, so setPrivatePublicOnlineKey must have
        /// been called before a configuration is shown in a list or printed.
        /// </summary>
        public override String ToString() {
            return this.ppok.ApoName;
        }
        
        /// <summary>
        /// Builds a multi-line dump with one tab-indented label and value per setting, booleans
        /// rendered as True or False, and the key left out.
        /// </summary>
        public String ToStringFull() {
            return "++++ Plausi Konfiguration ++++" +
                "\n\tApoIK: " + this.apoIK +
                "\n\tPruefung auf Genehmigung der Kasse: " + this.isPruefungAufGenehmigungDerKasse +
                "\n\tPruefung auf Versorgungszeitraum: " + this.isPruefungAufVersorgungsZeitraum +
                "\n\tPruefung auf Empfangsbestaetigung durch Versicherten: " + this.isPruefungAufEmpfangsbestaetigungDurchVersicherten +
                "\n\tPruefung auf Masskarte: " + this.isPruefungAufMassKarte +
                "\n\tPruefung auf Arztunterschrift Stempel: " + this.isPruefungAufArztUnterschriftStempel +
                "\n\tPruefung auf Fristueberschreitung: " + this.isPruefungAufFirstueberschreitung +
                "\n\tHersteller anzeigen: " + this.isHerstellerAnzeigen +
                "\n\tAbgleich der ArztbelegNr mit BetriebstaetenNr: " + this.isArztBelegNrMitBetriebstaetenNrAbgleich +
                "\n\tUse fiveRXOnlineDaten: " + this.isUseFiveRXOnlineData +
                "\n\tPruefung Zuzahlung gegen Geb.-Pflicht: " + this.isPruefeZuzahlungGebPflicht +
                "\n\tPruefung der Abrechnungsfrist: " + this.isPruefeAbrechFrist +
                "\n\tPruefung Dosierungshinweis bei PZN 9999011: " + this.isPruefeHinweisDosierung9999011 +
                "\n\tPruefung bei Nichtverfuegbarkeits PZN Faktor 56: " + this.isPruefeNichtVerfuegbarkeitPZNbeiFaktor56 +
                "\n\tPruefung auf Fristueberschreitung (3-Tage) bei Entlassrezepte: " + this.isPruefeEntlassFirstueberschreitung +
                "\n\tPruefung auf BTM-Hoechstmenge:" + this.isPruefeBTMHoechstmengen +
                "\n\tPruefung auf T-Rezepte:" + this.isPruefeTRezepte +
                "\n\tPruefung auf preisguenstige Abgabe im generischen Markt:" + this.isPruefeGuenstigeAbgabeImGenerischenMarkt +
                "\n\tPruefung auf Preisanker:" + this.isPruefePreisAnker +
                "\n\tPruefung auf Noctu:" + this.isPruefeNoctu +
                "\n\tDosierungspruefung Stufe of BTM/Fertigarz.: " + this.indexOfDosierungsCheckBtmFertigArznei +
                "\n\tDosierungspruefung fuer BTMs: " + this.isPruefeDosierungForBTMs +
                "\n\tAutIdem bei Preisanker/AVZ Pruefung: " + this.isPruefePreisAnkerAutIdem;
        }

        /// <summary>
        /// Equal only to an object of exactly the same runtime type with the same apoIK, so a
        /// subclass instance never matches. Differing flags or keys do not matter: two configs for
        /// apoIK 123 with opposite Noctu flags compare equal.
        /// </summary>
        public override bool Equals(Object obj) {
            if ((obj == null) || !this.GetType().Equals(obj.GetType())) {
                return false;
            }
            else {
                PlausiConfig plausiConfig = obj as PlausiConfig;
                if (plausiConfig == null) {
                    return false;
                }
                return this.apoIK == plausiConfig.apoIK;
            }
        }

        /// <summary>
        /// Hashes the decimal text of apoIK, which gives configurations with equal apoIK equal hash
        /// codes, as Equals requires.
        /// </summary>
        public override int GetHashCode() {
            return this.apoIK.ToString().GetHashCode();
        }

    }
}
