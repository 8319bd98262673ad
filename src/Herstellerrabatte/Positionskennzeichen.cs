/*
 * Defines four fixed Positionskennzeichen, each with a one-letter code and a display name, on the
 * EnumerationStringString base. HerstellerrabattResource filters its overview rows by comparing Kz
 * with HerstellerrabatteKumuliert.positionsKennzeichen.
 */
using De.BradeFen.CommonLib.Objects.Enums;


namespace De.BradeFen.CommonLib.Objects.Herstellerrabatte
{
    public class Positionskennzeichen : EnumerationStringString
    {
        /// <summary>
        /// The constructor is public, so instances beyond these four can be created.
        /// </summary>
        public Positionskennzeichen(string kz, string name) : base(kz, name)
        {
        }

        public static readonly Positionskennzeichen N_HERSTELLER_ZAHLT_AN_KASSE = new Positionskennzeichen("N", "Hersteller zahlt an Kasse");
        public static readonly Positionskennzeichen J_APOTHEKE_ZAHLT_AN_KASSE = new Positionskennzeichen("J", "Apotheke zahlt an Kasse");
        public static readonly Positionskennzeichen A_HERSTELLER_ZAHLT_AN_APOTHEKE = new Positionskennzeichen("A", "Hersteller zahlt an Apotheke");
        public static readonly Positionskennzeichen K_SELBSTABRECHNUNG = new Positionskennzeichen("K", "Selbstabrechnung");
    }
}
