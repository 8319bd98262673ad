/*
 * Groups payment operations by apoIK into one ZahlungsResource per group and lets callers look up
 * a group or one payment, and replace a group's data. The constructor builds the groups once.
 * refreshDataForApoIK assigns a newly built list, so a list fetched earlier through the property
 * keeps the old groups. The lookups search the list held at call time.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    public class ZahlungsContainer
    {
        private List<ZahlungsResource> listOfZahlungsResourcen;

        public List<ZahlungsResource> ListOfZahlungsResourcen
        {
            get { return listOfZahlungsResourcen; }
            set { listOfZahlungsResourcen = value; }
        }

        public ZahlungsContainer(List<Zahlungsvorgang> listOfZahlungsvorgaenge)
        {
            listOfZahlungsResourcen = generateListOfZahlungsResourcenApothekenRein(listOfZahlungsvorgaenge);
        }

        /// <summary>
        /// Starts a new group each time apoIK differs from the previous item, so the input must be
        /// sorted or grouped by apoIK; IKs 3,3,8 give [3,3] and [8], while 3,8,3 give three groups.
        /// An empty input gives an empty result.
        /// </summary>
        private List<ZahlungsResource> generateListOfZahlungsResourcenApothekenRein(List<Zahlungsvorgang> listOfZahlungsvorgaenge)
        {
            List<ZahlungsResource> ret = new List<ZahlungsResource>();

            int currentIK = 0;
            List<Zahlungsvorgang> listOfZahlungsvorgaengeCurrentIK = null;
            foreach (Zahlungsvorgang zahlungsvorgang in listOfZahlungsvorgaenge)
            {
                if (zahlungsvorgang.apoIK != currentIK)
                {
                    // neue Apotheke -> die gefundene Liste Zahlungsvorgang objecte uebergeben
                    if (listOfZahlungsvorgaengeCurrentIK != null)
                    {
                        // Closes the finished group before the next apoIK starts; at the first
                        // item there is none yet.
                        ret.Add(new ZahlungsResource(listOfZahlungsvorgaengeCurrentIK));
                    }
                    listOfZahlungsvorgaengeCurrentIK = new List<Zahlungsvorgang>();
                    currentIK = zahlungsvorgang.apoIK;
                }
                listOfZahlungsvorgaengeCurrentIK.Add(zahlungsvorgang);
            }

            // letzte Aoptheke
            if (listOfZahlungsvorgaengeCurrentIK != null)
            {
                // Adds the last group, which no later change of apoIK closes; skipped only for
                // empty input.
                ret.Add(new ZahlungsResource(listOfZahlungsvorgaengeCurrentIK));
            }

            return ret;
        }

        /// <summary>
        /// First match wins and null means no group for this apoIK.
        /// </summary>
        public ZahlungsResource getZahlungsResourceForApoIK(int apoIK)
        {
            foreach (ZahlungsResource zahlungsResource in listOfZahlungsResourcen)
            {
                if (zahlungsResource.ApoIK == apoIK)
                {
                    return zahlungsResource;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps every other apoIK's group in its old order, drops this apoIK's groups and appends
        /// the rebuilt group at the end. A null or empty list removes the apoIK altogether.
        /// </summary>
        public void refreshDataForApoIK(List<Zahlungsvorgang> refreshedListOfZahlungsvorgaengeForApoIK, int apoIK)
        {
            List<ZahlungsResource> refreshedListOfZahlungsResourcen = new List<ZahlungsResource>();
            foreach (ZahlungsResource zahlungsResource in listOfZahlungsResourcen)
            {
                if (apoIK != zahlungsResource.ApoIK)
                {
                    refreshedListOfZahlungsResourcen.Add(zahlungsResource); // nur in die neue Liste uebernehmen, wenn es nicht die apoIK ist fuer die refreshed wird
                }
            }

            if (refreshedListOfZahlungsvorgaengeForApoIK != null && refreshedListOfZahlungsvorgaengeForApoIK.Count > 0)
            {
                ZahlungsResource refreshedZahlungsResource = new ZahlungsResource(refreshedListOfZahlungsvorgaengeForApoIK);
                refreshedListOfZahlungsResourcen.Add(refreshedZahlungsResource); // die aktualisierten Zahlungsvorgaenge der apoIK hinzufuegen
            }
            listOfZahlungsResourcen = refreshedListOfZahlungsResourcen;
        }

        /// <summary>
        /// The apoIK must have a group: otherwise getZahlungsResourceForApoIK returns null and the
        /// chained call throws NullReferenceException. The result for an unknown payment id is
        /// decided by ZahlungsResource.
        /// </summary>
        public Zahlungsvorgang getZahlungsvorgangForApoIKandAktuelleZahlungsId(int apoIK, int aktuelleZahlungsId)
        {
            return getZahlungsResourceForApoIK(apoIK).getZahlungsvorgangForId(aktuelleZahlungsId);
        }
    }
}
