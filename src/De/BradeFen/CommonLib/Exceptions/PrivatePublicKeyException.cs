using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall eines Fehlers beim Schlüsselpaar
    /// </summary>
    public class PrivatePublicKeyException : System.ApplicationException {
		public PrivatePublicKeyException(string msg) : base(msg) {}
	}//class
}
