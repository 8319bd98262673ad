/*
 * Carries one PDF together with its identifying numbers as an XML message under a ReklaPdf root.
 * XmlSerializer maps each public field to the element named in its attribute.
 */
using System.Xml.Serialization;
using System.Xml;

namespace De.BradeFen.CommonLib.Objects.Online.Retax {

	[XmlRootAttribute(ElementName = "ReklaPdf")]
	public class ReklaPdf {
		[XmlElement("abrechnungsmonat")]
		public int abrechnungsmonat;// not null
		[XmlElement("ta1")]
		public int ta1;// not null
		[XmlElement("pic")]
		public int pic;// not null
		[XmlElement("apoIK")]
		public int apoIK;// not null
		[XmlElement("stapelId")]
		public long stapelId;// not null
		[XmlElement("kostentraegerIK")]
		public int kostentraegerIK;// not null

		/// <summary>
		/// XmlSerializer writes this byte array as Base64 text inside the element.
		/// </summary>
		[XmlElement("pdfByteData")]
		public byte[] pdfByteData;

		public ReklaPdf() { }

		/// <summary>
		/// Gives only the PDF's length, or null, rather than its bytes.
		/// </summary>
		public override string ToString() {
			return "ReklaPdf [abrechnungsmonat=" + abrechnungsmonat + ", ta1=" + ta1
					+ ", pic=" + pic + ", apoIK=" + apoIK + ", stapelId="
					+ stapelId + ", kostentraegerIK=" + kostentraegerIK
					+ ", length of pdfByteData=" + (pdfByteData != null ? pdfByteData.Length + "" : "null") + "]";
		}

	}
}
