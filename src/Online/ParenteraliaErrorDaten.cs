using System;
using System.Collections.Generic;
using System.Text;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Hier werden die ParenteraliaError gehalten, je ParenteraliaId eine Liste.
    /// </summary>
    public class ParenteraliaErrorDaten
    {

        /// <summary>
        /// One list per parenteraliaId. Every list holds at least one error, because a key is only
        /// created together with its first entry.
        /// </summary>
        private Dictionary<int, List<ParenteraliaError>> dicOfParenteraliaError = new Dictionary<int, List<ParenteraliaError>>();

        public ParenteraliaErrorDaten()
        {
        }

        /// <summary>
        /// ParenteraliaError als BegruendungsAbstrakt uebernehmen 
        /// </summary>
        public void add(ParenteraliaError pe)
        {
            // TryGetValue leaves the list null when the key is missing, and that null marks a new
            // key.
            List<ParenteraliaError> listeVonErrors = null;
            dicOfParenteraliaError.TryGetValue(pe.parenteraliaId, out listeVonErrors);

            //wenn assoziation nicht vorhanden, dann erst erstellen.	    
	    if (listeVonErrors == null)
            {
                listeVonErrors = new List<ParenteraliaError>();
		listeVonErrors.Add(pe);	 
                // The key is added only after the list holds its first error, so isVorhanden never
                // reports an id whose list is empty.
                dicOfParenteraliaError.Add(pe.parenteraliaId, listeVonErrors);
                return;
            }
            //Wenn eine solche Paarung schon befindlich, dann den Fehler nicht hinzufuegen	    
            if(!listeVonErrors.Contains(pe))
            {
                // Contains uses ParenteraliaError.Equals, so a second error with the same id and
                // reason number is dropped even if its timestamp differs.
                listeVonErrors.Add(pe);
            }
        } // add


        /// <summary>
        /// The live dictionary is returned, so callers can change it and bypass the duplicate check
        /// in add.
        /// </summary>
        public Dictionary<int, List<ParenteraliaError>> getDicOfParenteraliaError()
        {
            return dicOfParenteraliaError;
        }

        /// <summary>
        /// Es wird Feststellung gemacht, ob zu einer gegebenen 
        /// ParenteraliaId ein Fehler vorhanden ist.
        /// </summary>
        /// <param name="parenteraliaId"></param>
        /// <returns></returns>
        public bool isVorhanden(int parenteraliaId)
        {
            return dicOfParenteraliaError.ContainsKey(parenteraliaId);
        }


	/// <summary>
        /// Eine Liste von Begruendungen fuer eine gegebene parenteraliaId ausgeben
        /// </summary>
        /// <param name="parenteraliaId"></param> 
        /// <returns>Liste der BegruendungsObjekte</returns>
        public List<Begruendung> getListOfBegruendungen(int parenteraliaId)
        {
            // An empty list, never null, is returned for an unknown id.
            List<Begruendung> listeBegruendungen = new List<Begruendung>();	  

            // Test ob ueberhaupt ein solches paarung befindlich ist.....
            if (!isVorhanden(parenteraliaId))
            {
               return listeBegruendungen;
            }
            
            List<ParenteraliaError> listeVonErrors = null ;
	    dicOfParenteraliaError.TryGetValue(parenteraliaId, out listeVonErrors);

            foreach (ParenteraliaError pe in listeVonErrors)
            {
                // Two different reason numbers can lead to the same Begruendung, and the Contains
                // check keeps it from appearing twice. The order follows the order in which the
                // errors were added.
                Begruendung begr = Begruendungsdaten.getBegruendung(pe.begruendungsNummer);
                //Keine doppelte Begruenndungsobjekte hinzufuegen
                if (!listeBegruendungen.Contains(begr))
                {
                    listeBegruendungen.Add(begr);
                }            
            }
            return listeBegruendungen;
        }

        /// <summary>
        /// Gibt alle BegruendungsTexte eines ParenteraliaObjekts mit ZeilenTrenn zurueck    
        /// </summary>
        /// <param name="parenteraliaId"></param>
        /// <returns></returns>
        public string getBegruendungsTexte(int parenteraliaId)
        {
            List<Begruendung> listBegr = getListOfBegruendungen(parenteraliaId);

            if (listBegr.Count == 0)
            {
                // An unknown id, or one without reasons, gives an empty string rather than null.
                return "";
            }

            StringBuilder buf = new StringBuilder();

            foreach (Begruendung b in listBegr)
            {
                // AppendLine also puts a line break after the last text.
                buf.AppendLine(b.begruendungsText);
            }
            return buf.ToString();            
        }

        /// <summary>
        /// Findet man fuer eine gegebene ParenteraliaId einen Rücklaufer in einem ParenteraliaError 
        /// dann true zurueck
        /// </summary>
        public bool isRuecklaeufer(int parenteraliaId)
        {
            //Ueberhaupt eine solche parenteraliaId vorhanden?
            if (!isVorhanden(parenteraliaId))
            {
                // An unknown id is never a returned record.
                return false;
            }
	    bool isRuecklaeufer =  false ;
	    List<ParenteraliaError> listeVonErrors = null ;	    
	    dicOfParenteraliaError.TryGetValue(parenteraliaId, out listeVonErrors);            

	    // Sobald ein Rücklaufstatus in einer Liste aufkommt, wird true zurückgegeben
            foreach (ParenteraliaError pe in listeVonErrors)
            {
		Begruendung begr = Begruendungsdaten.getBegruendung(pe.begruendungsNummer);		
		// The loop stops at the first reason that marks a returned record. The order of the list
		// does not change the result.
		if (begr.isRuecklaeufer())
		{
		    isRuecklaeufer = true;
		    break;
		}
            }
            return isRuecklaeufer;
        }
    }
}
