/*
 * Groups fee-free advances by apoIK into one GebuehrenfreieAbschlagsResource per group, and lets
 * callers look up a group, replace it or test whether any group holds a fee-free amount. The
 * constructor builds the groups once from the given list. refreshDataForApoIK then assigns a newly
 * built list in which that apoIK's group is rebuilt, instead of editing the old list in place. The
 * lookup and test methods walk whatever list is held at that moment.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    public class GebuehrenfreierAbschlagsContainer
    {
        private List<GebuehrenfreieAbschlagsResource> listOfGebuehrenfreieAbschlagsResourcen;

        public List<GebuehrenfreieAbschlagsResource> ListOfGebuehrenfreieAbschlagsResourcen
        {
            get { return listOfGebuehrenfreieAbschlagsResourcen; }
            set { listOfGebuehrenfreieAbschlagsResourcen = value; }
        }

        public GebuehrenfreierAbschlagsContainer(List<GebuehrenfreierAbschlag> listOfGebuehrenfreierAbschlag)
        {
            listOfGebuehrenfreieAbschlagsResourcen = generateListOfGebuehrenfreierAbschlagsResourcenApothekenRein(listOfGebuehrenfreierAbschlag);
        }

        /// <summary>
        /// Groups runs of equal apoIK in input order: a new group starts each time apoIK differs
        /// from the previous item, so the input must already be sorted or grouped by apoIK.
        /// Unsorted IKs 5,5,7,5 give three groups, [5,5], [7] and [5]. An empty input gives an
        /// empty result.
        /// </summary>
        private List<GebuehrenfreieAbschlagsResource> generateListOfGebuehrenfreierAbschlagsResourcenApothekenRein(List<GebuehrenfreierAbschlag> listOfGebuehrenfreierAbschlag)
        {
            List<GebuehrenfreieAbschlagsResource> ret = new List<GebuehrenfreieAbschlagsResource>();

            int currentIK = 0;
            List<GebuehrenfreierAbschlag> listOfGebuehrenfreieAbschlagsCurrentIK = null;
            foreach (GebuehrenfreierAbschlag gebuehrenfreierAbschlag in listOfGebuehrenfreierAbschlag)
            {
                if (gebuehrenfreierAbschlag.apoIK != currentIK)
                {
                    // neue Apotheke -> die gefundene Liste GebuehrenfreierAbschlag objecte uebergeben
                    if (listOfGebuehrenfreieAbschlagsCurrentIK != null)
                    {
                        // Closes the previous group before a new one starts; at the first item the
                        // list is still null, so nothing is added.
                        ret.Add(new GebuehrenfreieAbschlagsResource(listOfGebuehrenfreieAbschlagsCurrentIK));
                    }
                    listOfGebuehrenfreieAbschlagsCurrentIK = new List<GebuehrenfreierAbschlag>();
                    currentIK = gebuehrenfreierAbschlag.apoIK;
                }
                listOfGebuehrenfreieAbschlagsCurrentIK.Add(gebuehrenfreierAbschlag);
            }

            // letzte Aoptheke
            if (listOfGebuehrenfreieAbschlagsCurrentIK != null)
            {
                // The last group is never followed by a change of apoIK, so it is added after the
                // loop; the list is null here only for empty input.
                ret.Add(new GebuehrenfreieAbschlagsResource(listOfGebuehrenfreieAbschlagsCurrentIK));
            }

            return ret;
        }

        /// <summary>
        /// Returns the first group with the given apoIK, or null when none matches; any later group
        /// of the same apoIK is not reached.
        /// </summary>
        public GebuehrenfreieAbschlagsResource getGebuehrenfreierAbschlagResourceForApoIK(int apoIK)
        {
            foreach (GebuehrenfreieAbschlagsResource gebuehrenfreieAbschlagsResource in listOfGebuehrenfreieAbschlagsResourcen)
            {
                if (gebuehrenfreieAbschlagsResource.ApoIK == apoIK)
                {
                    return gebuehrenfreieAbschlagsResource;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies every group of another apoIK in its old order, drops all groups of this apoIK,
        /// and appends one group built from the new list at the end. A null or empty list therefore
        /// removes the apoIK entirely, and a refreshed apoIK always moves to the last position.
        /// </summary>
        public void refreshDataForApoIK(List<GebuehrenfreierAbschlag> refreshedListOfGebuehrenfreierAbschlagForApoIK, int apoIK)
        {
            List<GebuehrenfreieAbschlagsResource> refreshedListOfGebuehrenfreieAbschlagsResource = new List<GebuehrenfreieAbschlagsResource>();
            foreach (GebuehrenfreieAbschlagsResource gebuehrenfreieAbschlagsResource in listOfGebuehrenfreieAbschlagsResourcen)
            {
                if (apoIK != gebuehrenfreieAbschlagsResource.ApoIK)
                {
                    refreshedListOfGebuehrenfreieAbschlagsResource.Add(gebuehrenfreieAbschlagsResource); // nur in die neue Liste uebernehmen, wenn es nicht die apoIK ist fuer die refreshed wird
                }
            }

            if (refreshedListOfGebuehrenfreierAbschlagForApoIK != null && refreshedListOfGebuehrenfreierAbschlagForApoIK.Count > 0)
            {
                GebuehrenfreieAbschlagsResource refreshedGebuehrenfreieAbschlagsResource = new GebuehrenfreieAbschlagsResource(refreshedListOfGebuehrenfreierAbschlagForApoIK);
                refreshedListOfGebuehrenfreieAbschlagsResource.Add(refreshedGebuehrenfreieAbschlagsResource); // die aktualisierten Zahlungsvorgaenge der apoIK hinzufuegen
            }
            listOfGebuehrenfreieAbschlagsResourcen = refreshedListOfGebuehrenfreieAbschlagsResource;
        }

        /// <summary>
        /// Goes through the property, which returns the same list; true at the first group whose
        /// GebuehrenfreierAbschlag is above zero, false when there are no groups.
        /// </summary>
        public bool hasGebuehrenfreieAbschlaege()
        {
            foreach (GebuehrenfreieAbschlagsResource gebuehrenfreieAbschlagsResource in ListOfGebuehrenfreieAbschlagsResourcen)
            {
                if (gebuehrenfreieAbschlagsResource.GebuehrenfreierAbschlag > 0M)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
