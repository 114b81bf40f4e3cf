/*
 * Thin wrappers over TCryptographyCompress that take and return MemoryStreams.
 */
using System.IO;
using nsBELLATIA.nsFramework.ns20.nsCryptography;

namespace nsBELLATIA.nsCryptography
{
  /// <summary>
  /// Packen/Entpacken (GZip) von Streams, über TCryptographyCompress
  /// </summary>
  public class TCompressCryptography
  {
    public static MemoryStream ZipData(MemoryStream AStream)
    {
      // Without rewinding, a stream that was just written would be read from its end and no data
      // would be compressed.
      AStream.Seek(0, SeekOrigin.Begin);
      return TCryptographyCompress.CompressData(AStream);
    }

    public static MemoryStream UnZipData(MemoryStream AStream)
    {
      // ToArray ignores Position, so the whole buffer is decompressed.
      return new MemoryStream(TCryptographyCompress.DecompressData(AStream.ToArray()));
    }
  }
}
