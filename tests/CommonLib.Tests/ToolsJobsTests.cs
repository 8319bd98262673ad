using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.apoarchiv;
using De.BradeFen.CommonLib.Objects.apocash;
using De.BradeFen.CommonLib.Objects.App;
using De.BradeFen.CommonLib.Objects.ApoRadar;
using De.BradeFen.CommonLib.Objects.ImportAnalyse;
using Xunit;

namespace CommonLib.Tests
{
    /// <summary>
    /// Jobs that compile once Tools is there; they cover the Tools members they rest on.
    /// </summary>
    public class ToolsJobsTests
    {
        [Fact]
        public void Log_writes_umlauts_replaced_and_stays_silent_when_off()
        {
            string dir = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N"));
            Log log = Log.getInstance(dir);
            log.LogPath = dir; // the process-wide instance may already exist with another path
            int level = log.LogLevel;
            try
            {
                log.LogLevel = Log.LOGLEVEL_DEBUG;
                log.info("T", "Größe");
                log.LogLevel = Log.LOGLEVEL_OFF;
                log.error("T", "abgeschaltet");

                string text;
                using (FileStream fs = new FileStream(log.getLogPathDateiName(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(fs))
                {
                    text = reader.ReadToEnd();
                }
                Assert.Contains(" - Info  : Groesse - [T]", text);
                Assert.DoesNotContain("abgeschaltet", text);
            }
            finally
            {
                log.LogLevel = level;
            }
        }

        [Fact]
        public void Periode_gives_last_day_and_month_text()
        {
            Assert.Equal(20240229, new Periode(202402).getLastDayOfMonthYYYYMMDD());
            Assert.Equal(20230228, new Periode(202302).getLastDayOfMonthYYYYMMDD());
            Assert.Equal(20240430, new Periode(202404).getLastDayOfMonthYYYYMMDD());
            Assert.Equal(-1, new Periode("Alle Monate").getLastDayOfMonthYYYYMMDD());
            Assert.Equal(201207, new Periode((short)1207).JJJJMM);
            Assert.Equal("März 2024", new Periode(202403).ToString());
            Assert.Equal("20230542", new PicJJJJMM(42, 202305).ToString());
        }

        [Fact]
        public void Aporadar_info_text_names_the_month()
        {
            AporadarHelper helper = new AporadarHelper();
            Assert.Equal("Mrz 2024 steht zum Abruf bereit", helper.getInfoTextForAbrechnungsdatenTransferAndDigitaleAbrechung(0, true, true, 2403));
            Assert.Equal("Dez 2023 bereits abgerufen", helper.getInfoTextForAbrechnungsdatenTransferAndDigitaleAbrechung(1, true, true, 2312));
            Assert.Equal("Mrz 2024 noch nicht verfügbar", helper.getInfoTextForAbrechnungsdatenTransferAndDigitaleAbrechung(0, false, true, 2403));
        }

        [Fact]
        public void Apocash_payment_grid_shows_euros_and_hides_missing_dates()
        {
            List<Zahlungsvorgang> vorgaenge = new List<Zahlungsvorgang>
            {
                new Zahlungsvorgang(1, 301234561, true, "15.03.2024 10:30:00", "18.03.2024", 12345, 0, "offen", "Bank", "Inhaber", "DE00", "BIC", "Sonderzahlung"),
                new Zahlungsvorgang(2, 301234562, false, "01.01.1753 00:00:00", "19.03.2024", 500, 700, "bezahlt", "Bank", "Inhaber", "DE01", "BIC", "Abschlag"),
            };
            vorgaenge[1].originalZahltagDDpMMpYYYY = "12.03.2024";

            ZahlungsContainer container = new ZahlungsContainer(vorgaenge);

            DataRow erste = container.getZahlungsResourceForApoIK(301234561).getDataTable().Rows[0];
            Assert.Equal(123.45, (double)erste["Zahlbetrag"]);
            Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 0), erste["BeauftragtAm"]);
            Assert.Equal(new DateTime(2024, 3, 18), erste["ZahlungAm"]);
            // the short constructor leaves the original pay day unset
            Assert.Equal(DBNull.Value, erste["OriginalZahltag"]);
            Assert.Equal(DBNull.Value, erste["OriginalAbschlagsBetrag"]);

            DataRow zweite = container.getZahlungsResourceForApoIK(301234562).getDataTable().Rows[0];
            Assert.Equal(DBNull.Value, zweite["BeauftragtAm"]);
            Assert.Equal(7.0, (double)zweite["OriginalAbschlagsBetrag"]);
            Assert.Equal(new DateTime(2024, 3, 12), zweite["OriginalZahltag"]);
        }

        [Fact]
        public void Apocash_business_day_stops_orders_after_eleven()
        {
            Assert.True(new CheckBusinessDayResponse(true, "15.03.2024 11:01:00", "15.03.2024").isAbbruchWeilAktuellerTagUndUhrzeitNach11_00Uhr());
            Assert.False(new CheckBusinessDayResponse(true, "15.03.2024 11:00:59", "15.03.2024").isAbbruchWeilAktuellerTagUndUhrzeitNach11_00Uhr());
            Assert.False(new CheckBusinessDayResponse(true, "15.03.2024 14:00:00", "18.03.2024").isAbbruchWeilAktuellerTagUndUhrzeitNach11_00Uhr());
            Assert.Equal("09:05", new CheckBusinessDayResponse(true, "15.03.2024 09:05:00", "15.03.2024").getAktuelleUhrtzeitAsHHdMM());
        }

        [Fact]
        public void Blutzucker_line_turns_point_into_comma_and_back()
        {
            CultureInfo kultur = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                BlutzuckerTeststreifenDatensatz satz = new BlutzuckerTeststreifenDatensatz(
                    "202403;123;1;5;301234561;1234567;2;12.50;A123456789;104212505;104212505;ST1;20240301;V");
                Assert.Equal(2403, satz.JJMM);
                Assert.Equal(12.5, satz.Taxe);
                Assert.Contains("2, 12.5, 'A123456789', ", satz.getSQLInsertStatement("#T"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = kultur;
            }
        }

        [Fact]
        public void ApoKorrektur_line_gives_insert_and_rejects_bad_lines()
        {
            ApoKorrekturDatensatz satz = new ApoKorrekturDatensatz("4711;x;1;2;3;20240101;0;0;1", 202403, 301234561);
            Assert.Equal("INSERT INTO ApoKorrekturdaten VALUES ( 2403, 301234561, 4711, 1, 2, 3, 20240101, 0, 0, 1)", satz.getSQLInsertStatement());

            Assert.Throws<UngueltigeApoKorrekurDatenDateiException>(() => new ApoKorrekturDatensatz("4711;x;1;2;3;20240101;0;0", 202403, 301234561));
            UngueltigeApoKorrekurDatenDateiException alt = Assert.Throws<UngueltigeApoKorrekurDatenDateiException>(
                () => new ApoKorrekturDatensatz("4711;x;1;2;3;20240101;0;0;1", 200712, 301234561));
            Assert.Contains("für Dezember 2007 ", alt.Message);
        }

        [Fact]
        public void ImportAbr_line_gives_insert_and_rejects_bad_lines()
        {
            string zeile = string.Join(";", new[] { "301234561", "1", "7", "2", "104212505", "100", "200", "300", "400", "500", "600", "700", "800", "900", "1000", "1100", "1200", "1300", "1400", "1500", "1600", "1700", "1800" });
            Assert.StartsWith("INSERT INTO ImportAbr VALUES ( 2401, 301234561, 1, 7, 2, 104212505, 100, ", new ImportAbrDatensatz(zeile, 202401).getSQLInsertStatement());

            Assert.Throws<UngueltigeImportAbrDateiException>(() => new ImportAbrDatensatz(zeile + ";1900", 202401));
            UngueltigeImportAbrDateiException alt = Assert.Throws<UngueltigeImportAbrDateiException>(() => new ImportAbrDatensatz(zeile, 200712));
            Assert.Contains("für Dezember 2007 ", alt.Message);
        }

        [Fact]
        public void Positionsdaten_line_gives_insert_and_rejects_old_months()
        {
            string zeile = "15;1;4711;2;1000;990;500;0;19;800;600;700;50;0;0;0;0;0;0;0;0;0;0;0;0;120;1;0;3";
            string insert = new Positionsdatensatz(zeile, 202403, 123456789).getSQLInsertStatement();
            Assert.StartsWith("INSERT INTO Positionsdaten VALUES ( 2403, 123456789, 15, 1, 4711, 3, ", insert);
            Assert.EndsWith(", 2)", insert);

            UngueltigePositionsdatenDateiException alt = Assert.Throws<UngueltigePositionsdatenDateiException>(() => new Positionsdatensatz(zeile, 200712, 123456789));
            Assert.Contains("für Dezember 2007 ", alt.Message);
        }

        [Fact]
        public void ImportKassenDaten_rounds_savings_and_effective_cut()
        {
            ImportKassenDaten kasse = new ImportKassenDaten
            {
                typ = "R",
                theoretischerUmsatz = 10000,
                wertOriginale = 5000,
                importUmsatz = 4700,
                guthabenAlt = 500,
                guthabenNeu = 0
            };
            Assert.Equal(200.0, kasse.getZuErzielendeEinsparung());
            Assert.Equal(300.0, kasse.getErzielteEinsparung());
            Assert.Equal(500.0, kasse.getEffektiveKuerzung(202403));
            Assert.Equal(0.0, kasse.getEffektiveKuerzung(202404));

            kasse.theoretischerUmsatz = 50.25; // 2 % = 1.005 (as double a little less), rounded commercially
            Assert.Equal(1.01, kasse.getZuErzielendeEinsparung());
        }

        [Fact]
        public void App_device_grid_reads_the_stored_dates()
        {
            AppTokenDevicePlain geloescht = new AppTokenDevicePlain("t1", 301234561, "Apo", "D1", "Handy", true, "PC1", "anna", "15.03.2024 10:00:00", "16.03.2024 08:30:00");
            AppTokenDevicePlain aktiv = new AppTokenDevicePlain("t2", 301234561, "Apo", "D1", "Handy", false, "PC1", "anna", "17.03.2024 09:00:00", "17.03.2024 09:00:00");
            DeviceDataSource quelle = new DeviceDataSource(new List<AppTokenDevicePlain> { geloescht, aktiv });

            Device d1 = Assert.Single(quelle.getListOfDevices(false));
            DataTable dt = quelle.GetDataTableForDevice(d1, true);
            Assert.Equal("Gelöscht", dt.Rows[0]["Status"]);
            Assert.Equal("Aktiviert", dt.Rows[1]["Status"]);
            Assert.Equal(new DateTime(2024, 3, 15, 10, 0, 0), dt.Rows[0]["CreateDate"]);
            Assert.Equal(new DateTime(2024, 3, 16, 8, 30, 0), dt.Rows[0]["LastChangeDate"]);

            // renaming stamps lastChangeDate, which the grid has to read back
            DateTime vorher = DateTime.Now.AddSeconds(-1);
            quelle.RenameDeviceId(new RenameDeviceId("D1", "Tablet"), "Handy");
            DateTime geaendert = (DateTime)quelle.GetDataTableForDevice(new Device("D1", "Tablet"), true).Rows[1]["LastChangeDate"];
            Assert.InRange(geaendert, vorher, DateTime.Now);
        }

        [Fact]
        public void Apoarchiv_quotas_give_percent_and_check_date()
        {
            AktePassAndQuotas quotas = new AktePassAndQuotas(301234561, true, false, 750, 1000, "15.03.2024 11:01:00");
            Assert.Equal(75.0, quotas.getSpeicherverbrauchInProzent());
            Assert.Equal(new DateTime(2024, 3, 15, 11, 1, 0), quotas.getLastCheckDate());
        }

        [Fact]
        public void MonthlyUseCounter_counts_per_function()
        {
            MonthlyUseCounter.add(5);
            MonthlyUseCounter.add(5);
            MonthlyUseCounter.add(7);
            Assert.Equal("FuncNr: 5  Cnt: 2" + Environment.NewLine + "FuncNr: 7  Cnt: 1" + Environment.NewLine, MonthlyUseCounter.getInfo());
        }
    }
}
