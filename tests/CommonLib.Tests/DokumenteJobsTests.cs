/*
 * Exercises the holders for statements, approvals, settlement PDFs and prescription images. The
 * tests expect PDF bytes to be held zipped and to come back unzipped when written to disk or
 * handed out. File tests run inside a throwaway temporary directory. The last test builds a
 * standing-prescription grid inside OhneSqlServer.Ausfuehren.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Data;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.Dauerverordnungen;
using De.BradeFen.CommonLib.Objects.Dauerverordnungen.Entities;
using De.BradeFen.CommonLib.Objects.HimiAnlage2u4;
using De.BradeFen.CommonLib.Objects.Online;
using De.BradeFen.CommonLib.Objects.Online.PdfAbrechnung;
using Xunit;

namespace CommonLib.Tests
{
    public class DokumenteJobsTests
    {
        /// <summary>
        /// A minimal ASCII PDF skeleton. The tests only compare these bytes, so they need not form
        /// a renderable document.
        /// </summary>
        private static readonly byte[] PDF = Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj << /Type /Catalog >> endobj\n%%EOF\n");

        /// <summary>
        /// Runs the test in a fresh directory named with a 32-digit hex Guid, so runs do not
        /// collide. The finally block deletes the directory recursively even when an assertion
        /// throws.
        /// </summary>
        private static void mitVerzeichnis(Action<string> test)
        {
            string dir = Path.Combine(Path.GetTempPath(), "Dokumente-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                test(dir);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void PDFAbrechnung_writes_the_unzipped_PDF_and_removes_it_again()
        {
            mitVerzeichnis(dir =>
            {
                string datei = Path.Combine(dir, "abrechnung.pdf");
                // The statement receives bytes that are already zipped. Writing the file must
                // unzip them, which the byte-for-byte comparison with PDF checks.
                PDFAbrechnung abrechnung = new PDFAbrechnung(1, 202403, De.BradeFen.CryptoLib.Tools.ZIP(PDF), false);
                Assert.True(abrechnung.hasData());

                abrechnung.writeToFile(datei);
                Assert.Equal(PDF, File.ReadAllBytes(datei));
                Assert.True(abrechnung.IsExistingOnFileSystem);
                abrechnung.DeleteFromFileSystem();
                Assert.False(File.Exists(datei));

                // ten bytes or fewer count as no statement
                Assert.False(new PDFAbrechnung(1, 202403, null, false).hasData());
                Assert.False(new PDFAbrechnung(1, 202403, new byte[10], false).hasData());
            });
        }

        [Fact]
        public void Genehmigung_zips_a_read_PDF_and_writes_it_back_unzipped()
        {
            mitVerzeichnis(dir =>
            {
                File.WriteAllBytes(Path.Combine(dir, "in.pdf"), PDF);
                GenehmigungAntrag genehmigung = new GenehmigungAntrag("A123456789", 1, null);
                Assert.False(genehmigung.hasData());
                genehmigung.readFromFile(Path.Combine(dir, "in.pdf"));
                Assert.True(genehmigung.hasData());
                // After reading the file, the held data differ from the raw file bytes, which
                // shows that the PDF was zipped on read.
                Assert.NotEqual(PDF, genehmigung.ZipedPDFByteData);

                genehmigung.writeToFile(Path.Combine(dir, "out.pdf"));
                Assert.Equal(PDF, File.ReadAllBytes(Path.Combine(dir, "out.pdf")));
            });
        }

        [Fact]
        public void Settled_payments_DTO_gives_zipped_statement_of_the_month()
        {
            // The DTO carries the raw PDF and a month with a two-digit year. 2403 becomes Jjjjmm
            // 202403, the PDF is held zipped, and getPDFByteData returns the original bytes.
            VerrechneteZahlungenAbrechnung abrechnung = new PdfAbrechnungDTO(301234561, 2403, PDF, true, "").GetVerrechneteZahlungenAbrechnungFromDTO();
            Assert.Equal(202403, abrechnung.Jjjjmm);
            Assert.NotEqual(PDF, abrechnung.ZipedPDFByteData);
            Assert.Equal(PDF, abrechnung.getPDFByteData());

            // A DTO without PDF data yields an object whose hasData is false.
            Assert.False(new PdfAbrechnungDTO(301234561, 2403, null, false, "nicht vorhanden").GetVerrechneteZahlungenAbrechnungFromDTO().hasData());
        }

        [Fact]
        public void TiffImage_decodes_the_prescription_image()
        {
            byte[] tiff;
            // A blank 30 x 20 bitmap saved as TIFF serves as the stored prescription image.
            using (Bitmap bild = new Bitmap(30, 20))
            using (MemoryStream ms = new MemoryStream())
            {
                bild.Save(ms, ImageFormat.Tiff);
                tiff = ms.ToArray();
            }

            TiffImage image = new TiffImage(2403, 15, 123, tiff);
            using (Bitmap bitmap = image.getBitmap())
            {
                Assert.Equal(new Size(30, 20), bitmap.Size);
            }
            // ToString joins the first two constructor values: 2403 and 15 give 240315. The 123
            // does not appear in the result.
            Assert.Equal("240315", image.ToString());
        }

        /// <summary>Without SQL Server the pharmacy name stays empty, the rest of the row is built.</summary>
        [Fact]
        public void Standing_prescription_list_offers_show_only_for_fetched_pdfs()
        {
            OhneSqlServer.Ausfuehren(() =>
            {
                DataTable dt = new DauerverordnungDataResource(new List<PDFDauerverordnung> {
                    new PDFDauerverordnung(301234561, 202403, PDF, true),
                    new PDFDauerverordnung(301234561, 202402, PDF, false) }).GetDataTable();
                // Rows follow the list order. Only the entry constructed with true offers the
                // Anzeigen button; the other gets an empty button text and a hint.
                Assert.Equal("Anzeigen", dt.Rows[0]["BtnAnzeigen"]);
                Assert.Equal("", dt.Rows[1]["BtnAnzeigen"]);
                Assert.Equal("Abruf erforderlich", dt.Rows[1]["Hinweis"]);
                Assert.Equal("", dt.Rows[0]["ApoName"]);
            });
        }
    }
}
