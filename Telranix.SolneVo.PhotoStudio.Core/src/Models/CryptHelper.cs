/*
 * Encrypts and decrypts bytes and UTF-8 strings with DES in CBC mode, using a key supplied as
 * Base64 text, and identifies which of three built-in keys a payload was encrypted with.
 * TryDecryptString tries each key in turn and falls back to reading the bytes as plain UTF-8,
 * reporting the result as a CryptionType.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    public static class CryptHelper
    {
        /// <summary>
        /// Each key is Base64 text that CreateDES decodes, and each one corresponds to one
        /// CryptionType in TryDecryptString.
        /// </summary>
        internal  static string FreeKey = "FREE_KEY_PLACEHOLDER";
        internal  static string HomeKey = "HOME_KEY_PLACEHOLDER";
        internal  static string PremiumKey = "PREMIUM_KEY_PLACEHOLDER";

        public static byte[] Encryption(byte[] input, string key)
        {
            var des = CreateDES(key);
            ICryptoTransform ct = des.CreateEncryptor();
            // TransformFinalBlock processes the whole input in a single call.
            return ct.TransformFinalBlock(input, 0, input.Length);
        }

        public static byte[] Encryption(string inputString, string key)
        {
            var input = Encoding.UTF8.GetBytes(inputString);
            var des = CreateDES(key);
            ICryptoTransform ct = des.CreateEncryptor();
            return ct.TransformFinalBlock(input, 0, input.Length);
        }

        public static byte[] Decryption(byte[] b, string key)
        {
            var des = CreateDES(key);
            ICryptoTransform ct = des.CreateDecryptor();
            return ct.TransformFinalBlock(b, 0, b.Length);
        }

        /// <summary>
        /// Any exception, cryptographic or otherwise, is turned into a false result with a null
        /// output.
        /// </summary>
        public static bool TryDecryptionString(byte[] b, string key, out string? result)
        {
            try
            {
                var result2 = CreateDES(key).CreateDecryptor().TransformFinalBlock(b, 0, b.Length);
                result = Encoding.UTF8.GetString(result2);
                return true;
            }
            catch (CryptographicException)
            {
                result = null;
                return false;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }

        public static CryptionType TryDecryptString(byte[] bytes, out string? result)
        {
            // Keys are tried in the order Free, Premium, Home, and the first one that decrypts
            // without an exception decides the result.
            if (TryDecryptionString(bytes, FreeKey, out result))
            {
                return CryptionType.Free;
            }
            if (TryDecryptionString(bytes, PremiumKey, out result))
            {
                return CryptionType.Premium;
            }
            if (TryDecryptionString(bytes, HomeKey, out result))
            {
                return CryptionType.Home;
            }

            // If none of the keys works, the bytes are taken as unencrypted UTF-8 text.
            try
            {
                result = Encoding.UTF8.GetString(bytes);
                return CryptionType.None;
            }
            catch (Exception)
            {
                result = null;
            }

            return CryptionType.Unknown;
        }

        public static DES CreateDES(string key)
        {
            var des = new System.Security.Cryptography.DESCryptoServiceProvider();
            // Convert.FromBase64String throws on text that is not valid Base64, and DES accepts
            // only an 8-byte key.
            des.Key = Convert.FromBase64String(key);
            des.Mode = CipherMode.CBC;
            return des;
        } 
    }
}
