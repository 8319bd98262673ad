namespace De.BradeFen.CommonLib.Objects
{
    public class HashcodeChecker
    {
        /// <summary>
        /// One checker is created per instance and reused for every call.
        /// </summary>
        private PznPruefziffer pznPruefziffer = new PznPruefziffer();

        // Diese Methode prüft anhand von Prüfregeln der KBV
        // ob ein BMP --> VON der FF & AM-GZA erstelldt wurde oder NICHT!
        public bool isRezeptMitHashcode(
            long gesamtBrutto,
            long pzn1,
            long pzn2,
            long pzn3,
            int faktor2,
            int faktor3,
            int taxe1,
            int taxe2,
            int taxe3
        )
        {
            // soll mit Hasch-Code sein
            int rueckgabeWert = 0;

            // 0. Regel: PZN 1 muss immer gefüllt sein
            if (pzn1 == 0) rueckgabeWert++;
            // A position counts as empty only when PZN, factor and price are all zero; an empty
            // second or third position counts as a rule break.
            if (pzn2 == 0 && faktor2 == 0 && taxe2 == 0) rueckgabeWert++;
            if (pzn3 == 0 && faktor3 == 0 && taxe3 == 0) rueckgabeWert++;
            // 1. Regel: Prüfziffer-Check der Pzn
            if (!pznPruefziffer.hasPznGueltigPruefziffer(pzn1)) rueckgabeWert++;

            // 2. Regel: Taxierungen 1+2+3 sind identisch mit Gesamtsumme
            if ((taxe1 + taxe2 + taxe3) != gesamtBrutto) rueckgabeWert++;

            // Every rule adds one per break, so true only when no rule was broken.
            return rueckgabeWert == 0 ? true : false;
        }
    }
}
