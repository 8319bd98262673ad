using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die Apothekengruppe nicht gefunden wurde
    /// </summary>
    public class ApothekengruppeNotFoundException : System.ApplicationException {
		public ApothekengruppeNotFoundException(string msg) : base(msg) {}
	}//class
}
