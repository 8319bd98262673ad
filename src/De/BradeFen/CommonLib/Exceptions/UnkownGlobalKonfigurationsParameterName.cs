using System;


namespace de.bradefen.commonlib.De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass ein unbekannter GlobalKonfigurations-Parametername angegeben wurde
    /// </summary>
    public class UnkownGlobalKonfigurationsParameterName : System.ApplicationException {
		public UnkownGlobalKonfigurationsParameterName(string msg) : base(msg) {}
	}//class
}
