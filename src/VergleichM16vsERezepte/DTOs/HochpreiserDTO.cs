/*
 * Holds one aggregated line per pzn: product text fields, purchase price, package count, stated
 * amount, rohgewinn and a list of detail rows. Equals and GetHashCode use pzn only, so entries
 * with the same pzn collapse into one in sets and dictionary keys.
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.DTOs
{
    public class HochpreiserDTO
    {

        public Int64 pzn { get; set; }
        public String kurzname { get; set; }
        public String form { get; set; }
        public String menge { get; set; }
        public String einheit { get; set; }
        public decimal apoEK { get; set; }
        public int packungen { get; set; }
        public decimal taxeAusgewiesen { get; set; }
        public decimal rohgewinn { get; set; }

        /// <summary>
        /// Nothing in this class creates the list, so it stays null until a caller assigns one.
        /// </summary>
        public List<DTOs.HochpreiserDetailDTO> listOfHochpreiserDetailDTO { get; set; }

        public override bool Equals(object obj)
        {
            return obj is HochpreiserDTO dTO &&
                   pzn == dTO.pzn;
        }

        public override int GetHashCode()
        {
            return -685807061 + pzn.GetHashCode();
        }

        public override string ToString()
        {
            return "HochpreiserDTO [pzn=" + pzn + ", kurzname=" + kurzname + ", form=" + form + ", menge=" + menge + ", einheit=" + einheit + ", apoEK=" + apoEK + ", packungen=" + packungen + ", taxeAusgewiesen=" + taxeAusgewiesen + ", rohgewinn=" + rohgewinn + ", listOfHochpreiserDetailDTO=" + listOfHochpreiserDetailDTO + "]";
        }
    }
}
