/*
 * Tests archive, payment and standing-prescription objects in memory: eGK parsing, temporary
 * document ids, the image forms that DocBuffer derives, quota percent, payment grids, the eleven
 * o'clock cutoff, choosing the original payment plan and writing a PDF to disk. Only the PDF test
 * touches the file system, and the temporary file it writes is removed in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using De.BradeFen.CommonLib.Objects.apoarchiv;
using De.BradeFen.CommonLib.Objects.apocash;
using De.BradeFen.CommonLib.Objects.Dauerverordnungen;
using De.BradeFen.CommonLib.Objects.Dauerverordnungen.DTOs;
using De.BradeFen.CommonLib.Objects.Online.PdfAbrechnung;
using Xunit;

namespace CommonLib.Tests
{
    public class ArchivCashJobsTests
    {
        [Fact]
        public void Archive_card_number_is_an_eGK_only_if_it_starts_with_a_letter()
        {
            // The part before "/" is trimmed and upper-cased for getEGK, while getVersNr_KassenIK
            // keeps the original case and joins both parts with "-".
            AkteEGK egk = new AkteEGK("a123456789 /109519005");
            Assert.Equal("A123456789", egk.getEGK());
            Assert.True(egk.isEGK());
            Assert.Equal("a123456789-109519005", egk.getVersNr_KassenIK());

            // A number that starts with a digit gives an empty eGK and isEGK false.
            AkteEGK ohneBuchstabe = new AkteEGK("1234567890/109519005");
            Assert.Equal("", ohneBuchstabe.getEGK());
            Assert.False(ohneBuchstabe.isEGK());

            // Without "/" the constructor throws an ArgumentException or a subtype.
            Assert.ThrowsAny<ArgumentException>(() => new AkteEGK("A123456789"));
        }

        [Fact]
        public void Archive_documents_get_temporary_ids_below_10000()
        {
            AkteDocsView view = new AkteDocsView();
            view.add(new AkteDoc { docId = 0, dataSizeBytes = 100, sha224Hash = "a" });
            view.add(new AkteDoc { docId = 20000, dataSizeBytes = 50, sha224Hash = "b" });
            view.add(new AkteDoc { docId = -1, dataSizeBytes = 10, sha224Hash = "c" });

            // Ids 1 and 2 are handed out and exactly two ids end up below 10000; the sizes 100 +
            // 50 + 10 give the total 160.
            Assert.NotNull(view.getDocForId(1));
            Assert.NotNull(view.getDocForId(2));
            Assert.Equal(2, view.getAnzahlIdsKleiner10000());
            Assert.Equal(160.0, view.getGesamtDataSizeInBytes());
            // contains matches on the hash alone, and remove below matches on docId alone.
            Assert.True(view.contains(new AkteDoc { sha224Hash = "b" }));

            view.remove(new AkteDoc { docId = 1 });
            Assert.Null(view.getDocForId(1));
        }

        [Fact]
        public void Archive_doc_buffer_derives_black_white_tiff_and_greyscale_jpeg()
        {
            byte[] png;
            using (Bitmap bild = new Bitmap(40, 30))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bild))
                {
                    g.Clear(Color.White);
                    // The left half is red and the right half white, so the greyscale check has a
                    // coloured area to test.
                    g.FillRectangle(Brushes.Red, 0, 0, 20, 30);
                }
                bild.Save(ms, ImageFormat.Png);
                png = ms.ToArray();
            }

            // The third argument yields IsGreyScale; the black-white bytes begin with "II*", the
            // little-endian TIFF header.
            DocBuffer buffer = new DocBuffer(10001, png, true);

            Assert.True(buffer.IsGreyScale);
            Assert.Equal("II*", Encoding.ASCII.GetString(buffer.ImageSWBytes, 0, 3));
            using (Bitmap tiff = buffer.getTiffBitmap())
            using (Bitmap grau = buffer.getGreyScaleBitmap())
            {
                Assert.Equal(new Size(40, 30), tiff.Size);
                Assert.Equal(ImageFormat.Jpeg, grau.RawFormat);
                Color pixel = grau.GetPixel(5, 5);
                // In the former red half, red and blue differ by at most 8, so the colour is gone
                // up to JPEG rounding.
                Assert.InRange(pixel.R - pixel.B, -8, 8);
            }
            // A SHA-224 hash has 28 bytes, which is 56 hex characters.
            Assert.Equal(56, buffer.getFarbSHA224Hash().Length);
        }

        [Fact]
        public void Apoarchiv_quotas_give_percent_and_check_date()
        {
            AktePassAndQuotas quotas = new AktePassAndQuotas(301234561, true, false, 750, 1000, "15.03.2024 11:01:00");
            // 750 of 1000 gives 75 percent; the date string is read as day.month.year
            // hours:minutes:seconds.
            Assert.Equal(75.0, quotas.getSpeicherverbrauchInProzent());
            Assert.Equal(new DateTime(2024, 3, 15, 11, 1, 0), quotas.getLastCheckDate());
        }

        [Fact]
        public void Apocash_payment_grid_shows_euros_and_hides_missing_dates()
        {
            // The second entry's order date of 1 January 1753 appears as DBNull in the grid, and
            // its 700 cents appear as 7.0 euros.
            List<Zahlungsvorgang> vorgaenge = new List<Zahlungsvorgang>
            {
                new Zahlungsvorgang(1, 301234561, true, "15.03.2024 10:30:00", "18.03.2024", 12345, 0, "offen", "Bank", "Inhaber", "DE00", "BIC", "Sonderzahlung"),
                new Zahlungsvorgang(2, 301234562, false, "01.01.1753 00:00:00", "19.03.2024", 500, 700, "bezahlt", "Bank", "Inhaber", "DE01", "BIC", "Abschlag"),
            };
            // Set after construction, this value is shown as OriginalZahltag 12 March 2024.
            vorgaenge[1].originalZahltagDDpMMpYYYY = "12.03.2024";

            // Rows are grouped per pharmacy IK, so each IK has its own table with its payment in
            // row 0.
            ZahlungsContainer container = new ZahlungsContainer(vorgaenge);

            DataRow erste = container.getZahlungsResourceForApoIK(301234561).getDataTable().Rows[0];
            Assert.Equal(123.45, (double)erste["Zahlbetrag"]);
            Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 0), erste["BeauftragtAm"]);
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
            // On the same day, 11:01:00 stops the order and 11:00:59 does not; on a different pay
            // day even 14:00 does not stop it.
            Assert.True(new CheckBusinessDayResponse(true, "15.03.2024 11:01:00", "15.03.2024").isAbbruchWeilAktuellerTagUndUhrzeitNach11_00Uhr());
            Assert.False(new CheckBusinessDayResponse(true, "15.03.2024 11:00:59", "15.03.2024").isAbbruchWeilAktuellerTagUndUhrzeitNach11_00Uhr());
            Assert.False(new CheckBusinessDayResponse(true, "15.03.2024 14:00:00", "18.03.2024").isAbbruchWeilAktuellerTagUndUhrzeitNach11_00Uhr());
        }

        [Fact]
        public void Payment_plan_helper_picks_the_latest_original()
        {
            var plaene = new List<ZahlungsplanData>
            {
                new ZahlungsplanData { id = 1, monat = 2403, monatOriginalRezept = 2403 },
                new ZahlungsplanData { id = 2, monat = 2405, monatOriginalRezept = 2405 },
                new ZahlungsplanData { id = 3, monat = 2406, monatOriginalRezept = 2405 },
            };

            // Plans 1 and 2 both have monat equal to monatOriginalRezept, and plan 2, at 2405, is
            // the later one; plan 3 alone has no such match, so the result is null.
            Assert.Equal(2, new ZahlungsplanDataHelper().GetOriginalZahlungsplanFrom(plaene).id);
            Assert.Null(new ZahlungsplanDataHelper().GetOriginalZahlungsplanFrom(plaene.GetRange(2, 1)));
        }

        [Fact]
        public void Standing_prescription_pdf_from_the_online_service_is_written_to_file()
        {
            byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n");
            var dauerverordnung = new PdfAbrechnungDTO(301234561, 2403, pdf, true, null).GetPDFDauerverordnungFromDTO();
            string datei = Path.Combine(Path.GetTempPath(), "DVO-" + Guid.NewGuid() + ".pdf");
            try
            {
                // Month 2403 becomes 202403 in Jjjjmm.
                Assert.Equal(202403, dauerverordnung.Jjjjmm);
                dauerverordnung.WriteToFile(datei);

                // The file holds exactly the bytes given, and the object then reports that it
                // exists on disk.
                Assert.Equal(pdf, File.ReadAllBytes(datei));
                Assert.True(dauerverordnung.IsExistingOnFileSystem);
            }
            finally
            {
                File.Delete(datei);
            }
            // A failed response with no data leaves ZipedPDFByteData null.
            Assert.Null(new PdfAbrechnungDTO(301234561, 2403, null, false, "fehlt").GetPDFDauerverordnungFromDTO().ZipedPDFByteData);
        }
    }
}
