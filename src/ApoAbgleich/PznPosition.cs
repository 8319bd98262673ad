/*
 * Describes one PZN found for a position, with an int match quality and whether it is a product
 * dispensing; equality and hashing use the PZN alone, so entries differing only in quality
 * collapse in sets.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	public class PznPosition {

        public long pzn { get; set; }
        public int qualitaet { get; set; }
        public bool isProduktabgabe { get; set; }

        public override bool Equals(Object obj) {
            PznPosition pznPos = obj as PznPosition;
            if (pznPos == null) return false;

            return this.pzn == pznPos.pzn;
        }

        public override int GetHashCode() {
            return -685807061 + this.pzn.GetHashCode();
        }

        public override String ToString() {
            return "PznPosition [pzn=" + this.pzn + ", qualitaet=" + this.qualitaet + ", isProduktabgabe=" + this.isProduktabgabe + "]";
        }

    }
}
