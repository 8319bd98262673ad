using System;


namespace De.BradeFen.CommonLib.Exceptions {
	
	/// <summary>
	/// Exception um im Importverarbeitungsprozess das fehlen der ersten Datei der folge anzuzeigen,
	/// damit in der GUI hier der Nutzer den Hinweis bekommen kann, das die aktuelle Datei kein Anfang der Folge war
	/// </summary>
	public class RezeptdatenDateiNotFoundException : System.ApplicationException {
		/// <summary>
		/// Thrown so the GUI can tell the user the current file was not the start of the sequence.
		/// </summary>
		public RezeptdatenDateiNotFoundException( string msg ) : base( msg ) {}
		/// <summary>
		/// Wraps the underlying failure; the message should still name the file that was expected
		/// first.
		/// </summary>
		public RezeptdatenDateiNotFoundException( string msg, Exception ex) : base( msg, ex ) {}
	}//class

}//namespace
