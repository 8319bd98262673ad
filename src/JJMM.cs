/*
 * Immutable two-digit-year period held as a short; JJJJMM adds 200000, e.g. 2403 gives 202403.
 */
namespace De.BradeFen.CommonLib.Objects
{
    public class JJMM
    {
        private readonly short jjmm;

        public JJMM(short jjmm)
        {
            this.jjmm = jjmm;
        }

        public short JJmm { get => jjmm; }

        public int JJJJMM()
        {
            return jjmm + 200000;
        }

        public override string ToString()
        {
            // Zero means no period and prints as an empty string.
            if (jjmm == 0) return "";
            return Tools.getJahrPlusMonatAsTextForJJJJMM(jjmm + 200000);
        }

        public string getJJJJ_MM()
        {
            return Tools.getJJJJ_MMForJJJJMM(200000 + jjmm + "");
        }
    }
}
