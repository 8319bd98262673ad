/*
 * Counts E-Rezepte per state for one apoIK and fills a table with one row per state and one count
 * column per month. ErmittleERezeptStatusArtOverviewData first builds the fixed list of state
 * rows. It then calls GetListOfStatusAnzahlFor for each month; that method builds a new
 * EManagerResource and asks it for one count per state. Each count is copied into the row with the
 * same ZustandText. The restricted view drops Abgerechnet and In Abrechnung from both the rows and
 * the monthly counts, so the two lists stay aligned by label.
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    /// <summary>
    /// Has no access modifier, so the class is internal to its assembly. Each instance pairs one
    /// state label with its count.
    /// </summary>
    class ZustandAnzahl
    {
        private string zustandText;
        private int anzahl;

        public ZustandAnzahl(string zustandText, int anzahl)
        {
            this.zustandText = zustandText;
            this.anzahl = anzahl;
        }

        public int Anzahl { get => anzahl; set => anzahl = value; }
        public string ZustandText { get => zustandText; set => zustandText = value; }

        /// <summary>
        /// Months are processed in list order, and the position decides the column: the first month
        /// writes Anzahl1, the sixth Anzahl6. A seventh or later month is still queried but matches
        /// no case, so its counts are dropped. Counts whose label has no row are skipped, and
        /// columns for months not given stay 0. Example: three months in the unrestricted view give
        /// eight rows with Anzahl1 to Anzahl3 filled and Anzahl4 to Anzahl6 at 0.
        /// </summary>
        public static List<ZustandAnzahlRezepteData> ErmittleERezeptStatusArtOverviewData(int apoIK, List<int> listOfLast6MonthsJJMMs, bool isRestrictedView)
        {
            List<ZustandAnzahlRezepteData> listOfZustandAnzahlRezepteData = GenerateListeDerRelevantenZustaende(apoIK, isRestrictedView);
            int listIndex = 0;
            foreach (int jjmm in listOfLast6MonthsJJMMs)
            {
                // Incremented before use, so the index is 1-based and lines up with Anzahl1 to
                // Anzahl6.
                listIndex++;
                List<ZustandAnzahl> listOfStatusAnzahlFor = ZustandAnzahl.GetListOfStatusAnzahlFor(apoIK, jjmm, isRestrictedView);
                foreach (ZustandAnzahl zustandAnzahl in listOfStatusAnzahlFor)
                {
                    ZustandAnzahlRezepteData dataForZustandStatus = GetZustandStatusDataForZustandStatus(zustandAnzahl.ZustandText, listOfZustandAnzahlRezepteData);
                    if (dataForZustandStatus != null)
                    {

                        switch (listIndex)
                        {
                            case  1:
                                dataForZustandStatus.Anzahl1 = zustandAnzahl.Anzahl;
                                break;
                            case 2:
                                dataForZustandStatus.Anzahl2 = zustandAnzahl.Anzahl;
                                break;
                            case 3:
                                dataForZustandStatus.Anzahl3 = zustandAnzahl.Anzahl;
                                break;
                            case 4:
                                dataForZustandStatus.Anzahl4 = zustandAnzahl.Anzahl;
                                break;
                            case 5:
                                dataForZustandStatus.Anzahl5 = zustandAnzahl.Anzahl;
                                break;
                            case 6:
                                dataForZustandStatus.Anzahl6 = zustandAnzahl.Anzahl;
                                break;
                        }

                    }
                }
            }

            return listOfZustandAnzahlRezepteData;
        }

        /// <summary>
        /// Linear search that returns the first row whose label equals the given text exactly
        /// (ordinal, case-sensitive), or null when none does. A row with a null ZustandText would
        /// throw here, but every row built below has one.
        /// </summary>
        private static ZustandAnzahlRezepteData GetZustandStatusDataForZustandStatus(string zustandText, List<ZustandAnzahlRezepteData> listOfZustandData)
        {
            foreach (ZustandAnzahlRezepteData zustandData in listOfZustandData)
            {
                if (zustandData.ZustandText.Equals(zustandText))
                {
                    return zustandData;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one empty row per state in a fixed display order, with RowIds 1 to 8. The
        /// restricted view leaves out RowIds 1 and 2, so its six rows run from 3 to 8 and each
        /// RowId names the same state in both views. The labels must match those in
        /// GetListOfStatusAnzahlFor character for character, or the counts are never placed.
        /// </summary>
        private static List<ZustandAnzahlRezepteData> GenerateListeDerRelevantenZustaende(int apoIK, bool isRestrictedView)
        {

            List<ZustandAnzahlRezepteData> listOfZustandAnzahlRezepteData = new List<ZustandAnzahlRezepteData>();

            if (isRestrictedView == false)
            {
                ZustandAnzahlRezepteData abgerechnetData = new ZustandAnzahlRezepteData();
                abgerechnetData.ZustandText = "Abgerechnet";
                abgerechnetData.ApoIK = apoIK;
                abgerechnetData.RowId = 1;
                listOfZustandAnzahlRezepteData.Add(abgerechnetData);

                ZustandAnzahlRezepteData inAbrechnungsAbgabedatenZustandData = new ZustandAnzahlRezepteData();
                inAbrechnungsAbgabedatenZustandData.ZustandText = "In Abrechnung";
                inAbrechnungsAbgabedatenZustandData.ApoIK = apoIK;
                inAbrechnungsAbgabedatenZustandData.RowId = 2;
                listOfZustandAnzahlRezepteData.Add(inAbrechnungsAbgabedatenZustandData);
            }

            ZustandAnzahlRezepteData hinweisZustandData = new ZustandAnzahlRezepteData();
            hinweisZustandData.ZustandText = "Hinweis";
            hinweisZustandData.ApoIK = apoIK;
            hinweisZustandData.RowId = 3;
            listOfZustandAnzahlRezepteData.Add(hinweisZustandData);

            ZustandAnzahlRezepteData verbesserbarZustandData = new ZustandAnzahlRezepteData();
            verbesserbarZustandData.ZustandText = "Verbesserbar";
            verbesserbarZustandData.ApoIK = apoIK;
            verbesserbarZustandData.RowId = 4;
            listOfZustandAnzahlRezepteData.Add(verbesserbarZustandData);

            ZustandAnzahlRezepteData nichtAbrechenbarZustandData = new ZustandAnzahlRezepteData();
            nichtAbrechenbarZustandData.ZustandText = "Nicht abrechenbar";
            nichtAbrechenbarZustandData.ApoIK = apoIK;
            nichtAbrechenbarZustandData.RowId = 5;
            listOfZustandAnzahlRezepteData.Add(nichtAbrechenbarZustandData);

            ZustandAnzahlRezepteData zurueckgewiesenZustandData = new ZustandAnzahlRezepteData();
            zurueckgewiesenZustandData.ZustandText = "Zurückgewiesen";
            zurueckgewiesenZustandData.ApoIK = apoIK;
            zurueckgewiesenZustandData.RowId = 6;
            listOfZustandAnzahlRezepteData.Add(zurueckgewiesenZustandData);

            ZustandAnzahlRezepteData stornierteRezepteZustandData = new ZustandAnzahlRezepteData();
            stornierteRezepteZustandData.ZustandText = "Storniert - zurückgeholt";
            stornierteRezepteZustandData.ApoIK = apoIK;
            stornierteRezepteZustandData.RowId = 7;
            listOfZustandAnzahlRezepteData.Add(stornierteRezepteZustandData);

            ZustandAnzahlRezepteData vorPruefungZustandRezepteData = new ZustandAnzahlRezepteData();
            vorPruefungZustandRezepteData.ZustandText = "Vor Prüfung";
            vorPruefungZustandRezepteData.ApoIK = apoIK;
            vorPruefungZustandRezepteData.RowId = 8;
            listOfZustandAnzahlRezepteData.Add(vorPruefungZustandRezepteData);
            return listOfZustandAnzahlRezepteData;
        }

        /// <summary>
        /// Returns one ZustandAnzahl per state, in the same order as the rows. Each count comes
        /// from the EManagerResource built for this apoIK and month, whose constructor receives an
        /// empty list of NichtVorhandenesERezeptDTO.
        /// </summary>
        public static List<ZustandAnzahl> GetListOfStatusAnzahlFor(int apoIK, int jjmm, bool isRestrictedView)
        {
            try
            {
                List<ZustandAnzahl> listOfZustandAnzahl = new List<ZustandAnzahl>();
                EManagerResource eManagerResource = new EManagerResource(apoIK, jjmm, new List<DTOs.NichtVorhandenesERezeptDTO>(), isRestrictedView);

                // In the restricted view the first two states are neither counted nor returned.
                if (!isRestrictedView)
                {
                    ZustandAnzahl inAbgerechnetE_RezepteZail = new ZustandAnzahl("Abgerechnet", eManagerResource.GetAnzahlRezeptFromDataTableAbgerechnetERezepte());
                    listOfZustandAnzahl.Add(inAbgerechnetE_RezepteZail);

                    ZustandAnzahl inAbrechnungE_RezepteZail = new ZustandAnzahl("In Abrechnung", eManagerResource.GetAnzahlRezeptFromDataTableInAbrechnungERezepte());
                    listOfZustandAnzahl.Add(inAbrechnungE_RezepteZail);
                }

                ZustandAnzahl hinweisE_RezepteZail = new ZustandAnzahl("Hinweis", eManagerResource.GetAnzahlRezeptFromDataTableHandlungOptionalHinweisERezepte());
                listOfZustandAnzahl.Add(hinweisE_RezepteZail);

                ZustandAnzahl verbesserbareRezepteZail = new ZustandAnzahl("Verbesserbar", eManagerResource.GetAnzahlRezeptFromDataTableHandlungOptionalVerbesserbarERezepte());
                listOfZustandAnzahl.Add(verbesserbareRezepteZail);

                ZustandAnzahl nichtAbrechenbareRezepteZail = new ZustandAnzahl("Nicht abrechenbar", eManagerResource.GetAnzahlRezeptFromDataTableNichtAbrechenbarERezepte());
                listOfZustandAnzahl.Add(nichtAbrechenbareRezepteZail);

                ZustandAnzahl zurueckgewieseneRezepteZail = new ZustandAnzahl("Zurückgewiesen", eManagerResource.GetAnzahlRezeptFromDataTableZurueckgewiesenERezepte());
                listOfZustandAnzahl.Add(zurueckgewieseneRezepteZail);

                ZustandAnzahl stornierteRezepteZail = new ZustandAnzahl("Storniert - zurückgeholt", eManagerResource.GetAnzahlRezeptFromDataTableStorniertERezepte());
                listOfZustandAnzahl.Add(stornierteRezepteZail);

                ZustandAnzahl vorPruefungZail = new ZustandAnzahl("Vor Prüfung", eManagerResource.GetAnzahlRezeptFromDataTableVorPruefungERezepte());
                listOfZustandAnzahl.Add(vorPruefungZail);

                return listOfZustandAnzahl;
            }
            catch (Exception ex)
            {
                // Any failure, including one in the EManagerResource constructor, is logged and
                // rethrown, which aborts the whole overview for all months.
                Log.getInstance().error("StatusArtAnzahl", "Exception bei Methode: GetListOfStatusArtAnzahlFor()", ex);
                throw;
            }
        }

    }
}
