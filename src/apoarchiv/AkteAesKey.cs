/*
 * Pairs an akteId with a key held as Base64 text, and bases equality and hashing on akteId alone.
 */
namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    public class AkteAesKey
    {
        private long akteId;
        private string aesKeyBase64;

        public long AkteId { get { return akteId; } set { akteId = value; } }
        public string AesKeyBase64 { get { return aesKeyBase64; } set { aesKeyBase64 = value; } }

        public AkteAesKey(long akteId, string aesKeyBase64)
        {
            this.akteId = akteId;
            this.aesKeyBase64 = aesKeyBase64;
        }

        /// <summary>
        /// Two keys with the same akteId are equal whatever their text, so a HashSet keeps at most
        /// one per akteId. Instances of derived types never compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            AkteAesKey akteAesKey = obj as AkteAesKey;
            if (akteAesKey == null)
            {
                return false;
            }
            // The 'value equality' case.  
            return this.akteId == akteAesKey.akteId;
        }

        public override int GetHashCode()
        {
            return akteId.GetHashCode();
        }
    }
}
