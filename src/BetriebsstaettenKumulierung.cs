using System;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
	/// <summary>
	/// Beschreibung: Enthaelt die Informationen zu einer speziellen kumulierten
	/// Betriebsstätten
	/// </summary>
	public class BetriebsstaettenKumulierung : Kumulierung
	{
		readonly string apoIK;
		readonly string betriebsstaettenNr; // abhaengig vom Identifier

		/////////////////////////////////////////////////////////////////////
		// Standard-Konstruktoren
		/////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Der Standard-Konstruktor geht von einem Jahr sowie einem
		/// Quartal aus. Quartal wird in diesem Fall aus Monat errechnet.
		/// </summary>
		/// <param name="identifier"></param>
		/// <param name="jjjjmm"></param>
		public BetriebsstaettenKumulierung(String identifier, int jjjjmm)
			:
			base(identifier, jjjjmm, TYPE_BETRIEBSSTAETTEN_KUMULIERUNG)
		{
			// The identifier is split at the first '-'. For example "1234-5" gives ApoIK "1234"
			// and BetriebsstaettenNr "5", and "1234-5-6" keeps "5-6" as the number. Without a '-',
			// IndexOf returns -1 and Substring throws ArgumentOutOfRangeException. Any base-class
			// work done before this point has then already happened.
			this.apoIK = identifier.Substring(0, identifier.IndexOf('-'));
			this.betriebsstaettenNr = identifier.Substring(identifier.IndexOf('-') + 1);
		}

		/// <summary>
		/// Konstruktor nimmt explizit Jahr und Quartal entgegen
		/// </summary>
		/// <param name="identifier"></param>
		/// <param name="jjjj"></param>
		/// <param name="quartal"></param>
		public BetriebsstaettenKumulierung(String identifier, int jjjj, byte quartal)
			:
			base(identifier, jjjj, quartal, TYPE_BETRIEBSSTAETTEN_KUMULIERUNG)
		{
			// Same split as in the month constructor. Only the period passed to the base differs.
			this.apoIK = identifier.Substring(0, identifier.IndexOf('-'));
			this.betriebsstaettenNr = identifier.Substring(identifier.IndexOf('-') + 1);
		}

		public BetriebsstaettenKumulierung(String identifier, String jahrJJJJ)
			:
			base(identifier, jahrJJJJ, TYPE_BETRIEBSSTAETTEN_KUMULIERUNG)
		{
			// Same split, here for a whole year given as a string.
			this.apoIK = identifier.Substring(0, identifier.IndexOf('-'));
			this.betriebsstaettenNr = identifier.Substring(identifier.IndexOf('-') +1);
		}

		/////////////////////////////////////////////////////////////////////
		// Properties
		/////////////////////////////////////////////////////////////////////
		public string ApoIK { get { return this.apoIK; } }
		public string BetriebsstaettenNr { get { return this.betriebsstaettenNr; } }
	}
}
