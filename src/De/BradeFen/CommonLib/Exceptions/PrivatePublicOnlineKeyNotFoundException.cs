using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass bei einer beantragten Datenübertragung aus dem RZ heraus kein Offline- / Online-Schlüsselpaar gefunden wurde
    /// </summary>
    public class PrivatePublicOnlineKeyNotFoundException : System.ApplicationException {
		/// <summary>
		/// Derives from ApplicationException, so callers catching ArgumentException or
		/// SystemException never see it; catch this type explicitly.
		/// </summary>
		public PrivatePublicOnlineKeyNotFoundException(string msg) : base(msg) {}
		/// <summary>
		/// Keep the cause as inner exception so the underlying key lookup failure stays visible.
		/// </summary>
		public PrivatePublicOnlineKeyNotFoundException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
