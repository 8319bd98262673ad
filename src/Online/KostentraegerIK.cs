using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Bean, zum Speichern detaillierer DORDADEX Informaitonen zu Kostentraeger IK.
    /// </summary>
    [XmlRoot("KostentraegerIK")]
    public class KostentraegerIK
    {

        [XmlElement("kostentraegerIK")]
        public int kostentraegerIK;


        /// <summary>
        /// Required by XmlSerializer, which creates the object before filling the public field.
        /// </summary>
        public KostentraegerIK()
        {
        }

        public KostentraegerIK(int kostentraegerIK)
        {
            this.kostentraegerIK = kostentraegerIK;
        }

    }
}
