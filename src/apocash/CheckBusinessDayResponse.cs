/*
 * Holds the result of a business-day check for one date together with the current date and time,
 * all as strings, and derives from them whether a same-day request comes too late. All three
 * values are set only by the constructor and have no setters.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    public class CheckBusinessDayResponse
    {
        private string checkDatumDDpMMpYYYY; // konkretes Datum welches geprueft wird
        private bool isBusinessDay;
        private string aktuellesDatumUhrzeitFromNavisionDDpMMpYYYYleerHHdMMdSS; // aktuelle Zeit. Wird benoetigt um zu pruefen ob bereits aktueller Tag und Uhrzeit > 11:00 Uhr

        public string CheckDatumDDpMMpYYYY
        {
            get { return checkDatumDDpMMpYYYY; }
        }
        public bool IsBusinessDay
        {
            get { return isBusinessDay; }
        }
        public string AktuellesDatumUhrzeitFromNavisionDDpMMpYYYYleerHHdMMdSS
        {
            get { return aktuellesDatumUhrzeitFromNavisionDDpMMpYYYYleerHHdMMdSS; }
        }

        public CheckBusinessDayResponse(bool isBusinessDay, string aktuellesDatumUhrzeitFromNavisionDDpMMpYYYYleerHHdMMdSS, string checkDatumDDpMMpYYYY)
        {
            this.isBusinessDay = isBusinessDay;
            this.aktuellesDatumUhrzeitFromNavisionDDpMMpYYYYleerHHdMMdSS = aktuellesDatumUhrzeitFromNavisionDDpMMpYYYYleerHHdMMdSS;
            this.checkDatumDDpMMpYYYY = checkDatumDDpMMpYYYY;
        }

        /// <summary>
        /// Compares the first 10 characters of the current timestamp, its DD.MM.YYYY part, with the
        /// checked date; only on the same day is the time parsed. Returns true from 11:01 on:
        /// 11:00:59 gives false because the minute is 0, 11:01 and 12:00 give true, and seconds are
        /// ignored. A timestamp shorter than 10 characters makes Substring throw.
        /// </summary>
        public bool isAbbruchWeilAktuellerTagUndUhrzeitNach11_00Uhr()
        {
            if (checkDatumDDpMMpYYYY.Equals(aktuellesDatumUhrzeitFromNavisionDDpMMpYYYYleerHHdMMdSS.Substring(0, 10)))
            {
                DateTime aktuelleDateTime = Tools.getDateTimeFromDDpMMpYYYYleerHHsMMsSS(aktuellesDatumUhrzeitFromNavisionDDpMMpYYYYleerHHdMMdSS);
                if (aktuelleDateTime.Hour > 11 || (aktuelleDateTime.Hour == 11 && aktuelleDateTime.Minute > 0))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pads hour and minute to two digits each, so 9:05 becomes 09:05.
        /// </summary>
        public string getAktuelleUhrtzeitAsHHdMM()
        {
            DateTime aktuelleDateTime = Tools.getDateTimeFromDDpMMpYYYYleerHHsMMsSS(aktuellesDatumUhrzeitFromNavisionDDpMMpYYYYleerHHdMMdSS);
            return aktuelleDateTime.Hour.ToString("00") + ":" + aktuelleDateTime.Minute.ToString("00");
        }
    }
}
