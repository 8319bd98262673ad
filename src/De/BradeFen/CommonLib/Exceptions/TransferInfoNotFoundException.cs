using System;


namespace De.BradeFen.CommonLib.Exceptions {
	

    /// <summary>
    /// Exception für den Fall, dass eine transfer.info nicht als Datei gefunden werden konnte
    /// </summary>
	public class TransferInfoNotFoundException : System.ApplicationException {
		/// <summary>
		/// Means the transfer.info file itself could not be found as a file.
		/// </summary>
		public TransferInfoNotFoundException(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception keeps the original I/O error.
		/// </summary>
		public TransferInfoNotFoundException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
