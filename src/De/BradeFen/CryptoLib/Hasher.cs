using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Security;

namespace De.BradeFen.CryptoLib
{
    /// <summary>
    /// -- Hash-Werte als Hex-String (Großbuchstaben, wie der Admin-Default in Benutzer) --
    /// SHA-224 kennt das .NET Framework nicht, dafür wird BouncyCastle verwendet.
    /// </summary>
    public class Hasher
    {
        /// <summary>
        /// SHA-224 des Textes in der Default-Codierung (ANSI-Codepage), 56 Zeichen.
        /// </summary>
        public string getSHA224HexHash(string text)
        {
            return getSHA224HexHashForByteArray(Encoding.Default.GetBytes(text));
        }

        /// <summary>
        /// SHA-224 der Daten, 56 Zeichen.
        /// </summary>
        public string getSHA224HexHashForByteArray(byte[] data)
        {
            return getHex(DigestUtilities.CalculateDigest("SHA-224", data));
        }

        /// <summary>
        /// SHA-512 der Daten, 128 Zeichen.
        /// </summary>
        public string getSHA512HexHashForByteArray(byte[] data)
        {
            using (SHA512 sha512 = SHA512.Create())
            {
                return getHex(sha512.ComputeHash(data));
            }
        }

        private static string getHex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "");
        }
    }
}
