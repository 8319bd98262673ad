using System;
namespace De.BradeFen.CommonLib.Objects {
    /// <summary>
    /// -- Klasse zum entschlüsseln mit RSA Key von AES verschlüsselten Daten --
    /// </summary>
    /// 
    public class DeCryptedRSAData {
        private byte[] data;

        /// <summary>
        /// -- Konstruktor --
        /// </summary>
        /// <param name="enCryptedData">Datenobjekt, verschlüsselt</param>
        /// <param name="ppok">Objekt mit RSA Schlüssel</param>
        public DeCryptedRSAData(byte[] enCryptedData, PrivatePublicOnlineKey ppok) {
            // Decryption runs once here in the constructor, so a wrong key or corrupt input fails
            // at construction; the getters only hand out the stored result.
            data = new CryptoLib.Cipher().entschluesselByteData(enCryptedData, ppok.getPrivateKeyByteData(), true);
        }

        /// <summary>
        /// -- Nicht verschlüsselte Daten holen --
        /// </summary>
        /// <returns>Daten unverschlüsselt</returns>
        public byte[] getDeCryptedData() {
            // Returns the internal array itself, so a caller that changes it also changes what
            // later getters and length() report.
            return data;
        }
        /// <summary>
        /// -- Nicht verschlüsselte Daten holen -- 
        /// </summary>
        public string getDeCryptedDataAsBase64() {
            // Base64 grows the output: every 3 plain bytes become 4 characters, so 32 bytes give a
            // 44-character string.
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// -- Länge der nicht verschlüsselten Daten holen --
        /// </summary>
        public int length() {
            return data.Length;
        }
    }
}
