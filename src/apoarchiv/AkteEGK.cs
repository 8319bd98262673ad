using System;
using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib.Objects.apoarchiv;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	/// <summary>
	/// 14.10.2015
	/// Kapselt die Eventualitaet: EGK als Kostentraeger Versicherungskarte, auf dem  in der 2. Zeile der VersichertenNr der Kasaa||enIK
	/// kombinaert erscheinen, als auch den Fall, dass nur eine gueltige VersichertenNr in der 1. Zeile in der Akte vermerkt ist.
	/// </summary>
	public class AkteEGK
	{
		private string data;
		private string egk = "";
		private string versNr = "";
		private string kassenIK = "";
		
		public AkteEGK(string data)
		{
			// All spaces are removed before parsing, so "123 4/567" is read as "1234/567". Passing
			// null throws.
			this.data = data.Replace(" ", "");  // 11.11.2015: Plausi bei AkteEGK() - VersNr und KZR haben Leerzeichen und muessen erstmal rausgeworfen werden,da es sonst spaeter fehlschlaegt!
			initData();
		}

		private void initData()
		{
			// If there is no slash, IndexOf returns -1 and Substring(0, -1) throws. With
			// "A123/456", versNr is "A123" and kassenIK is "456".
			int posSlash = data.IndexOf("/");  // falls nicht vorhanden, dann exception!
			versNr = data.Substring(0, posSlash);
			kassenIK = data.Substring(posSlash+1, data.Length - posSlash -1); 
			
			// The first character is checked against the range 48 to 57, which is '0' to '9'. An
			// empty versNr, as in "/456", throws here.
			int result = Convert.ToInt16(versNr[0]);
			if(result >= 48 && result <= 57) 
			{  
				egk = ""; return;  
			} 
			else
			{ 
				// besonders wichtig: Ist kein Versichertennummer sondern Kostenträger-Versicherungskarte eingepflegt worden, dann ist hier die Fallunterscheidung, <br>
				// ob diese beim Import neu gesetzt werden muss oder nicht! Beispiel: AOK-Card und IKK-KG
				egk = versNr.ToUpper(); 
			}
		}
		
		/// Return true, wenn Versichertennummer oder Kostenträger-Versicherungskarte mindestens 10 Zeichen hat
		public bool isEGK()
		{
			return egk.Length >= 10;
		}

		/// Returns Arzt Versichertennummer oder Kostenträger-Versicherungskarte
		public string getEGK()
		{
			return egk;
		}
		
		/// Returns VersNr und KassenIK, getrennt durch '-'
		public string getVersNr_KassenIK()
		{
			return versNr+"-"+kassenIK;
		}
		
		public string getVersNr()
		{
			return versNr;
		}
		
		public string getKassenIK()
		{
			return kassenIK;
		}
	}
}
