/*
 * XML message under a ReklaReceived root with five integer fields, whose equality and hash code
 * depend only on vorgangsId.
 */
using System.Xml.Serialization;
using System;

namespace De.BradeFen.CommonLib.Objects.Online.Retax {

	[XmlRootAttribute(ElementName = "ReklaReceived")]
	public class ReklaReceived {

		[XmlElement("vorgangsId")]
		public int vorgangsId;
		[XmlElement("abrechnungsmonat")]
		public int abrechnungsmonat;
		[XmlElement("ta1")]
		public int ta1;
		[XmlElement("sqlServerId")]
		public int sqlServerId;
		[XmlElement("apoIK")]
		public int apoIK;

		public ReklaReceived() { }

		public ReklaReceived(int vorgangsId, int abrechnungsmonat, int ta1, int sqlServerId, int apoIK) {
			this.vorgangsId = vorgangsId;
			this.abrechnungsmonat = abrechnungsmonat;
			this.ta1 = ta1;
			this.sqlServerId = sqlServerId;
			this.apoIK = apoIK;

		}

		/// <summary>
		/// Two instances with the same vorgangsId are equal even when the other four fields differ,
		/// so a HashSet keeps only the first one added.
		/// </summary>
		public override bool Equals(Object obj) {
			ReklaReceived other = obj as ReklaReceived;
			if (other == null) {
				return false;
			} else {
				return this.vorgangsId == other.vorgangsId;
			}
		}

		/// <summary>
		/// Built from vorgangsId alone, matching Equals, so equal instances share a hash code.
		/// </summary>
		public override int GetHashCode() {
			return 1913286341 + vorgangsId.GetHashCode();
		}

	}
}
