/*
 * Carries one PDF for a pharmacy, with a month given as a two-digit year and month, through XML
 * serialization, and converts it into one of four result types. Each Get…FromDTO method first
 * expands Jjmm into the private jjjjmm. It then zips PdfFileByteData only when IsFileExisting is
 * set, and finally passes the IK, the month and the zipped bytes to the target constructor.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.PdfAbrechnung
{
    /// <summary>
    /// Diese Klasse kapselt PDF-Abrechnungsdaten zur Nutzung innerhalb einer Ergebnismenge
    /// eines Termins und kann für die PDFAbrechnung, die PDFPflegeAbrechnung, die
    /// PDFDauerverordnung und die PDFVerrechneteZahlungen genutzt werden.
    /// <para>
    /// Bemerkung: Diese DTO mit Getter und Setter wird für die Serialisierung benötigt.
    /// </para>
    /// </summary>
    [XmlRoot("PdfAbrechnung")]
    public class PdfAbrechnungDTO
    {
        [XmlElement("apoIK")]
        public int ApoIK { get; set; }
        [XmlElement("jjmm")]
        public int Jjmm { get; set; }

        /// <summary>
        /// Filled only by SetJJJJMM. XmlSerializer handles public members only, so these private
        /// fields never appear in the XML.
        /// </summary>
        [XmlIgnore]
        private int jjjjmm;
        [XmlIgnore]
        private byte[] zippedPdfByteData;
        [XmlElement("pdfFileByteData")]
        public byte[] PdfFileByteData { get; set; }
        [XmlElement("isFileExisting")]
        public bool IsFileExisting { get; set; }
        [XmlElement("errorMsg")]
        public string ErrorMsg { get; set; }

        public PdfAbrechnungDTO()
        {
        }

        public PdfAbrechnungDTO(int apoIK, int jjmm, byte[] pdfFileByteData, bool isFileExisting, string errorMsg)
        {
            ApoIK = apoIK;
            Jjmm = jjmm;
            PdfFileByteData = pdfFileByteData;
            IsFileExisting = isFileExisting;
            ErrorMsg = errorMsg;
        }

        public void SetJJJJMM()
        {
            // Assumes a year in the 2000s: Jjmm 2403 becomes 202403.
            this.jjjjmm = Jjmm + 200000;
        }

        public void SetZippedPDFByteData()
        {
            this.zippedPdfByteData = De.BradeFen.CryptoLib.Tools.ZIP(this.PdfFileByteData);
        }

        public PDFAbrechnung GetPDFAbrechnungFromDTO()
        {
            SetJJJJMM();
            // Without a file the zipped field is not touched. It stays null on a fresh instance,
            // or keeps the bytes from an earlier conversion of the same instance.
            if (IsFileExisting)
            {
                SetZippedPDFByteData();
            }
            return new PDFAbrechnung(this.ApoIK, this.jjjjmm, this.zippedPdfByteData, true);
        }

        public Dauerverordnungen.Entities.PDFDauerverordnung GetPDFDauerverordnungFromDTO()
        {
            SetJJJJMM();
            if (IsFileExisting)
            {
                SetZippedPDFByteData();
            }
            return new Dauerverordnungen.Entities.PDFDauerverordnung(this.ApoIK, this.jjjjmm, this.zippedPdfByteData, true);
        }

        public PflegeAbrechnung GetPflegeabrechnungFromDTO()
        {
            SetJJJJMM();
            if (IsFileExisting)
            {
                SetZippedPDFByteData();
            }
            return new PflegeAbrechnung(this.ApoIK, this.jjjjmm, this.zippedPdfByteData, true);
        }

        public VerrechneteZahlungenAbrechnung GetVerrechneteZahlungenAbrechnungFromDTO()
        {
            SetJJJJMM();
            if (IsFileExisting)
            {
                SetZippedPDFByteData();
            }
            return new VerrechneteZahlungenAbrechnung(this.ApoIK, this.jjjjmm, this.zippedPdfByteData, true);
        }
    }
}
