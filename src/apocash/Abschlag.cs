/*
 * Holds one advance payment as an id, an amount in cents and a date string, and converts them for
 * display: the date string is parsed through Tools into a DateTime with the time part dropped, and
 * the cent amount is divided by 100 into euros.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    public class Abschlag
    {
        private int id;
        private long abschlagInCent;
        private string abschlagsDatum;

        public Abschlag(int id, long abschlagInCent, string abschlagsDatum)
        {
            Id = id;
            AbschlagInCent = abschlagInCent;
            AbschlagsDatum = abschlagsDatum;
        }
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public long AbschlagInCent
        {
            get { return abschlagInCent; }
            set { abschlagInCent = value; }
        }
        public string AbschlagsDatum
        {
            get { return abschlagsDatum; }
            set { abschlagsDatum = value; }
        }

        /// <summary>
        /// Parses only on call, so a malformed date string is noticed here and not in the
        /// constructor.
        /// </summary>
        public DateTime getAbschlagsdatum()
        {
            return Tools.getDateTimeForDDpMMpJJJJ(abschlagsDatum).Date;
        }

        public double getAbschlagsbetragInEuro()
        {
            // The zero branch gives the same result the division would; 12345 cents gives 123.45.
            if (abschlagInCent == 0)
            {
                return 0;
            }
            return ((double)abschlagInCent) / 100;
        }
    }
}
