/*
 * Picks out, from a list of AporadarData rows, the entry for one Funktion, and builds a status
 * text for the month of an Abrechnungsdaten delivery. Each public getter passes a fixed enum
 * member to the private getAporadarDataFor. That method matches the member's name against
 * AporadarData.funktionsName, so the enum member names double as the stored Funktion strings. The
 * helper keeps no state: the list always comes from the caller, such as the list returned by
 * AporadarData.GetAporadarDataFor.
 */
using De.BradeFen.CommonLib.Objects.ApoRadar.DTOs;
using System.Collections.Generic;
using System;

namespace De.BradeFen.CommonLib.Objects.ApoRadar {
    public class AporadarHelper {

        /// <summary>
        /// Members are compared through ToString() with funktionsName, so renaming one, or changing
        /// its case, stops it from matching stored rows.
        /// </summary>
        public enum Funktion {
            apokorrektur,
            apokorrekturplus,
            digitaleabrechnung,
            anlagederberichtigungen,
            ruecklaeufer,
            hashcoderezepte,
            erezeptuebersicht,
            epostfach,
            abrechnungsdatentransfer
        }

        public AporadarHelper() { 
        }

        public AporadarData getAporadarDataForApokorrektur(
            List<AporadarData> listOfAporadarData) {
            return getAporadarDataFor(listOfAporadarData, Funktion.apokorrektur);
        }
        public AporadarData getAporadarDataForApokorrekturPlus(
            List<AporadarData> listOfAporadarData) {
            return getAporadarDataFor(listOfAporadarData, Funktion.apokorrekturplus);
        }
        public AporadarData getAporadarDataForAdB(
            List<AporadarData> listOfAporadarData) {
            return getAporadarDataFor(listOfAporadarData, Funktion.anlagederberichtigungen);
        }
        public AporadarData getAporadarDataForRuecklaeufer(
            List<AporadarData> listOfAporadarData) {
            return getAporadarDataFor(listOfAporadarData, Funktion.ruecklaeufer);
        }
        public AporadarData getAporadarDataForDigitaleAbrechnung(
            List<AporadarData> listOfAporadarData) {
            return getAporadarDataFor(listOfAporadarData, Funktion.digitaleabrechnung);
        }
        public AporadarData getAporadarDataForAbrechnungsdatentransfer(
            List<AporadarData> listOfAporadarData) {
            return getAporadarDataFor(listOfAporadarData, Funktion.abrechnungsdatentransfer);
        }
        public AporadarData getAporadarDataForERezeptuebersicht(
            List<AporadarData> listOfAporadarData) {
            return getAporadarDataFor(listOfAporadarData, Funktion.erezeptuebersicht);
        }
        public AporadarData getAporadarDataForHashcodeRezepte(
            List<AporadarData> listOfAporadarData) {
            return getAporadarDataFor(listOfAporadarData, Funktion.hashcoderezepte);
        }
        public AporadarData getAporadarDataForEPostfach(
            List<AporadarData> listOfAporadarData) {
            return getAporadarDataFor(listOfAporadarData, Funktion.epostfach);
        }
        // --------------------------- private Bereich -----------------

        private AporadarData getAporadarDataFor(
            List<AporadarData> listOfAporadarData, Funktion funktion) {
            // Linear scan where the first row with a matching name wins, so later duplicate rows
            // for the same Funktion are never returned; a null list, or a row with a null
            // funktionsName met before a match, throws NullReferenceException.
            foreach (AporadarData aporadarData in listOfAporadarData) {
                if (aporadarData.funktionsName.Equals(funktion.ToString())) { 
                    return aporadarData; 
                }
            }
            // Reached when no row matches, including for an empty list; each public getter passes
            // this null on unchanged.
            return null;
        }

        public string getInfoTextForAbrechnungsdatenTransferAndDigitaleAbrechung(
            int anzahl,
            bool isSignaldateiVorliegend, 
            bool isAbrechnungsdateiVorliegend,
            int jjmm) {

            // jjmm packs a two-digit year and a month: for 1107, 1107 % 100 = 7 is the month and
            // 1107 / 100 + 2000 = 2011 is the year.
            int monat = jjmm % 100;
            int jahreszahl = jjmm / 100 + 2000;
            string monatsname = Tools.GetMonatsKurzname(monat);

            // A missing Signaldatei decides the text on its own, whatever anzahl and the
            // Abrechnungsdatei flag say.
            if(isSignaldateiVorliegend == false) { 
                return monatsname + " " + jahreszahl + " noch nicht verfügbar";
            }
            if ((anzahl == 1) && (isSignaldateiVorliegend == true) && (isAbrechnungsdateiVorliegend == true)) {
                return monatsname + " " + jahreszahl + " bereits abgerufen";
            }
            if ((anzahl == 0) && (isSignaldateiVorliegend == true) && (isAbrechnungsdateiVorliegend == true)) {
                return monatsname + " " + jahreszahl + " steht zum Abruf bereit";
            }
            if ((isSignaldateiVorliegend == true) && (isAbrechnungsdateiVorliegend == false)) {
                return monatsname + " " + jahreszahl + " ist nicht verfügbar";
            }
            // Reached only when both files are present and anzahl is neither 0 nor 1, for example
            // 2 or a negative count.
            return "";
        }
    }
}
