using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass keine Instanz der Konfiguration verfügbar ist
    /// </summary>
    public class NoInstanceOfKonfigurationAvailable : System.ApplicationException {
		public NoInstanceOfKonfigurationAvailable(string msg) : base(msg) {}
	}//class
}
