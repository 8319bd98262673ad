/*
 * Summarizes one prescription image for listing: its id, a short number derived from it, the gross
 * total in cents and a plausibility category.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	public class RezeptNr {

        private long imageId;
        private short nr;
        private double gesamtBruttoInCent;
        private byte plausiKategorie;
       
        public RezeptNr(long imageId, double gesamtBruttoInCent, byte plausiKategorie) {
            this.ImageId = imageId;
            // Keeps the last four decimal digits of the id, e.g. 123456789 gives 6789. The
            // remainder stays within ±9999, so the short cast cannot overflow, and later changes
            // to ImageId do not refresh Nr.
            this.Nr = (short)(imageId % 10000);
            this.GesamtBruttoInCent = gesamtBruttoInCent;
            this.PlausiKategorie = plausiKategorie;
        }

        public long ImageId {
            get {
                return imageId;
            }

            set {
                imageId = value;
            }
        }

        public short Nr {
            get {
                return nr;
            }

            set {
                nr = value;
            }
        }

        public double GesamtBruttoInCent {
            get {
                return gesamtBruttoInCent;
            }

            set {
                gesamtBruttoInCent = value;
            }
        }

        public byte PlausiKategorie {
            get {
                return plausiKategorie;
            }

            set {
                plausiKategorie = value;
            }
        }

        /// <summary>
        /// Converts cents to euros, e.g. 12345 gives 123.45.
        /// </summary>
        internal Double getGesamtBruttoAsEuro() {
            if (this.gesamtBruttoInCent == 0) return 0;
            return this.gesamtBruttoInCent / 100D;
        }

    }
}
