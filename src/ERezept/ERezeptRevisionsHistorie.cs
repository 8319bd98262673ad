/*
 * Keeps a process-wide cache of revision histories keyed by E-Rezept ID behind one lazily created
 * instance. The dictionary is static, so all callers share its entries and ClearCache empties them
 * for everyone.
 */
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using System.Collections.Concurrent;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    /*
     * Singleton mit Hashmap von der Revision-History von einem EREZEPT
     */

    public class ERezeptRevisionsHistorie
    {
        private static ERezeptRevisionsHistorie instance = null;

        private static readonly object lockObj = new object();

        private static ConcurrentDictionary<string, RevisionsHistorie> dicOfRevHsitorie = new ConcurrentDictionary<string, RevisionsHistorie>();

        private ERezeptRevisionsHistorie()
        {
            // Konstruktor ist privat, darf nicht von außen instantiiert werden
        }

        public static ERezeptRevisionsHistorie Instance()
        {
            if (instance == null)
            {
                lock (lockObj)
                {
                    // Checked again inside the lock so threads that passed the first check
                    // together create only one instance.
                    if (instance == null)
                    {
                        instance = new ERezeptRevisionsHistorie();
                    }
                }
            }
            return instance;
        }


        public void ClearCache()
        {
            dicOfRevHsitorie.Clear();
        }


        public void Add(RevisionsHistorie revisionsHistorie)
        {
            // TryAdd keeps the first entry for an ID; a later history with the same eRezeptId is
            // dropped, not replaced.
            dicOfRevHsitorie.TryAdd(revisionsHistorie.eRezeptId, revisionsHistorie);
        }

        public RevisionsHistorie GetRevisionsHistorie(string eRezeptId)
        {
            // TryGetValue sets the out value to null when the ID is absent, so a cache miss
            // returns null.
            dicOfRevHsitorie.TryGetValue(eRezeptId, out RevisionsHistorie revisionsHistorie);
            return revisionsHistorie;
        }
    }
}
