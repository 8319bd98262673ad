using System;


namespace De.BradeFen.DBCoreLib.Exceptions {

	/// <summary>
	/// Exception für den Fall, dass keine Verbindung zur MS-SQL-Server Datenbank aufgebaut werden kann
	/// </summary>
	public class MSSQLException : System.ApplicationException {
		public MSSQLException( string msg ) : base( msg ) {}
	}//class

}//namespace
