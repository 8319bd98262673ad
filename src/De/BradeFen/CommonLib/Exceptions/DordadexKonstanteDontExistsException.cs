using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die DORDADEX-Konstante nicht existiert
    /// </summary>
    public class DordadexKonstanteDontExistsException : System.ApplicationException {
		public DordadexKonstanteDontExistsException(string msg) : base(msg) {}
	}//class
}
