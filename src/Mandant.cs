/*
 * Maps a client code byte, or a client name matched case-insensitively, to one of four known
 * clients, with 127 marking a name that matches none of them. The is-methods and ToString all
 * branch on that one stored byte, and Equals and GetHashCode also use only the byte. So an
 * instance built from "nrw" equals one built from 2 and lands in the same dictionary slot.
 */
using System;

namespace De.BradeFen.CommonLib.Objects
{
	public class Mandant
	{

		private const byte MANDANT_DORDADEX   = 0;
		private const byte MANDANT_NDT    = 1;
		private const byte MANDANT_NRW    = 2;
		private const byte MANDANT_BERLIN = 3;

		private const string MANDANT_NAME_DORDADEX   = "DORDADEX";
		private const string MANDANT_NAME_NDT    = "NDT";
		private const string MANDANT_NAME_NRW    = "NRW";
		private const string MANDANT_NAME_BERLIN = "BERLIN";

		private   byte mandant;

		/// <summary>
		/// Any byte is accepted, so a value outside 0 to 3, e.g. 9, makes isUnbekannt true.
		/// </summary>
		public Mandant( byte mandant )
		{
			this.mandant = mandant;
		}

		/// <summary>
		/// A null name throws on ToUpper; because the four names differ, at most one check can
		/// match.
		/// </summary>
		public Mandant( String mandantName ) {
			this.mandant = 127; // unbekannt; unknown
			if (mandantName.ToUpper().Equals( MANDANT_NAME_DORDADEX   )) { this.mandant = MANDANT_DORDADEX; }
			if (mandantName.ToUpper().Equals( MANDANT_NAME_NDT    )) { this.mandant = MANDANT_NDT; }
			if (mandantName.ToUpper().Equals( MANDANT_NAME_NRW    )) { this.mandant = MANDANT_NRW; }
			if (mandantName.ToUpper().Equals( MANDANT_NAME_BERLIN )) { this.mandant = MANDANT_BERLIN; }
		}

		/// <summary>
		/// True for every code other than DORDADEX, including the unknown code 127.
		/// </summary>
		public Boolean isAVN() {
			return this.mandant != MANDANT_DORDADEX;
		}

		public Boolean isDORDADEX() {
			return this.mandant == MANDANT_DORDADEX;
		}
		public Boolean isNRW() {
			return this.mandant == MANDANT_NRW;
		}
		public Boolean isNDT() {
			return this.mandant == MANDANT_NDT;
		}
		public Boolean isBerlin() {
			return this.mandant == MANDANT_BERLIN;
		}
		public Boolean isUnbekannt() {
			return !isBerlin() && !isNDT() && !isNRW() && !isDORDADEX();
		}

		/// <summary>
		/// Unknown codes yield text with the number, e.g. 127 gives "Unbekannter Mandant: 127".
		/// Berlin comes back in mixed case, which the name constructor still maps back to code 3.
		/// </summary>
		public override String ToString() {
			switch( mandant )
			{
				case MANDANT_DORDADEX  : return MANDANT_NAME_DORDADEX;
				case MANDANT_NDT   : return MANDANT_NAME_NDT;
				case MANDANT_NRW   : return MANDANT_NAME_NRW;
				case MANDANT_BERLIN: return "Berlin";
			}
			return "Unbekannter Mandant: " + mandant.ToString();
		}

		// FOR DICTIONARY
		public override bool Equals( Object obj )
		{
			// If the refs are identical, return true
			if (ReferenceEquals( this, obj ))
				return true;

			// If the ref is null, return false
			if (obj is null)
				return false;

			// If types don't match, return false
			if (GetType() != obj.GetType())
				return false;

			return this.mandant == ( (Mandant)obj ).mandant;
		}

		// FOR DICTIONARY
		public override int GetHashCode() {
			// The byte widens to int, so each code hashes to itself, which agrees with Equals.
			return this.mandant;
		}
	}
}
