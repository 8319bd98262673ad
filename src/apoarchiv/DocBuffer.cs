using De.BradeFen.CommonLib.Objects.ApoAbgleich;
using De.BradeFen.CryptoLib;
using System.Drawing;

namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
	/// <summary>
	/// Hält Dateninhalte im RAM vor, so dass ein Image mehrfach von Ha3 gelesen wird. Hat auch Vorteile in<br>
	/// Bezug Parallelisierung des Zugriffs seitens der Markt-Applikation, da nicht jedesmal auf Ha3 gezugriffen <br>
	/// werden muss.
	/// </summary>
	public class DocBuffer
	{
		private long docId;
		private byte[] imageFarbeBytes;
		private byte[] imageGreyScale;
		private byte[] imageSWBytes;
		/// <summary>
		/// The constructor always sets greyscale; callers have to set the mode themselves if they
		/// want another one.
		/// </summary>
		private byte colorMode;
		
		
		public const byte COLOR_MODE_SW = 0;
		public const byte COLOR_MODE_GREYSCALE = 1;
		public const byte COLOR_MODE_FARBE = 2;

		public byte ColorMode
		{
	  		   set{ colorMode = value; }
	  		   get{ return colorMode; }
		}
		
		public bool IsSW
		{
	  		   get{ return colorMode == COLOR_MODE_SW; }
		}
		
		public bool IsGreyScale
		{
	  		   get{ return COLOR_MODE_GREYSCALE == colorMode; }
		}
		
		public bool IsFarbe
		{
	  		   get{ return COLOR_MODE_FARBE == colorMode; }
		}
		
		public long DocId
		{
	  		   set{ docId = value; }
	  		   get{ return docId; }
		}

		public byte[] ImageFarbeBytes
		{
	  		   set{ imageFarbeBytes = value; }
	  		   get{ return imageFarbeBytes; }
		}

		public byte[] ImageSWBytes
		{
	  		   set{ imageSWBytes = value; }
	  		   get{ return imageSWBytes; }
		}

		public byte[] ImageGreyScale
		{
	  		   set{ imageGreyScale = value; }
	  		   get{ return imageGreyScale; }
		}

		/// <summary>
		/// The isSW flag is never read. Every instance works out both the black-and-white TIFF and
		/// the greyscale JPEG straight away, which costs several hundred milliseconds for an A4
		/// page.
		/// </summary>
		public DocBuffer(long docId, byte[] imageFarbeBytes, bool isSW)
		{
			this.docId = docId;
			this.imageFarbeBytes = imageFarbeBytes;
			this.colorMode = COLOR_MODE_GREYSCALE;
			// die Konvertierung ist relativ "teuer": je groesser die Bitmap ist, desto teurer die Konvertierung.
			// Beispiel: Bitmap A4 bei 150 dpi:
			// - Konvertierung FarbBitmap -> Tiff SW Bitmap dauert ca 200 ms
			// - Konvertierung FarbBitmap -> ByteArray SW Bitmap dauert ca 100 ms
			// - Konvertierung FarbBitmap -> ByteArray GreyScale Bitmap dauert ca 500 ms
			using (Bitmap quellBitmap = Tools.getBitmapFromBytes( imageFarbeBytes ))
			using (Bitmap farbeAlsBitmap = FilterBitmap.Format32bppArgbCopy( quellBitmap ))
			{
				this.imageSWBytes =	FilterBitmap.getBytesAsTiffCCITT4( farbeAlsBitmap  ); 
				using (Bitmap greyBitmap = FilterBitmap.GetGrayscale( farbeAlsBitmap 	))
				{
					this.imageGreyScale = FilterBitmap.GetByteDataAsJPGFromBitmap( greyBitmap );
				}
			}
		}

		
		public Bitmap getFarbBitmap()
		{
			return Tools.getBitmapFromBytes( imageFarbeBytes );
		}

		public Bitmap getGreyScaleBitmap()
		{
			return Tools.getBitmapFromBytes( imageGreyScale );
		}
		
		public Bitmap getTiffBitmap()
		{
			return Tools.getBitmapFromBytes( imageSWBytes );
		}

		/// <summary>
		/// A new hash is computed on each call, and nothing is cached.
		/// </summary>
		public string getTiffSHA224Hash()
		{
			Hasher hasher = new Hasher();
			return hasher.getSHA224HexHashForByteArray( imageSWBytes );
		}

		public string getFarbSHA224Hash()
		{
			Hasher hasher = new Hasher();
			return hasher.getSHA224HexHashForByteArray( imageFarbeBytes );
		}

		public string getGreyScaleSHA224Hash()
		{
			Hasher hasher = new Hasher();
			return hasher.getSHA224HexHashForByteArray( imageGreyScale );
		}

		/// <summary>
		/// Throws if that array is null.
		/// </summary>
		public long getTiffDataSize()
		{
			return imageSWBytes.Length;
		}
		
		public long getFarbeDataSize()
		{
			return imageFarbeBytes.Length;
		}
		
		public long getGreyDataSize()
		{
			return imageGreyScale.Length;	
		}
	}
}
