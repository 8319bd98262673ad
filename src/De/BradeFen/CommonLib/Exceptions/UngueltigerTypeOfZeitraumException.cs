using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass ein ungültiger Wert für den TypeOfZeitraum auftritt / Übergeben wurde
    /// </summary>
	public class UngueltigerTypeOfZeitraumException : System.ApplicationException {
		/// <summary>
		/// Raised on an invalid TypeOfZeitraum value, whether read or passed in.
		/// </summary>
		public UngueltigerTypeOfZeitraumException(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception keeps the conversion failure.
		/// </summary>
		public UngueltigerTypeOfZeitraumException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
