using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Repraesentiert einen Parenteralia Status
    /// </summary>
    [XmlRoot("ParenteraliaStati")]
    public class ParenteraliaStati
    {	
        /// <summary>
        /// nr is the only value used for equality and hashing. statusText plays no part in either.
        /// </summary>
        [XmlElement("nr")]
	public int nr;
	[XmlElement("statusText")]
	public string statusText;
	
	public ParenteraliaStati()
        {
        }

	public ParenteraliaStati(int nr, string statusText)
        {
	    this.nr = nr;
	    this.statusText = statusText;
	}

	public override string ToString()
	{
	    return "ParenteraliaStati [nr=" + nr + ", statusText=" + statusText+ "]";
	}

	public int getNr()
	{
	    return nr;
	}

	public string getStatusText()
	{
	    return statusText;
	}
	
	//test auf Gleichheit & hashCode zusagen
	public override bool Equals(object obj)
        {
 	    if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }	
            return this.nr == ((ParenteraliaStati)obj).nr;
        }

	public override int GetHashCode()
	{
	    return nr;
	}
    }



    /// <summary>
    /// Die wichtigen Methoden fuer die Statusdaten zusammenfassen.
    /// </summary>
    public static class ParenteraliaStatusdaten
    {
        /// <summary>
        /// The dictionary is a static table shared by the whole process and is not locked. The
        /// first status added for a number wins.
        /// </summary>
        private static Dictionary<int, ParenteraliaStati> dicOfParenteraliaStatus = new Dictionary<int, ParenteraliaStati>();

        /// <summary>
        /// Einen ParenteraliaStatus hinzufügen
        /// </summary>
        public static void add(ParenteraliaStati parenteraliaStatus)  
        {
            // A later status with the same nr is silently ignored and does not replace the earlier
            // text.
            if (dicOfParenteraliaStatus.ContainsKey(parenteraliaStatus.nr))
            {
                return;
            }
            
            dicOfParenteraliaStatus.Add(parenteraliaStatus.nr, parenteraliaStatus);
        }

        /// <summary>
        /// Objekt von ParenteraliaStatus mit gegebener nr wird zurückgegeben. 
        /// Wenn nicht gefunden, dann mit Fehlermeldungtext.
        /// So auch moeglich, Aerger mit null zu vermeiden.
        /// </summary> 
        public static ParenteraliaStati getParenteraliaStatus(int nr)
        {
            // Number 0 always gives an empty text, even if a status with nr 0 was added.
            if (nr == 0)
            {
                return new ParenteraliaStati(nr, "");
            }

            ParenteraliaStati parenteraliaStatus = null;
            dicOfParenteraliaStatus.TryGetValue(nr, out parenteraliaStatus);
            
            if (parenteraliaStatus != null) 
            {
                return parenteraliaStatus;
            }            
            else
            {
		// An unknown number gives a new object with an error text and never null, for example nr 7
		// gives "unbekannte Parenteralia Status Nr. '7'".
		return new ParenteraliaStati(nr, "unbekannte Parenteralia Status Nr. '" + nr + "'");			
	    }   
            
        }
		// Dictionary<int, ParenteraliaStati> ausgeben
        public static Dictionary<int, ParenteraliaStati> getDicOfParenteraliaStatus()
        {
            // The live shared dictionary is returned, so changes affect every caller.
            return dicOfParenteraliaStatus;
        }
    }
}
