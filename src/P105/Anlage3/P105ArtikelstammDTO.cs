using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.P105.Anlage3
{
    /// <summary>
    /// Master data entry for an article. Equality uses only nr.
    /// </summary>
    public class P105ArtikelstammDTO
    {
        public string name { get; set; }
        public string nr { get; set; }
        public int menge { get; set; }
        public int preisInCent { get; set; }
        public string pg { get; set; }
        public bool isFreipreisgestalltung { get; set; }

        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public P105ArtikelstammDTO()
        {
        }

        /// <summary>
        /// Liefert den Preis in Euro
        /// </summary>
        public double getPreisInEuro()
        {
            // The zero check gives the same result as the division, 0.0.
            if (this.preisInCent == 0)
            {
                return 0;
            } else
            {
                // The result is a double, for example 1299 cents gives 12.99; do not use it for
                // exact sums.
                return this.preisInCent / 100.0;
            }
        }

        /// <summary>
        /// Vergleich Objekt anhand der Artikelnummer
        /// </summary>
        /// <param name="obj">Das zu vergleichende Objekt</param>
        /// <returns>true, falls es der gleiche Artikel ist</returns>
        public override bool Equals(object obj)
        {
            P105ArtikelstammDTO other = obj as P105ArtikelstammDTO;
            return (other != null && this.nr == other.nr);
        }

        /// <summary>
        /// Hash-Funktion Methode
        /// </summary>
        /// <returns>Den Hash des Objektes</returns>
        public override int GetHashCode()
        {
            return 2062503265 + EqualityComparer<string>.Default.GetHashCode(nr);
        }
        public override string ToString()
        {
            return $"P105ArtikestammlDTO [name={name}, nr={nr}, menge={menge}, preisInCent={preisInCent}, PG={pg}, isFreipreisgestalltung={isFreipreisgestalltung}]";
        }
    }
}
