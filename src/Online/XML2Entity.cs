using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Wandelt die via Web Service gelieferten Daten (Base64, gezippt, je Zeile ein XML-Dokument
    /// vom Typ T) in eine Liste von Objekten um, so wie RuecklaeuferDaten seine Daten liest.
    /// </summary>
    public class XML2Entity<T>
    {
        private List<T> listOfTypes = new List<T>();

        public XML2Entity(string base64ZippedXml)
        {
            doXMLToObjects(base64ZippedXml);
        }

        public List<T> getListOfTypes()
        {
            return listOfTypes;
        }

        private void doXMLToObjects(string base64ZippedXml)
        {
            if (base64ZippedXml == null)
            {
                return;
            }

            /* Entpacken und umwandeln in DataObjects */
            byte[]             unZiped       = CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXml));

            if (unZiped.Length == 0)
            {
                return;
            }

            string             xmlString     = (Encoding.Default).GetString(unZiped);

            XmlSerializer      allXMLDetails = new XmlSerializer(typeof(T));

            string[]           lines         = xmlString.Split("\n".ToCharArray());

            foreach (String line in lines)
            {
                T lineOne;
                lineOne = (T)allXMLDetails.Deserialize(new XmlTextReader(new StringReader(line)));

                listOfTypes.Add(lineOne);
            }
        }
    }
}
