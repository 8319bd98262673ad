using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass das Schlüsselpaar schon vorhanden ist
    /// </summary>
    public class KeyPaarSchonVorhandenException : System.ApplicationException {
		public KeyPaarSchonVorhandenException(string msg) : base(msg) {}
	}//class
}
