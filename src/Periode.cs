// <date>2013-01-16</date>
// <summary>
// Eine Periode besteht im Prinzip nur aus den
// Eigenschaften JJJJMM.
// Hat die Periode einen Text (welcher NICHT Null sein darf),
// dann geht das JJJJMM
// wieder etwas hoch (bei String immer '999999').
// Erlaubt einen besseren Vergleich von Monaten.
// Als Beispiel: getAlleMonateNachJJJJMM
// </summary>

namespace De.BradeFen.CommonLib.Objects {

    /// <summary>
    /// Eine Periode besteht im Prinzip nur aus den
    /// Eigenschaften JJJJMM.
    /// Hat die Periode einen Text (welcher NICHT Null sein darf),
    /// dann geht das JJJJMM
    /// wieder etwas hoch (bei String immer '999999').
    /// Erlaubt einen besseren Vergleich von Monaten.
    /// Als Beispiel: getAlleMonateNachJJJJMM
    /// </summary>
    public class Periode {

        /// <summary>
        /// Die Periode in der Form JJJJMM
        /// </summary>
        private int jjjjmm;

        /// <summary>
        /// Der Text für den String
        /// </summary>
        private string text;

        /// <summary>
        /// Erzeugt eine neue Periode nach JJMM
        /// </summary>
        /// <param name="jjmm">Das Jahr und der Monat im Format JJMM</param>
        public Periode(short jjmm) {
            // Assumes the year is 2000 or later, e.g. 1207 becomes 201207.
            this.jjjjmm = jjmm + 200000;
        }

        /// <summary>
        /// Erzeugt eine neue Periode nach JJJJMM
        /// </summary>
        /// <param name="jjjjmm">Das Jahr und der Monat im Format JJJJMM</param>
        public Periode(int jjjjmm) {
            this.jjjjmm = jjjjmm;
        }

        /// <summary>
        /// Erzeugt eine Periode nach einem Text.
        /// Dabei wird das JJJJMM auf 999999 gesetzt.
        /// </summary>
        /// <param name="text">Der Text für die Periode</param>
        public Periode(string text) {
            // 999999 sorts after every real month, and Equals treats all text periods as the same.
            this.jjjjmm = 999999;
            this.text = text;
        }
        
        /// <summary>
        /// Liefert das Jahr der Peridoe
        /// z.B. bei 201207 wird 2012 zurückgegeben.
        /// </summary>
        public int getJJJJ() {
            // For a text period this gives 9999, and getMM gives 99.
            return jjjjmm / 100;
        }

        /// <summary>
        /// Liefert den Monat der Peridoe
        /// z.B. bei 201207 wird 07 zurückgegeben.
        /// </summary>
        public int getMM() {
            return jjjjmm % 100;
        }

        /// <summary>
        /// Liefert die Periode als JJJJMM
        /// </summary>
        public int JJJJMM {
            get { return jjjjmm; }
        }

        /// <summary>
        /// Liefert die Periode als JJMM
        /// </summary>
        public short JJMM {
            // For a text period this gives 799999, which does not fit in a short, so the result is
            // wrong.
            get { return (short) (jjjjmm - 200000); }
        }

        /// <summary>
        /// Ist ein Text gesetzt, so wird dieser geliefert,
        /// ansonsten als Format: Januar 2012
        /// </summary>
        public override string ToString() {
            if (text != null) {
                return text;
            }
            return Tools.getMonatJahrTextForJJJJMM(jjjjmm);
        }

        public bool hasText {
            get { return text != null; }
        }

        /// <summary>
        /// Only the month value is compared; the text is ignored.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null || this.GetType() != obj.GetType()) {
                return false;
            }
            return this.jjjjmm == ((Periode)obj).jjjjmm;
        }

        public override int GetHashCode() {
            return jjjjmm;
        }

        public int getFristDayOfMonthYYYYMMDD() {
            return JJJJMM * 100 + 1;

        }

        /// <summary>
        /// Wird in den DLL: FindApothekenUndSetzeDBTabelleSPEZEXKEIPI benutzt bei ApothekenJe_SPEZEXKEIPI_RA_ZEITRAUM Statements
        /// </summary>
        public int getLastDayOfMonthYYYYMMDD() {
            // Tries day 31, then 30, 29 and 28 until Tools accepts the date, e.g. 201302 gives
            // 20130228. Returns -1 if none of them is accepted, for example for a text period.
            try {
                int yyyymmdd = JJJJMM * 100 + 31;
                Tools.getDateTimeFromYYYYMMDD(yyyymmdd);
                return yyyymmdd;
            } catch {
                try {
                    int yyyymmdd = JJJJMM * 100 + 30;
                    Tools.getDateTimeFromYYYYMMDD(yyyymmdd);
                    return yyyymmdd;
                } catch {
                    try {
                        int yyyymmdd = JJJJMM * 100 + 29;
                        Tools.getDateTimeFromYYYYMMDD(yyyymmdd);
                        return yyyymmdd;
                    } catch {
                        try {
                            int yyyymmdd = JJJJMM * 100 + 28;
                            Tools.getDateTimeFromYYYYMMDD(yyyymmdd);
                            return yyyymmdd;
                        } catch {
                            return -1;
                        }
                    }
                }
            }
        }
    }
}
