using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall eines Fehlers beim Online-Schlüsselpaar
    /// </summary>
    public class PrivatePublicOnlineKeyException : System.ApplicationException {
		public PrivatePublicOnlineKeyException(string msg) : base(msg) {}
	}//class
}
