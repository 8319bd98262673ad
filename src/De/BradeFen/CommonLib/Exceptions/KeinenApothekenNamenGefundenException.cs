using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass kein Apothekenname gefunden wurde
    /// </summary>
    public class KeinenApothekenNamenGefundenException : System.ApplicationException {
		public KeinenApothekenNamenGefundenException(string msg) : base(msg) {}
	}//class
}
