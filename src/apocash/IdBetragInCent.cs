/*
 * Pairs an id with an amount in cents as a mutable holder; both properties can be reassigned after
 * construction.
 */
namespace De.BradeFen.CommonLib.Objects.apocash
{
    public class IdBetragInCent
    {
        private int id;
        private long abschlagInCent;

        public IdBetragInCent(int id, long abschlagInCent)
        {
            Id = id;
            AbschlagInCent = abschlagInCent;
        }
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public long AbschlagInCent
        {
            get { return abschlagInCent; }
            set { abschlagInCent = value; }
        }
    }
}
