/*
 * Tests for the statistics layer: key figures summed in cents and rendered as euro SQL literals,
 * cumulation objects that map a month, quarter or year to a table name and a period number,
 * benchmark class prefixes and meta lines, blood-sugar strip lines parsed under two cultures, and
 * the sales-development format strings and argument checks. Tests that switch the thread culture
 * restore it in a finally block, because the culture stays on the thread and would otherwise leak
 * into later tests.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Objects;
using Xunit;

namespace CommonLib.Tests
{
    public class StatistikJobsTests
    {
        [Fact]
        public void Kumulierung_gives_euro_literals_and_KUMUL_table_per_period()
        {
            CultureInfo kultur = Thread.CurrentThread.CurrentCulture;
            // A comma-decimal culture checks that the SQL euro literals still use a point.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Kennzahlen kennzahlen = new Kennzahlen(Kennzahlen.TYPE_PACKUNGSTATISTIK_RELEVANTE_KENNZAHLEN);
                // With nothing added, the literal is "0" rather than "0.00".
                Assert.Equal("0", kennzahlen.getGesamtBruttoInEuroSQL());
                kennzahlen.addGesamtBrutto(12345);
                // 12345 cents render as "123.45".
                Assert.Equal("123.45", kennzahlen.getGesamtBruttoInEuroSQL());
                // ATNP: the shown tax wins when positive, else the computed one
                kennzahlen.addATNP(980, 1250);
                kennzahlen.addATNP(0, 1250);
                // The first call counts the shown 980 and the second the computed 1250: 2230 cents
                // give "22.3", without a trailing zero.
                Assert.Equal("22.3", kennzahlen.getATNPInEuroSQL());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = kultur;
            }

            ApothekenKumulierung monat = new ApothekenKumulierung("301234561", 202012);
            Assert.Equal("ApoMonat", monat.getTabellenName());
            // The catalog name prefixes the table name with "KUMUL..".
            Assert.Equal("KUMUL..ApoMonat", monat.getCatalogTabellenName());
            // Month 202012 becomes period 2012, the two-digit year followed by the month.
            Assert.Equal(2012, monat.getZeitraumAsInt());
        }

        [Fact]
        public void Kumulierung_periods_and_types_pick_table_and_reject_bad_periods()
        {
            ArztKumulierung quartal = new ArztKumulierung("301234561-123456789+123456700", 2021, 3);
            Assert.Equal("ArztQuartal", quartal.getTabellenName());
            // Year 2021, quarter 3 becomes 2103, the two-digit year followed by the quarter.
            Assert.Equal(2103, quartal.getZeitraumAsInt());
            BetriebsstaettenKumulierung jahr = new BetriebsstaettenKumulierung("301234561-123456700", "2021");
            Assert.Equal("BtrJahr", jahr.getTabellenName());
            // A year period stays the four-digit year.
            Assert.Equal(2021, jahr.getZeitraumAsInt());
            Assert.Equal("KstMonat", new KostentraegerKumulierung("301234561-104212505", 202403).getTabellenName());

            // Assert.Throws requires exactly System.Exception, not a subclass; rejected are month
            // 199912, quarter 5 and year "1999".
            Assert.Throws<Exception>(() => new ApothekenKumulierung("301234561", 199912));
            Assert.Throws<Exception>(() => new ApothekenKumulierung("301234561", 2021, 5));
            Assert.Throws<Exception>(() => new ApothekenKumulierung("301234561", "1999"));
        }

        [Fact]
        public void Benchmark_class_prefixes_name_the_pharmacy_class_and_bad_meta_line_is_rejected()
        {
            Assert.Equal("Stadt-Apotheke", ApothekenBenchmark.getApoKlassenIdentifier("B_KS_"));
            // Only the class prefix counts; the "Packungen" suffix after it does not change the
            // result.
            Assert.Equal("Stadtrand-Apotheke", ApothekenBenchmark.getApoKlassenIdentifier("B_KR_Packungen"));
            Assert.Equal("Land-Apotheke", ApothekenBenchmark.getApoKlassenIdentifier("B_KL_"));
            // "BU" is not one of the three class prefixes, so it is rejected.
            Assert.Throws<Exception>(() => ApothekenBenchmark.getApoKlassenIdentifier("B_BU_"));
            Assert.True(ApothekenBenchmark.isKategorisierungsBenchmark("Stadtrand-Apotheke"));
            Assert.False(ApothekenBenchmark.isKategorisierungsBenchmark("Region 30-1"));

            Apotheke apotheke = new Apotheke(301234561, 202403, "berlin", "1", "Inhaber", "Apotheke", "Str. 1", "30159", "Ort", "D",
                1, true, 0, false, true, false, false, false, false, "");
            string daten = "1402;Stadt-Apotheke;1;10001;5722024.00;1556251.00;35025;129946.00;1557673.00;98171";
            // The meta line "#1401 1412" lacks "AND" and is expected to raise FormatException.
            Assert.Throws<FormatException>(() => new ApothekenBenchmark("#1401 1412\n" + daten, 1403, 301234561, apotheke));
        }

        [Fact]
        public void Benchmark_import_deletes_region_rows_only_of_the_imported_periods()
        {
            Apotheke apotheke = new Apotheke(301234561, 202403, "berlin", "1", "Inhaber", "Apotheke", "Str. 1", "30159", "Ort", "D",
                1, true, 0, false, true, false, false, false, false, "");
            // Here the meta line "#1401 AND 1412" is well-formed and the data line is a region
            // row.
            ApothekenBenchmark benchmark = new ApothekenBenchmark("#1401 AND 1412\n1402;Region 30;1;10001;5722024.00;1556251.00;35025;129946.00;1557673.00;98171", 1403, 301234561, apotheke);

            // saveToDB runs "DELETE FROM bench..ApoMonat " + this condition before the inserts
            string where = (string)typeof(ApothekenBenchmark).GetField("sqlWhereBedigungBetween", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(benchmark);
            // The private field is read by its name through reflection, so renaming it breaks this
            // test; the condition must start with the period range from the meta line.
            Assert.StartsWith(" WHERE  (Zeitraum BETWEEN 1401 AND 1412", where);
        }

        [Fact]
        public void Blutzucker_line_reads_the_price_under_comma_and_point_cultures()
        {
            CultureInfo kultur = Thread.CurrentThread.CurrentCulture;
            try
            {
                foreach (string name in new[] { "de-DE", "en-US" })
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
                    BlutzuckerTeststreifenDatensatz satz = new BlutzuckerTeststreifenDatensatz(
                        "202403;123;1;5;301234561;1234567;2;12.50;A123456789;104212505;104212505;ST1;20240301;V");
                    // The period 202403 is stored as two-digit year and month, 2403.
                    Assert.Equal(2403, satz.JJMM);
                    // Both cultures parse the price as 12.5, so parsing does not follow the thread
                    // culture.
                    Assert.Equal(12.5, satz.Taxe);
                    // The SQL statement writes the price as "12.5" in both cultures.
                    Assert.Contains("2, 12.5, 'A123456789', ", satz.getSQLInsertStatement("#T"));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = kultur;
            }
        }

        [Fact]
        public void Umsatzentwicklung_formats_counts_amounts_and_percentages()
        {
            // Absolute package counts get a thousands-separated integer format, amounts a currency
            // format, and "_P" fields a percentage with two decimals.
            Assert.Equal("{0:#,0}", ApoUmsatzEntwicklungClientData.getCustomFormatStringForFieldName("B_BU_Packungen_ABS"));
            Assert.Equal("{0:c}", ApoUmsatzEntwicklungClientData.getCustomFormatStringForFieldName("B_BU_GesamtBrutto_ABS"));
            Assert.Equal("{0:n2}%", ApoUmsatzEntwicklungClientData.getCustomFormatStringForFieldName("B_BU_Packungen_P"));
            // The "_ABS" suffix is stripped to find the corresponding field; a "_P" name is
            // returned unchanged.
            Assert.Equal("B_KS_Packungen", ApoUmsatzEntwicklungClientData.getKorrospondierendenFieldNameForFieldName("B_KS_Packungen_ABS"));
            Assert.Equal("B_BU_Packungen_P", ApoUmsatzEntwicklungClientData.getKorrospondierendenFieldNameForFieldName("B_BU_Packungen_P"));

            Assert.Equal("{0:#,0}", ArztUmsatzEntwicklungClientData.getCustomFormatStringForFieldName("B_KL_Verordnungen_ABS"));
            Assert.Equal("{0:c}", ArztUmsatzEntwicklungClientData.getCustomFormatStringForFieldName("B_KL_RohgewinnNetto_ABS"));
            // A field name starting with "P_" also gets the percentage format.
            Assert.Equal("{0:n2}%", ArztUmsatzEntwicklungClientData.getCustomFormatStringForFieldName("P_Rezeptanzahl"));
        }

        [Fact]
        public void Umsatzentwicklung_rejects_unknown_period_or_key_figure_before_reading_the_DB()
        {
            ApoUmsatzEntwicklungClientData bench = new ApoUmsatzEntwicklungClientData("Stadt-Apotheke", "Stadt");
            // The first argument is the key-figure type and the second the period type; period
            // type 3 is rejected.
            Assert.Throws<UngueltigerTypeOfZeitraumException>(() => bench.getDataView(1, 3, 202301, 202312));
            // Key-figure type 5 is rejected with its own exception type.
            Assert.Throws<UngueltigeTypeOfKennzahl>(() => bench.getDataView(5, 0, 202301, 202312));
            // The period type is checked before the null third argument is used.
            Assert.Throws<UngueltigerTypeOfZeitraumException>(() => bench.doVorjahrAnpassen(1, 3, null));

            ArztUmsatzEntwicklungClientData arzt = new ArztUmsatzEntwicklungClientData(new Apotheke[0], "Arzt", "'123456789'",
                ArztUmsatzEntwicklungClientData.TYPE_OF_KUMU_ARZT);
            Assert.Throws<UngueltigerTypeOfZeitraumException>(() => arzt.getDataView(1, 3, 202301, 202312));
        }
    }
}
