/*
 * Holds an aktenId, apoIK, last action, SHA-224 hash string and change date, serialized by
 * XmlSerializer under the root element Akte with the element names given in the attributes.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	
	[XmlRoot("Akte")]
	public class CheckForSync
	{
		[XmlElement("akteId")]
		public long aktenId;
		
		[XmlElement("apoIK")]
		public long apoIK;
		
		[XmlElement("lastAction")]
		public string lastAction;
		
		[XmlElement("sha224Hash")]
		public string sha224Hash;
		
		[XmlElement("lastChangeDate")]
		public string lastChangeDate;
		
		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create the object during
		/// deserialization.
		/// </summary>
		public CheckForSync()
		{
		}
		
		public CheckForSync(long aktenId, int apoIK, string lastAction, string sha224Hash, string lastChangeDate)
		{
			this.aktenId = aktenId;
			this.apoIK = apoIK;
			this.lastAction = lastAction;
			this.sha224Hash = sha224Hash;
			this.lastChangeDate = lastChangeDate;
		}

		/// <summary>
		/// Turns the DateTime into the string form kept in lastChangeDate through
		/// Tools.getApoarchivDateTimeAsString; getLastChangeDate parses it back with the matching
		/// Tools method.
		/// </summary>
		public CheckForSync(long aktenId, int apoIK, string lastAction, string sha224Hash, DateTime lastChangeDate)
		{
			this.aktenId = aktenId;
			this.apoIK = apoIK;
			this.lastAction = lastAction;
			this.sha224Hash = sha224Hash;
			// im ApoArchiv ist das Datumsformat des GALRAZO Systems vorgegeben!
			this.lastChangeDate = Tools.getApoarchivDateTimeAsString(lastChangeDate);
		}
		
		public DateTime getLastChangeDate()
		{
			return Tools.getApoarchivDateTimeFromString(lastChangeDate);
		}
		
	}
	
}
