/*
 * Euro counterpart of AnzahlChartSerie: decimal amounts per Zeitraum label, filled by
 * StatistikVergleichRessource. Two points with the same label are equal whatever their amounts,
 * and a null label is accepted when hashing.
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.Entities
{
    public class TaxeChartSeries
    {
        public String Zeitraum { get; set; }

        public decimal Papierrezepte { get; set; }

        public decimal ERezepte { get; set; }

        public decimal Hochpreiser { get; set; }
        public decimal Gesamt { get; set; }

        public override bool Equals(object obj)
        {
            return obj is TaxeChartSeries series &&
                   Zeitraum == series.Zeitraum;
        }

        public override int GetHashCode()
        {
            return 429580402 + EqualityComparer<string>.Default.GetHashCode(Zeitraum);
        }
    }
}
