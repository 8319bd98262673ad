using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass eine Benutzergruppe angegeben wurde, die nicht auf dem System installiert ist
    /// </summary>
	public class UnkownBenutzergruppeException : System.ApplicationException {
		/// <summary>
		/// Raised when the given user group is not installed on the system.
		/// </summary>
		public UnkownBenutzergruppeException(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception keeps the system lookup error.
		/// </summary>
		public UnkownBenutzergruppeException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
