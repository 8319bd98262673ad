namespace De.BradeFen.CommonLib.Objects {
    using System;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;

    /// <date>2013-12-02</date>
    /// <summary>  
    /// Beinhaltet ein PDF für den Speicherstore
    /// </summary>
    public class PDF {
        private readonly int apothekenIK;
        private readonly int jjjjmm;
        private readonly ApokorrekturPlus.Zustand zustand;
        private readonly byte[] pdfByteData;
        private readonly int seitenzahl;

        /// <summary>
        /// Die Datei wurde bereits gespeichert,
        /// somit entfällt das erzeugen unter anderem Namen.
        /// </summary>
        bool isSaved = false;
        string lastSavePath = null;
        private string dateiname = null;


        public int ApothekenIK { get { return apothekenIK; } }
        public int JJJJMM { get { return jjjjmm; } }
        public ApokorrekturPlus.Zustand Zustand { get { return zustand; } }
        public byte[] PdfData { get { return pdfByteData; } }
        public int Seitenzahl { get { return seitenzahl; } }
        public string Dateiname { get { return dateiname; } }

        /// <summary>
        /// Default Pfad für das Speichern der Dateien
        /// </summary>
        public static string PDF_TEMP_DIR = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\ApoCD-XL\\";

        public PDF(int apothekenIK, int jjjjmm, ApokorrekturPlus.Zustand zustand, string pdfDataBase64, int seitenzahl) {
            this.apothekenIK = apothekenIK;
            this.jjjjmm = jjjjmm;
            this.zustand = zustand;
            // Throws FormatException if the text is not valid Base64.
            this.pdfByteData = Convert.FromBase64String(pdfDataBase64);
            this.seitenzahl = seitenzahl;
        }

        /// <summary>
        /// Speichert die PDF-Datei im Ordner: path
        /// </summary>
        /// <param name="path">Pfad wo die Datei gespeichert werden soll.</param>
        /// <exception cref="Exception">Wenn Fehler auftreten durch Speicherung der Datei</exception>
        public void saveTo(string path) {
            // The timestamp makes each save a new file, e.g.
            // "201312-123456789-2-1386000000000.pdf".
            dateiname = jjjjmm.ToString() + "-" +
                         apothekenIK.ToString() + "-" +
                         Zustand.getZustandId().ToString() + "-" +
                         Tools.getTimeInMilliSecSince1970() +
                         ".pdf";
            // path must end with a separator, because the file name is added to it directly.
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
            File.WriteAllBytes(path + dateiname, pdfByteData);
            lastSavePath = path;
            isSaved = true;
        }

        /// <summary>
        /// Zeigt die PDF- Datei in der Voreinstellung an.
        /// Die Datei wird dabei, wenn noch nicht geschehen, in den Temp-Ordner gespeichert.
        /// Rückmeldungen und Fehler erhält man als Exception.
        /// </summary>
        /// <exception cref="Exception">Wenn PDF-Datei NICHT angezeigt werden kann.</exception>
        public void show() {
            // A PDF is saved to the temp folder only once; after that, show opens the file from
            // the last save, wherever that was.
            if (!isSaved) {
                saveAtDefaultPlace();
            }
            if (File.Exists(lastSavePath + Dateiname)) {
                // Opens the file with the program set up for .pdf on the system.
                Process.Start(lastSavePath + Dateiname);
                return;
            } else {
                throw new Exception("Die Datei kann nicht angezeigt werden\n\nDie Datei existiert NICHT: " + lastSavePath + Dateiname);
            }
        }

        private void saveAtDefaultPlace() {
            saveTo(PDF_TEMP_DIR);
        }
    }
}
