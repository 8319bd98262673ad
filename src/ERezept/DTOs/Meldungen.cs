/*
 * Two plain data holders. Meldungen groups an e-prescription id with its list of Meldung entries,
 * and ERezeptId wraps a single id for XML serialization under an ERezeptId root.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs
{
    public class Meldungen
    {
        public string eRezeptId { get; set; }
        public List<Meldung> listOfMeldungen { get; set; }


        public Meldungen()
        {

        }

        public override string ToString()
        {
            // Prints only the number of entries, or null when the list is unset.
            return "Meldungen [eRezeptId=" + this.eRezeptId + ", listOfMeldungen=" + (this.listOfMeldungen != null ? this.listOfMeldungen.Count.ToString() : "null") + "]";
        }
    }

    [XmlRoot("ERezeptId")]
    public class ERezeptId
    {
        [XmlElement("id")]
        public string id;

        public ERezeptId()
        {

        }

        public ERezeptId(string id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return "ERezeptId [id=" + this.id + "]";
        }
    }
}
