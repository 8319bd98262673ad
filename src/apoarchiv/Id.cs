/*
 * Holds an id with an apoIK as public fields, mapped to the XML elements id and apoIK.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	[XmlRoot("Id")]
	public class Id
	{
		[XmlElement("id")]
		public long id;

		[XmlElement("apoIK")]
		public long apoIK;

		public Id(long id, long apoIK)
		{
			this.id = id;
			this.apoIK = apoIK;
		}
	}
}
