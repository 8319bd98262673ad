/*
 * Carries one period's statistics as settable members. These are counts and euro Taxe totals, both
 * overall and split into M16, ERezepte and Hochpreiser groups, plus percentage values labelled
 * Vorjahr and AnGesamt. Equality and hashing depend on jjmm alone, so two instances with the same
 * jjmm count as equal in sets and dictionaries even when every other figure differs. ToString
 * lists every figure on one line.
 */
namespace De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.DTOs
{
    public class StatistikDTO
    {
        /// <summary>
        /// This member is a field rather than a property, so tools that list only properties, such
        /// as data binding, do not show it.
        /// </summary>
        public int anzahlHochpreiser;

        /// <summary>
        /// jjmm is the only identity key used by Equals and GetHashCode. Changing it while the
        /// object sits in a HashSet or serves as a dictionary key leaves it in the wrong bucket.
        /// </summary>
        public int jjmm { get; set; }

        public string zeitraum { get; set; }
        
        public int anzahlGesamt { get; set; }

        public decimal prozentAnzahlGesamtVorjahr { get; set; }

        public decimal taxeGesamtInEuro { get; set; }

        public decimal prozentTaxeGesamtVorjahr { get; set; }

        public int anzahlM16 { get; set; }

        public decimal prozentAnzahlM16Vorjahr { get; set; }

        public decimal prozentAnzahlM16AnGesamt { get; set; }

        public int anzahlERezepte { get; set; }

        public decimal prozentAnzahlERezepteVorjahr { get; set; }

        public decimal prozentAnzahlERezepteAnGesamt { get; set; }

        public decimal taxeM16InEuro { get; set; }

        public decimal prozentTaxeM16Vorjahr { get; set; }

        public decimal prozentTaxeM16AnGesamt { get; set; }

        public decimal taxeERezeptInEuro { get; set; }

        public decimal prozentTaxeERezepteVorjahr { get; set; }

        public decimal prozentTaxeERezepteAnGesamt { get; set; }

        public decimal prozentAnzahlHochpreiserVorjahr { get; set;}

        public decimal prozentAnzahlHochpreiserAnGesamt { get; set;}

        public decimal taxeHochpreiserInEuro { get; set;}

        public decimal prozentTaxeHochpreiserVorjahr { get; set;}

        public decimal prozentTaxeHochpreiserAnGesamt { get; set;}

        public int anzahlHochpreiserM16 { get; set;}

        public int anzahlHochpreiserERezepte { get; set;}
       
        public decimal taxeHochpreiserM16InEuro { get; set;}

        public decimal taxeHochpreiserERezepteInEuro { get; set;}

        /// <summary>
        /// Returns false for null or for an object that is not a StatistikDTO, because the as cast
        /// then yields null.
        /// </summary>
        public override bool Equals(object obj)
        {
            StatistikDTO c = obj as StatistikDTO;
            if (c == null)
                return false;

            return jjmm == c.jjmm;
        }

        public override int GetHashCode()
        {
            // Equal jjmm values give equal hashes, which keeps hashing consistent with Equals, and
            // the constant only offsets the result.
            return -79567017 + jjmm.GetHashCode();
        }
        public override string ToString()
        {
            // Two labels, prozentAnzahlHochpreiserGesamt and prozentTaxeHochpreiserGesamt, print
            // the AnGesamt properties. anzahlHochpreiser is printed after the ERezepte figures
            // rather than in declaration order.
            return $"StatistikDTO [jjmm={jjmm}, zeitraum={zeitraum}, anzahlGesamt={anzahlGesamt}, prozentAnzahlGesamtVorjahr={prozentAnzahlGesamtVorjahr}, taxeGesamtInEuro={taxeGesamtInEuro}, prozentTaxeGesamtVorjahr={prozentTaxeGesamtVorjahr}, anzahlM16={anzahlM16}, prozentAnzahlM16Vorjahr={prozentAnzahlM16Vorjahr}, prozentAnzahlM16AnGesamt={prozentAnzahlM16AnGesamt}, anzahlERezepte={anzahlERezepte}, prozentAnzahlERezepteVorjahr={prozentAnzahlERezepteVorjahr}, prozentAnzahlERezepteAnGesamt={prozentAnzahlERezepteAnGesamt}, taxeM16InEuro={taxeM16InEuro}, prozentTaxeM16Vorjahr={prozentTaxeM16Vorjahr}, prozentTaxeM16AnGesamt={prozentTaxeM16AnGesamt}, taxeERezeptInEuro={taxeERezeptInEuro}, prozentTaxeERezepteVorjahr={prozentTaxeERezepteVorjahr}, prozentTaxeERezepteAnGesamt={prozentTaxeERezepteAnGesamt}, anzahlHochpreiser={anzahlHochpreiser}, prozentAnzahlHochpreiserVorjahr={prozentAnzahlHochpreiserVorjahr}, prozentAnzahlHochpreiserGesamt={prozentAnzahlHochpreiserAnGesamt}, taxeHochpreiserInEuro={taxeHochpreiserInEuro}, prozentTaxeHochpreiserVorjahr={prozentTaxeHochpreiserVorjahr}, prozentTaxeHochpreiserGesamt={prozentTaxeHochpreiserAnGesamt}, anzahlHochpreiserM16={anzahlHochpreiserM16}, anzahlHochpreiserERezepte={anzahlHochpreiserERezepte}, taxeHochpreiserM16InEuro={taxeHochpreiserM16InEuro}, taxeHochpreiserERezepteInEuro={taxeHochpreiserERezepteInEuro}]";
        }
    }
}
