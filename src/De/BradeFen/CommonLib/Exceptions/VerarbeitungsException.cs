using System;

namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass im ApoAbgleich bei der Verarbeitung etwas unvorhergesehenes passiert
    /// </summary>
    public class VerarbeitungsException : System.ApplicationException {
		/// <summary>
		/// Raised for unforeseen failures during ApoAbgleich processing.
		/// </summary>
		public VerarbeitungsException(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception holds the unexpected error.
		/// </summary>
		public VerarbeitungsException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
