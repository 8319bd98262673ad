/*
 * Bundles the inputs and results of one Sonderzahlung for one apoIK and jjmm in a form
 * XmlSerializer can write: each DateTime is ignored and carried instead by a string property in
 * yyyy-MM-dd form.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apocash.DTOs
{

    /// <summary>
    /// Übergabe Objekt für Sonderzahlung
    /// </summary>
	public class SonderzahlungsData
	{

		public int jjmm { get; set; }
		public int apoIK { get; set; }

		/// <summary>
		/// Euro amounts are decimal, while dttBetragInCent further down is a whole number of cents.
		/// </summary>
		public decimal wunschbetragInEuro { get; set; }
	
		[XmlIgnore]
		public DateTime wunschTermin { get; set; }

		[XmlElement("wunschTermin")]
		public string WunschTerminAsString
		{
			get
			{
				return wunschTermin.ToString("yyyy-MM-dd");
			}

			set
			{
				// DateTime.Parse uses the current culture and throws FormatException on unreadable
				// text; the same holds for DatumRestzahlungAsString.
				wunschTermin = DateTime.Parse(value);
			}

		}

		public decimal verfuegbarerBetragInEuro { get; set; }
		public int zinssatz { get; set; }

		public Int64 dttBetragInCent { get; set; }

		[XmlIgnore]
		public DateTime datumRestzahlung{ get; set; }
		[XmlElement("datumRestzahlung")]
		public string DatumRestzahlungAsString
		{
			get
			{
				// The custom pattern drops the time of day on serialization.
				return datumRestzahlung.ToString("yyyy-MM-dd");
			}

			set
			{
				datumRestzahlung = DateTime.Parse(value);
			}

		}
		public bool isAktuellerMonat { get; set; }

        
		public List<Abschlag> listOfAbschlaege { get; set; }


		public SonderzahlungsData()
		{

		}

		public override string ToString()
		{
			return "SonderzahlungsData [jjmm=" + jjmm + ", apoIK=" + apoIK + ", wunschbetragInEuro=" + wunschbetragInEuro + ", wunschTermin=" + wunschTermin + ", verfuegbarerBetragInEuro=" + verfuegbarerBetragInEuro + ", zinssatz=" + zinssatz + ", dttBetragInCent=" + dttBetragInCent + ", datumRestzahlung=" + datumRestzahlung + ", isAktuellerMonat=" + isAktuellerMonat + ", listOfAbschlaege=" + listOfAbschlaege + "]";
		}



    }//end class

}//In namespace: De.BradeFen.CommonLib.Objects.apocash.DTOs
