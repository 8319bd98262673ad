using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die Datenbank einen unbekanntes Kennzahlen-Typ enthält / abfragt
    /// </summary>
    public class UngueltigeTypeOfKennzahl : System.ApplicationException {
		/// <summary>
		/// Raised when the database holds or queries an unknown key figure type.
		/// </summary>
		public UngueltigeTypeOfKennzahl(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception carries the database or conversion error.
		/// </summary>
		public UngueltigeTypeOfKennzahl(string msg, System.Exception ex) : base(msg, ex) {}
	}//class

}//namespace
