using System.IO;
using System.IO.Compression;
using System.Text;
using De.BradeFen.CommonLib;

namespace De.BradeFen.CryptoLib
{
    /// <summary>
    /// -- ZIP Hilfsmethoden --
    /// Format: ZIP-Archiv (PKZIP, wie System.IO.Compression.ZipArchive es schreibt) mit genau einem Eintrag,
    /// gelesen wird immer der erste Eintrag. Das ist dasselbe Format wie die "MS-Zip Archive" ATC.zip, Kassen-2022.zip, ...
    /// (UnZipAsStringDataDefault) und wie ZIPTools.UnzipToByteArray/UnzipToString es lesen; nicht GZip und nicht das rohe Deflate von Zipping.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Name des einen Eintrags im Archiv; beim Entpacken zählt nur, dass es der erste ist.
        /// </summary>
        private const string EINTRAG_NAME = "Daten";

        /// <summary>
        /// -- Daten packen --
        /// </summary>
        /// <param name="data">ungepackte Daten (z.B. PDF, XML)</param>
        /// <returns>ZIP-Archiv mit den Daten als einzigem Eintrag</returns>
        public static byte[] ZIP(byte[] data)
        {
            using (MemoryStream speicher = new MemoryStream())
            {
                using (ZipArchive archiv = new ZipArchive(speicher, ZipArchiveMode.Create))
                using (Stream eintrag = archiv.CreateEntry(EINTRAG_NAME, CompressionLevel.Optimal).Open())
                {
                    eintrag.Write(data, 0, data.Length);
                }
                // Erst nach dem Schließen des Archivs ist das zentrale Verzeichnis geschrieben.
                return speicher.ToArray();
            }
        }

        /// <summary>
        /// -- Daten entpacken (erster Eintrag des ZIP-Archivs) --
        /// </summary>
        public static byte[] UnZIP(byte[] zipedData)
        {
            return ZIPTools.UnzipToByteArray(zipedData);
        }

        /// <summary>
        /// -- ZIP-Datei entpacken und als Text in der Default-Codierung (ANSI-Codepage) liefern --
        /// </summary>
        /// <param name="pathFilename">Pfad und Dateiname der ZIP-Datei (z.B. ATC.zip)</param>
        public static string UnZipAsStringDataDefault(string pathFilename)
        {
            return ZIPTools.UnzipToString(File.ReadAllBytes(pathFilename), Encoding.Default);
        }
    }
}
