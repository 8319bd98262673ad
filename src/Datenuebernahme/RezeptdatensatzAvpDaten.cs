/*
 * Turns one CSV data line into typed fields of a prescription co-payment record and writes that
 * record as a literal SQL INSERT. The static initMapping turns header names into column positions
 * shared by every instance, so it must run on the header before any record is built, and a later
 * call changes the mapping for all records created afterward. The constructor splits the line on
 * commas and rejoins quoted fields that contain commas when there are more pieces than header
 * columns. It then checks the column count and reads each field by its mapped position.
 * getSQLInsertStatement emits values in a fixed order that does not depend on the CSV column
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace De.BradeFen.CommonLib.Objects.Datenuebernahme
{
    public class RezeptdatensatzAvpDaten
    {
        /// <summary>
        /// Header names must equal these member names exactly, with no trimming and with case
        /// respected; lastValue is the count of real columns and sizes the map.
        /// </summary>
        private enum SpaltenIds
        {
            APOTHEKEN_IK = 0,
            NR = 1,
            REZEPTNR = 2,
            BETRIEBST_NR = 3,
            KASSENNAME = 4,
            PZN = 5,
            NAME = 6,
            KassenIK = 7,
            VERSICHERTEN_NR = 8,
            VERORDNUNGDATUM = 9,
            ABGABEDATUM = 10,
            REZEPTE_ZUZAHLUNG = 11,

            lastValue = 12
        }

        /// <summary>
        /// Indexed by SpaltenIds; each entry is the CSV column position, or -1 when the header
        /// lacks that name.
        /// </summary>
        private static int[] spaltenMap = Enumerable.ToArray<int>(Enumerable.Repeat<int>(-1, (int)SpaltenIds.lastValue));
        /// <summary>
        /// The number of header columns; it is 0 until initMapping runs.
        /// </summary>
        private static int erwarteteSpaltenAnzahl = 0;
        private const int NA = -1;

        public const char TRENNZEICHEN = ',';


        /// <summary>
        /// Example: the header "NR,APOTHEKEN_IK,REZEPTNR" gives NR=0, APOTHEKEN_IK=1, REZEPTNR=2,
        /// all others -1, and 3 expected columns. If a name appears twice, its last position wins.
        /// </summary>
        public static void initMapping(string headerZeile)
        {
            // Die Reihenfolge der Spalten wird mit den Spaltennamen im Header bestimmt
            string[] headers = headerZeile.Split(TRENNZEICHEN);

            int i = 0;
            spaltenMap = Enumerable.ToArray<int>(Enumerable.Repeat<int>(NA, (int)SpaltenIds.lastValue));

            foreach (string header in headers)
            {
                foreach (SpaltenIds spaltenId in (SpaltenIds[])Enum.GetValues(typeof(SpaltenIds)))
                {
                    if (String.Equals(header, Enum.GetName(typeof(SpaltenIds), spaltenId)))
                    {
                        spaltenMap[(int)spaltenId] = i;
                    }
                }
                i++;
            }

            // Unknown header names still count toward the expected number of columns.
            erwarteteSpaltenAnzahl = headers.Length;

            return;
        }

        private char[] trennzeichenArr = new char[] { ',' };
        public RezeptdatensatzAvpDaten(bool apoIKausCSVuebernehmen, int defaultApoIK, string csvDataZeile, int zeilenNr)
        {
            doVerarbeiteCSVDatenZeile(apoIKausCSVuebernehmen, defaultApoIK, csvDataZeile, zeilenNr);
        }


        #region Attribute

        private int zeilenNr;
        public int RowNr
        {
            get { return zeilenNr; }
            set { zeilenNr = value; }
        }

        private int apoIK;
        public int ApoIK
        {
            get { return apoIK; }
            set { apoIK = value; }
        }

        private string rezeptnr;
        public string Rezeptnr
        {
            get { return rezeptnr; }
            set { rezeptnr = value; }
        }

        private int betriebsstellenNr;
        public int BetriebsstellenNr
        {
            get { return betriebsstellenNr; }
            set { betriebsstellenNr = value; }
        }

        private string kassenname;
        public string Kassenname
        {
            get { return kassenname; }
            set { kassenname = value; }
        }

        private long pzn;
        public long Pzn
        {
            get { return pzn; }
            set { pzn = value; }
        }

        private string bezeichnung;
        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }

        private int kassenIK;
        public int KassenIK
        {
            get { return kassenIK; }
            set { kassenIK = value; }
        }

        private string versichertenNummer;
        public string VersichertenNummer
        {
            get { return versichertenNummer; }
            set { versichertenNummer = value; }
        }

        private DateTime verordnungsdatum;
        public DateTime Verordnungsdatum
        {
            get { return verordnungsdatum; }
            set { verordnungsdatum = value; }
        }

        private DateTime abgabedatum;
        public DateTime Abgabedatum
        {
            get { return abgabedatum; }
            set { abgabedatum = value; }
        }

        private string zuzahlungGesamtesRezept;
        public string ZuzahlungGesamtesRezept
        {
            get { return zuzahlungGesamtesRezept; }
            set { zuzahlungGesamtesRezept = value; }
        }

        #endregion Attribute

        private void doVerarbeiteCSVDatenZeile(bool apoIKausCSVuebernehmen, int defaultApoIK, string csvDataZeile, int zeilenNr)
        {
            apoIK = defaultApoIK;

            // With count int.MaxValue every piece is kept, including empty ones between adjacent
            // commas.
            string[] splittArr = csvDataZeile.Split(trennzeichenArr, int.MaxValue);

            int spaltenAnzTemp = splittArr.Length;


            // More pieces than header columns means quoted fields contained commas. Example: with
            // 3 columns, 1,"a,b",2 splits into four pieces, and the quoted ones are rejoined into
            // a,b with the quotes stripped.
            if (erwarteteSpaltenAnzahl < spaltenAnzTemp)
            {
                // Bei Exceldateien managt dies die übergeordnete Methode
                bool isMultilineField = false;

                List<string> splittResultNew = new List<string>(erwarteteSpaltenAnzahl);
                StringBuilder sb = new StringBuilder();

                foreach (string cell in splittArr)
                {
                    bool myIsStartquote = cell.Length > 0 && cell[0] == '"';
                    bool myIsEndquote = cell.Length > 0 && cell[cell.Length - 1] == '"';

                    // An unquoted piece outside a quoted field is kept as is.
                    if (!isMultilineField && !myIsStartquote)
                    {
                        splittResultNew.Add(cell);

                        continue;
                    }
                    else if (isMultilineField && myIsEndquote)
                    {
                        // The closing piece completes the field; Substring drops the opening and
                        // closing quote.
                        sb.Append(",");
                        sb.Append(cell);

                        splittResultNew.Add(sb.ToString().Substring(1, sb.Length - 2));
                        sb.Clear();

                        isMultilineField = false;
                    }
                    else if (myIsStartquote && myIsEndquote)
                    {
                        // A field quoted within one piece loses only its outer quotes.
                        splittResultNew.Add(cell.Substring(1, cell.Length - 2));
                    }
                    else if (myIsStartquote)
                    {
                        // An opening piece starts collecting a field that continues in the
                        // following pieces.
                        sb.Append(cell);

                        isMultilineField = true;
                    }
                    else if (isMultilineField)
                    {
                        // A middle piece is re-appended with the comma that the split removed.
                        sb.Append(",");
                        sb.Append(cell);
                    }
                }


                splittArr = splittResultNew.ToArray();
                spaltenAnzTemp = splittArr.Length;
            }
            else
            {
                // When the count is not too high, every double quote is removed before splitting;
                // the piece count stays the same because quotes are not commas.
                splittArr = csvDataZeile.Replace("\"", "").Split(trennzeichenArr, int.MaxValue);
            }

            // Both too few and too many columns are rejected here.
            if (erwarteteSpaltenAnzahl != spaltenAnzTemp)
            {
                throw new De.BradeFen.CommonLib.Exceptions.UngueltigeRezeptdatenDateiException("Ungültige Spaltenanzahl " + splittArr.Length.ToString() + " statt: " + erwarteteSpaltenAnzahl.ToString());
            }

            // The line's IK is used only on request and only if that column is mapped. Text that
            // is empty or not numeric falls back to the default, and a default of 0 then raises an
            // error.
            if (apoIKausCSVuebernehmen && spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.APOTHEKEN_IK] != NA)
            {
                if (!Int32.TryParse(splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.APOTHEKEN_IK]].Trim(), out apoIK))
                {
                    apoIK = defaultApoIK;

                    if (apoIK == 0)
                    {
                        throw new De.BradeFen.CommonLib.Exceptions.UngueltigeRezeptdatenDateiException("Zeile enthält kein ApoIK und es wurde kein Defaultwert angegeben");
                    }
                }
            }

            if (spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.KassenIK] != NA)
            {
                // KassenIK is optional; TryParse leaves 0 when the text is not numeric.
                Int32.TryParse(splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.KassenIK]].Trim(), out kassenIK);
            }


            {
                this.zeilenNr = zeilenNr;
                // The remaining columns are required; an unmapped column gives index -1, which
                // throws.
                rezeptnr = splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.REZEPTNR]].Trim();
                Int32.TryParse(splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.BETRIEBST_NR]].Trim(), out betriebsstellenNr);
                kassenname = splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.KASSENNAME]].Trim();
                // A non-numeric PZN ends up as 0.
                pzn = RezeptdatensatzAvpDaten.NA; long.TryParse(splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.PZN]].Trim(), out pzn);
                bezeichnung = splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.NAME]].Trim();
                versichertenNummer = splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.VERSICHERTEN_NR]].Trim();
                // Only the first 10 characters are converted with the current culture, dropping
                // any time part; a text shorter than 10 characters throws.
                verordnungsdatum = Convert.ToDateTime(splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.VERORDNUNGDATUM]].Substring(0, 10));
                abgabedatum = Convert.ToDateTime(splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.ABGABEDATUM]].Substring(0, 10));
                zuzahlungGesamtesRezept = splittArr[spaltenMap[(int)RezeptdatensatzAvpDaten.SpaltenIds.REZEPTE_ZUZAHLUNG]].Trim();
            }
        }

        private static string escapeSqlText(string text)
        {
            // Doubles single quotes for a T-SQL literal, so a'b becomes a''b.
            return text == null ? null : text.Replace("'", "''");
        }

        /// <summary>
        /// Values are given without a column list, so their order must match the table definition.
        /// Dates are written as invariant yyyyMMdd text, and null strings become ''.
        /// </summary>
        public string getSQLInsertStatement(string tabellenname)
        {
            return "INSERT INTO " + tabellenname + " VALUES ( " +
                this.ApoIK + ", " +
                this.zeilenNr + ", " +
                "'" + escapeSqlText(this.Rezeptnr) + "', " +
                this.BetriebsstellenNr + ", " +
                "'" + escapeSqlText(this.Kassenname) + "', " +
                this.Pzn + ", " +
                "'" + escapeSqlText(this.Bezeichnung) + "', " +
                "'" + escapeSqlText(this.VersichertenNummer) + "', " +
                this.KassenIK + ", " +
                "'" + this.Verordnungsdatum.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "', " +
                "'" + this.Abgabedatum.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "', " +
                "'" + escapeSqlText(this.ZuzahlungGesamtesRezept) + "')";
        }
    }
}
