/*
 * Maps one XML record that ties a versichertenNr and a pzn to a pic, stapelId, apoIK and jjjjmm.
 * MedCheckResource groups these records under the text of versichertenNr followed by pzn.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.MedCheck {
	[XmlRoot("ImageAccess")]
	public class ImageAccess {
		[XmlElement("versichertenNr")]
		public string versichertenNr;
		[XmlElement("pzn")]
		public long pzn;
		[XmlElement("apoIK")]
		public int apoIK;
		[XmlElement("jjjjmm")]
		public int jjjjmm;
		[XmlElement("pic")]
		public int pic;
		[XmlElement("stapelId")]
		public long stapelId;

		public ImageAccess() { }

		/// <summary>
		/// Lists every field, including versichertenNr, in a single bracketed line.
		/// </summary>
		public override string ToString() {
			return "ImageAccess [versichertenNr=" + versichertenNr + ", pzn=" + pzn + ", apoIK=" + apoIK + ", jjjjmm=" + jjjjmm + ", pic=" + pic + ", stapelId=" + stapelId + "]";
		}
	}
}
