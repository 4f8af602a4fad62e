/*
 * Turns Base64 ciphertext back into UTF-8 text with DES, deriving both the key and the IV from the
 * same caller string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace XMLS
{
    public static class XMLSSecurity
    {
        /// <summary>
        /// DES(CBC)解密 Base64 文本, 密钥的前 8 字节兼作向量; 无法解密时返回 null
        /// </summary>
        public static string DecryptDES(string decryptString, string decryptKey)
        {
            try
            {
                // A key shorter than eight characters throws here. Non-ASCII characters give more
                // than eight bytes, which DES rejects. Both cases end in the catch and return
                // null.
                byte[] key = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
                byte[] input = Convert.FromBase64String(decryptString);
                using (DES des = DES.Create())
                using (ICryptoTransform decryptor = des.CreateDecryptor(key, key))
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(input, 0, input.Length));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
