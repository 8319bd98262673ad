/*
 * Checks status-text lookups, the completeness check of the prescription comparison, and the
 * parsing of semicolon-separated stock lines, all without a database. The CSV test switches the
 * thread to German culture, for decimal commas and day-first dates, and restores the previous
 * culture in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using FiveRxDiffData = De.BradeFen.CommonLib.Objects.ApoAbgleich.FiveRxDiffData;
using De.BradeFen.CommonLib.Objects.CSVAbgleich;
using De.BradeFen.CommonLib.Objects.EasytaxRezeptkontrolle;
using De.BradeFen.CommonLib.Objects.Faktura;
using Xunit;

namespace CommonLib.Tests
{
    /// <summary>easyFaktura, Easytax and the CSV stock comparison: the parts that run without SQL Server.</summary>
    public class FakturaJobsTests
    {
        [Fact]
        public void Faktura_status_texts_keep_unknown_numbers()
        {
            FakturaHelper helper = new FakturaHelper();
            Assert.Equal("vollständig übertragen", helper.GetStatusTextFor(Auftrag.Status.Uebertragen));
            // An unknown enum value keeps its number in the text (unbekannt: 7). The check status
            // below gives only unbekannt.
            Assert.Equal("unbekannt: 7", helper.GetStatusTextFor((Auftrag.Status)7));
            Assert.Equal("PKV", helper.GetTypeOfAuftragTextFor(Auftrag.TYPE_OF_AUFTRAG.PKV));
        }

        [Fact]
        public void Easytax_check_status_as_text()
        {
            Assert.Equal("In Klärung", EasytaxPruefstatus.GetPruefstatusAsText(EasytaxPruefstatus.Status.InKlaerung));
            Assert.Equal("unbekannt", EasytaxPruefstatus.GetPruefstatusAsText((EasytaxPruefstatus.Status)9));
        }

        [Fact]
        public void Easytax_check_is_complete_when_every_prescription_is_billed()
        {
            List<FiveRxDiffData> fiveRx = new List<FiveRxDiffData> { new FiveRxDiffData { muster16Id = 11 }, new FiveRxDiffData { muster16Id = 12 } };
            // Both muster16Id values of the first list appear in the billing list, in a different
            // order and with different imageStatus values, and that is enough for a complete
            // match.
            List<RezeptCore> abrechnung = new List<RezeptCore> { new RezeptCore { muster16Id = 12, imageStatus = 2 }, new RezeptCore { muster16Id = 11, imageStatus = 0 } };

            EasytaxAbgleichResource resource = new EasytaxAbgleichResource(fiveRx, abrechnung, 202403, 301234561);

            Assert.True(resource.IsKomplettAbgeglichen());
        }

        [Fact]
        public void Csv_row_reads_a_stock_line_in_german_format()
        {
            CultureInfo kultur = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The five fields are PZN, name, quantity, price and date. Under de-DE, 12,50 €
                // reads as 12.5, and only the date part of 05.03.2017 08:15 is kept.
                CSVRow row = new CSVRow("1234567;Ibu 400;2;12,50 €;05.03.2017 08:15", 1, 1703, 301234561, false);
                Assert.Equal(1234567L, row.Pzn);
                Assert.Equal("Ibu 400", row.Bezeichnung);
                Assert.Equal(2, row.Menge);
                Assert.Equal(12.5, row.Vk);
                Assert.Equal(new DateTime(2017, 3, 5), row.Abgabedatum);
                // A freshly parsed row starts as not yet assigned.
                Assert.Equal(PositionCore.StatusCsv.NichtZugeordnet, row.Status);

                // seven fields carry the process and Muster-16 id; the row number may replace the process id
                CSVRow mitIds = new CSVRow("\"1234567\";Ibu 400;2;12,50;05.03.2017;V-9;4711", 3, 1703, 301234561, false);
                Assert.Equal("V-9", mitIds.VorgangsId);
                Assert.Equal(4711, mitIds.Muster16Id);
                // The quotes around the PZN field are stripped before it is parsed.
                Assert.Equal(1234567L, mitIds.Pzn);
                // Passing true as the last argument makes the row number the VorgangsId: 3 instead
                // of V-9.
                Assert.Equal("3", new CSVRow("1234567;Ibu 400;2;12,50;05.03.2017;V-9;4711", 3, 1703, 301234561, true).VorgangsId);

                // any other field count leaves the data empty
                CSVRow falsch = new CSVRow("1234567;Ibu 400;2;12,50", 4, 1703, 301234561, false);
                Assert.Equal(0L, falsch.Pzn);
                Assert.Equal(DateTime.MinValue, falsch.Abgabedatum);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = kultur;
            }
        }
    }
}
