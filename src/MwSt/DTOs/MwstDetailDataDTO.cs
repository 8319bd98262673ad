/*
 * Holds one detail row of a VAT overview: product data, manufacturer data and money amounts kept
 * as whole cents. Helper methods turn each cent amount into a euro decimal for display, and
 * MwStUebersichtResource reads these getters to fill its decimal table columns.
 */
namespace De.BradeFen.CommonLib.Objects.MwSt.DTOs
{
    public class MwstDetailDataDTO
    {
        public long pzn { get; set; }
        public int verordnungen { get; set; }
        public int packungen { get; set; }
        public long zuzahlungInCent { get; set; }
        public long taxeInCent { get; set; }
        public long berechneteTaxeInCent { get; set; }
        public long herstellerNr { get; set; }
        public string herstellerName { get; set; }
        public string herstellerStrasse { get; set; }
        public string herstellerPlz { get; set; }
        public string herstellerOrt { get; set; }
        public long apothekenrabatt { get; set; }
        public string artikelName { get; set; }
        public string form { get; set; }
        public string menge { get; set; }
        public string packungsgroesse { get; set; }

        public MwstDetailDataDTO()
        {
        }

        /// <summary>
        /// Divides the cent count by 100 in decimal, so no binary rounding creeps in: 1234 cents
        /// gives 12.34. A zero amount returns decimal.Zero without dividing.
        /// </summary>
        public decimal GetTaxeInEuro()
        {
            if (taxeInCent == 0L)
            {
                return decimal.Zero;
            }
            return (decimal)taxeInCent / new decimal(100);
        }

        public decimal GetBerechneteTaxeInEuro()
        {
            if (berechneteTaxeInCent == 0L)
            {
                return decimal.Zero;
            }
            return (decimal)berechneteTaxeInCent / new decimal(100);
        }

        public decimal GetZuzahlungInEuro()
        {
            if (zuzahlungInCent == 0L)
            {
                return decimal.Zero;
            }
            return (decimal)zuzahlungInCent / new decimal(100);
        }

        /// <summary>
        /// apothekenrabatt has no InCent suffix but is treated as cents like the other amounts, so
        /// 250 becomes 2.50.
        /// </summary>
        public decimal GetApothekenrabattInEuro()
        {
            if (apothekenrabatt == 0L)
            {
                return decimal.Zero;
            }
            return (decimal)apothekenrabatt / new decimal(100);
        }

        /// <summary>
        /// Lists every property in declaration order, with amounts printed as raw cents. Null
        /// strings print as empty text because string concatenation treats null as empty.
        /// </summary>
        public override string ToString()
        {
            return "MwstDetailDataDTO [pzn=" + pzn + ", verordnungen=" + verordnungen + ", packungen=" + packungen + ", zuzahlungInCent=" + zuzahlungInCent + ", taxeInCent=" + taxeInCent + ", berechneteTaxeInCent=" + berechneteTaxeInCent + ", herstellerNr=" + herstellerNr + ", herstellerName=" + herstellerName + ", herstellerStrasse=" + herstellerStrasse + ", herstellerPlz=" + herstellerPlz + ", herstellerOrt=" + herstellerOrt + ", apothekenrabatt=" + apothekenrabatt + ", artikelName=" + artikelName + ", form=" + form + ", menge=" + menge + ", packungsgroesse=" + packungsgroesse + "]";
        }
    }
}
