/*
 * Holds report records for manufacturer rebates at two levels. HerstellerrabattDetailDTO is one
 * manufacturer and article line with its amounts. HerstellerrabattNachBetrStKumulDTO sums those
 * amounts for one combination of betrstNr, typeOfRezept and typeOfAbwicklung, and carries the
 * matching detail lines in its list. HerstellerrabattResource reads the summary list, writes each
 * summary into its Betriebsstaetten table and builds a detail table from the nested list. Both
 * types override Equals and GetHashCode on key fields only, so sets and dictionaries treat records
 * with equal keys as duplicates even when their amounts differ.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.Herstellerrabatte.DTOs
{
    public class HerstellerrabattDetailDTO
    {
        /// <summary>
        /// The only field that Equals and GetHashCode use, yet ToString leaves it out.
        /// </summary>
        public string id { get; set; }
        public int herstellerNummer { get; set; }
        public string firmenName { get; set; }
        public string strasse { get; set; }
        public string hausNr { get; set; }
        public string plz { get; set; }
        public string ort { get; set; }
       
        public long pzn { get; set; }
        public string kurzName { get; set; }
        public string form { get; set; }
        public string menge { get; set; }
        public string einheit { get; set; }
        public decimal herstellerAbgabePreisInEuro { get; set; }
        public int anzahlRezepte { get; set; }
        public decimal gesamtBruttoInEuro { get; set; }
        public decimal zuzahlungInEuro { get; set; }
        public decimal packungen { get; set; }
        public decimal originalRabattInEuro { get; set; }
        public decimal generikaRabattInEuro { get; set; }
        public decimal preismoratoriumInEuro { get; set; }
        public decimal impfstoffRabattInEuro { get; set; }
        public decimal aporabattInEuro { get; set; }

        public HerstellerrabattDetailDTO()
        {

        }

        public override string ToString()
        {
            return "HerstellerrabattDetailDTO [herstellerNummer=" + herstellerNummer + ", firmenName=" + firmenName
                    + ", strasse=" + strasse + ", hausNr=" + hausNr + ", plz=" + plz + ", ort=" + ort
                    + ", pzn=" + pzn + ", kurzName=" + kurzName + ", form=" + form + ", menge=" + menge
                    + ", einheit=" + einheit + ", herstellerAbgabePreisInEuro=" + herstellerAbgabePreisInEuro + ", anzahlRezepte="
                    + anzahlRezepte + ", gesamtBruttoInEuro=" + gesamtBruttoInEuro + ", zuzahlungInEuro=" + zuzahlungInEuro + ", packungen=" + packungen
                    + ", originalRabattInEuro=" + originalRabattInEuro + ", generikaRabattInEuro=" + generikaRabattInEuro + ", preismoratoriumInEuro=" + preismoratoriumInEuro + ", impfstoffRabattInEuro=" + impfstoffRabattInEuro
                    + ", aporabattInEuro=" + aporabattInEuro + "]";
        }

        public override bool Equals(object obj)
        {
            // Equality ignores every amount and address field: two records with the same id are
            // equal, and two records whose id is null are also equal.
            return obj is HerstellerrabattDetailDTO dTO &&
                   id == dTO.id;
        }

        public override int GetHashCode()
        {
            // The hash uses only id, which keeps it consistent with Equals; a null id hashes as
            // the constant alone, because the default string comparer returns 0 for null.
            return 1877310944 + EqualityComparer<string>.Default.GetHashCode(id);
        }
    }

    public class HerstellerrabattNachBetrStKumulDTO
    {
        public string betrstNr { get; set; }
        public string typeOfRezept { get; set; }
        public string typeOfAbwicklung { get; set; }
        public int anzahlRezepte { get; set; }
        public decimal gesamtBruttoInEuro { get; set; }
        public decimal zuzahlungInEuro { get; set; }
        public decimal packungen { get; set; }
        public decimal originalRabattInEuro { get; set; }
        public decimal generikaRabattInEuro { get; set; }
        public decimal preismoratoriumInEuro { get; set; }
        public decimal impfstoffRabattInEuro { get; set; }
        public decimal aporabattInEuro { get; set; }
        public decimal gesamtHerstellerrabattInEuro { get; set; }

        /// <summary>
        /// HerstellerrabattResource loops over this list without a null check, so a summary handed
        /// to it needs a list, even an empty one.
        /// </summary>
        public List<HerstellerrabattDetailDTO> listOfHerstellerrabattDetailDTO { get; set; }

        public HerstellerrabattNachBetrStKumulDTO()
        {

        }

        public override string ToString()
        {
            return "HerstellerrabattNachBetrStKumulDTO [betrstNr=" + betrstNr + ", typeOfRezept=" + typeOfRezept
                    + ", typeOfAbwicklung=" + typeOfAbwicklung + ", anzahlRezepte=" + anzahlRezepte
                    + ", gesamtBruttoInEuro=" + gesamtBruttoInEuro + ", zuzahlungInEuro=" + zuzahlungInEuro
                    + ", packungen=" + packungen + ", originalRabattInEuro=" + originalRabattInEuro
                    + ", generikaRabattInEuro=" + generikaRabattInEuro + ", preismoratoriumInEuro="
                    + preismoratoriumInEuro + ", impfstoffRabattInEuro=" + impfstoffRabattInEuro
                    + ", aporabattInEuro=" + aporabattInEuro + ", gesamtHerstellerrabattInEuro="
                    + gesamtHerstellerrabattInEuro + "]";
        }

        public override bool Equals(object obj)
        {
            // The same three strings, joined with hyphens, form the key under which
            // HerstellerrabattResource stores the detail table.
            return obj is HerstellerrabattNachBetrStKumulDTO dTO &&
                   betrstNr == dTO.betrstNr &&
                   typeOfRezept == dTO.typeOfRezept &&
                   typeOfAbwicklung == dTO.typeOfAbwicklung;
        }

        public override int GetHashCode()
        {
            // Each of the three keys folds into the running value by multiplying and adding, so
            // the order of the fields changes the hash; null strings add 0.
            int hashCode = -1275271806;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(betrstNr);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(typeOfRezept);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(typeOfAbwicklung);
            return hashCode;
        }
    }
}
