/*
 * Carries the key material returned for an apoIK as Base64 strings, together with a token and
 * apoName, and turns each key into raw bytes on demand. Each getter decodes its string afresh on
 * every call, and equality and hashing rest on id only.
 */
using System;
namespace De.BradeFen.CommonLib.Objects.OnlineKey
{
    public class OnlineKeyResponseDTO
    {
        public long id { get; set; }

        public int apoIK { get; set; }

        public string privateOnlineKeyBase64 { get; set; }
        public string privateDatenKeyBase64 { get; set; }
        public string publicDatenKeyBase64 { get; set; }

        public string publicOnlineKeyBase64 { get; set; }

        public string token { get; set; }
        public string apoName { get; set; }

        public byte[] GetPrivateOnlineKeyAsByteArray()
        {
            // Convert.FromBase64String throws ArgumentNullException when the string is null and
            // FormatException when it is not valid Base64; the other three getters behave the same
            // way.
            return Convert.FromBase64String(privateOnlineKeyBase64);
        }

        public byte[] GetPrivateDatenKeyAsByteArray()
        {
            return Convert.FromBase64String(privateDatenKeyBase64);
        }

        public byte[] GetPublicDatenKeyAsByteArray()
        {
            return Convert.FromBase64String(publicDatenKeyBase64);
        }

        public byte[] GetPublicOnlineKeyAsByteArray()
        {
            return Convert.FromBase64String(publicOnlineKeyBase64);
        }

        public OnlineKeyResponseDTO()
        {
        }

        public override string ToString()
        {
            // Keys and token appear only as lengths, so their contents do not reach the text; a
            // null field prints an empty length.
            return $"OnlineKeyResponseDTO [id={id}, apoIK={apoIK}, privateOnlineKeyBase64 length={privateOnlineKeyBase64?.Length}, privateDatenKeyBase64 length={privateDatenKeyBase64?.Length}, publicDatenKeyBase64 length={publicDatenKeyBase64?.Length}, publicOnlineKeyBase64 length={publicOnlineKeyBase64?.Length}, token length={token?.Length}, apoName={apoName}]";
        }

        public override bool Equals(object obj)
        {
            return obj is OnlineKeyResponseDTO dTO &&
                   id == dTO.id;
        }

        public override int GetHashCode()
        {
            return 1877310944 + id.GetHashCode();
        }
    }
}
