using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.P105.Anlage3
{
    /// <summary>
    /// Basic data for a pharmacy, together with its article list.
    /// </summary>
    public class P105BasicDataDTO
    {
        public int apoIK { get; set; }
        public string telefonNr { get; set; }
        public string legs { get; set; }
        public string vertragsname { get; set; }
        public int versorgungsmonatYYMM { get; set; }

        public string infoZurSperrfrist { get; set; }
        public List<P105ArtikelstammDTO> listOfArtikel { get; set; }

        public P105BasicDataDTO()
        {
        }

        /// <summary>
        /// Vergleich Objekt anhand des Typs
        /// </summary>
        /// <param name="obj">Das zu vergleichende Objekt</param>
        /// <returns>true, falls es ebenfalls ein P105BasicDataDTO ist</returns>
        public override bool Equals(object obj)
        {
            // Any two instances are equal, whatever their content, so a set or dictionary keeps at
            // most one of them.
            return obj is P105BasicDataDTO;
        }

        /// <summary>
        /// Hash-Funktion Methode
        /// </summary>
        /// <returns>Den Hash des Objektes</returns>
        public override int GetHashCode()
        {
            // The constant hash fits the type-only Equals; every instance lands in the same
            // bucket.
            return 0;
        }

        public override string ToString()
        {
            return $"P105BasicDataDTO [apoIK={apoIK}, telefonNr=" + telefonNr + $", legs={legs}, vertragsname={vertragsname}, versorgungsmonatYYMM={versorgungsmonatYYMM}, infoZurSperrfrist={infoZurSperrfrist}, listOfArtikel size={listOfArtikel?.Count}]";
        }
    }
}
