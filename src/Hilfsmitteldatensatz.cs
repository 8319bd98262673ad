using System;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// steht für den Datensatz im Hilfmittel Datenbestad.
    /// Hilfsmittel bilden immer ein Bündel, die mit derselben HiMiNr einhergehen.
    /// Ein Bündel ist ein Hauptartikel, das Informationen enthält und mehrere Nebenartikel, 
    /// die Informationen entsprechend dem Hauptitem enthalten.
    /// Alle Artikel eines Hauptartikels sind als Bündel zu betrachten. 
    /// Wird ein Artikel als Bündel abgerechnet, so sind immer alle Artikel des nachstehenden 
    /// Hauptartikels (Lfd-Nr= 0) abzurechnen, da ohne diese Ergänzungsartikel keine adäquate 
    /// Versorgung/technische Lösung möglich ist/tlw. nicht dokumentiert ist.
    /// </summary>
    public class Hilfsmitteldatensatz
    {

        private string himiNr;
        /// <summary>
        /// Hilfsmittelnummer 55XXXXXXXX (ohne Hyphen)
        /// </summary>
        public string HimiNr
        {
            get { return himiNr; }
        }

        private int lfdNr;
        /// <summary>
        /// 0 - Hauptartikel
        /// 1-99 - Ergänzungsartikel
        /// </summary>
        public int LfdNr
        {
            get { return lfdNr; }
        }

        private string art;

        public string Art
        {
            get { return art; }
        }

        private string hersteller;

        public string Hersteller
        {
            get { return hersteller; }
        }

        private string artkelName; 

        public string ArtkelName
        {
            get { return artkelName; }
        }
        
        /// <summary>
        /// Values are stored exactly as passed, with no checks. There are no setters, so a record
        /// does not change after construction. This is what lets it be shared from the cache.
        /// </summary>
        public Hilfsmitteldatensatz(string himiNr, int lfdNr, string art, string hersteller, string artkelName)
        {
            this.himiNr = himiNr;
            this.lfdNr = lfdNr;
            this.art = art;
            this.hersteller = hersteller;
            this.artkelName = artkelName;
        }

        public Int64 HimiNrAsLong()
        {
            // Leading zeros are lost. For example, "0000000123" gives 123, which the "D10" keys
            // turn back into the same string. A HimiNr containing non-digits makes Convert throw a
            // FormatException.
            return Convert.ToInt64(himiNr);
        }
    }
}
