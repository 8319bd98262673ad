/*
 * Carries discount data as a header, RabattdatenDTO, keyed by jjmm, apoIK and pic, with a list of
 * detail rows keyed by stelle, chargenNr, chargenPos and pzn. Amounts are int or long cents and
 * faktor is a double. Both types override Equals and GetHashCode over the same key fields, so
 * either one can go into a set or serve as a dictionary key.
 */
namespace De.BradeFen.CommonLib.Objects.Online.DTOs
{
    public class RabattdatenDetailDataDTO
    {
        public int stelle { get; set; }
        public int chargenNr { get; set; }
        public int chargenPos { get; set; }
        public long pzn { get; set; }
        public string aktikelname { get; set; }
        public string form { get; set; }
        public string menge { get; set; }
        public string einheit { get; set; }
        public string packungsgroesse { get; set; }
        public int apothekenrabattInCent { get; set; }
        public string apothekenrabattStufe { get; set; }

        public int originaleInCent { get; set; }

        public int generikaInCent { get; set; }

        public int preismoraInCent { get; set; }

        public int packungen { get; set; }

        public double faktor { get; set; }

        public long taxeInCent { get; set; }

        public int herstellerNr { get; set; }

        public bool produktabgabe { get; set; }

        public bool plusVTaxiert { get; set; }

        public bool herstellerRabattAuseinzelung { get; set; }

        public bool zusatzdatenVorhanden { get; set; }

        public int faktorkennzeichen { get; set; }

        public int anzahlApplikationen { get; set; }

        public RabattdatenDetailDataDTO()
        {
        }

        /// <summary>
        /// Only the four position fields decide equality, and amounts, names, faktor and flags are
        /// ignored. Adding a line to a HashSet that already holds an equal line returns false and
        /// keeps the existing entry, even if the amounts differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as RabattdatenDetailDataDTO;
            return (other != null) && this.stelle == other.stelle && this.chargenNr == other.chargenNr && this.chargenPos == other.chargenPos && this.pzn == other.pzn;
        }

        /// <summary>
        /// Mixes the same four fields as Equals; because pzn is a long, its GetHashCode folds the
        /// upper and lower 32 bits into one int.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -746352627;
            hashCode = hashCode * -1521134295 + stelle.GetHashCode();
            hashCode = hashCode * -1521134295 + chargenNr.GetHashCode();
            hashCode = hashCode * -1521134295 + chargenPos.GetHashCode();
            hashCode = hashCode * -1521134295 + pzn.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            return "RabattdatenDetailDataDTO [stelle=" + stelle + ", chargenNr=" + chargenNr + ", chargenPos=" + chargenPos + ", pzn=" + pzn + ", aktikelname=" + aktikelname + ", form=" + form + ", menge=" + menge + ", einheit=" + einheit + ", packungsgroesse=" + packungsgroesse + ", originaleInCent=" + originaleInCent + ", generikaInCent=" + generikaInCent + ", preismoraInCent=" + preismoraInCent + ", packungen=" + packungen + ", faktor=" + faktor + ", taxeInCent=" + taxeInCent + ", herstellerNr=" + herstellerNr + ", produktabgabe=" + produktabgabe + ", plusVTaxiert=" + plusVTaxiert + ", herstellerRabattAuseinzelung=" + herstellerRabattAuseinzelung + ", zusatzdatenVorhanden=" + zusatzdatenVorhanden + ", faktorkennzeichen=" + faktorkennzeichen + ", anzahlApplikationen=" + anzahlApplikationen + "]";
        }
    }


    /// <summary>
    /// Holds the detail lines for one combination of jjmm, apoIK and pic; the list may be null,
    /// since nothing here creates it.
    /// </summary>
    public class RabattdatenDTO
    {
        public int jjmm { get; set; }
        public int apoIK { get; set; }
        public int pic { get; set; }

        public System.Collections.Generic.List<RabattdatenDetailDataDTO> listOfRabattdatenDetailData { get; set; }

        public RabattdatenDTO()
        {
        }

        /// <summary>
        /// The detail list is not printed, so the output length does not grow with the number of
        /// lines.
        /// </summary>
        public override string ToString()
        {
            return "RabattdatenDTO [jjmm=" + jjmm + ", apoIK=" + apoIK + ", pic=" + pic + "]";
        }

        /// <summary>
        /// Equality compares only jjmm, apoIK and pic, so two headers with different detail lists
        /// are still equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as RabattdatenDTO;
            return (other != null) && (this.jjmm == other.jjmm) && (this.apoIK == other.apoIK) && (this.pic == other.pic);
        }

        public override int GetHashCode()
        {
            int hashCode = -1888304029;
            hashCode = hashCode * -1521134295 + jjmm.GetHashCode();
            hashCode = hashCode * -1521134295 + apoIK.GetHashCode();
            hashCode = hashCode * -1521134295 + pic.GetHashCode();
            return hashCode;
        }
    }
}
