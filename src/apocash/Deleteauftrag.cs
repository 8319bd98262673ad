/*
 * Carries a delete order, an id and an apoIK, as an XML-serializable object under a Deleteauftrag
 * root; the constructor takes id before apoIK.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    [XmlRoot("Deleteauftrag")]
    public class Deleteauftrag
    {
        [XmlElement("id")]
        public int id;
        [XmlElement("apoIK")]
        public int apoIK;

        public Deleteauftrag()
        {

        }
        public Deleteauftrag(int id, int apoIK)
        {
            this.id = id;
            this.apoIK = apoIK;
        }
    }
}
