/*
 * Holds one stored image record with its recognition, plausibility and back-side states,
 * serialized to XML under the element name given on each public field. Records are built by
 * XmlSerializer through the parameterless constructor or by one of two positional constructors,
 * one of which leaves imageData null so metadata can travel without image bytes. The fkz code
 * decides the prescription kind tested by the is...Rezept and isMuster16 methods. The static
 * getAuftragsId derives the order id from an image id by integer division.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    [XmlRoot("StorageImage")]
    public class StorageImage
    {
        /// <summary>
        /// These are codes compared against fkz by the test methods below. Because fkz holds a
        /// single value, a record matches at most one of them.
        /// </summary>
        public const int FKZ_CYTO_9999 = 9999;
        public const int FKZ_HIMI_9998 = 9998;
        
        public const int FKZ_BTM_555 = 555;
        
        public const int FKZ_M16_666 = 666;

        public const int FKZ_PRIVAT_123 = 123;
        
        /// <summary>
        /// Divisor used by getAuftragsId to split an image id into its order id.
        /// </summary>
        private const long FAKTOR = 10000L;

        /// <summary>
        /// Public fields carry XmlElement names so XmlSerializer reads and writes them directly.
        /// The get/set methods below are plain accessors over the same fields.
        /// </summary>
        [XmlElement("imageId")]            public long imageId;
        [XmlElement("auftragsId")]         public int auftragsId;
        [XmlElement("muster16Id")]         public int muster16Id;
        [XmlElement("typeOfRecognition")]  public short typeOfRecognition;
        [XmlElement("imageData")]          public byte[] imageData;
        [XmlElement("plausiText")]         public string plausiText;
        [XmlElement("plausiState")]        public short plausiState;
        [XmlElement("fkz")]                public int fkz;
        [XmlElement("backDatumState")]     public byte backDatumState;
        [XmlElement("backSignaturState")]  public byte backSignaturState;

        
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances during
        /// deserialization. All fields keep their defaults, so imageData and plausiText start as
        /// null.
        /// </summary>
        public StorageImage()
        {
        }

        /// <summary>
        /// Metadata-only constructor: imageData is not a parameter and stays null, which ToString
        /// reports as LEN-imageData=0.
        /// </summary>
        public StorageImage(long imageId, int auftragsId, int muster16Id, short typeOfRecognition,
                            string plausiText, short plausiState,int fkz, byte backDatumState, byte backSignaturState)
        {
            this.imageId            = imageId;
            this.auftragsId         = auftragsId;
            this.muster16Id         = muster16Id;
            this.typeOfRecognition  = typeOfRecognition;
            this.plausiText         = plausiText;
            this.plausiState        = plausiState;
            this.fkz                = fkz;
            this.backDatumState     = backDatumState;
            this.backSignaturState  = backSignaturState;
        }

        /// <summary>
        /// Same as the constructor above, but it also stores the given imageData array reference.
        /// </summary>
        public StorageImage(long imageId, int auftragsId, int muster16Id, short typeOfRecognition, byte[] imageData,
                            string plausiText, short plausiState, int fkz, byte backDatumState, byte backSignaturState)
        {
            this.imageId            = imageId;
            this.auftragsId         = auftragsId;
            this.muster16Id         = muster16Id;
            this.typeOfRecognition  = typeOfRecognition;
            this.imageData          = imageData;
            this.plausiText         = plausiText;
            this.plausiState        = plausiState;
            this.fkz                = fkz;
            this.backDatumState     = backDatumState;
            this.backSignaturState  = backSignaturState;
        }

        public byte[] getImageData()             { return imageData;                     } 
        public void   setImageData(byte[] imageData) { this.imageData = imageData;             }
        public long   getImageId()               { return imageId;                       }

        public int    getAuftragsId()              { return auftragsId;                    }
        public  void   setMuster16Id(int muster16Id)     { this.muster16Id = muster16Id;         }
        public  int    getMuster16Id()                   { return muster16Id;                    }
        
        public short  getTypeOfRecognition()                { return typeOfRecognition;             }
        public void   setTypeOfRecognition(short typeOfRecognition)  { this.typeOfRecognition = typeOfRecognition; }
        public string getPlausiText()                       { return plausiText;                    }
        public void   setPlausiText(string plausiText)             { this.plausiText = plausiText;         }
        public short  getPlausiState()                      { return plausiState;                   }
        public void   setPlausiState(short plausiState)            { this.plausiState = plausiState;       }
        public int    getFkz()                              { return fkz;                           }
        public void   setFkz(int fkz)                       { this.fkz = fkz;                       }

        /// <summary>
        /// Returns true only when fkz equals FKZ_CYTO_9999. The other is...Rezept methods and
        /// isMuster16 work the same way against their own constant.
        /// </summary>
        public bool isCytoRezept()
        {
            return fkz == FKZ_CYTO_9999;
        }

        public bool isHimiRezept()
        {
            return fkz == FKZ_HIMI_9998;
        }

        public bool isBTMRezept() {
            return fkz == FKZ_BTM_555;
        }

        public bool isMuster16()
        {
            return fkz == FKZ_M16_666;
        }

        public byte   getBackDatumState()                    { return backDatumState;                }
        public void   setBackDatumState(byte backDatumState)       { this.backDatumState = backDatumState; }
        public byte   getBackSignaturState()                 { return backSignaturState;             }
        public void   setBackSignaturState( byte backSignaturState)   { this.backSignaturState = backSignaturState; }

        override
        public string ToString()
        {
            try
            {
                // Prints imageData only as its length, with null counted as 0, so a large image
                // does not flood the returned text.
                return "StorageImage [imageId=" + imageId + ", auftragsId=" + auftragsId + ", muster16Id=" + muster16Id + ", typeOfRecognition=" + typeOfRecognition + ", LEN-imageData=" + (imageData == null ? 0 : imageData.Length) + ", plausiText=" + plausiText + ", plausiState=" + plausiState + ", fkz=" + fkz + ", isCytoRezept=" + isCytoRezept() + ", isHimiRezept=" + isHimiRezept() + ", isBTM=" + isBTMRezept() + ", backDatumState=" + backDatumState + ", backSignaturState=" + backSignaturState + "]";
            }
            catch (Exception)
            {
                return "StorageImage [imageId=" + imageId + ", auftragsId=" + auftragsId + ", muster16Id=" + muster16Id + ", typeOfRecognition=" + typeOfRecognition;
            }
        }

        /// <summary>
        /// Integer division drops the last four decimal digits of the image id; for example,
        /// 1234567 / 10000 = 123. A negative id truncates toward zero, so -15000 gives -1.
        /// </summary>
        public static int getAuftragsId(long imageId)
        {
            return (int)(imageId / FAKTOR);
        }
    }
}
