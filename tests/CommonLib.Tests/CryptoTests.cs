using System;
using System.IO;
using System.Text;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CryptoLib;
using Xunit;

namespace CommonLib.Tests
{
    public class CryptoTests
    {
        // AbrechnungCore and GenehmigungCore are abstract; these add nothing but the DB methods.
        private class Abrechnung : AbrechnungCore
        {
            public Abrechnung(byte[] zipedPDFByteData) : base(301234561, 202403, zipedPDFByteData, false) { }
            public override void InsertInDB() { throw new NotSupportedException(); }
            public override void DeleteFromDB() { throw new NotSupportedException(); }
        }

        private class Genehmigung : GenehmigungCore
        {
            public Genehmigung() : base("A123456789", 1, null) { }
            public override void InsertInDB() { throw new NotSupportedException(); }
            public override void DeleteFromDB() { throw new NotSupportedException(); }
        }

        [Fact]
        public void AES_round_trip_of_EnCryptedAESData_and_DeCryptedAESData()
        {
            byte[] aesKey = Cipher.createAESKey256Bit();
            byte[] bild = Encoding.ASCII.GetBytes("II*\0 ein Tiff-Bild mit mehr als einem AES-Block");

            EnCryptedAESData enCrypted = new EnCryptedAESData(bild, aesKey);
            Assert.NotEqual(bild, enCrypted.getEnCryptedData());

            DeCryptedAESData deCrypted = new DeCryptedAESData(enCrypted.getEnCryptedData(), aesKey);
            Assert.Equal(bild, deCrypted.getDeCryptedData());
        }

        [Fact]
        public void Zipped_PDF_round_trip_of_GenehmigungCore_and_AbrechnungCore()
        {
            byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj << /Type /Catalog >> endobj\n%%EOF\n");
            string dir = Path.Combine(Path.GetTempPath(), "CryptoTests-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllBytes(Path.Combine(dir, "in.pdf"), pdf);
                Genehmigung genehmigung = new Genehmigung();
                genehmigung.readFromFile(Path.Combine(dir, "in.pdf"));
                Assert.True(genehmigung.hasData());
                Assert.NotEqual(pdf, genehmigung.ZipedPDFByteData);

                genehmigung.writeToFile(Path.Combine(dir, "out.pdf"));
                Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(dir, "out.pdf")));

                Assert.Equal(pdf, new Abrechnung(genehmigung.ZipedPDFByteData).getPDFByteData());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
