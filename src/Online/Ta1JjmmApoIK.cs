/*
 * Groups three int values, ta1, apoIK and abrechnungsmonatJJMM, into one object that XmlSerializer
 * maps to elements under the root Ta1JjmmApoIK.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Das Objekt Ta1JjmmApoIK verbindet TA1, Apotheken-IK und Abrechnungsmonat.
    /// </summary>	
    [XmlRootAttribute("Ta1JjmmApoIK")]
    public class Ta1JjmmApoIK
    {
        [XmlElement("ta1")]
        public int ta1;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("abrechnungsmonatJJMM")]
        public int abrechnungsmonatJJMM;

        /// <summary>
        /// Required by XmlSerializer; all three fields start at 0.
        /// </summary>
        public Ta1JjmmApoIK()
        { 
        }

        public Ta1JjmmApoIK(int ta1, int apoIK, int abrechnungsmonatJJMM)
        {
            this.ta1 = ta1;
            this.apoIK = apoIK;
            this.abrechnungsmonatJJMM = abrechnungsmonatJJMM;
        }
    }
}
