using System;
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Security;

namespace De.BradeFen.CryptoLib
{
    /// <summary>
    /// -- Ver- und Entschlüsselung --
    /// AES-256: CBC mit PKCS7-Padding; ein zufälliger IV (16 Byte) steht vor den verschlüsselten Daten.
    /// So sehen auch die verschlüsselten Dateien (*.cip) aus.
    /// RSA: PKCS#1 v1.5. Öffentliche Schlüssel als DER SubjectPublicKeyInfo (wie in RZPublicKey),
    /// private Schlüssel als DER PKCS#8 PrivateKeyInfo; beides liest das .NET Framework nicht, deshalb BouncyCastle.
    /// Mit dem privaten Schlüssel verschlüsselt (Signatur) wird mit Blocktyp 1, mit dem öffentlichen mit Blocktyp 2.
    /// </summary>
    public class Cipher
    {
        private const int AES_IV_LAENGE = 16;

        /// <summary>
        /// -- Neuen zufälligen AES Schlüssel mit 256 Bit (32 Byte) erzeugen --
        /// </summary>
        public static byte[] createAESKey256Bit()
        {
            byte[] aesKey256Bit = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(aesKey256Bit);
            }
            return aesKey256Bit;
        }

        /// <summary>
        /// -- Daten mit AES-256 verschlüsseln --
        /// </summary>
        /// <returns>IV + verschlüsselte Daten</returns>
        public byte[] verschluesselByteDataMitAES256(byte[] data, byte[] aesKey256Bit)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = aesKey256Bit;
                aes.GenerateIV();
                using (ICryptoTransform transform = aes.CreateEncryptor())
                {
                    byte[] crypted = transform.TransformFinalBlock(data, 0, data.Length);
                    byte[] ivUndDaten = new byte[AES_IV_LAENGE + crypted.Length];
                    Buffer.BlockCopy(aes.IV, 0, ivUndDaten, 0, AES_IV_LAENGE);
                    Buffer.BlockCopy(crypted, 0, ivUndDaten, AES_IV_LAENGE, crypted.Length);
                    return ivUndDaten;
                }
            }
        }

        /// <summary>
        /// -- Mit verschluesselByteDataMitAES256 verschlüsselte Daten (IV + Daten) entschlüsseln --
        /// Ein falscher Schlüssel fällt i.d.R. mit einer CryptographicException (Padding) auf.
        /// </summary>
        public byte[] entschluesselByteDataMitAES256(byte[] enCryptedData, byte[] aesKey256Bit)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = aesKey256Bit;
                byte[] iv = new byte[AES_IV_LAENGE];
                Buffer.BlockCopy(enCryptedData, 0, iv, 0, AES_IV_LAENGE);
                aes.IV = iv;
                using (ICryptoTransform transform = aes.CreateDecryptor())
                {
                    return transform.TransformFinalBlock(enCryptedData, AES_IV_LAENGE, enCryptedData.Length - AES_IV_LAENGE);
                }
            }
        }

        /// <summary>
        /// -- AES-256 verschlüsselte Datei (IV + Daten) entschlüsseln --
        /// </summary>
        public byte[] entschluesselFileMitAES256(string pathFilename, byte[] aesKey256Bit)
        {
            return entschluesselByteDataMitAES256(File.ReadAllBytes(pathFilename), aesKey256Bit);
        }

        /// <summary>
        /// -- Daten mit RSA verschlüsseln (ein Block) --
        /// </summary>
        /// <param name="isPrivateKey">true: key ist der private Schlüssel (PKCS#8), false: der öffentliche (SubjectPublicKeyInfo)</param>
        public byte[] verschluesselByteData(byte[] data, byte[] key, bool isPrivateKey)
        {
            return doRSA(true, data, key, isPrivateKey);
        }

        /// <summary>
        /// -- Daten mit RSA entschlüsseln (ein Block) --
        /// </summary>
        /// <param name="isPrivateKey">true: key ist der private Schlüssel (PKCS#8), false: der öffentliche (SubjectPublicKeyInfo)</param>
        public byte[] entschluesselByteData(byte[] enCryptedData, byte[] key, bool isPrivateKey)
        {
            return doRSA(false, enCryptedData, key, isPrivateKey);
        }

        private static byte[] doRSA(bool isVerschluesseln, byte[] data, byte[] key, bool isPrivateKey)
        {
            AsymmetricKeyParameter rsaKey = isPrivateKey ? PrivateKeyFactory.CreateKey(key) : PublicKeyFactory.CreateKey(key);
            IAsymmetricBlockCipher rsa = new Pkcs1Encoding(new RsaEngine());
            rsa.Init(isVerschluesseln, rsaKey);
            return rsa.ProcessBlock(data, 0, data.Length);
        }
    }
}
