using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass noch keine SendHeaderPIN im Backend hinterlegt ist
    /// </summary>
    public class SendHeaderPinExistiertNichtException : System.ApplicationException {
		/// <summary>
		/// Raised when no SendHeaderPIN is stored in the backend yet, before any transfer can be
		/// sent.
		/// </summary>
		public SendHeaderPinExistiertNichtException(string msg) : base(msg) {}
		/// <summary>
		/// Preserves the backend error that caused the missing PIN to be detected.
		/// </summary>
		public SendHeaderPinExistiertNichtException(string msg, Exception ex) : base(msg, ex) {}
	}//class

}//namespace
