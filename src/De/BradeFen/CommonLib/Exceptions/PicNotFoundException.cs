using System;


namespace De.BradeFen.CommonLib.Exceptions {

    /// <summary>
    /// Exception für den Fall, dass die PIC nicht gefunden wurde
    /// </summary>
    public class PicNotFoundException : System.ApplicationException {
		public PicNotFoundException(string msg) : base(msg) {}
	}//class
}
