using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass ein unbekannter Konfigurationsparametername angegeben wurde
    /// </summary>
    public class UnkownKonfigurationsParameterName : System.ApplicationException {
		/// <summary>
		/// Raised for a configuration parameter name that is not known.
		/// </summary>
		public UnkownKonfigurationsParameterName(string msg) : base(msg) {}
		/// <summary>
		/// Inner exception keeps the configuration read error.
		/// </summary>
		public UnkownKonfigurationsParameterName(string msg, System.Exception ex) : base(msg, ex) {}
	}//class
}
