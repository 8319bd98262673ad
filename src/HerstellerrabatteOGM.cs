/*
 * Holds, for one dispensing position, the three manufacturer rebate amounts in euros as doubles.
 * Equality and hashing cover all four values. The currency methods format each amount for display.
 * A negative amount stands for "not yet available", and amounts below one cent show as empty.
 */
using System;
using System.Globalization;


namespace De.BradeFen.CommonLib.Objects
{
    public class HerstellerrabatteOGM
    {
        public int Abgabeposition { get; set; }
        public double Originale { get; set; }
        public double Generika { get; set; }
        public double PreisMoratorium { get; set; }

        public HerstellerrabatteOGM(int abgabeposition, double originale, double generika, double preisMoratorium)
        {
            Abgabeposition = abgabeposition;
            Originale = originale;
            Generika = generika;
            PreisMoratorium = preisMoratorium;
        }

        /// <summary>
        /// The amounts are compared with exact double equality, so values that differ only by
        /// floating-point rounding count as different.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is HerstellerrabatteOGM oGM &&
                   Abgabeposition == oGM.Abgabeposition &&
                   Originale == oGM.Originale &&
                   Generika == oGM.Generika &&
                   PreisMoratorium == oGM.PreisMoratorium;
        }

        /// <summary>
        /// Hashes the same four members Equals compares; the properties are settable, so instances
        /// used as keys must not be changed.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 322754943;
            hashCode = hashCode * -1521134295 + Abgabeposition.GetHashCode();
            hashCode = hashCode * -1521134295 + Originale.GetHashCode();
            hashCode = hashCode * -1521134295 + Generika.GetHashCode();
            hashCode = hashCode * -1521134295 + PreisMoratorium.GetHashCode();
            return hashCode;
        }
        /// <summary>
        /// Uses the currency methods, so negative amounts appear as "noch n. v." and amounts below
        /// one cent as empty text.
        /// </summary>
        public override string ToString()
        {
            return "HerstellerrabatteOGM: Abgabeposition: " + Abgabeposition + " Original: " + OriginaleAsCurrency() + " Generika: " + GenerikaAsCurrency() + " PreisMora: " + PreisMoratoriumAsCurrency();
        }

        /// <summary>
        /// Examples: -1 gives "noch n. v.", 0.004 gives "", and 12.5 gives "12,50 €" with the
        /// German decimal comma. The negative check must come first, because negative values are
        /// also below 0.01.
        /// </summary>
        public String OriginaleAsCurrency()
        {

            if (Originale < 0)
                return "noch n. v.";

            if (Originale < 0.01)
                return "";

            // The amount goes through a string and back to double under the current culture before
            // being formatted with two decimals in de-DE.
            return String.Format("{0} €", Convert.ToDouble(Originale.ToString()).ToString("F2", CultureInfo.GetCultureInfo("de-DE")));
        }

        /// <summary>
        /// Same rules as OriginaleAsCurrency: a negative value gives "noch n. v.", a value below
        /// 0.01 gives "", and anything else gives two decimals in de-DE with a euro sign.
        /// </summary>
        public String GenerikaAsCurrency()
        {
            if (Generika < 0)
                return "noch n. v.";

            if (Generika < 0.01)
                return "";

            return String.Format("{0} €", Convert.ToDouble(Generika.ToString()).ToString("F2", CultureInfo.GetCultureInfo("de-DE")));
        }

        /// <summary>
        /// Same rules as OriginaleAsCurrency, applied to the price-moratorium amount, e.g. 3 gives
        /// "3,00 €".
        /// </summary>
        public String PreisMoratoriumAsCurrency()
        {
            if (PreisMoratorium < 0)
                return "noch n. v.";

            if (PreisMoratorium < 0.01)
                return "";

            return String.Format("{0} €", Convert.ToDouble(PreisMoratorium.ToString()).ToString("F2", CultureInfo.GetCultureInfo("de-DE")));
        }




    }
}
