/*
 * Encrypts and decrypts strings with AES-128 in CBC mode with PKCS7 padding, using a fixed key and
 * IV taken from the UTF-8 bytes of two constants, with Base64 for the ciphertext. Both methods
 * return an empty string for empty input and for any failure, which is logged instead of thrown,
 * so callers cannot tell the two apart.
 */
using ScribeAssistEntitlementManagement.Logs;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ScribeAssistEntitlementManagement.Utilities
{
    public static class AESCryption
    {
        private const string AES_IV = "AES_IV_PLACEHOLD";
        private const string AES_Key = "AES_KEY_PLACEHLD";

        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            try
            {
                using (RijndaelManaged rijndael = new RijndaelManaged())
                {
                    rijndael.BlockSize = 128;
                    rijndael.KeySize = 128;
                    rijndael.Mode = CipherMode.CBC;
                    rijndael.Padding = PaddingMode.PKCS7;
                    // Key and IV must each encode to exactly 16 UTF-8 bytes to match the 128-bit
                    // sizes; otherwise setting them throws and the method returns an empty string.
                    rijndael.IV = Encoding.UTF8.GetBytes(AES_IV);
                    rijndael.Key = Encoding.UTF8.GetBytes(AES_Key);
                    ICryptoTransform encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        using (CryptoStream ctStream = new CryptoStream(mStream, encryptor, CryptoStreamMode.Write))
                        using (var sw = new StreamWriter(ctStream))
                        {
                            // Disposing the writer flushes and closes the CryptoStream, writing
                            // the final padded block, which must happen before mStream is read
                            // below.
                            sw.Write(text);
                        }
                        // Length example: 5 bytes of UTF-8 text pad to one 16-byte block, which
                        // Base64 encodes as 24 characters.
                        return Convert.ToBase64String(mStream.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog(ex);
            }
            return "";
        }

        public static string Decrypt(string cipher)
        {
            if (string.IsNullOrEmpty(cipher))
            {
                return "";
            }
            try
            {
                using (RijndaelManaged rijndael = new RijndaelManaged())
                {
                    rijndael.BlockSize = 128;
                    rijndael.KeySize = 128;
                    rijndael.Mode = CipherMode.CBC;
                    rijndael.Padding = PaddingMode.PKCS7;
                    rijndael.IV = Encoding.UTF8.GetBytes(AES_IV);
                    rijndael.Key = Encoding.UTF8.GetBytes(AES_Key);
                    ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);
                    using (MemoryStream mStream = new MemoryStream(Convert.FromBase64String(cipher)))
                    using (CryptoStream ctStream = new CryptoStream(mStream, decryptor, CryptoStreamMode.Read))
                    using (var sr = new StreamReader(ctStream))
                    {
                        // Bad Base64 throws FormatException, and a wrong key or corrupted data
                        // typically fails when the padding is removed; both end in the catch
                        // below.
                        return sr.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog(ex);
            }
            return "";
        }

    }
}
