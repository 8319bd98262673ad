using System;


namespace De.BradeFen.CommonLib.Exceptions {
	
    /// <summary>
    /// Exception für den Fall, dass eine transfer.info nicht auf dem angegebene Laufwerk gefunden werden konnte (allgemeine Transferinformationen (Minitan))
    /// </summary>
	public class TransferInfoNotFoundOnDriveException : System.ApplicationException {
		/// <summary>
		/// Differs from TransferInfoNotFoundException: here the given drive was searched, not a
		/// specific file path.
		/// </summary>
		public TransferInfoNotFoundOnDriveException(string msg) : base(msg) {}
		/// <summary>
		/// Preserves the drive access error as inner exception.
		/// </summary>
		public TransferInfoNotFoundOnDriveException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
