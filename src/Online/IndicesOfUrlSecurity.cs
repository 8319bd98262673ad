/*
 * Holds two integer indices as an XML-serializable pair, exposed both as public fields and through
 * get and set methods that use those same fields.
 */
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
	/// <summary>
	///  Bean, mit den Indized des URL / Security Eintrages
	/// </summary>
	[XmlRoot("IndicesOfUrlSecurity")]
	public class IndicesOfUrlSecurity{
		/// <summary>
		/// XmlSerializer writes these public fields. The attributes fix the element names, so
		/// renaming a field keeps the XML format.
		/// </summary>
		[XmlElement("indexOfUrl")]
		public int indexOfUrl;
		[XmlElement("indexOfSecurity")]
		public int indexOfSecurity;

		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to create instances when
		/// reading.
		/// </summary>
		public IndicesOfUrlSecurity()
		{}

		public IndicesOfUrlSecurity(int indexOfUrl, int indexOfSecurity){
			this.indexOfUrl		 = indexOfUrl;
			this.indexOfSecurity = indexOfSecurity;
		}

		public int getIndexOfUrl(){
			return indexOfUrl;
		}
		public void setIndexOfUrl(int indexOfUrl){
			this.indexOfUrl = indexOfUrl;
		}
		public int getIndexOfSecurity(){
			return indexOfSecurity;
		}
		public void setIndexOfSecurity(int indexOfSecurity){
			this.indexOfSecurity = indexOfSecurity;
		}

		public override string ToString(){
			return "IndicesOfUrlSecurity [indexOfUrl=" + indexOfUrl + ", indexOfSecurity="
				+ indexOfSecurity + "]";
		}
	}
}
