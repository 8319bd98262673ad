using System;



namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass eine Datei der Rezeptdaten nicht verarbeitet werden kann
    /// </summary>
    public class UngueltigeRezeptdatenDateiException : System.ApplicationException {
		/// <summary>
		/// Raised when a prescription data file cannot be processed.
		/// </summary>
		public UngueltigeRezeptdatenDateiException(string msg) : base(msg) {}
		/// <summary>
		/// Preserves the original read or parse error as inner exception.
		/// </summary>
		public UngueltigeRezeptdatenDateiException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
