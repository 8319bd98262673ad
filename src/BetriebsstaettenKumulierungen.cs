/*
 * Specialises Kumulierungen for Betriebsstaetten: each constructor passes its period, given as a
 * year-month number, as year and quarter, or as a year string, to the base constructor together
 * with the fixed type TYPE_BETRIEBSSTAETTEN_KUMULIERUNG.
 */
using System;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;


namespace De.BradeFen.CommonLib.Objects
{
	/// <summary>
	/// Beschreibung von Betriebsstaettenkumulierungs.
	/// </summary>
	public class BetriebsstaettenKumulierungen : Kumulierungen
	{
		/////////////////////////////////////////////////////////////////////
		// Standard-Konstruktoren
		/////////////////////////////////////////////////////////////////////
		public BetriebsstaettenKumulierungen(int jjjjmm) : base(jjjjmm, TYPE_BETRIEBSSTAETTEN_KUMULIERUNG)
		{
		}

		public BetriebsstaettenKumulierungen(int jjjj, int quartal) : base(jjjj, quartal, TYPE_BETRIEBSSTAETTEN_KUMULIERUNG)
		{
		}

		public BetriebsstaettenKumulierungen(String jahrJJJJ) : base(jahrJJJJ, TYPE_BETRIEBSSTAETTEN_KUMULIERUNG)
		{
		}
	}
}
