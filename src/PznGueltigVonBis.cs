using System;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Key of the drug cache in OnlineArzneimitteldaten: one PZN with its validity period
    /// (gültig von / bis as JJJJMMTT).
    /// </summary>
    public class PznGueltigVonBis
    {
        private readonly long pzn;
        private readonly int gueltigVon;
        private readonly int gueltigBis;

        public PznGueltigVonBis(long pzn, int gueltigVon, int gueltigBis)
        {
            this.pzn = pzn;
            this.gueltigVon = gueltigVon;
            this.gueltigBis = gueltigBis;
        }

        public override bool Equals(Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || GetType() != obj.GetType()) return false;

            PznGueltigVonBis that = (obj as PznGueltigVonBis);
            return pzn == that.pzn && gueltigVon == that.gueltigVon && gueltigBis == that.gueltigBis;
        }

        public override string ToString()
        {
            return pzn.ToString() + "-" + gueltigVon.ToString() + "-" + gueltigBis.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
