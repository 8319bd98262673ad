/*
 * Supplies the data centre's fixed public keys as byte arrays, one data key and one online key,
 * each in a 2048-bit and a 4096-bit variant chosen by a flag. The public selectors map the flag to
 * one of four private getters, each of which decodes a Base64 literal. Signatur.isRZSignaturValid
 * uses the online key with the flag from PrivatePublicOnlineKey.Is4KRSAKeysAvaiable. The lazily
 * created instance is needed only for the name property; the key methods are static.
 */
using System;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Enthält die öffentlichen Schlüssel für das RZ
    /// </summary>
    public class RZPublicKey
    {
        /// <summary>
        /// Created on the first getInstance call and reused after that.
        /// </summary>
        private static RZPublicKey rzPublicKey;
        private const string RZ_NAME = "Muster-RZ";

        /// <summary>
        /// Liefert singelton Instance der Klasse RZPublicKey
        /// </summary>
        /// <returns>RZPublicKey</returns>
        public static RZPublicKey getInstance()
        {
            if (rzPublicKey == null)
            {
                rzPublicKey = new RZPublicKey();
            }
            return rzPublicKey;
        }

        /// <summary>
        /// Liefert den RZ-Daten öffentlichen Schlüssel als bytearray.
        /// </summary>
        /// <returns>Daten öffentlicher Schlüssel Bytearray</returns>
        public static byte[] getDatenRZPublicKeyByteData(bool is4KKey)
        {
            // true selects the 4096-bit variant and false the 2048-bit one.
            return (is4KKey) ? get4096BitRZDatenPublicKeyByteData() : get2048BitRZDatenPublicKeyByteData();
        }

        /// <summary>
        /// Liefert den RZ-Online öffentlichen Schlüssel als bytearray.
        /// </summary>
        /// <returns>Online öffentlicher Schlüssel Bytearray</returns>
        public static byte[] getOnlineRZPublicKeyByteData(bool is4KKey)
        {
            // The key chosen here must match the size of the keys used for hashing, because the
            // signature check decrypts the data centre's signature with it.
            return (is4KKey) ? get4096BitRZOnlinePublicKeyByteData() : get2048BitRZOnlinePublicKeyByteData();
        }

        /// <summary>
        /// Each private getter decodes its literal again on each call and returns a new array, so a
        /// caller may change the result without affecting later calls.
        /// </summary>
        private static byte[] get2048BitRZDatenPublicKeyByteData()
        {
            return Convert.FromBase64String("MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAny8+cKI4qaCKDlkRjdCQ4xCqJR3OdxH+ZBygeKiItGDqQUCboSVRYAtqPPNLZFLfG/LI559n3h6S276leN1kQ7bJdUab9IX6aFS4FI6jqrCndSWuA9hE9/on52tbZPKnIqLw0vNYmtQCePzpDzwuH23QJRvItFYHpZDM5+4+DjVBThzhtXYuHSmZXAG7DWz5ucdwiB+bB2MqWgpC4+C2IVOJf1wA8jG8USkl5PTjEHWGmSIhRF0iDa0SUwr4s2DES5ivttYc//NiStDcTx9PLV1OFbiFk09ktLPnLP/wGcw801VDHMdWw7IYNWYiDTf7JUnyv5cKipAbxOcrpImpAQIDAQAB");
        }

        private static byte[] get4096BitRZDatenPublicKeyByteData()
        {
            return Convert.FromBase64String("MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEArdn8FW1ZM2PKJ8XFWskb5zfFjcYvrOtaU5HXq93SPpOgUUkPmA27w4FpeRfVmC/JC3SAtb2EfJuT9gFgDPH1ni4Z785+tNTTGnyb2VhTzO6iHm8zQXMfz1f8DuepvU/fI+IhsM4b4syvP27nsorroFaUrNC6Nudo0y+uo/48n6DbCWopAjacMCabp0MwTQU6WT/D3SI5eV3ykPw+wsXMhsd0oC9Dr2eqOCn7fT1qoUap4rB6yHM3lbEuQtdwcQ/g4wswEgcYXqY8frIi3WsSqCTDu4KbDByLFh+PILkw/fwUaaDAKjgivoxLT7hxgJBXPvqRwzrws7l/Sf12aVunE/DQS9CpLprHzA1KQBs2eYHQPVYt/I5ZL8ZPY2mjV5mLzhKrmkxeSeWxAZZ2RkbsCewl8xxGO0Us3TH/dFsPdsrfxJWH2HzYCOT/fPixu3SiLCOvLRozkkPXksOyn2PEW5Wf0vTlqxFiy98eVEFKIbSuSYGMLh8rMwz3O8RpCpZhsxX9kZFGWZUFsoF1Hu6GcghcKFya4e3paAHMXuaEeEvvyjxI5RQrswF9sxZJw6f0/i0GAS1L//6mf7NoQBLLAUHp6aM5bVEKSBlJGD3LbS/X9R6/pk8zBujfmvZyRdglvzpaIFM0rJyTDrXcOpx3mbXYt/gB/qV6z3QwlLErPmMCAwEAAQ==");
        }

        private static byte[] get2048BitRZOnlinePublicKeyByteData()
        {
            return Convert.FromBase64String("MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAhG955sP9uzg4U5wZ6MJOWQ1oZPUIEV5dh95MJgTijDkIBmUKOAigjO4o9olQ+WVOxn5XcP+QLwrsFiHGfTOWRxtQqcIeHRVSocX4Jn0hPs+nmcEXVrCw9NhFgnr8Tw1gQuhrVty82MlKBUUbw9t6W5lX8EV38/i1lyGFjrTufNFZHEtD8pVoA2WoBznvz9QzR7mknR4t+1fzBlirV14bljc5jAyEILiDluxvf2WBZ94QJPNkVgKyFhk8CnVPX5CciiqGGWJPPEHpsGrMu+M6h3G3DUBoGGpNCDfEbhItcoMBn9Xezit9IHmn8tXj7ffHwujpbIQjV+9tYdA/64c+sQIDAQAB");
        }

        private static byte[] get4096BitRZOnlinePublicKeyByteData()
        {
            return Convert.FromBase64String("MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAvlMfY1hfh5HrsTN98fk6kKnnI3xkNOxnNXfycYVERAMRspN0UqeUUQNJEGLDR2boYIrTLjD5OZxiaHpwSYo6VrqKhG83lKdXFsic82d80mfj1m5zVY0yYM0QxEPdr98fYYYhApXU2ydFOtrD0GYtYwglGzV1D6CGlXKJl+BzvM8J4MoBhxj18SVN5AaaV0p2p9pIOCvqxnLIC4W2n0Ik7AhF0UYdRuzLCP7//xIHx61GtzLsiaPBKY7CmFJFHLEBFzS18AR2b4ovWajnJqBP1rRXfek3fFRYVydG94Jyieeczxw0jwh3dCxi4RCFonO8hOPc2IESOHrWNCwYpp/KrDN8Je9mnR7mjVJJMu86ZVGg1Fg1vs4a1DqN6P4xMi0Ftjv20EAatpca879vMUE0cKtr6HHd4OMUszfGHsOLerHLyZ4RIamoDTAxZa7l6T5vLRVp6BFfhM/3kaMhwzMhZ3FaIHGNHpZcr2xJWqKnQ/KddoxTZVgL3EwGkraL+dtGyRNWky+8Jz/w/IQl1zSfoPiKkPnJIS1e+MWkinFwtLcUbGU7nRLLWpP9gHEkz4YmyCIcmUyWX9T7kQO658YWwnTVnSkgjqm+rV5StdcdwvcGpdli2fFnpeS4ylQ7HqtrS6ODKbCOnMOWuUc1cTp8lPCe9ZDFMQ+fPiBGeqYIXasCAwEAAQ==");
        }

        /// <summary>
        /// Returns a fixed constant, not the name read by RZ.getRZ.
        /// </summary>
        public string RechenzentrumsName
        {
            get { return RZ_NAME;}
        }
    }
}
