using System;

namespace De.BradeFen.CommonLib.Objects {
    /// <summary>
    /// -- Klasse zum verschlüsseln mit AES Key --
    /// </summary>
    public class EnCryptedAESData {
        private byte[] data;

        /// <summary>
        /// Konstruktor...
        /// </summary>
        /// <param name="data">Byte Array der zu verschlüsselnden Daten</param>
        /// <param name="aesKey256Bit">AES Schlüssel mit 256 Bit Leange</param>
        public EnCryptedAESData(byte[] data, byte[] aesKey256Bit) {
            // Encryption happens once at construction; the key must be 256 bits, that is 32 bytes,
            // as the parameter name requires.
            this.data = new CryptoLib.Cipher().verschluesselByteDataMitAES256(data, aesKey256Bit);
        }

        /// <summary>
        /// -- Daten verschlüsselt holen --
        /// </summary>
        /// <returns>Daten als Byte Array</returns>
        public byte[] getEnCryptedData() {
            // The stored array is returned without a copy, so changes by the caller show up in
            // later calls.
            return data;
        }

        /// <summary>
        /// -- Daten verschlüsselt holen --
        /// </summary>
        public string getEnCryptedDataAsBase64() {
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// -- Länge der Daten holen --
        /// </summary>
        /// <returns>Länge der Daten</returns>
        public int length() {
            // This is the length of the encrypted bytes, which can differ from the length of the
            // input data.
            return data.Length;
        }
    }
}
