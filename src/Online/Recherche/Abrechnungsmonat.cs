/*
 * Holds one settlement month as read from XML: its jjmm value, its Zustand and an area byte.
 * AKPStatus uses the area byte to pick entries.
 */
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using De.BradeFen.CommonLib.Objects.ApokorrekturPlus;

namespace De.BradeFen.CommonLib.Objects.Online.Recherche
{
    [XmlRoot("Abrechnungsmonat")]
    public class Abrechnungsmonat
    {

        [XmlElement("jjmm")]
        public int jjmm;

        [XmlElement("zustand")]
        public Zustand zustand;

        [XmlElement("mandantbereich")]
        public byte mandantbereich;

        /// <summary>
        /// AKPStatus maps submandant names to these area codes.
        /// </summary>
        public const byte MANDANTBEREICH_DORDADEX = 0;
        public const byte MANDANTBEREICH_NDT = 1;
        public const byte MANDANTBEREICH_NRW = 2;
        public const byte MANDANTBEREICH_BERLIN = 3; 

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances.
        /// </summary>
        public Abrechnungsmonat()
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Abrechnungsmonat [jjmm=");
            builder.Append(this.jjmm);
            builder.Append(", zustand=");
            builder.Append(this.zustand);
            builder.Append(", mandantbereich=");
            builder.Append(this.mandantbereich);
            builder.Append("]");
            return builder.ToString();
        }
    }
}
