using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass das Schlüsselpaar nicht gefunden wurde
    /// </summary>
    public class PrivatePublicKeyNotFoundException : System.ApplicationException {
		public PrivatePublicKeyNotFoundException(string msg) : base(msg) {}
	}//class
}
