using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Hier werden die RezeptFehler gehalten.
    /// </summary>
    public class RezeptFehlerDaten
    {

        /// <summary>
        /// At most one RezeptFehler is kept per parenteraliaId. The first one added is kept.
        /// </summary>
        private Dictionary<int, RezeptFehler> dicOfRezeptFehler = new Dictionary<int, RezeptFehler>();
 
        public RezeptFehlerDaten()
        {
        }

        /// <summary>
        /// Ein RezeptFehler uebernehmen 
        /// </summary>
        public void add(RezeptFehler rezeptFehler)
        {
            // A second fault for the same id is dropped, not merged with the first.
            if (dicOfRezeptFehler.ContainsKey(rezeptFehler.parenteraliaId))
            {
                return;
            }
            dicOfRezeptFehler.Add(rezeptFehler.parenteraliaId, rezeptFehler);
        }

        /// <summary>
        /// Zu einer gegebenen ParenteraliaId ein evtl. gefundenes RezeptFehler ausgeben
        /// </summary> 
        public RezeptFehler getRezeptFehler(int parenteraliaId)
        {
            RezeptFehler rezeptFehler = null;
            dicOfRezeptFehler.TryGetValue(parenteraliaId, out rezeptFehler);
            
            // Returns null when no fault exists for this id, so callers must check for null.
            return rezeptFehler;
        }


        public Dictionary<int, RezeptFehler> getDicOfRezeptFehler()
        {
            return dicOfRezeptFehler;
        }
    }
}
