using System;

namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass eine Signatur im Transferformat zum RZ gefunden wurde, die falsch ist
    /// </summary>
    public class SignaturUngueltigException : System.ApplicationException {
		/// <summary>
		/// Means a signature was found in the transfer format but did not verify.
		/// </summary>
		public SignaturUngueltigException(string msg) : base(msg) {}
		/// <summary>
		/// Keep the verification error as inner exception for diagnosis.
		/// </summary>
		public SignaturUngueltigException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class
}
