/*
 * Holds one text entry for a jjmm, pic and apoIK triple. Equals and GetHashCode use only jjmm and
 * pic, so hash sets and lookups through Equals treat entries with the same pair as the same entry.
 */
namespace De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer
{
    public class VermerkeDerApotheke
    {
        private short jjmm;
        private int pic;
        private int apoIK;
        private string vermerkDerApotheke;

        /// <summary>
        /// Has no setter, but setJjmm can still change the value behind it.
        /// </summary>
        public short JJMM
        {
            get
            {
                return jjmm;
            }
        }

        public int Pic
        {
            get
            {
                return pic;
            }
        }

        public int ApoIK
        {
            get
            {
                return apoIK;
            }
        }

        public VermerkeDerApotheke(short jjmm, int pic, int apoIK, string vermerkDerApotheke)
        {
            this.jjmm = jjmm;
            this.pic = pic;
            this.apoIK = apoIK;
            this.vermerkDerApotheke = vermerkDerApotheke;
        }

        public short getJjmm()
        {
            return jjmm;
        }

        public void setJjmm(short jjmm)
        {
            this.jjmm = jjmm;
        }

        public int getPic()
        {
            return pic;
        }

        public void setPic(int pic)
        {
            this.pic = pic;
        }

        public string getVermerkDerApotheke()
        {
            return vermerkDerApotheke;
        }

        public void setVermerkDerApotheke(string vermerkDerApotheke)
        {
            this.vermerkDerApotheke = vermerkDerApotheke;
        }

        /// <summary>
        /// apoIK and the text are ignored, so two entries with the same jjmm and pic but different
        /// apoIK compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }

            VermerkeDerApotheke p = obj as VermerkeDerApotheke;
            if ((object)p == null) {
                return false;
            }

            // Return true if the fields match:
            return (jjmm == p.JJMM) && (pic == p.Pic);
        }

        /// <summary>
        /// Joins both numbers as text before hashing, so equal objects always get equal hashes.
        /// Distinct pairs can collide: jjmm 2301 with pic 45 and jjmm 230 with pic 145 both hash
        /// "230145". Changing jjmm or pic while the object is in a hash set leaves it under its old
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (jjmm.ToString() + pic.ToString()).GetHashCode();
        }
    }
}
