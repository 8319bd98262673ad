/*
 * XML message under a RetaxRecherche root with identifying numbers and several string payloads,
 * plus get and set methods for the first ten fields. Equality depends only on ta1BelegNr18Stellig.
 * ToString reports each payload's length rather than its content.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.Retax { 

	[XmlRootAttribute(ElementName = "RetaxRecherche")]
	public class RetaxRecherche {
		public const string MODUS_RETAX_DATA_FOR_BELEG_NR = "dataForBelegnummer";

		[XmlElement("ta1BelegNr18Stellig")]
		public long ta1BelegNr18Stellig;
		[XmlElement("ta1")]
		public int ta1;
		[XmlElement("pic")]
		public int pic;
		[XmlElement("jjjjmm")]
		public int jjjjmm;
		[XmlElement("apoIK")]
		public int apoIK;
		/// <summary>
		/// A string here, whereas ReklaPdf holds stapelId as a long, so moving a value between the
		/// two needs a conversion.
		/// </summary>
		[XmlElement("stapelId")]
		public string stapelId;
		[XmlElement("kassenIK")]
		public int kassenIK;
		[XmlElement("kostentraegerIK")]
		public int kostentraegerIK;
		[XmlElement("kassenName")]
		public string kassenName;
		[XmlElement("imageByteDataAsBase64")]
		public string imageByteDataAsBase64;

		/// <summary>
		/// These four fields have no constructor parameter or accessor methods, so they are set
		/// directly or by XmlSerializer. A null field is left out of the XML.
		/// </summary>
		[XmlElement("htmlOfEAbgabedatenBase64Zip")]
		public string htmlOfEAbgabedatenBase64Zip;
		[XmlElement("htmlOfEVerordnungBase64Zip")]
		public string htmlOfEVerordnungBase64Zip;
		[XmlElement("meldungenBase64Zip")]
		public string meldungenBase64Zip;
		[XmlElement("eRezeptIdPicNrJJMMBase64Zip")]
		public string eRezeptIdPicNrJJMMBase64Zip;

		public RetaxRecherche() {
		}

		/// <summary>
		/// Sets the first ten fields; the four payload fields stay null.
		/// </summary>
		public RetaxRecherche(long ta1BelegNr18Stellig, int ta1, int pic, int jjjjmm, int apoIK, string stapelId,
				int kassenIK, int kostentraegerIK, string kassenName, string imageByteDataAsBase64) {
			this.ta1BelegNr18Stellig = ta1BelegNr18Stellig;
			this.ta1 = ta1;
			this.pic = pic;
			this.jjjjmm = jjjjmm;
			this.apoIK = apoIK;
			this.stapelId = stapelId;
			this.kassenIK = kassenIK;
			this.kostentraegerIK = kostentraegerIK;
			this.kassenName = kassenName;
			this.imageByteDataAsBase64 = imageByteDataAsBase64;
		}
		
		public long getTa1BelegNr18Stellig() {
			return ta1BelegNr18Stellig;
		}

		public void setTa1BelegNr18Stellig(long ta1BelegNr18Stellig) {
			this.ta1BelegNr18Stellig = ta1BelegNr18Stellig;
		}

		public int getTa1() {
			return ta1;
		}

		public void setTa1(int ta1) {
			this.ta1 = ta1;
		}

		public int getPic() {
			return pic;
		}

		public void setPic(int pic) {
			this.pic = pic;
		}

		public int getJjjjmm() {
			return jjjjmm;
		}

		public void setJjjjmm(int jjjjmm) {
			this.jjjjmm = jjjjmm;
		}

		public int getApoIK() {
			return apoIK;
		}

		public void setApoIK(int apoIK) {
			this.apoIK = apoIK;
		}

		public string getStapelId() {
			return stapelId;
		}

		public void setStapelId(string stapelId) {
			this.stapelId = stapelId;
		}

		public int getKassenIK() {
			return kassenIK;
		}

		public void setKassenIK(int kassenIK) {
			this.kassenIK = kassenIK;
		}

		public int getKostentraegerIK() {
			return kostentraegerIK;
		}

		public void setKostentraegerIK(int kostentraegerIK) {
			this.kostentraegerIK = kostentraegerIK;
		}

		public string getKassenName() {
			return kassenName;
		}

		public void setKassenName(string kassenName) {
			this.kassenName = kassenName;
		}

		public string getImageByteDataAsBase64() {
			return imageByteDataAsBase64;
		}

		public void setImageByteDataAsBase64(string imageByteDataAsBase64) {
			this.imageByteDataAsBase64 = imageByteDataAsBase64;
		}

		public override int GetHashCode() {
			return "ta1BelegNr18Stellig".GetHashCode();
		}

		/// <summary>
		/// The GetType comparison makes an instance of a derived type unequal to a base instance
		/// even when ta1BelegNr18Stellig matches. Otherwise that field alone decides equality.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null || GetType() != obj.GetType()) {
				return false;
			}

			var other = obj as RetaxRecherche;
			if (other == null) {
				return false;
			}

			return this.ta1BelegNr18Stellig == other.ta1BelegNr18Stellig;
		}

		/// <summary>
		/// Numbers and short strings appear by value, while each payload string appears only as its
		/// length, or NULL, which keeps the text short.
		/// </summary>
		public override string ToString() {
			return "RetaxRecherche [ta1BelegNr18Stellig=" + ta1BelegNr18Stellig
				+ ", ta1=" + ta1 + ", pic=" + pic + ", jjjjmm=" + jjjjmm
				+ ", apoIK=" + apoIK + ", stapelId=" + stapelId + ", kassenIK="
				+ kassenIK + ", kostentraegerIK=" + kostentraegerIK
				+ ", kassenName=" + kassenName + ", imageByteDataAsBase64="
				+ (imageByteDataAsBase64 != null
						? imageByteDataAsBase64.Length + ""
						: "NULL")
				+ ", htmlOfEAbgabedatenBase64Zip="
				+ (htmlOfEAbgabedatenBase64Zip != null
						? htmlOfEAbgabedatenBase64Zip.Length + ""
						: "NULL")
				+ ", htmlOfEVerordnungBase64Zip="
				+ (htmlOfEVerordnungBase64Zip != null
						? htmlOfEVerordnungBase64Zip.Length + ""
						: "NULL")
				+ ", meldungenBase64Zip="
				+ (meldungenBase64Zip != null
						? meldungenBase64Zip.Length + ""
						: "NULL")
				+ ", eRezeptIdPicNrJJMMBase64Zip="
				+ (eRezeptIdPicNrJJMMBase64Zip != null
						? eRezeptIdPicNrJJMMBase64Zip.Length + ""
						: "NULL")
				+ "]";
		}

		/// <summary>
		/// Subtracts 200000 from jjjjmm, so 202403 becomes 2403 and 200503 becomes 503. The result
		/// has four digits only for values from 201000 to 209999.
		/// </summary>
		public int getJJMM() {
			return jjjjmm - 200000;
		}
	}
}
