using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die Pflege-Abrechnung nicht gefunden wurde
    /// </summary>
    public class PflegeAbrechnungNotFoundException : System.ApplicationException {
		public PflegeAbrechnungNotFoundException(string msg) : base(msg) {}
	}//class
}
