using System;


namespace De.BradeFen.CommonLib.Exceptions {
	
	/// <summary>
	/// Exception für den Fall, dass eine Datei der Positionsdaten nicht verarbeitet werden kann
	/// </summary>
	public class UngueltigePositionsdatenDateiException : System.ApplicationException {

		/// <summary>
		/// Raised when a position data file cannot be processed.
		/// </summary>
		public UngueltigePositionsdatenDateiException(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception holds the underlying file error.
		/// </summary>
		public UngueltigePositionsdatenDateiException(string msg, Exception ex) : base(msg, ex) {}

	}//class

}//namespace
