using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die von der ZI heruntergeladenen Arzneimitteldaten nicht verarbeitet werden konnten
    /// </summary>
    public class UngueltigeOnlineArzneimitteldatenException : System.ApplicationException {
		/// <summary>
		/// Raised when drug data downloaded from the ZI could not be processed.
		/// </summary>
		public UngueltigeOnlineArzneimitteldatenException(string msg) : base(msg) {}
		/// <summary>
		/// Keep the download or parse failure as inner exception.
		/// </summary>
		public UngueltigeOnlineArzneimitteldatenException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
