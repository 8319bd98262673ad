using System;

namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass bei einer beantragten Datenübertragung aus dem RZ heraus kein RZ- / Apotheken-Schlüsselpaar gefunden wurde
    /// </summary>
	public class RZPublicKeyNotFoundException : System.ApplicationException {
		/// <summary>
		/// Signals a missing RZ / pharmacy key pair, distinct from the offline / online pair
		/// exception.
		/// </summary>
		public RZPublicKeyNotFoundException(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception carries the original lookup or crypto error.
		/// </summary>
		public RZPublicKeyNotFoundException(string msg, Exception ex) : base(msg, ex) {}
	}//class

}//namespace
