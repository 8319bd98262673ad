/*
 * Carries the ints apoIK, pic and jjmm as a composite key. Equals and GetHashCode both use all
 * three fields, so equal objects hash alike and the type works in sets and as a dictionary key.
 */
namespace De.BradeFen.CommonLib.Objects.Online.DTOs
{
    public class ApoIKPicJJMM
    {
        public int apoIK { get; set; }
        public int pic { get; set; }
        public int jjmm { get; set; }

        public ApoIKPicJJMM()
        {
        }

        public ApoIKPicJJMM(int apoIK, int pic, int jjmm)
        {
            this.apoIK = apoIK;
            this.pic = pic;
            this.jjmm = jjmm;
        }

        /// <summary>
        /// Drops apoIK, so two objects that differ only in apoIK yield equal PicJJMM values.
        /// </summary>
        public PicJJMM GetPicJJMM()
        {
            return new PicJJMM(pic, jjmm);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ApoIKPicJJMM;
            return (other != null) && this.apoIK == other.apoIK && this.pic == other.pic && this.jjmm == other.jjmm;
        }

        public override int GetHashCode()
        {
            // Folds in each field by multiplying the running value by a fixed factor and adding
            // the field's hash; int overflow wraps silently in the default unchecked context.
            int hashCode = 1581118227;
            hashCode = hashCode * -1521134295 + apoIK.GetHashCode();
            hashCode = hashCode * -1521134295 + pic.GetHashCode();
            hashCode = hashCode * -1521134295 + jjmm.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            return "ApoIKPicJJMM [apoIK= " + apoIK + ", pic=" + pic + ", jjmm=" + jjmm + "]";
        }
    }
}
