using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die Abrechnung nicht gefunden wurde
    /// </summary>
    public class AbrechnungNotFoundException : System.ApplicationException {
		public AbrechnungNotFoundException(string msg) : base(msg) {}
	}//class
}
