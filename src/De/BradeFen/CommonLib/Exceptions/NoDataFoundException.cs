using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass keine Daten gefunden wurden
    /// </summary>
    public class NoDataFoundException : System.ApplicationException {
		public NoDataFoundException(string msg) : base(msg) {}
	}//class
}
