/*
 * Holds one VermerkDerApotheke text together with BelegNummer, ZeilenNummer, JJMM, Pic and ApoIK.
 * The constructor sets every field once and only getters are exposed, so Equals and GetHashCode
 * work on values that do not change after construction.
 */
namespace De.BradeFen.CommonLib.Objects.Online.AnlageDerBerichtigungen
{
    public class ADBVermerkeDerApotheke
    {
        private short jjmm;
        private int pic;
        private int apoIK;
        private string belegNummer;
        private int zeilenNummer;
        private string vermerkDerApotheke;

        public short JJMM
        {
            get
            {
                return this.jjmm;
            }
        }

        public int Pic
        {
            get
            {
                return this.pic;
            }
        }

        public int ApoIK
        {
            get
            {
                return this.apoIK;
            }
        }

        public int ZeilenNummer
        {
            get
            {
                return this.zeilenNummer;
            }
        }

        public string BelegNummer
        {
            get
            {
                return this.belegNummer;
            }
        }

        public string VermerkDerApotheke
        {
            get
            {
                return this.vermerkDerApotheke;
            }
        }

        public ADBVermerkeDerApotheke(string belegNummer, int zeilenNummer, short jjmm, int pic, int apoIK, string vermerkDerApotheke)
        {
            this.belegNummer = belegNummer;
            this.zeilenNummer = zeilenNummer;
            this.jjmm = jjmm;
            this.pic = pic;
            this.apoIK = apoIK;
            this.vermerkDerApotheke = vermerkDerApotheke;
        }

        /// <summary>
        /// Two instances count as equal when JJMM, ZeilenNummer and BelegNummer match. Pic, ApoIK
        /// and the note text are ignored, so entries that differ only there collapse to one as set
        /// members or dictionary keys. The GetType check makes an instance of a derived type
        /// unequal to a base instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            ADBVermerkeDerApotheke other = obj as ADBVermerkeDerApotheke;
            if (other == null)
            {
                return false;
            }
            return this.jjmm == other.JJMM && this.zeilenNummer == other.zeilenNummer && this.belegNummer.Equals(other.belegNummer);
        }

        /// <summary>
        /// The hash is built from the same three fields Equals compares, so equal instances hash
        /// alike. The parts are joined without a separator: JJMM 2401, ZeilenNummer 13 and
        /// BelegNummer "A" give "240113A", the same string as JJMM 24011 with ZeilenNummer 3. Such
        /// keys share a hash, but Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.jjmm.ToString() + this.zeilenNummer.ToString() + this.belegNummer).GetHashCode();
        }
    }
}
