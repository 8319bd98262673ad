using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die ApoPlaner-Daten nicht gefunden wurden
    /// </summary>
    public class ApoPlanerdatenNotFoundException : System.ApplicationException {
		public ApoPlanerdatenNotFoundException(string msg) : base(msg) {}
	}//class
}
