using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die Daten der bekannten Arzneimittel nicht verarbeitet werden konnten
    /// </summary>
	public class UngueltigeArzneimitteldatenDateiException : System.ApplicationException {
		/// <summary>
		/// Raised when the known drug data file could not be processed.
		/// </summary>
		public UngueltigeArzneimitteldatenDateiException( string msg )               : base( msg ) {}
		/// <summary>
		/// Inner exception carries the original read or parse failure.
		/// </summary>
		public UngueltigeArzneimitteldatenDateiException( string msg, Exception ex ) : base( msg, ex ) {}
	}//class

}//namespace
