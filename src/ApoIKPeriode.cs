/*
 * Identifies a pharmacy IK within a Periode and carries the pharmacy's display name. Equality and
 * hashing use only ApoIK and Periode, so two instances with different names count as the same key.
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects
{
    public class ApoIKPeriode
    {
        public int ApoIK { get; set; }
        public String ApoName { get; set; }
        public Periode Periode { get; set; }

        public ApoIKPeriode(int apoIK, Periode periode,String apoName)
        {
            ApoIK = apoIK;
            Periode = periode;
            ApoName = apoName;
        }

        public override bool Equals(object obj)
        {
            var period = obj as ApoIKPeriode;

            // EqualityComparer.Default treats two null Periode values as equal and uses Periode's
            // own Equals otherwise.
            return period != null &&
                ApoIK == period.ApoIK &&
                EqualityComparer<Periode>.Default.Equals(Periode, period.Periode);
        }

        /// <summary>
        /// Combines the same two members that Equals compares; a null Periode hashes to 0. The
        /// properties are settable, so an instance must not be changed while it is a key in a
        /// dictionary or set.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1926618204;
            hashCode = hashCode * -1521134295 + ApoIK.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Periode>.Default.GetHashCode(Periode);
            return hashCode;
        }
    }
}
