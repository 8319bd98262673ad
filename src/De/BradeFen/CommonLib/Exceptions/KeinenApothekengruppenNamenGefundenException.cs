using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass kein Apothekengruppenname gefunden wurde
    /// </summary>
    public class KeinenApothekengruppenNamenGefundenException : System.ApplicationException {
		public KeinenApothekengruppenNamenGefundenException(string msg) : base(msg) {}
	}//class
}
