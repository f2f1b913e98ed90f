using System;
using System.Security.Cryptography;
using System.Text;

namespace Kutuphanem
{
    /// <summary>
    /// Symmetric, repeatable encryption keyed by a text (the login name for passwords): the same
    /// key and text always give the same Base64 result, so a stored ParolaKey can be matched in
    /// SQL.
    /// </summary>
    public class _CryptoEngine
    {
        private readonly string key;

        public _CryptoEngine(string key)
        {
            this.key = key ?? string.Empty;
        }

        /// <summary>
        /// TripleDES in ECB mode with PKCS7 padding. With useHashing the key is the MD5 hash of
        /// the key text; otherwise the key text's bytes are the key.
        /// </summary>
        public string Encrypt(string text, bool useHashing)
        {
            byte[] keyArray;
            if (useHashing)
            {
                using (var md5 = new MD5CryptoServiceProvider())
                    keyArray = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            else
            {
                keyArray = Encoding.UTF8.GetBytes(key);
            }

            byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            using (var tdes = new TripleDESCryptoServiceProvider { Key = keyArray, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
            using (var transform = tdes.CreateEncryptor())
            {
                byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(result, 0, result.Length);
            }
        }
    }
}
