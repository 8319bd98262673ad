/*
 * Regression checks along several job paths: the text for billing type 31, automatic assignment of
 * returned prescriptions, the send period of a CSV comparison, and deletion of written PDFs. It
 * also covers access rights, parenteral batches without a prescription, and the label printer
 * taken from the settings. The registry test moves any existing AVN/DORDADEX tree to a backup key
 * and restores it and the static printer names in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.CSVAbgleich;
using De.BradeFen.CommonLib.Objects.HimiAnlage2u4;
using De.BradeFen.CommonLib.Objects.Online;
using De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer;
using Microsoft.Win32;
using Xunit;

namespace CommonLib.Tests
{
    /// <summary>
    /// The slips on the jobs' paths, each through the job that showed the wrong result.
    /// </summary>
    public class SlipsTests
    {
        /// <summary>
        /// Joins the lines with '\n', encodes them with Encoding.Default, zips them and
        /// base64-encodes the result, which is the payload shape the online data classes take.
        /// </summary>
        private static string zippedXml(params string[] lines) =>
            Convert.ToBase64String(De.BradeFen.CryptoLib.Tools.ZIP(Encoding.Default.GetBytes(string.Join("\n", lines))));

        [Fact]
        public void AbrechnungsArt_31_is_billed_under_105()
        {
            Assert.Equal("§105", AbrechnungsArt.getShortBeschreibung("31"));
            Assert.Equal("nach §105 abgerechnet", AbrechnungsArt.getBeschreibung("31"));
        }

        [Fact]
        public void Ruecklaeufer_automatic_assignment_marks_every_search_result_and_keeps_BetrSt()
        {
            // Two returned prescriptions, each soft-referencing one of two search results.
            var daten = new RuecklaeuferDaten(null,
                zippedXml("<DetailsData><jjmm>2403</jjmm><pic>11</pic><referenzJJMM>2402</referenzJJMM><referenzPIC>1</referenzPIC></DetailsData>",
                          "<DetailsData><jjmm>2403</jjmm><pic>12</pic><referenzJJMM>2402</referenzJJMM><referenzPIC>2</referenzPIC></DetailsData>"),
                null, null, null, null, 2403, true, new List<PrivatePublicOnlineKey>(), false);
            var suchtreffer = new List<DetailsData>
            {
                new DetailsData { jjmm = 2402, pic = 1, betrSt = "021234500" },
                new DetailsData { jjmm = 2402, pic = 2, betrSt = "123456789" },
            };

            // Assignment has to run first, because the comparison list reads the statuses it
            // marks.
            daten.checkForAutomatischeZuordnung(suchtreffer);
            System.Data.DataTable vergleich = daten.getDataTableVergleichsListe(suchtreffer, true);

            // Both rows are marked, not only the first.
            Assert.Equal(RuecklaeuferDaten.ZUGEORDNET, vergleich.Rows[0]["Status"]);
            Assert.Equal(RuecklaeuferDaten.ZUGEORDNET, vergleich.Rows[1]["Status"]);
            // The second row keeps its own PIC 12 as OriginalPIC, not the referenced PIC 2.
            Assert.Equal(12, vergleich.Rows[1]["OriginalPIC"]);
            // BetrSt is copied from the matched search result as a string, so the leading zero
            // stays.
            Assert.Equal("021234500", vergleich.Rows[0]["BetrSt"]);
        }

        [Fact]
        public void CSVAbgleichResult_keeps_the_send_period()
        {
            var result = new CSVAbgleichResult(301234561, 1250, 50000, "01.03.2024", "31.03.2024", 202403, null);
            Assert.Equal("01.03.2024", result.SendeDatumVon);
            Assert.Equal("31.03.2024", result.SendDatumBis);
        }

        [Fact]
        public void Written_PDF_is_deleted_again_from_the_file_system()
        {
            byte[] zip = De.BradeFen.CryptoLib.Tools.ZIP(Encoding.ASCII.GetBytes("%PDF-1.4 Abrechnung"));
            string pflegePdf = Path.Combine(Path.GetTempPath(), "PflegeAbr_2403_301234561.pdf");
            string antragPdf = Path.Combine(Path.GetTempPath(), "Genehmigung_A123456789_7.pdf");

            var pflegeAbr = new PflegeAbrechnung(301234561, 202403, zip, false);
            pflegeAbr.writeToFile(pflegePdf);
            // DeleteFromFileSystem must remove the file that writeToFile created; both classes are
            // checked with the same zipped dummy PDF.
            pflegeAbr.DeleteFromFileSystem();
            var antrag = new GenehmigungAntrag("A123456789", 7, zip);
            antrag.writeToFile(antragPdf);
            antrag.DeleteFromFileSystem();

            Assert.False(File.Exists(pflegePdf));
            Assert.False(File.Exists(antragPdf));
        }

        [Fact]
        public void Zugriffsrecht_with_group_list_keeps_a_denied_execute_right()
        {
            // Passing a group list must not overrule the denied execute right, so both flags stay
            // false.
            var info = new ZugriffsrechtsInfo(4711, false, new List<int> { 1, 2 });
            Assert.False(info.IsExecutingAllowed);
            Assert.False(info.IsAllAllowed);
        }

        [Fact]
        public void Parenteralia_batch_without_prescription_has_no_month()
        {
            var daten = new ParenteraliaAktuelledaten(
                zippedXml("<ParenteraliaAktuellDatensatz><jjjj>2024</jjjj><apoIK>301234561</apoIK><transaktionsNr>517</transaktionsNr><lfdChargenNr>3</lfdChargenNr><pic>0</pic><jjmm>2403</jjmm></ParenteraliaAktuellDatensatz>"),
                null, null, null, null, null, null, 202403, 301234561, "Adler-Apotheke", true);

            // pic 0 means no prescription, so PIC and JJMM are DBNull even though the record
            // carries jjmm 2403.
            System.Data.DataRow charge = daten.getDataTableChargen().Rows[0];
            Assert.Equal(DBNull.Value, charge["PIC"]);
            Assert.Equal(DBNull.Value, charge["JJMM"]);
        }

        /// <summary>
        /// Recursively copies values with their kinds, then each subkey, so the backup can be
        /// restored unchanged.
        /// </summary>
        private static void copyKey(RegistryKey from, RegistryKey to)
        {
            foreach (string name in from.GetValueNames()) to.SetValue(name, from.GetValue(name), from.GetValueKind(name));
            foreach (string name in from.GetSubKeyNames())
                using (RegistryKey f = from.OpenSubKey(name), t = to.CreateSubKey(name)) copyKey(f, t);
        }

        private static bool vorhanden(string pfad)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(pfad)) return key != null;
        }

        [Fact]
        public void ApoCDRegistry_takes_the_label_printer_from_the_settings_without_Druckersteuerung()
        {
            // Mono's registry emulation (it nests "AVN/DORDADEX" under "avn"; "Software" is a well-known
            // key that it creates on first open); what was there is put back afterwards.
            bool hatteAvn = vorhanden("Software\\AVN"), hatteDordadex = vorhanden("Software\\AVN/DORDADEX");
            // The existing DORDADEX tree is copied to a backup key and deleted, so doReadRegistry
            // finds no Druckersteuerung entry.
            using (RegistryKey software = Registry.CurrentUser.CreateSubKey("Software"))
                if (hatteDordadex)
                {
                    using (RegistryKey vorher = software.OpenSubKey("AVN/DORDADEX"), sicherung = software.CreateSubKey("SlipsTestsSicherung")) copyKey(vorher, sicherung);
                    software.DeleteSubKeyTree("AVN/DORDADEX");
                }
            // These static values are saved so finally can restore them for other tests.
            string konfigEtiketten = Konfiguration.druckerNameEtiketten, etiketten0 = ApoCDRegistry.druckerNameEtiketten;
            try
            {
                Konfiguration.druckerNameEtiketten = "Zebra GK420d";
                // Without the registry entry, the label printer is taken from Konfiguration and
                // written into the registry.
                ApoCDRegistry.doReadRegistry();

                Assert.Equal("Zebra GK420d", ApoCDRegistry.druckerNameEtiketten);
                using (RegistryKey etiketten = Registry.CurrentUser.OpenSubKey("Software\\AVN/DORDADEX\\Apotheken-CDXL\\Druckersteuerung\\Etiketten"))
                    Assert.Equal("Zebra GK420d", etiketten.GetValue("druckerNameEtiketten"));
            }
            finally
            {
                Konfiguration.druckerNameEtiketten = konfigEtiketten;
                ApoCDRegistry.druckerNameEtiketten = etiketten0;
                using (RegistryKey software = Registry.CurrentUser.OpenSubKey("Software", true))
                {
                    // false suppresses the exception when the tree is missing; AVN itself is only
                    // removed if it did not exist before.
                    software.DeleteSubKeyTree("AVN/DORDADEX", false);
                    if (!hatteAvn) software.DeleteSubKeyTree("AVN", false);
                    if (hatteDordadex)
                    {
                        // The backup is copied back under its old name and then deleted.
                        using (RegistryKey sicherung = software.OpenSubKey("SlipsTestsSicherung"), t = software.CreateSubKey("AVN/DORDADEX")) copyKey(sicherung, t);
                        software.DeleteSubKeyTree("SlipsTestsSicherung");
                    }
                }
            }
        }
    }
}
