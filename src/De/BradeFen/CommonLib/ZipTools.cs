/*
 * Decompresses byte arrays held in memory, in two formats: a GZip stream, or a ZIP archive of
 * which only the first entry is read. Each format has one method that returns raw bytes and one
 * that returns text decoded with an encoding the caller supplies. Nested using blocks dispose
 * every stream once the result has been copied out.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace De.BradeFen.CommonLib {
  public class ZIPTools {
    public static byte[] GZUnzipToByteArray(byte[] arrayOfBytes) {
      using (var zipAsByteArray = new MemoryStream(arrayOfBytes))
      using (var gZipStream = new GZipStream(zipAsByteArray, CompressionMode.Decompress))
      using (var output = new MemoryStream()) {
        // Copy and decompress the zip file
        gZipStream.CopyTo(output);
        return output.ToArray();
      }
    }
    public static byte[] UnzipToByteArray(byte[] arrayOfBytes) {
      using (var zipAsByteArray = new MemoryStream(arrayOfBytes))
      using (var archive = new ZipArchive(zipAsByteArray, ZipArchiveMode.Read)) {
        // Read first file in zip archive 
        var entry = archive.Entries.FirstOrDefault();
        // An archive with no entries gives null here; any entries after the first are ignored.
        if (entry == null) {
          throw new InvalidOperationException("ZIP-Archiv enthält keine Dateien");
        }
        // Open the file
        using (var stream = entry.Open())
        using (var output = new MemoryStream()) {
          stream.CopyTo(output);
          // ToArray copies the decompressed bytes, so the result stays valid after the streams are
          // disposed.
          return output.ToArray();
        }
      }
    }
    public static string GZUnzipToString(byte[] compressedData, Encoding encoding) {
      using (var zipAsByteArray = new MemoryStream(compressedData))
      using (var gZipStream = new GZipStream(zipAsByteArray, CompressionMode.Decompress))
      using (var reader = new StreamReader(gZipStream, encoding)) {
        // StreamReader with this constructor honours a byte order mark, so a BOM in the data
        // overrides the passed encoding.
        return reader.ReadToEnd();
      }
    }
    public static string UnzipToString(byte[] compressedData, Encoding encoding) {
      using (var zipAsByteArray = new MemoryStream(compressedData))
      using (var archive = new ZipArchive(zipAsByteArray, ZipArchiveMode.Read)) {
        // Read first file in zip archive 
        var entry = archive.Entries.FirstOrDefault();
        if (entry == null) {
          throw new InvalidOperationException("ZIP-Archiv enthält keine Dateien");
        }
        // Open the file and return its contents as a string
        using (var stream = entry.Open())
        using (var reader = new StreamReader(stream, encoding)) {
          // As in GZUnzipToString, a byte order mark in the entry takes precedence over the given
          // encoding.
          return reader.ReadToEnd();
        }
      }
    }
  }
}
