using System;


namespace De.BradeFen.CommonLib.Exceptions {
	
	/// <summary>
	/// Exception für den Fall einer ungültiger Applikationskonfiguration 
	/// </summary>
	public class InvalidConfigurationException : System.ApplicationException {
		/// <summary>
		/// Raised when the application configuration is invalid.
		/// </summary>
		public InvalidConfigurationException( string msg ) : base( msg ) {}
		/// <summary>
		/// Inner exception keeps the configuration load error.
		/// </summary>
		public InvalidConfigurationException( string msg, System.Exception ex) : base( msg, ex ) {}
	}//class

}//namespace
