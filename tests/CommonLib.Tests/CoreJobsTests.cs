/*
 * Tests core helpers: configuration without a user, a registry round trip, logging in a separate
 * AppDomain, CSV text, compression, password scores, constants and enumerations, period dates and
 * small value classes. The registry test records which keys it creates and deletes only those in
 * finally. The log test runs Log's first getInstance in its own AppDomain and reads the file only
 * after unloading that domain.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.Enums;
using De.BradeFen.CommonLib.Objects.Herstellerrabatte;
using Microsoft.Win32;
using Xunit;

namespace CommonLib.Tests
{
    public class CoreJobsTests
    {
        [Fact]
        public void Konfiguration_knows_no_development_system_here_and_needs_a_user_to_save()
        {
            // No Konfiguration instance exists in the test process, so both save calls throw.
            Assert.False(Konfiguration.IsEntwicklungssystem());
            Assert.Throws<NoInstanceOfKonfigurationAvailable>(() => Konfiguration.save());
            Assert.Throws<NoInstanceOfKonfigurationAvailable>(() => Konfiguration.saveFieldname("druckerNameChart"));
        }

        [Fact]
        public void ERezept_missing_receipt_is_hidden_only_for_all_users()
        {
            // Only "allusers" hides the choice; "Disable" and unknown values keep it visible.
            Assert.True(AuswahlERezeptFehlendeQuittungVisible.IstAusgeblendet("allusers"));
            Assert.False(AuswahlERezeptFehlendeQuittungVisible.IstAusgeblendet("Disable"));
            Assert.False(AuswahlERezeptFehlendeQuittungVisible.IstAusgeblendet("unbekannt"));
        }

        [Fact]
        public void ApoCDRegistry_reads_back_the_chart_printer_it_wrote()
        {
            // The test notes whether the keys existed before, so that finally removes only keys
            // this test created.
            bool schluesselNeu = Registry.CurrentUser.OpenSubKey(@"Software\AVN/DORDADEX") == null;
            bool avnNeu = Registry.CurrentUser.OpenSubKey(@"Software\AVN") == null; // Mono legt "/" als Unterschluessel an
            string chart = ApoCDRegistry.druckerNameChart;
            try
            {
                ApoCDRegistry.druckerNameChart = "P1";
                ApoCDRegistry.doWriteRegistry();
                // The value is cleared in memory so that the value read back can only come from
                // the registry.
                ApoCDRegistry.druckerNameChart = "";
                ApoCDRegistry.doReadRegistry();
                Assert.Equal("P1", ApoCDRegistry.druckerNameChart);
            }
            finally
            {
                ApoCDRegistry.druckerNameChart = chart;
                using (RegistryKey software = Registry.CurrentUser.OpenSubKey("Software", true))
                {
                    if (schluesselNeu)
                    {
                        // The key is flushed before deletion, as the summary of Flush below
                        // explains.
                        using (RegistryKey apoCD = software.OpenSubKey("AVN/DORDADEX"))
                            Flush(apoCD);
                        software.DeleteSubKeyTree("AVN/DORDADEX", false);
                    }
                    // AVN is removed only when this test created it.
                    if (avnNeu)
                        software.DeleteSubKeyTree("AVN", false);
                }
            }
        }

        /// <summary>
        /// Mono writes changed keys to disk a few seconds later; flushed first, deleted keys stay deleted.
        /// </summary>
        private static void Flush(RegistryKey key)
        {
            // Flushing is depth-first: every subkey is flushed before the key itself.
            foreach (string name in key.GetSubKeyNames())
                using (RegistryKey sub = key.OpenSubKey(name))
                    Flush(sub);
            key.Flush();
        }

        /// <summary>
        /// Log is a process-wide singleton: the first getInstance(dir) of a fresh process is run in
        /// its own AppDomain, as the client program does at start.
        /// </summary>
        [Fact]
        public void Log_getInstance_writes_into_the_given_folder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N"));
            // The new domain shares this domain's setup; the folder is passed with SetData because
            // the callback takes no arguments.
            AppDomain domain = AppDomain.CreateDomain("Log", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("dir", dir);
                domain.DoCallBack(LogStart);
            }
            finally
            {
                // Unloading discards the domain's Log singleton before the file is read below.
                AppDomain.Unload(domain);
            }

            string text = File.ReadAllText(Path.Combine(dir, "Logger.log"));
            // "Größe" is written as "Groesse", with the category after the message; the error
            // logged after the level was switched off is missing.
            Assert.Contains(" - Info  : Groesse - [T]", text);
            Assert.DoesNotContain("abgeschaltet", text);
            Directory.Delete(dir, true);
        }

        private static void LogStart()
        {
            Log log = Log.getInstance((string)AppDomain.CurrentDomain.GetData("dir"));
            log.info("T", "Größe");
            log.LogLevel = Log.LOGLEVEL_OFF;
            log.error("T", "abgeschaltet");
        }

        [Fact]
        public void CSVWriter_quotes_fields_with_delimiter_or_quote()
        {
            DataTable table = new DataTable();
            table.Columns.Add("A");
            table.Columns.Add("B");
            table.Columns.Add("C", typeof(byte[]));
            table.Rows.Add("x;y", "a\"b", Encoding.Default.GetBytes("z"));
            table.Rows.Add("p", DBNull.Value, DBNull.Value);

            // With a header and selective quoting, only fields holding ";" or a quote are quoted
            // and inner quotes are doubled; the byte array is written as its text and DBNull as
            // nothing. The second call has no header and quotes every field, empty ones too.
            Assert.Equal("A;B;C\n\"x;y\";\"a\"\"b\";z\np;;\n", CSVWriter.WriteToString(table, true, false));
            Assert.Equal("\"x;y\";\"a\"\"b\";\"z\"\n\"p\";\"\";\"\"\n", CSVWriter.WriteToString(table, false, true));
        }

        [Fact]
        public void Zipping_round_trip_and_empty_zip_archive()
        {
            byte[] gepackt = Zipping.KomprimiereDaten(Encoding.UTF8.GetBytes("Hallo"));
            // The round trip restores the text, and empty input decompresses to the empty string
            // rather than throwing.
            Assert.Equal("Hallo", Zipping.DekomprimiereDatenAsUtf8String(gepackt));
            Assert.Equal("", Zipping.DekomprimiereDatenAsUtf8String(new byte[0]));

            // Ende des zentralen Verzeichnisses ohne Eintraege: ein leeres ZIP-Archiv
            byte[] leeresZip = new byte[22];
            new byte[] { 0x50, 0x4B, 0x05, 0x06 }.CopyTo(leeresZip, 0);
            // An archive with no entries throws InvalidOperationException for both the byte and
            // the string variant.
            Assert.Throws<InvalidOperationException>(() => ZIPTools.UnzipToByteArray(leeresZip));
            Assert.Throws<InvalidOperationException>(() => ZIPTools.UnzipToString(leeresZip, Encoding.UTF8));
        }

        [Fact]
        public void PassScore_rates_password_classes()
        {
            // Lower-case letters and digits give score 3, "mittel", orange and bar position 60.
            PassScore mittel = PassScore.CalcStrength("abc12345");
            Assert.Equal(3, mittel.Score);
            Assert.Equal("mittel", mittel.getStrengthAsText());
            Assert.Equal(Color.Orange, mittel.getStrengthAsColor());
            Assert.Equal(60, mittel.getBarPosition());

            // Adding an upper-case letter and a symbol raises the score to 5, "sehr stark".
            PassScore stark = PassScore.CalcStrength("Abc!2345");
            Assert.Equal(5, stark.Score);
            Assert.Equal("sehr stark", stark.getStrengthAsText());
        }

        [Fact]
        public void Constants_classify_pzn_and_remote_errors()
        {
            Assert.True(Constants.isPznWithZuzatzdatenErforderlich(9999011));
            Assert.False(Constants.isPznWithZuzatzdatenErforderlich(1234567));
            // The remote-server check goes by the exception message: the German connection-failure
            // text matches and "Timeout" does not.
            Assert.True(Constants.isRemoteServerNotAvailable(new WebException("Die Verbindung mit dem Remoteserver kann nicht hergestellt werden.")));
            Assert.False(Constants.isRemoteServerNotAvailable(new WebException("Timeout")));
        }

        [Fact]
        public void Enumeration_GetAll_lists_the_position_codes_in_order()
        {
            // GetAll returns the codes in the order N, J, A, K.
            Assert.Equal(new[] { "N", "J", "A", "K" }, EnumerationStringString.GetAll<Positionskennzeichen>().Select(p => p.Kz));
        }

        [Fact]
        public void AbrechnungsArt_maps_codes_to_sections()
        {
            // Codes map to short section texts; a blank code gives the empty string, and code 13
            // also has a detailed text.
            Assert.Equal("§300", AbrechnungsArt.getShortBeschreibung("1"));
            Assert.Equal("§302", AbrechnungsArt.getShortBeschreibung("22"));
            Assert.Equal("§105", AbrechnungsArt.getShortBeschreibung("6"));
            Assert.Equal("", AbrechnungsArt.getShortBeschreibung(" "));
            Assert.Equal("Blutzuckermessung der Barmer", AbrechnungsArt.getDetailBeschreibung("13"));
        }

        [Fact]
        public void Demo_detects_demo_and_fair_pharmacies()
        {
            // The IK list is comma-separated; the two-entry list is detected, but the single IK
            // 300000001 is not.
            Assert.True(Demo.isDemoApoIKVorhanden("300000001,301234569"));
            Assert.False(Demo.isDemoApoIKVorhanden("300000001"));
            Assert.True(Demo.IsMesseApothekenIK(Demo.MESSE_APOTHEKEN_IK_302404843));
        }

        [Fact]
        public void Periode_gives_last_day_and_month_text()
        {
            // February has 29 days in 2024 and 28 in 2023, and a text period such as "Alle Monate"
            // gives -1.
            Assert.Equal(20240229, new Periode(202402).getLastDayOfMonthYYYYMMDD());
            Assert.Equal(20230228, new Periode(202302).getLastDayOfMonthYYYYMMDD());
            Assert.Equal(20240430, new Periode(202404).getLastDayOfMonthYYYYMMDD());
            Assert.Equal(-1, new Periode("Alle Monate").getLastDayOfMonthYYYYMMDD());
            // The short 1207 expands to 201207, and ToString gives the German month name with the
            // year.
            Assert.Equal(201207, new Periode((short)1207).JJJJMM);
            Assert.Equal("März 2024", new Periode(202403).ToString());
            // The period 202305 is followed by 42, giving "20230542".
            Assert.Equal("20230542", new PicJJJJMM(42, 202305).ToString());
        }

        [Fact]
        public void Small_value_classes_name_their_codes()
        {
            // "berlin" in lower case is recognised, and an unknown name reports code 127.
            Mandant berlin = new Mandant("berlin");
            Assert.True(berlin.isBerlin());
            Assert.Equal("Berlin", berlin.ToString());
            Mandant unbekannt = new Mandant("Hamburg");
            Assert.True(unbekannt.isUnbekannt());
            Assert.Equal("Unbekannter Mandant: 127", unbekannt.ToString());

            // Size code 4 is shown as "N2", and an unknown code as "unbek." with the number.
            Assert.Equal("N2", new PackungsGroesse(4).ToString());
            Assert.Equal("unbek. 7", new PackungsGroesse(7).ToString());

            NVVKorrektursatz satz = new NVVKorrektursatz(20.0, NVVKorrektursatz.NVVPZN, 4711, 0, 0, 0, 0, 0,
                1, 1, 0, 0, 0, 0, 0, 12.5, 3.0, 0, 0, 0, 0, 0);
            // The taxes 12.5 and 3.0 add up to 15.5; deleting position 2 removes the 3.0 and
            // leaves 12.5.
            Assert.Equal(15.5, satz.getSummeEinzeltaxen());
            // IsNvvPznNativVorhanden is true for a record built with NVVPZN.
            Assert.True(satz.IsNvvPznNativVorhanden);
            satz.deletePosition(2);
            Assert.Equal(12.5, satz.getSummeEinzeltaxen());
        }

        [Fact]
        public void SeriesData_reverses_points_once_and_then_takes_no_more()
        {
            SeriesData serie = new SeriesData("Umsatz", false, true, false, false, false);
            serie.addPoint("2023", 1.0);
            serie.addPoint("2024", 2.0);
            // The points come back reversed, with "2024" before "2023".
            Assert.Equal(new[] { "2024", "2023" }, serie.PointsDIC.Keys);
            // A further point throws, and Assert.Throws demands exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => serie.addPoint("2025", 3.0));
        }
    }
}
