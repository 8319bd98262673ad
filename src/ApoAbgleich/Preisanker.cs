/*
 * Carries the outcome of the price-anchor check for one dispensed position: the prescribed line,
 * the result text and whether the anchor was exceeded.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	public class Preisanker {
        public int abgabePosition { get; set; }
        public String arztverordnungszeile { get; set; }
        public String pruefergebnisAsText { get; set; }
        public bool isPreisankerUberschritten { get; set; }

        public Preisanker() {

        }

        public Preisanker(int abgabePosition, String arztverordnungszeile, String pruefergebnisAsText, bool isPreisankerUberschritten) {
            this.abgabePosition = abgabePosition;
            this.arztverordnungszeile = arztverordnungszeile;
            this.pruefergebnisAsText = pruefergebnisAsText;
            this.isPreisankerUberschritten = isPreisankerUberschritten;
        }

        public override String ToString() {
            return "Preisanker [abgabePosition=" + this.abgabePosition + ", arztverordnungszeile=" + this.arztverordnungszeile +
                ", pruefergebnisAsText=" + this.pruefergebnisAsText + ", isPreisankerUberschritten=" + this.isPreisankerUberschritten + "]";
        }

        /// <summary>
        /// Identity is the dispensing position alone, so two results for position 3 with different
        /// texts count as equal and a HashSet keeps only one of them.
        /// </summary>
        public override bool Equals(Object obj) {
            Preisanker preisanker1 = obj as Preisanker;
            if (preisanker1 == null) return false;

            return this.abgabePosition == preisanker1.abgabePosition;
        }

        /// <summary>
        /// Adds the position's hash to a fixed seed, matching Equals by depending on abgabePosition
        /// only.
        /// </summary>
        public override int GetHashCode() {
            return 362219164 + this.abgabePosition.GetHashCode();
        }

    }
}
