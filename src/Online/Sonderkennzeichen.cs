/*
 * Holds a pzn, the two DateTimes gueltigkeitesDatum and ungueltigkeitsDatum, and two strings,
 * behind get/set properties over private fields. It has no XML attributes and no parameterless
 * constructor, so XmlSerializer cannot create it and every instance comes from the five-argument
 * constructor.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Model for Sonderkennzeichen
    /// </summary>
    public class Sonderkennzeichen
    {
        private Int64 pzn;
        private DateTime gueltigkeitesDatum;
        private DateTime ungueltigkeitsDatum;
        private String artikelbezeichnung;
        private String zusatzdatenErforderlich;

        /// <summary>
        /// Four values go through their properties and zusatzdatenErforderlich goes straight to its
        /// field; since the setters only assign, the result is the same. The two dates are accepted
        /// in any order.
        /// </summary>
        public Sonderkennzeichen(Int64 pzn, DateTime gueltigkeitesDatum, DateTime ungueltigkeitsDatum, String artikelbezeichnung, String zusatzdatenErforderlich)
        {
            this.Pzn = pzn;
            this.GueltigkeitesDatum = gueltigkeitesDatum;
            this.UngueltigkeitsDatum = ungueltigkeitsDatum;
            this.Artikelbezeichnung = artikelbezeichnung;
            this.zusatzdatenErforderlich = zusatzdatenErforderlich;
        }

        public Int64 Pzn
        {
            get { return pzn; }
            set { pzn = value; }
        }

        public DateTime GueltigkeitesDatum
        {
            get { return gueltigkeitesDatum; }
            set { gueltigkeitesDatum = value; }
        }

        public DateTime UngueltigkeitsDatum
        {
            get { return ungueltigkeitsDatum; }
            set { ungueltigkeitsDatum = value; }
        }

        public String Artikelbezeichnung
        {
            get { return artikelbezeichnung; }
            set { artikelbezeichnung = value; }
        }

        public String ZusatzdatenErforderlich
        {
            get { return zusatzdatenErforderlich; }
            set { zusatzdatenErforderlich = value; }
        }
    }
}
