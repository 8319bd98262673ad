namespace De.BradeFen.CommonLib.Objects {
    /// <summary>
    /// -- Klasse zum entschlüsseln mit AES Key von AES verschlüsselten Daten --
    /// </summary>
    /// 
    public class DeCryptedAESData
    {
        private byte[] data;

        /// <summary>
        /// -- Konstruktor --
        /// </summary>
        /// <param name="enCryptedData">Datenobjekt, verschlüsselt</param>
        /// <param name="aesKey256Bit">AES Schlüssel mit 256 Bit Länge</param>
        public DeCryptedAESData(byte[] enCryptedData, byte[] aesKey256Bit) {
            // Decryption happens once here; a wrong key or corrupt data fails in the constructor,
            // not in the getters.
            data = new CryptoLib.Cipher().entschluesselByteDataMitAES256(enCryptedData, aesKey256Bit);
        }

        /// <summary>
        /// -- Nicht verschlüsselte Daten holen --
        /// </summary>
        /// <returns>Daten unverschlüsselt</returns>
        public byte[] getDeCryptedData() {
            // The caller gets the internal array itself, so changes made to it affect this object.
            return data;
        }

        public string getDeCryptedDataAsBase64()
        {
            // Base64 output is 4 characters for every 3 bytes, so 16 bytes become 24 characters.
            return System.Convert.ToBase64String(data);
        }

        /// <summary>
        /// -- Länge der nicht verschlüsselten Daten holen --
        /// </summary>
        public int length() {
            return data.Length;
        }
    }
}
