/*
 * One chart point of counts for a Zeitraum label, filled by StatistikVergleichRessource. Equality
 * and hash use Zeitraum only. EqualityComparer<string>.Default hashes a null label to 0 instead of
 * throwing.
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.Entities
{
    public class AnzahlChartSerie
    {
        public String Zeitraum { get; set; }

        public int Papierrezepte { get; set; }

        public int ERezepte { get; set; }

        public int Hochpreiser { get; set; }

        public int Gesamt { get; set; }

        public override bool Equals(object obj)
        {
            return obj is AnzahlChartSerie serie &&
                   Zeitraum == serie.Zeitraum;
        }

        public override int GetHashCode()
        {
            return 429580402 + EqualityComparer<string>.Default.GetHashCode(Zeitraum);
        }
    }
}
