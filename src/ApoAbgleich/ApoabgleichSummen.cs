/*
 * Holds four mutable cent totals: gross, co-payment, the gross of recipes at or above the filter
 * limit, and the count of those recipes. GetSummen creates it with zeros, and each
 * AddApoabgleichSummen call adds one list's totals through the setters.
 */
namespace De.BradeFen.CommonLib.Objects.ApoAbgleich {
    public class ApoabgleichSummen {
        private int gesamtBrutto;
        private int gesamtZuzahlung;
        private int gesamt500;
        private int anzahl500;

        /// <summary>
        /// Initial totals pass through the property setters, so constructing with zeros gives an
        /// empty accumulator.
        /// </summary>
        public ApoabgleichSummen(int gesamtBrutto, int gesamtZuzahlung, int gesamt500, int anzahl500) {
            this.GesamtBrutto = gesamtBrutto;
            this.GesamtZuzahlung = gesamtZuzahlung;
            this.GesamtBrutto500er = gesamt500;
            this.Anzahl500er = anzahl500;
        }

        public int GesamtBrutto {
            get { return gesamtBrutto; }
            set { gesamtBrutto = value; }
        }

        public int GesamtZuzahlung {
            get { return gesamtZuzahlung; }
            set { gesamtZuzahlung = value; }
        }

        public int GesamtBrutto500er {
            get { return gesamt500; }
            set { gesamt500 = value; }
        }

        public int Anzahl500er {
            get { return anzahl500; }
            set { anzahl500 = value; }
        }

        public override string ToString() {
            return "ApoabgleichSummen: gesamtBrutto = " + gesamtBrutto + " - gesamtZuzahlung = " + gesamtZuzahlung + " - gesamt500 = " + gesamt500 + " - anzahl500 = " + anzahl500;
        }
    }
}
