using System;

namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Klasse zur Exception im Falle einer fehlerhaften Import-Info-Datei (Dateiende ungleich '99')
    /// </summary>
	public class UngueltigeImportInfoDateiException : System.ArgumentException {
		/// <summary>
		/// Also an ArgumentException; thrown when the import info file does not end with '99'.
		/// </summary>
		public UngueltigeImportInfoDateiException(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception holds the underlying read error.
		/// </summary>
		public UngueltigeImportInfoDateiException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
