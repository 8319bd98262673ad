/*
 * Describes one delivered article line with quantity, unit, rechengroesse and prices in cent, and
 * offers Euro display strings for the gross total and the VAT. Instances can be built empty for
 * deserialization or filled in one call, and equality rests on the article number nr alone.
 */
using System;
using System.Collections.Generic;


namespace De.BradeFen.CommonLib.Objects.P105.Anlage3
{
    public class P105ArtikelBeliefertDTO
    {
        public string name { get; set; }
        public int posIndex { get; set; }
        public string nr { get; set; }
        public int belieferteMenge { get; set; }
        public string einheit { get; set; }
        public int rechengroesse { get; set; }
        public int einzelpreisNettoInCent { get; set; }
        public int gesamtpreisBruttoInCent { get; set; }
        public int gesamtMwStInCent { get; set; }
        public bool isFreipreisgestaltung { get; set; }

        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public P105ArtikelBeliefertDTO()
        {
        }

        /// <summary>
        /// The parameter order differs from the property order: posIndex comes first and
        /// einzelpreisNettoInCent comes before einheit and rechengroesse. Because several
        /// neighbouring parameters are int, a swapped argument compiles without warning.
        /// </summary>
        public P105ArtikelBeliefertDTO(int posIndex, string name, string nr, int belieferteMenge, int einzelpreisNettoInCent, string einheit, int rechengroesse, int gesamtpreisBruttoInCent, int gesamtMwStInCent, bool isFreipreisgestaltung)
        {
            this.posIndex = posIndex;
            this.name = name;
            this.nr = nr;
            this.belieferteMenge = belieferteMenge;
            this.einzelpreisNettoInCent = einzelpreisNettoInCent;
            this.einheit = einheit;
            this.rechengroesse = rechengroesse;
            this.gesamtpreisBruttoInCent = gesamtpreisBruttoInCent;
            this.gesamtMwStInCent = gesamtMwStInCent;
            this.isFreipreisgestaltung = isFreipreisgestaltung;

        }

        /// <summary>
        /// Vergleich Objekt anhand der Artikelnummer
        /// </summary>
        /// <param name="obj">Das zu vergleichende Objekt</param>
        /// <returns>true, falls es der gleiche Artikel ist</returns>
        public override bool Equals(object obj)
        {
            // The as-cast yields null for other types and for null, so Equals returns false
            // instead of throwing.
            P105ArtikelBeliefertDTO other = obj as P105ArtikelBeliefertDTO;
            // Two lines with the same nr are equal even with different quantities or prices, so a
            // HashSet or Distinct keeps only one of them.
            return (other != null && this.nr == other.nr);
        }

        /// <summary>
        /// Hash-Funktion Methode
        /// </summary>
        /// <returns>Den Hash des Objektes</returns>
        public override int GetHashCode()
        {
            // The hash uses nr only, matching Equals; a null nr hashes to the constant alone.
            return 2062503265 + EqualityComparer<string>.Default.GetHashCode(nr);
        }
        public override string ToString()
        {
            return $"P105ArtikelBeliefertDTO [name={name}, posIndex={posIndex}, nr={nr}, belieferteMenge={belieferteMenge}, einzelpreisNettoInCent={einzelpreisNettoInCent}, einheit={einheit}, gesamtpreisBruttoInCent={gesamtpreisBruttoInCent}, gesamtMwStInCent={gesamtMwStInCent}, isFreipreisgestalltung={isFreipreisgestaltung}]";
        }

        /// <summary>
        /// Liefert den Gesamtpreis eines Artikels in Euro formatiert
        /// </summary>
        public string GesamtpreisBruttoInEuro()
        {
            // A zero total gives an empty string; otherwise cents are divided by 100.0, so 4400
            // gives 44,00 € under German culture.
            if (this.gesamtpreisBruttoInCent == 0)
            {
                return "";
            }
            return String.Format("{0:0.00 €}", this.gesamtpreisBruttoInCent / 100.0);
        }

        /// <summary>
        /// Liefert die Mehrwertsteuer eines Artikels in Euro formatiert
        /// </summary>
        public string GesamtMwStInEuro()
        {
            // Same zero rule and formatting for the VAT amount.
            if (this.gesamtMwStInCent == 0)
            {
                return "";
            }
            return String.Format("{0:0.00 €}", this.gesamtMwStInCent / 100.0);
        }
    }
}
