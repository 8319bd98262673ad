/*
 * Wraps one document id in a public field that XmlSerializer writes as element docId under the
 * root DocId; the empty constructor serves deserialization.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	[XmlRoot("DocId")]
	public class DocId
	{
		[XmlElement("docId")]
		public long docId;

		public DocId()
		{
		}
		
		public DocId(long docId)
		{
			this.docId = docId;
		}

		public long getDocId()
		{
			return this.docId;
		}

		public void setDocId(long docId)
		{
			this.docId = docId;
		}

		public override string ToString()
		{
			return "DocId [docId=" + docId + "]";
		}
	}
}
