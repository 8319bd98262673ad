/*
 * Carries two counts, one of records already present and one of records inserted, plus their sum.
 */
namespace De.BradeFen.CommonLib.Objects.Online.Retax
{
    public class RetaxResult
    {

        private int cntVorhanden;

        private int cntInserted;

        public RetaxResult(int cntVorhanden, int cntInserted)
        {
            this.cntVorhanden = cntVorhanden;
            this.cntInserted = cntInserted;
        }

        public int getAnzahlVorhanden()
        {
            return cntVorhanden;
        }

        public int getAnzahlInserted()
        {
            return cntInserted;
        }

        /// <summary>
        /// Returns the sum of both counts, e.g. 3 present and 2 inserted give 5.
        /// </summary>
        public int getGesamtAnzahl()
        {
            return ((cntInserted + cntVorhanden));
        }
    }
}
