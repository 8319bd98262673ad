using System;


namespace De.BradeFen.CommonLib.Exceptions {
	
	/// <summary>
	/// Exception für den Fall, dass die vom RZ per ODBC gelieferten Daten nicht verarbeitet werden können,
	/// da sie z.B. nicht vollständig sind
	/// </summary>
	public class UngueltigeOnlineRezeptdatenException : System.ApplicationException {
		/// <summary>
		/// Raised when data delivered by the RZ over ODBC is unusable, e.g. incomplete.
		/// </summary>
		public UngueltigeOnlineRezeptdatenException(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception keeps the ODBC or conversion error.
		/// </summary>
		public UngueltigeOnlineRezeptdatenException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
