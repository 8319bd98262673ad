using System;

namespace De.BradeFen.CommonLib.Exceptions {
	
	/// <summary>
	/// Exception für den Fall, dass im ApoAbgleich bei der Verarbeitung im Wartungsmodus etwas unvorhergesehenes passiert
	/// </summary>
	public class WartungsException : System.ApplicationException {
		/// <summary>
		/// Like VerarbeitungsException, but only for processing in maintenance mode.
		/// </summary>
		public WartungsException(string msg) : base(msg) {}
		/// <summary>
		/// Keep the underlying error as inner exception.
		/// </summary>
		public WartungsException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
