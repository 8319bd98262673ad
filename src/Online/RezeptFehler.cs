using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Der RezeptFehler werden die dort zugelassenen Fehler zugeordnet.
    /// </summary>
    [XmlRoot("RezeptFehler")]
    public class RezeptFehler
    {
        /// <summary>
        /// parenteraliaId is the key used by RezeptFehlerDaten.
        /// </summary>
        [XmlElement("parenteraliaId")]
        public int parenteraliaId;
        /// <summary>
        /// All faults of a prescription are carried in one string.
        /// </summary>
        [XmlElement("alleRezeptFehler")]
        public string alleRezeptFehler;

        public RezeptFehler()
        {   
        }

        public int getParenteraliaId()
        {
            return parenteraliaId;
        }
        
        public void setParenteraliaId(int parenteraliaId)
        {
            this.parenteraliaId = parenteraliaId;
        }

        public string getAlleRezeptFehler()
        {
            return alleRezeptFehler;
        }

        public void setAlleRezeptFehler(string alleRezeptFehler)
        {
            this.alleRezeptFehler = alleRezeptFehler;
        }

        public override string ToString()
        {
            return "RezeptFehler [parenteraliaId=" + parenteraliaId + ", alleRezeptFehler="
                + alleRezeptFehler + "]";
        }
    }
}
