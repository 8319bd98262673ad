using System;


namespace De.BradeFen.CommonLib.Exceptions {
	
	/// <summary>
	/// Exception für den Fall, dass zu einem Rezept kein TIFF-Abbild gefunden werden konnte 
	/// </summary>
	public class TiffImageNotFoundException : System.ApplicationException {
		/// <summary>
		/// Raised per prescription when its TIFF image is missing.
		/// </summary>
		public TiffImageNotFoundException( string msg ) : base( msg ) {}
		/// <summary>
		/// Inner exception holds the file access error, if any.
		/// </summary>
		public TiffImageNotFoundException( string msg, Exception ex) : base( msg, ex ) {}
	}//class

}//namespace
