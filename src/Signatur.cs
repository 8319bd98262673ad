using System;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using De.BradeFen.CryptoLib;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    public class Signatur
    {
        private int apothekenIK;
        private string apothekenName;
        private byte[] signatur;

        /// <summary>
        /// Konstruktor. Hiermit wird eine Signatur generiert.
        /// </summary>
        /// <param name="apothekenIK">IK der Apotheke, mit deren PrivateKey signiert werden soll.</param>
        /// <param name="byteDataToSignXmlDocZipedAESCryptedBase64">Daten, die signiert werden sollen.</param>
        public Signatur(int apothekenIK, byte[] byteDataToSignXmlDocZipedAESCryptedBase64)
        {
            // The constructor loads the pharmacy key from the database and signs at once. It also
            // sets apothekenName as a side effect.
            this.apothekenIK = apothekenIK;
            signatur = generateSignature(byteDataToSignXmlDocZipedAESCryptedBase64, apothekenIK);
        }

        /// <summary>
        /// Liefert die generierte Signatur als base64-String zurück.
        /// </summary>
        /// <returns>Signatur als base64-String</returns>
        public string getSignaturAsBase64()
        {
            return Convert.ToBase64String(this.signatur);
        }

        public int getApothekenIK()
        {
            return apothekenIK;
        }

        public string getApothekenName()
        {
            // Set by generateSignature as "{ApoName} - {KeyInfo}K", for example "... - 4K" when
            // KeyInfo is 4.
            return apothekenName;
        }

        /// <summary>
        /// Generiert eine Signatur.
        /// In dieser Version wird die Signatur mit der PrivateKey der Apotheke aufgrund des Hash generiert.
        /// Der Hash wird mit SHA512 (4K-Schluessel) bzw. SHA224 aus dem byte[] erzeugt (in der Signatur xmlDocZipedAES256CryptedBase64).
        /// </summary>
        /// <param name="byteDataToSignXmlDocZipedAESCryptedBase64">byte-Array aus XmlDocZipedAES256Crypted(als System.Text.Encoding.Default.GetBytes)</param>
        /// <param name="apothekenIK">IK der Apotheke</param>
        /// <returns>Signatur als byte-Array</returns>
        private byte[] generateSignature(byte[] byteDataToSignXmlDocZipedAESCryptedBase64, int apothekenIK)
        {
            // Unsere PublicKeys sind 4K, deshalb muss man hier die Signatur mit SHA512 generieren, sonst klappt es nachher beim validieren nicht.
            // Wichtig ist, dass auch für die RZ-Signatur-Validierung der gleiche Signatur-Algorithmus verwendet wird!
            string hash = PrivatePublicOnlineKey.Is4KRSAKeysAvaiable() ? 
                new Hasher().getSHA512HexHashForByteArray(byteDataToSignXmlDocZipedAESCryptedBase64) : 
                new Hasher().getSHA224HexHashForByteArray(byteDataToSignXmlDocZipedAESCryptedBase64);

            // The hash above follows Is4KRSAKeysAvaiable at signing time, and the verifier must
            // decide with the same flag.
            PrivatePublicOnlineKey privatePublicOnlineDBkeys = PrivatePublicOnlineKey.getKeyPairFromDB(apothekenIK);
            apothekenName = String.Format("{0} - {1}K", privatePublicOnlineDBkeys.ApoName, privatePublicOnlineDBkeys.KeyInfo);
            // The signed content is the hex hash text, not the raw data. Hex digits are ASCII, so
            // Encoding.Default produces the same bytes on any code page.
            return new Cipher().verschluesselByteData(Encoding.Default.GetBytes(hash), privatePublicOnlineDBkeys.getPrivateKeyByteData(), true);
        }

        /// <summary>
        /// Testmethode, die prüft, ob die mit rzPrivateKeySignatur codierten Daten (HashWert) mit der xmlDocZipedAES256Crypted!
        /// übereinstimmen, also Manipulationssicher sind.
        /// </summary>
        /// <param name="xmlDocZipedAES256CryptedBase64">XmlDocZipedAES256Crypted wird als String übergeben</param>
        /// <param name="rzSignatureBase64Data">Hergestellte Signatur-Base64String des Rechenzentrums</param>
        /// <returns>
        /// true: Die Daten der xmlDocZipedAES256Crypted stimmen mit den der privPubRZIkKeys überein<br />
        ///false: Die Daten weichen von einander ab. Somit ist die Manipulationssicherheit nicht mehr vorhanden.<br />
        /// </returns>
        public static bool isRZSignaturValid(string xmlDocZipedAES256CryptedBase64, string rzSignatureBase64Data)
        {
            // Unsere PublicKeys sind 4K, deshalb muss man hier die Signatur mit SHA512 generieren, sonst klappt es nachher beim validieren nicht.
            // Wichtig ist, dass auch für die RZ-Signatur der gleiche Signatur-Algorithmus verwendet wird!
            bool is4KKey = PrivatePublicOnlineKey.Is4KRSAKeysAvaiable();
            // The hash is taken over the Base64 string's bytes. These must be the same bytes the
            // signer hashed.
            string xmlDocZipedAES256CryptedBase64Hash = is4KKey ? 
                new Hasher().getSHA512HexHashForByteArray(Encoding.Default.GetBytes(xmlDocZipedAES256CryptedBase64)) :
                new Hasher().getSHA224HexHashForByteArray(Encoding.Default.GetBytes(xmlDocZipedAES256CryptedBase64)); 

            // The online RZ public key is chosen with the same flag as the hash algorithm above.
            byte[] rzPublicKeyByteData = RZPublicKey.getOnlineRZPublicKeyByteData(is4KKey);
            // A malformed Base64 signature throws FormatException instead of returning false.
            byte[] rzSignatureByteData = Convert.FromBase64String(rzSignatureBase64Data);

            byte[] rzSignatureOpenByteData = new Cipher().entschluesselByteData(rzSignatureByteData, rzPublicKeyByteData, false);
            string rzSignatureOpenString = Encoding.Default.GetString(rzSignatureOpenByteData);
            // Equals is an ordinal, case-sensitive comparison, so the hex case must match what
            // Hasher produces on the signing side.
            return xmlDocZipedAES256CryptedBase64Hash.Equals(rzSignatureOpenString);
        }
    }
}
