/*
 * Keeps a list of AkteDoc items in memory, where docIds below 10000 are assigned locally: add
 * replaces such an id with one higher than the largest id below 10000 already listed. Lookup and
 * removal match on docId, contains matches on sha224Hash, and the size and count helpers walk the
 * whole list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    public class AkteDocsView
    {

        public List<AkteDoc> ListOfAkteDocs { get { return listOfAkteDocs; } set { listOfAkteDocs = value; } }
        private List<AkteDoc> listOfAkteDocs = new List<AkteDoc>();


        public AkteDocsView()
        {

        }

        public void add(AkteDoc akteDoc)
        {
            // Only ids below 10000 are renumbered, and the passed object is changed in place. Ids
            // of 10000 and above are kept as given.
            if (akteDoc.docId < 10000)
            {
                akteDoc.docId = getVorlaeufigeDocId();
            }
            listOfAkteDocs.Add(akteDoc);
        }

        public AkteDoc getDocForId(long docId)
        {
            foreach (var akteDoc in listOfAkteDocs)
            {
                if (docId == akteDoc.docId)
                {
                    return akteDoc;
                }
            }
            return null;
        }

        public void remove(AkteDoc akteDoc)
        {
            AkteDoc akteDocForDelete = null;
            foreach (var doc in listOfAkteDocs)
            {
                if (doc.docId == akteDoc.docId)
                {
                    akteDocForDelete = doc;
                    break;
                }
            }
            if (akteDocForDelete != null)
            {
                listOfAkteDocs.Remove(akteDocForDelete);
            }
        }

        private long getVorlaeufigeDocId()
        {
            // The result is one more than the largest listed id below 10000, or 1 when there is
            // none. For example, ids 3, 7 and 12000 give 8, and a listed 9999 gives 10000.
            long vorlaeufigeDocId = 1;
            foreach (var akteDoc in listOfAkteDocs)
            {
                if ((akteDoc.docId < 10000) && vorlaeufigeDocId <= akteDoc.docId)
                {
                    vorlaeufigeDocId = akteDoc.docId + 1;
                }
            }
            return vorlaeufigeDocId;
        }

        /// <summary>
        /// Die Gesamtgröße aller AkteDocs in Bytes
        /// </summary>
        /// <returns></returns>
        public double getGesamtDataSizeInBytes()
        {
            double gesamtDataSizeInBytes = 0;
            foreach (var doc in listOfAkteDocs)
            {
                gesamtDataSizeInBytes += doc.dataSizeBytes;
            }
            return gesamtDataSizeInBytes;
        }

        public bool contains(AkteDoc akteDoc)
        {
            foreach (var inAkteDoc in listOfAkteDocs)
            {
                // Matches by sha224Hash, not by docId, so a document with another id but the same
                // hash counts as contained.
                if (inAkteDoc.sha224Hash.Equals(akteDoc.sha224Hash))
                {
                    return true;
                }
            }
            return false;
        }

        public int getAnzahlIdsKleiner10000()
        {
            int anzahl = 0;
            foreach (var doc in listOfAkteDocs)
            {
                if (doc.docId < 10000)
                {
                    anzahl++;
                }
            }
            return anzahl;
        }
    }
}
