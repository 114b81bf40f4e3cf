using System.IO;
using System.IO.Compression;

namespace nsBELLATIA.nsCryptography
{
  /// <summary>
  /// Packen/Entpacken (GZip) von Streams
  /// </summary>
  public class TCompressCryptography
  {
    public static MemoryStream ZipData(MemoryStream AStream)
    {
      MemoryStream msResult = new MemoryStream();
      using (GZipStream gzZip = new GZipStream(msResult, CompressionMode.Compress, true))
        gzZip.Write(AStream.ToArray(), 0, (int)AStream.Length);
      msResult.Seek(0, SeekOrigin.Begin);
      return msResult;
    }

    public static MemoryStream UnZipData(MemoryStream AStream)
    {
      MemoryStream msResult = new MemoryStream();
      AStream.Seek(0, SeekOrigin.Begin);
      using (GZipStream gzUnzip = new GZipStream(AStream, CompressionMode.Decompress, true))
        gzUnzip.CopyTo(msResult);
      msResult.Seek(0, SeekOrigin.Begin);
      return msResult;
    }
  }
}
