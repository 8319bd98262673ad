/*
 * Holds a prescription's gross amount and co-payment in euros together with its plausibility
 * category, and sorts the category into red, yellow, green or done.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	public class Rezeptwert {

        private double gesamtBrutto;
        private double zuzahlung;

        /// <summary>
        /// The gross total cannot change after construction; only Zuzahlung has a setter.
        /// </summary>
        private short plausiKategorieId;

        public double GesamtBrutto {
            get {
                return this.gesamtBrutto;
            }
        }

        public double Zuzahlung {
            get {
                return this.zuzahlung;
            }

            set {
                this.zuzahlung = value;
            }
        }

        public Rezeptwert(double gesamtBrutto, double zuzahlung, short plausiKategorieId) {
            this.gesamtBrutto = gesamtBrutto;
            this.zuzahlung = zuzahlung;
            this.plausiKategorieId = plausiKategorieId;
        }

        /// <summary>
        /// Rounds to whole cents with Math.Round's default to-even rule, e.g. 0.125 euro gives 12
        /// cents while 0.375 gives 38.
        /// </summary>
        public int getGesamtBruttoAsInCent() {
            return (int)Math.Round(this.gesamtBrutto * 100);
        }

        public int getZuzahlungAsInCent() {
            return (int)Math.Round(this.zuzahlung * 100);
        }

        /// <summary>
        /// Only NOCTU_ROT counts as not billable, although isRot also reports it as red.
        /// </summary>
        public Boolean isNotAbrechnungsfaehig() {
            return plausiKategorieId == (short)COKategorienErg.NOCTU_ROT;
        }

        public Boolean isRot() {
            return plausiKategorieId == (short)COKategorienErg.NOCTU_ROT ||
                plausiKategorieId == (short)COKategorienErg.APODATEN_ROT ||
                plausiKategorieId == (short)COKategorienErg.ROT;
        }

        public Boolean isGelb() {
            return plausiKategorieId == (short)COKategorienErg.ROEKONTROLLE;
        }

        /// <summary>
        /// NOKATEGORIE is treated as green, and a category outside all of these sets makes all four
        /// colour checks return false.
        /// </summary>
        public Boolean isGruen() {
            return plausiKategorieId == (short)COKategorienErg.GRUEN ||
                plausiKategorieId == (short)COKategorienErg.NOKATEGORIE;
        }

        public Boolean isErledigt() {
            return plausiKategorieId == (short)COKategorienErg.ERLEDIGT;
        }
    }
}
