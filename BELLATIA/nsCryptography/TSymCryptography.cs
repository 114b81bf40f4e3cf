/*
 * Encryption and decryption both go through Transform. It rewinds the input, pushes all of it
 * through a CryptoStream into a buffer and returns a new stream holding the result. The DES object
 * is disposed once its transform has run.
 */
using System.IO;
using System.Security.Cryptography;

namespace nsBELLATIA.nsCryptography
{
  /// <summary>
  /// Symmetrische Ver-/Entschlüsselung (DES, 8 Byte Schlüssel und Init-Vektor) von Streams
  /// </summary>
  public class TSymCryptography
  {
    private static MemoryStream Transform(Stream AStream, ICryptoTransform ATransform)
    {
      MemoryStream msResult = new MemoryStream();
      using (CryptoStream csCrypt = new CryptoStream(msResult, ATransform, CryptoStreamMode.Write))
      {
        AStream.Seek(0, SeekOrigin.Begin);
        AStream.CopyTo(csCrypt);
        // The result is taken before the using block ends, so this flush is what writes the padded
        // last block.
        csCrypt.FlushFinalBlock();
        // A new stream is returned because disposing the CryptoStream also closes msResult. The
        // copy starts at position 0.
        return new MemoryStream(msResult.ToArray());
      }
    }

    public static MemoryStream EncryptData(MemoryStream AStream, byte[] AKey, byte[] AIV)
    {
      using (DES desAlg = DES.Create())
        return Transform(AStream, desAlg.CreateEncryptor(AKey, AIV));
    }

    public static MemoryStream DecryptData(Stream AStream, byte[] AKey, byte[] AIV)
    {
      using (DES desAlg = DES.Create())
        return Transform(AStream, desAlg.CreateDecryptor(AKey, AIV));
    }
  }
}
