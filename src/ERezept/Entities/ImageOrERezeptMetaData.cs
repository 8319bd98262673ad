/*
 * Holds either scanned image bytes or e-prescription metadata for one pharmacy (apoIK) and period
 * (jjjjmm), together with a pharmacy name looked up once when the object is constructed. Whether
 * an instance counts as an e-prescription depends only on eRezeptMetaData being non-null, whatever
 * image bytes it also holds. The Bitmap and Base64 accessors both return nothing when no bytes are
 * stored.
 */
using System.Drawing;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    public class ImageOrERezeptMetaData
    {
        private byte[] byteArrayOfImage;
        private int pic;
        private int jjjjmm;
        private int apoIK;
        private string apoName;
        private ERezeptMetaData eRezeptMetaData;


        public ImageOrERezeptMetaData(byte[] byteArrayOfImage, int pic, int jjjjmm, int apoIK, ERezeptMetaData eRezeptMetaData)
        {
            this.byteArrayOfImage = byteArrayOfImage;
            this.pic = pic;
            this.jjjjmm = jjjjmm;
            this.apoIK = apoIK;
            this.eRezeptMetaData = eRezeptMetaData;
            this.apoName = PrivatePublicOnlineKey.GetApothekenName(apoIK);
        }


        public ImageOrERezeptMetaData(Bitmap bmp, int pic, int jjjjmm, int apoIK, ERezeptMetaData rmd)
        {
            // A null bitmap is stored as an empty array, so BitmapOfImage and GetBase64Imagedata
            // treat it exactly like an image that was never supplied.
            byteArrayOfImage = bmp == null ? new byte[0] : Tools.BitmapToByteArray(bmp);
            this.pic = pic;
            this.jjjjmm = jjjjmm;
            this.apoIK = apoIK;
            this.eRezeptMetaData = rmd;
            this.apoName = PrivatePublicOnlineKey.GetApothekenName(apoIK);
        }


        public byte[] ByteArrayOfImage
        {
            get { return byteArrayOfImage; }
        }

        
        public Bitmap BitmapOfImage()
        {
            // Each call decodes a new Bitmap from the stored bytes, and the caller owns it. Null
            // or empty storage gives null instead of an exception.
            if (byteArrayOfImage == null || byteArrayOfImage.Length == 0) { return null; }
            // The stream stays open for the lifetime of the bitmap, as GDI+ requires.
            System.IO.MemoryStream ms = new System.IO.MemoryStream(byteArrayOfImage);
            return new Bitmap(ms);
        }


        public int Pic
        {
            get { return pic; }
        }

        public int JJJJMM
        {
            get { return jjjjmm; }
        }


        public int ApoIK
        {
            get { return apoIK; }
        }


        public ERezeptMetaData ERezeptMetaData
        {
            get { return eRezeptMetaData; }
        }


        public string ApoName
        {
            get { return apoName; }
        }


        public bool IsERezept()
        {
            return (eRezeptMetaData != null);
        }


        public string GetBase64Imagedata()
        {
            // E-prescription instances always give the empty string, even when image bytes were
            // passed to the constructor, as do null or empty byte arrays.
            if (IsERezept() || ByteArrayOfImage == null || ByteArrayOfImage.Length == 0) { return ""; }
            return System.Convert.ToBase64String(ByteArrayOfImage);
        }


        public string ERezeptId()
        {
            // Image-only instances, where IsERezept() is false, give the empty string instead of
            // null.
            if (eRezeptMetaData != null) { return eRezeptMetaData.eRezeptId; }
            return "";
        }
    }
}
