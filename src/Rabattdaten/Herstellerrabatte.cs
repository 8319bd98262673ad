/*
 * Holds three euro totals that RabattdatenResource.GetHerstellerrabatteFor sums for one pic, apoIK
 * and jjmm. They are set once in the constructor and are read-only afterwards.
 */
namespace De.BradeFen.CommonLib.Objects.Rabattdaten
{
    public class Herstellerrabatte
    {
        public decimal Original { get; }
        public decimal Generika { get; }
        public decimal PreisMoratorium { get; }
        public Herstellerrabatte(decimal original, decimal generika, decimal preisMoratorium)
        {
            Original = original;
            Generika = generika;
            PreisMoratorium= preisMoratorium;
        }
    }
}
