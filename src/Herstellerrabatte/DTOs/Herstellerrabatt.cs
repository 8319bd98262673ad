/*
 * Holds one raw rebate record for a pharmacy and period: the manufacturer's address, one article
 * and the four rebate amounts. It sits in ResultOfHerstellerrabattData as the received raw data,
 * next to the aggregated lists that HerstellerrabattResource shows.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.Herstellerrabatte.DTOs
{
    public class Herstellerrabatt
    {
        public int jjjjmm { get; set; }
        public int apoIK { get; set; }

        public string positionsKennzeichen { get; set; }
        public string abwicklung { get; set; }

        public int herstellerNr { get; set; }
        public string firmenname { get; set; }
        public string strasse { get; set; }
        public string hausNr { get; set; }
        public string plz { get; set; }
        public string ort { get; set; }

        public DateTime referenzdatum { get; set; }

        // Arztneimitteldatensatz
        public long pzn { get; set; }
        public string artikelname { get; set; }
        public string form { get; set; }
        public string menge { get; set; }
        public string einheit { get; set; }
        /// <summary>
        /// Kept as whole cents in an int, while the four rebate amounts below are double euros and
        /// HerstellerrabattDetailDTO carries its price in decimal euros, so a mapping between them
        /// has to convert the unit as well as the type.
        /// </summary>
        public int herstellerabgabepreisInCent { get; set; }

        /// <summary>
        /// A double, so a fractional number of packs fits here.
        /// </summary>
        public double packungen { get; set; }
        public double originalRabattInEuro { get; set; }
        public double generikaRabattInEuro { get; set; }
        public double preismoratoriumInEuro { get; set; }
        public double impfstoffRabattInEuro { get; set; }

        public Herstellerrabatt()
        {

        }

        public override string ToString()
        {
            return "Herstellerrabatt [jjjjmm=" + jjjjmm + ", apoIK=" + apoIK + ", positionsKennzeichen=" + positionsKennzeichen
                    + ", abwicklung=" + abwicklung + ", herstellerNr=" + herstellerNr + ", firmenname=" + firmenname
                    + ", strasse=" + strasse + ", hausNr=" + hausNr + ", plz=" + plz + ", ort=" + ort
                    + ", referenzdatum=" + referenzdatum + ", pzn=" + pzn + ", artikelname=" + artikelname + ", form="
                    + form + ", menge=" + menge + ", einheit=" + einheit + ", herstellerabgabepreisInCent="
                    + herstellerabgabepreisInCent + ", packungen=" + packungen + ", originalRabattInEuro=" + originalRabattInEuro
                    + ", generikaRabattInEuro=" + generikaRabattInEuro + ", preismoratoriumInEuro=" + preismoratoriumInEuro + ", impfstoffRabattInEuro="
                    + impfstoffRabattInEuro + "]";
        }
    }
}
