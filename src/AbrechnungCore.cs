/*
 * Holds a pharmacy's billing PDF for one IK and period as a zipped byte array. The PDF is unzipped
 * on demand, either to return its bytes or to write it to a file. writeToFile stores the path it
 * used, and DeleteFromFileSystem later removes that same path. Subclasses supply the database
 * insert and delete.
 */
using De.BradeFen.CommonLib.Objects;
using System;
using System.IO;

namespace De.BradeFen.CommonLib.Objects
{
    public abstract class AbrechnungCore
    {
        /// <summary>
        /// The path is built from the user's Personal folder with backslash separators; the field
        /// is static and not readonly, so any code can reassign it.
        /// </summary>
        public static String PDF_TEMP_DIR = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + "ApoCD-XL" + "\\";

        protected readonly int apoIK;
        protected readonly int jjjjmm;
        protected readonly byte[] zipedPDFByteData;

        protected readonly DateTime abrufDatum;

        protected bool isLokalVorhanden;
        protected bool isExistingOnFileSystem;

         /// <summary>
         /// Set only by writeToFile; until then it is null, File.Exists returns false for it, and
         /// DeleteFromFileSystem does nothing.
         /// </summary>
         protected string pathFileName;


        public int ApoIK { get => apoIK; }
        public int Jjjjmm { get => jjjjmm; }
        public DateTime AbrufDatum { get => abrufDatum; }
        public bool IsExistingOnFileSystem { get => isExistingOnFileSystem; set => isExistingOnFileSystem = value; }
        public byte[] ZipedPDFByteData { get => zipedPDFByteData; }
        public bool IsLokalVorhanden { get => isLokalVorhanden; set => isLokalVorhanden = value; }

        public abstract void InsertInDB();
        public abstract void DeleteFromDB();


        protected AbrechnungCore(int apoIK, int jjjjmm, byte[] zipedPDFByteData, DateTime abrufDatum, bool isLokalVorhanden)
        {
            this.apoIK = apoIK;
            this.jjjjmm = jjjjmm;
            this.zipedPDFByteData = zipedPDFByteData;
            this.abrufDatum = abrufDatum;
            this.isLokalVorhanden = isLokalVorhanden;
        }

        /// <summary>
        /// abrufDatum is not assigned here, so AbrufDatum stays default(DateTime), i.e.
        /// DateTime.MinValue.
        /// </summary>
        protected AbrechnungCore(int apoIK, int jjjjmm, byte[] zipedPDFByteData, bool isLokalVorhanden)
        {
            this.apoIK = apoIK;
            this.jjjjmm = jjjjmm;
            this.zipedPDFByteData = zipedPDFByteData;
            this.isLokalVorhanden = isLokalVorhanden;
        }

        public byte[] getPDFByteData()
        {
            return CryptoLib.Tools.UnZIP(ZipedPDFByteData);
        }


        /// <summary>
        /// A null array or one of 10 bytes or fewer counts as no data; for example a 10-byte array
        /// gives false and an 11-byte array gives true.
        /// </summary>
        public bool hasData()
        {
            return (ZipedPDFByteData != null && ZipedPDFByteData.Length > 10);
        }

        /// <summary>
        /// Unzips on every call; overwrites an existing file at the path.
        /// </summary>
        public void writeToFile(String pathFileName)
        {
            byte[] data = CryptoLib.Tools.UnZIP(ZipedPDFByteData);

            File.WriteAllBytes(pathFileName, data);
            // The path and the flag are set only after WriteAllBytes returns, so if the write
            // throws, both keep their previous values.
            this.pathFileName = pathFileName;

            isExistingOnFileSystem = true;
        }
    
        /// <summary>
        /// Any exception from the existence check or the delete is caught and discarded, so callers
        /// get no sign of failure; IsExistingOnFileSystem is not changed here.
        /// </summary>
        public void DeleteFromFileSystem()
        {
            try
            {
                if (File.Exists(pathFileName))
                {
                    File.Delete(pathFileName);
                }
            }
            catch
            {
            }
        }

    }
}
