/*
 * Carries one Abschlag's id, date and amount in cents; the DateTime is hidden from XmlSerializer
 * and written instead through a string property as yyyy-MM-dd.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apocash.DTOs
{
	public class Abschlag
	{

		public int id { get; set; }

		[XmlIgnore]
		public DateTime abschlagsdatum { get; set; }

		[XmlElement("abschlagsdatum")]
		public string AbschlagsdatumAsString
		{
			get
			{
				return abschlagsdatum.ToString("yyyy-MM-dd");
			}

			set
			{
				// Parses with DateTime.Parse, so unreadable text throws FormatException.
				abschlagsdatum = DateTime.Parse(value);
			}

		}

		public Int64 abschlagInCent { get; set; }


        public Abschlag()
		{

		}

		public override string ToString()
		{
			return "Abschlag [id=" + id + ", abschlagsdatum=" + abschlagsdatum + ", abschlagInCent=" + abschlagInCent + "]";
		}

	}//end class

}//In namespace: De.BradeFen.CommonLib.Objects.apocash.DTOs
