using System;


namespace de.bradefen.commonlib.De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die PDF-Dauerverordnung nicht gefunden wurde
    /// </summary>
    public class PDFDauerverordnungNotFoundException : System.ApplicationException {
		public PDFDauerverordnungNotFoundException(string msg) : base(msg) {}
	}//class
}
