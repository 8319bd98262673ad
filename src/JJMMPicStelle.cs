/*
 * Immutable key made of a JJMM period, a Pic number and a Stelle; two instances are equal only
 * when all three fields match.
 */
using System;

namespace De.BradeFen.CommonLib.Objects
{
    public class JJMMPicStelle
    {
        private readonly short jjmm;
        private readonly long pic;
        private readonly short stelle;

        public JJMMPicStelle(short jjmm, long pic, short stelle)
        {
            this.jjmm = jjmm;
            this.pic = pic;
            this.stelle = stelle;
        }

        public short JJMM { get => jjmm; }

        public long Pic { get => pic; }

        public short Stelle { get => stelle; }

        public override bool Equals(Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || GetType() != obj.GetType()) return false;

            JJMMPicStelle that = (obj as JJMMPicStelle);
            if (that == null) return false;
            return jjmm == that.jjmm && pic == that.pic && stelle == that.stelle;
        }

        public bool Equals(JJMMPicStelle that)
        {
            if (that == null)
                return false;
            return jjmm == that.jjmm && pic == that.pic && stelle == that.stelle;
        }

        public override string ToString()
        {
            // Period and Pic are joined directly, with '-' before Stelle, e.g. 2403, 17 and 2 give
            // '240317-2'; GetHashCode hashes this same text, so equal keys always share a hash.
            return jjmm.ToString() + pic.ToString() + "-" + stelle.ToString();
        }

        public override int GetHashCode()
        {
            return (jjmm.ToString() + pic.ToString() + "-" + stelle.ToString()).GetHashCode();
        }
    }
}
