using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall einer ungültigen Apotheken-Info-Datei
    /// </summary>
    public class ApothekenInfoException : System.ApplicationException {
		public ApothekenInfoException(string msg) : base(msg) {}
	}//class
}
