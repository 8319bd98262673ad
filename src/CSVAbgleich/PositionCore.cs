/*
 * Represents one prescription position with its image id, key, product data, period and CSV match
 * status. A match is recorded by storing a string in CsvZugeordneterSHA224Hashcode, and StatusCsv
 * lists the kinds of outcome. Equality identifies a position by image id, position number and
 * period alone, and GetHashCode combines the same three values.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.CSVAbgleich
{
	public class PositionCore
	{
		private long imageId = 0;
		private String aesKey;
		private long pzn = 0;
		private int packungen = 0;
		private int position = 0;
		private String bezeichnung;
		private double taxe = 0.0;
		private DateTime abgabedatum;
		private StatusCsv status;
		private int muster16Id = 0;
		private int jjmm = 0;

		public long ImageId
		{
			get => imageId;
			set => imageId = value;
		}

		public long Pzn
		{
			get => pzn;
			set => pzn = value;
		}

		public int Packungen
		{
			get => packungen;
			set => packungen = value;
		}

		public int Position
		{
			get => position;
			set => position = value;
		}

		public string Bezeichnung
		{
			get => bezeichnung;
			set => bezeichnung = value;
		}

		public double Taxe
		{
			get => taxe;
			set => taxe = value;
		}

		public DateTime Abgabedatum
		{
			get => abgabedatum;
			set => abgabedatum = value;
		}

		public StatusCsv Status
		{
			get => status;
			set => status = value;
		}

		public string AesKey
		{
			get => aesKey;
			set => aesKey = value;
		}

		public int Muster16Id
		{
			get => muster16Id;
			set => muster16Id = value;
		}

		public int Jjmm
		{
			get => jjmm;
			set => jjmm = value;
		}

		public String CsvZugeordneterSHA224Hashcode
		{
			get => csvZugeordneterSHA224Hashcode;
			set => csvZugeordneterSHA224Hashcode = value;
		}

		/// <summary>
		/// Empty by default, so a newly built position counts as unassigned.
		/// </summary>
		private String csvZugeordneterSHA224Hashcode = "";

		public PositionCore(long imageId, String aesKey, long pzn, int packungen, int position,
			String bezeichnung, double taxe, DateTime abgabedatum, int muster16Id, int jjmm, StatusCsv status)
		{
			this.imageId = imageId;
			this.aesKey = aesKey;
			this.pzn = pzn;
			this.packungen = packungen;
			this.position = position;
			this.bezeichnung = bezeichnung;
			this.taxe = taxe;
			this.abgabedatum = abgabedatum;
			this.muster16Id = muster16Id;
			this.jjmm = jjmm;
			this.status = status;
		}

		public override bool Equals(object obj)
		{
			PositionCore row = obj as PositionCore;
			// Positions with the same image, position and period are equal, whatever their product
			// data or status.
			return row != null &&
			       imageId == row.imageId &&
			       position == row.position &&
			       jjmm == row.jjmm;
		}

		public override int GetHashCode()
		{
			int hashCode = -90320032;
			hashCode = hashCode * -1521134295 + imageId.GetHashCode();
			hashCode = hashCode * -1521134295 + position.GetHashCode();
			hashCode = hashCode * -1521134295 + jjmm.GetHashCode();
			return hashCode;
		}

		public bool IsZugeordnet()
		{
			// Null and "" both mean unassigned; any other value counts as assigned, whatever
			// Status says.
			return (csvZugeordneterSHA224Hashcode != null && csvZugeordneterSHA224Hashcode != "");
		}

		/// <summary>
		/// The numbers are given explicitly, so conversions to and from int do not depend on
		/// declaration order. 0 is also the value of an unset field.
		/// </summary>
		public enum StatusCsv
		{
			NichtZugeordnet = 0,
			Aufgehoben = 1,
			ErledigtOhneZuordnung = 2,
			ManuellZugeordnet = 3,
			ZugeordnetPznAbgabedatumM16Id = 4,
			ZugeordnetPznM16Id = 5,
			ZugeordnetPznAbgabedaumTaxe = 6,
			ZugeordnetAbgabedatumM16Id = 7,
			ZugeordnetM16Id = 8,
			ZugeordnetPznAbgabedatum = 9,
			ZugeordnetPzn = 10
		}
	}
}
