/*
 * A plain data holder for transfer status, made of two flags and two integer dates behind
 * pass-through properties.
 */
namespace De.BradeFen.CommonLib.Objects.Datenuebertragung
{
    public class Datenuebertragung
    {
        private bool isDateiVorliegendFuerVormonat;
        private bool isAbrechnungsdateiFuerApothekeVorliegend;
        private int jjmm;
        private int yyyymmdd;

        public Datenuebertragung()
        {
        }

        /// <summary>
        /// Sets Jjmm and IsDateiVorliegendFuerVormonat through their properties and yyyymmdd
        /// directly. IsAbrechnungsdateiFuerApothekeVorliegend is not a parameter, so it stays false
        /// until set.
        /// </summary>
        public Datenuebertragung(bool isDateiVorliegendFuerVormonat, int jjmm, int yyyymmdd)
        {
            IsDateiVorliegendFuerVormonat = isDateiVorliegendFuerVormonat;
            Jjmm = jjmm;
            this.yyyymmdd = yyyymmdd;          
        }

        public bool IsDateiVorliegendFuerVormonat
        {
            get { return isDateiVorliegendFuerVormonat; }
            set { isDateiVorliegendFuerVormonat = value; }
        }

        public bool IsAbrechnungsdateiFuerApothekeVorliegend
        {
            get { return isAbrechnungsdateiFuerApothekeVorliegend; }
            set { isAbrechnungsdateiFuerApothekeVorliegend = value; }
        }

        public int Jjmm
        {
            get { return jjmm; }
            set { jjmm = value; }
        }

        public int Yyyymmdd
        {
            get { return yyyymmdd; }
            set { yyyymmdd = value; }
        }
    }
}
