/*
 * Holds one pharmacy's figures for one billing month: a name, an IK, a count and a sum. The sum is
 * stored as an integer and is turned into euro text when read. After construction, only the sum
 * can change.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.ApokorrekturPlus
{
    public class DetailData
    {
        string apothekenName;
        int apothekenIK;
        int jjjjmm;
        int anzahl;
        int summe;


        public DetailData(string apothekenName, int apothekenIK, int jjjjmm, int anzahl, int summe)
        {
            this.apothekenName = apothekenName;
            this.apothekenIK = apothekenIK;
            this.jjjjmm = jjjjmm;
            this.anzahl = anzahl;
            this.summe = summe;
        }

        #region getter
        public String ApothekenName
        {
            get { return apothekenName; }
        }
        public int ApothekenIK
        {
            get { return apothekenIK; }
        }
        public int JJJJMM
        {
            get { return jjjjmm; }
        }
        public int Anzahl
        {
            get { return anzahl; }
        }
        public int SummeAsInt
        {
            get { return summe; }
            set { summe = value; }
        }
        /// <summary>
        /// Treats summe as cents, so 1234 becomes 12.34. That value is formatted with the current
        /// culture's currency format, then " Euro" is appended. Zero skips the formatting and
        /// returns a fixed text.
        /// </summary>
        public String SummeAsEuro
        {
            get
            {
                if (summe == 0)
                {
                    return "0,00 Euro";
                }
                else
                    return string.Format("{0:c} Euro", Convert.ToDouble(summe) / 100);
            }

        }
        #endregion

        /// <summary>
        /// The month text comes from Tools, which receives the same jjjjmm value that was passed to
        /// the constructor.
        /// </summary>
        public string getAbrechungmonatAsText()
        {
            return Tools.getJahrPlusMonatAsTextForJJJJMM(jjjjmm);
        }
    }
}
