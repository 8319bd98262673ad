using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass im Importverarbeitungsprozess auf ein unbekanntes / nicht implementiertes ImportKennzeichen gestoßen wird
    /// </summary>
    public class UnbekanntesImportKennzeichenException : System.ApplicationException {
		/// <summary>
		/// Raised on an ImportKennzeichen that is unknown or has no implementation yet.
		/// </summary>
		public UnbekanntesImportKennzeichenException(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception keeps the parsing error that revealed the flag.
		/// </summary>
		public UnbekanntesImportKennzeichenException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
