/*
 * Wraps a JJJJMM period such as 202403 in a mutable object with value equality.
 */
using System;

namespace De.BradeFen.CommonLib.Objects
{
    public class JJJJMM
    {
        private int jjjjmm;

        public JJJJMM(int jjjjmm)
        {
            this.jjjjmm = jjjjmm;
        }

        public int Jjjjmm { get => jjjjmm; set => jjjjmm = value; }

        public override string ToString()
        {
            return jjjjmm.ToString() ?? "";
        }

        /// <summary>
        /// Equal only to an object of exactly the same runtime type holding the same value; the
        /// hash code is that value itself.
        /// </summary>
        public override bool Equals(Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || GetType() != obj.GetType()) return false;
            
            return jjjjmm == ((JJJJMM)obj).Jjjjmm;
        }

        public override int GetHashCode()
        {
            return jjjjmm;
        }
    }
}
