/*
 * Loads one batch of CSV drug data: it logs the start, runs the static Arzneimitteldaten
 * initialisation, builds an Arzneimitteldaten from the two period numbers and the rows, inserts
 * it, and logs the end.
 */
using System;
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Objects;

namespace BradeFen.CommonLib.Objects
{
    public class ArzneidatenHelper
    {
        public void VerarbeiteCsvArzneiData(String[] arrayOfArzneidaten, Int32 jjjjmm, Int32 jjjjmmdd)
        {
            Log.getInstance().info("ArzneidatenHelper", "Verarbeite VerarbeiteCsvArzneiData() ...");
            Arzneimitteldaten.InitialisiereArzneimitteldatenbank();
            Arzneimitteldaten arzneiData = new Arzneimitteldaten(jjjjmm, jjjjmmdd, arrayOfArzneidaten);
            arzneiData.insertIntoDB();
            Log.getInstance().info("ArzneidatenHelper", "Verarbeitung VerarbeiteCsvArzneiData() abgeschlossen.");
        }
    }
}
