/*
 * Prints text controls and bitmaps through one PrintDocument, encrypts bytes with a key's public
 * part, and turns a list of objects into one-line-per-item XML that can also be zipped and
 * Base64-encoded. For printing, Drucken picks the printer and printObj stores the object and
 * starts the job. The document's events then run in order: OnBeginPrint resets the page state,
 * OnPrintPage draws one page per call and sets HasMorePages, and OnEndPrint tidies up. That page
 * state (count, stringToPrint, m_nFirstCharOnPage) lives in fields shared by these handlers.
 * Entity2XML builds its text in getXML, and the zip and Base64 methods build on that result.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Data;


using De.BradeFen.CommonLib.Forms;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Printing;
using De.BradeFen.CryptoLib;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Wraps one PrintDocument whose three handlers are attached once in the constructor; every
    /// Drucken call reuses it, so a printer chosen by an earlier call stays in its PrinterSettings.
    /// </summary>
    public class DruckUtils
    {
        private System.Windows.Forms.RichTextBox textObjekt;
        private System.Windows.Forms.TextBox textBoxObjekt;
        /// <summary>
        /// Filled in OnBeginPrint from the text split at LF with trailing CR removed, and set back
        /// to null in OnEndPrint unless the content is a RichTextBoxEx.
        /// </summary>
        private string[] lines = null;

        private System.Drawing.Printing.PrintDocument printDocument = new System.Drawing.Printing.PrintDocument();
        private System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
        private System.Windows.Forms.PageSetupDialog pageSetupDialog = new System.Windows.Forms.PageSetupDialog();
        /// <summary>
        /// Set only when Drucken finds the requested name among the installed printers; otherwise
        /// it keeps its earlier value.
        /// </summary>
        public string sonderDruckerName { get; set; }

        private int totalPage = 0;
        /// <summary>
        /// A bitmap is always drawn at this fixed size in the page units of MarginBounds
        /// (hundredths of an inch), i.e. 6 by 4 inches, whatever its own size.
        /// </summary>
        private const int IMAGE_WIDTH = 600;
        private const int IMAGE_LENGHT = 400;

        private object printContent { get; set; }
        private string appTitle;

        public string appTitleProperty
        {
            get
            {
                return appTitle;
            }
            set
            {
                appTitle = value;
            }
        }

        public DruckUtils()
        {
            // Print Event Handler Section Start here

            printDocument.BeginPrint += new PrintEventHandler(OnBeginPrint);
            printDocument.EndPrint += new PrintEventHandler(OnEndPrint);
            printDocument.PrintPage += new PrintPageEventHandler(OnPrintPage);

            printDialog.UseEXDialog = true;
        }

        /// <summary>
        /// Compares printerName exactly with each installed printer; a null or unknown name leaves
        /// the document on its current printer. Any exception from choosing the printer or printing
        /// is logged and shown in a message box, not rethrown.
        /// </summary>
        public void Drucken(object printObject, string printerName, string title)
        {
            try
            {
                if (printerName != null)
                {
                    foreach (string element in PrinterSettings.InstalledPrinters)
                    {
                        if (printerName.Equals(element))
                        {
                            sonderDruckerName = printerName;
                            printDocument.PrinterSettings.PrinterName = sonderDruckerName;
                        }
                    }
                }
                if (printDocument.PrinterSettings == null)
                {
                    printDocument.PrinterSettings = new PrinterSettings();
                }

                printObj(printObject, title);
            }
            catch (Exception ex)
            {
                String msg = "Fehler beim Drucken Printer: '" + printerName + "' Titel: '" + title + "'\n";
                Log.getInstance().error(this, msg, ex);
                CancelMessageBox.ShowBox(null, msg + ex.ToString(), true);
            }

        }

        /// <summary>
        /// Starts printing directly, without showing printDialog or pageSetupDialog. AllowSelection
        /// is switched on when a text control has selected text and no later call switches it off.
        /// </summary>
        private void printObj(object printObject, string title)
        {
            if (printObject is RichTextBox)
            {
                appTitleProperty = title;
                totalPage = printDialog.PrinterSettings.MaximumPage;
                textObjekt = (RichTextBox)printObject;
                printContent = printObject;
                if (textObjekt.SelectedText != "")
                {
                    printDialog.AllowSelection = true;
                }
            }
            else if (printObject is System.Windows.Forms.TextBox)
            {
                appTitleProperty = title;
                totalPage = printDialog.PrinterSettings.MaximumPage;
                textBoxObjekt = (System.Windows.Forms.TextBox)printObject;
                printContent = printObject;
                if (textBoxObjekt.SelectedText != "")
                {
                    printDialog.AllowSelection = true;
                }
            }
            else if (printObject is Bitmap)
            {
                appTitleProperty = title;
                printContent = printObject;
            }
            else
            {
                printContent = printObject;
            }

            // Print raises BeginPrint, then PrintPage once per page, then EndPrint, all handled
            // below.
            printDocument.Print();
        }

        /// <summary>
        /// Resets the counters so each job starts at page one and character zero. For text controls
        /// the selection is used only when the dialog's PrintRange is Selection; splitting at LF
        /// and trimming CR turns "a\r\nb" into "a" and "b".
        /// </summary>
        void OnBeginPrint(object sender, PrintEventArgs e)
        {
            char[] param = { '\n' };
            char[] trimParam = { '\r' };

            int i = 0;
            m_nFirstCharOnPage = 0;
            count = 0;
            if (printContent is RichTextBox)
            {
                if (printDialog.PrinterSettings.PrintRange == PrintRange.Selection)
                {
                    lines = textObjekt.SelectedText.Split(param);
                }
                else
                {
                    lines = textObjekt.Text.Split(param);
                }

                foreach (var text in lines)
                {
                    // Writes back through the index because the foreach variable cannot be
                    // assigned; i is shared by both branches, but only one of them runs.
                    lines[i++] = text.TrimEnd(trimParam);
                }
            }
            else if (printContent is System.Windows.Forms.TextBox)
            {
                if (printDialog.PrinterSettings.PrintRange == PrintRange.Selection)
                {
                    lines = textBoxObjekt.SelectedText.Split(param);
                }
                else
                {
                    lines = textBoxObjekt.Text.Split(param);
                }

                foreach (var text in lines)
                {
                    lines[i++] = text.TrimEnd(trimParam);
                }
            }
        }

        /// <summary>
        /// A RichTextBoxEx gets FormatRangeDone after its FormatRange pages; any other content only
        /// drops the split lines.
        /// </summary>
        void OnEndPrint(object sender, PrintEventArgs e)
        {
            if (printContent is RichTextBoxEx)
            {
                (printContent as RichTextBoxEx).FormatRangeDone();
            }
            else
            {
                lines = null;
            }

        }

        private int count;
        /// <summary>
        /// RichTextBoxEx is tested before RichTextBox so it takes the FormatRange path. The value
        /// FormatRange returns is passed in as the next page's start and compared with TextLength:
        /// if it returns 1200, 2400, then 3000 for 3000 characters, printing stops after three
        /// pages.
        /// </summary>
        void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            if (printContent is RichTextBoxEx)
            {
                RichTextBoxEx temp = printContent as RichTextBoxEx;

                // Print the content of the RichTextBox. Store the last character printed.
                m_nFirstCharOnPage = temp.FormatRange(false, e, m_nFirstCharOnPage,
                                             temp.TextLength);

                // Check for more pages
                if (m_nFirstCharOnPage < temp.TextLength)
                    e.HasMorePages = true;
                else
                    e.HasMorePages = false;
            }
            else if (printContent is RichTextBox)
            {
                RichTextBox temp = printContent as RichTextBox;
                PrintObjectText(sender, e, temp.Text, temp.Font);
            }
            else if (printContent is System.Windows.Forms.TextBox)
            {
                System.Windows.Forms.TextBox temp = printContent as System.Windows.Forms.TextBox;
                PrintObjectText(sender, e, temp.Text, temp.Font);
            }
            else
            {
                // Any other content is cast to Bitmap and fills a single page, because
                // HasMorePages keeps its default of false.
                e.Graphics.DrawImage((Bitmap)printContent, e.MarginBounds.Left, e.MarginBounds.Top, IMAGE_WIDTH, IMAGE_LENGHT);
            }
            // PrintObjectText reads count to tell the first page of a job from later ones.
            count++;
        }

        private StringReader textReader;
        private string stringToPrint;
        private int m_nFirstCharOnPage;

        /// <summary>
        /// Prints text by trimming it page by page. On the first page the whole text is loaded into
        /// stringToPrint; each page then measures how many characters fit in MarginBounds, draws,
        /// and cuts that many off the front. For example, 5000 characters with 1800 fitting leave
        /// 3200, so another page follows; an empty text gives one blank page.
        /// </summary>
        private void PrintObjectText(object sender, PrintPageEventArgs e, string text, Font textFont)
        {
            if (count == 0)
            {
                textReader = new StringReader(text);
                stringToPrint = textReader.ReadToEnd();
            }


            int charactersOnPage = 0;
            int linesPerPage = 0;

            e.Graphics.MeasureString(stringToPrint, textFont, e.MarginBounds.Size,
                StringFormat.GenericTypographic, out charactersOnPage, out linesPerPage);

            // The full remainder is passed, but the text is laid out inside MarginBounds and cut
            // off at that rectangle.
            e.Graphics.DrawString(stringToPrint, textFont, Brushes.Black, e.MarginBounds, StringFormat.GenericTypographic);
            stringToPrint = stringToPrint.Substring(charactersOnPage);

            e.HasMorePages = stringToPrint.Length > 0;
        }


    }
    /// <summary>
    /// Encrypts the given bytes once, at construction, with ppok's public key bytes through
    /// verschluesselByteData; the getters only expose that stored result.
    /// </summary>
    public class EnCryptedRSAData
    {
        byte[] data;
        public EnCryptedRSAData(byte[] deCryptedData, PrivatePublicOnlineKey ppok)
        {
            data = new De.BradeFen.CryptoLib.Cipher().verschluesselByteData(deCryptedData,
                                                            ppok.getPublicKeyByteData(), false);

        }

        public byte[] getEnCryptedData()
        {
            return data;
        }

        public string getEnCryptedDataAsBase64()
        {
            return Convert.ToBase64String(data);
        }

        public int length()
        {
            return data.Length;
        }
    }

    public class Entity2XML<T>
    {
        private List<T> listOfTypes;

        public Entity2XML(List<T> listOfTypes)
        {
            this.listOfTypes = listOfTypes;
        }

        /// <summary>
        /// Serializes every item with a serializer for the first item's runtime type, so an empty
        /// list makes listOfTypes[0] throw ArgumentOutOfRangeException. The empty prefix and
        /// namespace pair stops the serializer from writing xmlns:xsi and xmlns:xsd on each
        /// element. AppendLine puts each item on its own line.
        /// </summary>
        public string getXML()
        {
            XmlSerializerNamespaces name_space = new XmlSerializerNamespaces();
            name_space.Add("", "");

            StringBuilder sb = new StringBuilder();
            Type t = listOfTypes[0].GetType();

            foreach (T item in listOfTypes)
            {
                XmlSerializer ser = new XmlSerializer(t);               
                StringWriter stringWriter = new StringWriter();
                XmlWriter xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings { Indent = true, NewLineChars = "", NewLineHandling = NewLineHandling.Entitize });
                ser.Serialize(xmlWriter, item, name_space);
                xmlWriter.Flush();

                // The serializer's output is an XML declaration plus the element, indented but
                // without line breaks (NewLineChars is empty); slicing from the first "<TypeName"
                // drops the declaration. A CR in the data is written as &#xD; and an LF as &#xA;,
                // so each item stays on one line and keeps its line breaks.
                string xml = stringWriter.ToString().Replace("\n", "&#xA;");
                sb.AppendLine(xml.Substring(xml.IndexOf("<" + item.GetType().Name)));
            }
            return sb.ToString();
        }

        public byte[] getZipedXML()
        {
            // The XML text becomes bytes through Encoding.Default, so whoever unzips the result
            // must decode it with that same encoding.
            return De.BradeFen.CryptoLib.Tools.ZIP(Encoding.Default.GetBytes(getXML()));
        }

        public string getBase64ZipXML()
        {
            // Base64 of the zipped bytes, so the result can be carried as text.
            return Convert.ToBase64String(getZipedXML());
        }

    }

}
