/*
 * Wraps one file id in a public field that XmlSerializer writes as element fileId under the root
 * FileId; the empty constructor serves deserialization.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	[XmlRoot("FileId")]
	public class FileId
	{
		[XmlElement("fileId")]
		public long fileId;

		public FileId()
		{
		}
		
		public FileId(long fileId)
		{
			this.fileId = fileId;
		}

		public long getFileId()
		{
			return this.fileId;
		}

		public void setFileId(long fileId)
		{
			this.fileId = fileId;
		}

		public override string ToString()
		{
			return "FileId [fileId=" + fileId + "]";
		}
	}
}
