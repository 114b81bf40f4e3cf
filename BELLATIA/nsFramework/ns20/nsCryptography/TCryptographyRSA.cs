/*
 * Both directions run through Transform. It loads the XML key through CreateProvider and cuts the
 * data into blocks that RSA can handle one at a time. It then joins the results and wraps
 * cryptographic failures. VerifyData checks a SHA1 signature with the same key loading.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace nsBELLATIA.nsFramework.ns20.nsCryptography {
    /// <summary>
    /// RSA (PKCS#1 v1.5) encryption, decryption and SHA1 signature check with keys in XML form.
    /// Data longer than one RSA block is handled block by block.
    /// </summary>
    public static class TCryptographyRSA {

        private static byte[] Transform(byte[] AIData, string AIKey, bool AIEncrypt) {
            // Empty data skips the loop and returns an empty array without the key being used for
            // any block.
            if (AIData == null) { throw new ArgumentNullException("AIData"); }
            try {
                using (RSACryptoServiceProvider rsaProvider = CreateProvider(AIKey))
                using (MemoryStream msResult = new MemoryStream()) {
                    // With PKCS#1 v1.5, a plaintext block may hold at most key bytes minus 11,
                    // while each ciphertext block is exactly key bytes long. For a 1024-bit key
                    // that is 117 and 128 bytes: 300 bytes of input become blocks of 117, 117 and
                    // 66 bytes, which encrypt to 384 bytes.
                    int iBlockSize = rsaProvider.KeySize / 8 - (AIEncrypt ? 11 : 0);
                    for (int iOffset = 0; iOffset < AIData.Length; iOffset += iBlockSize) {
                        // Only the last block can be shorter than iBlockSize.
                        byte[] a_bBlock = new byte[Math.Min(iBlockSize, AIData.Length - iOffset)];
                        Buffer.BlockCopy(AIData, iOffset, a_bBlock, 0, a_bBlock.Length);
                        // false selects PKCS#1 v1.5 padding rather than OAEP; the 11-byte
                        // allowance above depends on that.
                        byte[] a_bResult = AIEncrypt ? rsaProvider.Encrypt(a_bBlock, false) : rsaProvider.Decrypt(a_bBlock, false);
                        msResult.Write(a_bResult, 0, a_bResult.Length);
                    }
                    return msResult.ToArray();
                }
            }
            catch (CryptographicException e) { throw new TCryptographyException(AIEncrypt ? "Data could not be encrypted." : "Data could not be decrypted.", e); }
        }

        private static RSACryptoServiceProvider CreateProvider(string AIKey) {
            RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
            try {
                rsaProvider.FromXmlString(AIKey);
                return rsaProvider;
            }
            catch (Exception e) {
                // The caller never receives the provider on failure, so it is disposed here.
                rsaProvider.Dispose();
                throw new TCryptographyException("The key is not a RSA key in XML form.", e);
            }
        }

        public static byte[] EncryptData(byte[] AIData, string AIKey) {
            return Transform(AIData, AIKey, true);
        }

        public static byte[] DecryptData(byte[] AIData, string AIKey) {
            return Transform(AIData, AIKey, false);
        }

        public static bool VerifyData(byte[] AIData, byte[] AISignature, string AIKey) {
            using (RSACryptoServiceProvider rsaProvider = CreateProvider(AIKey)) {
                // The signature must be a SHA1 PKCS#1 signature over exactly these bytes.
                return rsaProvider.VerifyData(AIData, new SHA1CryptoServiceProvider(), AISignature);
            }
        }
    }
}
