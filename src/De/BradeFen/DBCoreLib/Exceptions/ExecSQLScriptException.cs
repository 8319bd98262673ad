using System;


namespace De.BradeFen.DBCoreLib.Exceptions {

	/// <summary>
	/// Exception für den Fall, dass ein Block (bis zum GO) eines SQL-Scriptes nicht ausgeführt werden kann
	/// </summary>
	public class ExecSQLScriptException : System.ApplicationException {
		public ExecSQLScriptException( string msg ) : base( msg ) {}
	}//class

}//namespace
