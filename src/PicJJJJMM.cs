namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Klasse um ein Kombiobjekt aus PIC und JJJJMM in ArrayLists verarbeiten zu können
    /// </summary>
    public class PicJJJJMM
    {
        private long pic;
        private int jjjjmm;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="pic">den PIC</param>
        /// <param name="jjjjmm">das Abgabedatum</param>
        public PicJJJJMM(long pic, int jjjjmm)
        {
            this.pic = pic;
            this.jjjjmm = jjjjmm;
        }

        /// <summary>
        /// Gibt PIC zurück
        /// </summary>
        public long Pic
        {
            get => pic;
        }

        /// <summary>
        /// Gibt das Abgabedatum zurück
        /// </summary>
        public int JJJJMM
        {
            get => jjjjmm;
        }

        /// <summary>
        /// Überschreiben der Equals-Methode um sicherzustellen, dass Objekte des gleichen Inhalts auch als gleich 
        /// angesehen werden --> ist zum Suchen nach Objekten in diversen (ListKollection,...) Collections notwendig
        /// </summary>
        /// <param name="obj">zum Vergleich</param>
        /// <returns>ob die Objekte gleich sind</returns>
        public override bool Equals(object obj)
        {
            // An exact type match is required, so an instance of a derived type never equals a
            // PicJJJJMM with the same values.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            PicJJJJMM t = obj as PicJJJJMM;
            if (t == null)
            {
                return false;
            }
            return jjjjmm == t.jjjjmm && pic == t.pic;
        }

        /// <summary>
        /// Vergleich mit einem PicJJJJMM
        /// </summary>
        /// <param name="that">wird verglichen</param>
        /// <returns>ob das übergebene Argument das gleiche ist</returns>
        public bool Equals(PicJJJJMM that)
        {
            if (that == null)
            {
                return false;
            }
            return jjjjmm == that.jjjjmm && pic == that.pic;
        }

        /// <summary>
        /// Überschreiben der ToString-Methode um eine sinnvolle Ausgabe zu erzeugen
        /// </summary>
        /// <returns>jjjjmm und pic aneinandergehängt</returns>
        public override string ToString()
        {
            // The two numbers are joined without a separator: jjjjmm 202305 and pic 42 give
            // "20230542". Different pairs can yield the same text.
            return jjjjmm.ToString() + pic.ToString();
        }

        public override int GetHashCode()
        {
            // Built from the same text as ToString, so equal objects hash alike. Pairs whose text
            // collides only share a hash; Equals still compares both fields.
            return (jjjjmm.ToString() + pic.ToString()).GetHashCode();
        }
    }
}
