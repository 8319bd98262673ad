/*
 * Immutable pair of a JJMM period and a Pic number used as a value key; two instances are equal
 * only when both fields match.
 */
using System;

namespace De.BradeFen.CommonLib.Objects
{
    public class JJMMPic
    {
        private readonly short jjmm;
        private readonly long pic;

        public JJMMPic(short jjmm, long pic)
        {
            this.jjmm = jjmm;
            this.pic = pic;
        }

        public short JJMM { get => jjmm; }

        public long Pic { get => pic; }

        public override bool Equals(Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || GetType() != obj.GetType()) return false;

            JJMMPic that = (obj as JJMMPic);
            if (that == null) return false;
            return jjmm == that.jjmm && pic == that.pic;
        }

        public bool Equals(JJMMPic that)
        {
            if (that == null)
                return false;
            return jjmm == that.jjmm && pic == that.pic;
        }

        public override string ToString()
        {
            return jjmm.ToString() + pic.ToString();
        }

        public override int GetHashCode()
        {
            // The hash comes from both values' digits joined without a separator, e.g. 2403 and 17
            // give '240317'; different pairs can share that text, but Equals still tells them
            // apart.
            return (jjmm.ToString() + pic.ToString()).GetHashCode();
        }
    }
}
