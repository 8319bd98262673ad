/*
 * Pairs pic with jjmm as a key with value equality. It is the result type of
 * ApoIKPicJJMM.GetPicJJMM, which drops apoIK.
 */
namespace De.BradeFen.CommonLib.Objects.Online.DTOs
{
    public class PicJJMM
    {
        public int pic { get; set; }
        public int jjmm { get; set; }

        public PicJJMM()
        {
        }

        public PicJJMM(int pic, int jjmm)
        {
            this.pic = pic;
            this.jjmm = jjmm;
        }

        /// <summary>
        /// Although an instance method, it ignores its own fields and builds a new object from
        /// entity's pic and jjmm; a null entity throws NullReferenceException.
        /// </summary>
        public PicJJMM FromApoIKPicJJMM(ApoIKPicJJMM entity)
        {
            return new PicJJMM(entity.pic, entity.jjmm);
        }

        public override bool Equals(object obj)
        {
            var other = obj as PicJJMM;
            return (other != null) && this.pic == other.pic && this.jjmm == other.jjmm;
        }

        public override int GetHashCode()
        {
            int hashCode = 625602362;
            hashCode = hashCode * -1521134295 + pic.GetHashCode();
            hashCode = hashCode * -1521134295 + jjmm.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            return "PicJJMM [pic=" + pic + ", jjmm=" + jjmm + "]";
        }
    }
}
