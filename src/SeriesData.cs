using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Diese Klasse ist für die Daten der einzelnen Serien (z.B. Säulendaten) gedacht
    /// </summary>
    public class SeriesData
    {
        private string seriesName;
        private bool isApothekenGruppe;
        private bool isHauptApotheke;
        private bool isFilialApotheke;
        private bool isBenchmark;
        private bool isKategorisierung;
        private bool isReihenfolgeUmgekehrt;
        /// <summary>
        /// Die Liste enthält die Daten der einzelnen Datenpunkte in einer Serie
        /// </summary>
        private Dictionary<string, double> pointsDIC = new Dictionary<string, double>();

        /// <summary>
        /// Starts with an empty point dictionary that is filled through addPoint.
        /// </summary>
        public SeriesData(string seriesName, bool isApothekenGruppe, bool isHauptApotheke, bool isFilialApotheke, bool isBenchmark, bool isKategorisierung)
        {
            this.seriesName = seriesName;
            this.isApothekenGruppe = isApothekenGruppe;
            this.isHauptApotheke = isHauptApotheke;
            this.isFilialApotheke = isFilialApotheke;
            this.isBenchmark = isBenchmark;
            this.isKategorisierung = isKategorisierung;
        }

        public bool IsApothekenGruppe
        {
            get { return isApothekenGruppe; }
        }

        public bool IsHauptApotheke
        {
            get { return isHauptApotheke; }
        }

        public bool IsFilialApotheke
        {
            get { return isFilialApotheke; }
        }

        public bool IsBenchmark
        {
            get { return isBenchmark; }
        }

        public bool IsKategorisierung
        {
            get { return isKategorisierung; }
        }

        /// <summary>
        /// Keeps the caller's dictionary by reference and leaves every flag false.
        /// </summary>
        public SeriesData(string seriesName, Dictionary<string, double> pointsDIC)
        {
            this.seriesName = seriesName;
            this.pointsDIC = pointsDIC;
        }

        public string SeriesName
        {
            get { return seriesName; }
        }

        public Dictionary<string, double> PointsDIC
        {
            get
            {
                // The first read reverses the point order and sets isReihenfolgeUmgekehrt. From
                // then on addPoint throws. Count does not trigger the reversal.
                if (!isReihenfolgeUmgekehrt)
                {
                    doReihenfolgeUmkehren();
                }
                return pointsDIC;
            }
        }

        /// <summary>
        /// Gibt die Anzahl der in dieser Serie enthaltenen Datenpunkte zurück
        /// </summary>
        public int Count
        {
            get { return pointsDIC.Count; }
        }

        /// <summary>
        /// Fügt einen Datenpunkt der internen Liste hinzu.
        /// 
        /// Die Reihenfolge der Datenpunkte muss für die Benchmark-Auswertung umgekehrt werden,
        /// deshalb ist die Reihenfolge der Datenpunkte nur vor der Erstbelegung der internen Liste veränderbar!!!
        /// </summary>
        /// <param name="xAchsenBezeichnung">X-Achsen-Wert</param>
        /// <param name="yAchsenWert">Y-Achsen-Wert</param>
        public void addPoint(string xAchsenBezeichnung, double yAchsenWert)
        {
            // Points can only be added while the original order is still in place.
            if (isReihenfolgeUmgekehrt)
            {
                throw new Exception("Die Reihenfolge der Datenpunkte wurde bereits umgekehrt, es können keine weiteren Datenpunkte hinzugefügt werden!!!");
            }
            // Dictionary.Add throws ArgumentException on a duplicate x-axis label.
            pointsDIC.Add(xAchsenBezeichnung, yAchsenWert);
        }

        /// <summary>
        /// Dreht die Reihenfolge der internen dataPointList um
        /// </summary>
        public void doReihenfolgeUmkehren()
        {
            // Relies on the dictionary enumerating in insertion order; points A, B, C are rebuilt
            // as C, B, A. This method does not check the flag itself, so calling it directly
            // reverses the order again.
            int anzahlDatenpunkte = pointsDIC.Count;
            string[] keyArray = new string[anzahlDatenpunkte];
            double[] valueArray = new double[anzahlDatenpunkte];

            int i = 0;
            //Datenpunkte in Arrays kopieren
            foreach (KeyValuePair<string, double> entry in pointsDIC)
            {
                keyArray[i] = entry.Key;
                valueArray[i] = entry.Value;
                i++;
            }

            //Quell-OrderList leeren
            pointsDIC.Clear();
            for (int j = anzahlDatenpunkte - 1; j >= 0; j--)
            {
                pointsDIC.Add(keyArray[j], valueArray[j]);
            }//for j=end...
            this.isReihenfolgeUmgekehrt = true;
        }
    }//end class
}//end namespace
