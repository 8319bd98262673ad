/*
 * Holds an approval document as a zipped PDF byte array, keyed by an insured person's number and
 * an application number, and moves it between memory, disk and database. writeToFile unzips the
 * bytes into a file and remembers that path. readFromFile replaces the bytes with a zipped copy of
 * a file's contents. DeleteFromFileSystem removes the remembered file, and subclasses supply the
 * database insert and delete.
 */
using De.BradeFen.CryptoLib;
using System;
using System.IO;

namespace De.BradeFen.CommonLib.Objects
{
    public abstract class GenehmigungCore
    {
        /// <summary>
        /// Temporary PDF directory under the user's Personal folder; it ends in a backslash so a
        /// file name can be appended directly.
        /// </summary>
        public static String PDF_TEMP_DIR = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\ApoCD-XL\\";

        protected readonly String versNr; 
        protected readonly int antragNr;
        /// <summary>
        /// Kept zipped in memory; getPDFByteData and writeToFile unzip it again on every call, and
        /// the stored array itself is never changed by them.
        /// </summary>
        protected byte[] zipedPDFByteData;
        protected readonly DateTime abrufDatum;

        protected bool isExistingOnFileSystem;
        protected String pathFileName;

        /// <summary>
        /// Genehmigungs-Versichertennummer
        /// </summary>
        public string VersNr { get { return this.versNr; } }
        /// <summary>
        /// Genehmigungs-Antragsnr.
        /// </summary>
        public int AntragNr { get { return this.antragNr; } }

        public bool IsExistingOnFileSystem { get { return this.isExistingOnFileSystem; } set { this.isExistingOnFileSystem = value; } }

        public byte[] ZipedPDFByteData { get { return this.zipedPDFByteData; } }
        public byte[] getPDFByteData() { return CryptoLib.Tools.UnZIP(this.ZipedPDFByteData); } // hole PDF-Daten (als pdf unzipped)

        /// <summary>
        /// A null array, or one of 10 bytes or fewer, counts as no document.
        /// </summary>
        public bool hasData() { return this.ZipedPDFByteData != null && this.ZipedPDFByteData.Length > 10; }
        public abstract void InsertInDB();
        public abstract void DeleteFromDB();

        public void writeToFile(string pathFileName) {
            byte[] pdfData = CryptoLib.Tools.UnZIP(this.ZipedPDFByteData);
            File.WriteAllBytes(pathFileName, pdfData);
            // Remembered so DeleteFromFileSystem later removes exactly this file.
            this.pathFileName = pathFileName;
            this.isExistingOnFileSystem = true;
        }

        public void readFromFile(string pathFileName) {
            byte[] pdfData = File.ReadAllBytes(pathFileName);
            // Only the zipped copy is kept, so later reads of the data go through UnZIP again.
            this.zipedPDFByteData = CryptoLib.Tools.ZIP(pdfData);
            this.isExistingOnFileSystem = true;
        }

        protected GenehmigungCore(string versNr, int antragNr, byte[] zipedPDFByteData, DateTime abrufDatum)
        {
            this.versNr = versNr;
            this.antragNr = antragNr;
            this.zipedPDFByteData = zipedPDFByteData;
            this.abrufDatum = abrufDatum;
        }
        /// <summary>
        /// abrufDatum is left at default(DateTime) by this overload.
        /// </summary>
        protected GenehmigungCore(string versNr, int antragNr, byte[] zipedPDFByteData)
        {
            this.versNr = versNr;
            this.antragNr = antragNr;
            this.zipedPDFByteData = zipedPDFByteData;
        }

        /// <summary>
        /// Does nothing when no path is set or the file is absent, since File.Exists returns false
        /// then; any exception while deleting is swallowed and the flag is left as it was.
        /// </summary>
        public void DeleteFromFileSystem()
        {
            try
            {
                if (File.Exists(this.pathFileName))
                {
                    File.Delete(this.pathFileName);
                }
            }
            catch { }
        }
    }
}
