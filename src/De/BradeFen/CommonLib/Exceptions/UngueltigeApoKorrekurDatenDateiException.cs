using System;


namespace De.BradeFen.CommonLib.Exceptions {
	
	/// <summary>
	/// Exception für den Fall, dass eine Datei der Apothekendaten-Korrekturdaten nicht verarbeitet werden kann
	/// </summary>
	public class UngueltigeApoKorrekurDatenDateiException : System.ApplicationException {
		/// <summary>
		/// Raised when a pharmacy correction data file cannot be processed.
		/// </summary>
		public UngueltigeApoKorrekurDatenDateiException( string msg )               : base( msg ) {}
		/// <summary>
		/// Inner exception holds the parse or read error of that file.
		/// </summary>
		public UngueltigeApoKorrekurDatenDateiException( string msg, Exception ex ) : base( msg, ex ) {}
	}//class

}//namespace
