/*
 * Holds one row of per-state counts for an apoIK: a RowId, the state label, twelve count slots and
 * a list field for the months they belong to. Every member is a plain get/set over a private field
 * with no checks. Unset counts therefore read 0, and the month list reads null until it is
 * assigned.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    public class ZustandAnzahlRezepteData
    {
        private List<int> listOfLast12MonthsJJMMs;
        int rowId;
        int apoIK;
        string zustandText;
        /// <summary>
        /// ZustandAnzahl.ErmittleERezeptStatusArtOverviewData fills only Anzahl1 to Anzahl6, one
        /// per month in the order the months were passed. Anzahl7 to Anzahl12 and the month list
        /// are not set there.
        /// </summary>
        int anzahl1;
        int anzahl2;
        int anzahl3;
        int anzahl4;
        int anzahl5;
        int anzahl6;
        int anzahl7;
        int anzahl8;
        int anzahl9;
        int anzahl10;
        int anzahl11;
        int anzahl12;

        public ZustandAnzahlRezepteData()
        {
        }

        public int RowId { get => rowId; set => rowId = value; }
        public int ApoIK { get => apoIK; set => apoIK = value; }
        public string ZustandText { get => zustandText; set => zustandText = value; }
        public int Anzahl1 { get => anzahl1; set => anzahl1 = value; }
        public int Anzahl2 { get => anzahl2; set => anzahl2 = value; }
        public int Anzahl3 { get => anzahl3; set => anzahl3 = value; }
        public int Anzahl4 { get => anzahl4; set => anzahl4 = value; }
        public int Anzahl5 { get => anzahl5; set => anzahl5 = value; }
        public int Anzahl6 { get => anzahl6; set => anzahl6 = value; }
        public int Anzahl7 { get => anzahl7; set => anzahl7 = value; }
        public int Anzahl8 { get => anzahl8; set => anzahl8 = value; }
        public int Anzahl9 { get => anzahl9; set => anzahl9 = value; }
        public int Anzahl10 { get => anzahl10; set => anzahl10 = value; }
        public int Anzahl11 { get => anzahl11; set => anzahl11 = value; }
        public int Anzahl12 { get => anzahl12; set => anzahl12 = value; }
        public List<int> ListOfLast12MonthsJJMMs { get => listOfLast12MonthsJJMMs; set => listOfLast12MonthsJJMMs = value; }
    }
}
