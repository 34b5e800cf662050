/*
 * Decrypts Base64 AES ciphertext in CBC mode with PKCS7 padding, using the UTF-8 bytes of one key
 * string as both key and IV. DecryptStringAES decodes the text and passes the bytes to
 * DecryptStringFromBytes, which reports a failed decryption as the string "keyError".
 * EncryptStringToBytes applies the same settings in the other direction and returns raw bytes
 * rather than Base64. Random16 draws from the shared static generator to build a string of 16
 * decimal digits.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SylaTec
{
    public class AESEncrytDecry
    {
        #region var declaration

        /// <summary>
        /// Created once when the class is first used and shared by every Random16 call.
        /// </summary>
        private static RandomNumberGenerator rdm = RandomNumberGenerator.Create();

        #endregion

        #region Function Region
        /// <summary>
        /// This Function Decrypt String.
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="_CONSTANTKEY"></param>
        /// <returns></returns>
        public static string DecryptStringAES(string cipherText, string _CONSTANTKEY)
        {
            // Key and IV are the same bytes, so the key string must encode to exactly 16 UTF-8
            // bytes. Fewer fails the length checks below. More is rejected when the IV is
            // assigned, because the IV must match the 16-byte block size; a 32-byte string would
            // be a valid key but not a valid IV.
            var keybytes = Encoding.UTF8.GetBytes(_CONSTANTKEY);
            var iv = Encoding.UTF8.GetBytes(_CONSTANTKEY);

            // Invalid Base64 throws FormatException here, before the try block in
            // DecryptStringFromBytes, so it reaches the caller instead of becoming "keyError".
            var encrypted = Convert.FromBase64String(cipherText);
            var decriptedFromJavascript = DecryptStringFromBytes(encrypted, keybytes, iv);
            return decriptedFromJavascript;
        }
        /// <summary>
        /// This Function is for Decrypt.
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        private static string DecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            if (cipherText == null || cipherText.Length == 0)
            {
                throw new ArgumentNullException("cipherText");
            }
            // Lengths of 16 or more pass these checks. A length that is not a valid AES size is
            // then rejected by the Key or IV setter with CryptographicException, outside the try
            // below, so it also reaches the caller.
            if (key == null || key.Length < 16)
            {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length < 16)
            {
                throw new ArgumentNullException("key");
            }
            string plaintext = null;
            using (var rijAlg = new RijndaelManaged())
            {
                rijAlg.Mode = CipherMode.CBC;
                rijAlg.Padding = PaddingMode.PKCS7;
                rijAlg.FeedbackSize = 128;

                rijAlg.Key = key;
                rijAlg.IV = iv;

                var decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
                // Only failures while reading are caught here. A wrong key or corrupted data
                // usually shows up as a padding CryptographicException at the final block, and the
                // method then returns "keyError" instead of throwing.
                try
                {
                    using (var msDecrypt = new MemoryStream(cipherText))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {

                            using (var srDecrypt = new StreamReader(csDecrypt))
                            {
                                // StreamReader decodes the plaintext as UTF-8 by default, which
                                // matches the UTF-8 StreamWriter in EncryptStringToBytes.
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
                catch
                {
                    plaintext = "keyError";
                }
            }
            return plaintext;
        }
        /// <summary>
        /// This Function Encrypt String.
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        private static byte[] EncryptStringToBytes(string plainText, byte[] key, byte[] iv)
        {
            if (plainText == null || plainText.Length <= 0)
            {
                throw new ArgumentNullException("plainText");
            }
            if (key == null || key.Length < 16)
            {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length < 16)
            {
                throw new ArgumentNullException("key");
            }
            byte[] encrypted;
            // Create an Rijndaelchine object  
            // with the specified key and IV.  
            using (var rijAlg = new RijndaelManaged())
            {
                rijAlg.Mode = CipherMode.CBC;
                // PKCS7 always adds padding. For example, 5 bytes of UTF-8 input give 16 bytes of
                // ciphertext, and exactly 16 bytes of input give 32.
                rijAlg.Padding = PaddingMode.PKCS7;
                rijAlg.FeedbackSize = 128;

                rijAlg.Key = key;
                rijAlg.IV = iv;

                // Create an encryptor to perform the stream transform.  
                var encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.  
                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {

                            //Write all data to the stream.  
                            swEncrypt.Write(plainText);
                        }
                        // This is read only after the StreamWriter's using block ends. Disposing
                        // the writer disposes the CryptoStream, which writes the final padded
                        // block; reading earlier would miss that block. MemoryStream.ToArray still
                        // works after the stream is closed.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }
        /// <summary>
        /// This Function generate an Random16
        /// </summary>
        /// <returns></returns>
        public static string Random16()
        {
            System.Text.StringBuilder o = new System.Text.StringBuilder();
            byte[] b = new byte[1];

            while (o.Length < 16)
            {
                rdm.GetBytes(b);
                // Bytes 250 to 255 are discarded so that 0 to 249 remain, which is 25 values per
                // digit and keeps each digit 0-9 equally likely. For example, 137 gives 7, while
                // 253 is skipped and another byte is drawn.
                if (b[0] < 250)
                {
                    o.Append(b[0] % 10);
                }
            }
            return o.ToString();
        }

        #endregion
    }
}
