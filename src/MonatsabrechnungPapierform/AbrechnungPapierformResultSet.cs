/*
 * Carries the paper-form billing choice for a web-service answer. AbrechnungPapierform holds two
 * flags serialized under its own XML names. AbrechnungPapierformWSResponse pairs it with two
 * further flags describing the caller's context.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.MonatsabrechnungPapierform
{
    public class AbrechnungPapierformWSResponse
    {
        /// <summary>
        /// May be null when the response is built through the parameterless constructor.
        /// </summary>
        public AbrechnungPapierform AbrPapierform { get; set; }

        public bool IsKunde { get; set; }

        public bool IsAktuellsterMonatInAbrechnung { get; set; }


        public AbrechnungPapierformWSResponse()
        {
            
        }

        public AbrechnungPapierformWSResponse(AbrechnungPapierform abrPapierform, bool isKunde, bool isaktuellsterMonatInAbrechnung)
        {
            AbrPapierform = abrPapierform;
            IsKunde = isKunde;
            IsAktuellsterMonatInAbrechnung = isaktuellsterMonatInAbrechnung;
        }
    }

    [XmlRoot("AbrechnungPapierform")]
    public class AbrechnungPapierform
    {
        /// <summary>
        /// The XML element name differs from the property name. Renaming the property keeps the XML
        /// unchanged, but changing this attribute breaks existing XML.
        /// </summary>
        [XmlElement("isAbrechnungPapierform")]
        public bool IsAbrechnungPapierformGewollt { get; set; }

        [XmlElement("isAbrechnungPapierformImAktMonatSchonAbOderBestellt")]
        public bool IsAbrechnungPapierformImAktMonatSchonAbOderBestellt { get; set; }

        public AbrechnungPapierform()
        {
            
        }

        public AbrechnungPapierform(bool isAbrechnungPapierformGewollt, bool isAbrechnungPapierformImAktMonatSchonAbOderBestellt)
        {
            IsAbrechnungPapierformGewollt = isAbrechnungPapierformGewollt;
            IsAbrechnungPapierformImAktMonatSchonAbOderBestellt = isAbrechnungPapierformImAktMonatSchonAbOderBestellt;
        }
    }
}
