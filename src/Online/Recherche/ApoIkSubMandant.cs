using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.Recherche
{
    /// <summary>
    /// XML-serialised assignment of a pharmacy to its sub-client (submandant), e.g. "NRW",
    /// "Berlin" or "NDT"; AKPStatus maps it to the billing area of Abrechnungsmonat.
    /// </summary>
    [XmlRoot("ApoIkSubMandant")]
    public class ApoIkSubMandant
    {
        [XmlElement("apoIK")]
        public int apoIK { get; set; }

        [XmlElement("subMandant")]
        public string subMandant { get; set; }

        public ApoIkSubMandant()
        {
        }
    }
}
