/*
 * Internal property bag for one state, holding its ZustandText, its ZustandId and six integer
 * totals such as GesamtBrutto and AnzahlRezepte. It has no behavior and no checks.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    class ZustandsUebersicht
    {
        public String ZustandText { get; set; }
        public int ZustandId { get; set; }
        public int GesamtZuzahlung { get; set; }
        public int GesamtBrutto { get; set; }
        public int TaxeAusgewiesen { get; set; }
        public int ZuzahlungBerechnet { get; set; }
        public int Packungen { get; set; }
        public int AnzahlRezepte { get; set; }

        public ZustandsUebersicht()
        {
        }
    }
}
