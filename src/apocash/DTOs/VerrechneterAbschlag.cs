/*
 * Records how many cents of one Abschlag, identified by id, were offset.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apocash.DTOs
{
	public class VerrechneterAbschlag
	{

		public int id { get; set; }

		public Int64 verrechneterAbschlagsbetragInCent { get; set; }

        public VerrechneterAbschlag()
		{

		}

		/// <summary>
		/// Equality and the hash depend only on id, so two entries with the same id but different
		/// amounts count as equal, for example in a HashSet.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as VerrechneterAbschlag;
			return other != null && this.id == other.id;
		}

		public override int GetHashCode()
		{
			return 1877310944 + id.GetHashCode();
		}

		public override string ToString()
		{
			return "VerrechneterAbschlag [id=" + id + ", verrechneterAbschlagsbetragInCent=" + verrechneterAbschlagsbetragInCent + "]";
		}


    }

}
