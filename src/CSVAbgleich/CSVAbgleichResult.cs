/*
 * Holds the settings and results of one comparison run for a pharmacy and a billing period. The
 * full constructor fixes the pharmacy IK, the two cent thresholds, the send-date range and the
 * period. The prescription list and the CSV drug lines are supplied later through setters. Derived
 * members give the period in short and flag forms and format the cent thresholds as currency text.
 * doErhalteneArzneiDatenDerDBHinzufuegen writes the stored CSV drug lines into the drug database.
 */
using System.Collections.Generic;
using De.BradeFen.CommonLib.Objects.ApoAbgleich;

namespace De.BradeFen.CommonLib.Objects.CSVAbgleich
{
    public class CSVAbgleichResult
    {
        private readonly int apothekenIK;
        private readonly int einzelTaxeInCent;
        private readonly int schwellwertDesGesamtBruttowertesInCent;
        private readonly string sendeDatumVon;
        private readonly string sendDatumBis;
        private readonly int jjjjmm;

        /// <summary>
        /// Stays null after either constructor until ListOfRezeptCore is set, and hasData
        /// dereferences it.
        /// </summary>
        private List<RezeptCore> listOfRezeptCore;
        private string[] arrayOfCSVArzneidaten;
        private List<FiveRxDiffData> listOfFiveRxDiffData;

        /// <summary>
        /// Leaves every number at 0, so Jjmm yields -200000 and isApoAbgleichVergleich returns true
        /// for an object built this way.
        /// </summary>
        public CSVAbgleichResult()
        {
        }

        public CSVAbgleichResult(int apothekenIK, int einzelTaxeInCent, int schwellwertDesGesamtBruttowertesInCent,
            string sendeDatumVon, string sendDatumBis, int jjjjmm, List<FiveRxDiffData> listOfFiveRxDiffData)
        {
            this.apothekenIK = apothekenIK;
            this.einzelTaxeInCent = einzelTaxeInCent;
            this.schwellwertDesGesamtBruttowertesInCent = schwellwertDesGesamtBruttowertesInCent;
            this.SendeDatumVon = sendeDatumVon;
            this.SendDatumBis = sendDatumBis;
            this.jjjjmm = jjjjmm;
            this.listOfFiveRxDiffData = listOfFiveRxDiffData;
        }

        public List<RezeptCore> ListOfRezeptCore
        {
            get => listOfRezeptCore;
            set => listOfRezeptCore = value;
        }

        public List<FiveRxDiffData> ListOfFiveRxDiffData
        {
            get => listOfFiveRxDiffData;
            set => listOfFiveRxDiffData = value;
        }

        public string[] ArrayOfCSVArzneidaten
        {
            get => arrayOfCSVArzneidaten;
            set => arrayOfCSVArzneidaten = value;
        }

        public int ApothekenIK => apothekenIK;

        public int EinzelTaxeInCent => einzelTaxeInCent;

        public int SchwellwertDesGesamtBruttowertesInCent => schwellwertDesGesamtBruttowertesInCent;

        public string SendeDatumVon { get; set; }

        public string SendDatumBis { get; set; }

        public int Jjjjmm => jjjjmm;

        /// <summary>
        /// Drops the century: 201703 - 200000 = 1703. Only periods from 200000 to 232767 fit a
        /// short without wrapping.
        /// </summary>
        public short Jjmm => (short)(jjjjmm - 200000);

        public bool hasData()
        {
            // ListOfRezeptCore must be set before this is called; an empty list gives false.
            return listOfRezeptCore.Count > 0;
        }

        public bool isApoAbgleichVergleich()
        {
            // True for periods before January 2017, such as 201612; 201701 and later give false.
            return jjjjmm < 201701;
        }

        /**
         * Bei einem späteren Neuordnen und Neuimport bereits erhaltener CSV-Dateien, muss die Datenbank unmittelbar
         * mit den erhaltenen Arzneimitteldaten aktualisiert werden.
         * 
         */
        public void doErhalteneArzneiDatenDerDBHinzufuegen()
        {
            // When no CSV drug lines were supplied, nothing is logged or written.
            if (arrayOfCSVArzneidaten != null && arrayOfCSVArzneidaten.Length >= 1)
            {
                Log.getInstance().info(this, "Verarbeite doVerarbeiteArzneiData() ...");
                // The database is initialised before the Arzneimitteldaten object is built and
                // inserted, and this order must be kept.
                Arzneimitteldaten.InitialisiereArzneimitteldatenbank();
                Arzneimitteldaten arzneimitteldaten = new Arzneimitteldaten(
                    System.Convert.ToInt32(Tools.getDateNowYYYYMM()),
                    System.Convert.ToInt32(Tools.getDateNowYYYYMMTT()),
                    arrayOfCSVArzneidaten);
                arzneimitteldaten.insertIntoDB();
            }
        }

        public string getEinzelTaxeInEuro()
        {
            // Zero gets a fixed literal instead of the culture-dependent currency format used
            // below.
            if (einzelTaxeInCent == 0)
            {
                return "0.00 Euro";
            }
            else
            {
                double einzelTaxeEnEuro = einzelTaxeInCent / 100.0;
                // "C" formats with the current culture's currency settings; for example, 1250
                // cents becomes 12.5 and is shown in that culture's currency notation.
                return einzelTaxeEnEuro.ToString("C");
            }
        }

        public string getGesamtBruttoSchwellwertInEuro()
        {
            if (schwellwertDesGesamtBruttowertesInCent == 0)
            {
                return "0.00 Euro";
            }
            else
            {
                // Unlike getEinzelTaxeInEuro, the conversion from cents is left to
                // Tools.getEuroFromCent.
                double gesamtBruttoShwellwertInEuro = Tools.getEuroFromCent(schwellwertDesGesamtBruttowertesInCent);
                return gesamtBruttoShwellwertInEuro.ToString("C");
            }
        }
    }
}
