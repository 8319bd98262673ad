using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.Online.AnlageDerBerichtigungen;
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

        [Fact]
        public void Berichtigungen_grid_is_built_from_base64_zipped_payload()
        {
            string xml = "<AnlageDerBerichtigungenData><kassenIK>101575519</kassenIK><apoIK>301234561</apoIK>"
                + "<abrechJJMM>2403</abrechJJMM><jjmm>2403</jjmm><ta1>0</ta1><gutschrift>12.5</gutschrift>"
                + "<belastung>0</belastung></AnlageDerBerichtigungenData>";
            string payload = Convert.ToBase64String(De.BradeFen.CryptoLib.Tools.ZIP(Encoding.Default.GetBytes(xml)));

            var daten = new BerichtigungsDaten(payload, true, new List<PrivatePublicOnlineKey>(), null);

            DataTable alle = daten.getDataTableAlleApotheken();
            Assert.Single(alle.Rows);
            DataRow row = alle.Rows[0];
            Assert.Equal(301234561, row["ApoIK"]);
            Assert.Equal(12.5, row["VerrechneterBetrag"]);
            Assert.Equal(DBNull.Value, row["Belastung"]);
            Assert.Equal(DBNull.Value, row["TA1"]);
            Assert.Equal("", row["BetrStName"]);
            Assert.True(daten.hasApoIKData(301234561));
        }
    }
}
