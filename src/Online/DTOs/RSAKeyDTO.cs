/*
 * Holds a public and a private key as Base64 strings for one apoIK, together with an online flag,
 * a size value and a validity day stored as a YYYYMMDD int. Either key can be decoded to raw bytes
 * on demand.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.Online.DTOs
{
    public class RSAKeyDTO
    {
        public int apoIK { get; set; }

        public string privateKeyBase64 { get; set; }

        public string publicKeyBase64 { get; set; }

        public int keySizeInKB { get; set; }

        public bool isOnlineKey { get; set; }

        public int gueltigYYYYMMDD { get; set; }

        public RSAKeyDTO()
        {
        }

        /// <summary>
        /// Two instances are equal when apoIK and isOnlineKey match, whatever the key material, so
        /// a set holds at most two entries per apoIK: one with the flag set and one without.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as RSAKeyDTO;
            return (other != null) && this.apoIK == other.apoIK && this.isOnlineKey == other.isOnlineKey;
        }

        public override int GetHashCode()
        {
            int hashCode = -1746366270;
            hashCode = hashCode * -1521134295 + apoIK.GetHashCode();
            hashCode = hashCode * -1521134295 + isOnlineKey.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            return "RSAKeyDTO [apoIK=" + apoIK + ", privateKeyBase64=" + privateKeyBase64 + ", publicKeyBase64=" + publicKeyBase64 + ", keySizeInKB=" + keySizeInKB + ", isOnlineKey=" + isOnlineKey + ", gueltigYYYYMMDD=" + gueltigYYYYMMDD + "]";
        }

        /// <summary>
        /// Convert.FromBase64String throws ArgumentNullException for a null string and
        /// FormatException for text that is not valid Base64.
        /// </summary>
        public byte[] PublicKeyAsByteArray()
        {
            return Convert.FromBase64String(publicKeyBase64);
        }

        public byte[] PrivateKeyAsByteArray()
        {
            return Convert.FromBase64String(privateKeyBase64);
        }
    }
}
