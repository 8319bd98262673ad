/*
 * Holds one correction record of up to seven positions, each made of a PZN, a pack count and a
 * single tax amount, plus a total gross value. The constructor fixes all of these values and they
 * are exposed read-only. The only later change is deletePosition, which zeroes the three values of
 * one position; getSummeEinzeltaxen then sums whatever taxes remain. The NVV flag is derived once
 * in the constructor from position 1 and is not recomputed afterwards.
 */
namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Liefert für ein Rezept alle Einzeltaxen, Packungen und den Gesamtbrutto
    /// </summary>
    public class NVVKorrektursatz
    {
        /// <summary>
        /// Compared only against pzn1, and only once, when the constructor sets the flag.
        /// </summary>
        public const long NVVPZN = 2567024;

        private bool isNvvPznNativVorhanden;
        /// <summary>
        /// Stored as passed. Neither deletePosition nor getSummeEinzeltaxen changes it, so after a
        /// deletion it can differ from the sum of the remaining taxes.
        /// </summary>
        private double gesamtBrutto;
        /// <summary>
        /// Positions 1 to 7 are kept as parallel numbered fields: pznN, packungenN and taxeN belong
        /// together, and deletePosition sets all three of one position to zero.
        /// </summary>
        private long pzn1;
        private long pzn2;
        private long pzn3;
        private long pzn4;
        private long pzn5;
        private long pzn6;
        private long pzn7;
        private int packungen1;
        private int packungen2;
        private int packungen3;
        private int packungen4;
        private int packungen5;
        private int packungen6;
        private int packungen7;
        private double taxe1;
        private double taxe2;
        private double taxe3;
        private double taxe4;
        private double taxe5;
        private double taxe6;
        private double taxe7;

        public bool IsNvvPznNativVorhanden
        {
            get { return isNvvPznNativVorhanden; }
        }

        public double GesamtBrutto
        {
            get { return gesamtBrutto; }
        }

        public long Pzn1
        {
            get { return pzn1; }
        }

        public long Pzn2
        {
            get { return pzn2; }
        }

        public long Pzn3
        {
            get { return pzn3; }
        }

        public long Pzn4
        {
            get { return pzn4; }
        }

        public long Pzn5
        {
            get { return pzn5; }
        }

        public long Pzn6
        {
            get { return pzn6; }
        }

        public long Pzn7
        {
            get { return pzn7; }
        }

        public int Packungen1
        {
            get { return packungen1; }
        }

        public int Packungen2
        {
            get { return packungen2; }
        }

        public int Packungen3
        {
            get { return packungen3; }
        }

        public int Packungen4
        {
            get { return packungen4; }
        }

        public int Packungen5
        {
            get { return packungen5; }
        }

        public int Packungen6
        {
            get { return packungen6; }
        }

        public int Packungen7
        {
            get { return packungen7; }
        }

        public double Taxe1
        {
            get { return taxe1; }
        }

        public double Taxe2
        {
            get { return taxe2; }
        }

        public double Taxe3
        {
            get { return taxe3; }
        }

        public double Taxe4
        {
            get { return taxe4; }
        }

        public double Taxe5
        {
            get { return taxe5; }
        }

        public double Taxe6
        {
            get { return taxe6; }
        }

        public double Taxe7
        {
            get { return taxe7; }
        }

        /// <summary>
        /// Takes its values positionally: first the total, then all seven PZNs, then all seven pack
        /// counts, then all seven taxes. Swapping two arguments of the same type is therefore not
        /// caught by the compiler.
        /// </summary>
        public NVVKorrektursatz(double gesamtBrutto, long pzn1, long pzn2, long pzn3, long pzn4, long pzn5,
            long pzn6, long pzn7, int packungen1, int packungen2, int packungen3, int packungen4,
            int packungen5, int packungen6, int packungen7, double taxe1, double taxe2, double taxe3,
            double taxe4, double taxe5, double taxe6, double taxe7)
        {
            this.gesamtBrutto = gesamtBrutto;
            this.pzn1 = pzn1;
            this.pzn2 = pzn2;
            this.pzn3 = pzn3;
            this.pzn4 = pzn4;
            this.pzn5 = pzn5;
            this.pzn6 = pzn6;
            this.pzn7 = pzn7;
            this.packungen1 = packungen1;
            this.packungen2 = packungen2;
            this.packungen3 = packungen3;
            this.packungen4 = packungen4;
            this.packungen5 = packungen5;
            this.packungen6 = packungen6;
            this.packungen7 = packungen7;
            this.taxe1 = taxe1;
            this.taxe2 = taxe2;
            this.taxe3 = taxe3;
            this.taxe4 = taxe4;
            this.taxe5 = taxe5;
            this.taxe6 = taxe6;
            this.taxe7 = taxe7;

            // Only the first position is checked. A matching PZN in positions 2 to 7 leaves the
            // flag false, and deleting position 1 later does not reset it.
            this.isNvvPznNativVorhanden = pzn1 == NVVPZN;
        }

        /// <summary>
        /// Addiert die Einzeltaxen
        /// </summary>
        /// <returns></returns>
        public double getSummeEinzeltaxen()
        {
            // A plain sum of all seven slots, where cleared slots add 0.0. For example, taxes 12.5
            // and 3.0 with the rest zero give 15.5, and after deletePosition(2) give 12.5.
            return taxe1 + taxe2 + taxe3 + taxe4 + taxe5 + taxe6 + taxe7;
        }

        /// <summary>
        /// Löscht die Position 1-7 im Korrektursatz
        /// </summary>
        /// <param name="position"></param>
        public void deletePosition(int position)
        {
            // Positions outside 1 to 7 match no case and leave the record unchanged without any
            // error.
            switch (position)
            {
                case 1: this.pzn1 = 0; this.packungen1 = 0; this.taxe1 =  0.0; break;
                case 2: this.pzn2 = 0; this.packungen2 = 0; this.taxe2 =  0.0; break;
                case 3: this.pzn3 = 0; this.packungen3 = 0; this.taxe3 =  0.0; break;
                case 4: this.pzn4 = 0; this.packungen4 = 0; this.taxe4 =  0.0; break;
                case 5: this.pzn5 = 0; this.packungen5 = 0; this.taxe5 =  0.0; break;
                case 6: this.pzn6 = 0; this.packungen6 = 0; this.taxe6 =  0.0; break;
                case 7: this.pzn7 = 0; this.packungen7 = 0; this.taxe7 =  0.0; break;
            }
        }
    }
}
