using System;
using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Diese Klasse verarbeitet für einen Eintrag die Rezeptdaten aus der CSV-Datei der ZDL
    /// </summary>
    public class Rezeptdatensatz
    {
        /// <summary>
        /// Im Rezeptdatensatz enthaltene PIC
        /// </summary>
        private long pic;
        /// <summary>
        /// Im Rezeptdatensatz enthaltenes Abgabedatum im Format JJJJMMTT
        /// </summary>
        private int abgabedatum;
        /// <summary>
        /// Im Rezeptdatensatz enthaltenes Sprechstundenbedarf-Kennzeichen
        /// </summary>
        private bool isSprStB;
        /// <summary>
        /// Im Rezeptdatensatz enthaltene Gesamtzuzahlung (in Cent)
        /// </summary>
        private int gesamtZuzahlung;
        /// <summary>
        /// Im Rezeptdatensatz enthaltener Gesamtbruttobetrag (in Cent)
        /// </summary>
        private int gesamtBrutto;

        /// <summary>
        /// Gibt die im Rezeptdatensatz enthaltene PIC wieder!
        /// </summary>
        public long PIC
        {
            get { return pic; }
        }
        /// <summary>
        /// Gibt das im Rezeptdatensatz enthaltene Abgabedatum (JJJJMMTT) wieder!
        /// </summary>
        public int Abgabedatum
        {
            get { return abgabedatum; }
        }
        /// <summary>
        /// Gibt wieder, ob das Rezept ein Sprechstundenbedarf ist!
        /// </summary>
        public bool IsSprStB
        {
            get { return isSprStB; }
        }
        /// <summary>
        /// Gibt die im Rezeptdatensatz enthaltene Gesamtzuzahlung (in Cent) wieder!
        /// </summary>
        public int GesamtZuzahlung
        {
            get { return gesamtZuzahlung; }
        }
        /// <summary>
        /// Gibt den im Rezeptdatensatz enthaltenen Gesamtbruttobetrag (in Cent) wieder!
        /// </summary>
        public int GesamtBrutto
        {
            get { return gesamtBrutto; }
        }

        /// <summary>
        /// Spaltenanzahl je Datensatz in der CSV-Datei der ZDL, ohne bzw. mit E-Rezept-Id
        /// </summary>
        private const int SPALTEN_ANZAHL_OHNE_EREZEPT_ID = 44;
        private const int SPALTEN_ANZAHL_MIT_EREZEPT_ID = 45;
        /// <summary>
        /// Beschreibt das genutzte Trennzeichen in der CSV.Datei der ZDL
        /// </summary>
        private char[] trennzeichen = { ';' };
        /// <summary>
        /// Beschreibt den Indikator bzw. Text, der für TRUE in der CSV-Datei der ZDL hinterlegt ist!
        /// </summary>
        private const string TRUE = "1";

        /// <summary>
        /// Erstellt einen neuen Rezeptdatensatz aus der <paramref name="csvDataZeile"/> der Datenquelle
        /// und <i>parst</i> diese!
        /// </summary>
        /// <param name="csvDataZeile">Zeile aus der CSV-Datei der ZDL</param>
        public Rezeptdatensatz(string csvDataZeile)
        {
            // The line has the layout of the portal's prescription CSV (OnlineRezeptdatensatz)
            // without its leading month field: the month comes with the file, as for the
            // Positionsdaten. PIC is field 0, Abgabedatum 25, SprStB 29, Zuzahlung 34 and Brutto 35.
            string[] felder = csvDataZeile.Split(trennzeichen, Int32.MaxValue);

            if (felder.Length != SPALTEN_ANZAHL_OHNE_EREZEPT_ID && felder.Length != SPALTEN_ANZAHL_MIT_EREZEPT_ID)
            {
                throw new UngueltigeRezeptdatenDateiException("Ungültige Spaltenanzahl " + felder.Length.ToString() + " statt: " + SPALTEN_ANZAHL_OHNE_EREZEPT_ID.ToString() + " oder " + SPALTEN_ANZAHL_MIT_EREZEPT_ID.ToString() + " (mit E-Rezept-Id)");
            }
            this.pic = Convert.ToInt64(felder[0]);
            this.abgabedatum = Convert.ToInt32(felder[25]);
            // Only the exact text "1" counts as true.
            this.isSprStB = felder[29].Equals(TRUE);
            this.gesamtZuzahlung = Convert.ToInt32(felder[34]);
            this.gesamtBrutto = Convert.ToInt32(felder[35]);
        }
    }
}
