using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall eines doppelten Schlüssels beim Einfügen
    /// </summary>
    public class DoppelterSchluesselException : System.ApplicationException {
		public DoppelterSchluesselException(string msg) : base(msg) {}
	}//class
}
