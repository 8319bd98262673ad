using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die PDF-Abrechnung nicht gefunden wurde
    /// </summary>
    public class PDFAbrechnungNotFoundException : System.ApplicationException {
		public PDFAbrechnungNotFoundException(string msg) : base(msg) {}
	}//class
}
