/*
 * XML-serialisable named list of PZNs stored as one pipe-separated string. getPZNListe turns that
 * string into numbers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Hochpreis {
    [XmlRoot("HochpreisArzneiListe")]
    public class HochpreisArzneiListe {

        [XmlElement("listenName")]
        public String listenName;

        [XmlElement("pipeSepariertePZNs")]
        public String pipeSepariertePZNs;

        public HochpreisArzneiListe() {
        }

        public override string ToString() {
            return this.listenName;
        }

        /// <summary>
        /// Splits on '|' with no limit on the number of parts and keeps each part that
        /// Convert.ToInt64 accepts. Empty or non-numeric parts are skipped and duplicates are kept,
        /// for example "123||abc|456|123" gives 123, 456, 123. A null pipeSepariertePZNs throws
        /// NullReferenceException.
        /// </summary>
        public List<Int64> getPZNListe() {
            List<Int64> retVal = new List<Int64>();

            char[] delimiter = { '|' };
            String[] liste = this.pipeSepariertePZNs.Split(delimiter, Int32.MaxValue);

            foreach (String listeTeil in liste) {
                Int64 pzn = 0;
                try {
                    pzn = Convert.ToInt64(listeTeil);
                }
                catch {
                    continue;
                }

                retVal.Add(pzn);
            }

            return retVal;
        }

    }	    // class
}
