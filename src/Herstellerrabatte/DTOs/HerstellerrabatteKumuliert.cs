/*
 * Holds one pre-aggregated overview row. HerstellerrabattResource copies these rows into its
 * overview tables, keeping all of them in one table and filtering the others by
 * positionsKennzeichen.
 */
namespace De.BradeFen.CommonLib.Objects.Herstellerrabatte.DTOs
{
    public class HerstellerrabatteKumuliert
    {
        public int rowNr { get; set; }
        public int herstellerZeileNr { get; set; }
        public string positionsKennzeichen { get; set; }
        public int herstellerNr { get; set; }
        public int groupId { get; set; }
        public string groupText { get; set; }
        public double packungen { get; set; }
        public double originalRabattInEuro { get; set; }
        public double generikaRabattInEuro { get; set; }
        public double preismoratoriumInEuro { get; set; }
        public double impfstoffRabattInEuro { get; set; }
        public double summeInEuro { get; set; }

        public HerstellerrabatteKumuliert()
        {

        }

        public string Info()
        {
            // The C2 format uses the current thread's culture, so the currency symbol and decimal
            // separator change with the machine's settings.
            return string.Format("{0}. {1}. {2} - {3} - {4}  {5}  {6:C2}  {7:C2}  {8:C2}  {9:C2}  {10:C2}",
                rowNr, herstellerZeileNr, groupId, herstellerNr, groupText, packungen,
                originalRabattInEuro, generikaRabattInEuro, preismoratoriumInEuro, impfstoffRabattInEuro, summeInEuro);
        }
    }
}
