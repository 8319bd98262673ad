using System.Text;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CryptoLib;
using Xunit;

namespace CommonLib.Tests
{
    public class CryptoTests
    {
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
    }
}
