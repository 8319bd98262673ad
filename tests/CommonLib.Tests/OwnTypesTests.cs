/*
 * Checks that a semicolon-separated benchmark line becomes one INSERT into bench..ApoMonat, and
 * that a line with too few columns or with a decimal comma throws FormatException.
 */
using System;
using De.BradeFen.CommonLib.Objects;
using Xunit;

namespace CommonLib.Tests
{
    public class OwnTypesTests
    {
        [Fact]
        public void Benchmark_data_line_becomes_insert_into_ApoMonat()
        {
            var datensatz = new ApothekenBenchmarkdatensatz(
                "1402;Region 0'1;1;10001;5722024.00;1556251.00;35025;129946.00;1557673.00;98171\r", 1403, 301234561);

            // The apostrophe in the region name is doubled for SQL, getDate() is placed after the
            // third field, and the trailing carriage return is dropped.
            Assert.Equal("INSERT INTO bench..ApoMonat VALUES (1402, 'Region 0''1', 1, getDate(), 10001, 5722024.00, "
                + "1556251.00, 35025, 129946.00, 1557673.00, 98171)", datensatz.getSQLInsertStm());
        }

        [Theory]
        [InlineData("1402;Stadt-Apotheke;1;10001;5722024.00;1556251.00;35025;129946.00;1557673.00")]
        [InlineData("1402;Stadt-Apotheke;1;10001;5722024,00;1556251.00;35025;129946.00;1557673.00;98171")]
        public void Benchmark_data_line_with_wrong_columns_or_decimal_comma_is_rejected(string zeile)
        {
            Assert.Throws<FormatException>(() => new ApothekenBenchmarkdatensatz(zeile, 1403, 301234561));
        }
    }
}
