/*
 * Compresses byte arrays to raw Deflate data, with no GZip or ZIP header, and decompresses them
 * again. The output of KomprimiereDaten is exactly the input DekomprimiereDaten expects; Base64
 * text from the string variant must be decoded first.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace De.BradeFen.CommonLib {
	/// <summary>
	///    Kompression mit Deflate.
	/// </summary>
	public static class Zipping {
		public static byte[] KomprimiereDaten(byte[] daten) {
			using ( var speicher = new MemoryStream() ) {
				using ( var dfs = new DeflateStream(speicher, CompressionMode.Compress) ) {
					dfs.Write(daten, 0, daten.Length);
				} // dfs

				// Reading after the DeflateStream is disposed matters, because disposing writes
				// its final block; MemoryStream.ToArray still works on the closed stream.
				return speicher.ToArray();
			} // Speicher
		}

		public static string KomprimiereDatenAsBase64String(byte[] daten) {
			return Convert.ToBase64String(KomprimiereDaten(daten));
		}


		public static byte[] DekomprimiereDaten(byte[] komprimierteDaten) {
			using ( var komprimierterSpeicher = new MemoryStream(komprimierteDaten) ) {
				using ( var dfs = new DeflateStream(komprimierterSpeicher, CompressionMode.Decompress) ) {
					using ( var dekomprimierterSpeicher = new MemoryStream() ) {
						dfs.CopyTo(dekomprimierterSpeicher);
						return dekomprimierterSpeicher.ToArray();
					} //dekomprimierterSpeicher
				} // dfs
			} // komprimierterSpeicher
		}

		public static string DekomprimiereDatenAsUtf8String(byte[] komprimierteDaten) {
			// Null or empty input yields an empty string instead of reaching the decompressor.
			if ( komprimierteDaten is null || komprimierteDaten.Length == 0 ) {
				return "";
			}

			return Encoding.UTF8.GetString(DekomprimiereDaten(komprimierteDaten));
		}
	}
}
