using System;

namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass eine abr-Datei nicht importiert werden kann
    /// </summary>
    public class UngueltigeImportAbrDateiException : System.ArgumentException {
		/// <summary>
		/// Unlike most siblings this derives from ArgumentException, so handlers catching
		/// ArgumentException also catch it.
		/// </summary>
		public UngueltigeImportAbrDateiException(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception keeps the import error of the abr file.
		/// </summary>
		public UngueltigeImportAbrDateiException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
