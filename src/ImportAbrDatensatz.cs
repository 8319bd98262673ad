/*
 * Parses one semicolon-separated line of 23 integer fields into named fields and renders it as a
 * positional INSERT INTO ImportAbr statement led by the month in yymm form. Only periods from
 * 200801 on are accepted. Because the constructor either fills every field or throws, an existing
 * object always holds a fully parsed line.
 */
using System;

using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{
    public class ImportAbrDatensatz
    {
        private const String TRUE = "1";
        /// <summary>
        /// A line must split into exactly this many fields. A trailing ';' produces a 24th, empty
        /// field and is rejected.
        /// </summary>
        private const int SPALTEN_ANZAHL_AB_200801 = 23;
        private const int MAX_JJJJMMTT = 99991231;

        /// <summary>
        /// Period minus 200000, so 202403 becomes 2403. ImportAbrDaten.DeleteFromDB matches the
        /// JJMM column against this value.
        /// </summary>
        private int jjmm;
        private int abrechnungsApothekenIK;
        private int abrechnungsArt;
        private int lfdRechnungsNr;
        private int kostentraegerIntern;
        private int kostentraegeIK;
        private int gesamtumsatz;
        private int gesamtumsatzImporte;
        private int fertigarzneimittelUmsatz;
        private int importfaehigerUmsatz;
        private int importAnteil;
        private int importQuote;
        private int importSoll;
        private int wirtschaftlichkeitsreserve;
        private int importIst;
        private int wertDerOriginale;
        private int einsparung;
        private int guthabenAlt;
        private int kuerzung;
        private int guthabenNeu;
        private int herstellerRabattOriginale;
        private int herstellerRabattGenerika;
        private int herstellerRabattPreisMora;
        private int eigenbeteiligung;
        private char[] trennzeichen = new char[] { ';' };

        public ImportAbrDatensatz(String csvDataZeile, int jjjjmm)
        {
            // Example: 202403 is accepted, while 200712 throws before any field is parsed.
            if (jjjjmm >= 200801 && jjjjmm < MAX_JJJJMMTT)
            {
                doVerarbeiteCSVDatenZeileAb200801(csvDataZeile, jjjjmm);
            }
            else
            {
                throw new UngueltigeImportAbrDateiException("Die ImportAbrDaten für " + Tools.getMonatJahrTextForJJJJMM(jjjjmm) + " können NICHT verarbeitet werden!");
            }
        }

        private void doVerarbeiteCSVDatenZeileAb200801(String csvDataZeile, int jjjjmm)
        {
            // Empty entries are kept, so "1;;3" yields an empty field, and Convert.ToInt32 throws
            // a FormatException on it.
            String[] daten = csvDataZeile.Split(trennzeichen, Int32.MaxValue);
            if (daten.Length != SPALTEN_ANZAHL_AB_200801)
            {
                throw new UngueltigeImportAbrDateiException("Ungültige Spaltenanzahl " + daten.Length + " statt: " + SPALTEN_ANZAHL_AB_200801);
            }

            this.jjmm = jjjjmm - 200000;
            // Fields are read by position. Non-integer text such as a decimal throws a
            // FormatException, and a number beyond the int range throws an OverflowException.
            this.abrechnungsApothekenIK = Convert.ToInt32(daten[0]);
            this.abrechnungsArt = Convert.ToInt32(daten[1]);
            this.lfdRechnungsNr = Convert.ToInt32(daten[2]);
            this.kostentraegerIntern = Convert.ToInt32(daten[3]);
            this.kostentraegeIK = Convert.ToInt32(daten[4]);
            this.gesamtumsatz = Convert.ToInt32(daten[5]);
            this.gesamtumsatzImporte = Convert.ToInt32(daten[6]);
            this.fertigarzneimittelUmsatz = Convert.ToInt32(daten[7]);
            this.importfaehigerUmsatz = Convert.ToInt32(daten[8]);
            this.importAnteil = Convert.ToInt32(daten[9]);
            this.importQuote = Convert.ToInt32(daten[10]);
            this.importSoll = Convert.ToInt32(daten[11]);
            this.wirtschaftlichkeitsreserve = Convert.ToInt32(daten[12]);
            this.importIst = Convert.ToInt32(daten[13]);
            this.wertDerOriginale = Convert.ToInt32(daten[14]);
            this.einsparung = Convert.ToInt32(daten[15]);
            this.guthabenAlt = Convert.ToInt32(daten[16]);
            this.kuerzung = Convert.ToInt32(daten[17]);
            this.guthabenNeu = Convert.ToInt32(daten[18]);
            this.herstellerRabattOriginale = Convert.ToInt32(daten[19]);
            this.herstellerRabattGenerika = Convert.ToInt32(daten[20]);
            this.herstellerRabattPreisMora = Convert.ToInt32(daten[21]);
            this.eigenbeteiligung = Convert.ToInt32(daten[22]);
        }

        /// <summary>
        /// The statement has no column list, so the values must follow the table's column order:
        /// jjmm first, then the 23 fields in CSV order. Values are integers and need no quoting.
        /// </summary>
        public String getSQLInsertStatement()
        {
            return "INSERT INTO ImportAbr VALUES ( " +
                                this.jjmm + ", " +
                                this.abrechnungsApothekenIK + ", " +
                                this.abrechnungsArt + ", " +
                                this.lfdRechnungsNr + ", " +
                                this.kostentraegerIntern + ", " +
                                this.kostentraegeIK + ", " +
                                this.gesamtumsatz + ", " +
                                this.gesamtumsatzImporte + ", " +
                                this.fertigarzneimittelUmsatz + ", " +
                                this.importfaehigerUmsatz + ", " +
                                this.importAnteil + ", " +
                                this.importQuote + ", " +
                                this.importSoll + ", " +
                                this.wirtschaftlichkeitsreserve + ", " +
                                this.importIst + ", " +
                                this.wertDerOriginale + ", " +
                                this.einsparung + ", " +
                                this.guthabenAlt + ", " +
                                this.kuerzung + ", " +
                                this.guthabenNeu + ", " +
                                this.herstellerRabattOriginale + ", " +
                                this.herstellerRabattGenerika + ", " +
                                this.herstellerRabattPreisMora + ", " +
                                this.eigenbeteiligung + ")";
        }

    }
}
