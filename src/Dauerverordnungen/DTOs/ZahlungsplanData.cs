/*
 * Carries one payment-plan entry: its original-prescription month and the month it now belongs to,
 * amounts in cents, a delivery date and GUI change flags. The month tests compare monat with
 * abJJMM and with monatOriginalRezept, and ZahlungsplanDataHelper uses IsOriginalBeleg to choose
 * among entries. For XML the delivery date travels as text through LieferdatumAsString, not as the
 * DateTime.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Dauerverordnungen.DTOs
{
    /// <summary>
    /// This class acts as a Value Object for the data fields of Table <see cref="Zahlungsplan"/>.
    /// </summary>
    public class ZahlungsplanData
    {
        public int id { get; set; }
        public int apoIK { get; set; }
        public string kommentar { get; set; }
        public int typ { get; set; }
        public int sniMonatOriginalRezept { get; set; }
        public int monatOriginalRezept { get; set; }
        public int picOriginalRezept { get; set; }
        public int faktorOriginalRezept { get; set; }

        public int sniMonat { get; set; }
        public int monat { get; set; }
        public string aktion { get; set; }
        public int sniPseudoAbr { get; set; }
        public int pseudoAbr { get; set; }
        public int pseudoPIC { get; set; }
        public int zuzahlungInCent { get; set; }
        public int gesamtBruttoInCent { get; set; }
        /// <summary>
        /// Kept out of XML; the string property below carries its value instead.
        /// </summary>
        [XmlIgnore]
        public DateTime lieferdatum { get; set; }
        [XmlElement("lieferdatum")]
        public string LieferdatumAsString
        {
            get
            {
                // Writes only the date part as a four-digit year, month and day joined by hyphens,
                // so any time of day is lost in XML.
                return lieferdatum.ToString("yyyy-MM-dd");
            }

            set
            {
                // DateTime.Parse uses the current culture and throws FormatException on unreadable
                // text and ArgumentNullException on null.
                lieferdatum = DateTime.Parse(value);
            }
        }
        public int abJJMM { get; set; }

        /// <summary>
        /// A public field, not a property, yet XmlSerializer still writes it because it serializes
        /// public fields too.
        /// </summary>
        public byte mandantbereichEinstellig; // wird zur Berechnung der relativen Rezeptnr benötigt

        // fields used only in GUI, not in DB
        public bool isChangedLieferdatum { get; set; }
        public bool isChangedZuzahlungFrei { get; set; }
        public bool isChangedZuzahlungPflichtig { get; set; }
        public bool isChangedAktion { get; set; }
        public string aktionChangedTo { get; set; }

        public ZahlungsplanData()
        {
        }

        public ZahlungsplanData Clone()
        {
            // The copied members are value types or strings, so the clone shares no mutable state
            // with the source.
            return new ZahlungsplanData
            {
                id = id,
                apoIK = apoIK,
                kommentar = kommentar,
                typ = typ,
                sniMonatOriginalRezept = sniMonatOriginalRezept,
                monatOriginalRezept = monatOriginalRezept,
                picOriginalRezept = picOriginalRezept,
                faktorOriginalRezept = faktorOriginalRezept,
                sniMonat = sniMonat,
                monat = monat,
                aktion = aktion,
                sniPseudoAbr = sniPseudoAbr,
                pseudoAbr = pseudoAbr,
                pseudoPIC = pseudoPIC,
                zuzahlungInCent = zuzahlungInCent,
                gesamtBruttoInCent = gesamtBruttoInCent,
                lieferdatum = lieferdatum,
                abJJMM = abJJMM,
                isChangedLieferdatum = isChangedLieferdatum,
                isChangedZuzahlungFrei = isChangedZuzahlungFrei,
                isChangedZuzahlungPflichtig = isChangedZuzahlungPflichtig,
                isChangedAktion = isChangedAktion,
                aktionChangedTo = aktionChangedTo
            };
        }

        public override string ToString()
        {
            return "ZahlungsplanData [id=" + this.id + ", apoIK=" + this.apoIK + ", kommentar=" + this.kommentar + ", typ=" + this.typ + ", sniMonatOriginalRezept=" + this.sniMonatOriginalRezept + ", monatOriginalRezept=" + this.monatOriginalRezept + ", picOriginalRezept=" + this.picOriginalRezept + ", faktorOriginalRezept=" + this.faktorOriginalRezept + ", sniMonat=" + this.sniMonat + ", monat=" + this.monat + ", aktion=" + this.aktion + ", sniPseudoAbr=" + this.sniPseudoAbr + ", pseudoAbr=" + this.pseudoAbr + ", pseudoPIC=" + this.pseudoPIC + ", zuzahlungInCent=" + this.zuzahlungInCent + ", gesamtBruttoInCent=" + this.gesamtBruttoInCent + ", lieferdatum=" + this.lieferdatum + ", abJJMM=" + this.abJJMM + ", isChangedZuzahlungFrei=" + this.isChangedZuzahlungFrei + ", isChangedZuzahlungPflichtig=" + this.isChangedZuzahlungPflichtig + ", isChangedAktion=" + this.isChangedAktion + ", aktionChangedTo=" + this.aktionChangedTo + ", mandantbereichEinstellig=" + this.mandantbereichEinstellig + "]";
        }

        public string ToStringShortInfos()
        {
            return "ZahlungsplanData id=" + this.id + ", apoIK=" + this.apoIK + ", monatOriginalRezept=" + this.monatOriginalRezept + ", picOriginalRezept=" + this.picOriginalRezept + ", monat=" + this.monat + ", aktion=" + this.aktion + ", pseudoAbr=" + this.pseudoAbr + ", pseudoPIC=" + this.pseudoPIC + ", lieferdatum=" + this.lieferdatum + ", abJJMM=" + this.abJJMM + ", lieferdatum=" + this.lieferdatum + ", isChangedLieferdatum=" + this.isChangedLieferdatum + ", isChangedZuzahlungFrei=" + this.isChangedZuzahlungFrei + ", isChangedZuzahlungPflichtig=" + this.isChangedZuzahlungPflichtig + ", isChangedAktion=" + this.isChangedAktion + ", aktionChangedTo=" + this.aktionChangedTo;
        }

        /// <summary>
        /// Turns a four-digit monat into six digits by adding 200000, e.g. 2403 + 200000 = 202403;
        /// a zero month returns 0 and does not become 200000.
        /// </summary>
        public int GetAbrechnungsmonatJJJJMM()
        {
            if (monat != 0)
            {
                return monat + 200000;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same expansion for the original month: 1812 gives 201812, and 0 stays 0.
        /// </summary>
        public int GetOriginalAbrechnungsmonatJJJJMM()
        {
            if (monatOriginalRezept != 0)
            {
                return monatOriginalRezept + 200000;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Plain integer comparison is correct only while monat and abJJMM use the same month
        /// format, so numeric order matches month order; e.g. monat 2402 with abJJMM 2403 counts as
        /// past.
        /// </summary>
        public bool IsBelegWurdeBereitsAbgerechnetBzwNichtMehrRelevant()
        {
            return monat < abJJMM;
        }

        public bool IsBelegDesAktuellenAbrechnungsmonats()
        {
            return monat == abJJMM;
        }

        /// <summary>
        /// True while the entry still sits in the month of its original prescription;
        /// ZahlungsplanDataHelper selects on this.
        /// </summary>
        public bool IsOriginalBeleg()
        {
            return monat == monatOriginalRezept;
        }

        public bool IsBelegEinesZukuenftigenAbrechnungsmonats()
        {
            return monat > abJJMM;
        }
    }
}
