/*
 * Bundles a rezeptAnzahl count with a list of HochpreiserDTO entries. It defines no equality of
 * its own, and the list stays null until assigned.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.DTOs
{
    public class HochpreiserResultDTO
    {

        public int rezeptAnzahl { get; set; }
        public List<HochpreiserDTO> listOfHochpreiserDTO { get; set; }


        public override string ToString()
        {
            return "HochpreiserResultDTO [rezeptAnzahl=" + rezeptAnzahl + ", listOfHochpreiserDTO=" + listOfHochpreiserDTO + "]";
        }

    }
}
