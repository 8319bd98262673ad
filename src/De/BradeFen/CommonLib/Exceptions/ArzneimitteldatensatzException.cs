using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall eines Fehlers beim Arzneimitteldatensatz
    /// </summary>
    public class ArzneimitteldatensatzException : System.ApplicationException {
		public ArzneimitteldatensatzException(string msg) : base(msg) {}
		public ArzneimitteldatensatzException(string msg, System.Exception ex) : base(msg, ex) {}
	}//class
}
