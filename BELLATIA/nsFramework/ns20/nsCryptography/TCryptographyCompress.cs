/*
 * CompressData and DecompressData convert between streams and GZip bytes. The string methods add
 * UTF-8 and Base64 around them, so CompressString followed by DecompressString gives back the
 * original text. Decompression failures are wrapped in TCryptographyException.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace nsBELLATIA.nsFramework.ns20.nsCryptography {
    /// <summary>
    /// GZip compression of data and of strings. A compressed string is the Base64 text of its compressed UTF-8 bytes.
    /// </summary>
    public static class TCryptographyCompress {

        public static MemoryStream CompressData(Stream AIStream) {
            if (AIStream == null) { throw new ArgumentNullException("AIStream"); }
            MemoryStream msResult = new MemoryStream();
            // leaveOpen is true so that msResult survives when gzStream is disposed. Disposing it
            // writes the GZip trailer, which makes the data complete only after this block.
            using (GZipStream gzStream = new GZipStream(msResult, CompressionMode.Compress, true)) {
                // Copying starts at the input's current position; TCompressCryptography.ZipData
                // rewinds the stream before calling this.
                AIStream.CopyTo(gzStream);
            }
            // Rewinding lets the caller read the compressed bytes straight away.
            msResult.Position = 0;
            return msResult;
        }

        public static byte[] DecompressData(byte[] AIData) {
            if (AIData == null) { throw new ArgumentNullException("AIData"); }
            try {
                using (GZipStream gzStream = new GZipStream(new MemoryStream(AIData), CompressionMode.Decompress))
                using (MemoryStream msResult = new MemoryStream()) {
                    gzStream.CopyTo(msResult);
                    return msResult.ToArray();
                }
            }
            catch (Exception e) { throw new TCryptographyException("Data could not be decompressed.", e); }
        }

        public static string CompressString(string AIValue) {
            if (AIValue == null) { throw new ArgumentNullException("AIValue"); }
            using (MemoryStream msCompressed = CompressData(new MemoryStream(Encoding.UTF8.GetBytes(AIValue)))) {
                return Convert.ToBase64String(msCompressed.ToArray());
            }
        }

        public static string DecompressString(string AIValue) {
            if (AIValue == null) { throw new ArgumentNullException("AIValue"); }
            try {
                // Only FormatException, from invalid Base64, is caught here; DecompressData
                // already wraps its own failures.
                return Encoding.UTF8.GetString(DecompressData(Convert.FromBase64String(AIValue)));
            }
            catch (FormatException e) { throw new TCryptographyException("String is not a compressed string.", e); }
        }
    }
}
