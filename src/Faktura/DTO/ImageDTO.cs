/*
 * Holds one image record's identifiers and its front and back sides as strings, each under its own
 * XML element name.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Faktura.DTO {
	[XmlRoot("ImageDTO")]
	public class ImageDTO {

		[XmlElement("imageId")]
		public Int64 imageId;

		[XmlElement("vorgangsId")]
		public Int32 vorgangsId;

		[XmlElement("apoIK")]
		public Int32 apoIK;

		[XmlElement("front")]
		public string front;

		[XmlElement("back")]
		public String back;

		public ImageDTO() {
		}

	}
}
