using System;
using System.IO;

namespace De.BradeFen.CommonLib.Objects
{
	/// <summary>
	/// Repraesentiert die Informationen aus der KeyInfo-Datei 
	/// </summary>
	public class KeyInfoDatei
	{
		/// <summary>
		/// Every date is kept as a number in the form year, month, day, e.g. 20240131, so dates can
		/// be compared with &lt; and &gt;.
		/// </summary>
		private readonly int erstelltAmJJJJMMTT;
		private readonly int gueltigJJJJMMTT;
		private readonly int unGueltigJJJJMMTT;


		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="pathFileName">Pfad und Dateiname der KeyInfo-Datei</param>
		public KeyInfoDatei(string pathFileName)
		{
			// The file must have at least three lines, each holding one whole number. Fewer lines
			// cause IndexOutOfRangeException, and text that is not a number causes
			// FormatException.
			string[] lines = File.ReadAllLines(pathFileName);
			this.erstelltAmJJJJMMTT = Convert.ToInt32(lines[0].Trim());
			this.gueltigJJJJMMTT    = Convert.ToInt32(lines[1].Trim());
			this.unGueltigJJJJMMTT  = Convert.ToInt32(lines[2].Trim());
		}


		/// <summary>
		/// Gueltig-Datum --> GueltigJJJJMMTT
		/// </summary>
		public int GueltigJJJJMMTT
		{
			get { return this.gueltigJJJJMMTT; }
		}


		/// <summary>
		/// ErstelltAmJJJJMMTT
		/// </summary>
		public int ErstelltAmJJJJMMTT
		{
			get { return this.erstelltAmJJJJMMTT; }
		}

		
		/// <summary>
		/// UnGueltig ab dem Datum: UnGueltigJJJJMMTT
		/// </summary>
		public int UnGueltigJJJJMMTT
		{
			get { return this.unGueltigJJJJMMTT; }
		}
	}
}
