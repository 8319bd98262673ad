/*
 * Turns one ';'-separated benchmark line into typed fields and back into an INSERT for
 * bench..ApoMonat. The constructor keeps the transfer month and ApoIK, which are used only in the
 * error text, and parses at once. A wrong column count throws FormatException; a bad number throws
 * from Parse. Every number is read and written with the invariant culture, so the point is always
 * the decimal separator.
 */
using System;
using System.Globalization;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// One data line of the benchmark transfer: the columns of BENCH..ApoMonat (see
    /// ApothekenBenchmark.CreateTable) except AngelegtAm, separated by ';', e.g.
    /// "1402;Stadt-Apotheke;1;10001;5722024.00;1556251.00;35025;129946.00;1557673.00;98171".
    /// The Identifier may hold blanks ("Region 01"); amounts are euros with a point.
    /// </summary>
    public class ApothekenBenchmarkdatensatz
    {
        /// <summary>
        /// A data line has exactly this many fields; getSQLInsertStm adds AngelegtAm as an eleventh
        /// value.
        /// </summary>
        private const int SPALTEN_ANZAHL = 10;
        private const string KO = ", ";

        private char[] trennzeichen = new char[] { ';' };

        /// <summary>
        /// Used only in the FormatException message, together with transferApothekenIK.
        /// </summary>
        private short transferJJMM;
        private int transferApothekenIK;

        private short zeitraum;
        private string identifier;
        private byte typeOfKennzahl;
        private int rezeptanzahl;
        private decimal gesamtBrutto;
        private decimal gesamtZuzahlung;
        private int packungen;
        private decimal atnp;
        private decimal rohgewinnNetto;
        private int verordnungen;

        public ApothekenBenchmarkdatensatz(string csvDatenzeile, short transferJJMM, int transferApothekenIK)
        {
            this.transferJJMM = transferJJMM;
            this.transferApothekenIK = transferApothekenIK;
            doVerarbeiteCSVDatenZeile(csvDatenzeile);
        }

        private void doVerarbeiteCSVDatenZeile(string csvDatenzeile)
        {
            // Empty fields are kept, so a trailing ';' gives 11 parts and the line is rejected.
            string[] daten = csvDatenzeile.Split(trennzeichen, Int32.MaxValue);
            if (daten.Length != SPALTEN_ANZAHL)
            {
                throw new FormatException("Ungültige Spaltenanzahl " + daten.Length + " statt: " + SPALTEN_ANZAHL
                    + " im Benchmarkdatensatz des Transfers " + transferJJMM + " für ApoIK " + transferApothekenIK + ": " + csvDatenzeile);
            }

            // Numbers are parsed, so only digits and the point reach the INSERT text.
            this.zeitraum = Int16.Parse(daten[0].Trim(), CultureInfo.InvariantCulture);
            this.identifier = daten[1].Trim();
            // Byte.Parse accepts 0..255 only; a larger value throws OverflowException.
            this.typeOfKennzahl = Byte.Parse(daten[2].Trim(), CultureInfo.InvariantCulture);
            this.rezeptanzahl = Int32.Parse(daten[3].Trim(), CultureInfo.InvariantCulture);
            this.gesamtBrutto = getEuro(daten[4]);
            this.gesamtZuzahlung = getEuro(daten[5]);
            this.packungen = Int32.Parse(daten[6].Trim(), CultureInfo.InvariantCulture);
            this.atnp = getEuro(daten[7]);
            this.rohgewinnNetto = getEuro(daten[8]);
            this.verordnungen = Int32.Parse(daten[9].Trim(), CultureInfo.InvariantCulture);
        }

        private static decimal getEuro(string wert)
        {
            // Only a sign and a point are allowed, e.g. "-129946.00" gives -129946.00; "1,556.00"
            // or "1e3" throws FormatException.
            return Decimal.Parse(wert.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// INSERT without a column list in the column order of ApoMonat, AngelegtAm is getDate().
        /// It is one line of the script that ApothekenBenchmark.saveToDB runs.
        /// </summary>
        public string getSQLInsertStm()
        {
            // Without a column list the order of these values must match the table's columns, with
            // getDate() fourth. Quotes in the identifier are doubled, e.g. "Apo's" becomes
            // 'Apo''s'.
            return "INSERT INTO bench..ApoMonat VALUES ("
                + this.zeitraum.ToString(CultureInfo.InvariantCulture) + KO
                + "'" + this.identifier.Replace("'", "''") + "'" + KO
                + this.typeOfKennzahl.ToString(CultureInfo.InvariantCulture) + KO
                + "getDate()" + KO
                + this.rezeptanzahl.ToString(CultureInfo.InvariantCulture) + KO
                + this.gesamtBrutto.ToString(CultureInfo.InvariantCulture) + KO
                + this.gesamtZuzahlung.ToString(CultureInfo.InvariantCulture) + KO
                + this.packungen.ToString(CultureInfo.InvariantCulture) + KO
                + this.atnp.ToString(CultureInfo.InvariantCulture) + KO
                + this.rohgewinnNetto.ToString(CultureInfo.InvariantCulture) + KO
                + this.verordnungen.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
