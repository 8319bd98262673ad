/*
 * Provides a fixed set of document entries as static readonly instances, each pairing a document
 * id with its PDF file name. Because the constructor is private, these five are the only
 * instances. The type therefore works like an enum that carries strings, and reference equality is
 * enough to compare entries.
 */
namespace De.BradeFen.CommonLib.Objects.Online
{
    public sealed class DocDatei
    {
        public static readonly DocDatei ERezeptFAQs = new DocDatei("E_REZEPT_FAQs", "E-Rezept-FAQs.pdf");
        public static readonly DocDatei EASYTAX_FLYER = new DocDatei("EASYTAX_FLYER", "Flyer-Easytax.pdf");
        public static readonly DocDatei BESTELLFORMULAR_EREZEPT_DATENSICHERUNG = new DocDatei("Bestellformular-E-Rezept-Datensicherung", "Bestellformular-E-Rezept-Datensicherung.pdf");
        public static readonly DocDatei LEISTUNGSBESCHREIBUNG = new DocDatei("LEISTUNGSBESCHREIBUNG", "Leistungsbeschreibung.pdf");
        public static readonly DocDatei SCHULUNGS_FLYER = new DocDatei("SCHULUNGS_FLYER", "Schulungsflyer.pdf");

        private readonly string docId;
        private readonly string dateiName;

        /// <summary>
        /// Private, so code outside this class cannot add document entries and must use the static
        /// fields.
        /// </summary>
        private DocDatei(string docId, string dateiName)
        {
            this.docId = docId;
            this.dateiName = dateiName;
        }

        public string DocId
        {
            get
            {
                return this.docId;
            }
        }

        public string DateiName
        {
            get
            {
                return this.dateiName;
            }
        }
    }
}
