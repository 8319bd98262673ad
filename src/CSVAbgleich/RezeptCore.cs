/*
 * Represents one prescription record shaped for XmlSerializer. Every value is a public field with
 * its own element name, and the public parameterless constructor lets the serializer create
 * instances. Up to seven product lines sit in fields numbered 1 to 7, and dates are kept as
 * strings that are parsed only on demand. Identity rests on imageId alone, and imageStatus is
 * turned into text and a flag. Each field also has a get/set method pair.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.CSVAbgleich
{
	/// <summary>
	/// The explicit root name keeps the XML element "RezeptCore" independent of the class name.
	/// </summary>
	[XmlRoot("RezeptCore")]
	public class RezeptCore
	{
		/// <summary>
		/// XmlSerializer writes public fields, so each of these becomes an element under the name
		/// given in its attribute.
		/// </summary>
		[XmlElement("rowNr")] public long rowNr;
		[XmlElement("imageId")] public long imageId;
		[XmlElement("aesKey")] public String aesKey;
		[XmlElement("auftragsId")] public int auftragsId;
		[XmlElement("apoIK")] public int apoIK;
		[XmlElement("kassenIK")] public int kassenIK;
		/// <summary>
		/// Seven PZN slots. When an element is absent from the XML, the serializer does not assign
		/// that field, so the slot stays 0.
		/// </summary>
		[XmlElement("pzn1")] public long pzn1;
		[XmlElement("pzn2")] public long pzn2;
		[XmlElement("pzn3")] public long pzn3;
		[XmlElement("pzn4")] public long pzn4;
		[XmlElement("pzn5")] public long pzn5;
		[XmlElement("pzn6")] public long pzn6;
		[XmlElement("pzn7")] public long pzn7;
		[XmlElement("versichertenNr")] public String versichertenNr;
		[XmlElement("betriebsstaettenNr")] public String betriebsstaettenNr;
		[XmlElement("arztNrNeu")] public String arztNrNeu;
		/// <summary>
		/// All dates are plain strings; only abgabedatum has a parsing helper in this class.
		/// </summary>
		[XmlElement("geburtsdatum")] public String geburtsdatum;
		[XmlElement("abgabedatum")] public String abgabedatum;
		[XmlElement("ausstellungsdatum")] public String ausstellungsdatum;
		[XmlElement("sendedatum")] public String sendedatum;
		/// <summary>
		/// The seven taxe slots are doubles, and those absent from the XML stay 0.0.
		/// </summary>
		[XmlElement("taxe1")] public double taxe1;
		[XmlElement("taxe2")] public double taxe2;
		[XmlElement("taxe3")] public double taxe3;
		[XmlElement("taxe4")] public double taxe4;
		[XmlElement("taxe5")] public double taxe5;
		[XmlElement("taxe6")] public double taxe6;
		[XmlElement("taxe7")] public double taxe7;
		/// <summary>
		/// The seven packungen slots follow the same numbering as the pzn and taxe slots.
		/// </summary>
		[XmlElement("packungen1")] public int packungen1;
		[XmlElement("packungen2")] public int packungen2;
		[XmlElement("packungen3")] public int packungen3;
		[XmlElement("packungen4")] public int packungen4;
		[XmlElement("packungen5")] public int packungen5;
		[XmlElement("packungen6")] public int packungen6;
		[XmlElement("packungen7")] public int packungen7;
		[XmlElement("muster16Id")] public int muster16Id;
		[XmlElement("jjmm")] public int jjmm;
		/// <summary>
		/// Only 95 and 98 have text in getImageStatusAsText, while the flag method treats every
		/// value other than 0 and 2 as set.
		/// </summary>
		[XmlElement("imageStatus")] public int imageStatus;

		/// <summary>
		/// XmlSerializer needs this public parameterless constructor; numeric fields start at 0 and
		/// strings at null.
		/// </summary>
		public RezeptCore()
		{
		}

		/// <summary>
		/// Each accessor pair reads or writes the public field directly, without validation, so
		/// using the method or the field has the same effect.
		/// </summary>
		public long getRowNr()
		{
			return rowNr;
		}

		public void setRowNr(long rowNr)
		{
			this.rowNr = rowNr;
		}

		public long getImageId()
		{
			return imageId;
		}

		/// <summary>
		/// imageId drives Equals and GetHashCode, so changing it while the object is in a hash set
		/// or dictionary leaves it filed under its old hash.
		/// </summary>
		public void setImageId(long imageId)
		{
			this.imageId = imageId;
		}

		public int getAuftragsId()
		{
			return auftragsId;
		}

		public void setAuftragsId(int auftragsId)
		{
			this.auftragsId = auftragsId;
		}

		public int getApoIK()
		{
			return apoIK;
		}

		public void setApoIK(int apoIK)
		{
			this.apoIK = apoIK;
		}

		public int getKassenIK()
		{
			return kassenIK;
		}

		public void setKassenIK(int kassenIK)
		{
			this.kassenIK = kassenIK;
		}

		public long getPzn1()
		{
			return pzn1;
		}

		public void setPzn1(long pzn1)
		{
			this.pzn1 = pzn1;
		}

		public long getPzn2()
		{
			return pzn2;
		}

		public void setPzn2(long pzn2)
		{
			this.pzn2 = pzn2;
		}

		public long getPzn3()
		{
			return pzn3;
		}

		public void setPzn3(long pzn3)
		{
			this.pzn3 = pzn3;
		}

		public long getPzn4()
		{
			return pzn4;
		}

		public void setPzn4(long pzn4)
		{
			this.pzn4 = pzn4;
		}

		public long getPzn5()
		{
			return pzn5;
		}

		public void setPzn5(long pzn5)
		{
			this.pzn5 = pzn5;
		}

		public long getPzn6()
		{
			return pzn6;
		}

		public void setPzn6(long pzn6)
		{
			this.pzn6 = pzn6;
		}

		public long getPzn7()
		{
			return pzn7;
		}

		public void setPzn7(long pzn7)
		{
			this.pzn7 = pzn7;
		}

		public String getVersichertenNr()
		{
			return versichertenNr;
		}

		public void setVersichertenNr(String versichertenNr)
		{
			this.versichertenNr = versichertenNr;
		}

		public String getBetriebsstaettenNr()
		{
			return betriebsstaettenNr;
		}

		public void setBetriebsstaettenNr(String betriebsstaettenNr)
		{
			this.betriebsstaettenNr = betriebsstaettenNr;
		}

		public String getArztNrNeu()
		{
			return arztNrNeu;
		}

		public void setArztNrNeu(String arztNrNeu)
		{
			this.arztNrNeu = arztNrNeu;
		}

		public String getGeburtsdatum()
		{
			return geburtsdatum;
		}

		public void setGeburtsdatum(String geburtsdatum)
		{
			this.geburtsdatum = geburtsdatum;
		}

		/// <summary>
		/// Returns the raw string; getAbgabedatumAsDateTime parses it.
		/// </summary>
		public String getAbgabedatum()
		{
			return abgabedatum;
		}

		public void setAbgabedatum(String abgabedatum)
		{
			this.abgabedatum = abgabedatum;
		}

		public String getAusstellungsdatum()
		{
			return ausstellungsdatum;
		}

		public void setAusstellungsdatum(String ausstellungsdatum)
		{
			this.ausstellungsdatum = ausstellungsdatum;
		}

		public String getSendedatum()
		{
			return sendedatum;
		}

		public void setSendedatum(String sendedatum)
		{
			this.sendedatum = sendedatum;
		}

		public double getTaxe1()
		{
			return taxe1;
		}

		public void setTaxe1(double taxe1)
		{
			this.taxe1 = taxe1;
		}

		public double getTaxe2()
		{
			return taxe2;
		}

		public void setTaxe2(double taxe2)
		{
			this.taxe2 = taxe2;
		}

		public double getTaxe3()
		{
			return taxe3;
		}

		public void setTaxe3(double taxe3)
		{
			this.taxe3 = taxe3;
		}

		public double getTaxe4()
		{
			return taxe4;
		}

		public void setTaxe4(double taxe4)
		{
			this.taxe4 = taxe4;
		}

		public double getTaxe5()
		{
			return taxe5;
		}

		public void setTaxe5(double taxe5)
		{
			this.taxe5 = taxe5;
		}

		public double getTaxe6()
		{
			return taxe6;
		}

		public void setTaxe6(double taxe6)
		{
			this.taxe6 = taxe6;
		}

		public double getTaxe7()
		{
			return taxe7;
		}

		public void setTaxe7(double taxe7)
		{
			this.taxe7 = taxe7;
		}

		public int getPackungen1()
		{
			return packungen1;
		}

		public void setPackungen1(int packungen1)
		{
			this.packungen1 = packungen1;
		}

		public int getPackungen2()
		{
			return packungen2;
		}

		public void setPackungen2(int packungen2)
		{
			this.packungen2 = packungen2;
		}

		public int getPackungen3()
		{
			return packungen3;
		}

		public void setPackungen3(int packungen3)
		{
			this.packungen3 = packungen3;
		}

		public int getPackungen4()
		{
			return packungen4;
		}

		public void setPackungen4(int packungen4)
		{
			this.packungen4 = packungen4;
		}

		public int getPackungen5()
		{
			return packungen5;
		}

		public void setPackungen5(int packungen5)
		{
			this.packungen5 = packungen5;
		}

		public int getPackungen6()
		{
			return packungen6;
		}

		public void setPackungen6(int packungen6)
		{
			this.packungen6 = packungen6;
		}

		public int getPackungen7()
		{
			return packungen7;
		}

		public void setPackungen7(int packungen7)
		{
			this.packungen7 = packungen7;
		}

		public String getAesKey()
		{
			return aesKey;
		}

		public void setAesKey(String aesKey)
		{
			this.aesKey = aesKey;
		}

		public int getMuster16Id()
		{
			return muster16Id;
		}

		public void setMuster16Id(int muster16Id)
		{
			this.muster16Id = muster16Id;
		}

		public int getJjmm()
		{
			return jjmm;
		}

		public void setJjmm(int jjmm)
		{
			this.jjmm = jjmm;
		}

		public int getImageStatus()
		{
			return imageStatus;
		}

		/// <summary>
		/// Accepts any int; no range check is made against the codes known to the status methods.
		/// </summary>
		public void setImageStatus(int imageStatus)
		{
			this.imageStatus = imageStatus;
		}

		public override String ToString()
		{
			// Prints all 37 fields in declaration order, except that imageStatus comes before
			// jjmm.
			return "RezeptCore [rowNr=" + rowNr + ", imageId=" + imageId + ", aesKey=" + aesKey + ", auftragsId="
                + auftragsId + ", apoIK=" + apoIK + ", kassenIK=" + kassenIK + ", pzn1=" + pzn1 + ", pzn2="
                + pzn2 + ", pzn3=" + pzn3 + ", pzn4=" + pzn4 + ", pzn5=" + pzn5 + ", pzn6=" + pzn6 + ", pzn7=" + pzn7
				+ ", versichertenNr=" + versichertenNr + ", betriebsstaettenNr=" + betriebsstaettenNr + ", arztNrNeu="
                + arztNrNeu + ", geburtsdatum=" + geburtsdatum + ", abgabedatum=" + abgabedatum
				+ ", ausstellungsdatum=" + ausstellungsdatum + ", sendedatum=" + sendedatum + ", taxe1=" + taxe1
				+ ", taxe2=" + taxe2
				+ ", taxe3=" + taxe3 + ", taxe4=" + taxe4 + ", taxe5=" + taxe5 + ", taxe6=" + taxe6 + ", taxe7=" + taxe7
                + ", packungen1=" + packungen1 + ", packungen2=" + packungen2 + ", packungen3=" + packungen3
                + ", packungen4=" + packungen4 + ", packungen5=" + packungen5 + ", packungen6=" + packungen6
				+ ", packungen7=" + packungen7 + ", muster16Id=" + muster16Id + ", imageStatus=" + imageStatus
				+ ", jjmm=" + jjmm + "]";
		}

		public override bool Equals(object obj)
		{
			RezeptCore rezeptCore = obj as RezeptCore;
			// Records with the same imageId are equal even if every other field differs, so a set
			// keeps only one record per image.
			return rezeptCore != null &&
			       imageId == rezeptCore.imageId;
		}

		public override int GetHashCode()
		{
			// Uses only imageId, which keeps it consistent with Equals.
			return 377116911 + imageId.GetHashCode();
		}

		// Erwartet Datumsformat "dd.MM.yyyy"
		public DateTime getAbgabedatumAsDateTime()
		{
			// Parsing is left to Tools; how null or malformed text is handled is decided there.
			return Tools.getDateTimeFromDDpMMpYYYY(abgabedatum);
		}

		public String getImageStatusAsText()
		{
			// Values other than 95 and 98, including 0, give an empty string.
			switch (imageStatus)
			{
				case 95: return "Rückläufer";
				case 98: return "Wiedereinreicher";
			}
			return "";
		}

		public bool isImageStatusOfRuecklaeuferOrWiedereinreicher()
		{
			// True for every status except 0 and 2. For example, 95, 98 and also 5 give true, even
			// though 5 has no text in getImageStatusAsText.
			return (imageStatus != 0 && imageStatus != 2);
		}
	}
}
