/*
 * Carries a vorgangsId with apoIK, pic, jjmm, a state id, a done flag and an optional Base64
 * image, serialized under the XML names its attributes give. The value constructor replaces a null
 * image with "". getImageAsBitmap turns the stored image into a Bitmap, and getJJJJMM turns jjmm
 * into a six-digit string.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ApokorrekturPlus {

    [XmlRoot("AKPErledigtData")]
    public class AKPErledigtData {

        [XmlElement("vorgangsId")]
        public long vorgangsId;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("pic")]
        public int pic;
        [XmlElement("jjmm")]
        public short jjmm;
        [XmlElement("currentZustandsId")]
        public short currentZustandsId;
        [XmlElement("isErledigt")]
        public bool isErledigt;
        [XmlElement("imageDataBase64")]
        public string imageDataBase64;

        public AKPErledigtData() { }
        public AKPErledigtData(long vorgangsId, int apoIK, int pic, short jjmm, 
            short currentZustandsId, bool isErledigt, string imageDataBase64) {
            this.vorgangsId = vorgangsId;
            this.apoIK = apoIK;
            this.pic = pic;
            this.jjmm = jjmm;
            this.currentZustandsId = currentZustandsId;
            this.isErledigt = isErledigt;
            this.imageDataBase64 = imageDataBase64;
            // Keeps imageDataBase64 non-null after this constructor, so getImageAsBitmap then only
            // meets the empty case; the parameterless constructor used by XmlSerializer leaves it
            // null until it is set.
            if (this.imageDataBase64 == null) {
                this.imageDataBase64 = "";
            }

        }
        public override string ToString() {
            return "AKPErledigtData [vorgangsId=" + vorgangsId + ", apoIK=" + apoIK + ", pic=" + pic + ", jjmm=" + jjmm
                + ", currentZustandsId=" + currentZustandsId + ", isErledigt=" + isErledigt
                + ", imageDataBase64.lengtg()=" + (imageDataBase64 == null ? 0 : imageDataBase64.Length) + "]";
        }

        public System.Drawing.Bitmap getImageAsBitmap() {
            if(imageDataBase64 == null || imageDataBase64.Length == 0) {
                return null;
            }
            byte[] dataArray = Convert.FromBase64String(this.imageDataBase64);
            // The stream is not disposed because GDI+ needs it open for as long as the Bitmap
            // lives; FromBase64String throws FormatException on text that is not valid Base64.
            System.IO.MemoryStream ms = new System.IO.MemoryStream(dataArray);
            return new System.Drawing.Bitmap(ms, false);
        }

        public string getJJJJMM() {
            // Adding 200000 gives a four-digit year: jjmm 1107 becomes "201107".
            return (jjmm + 200000) + "";
        }
    }
}
