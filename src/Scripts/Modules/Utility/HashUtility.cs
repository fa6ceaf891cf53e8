/*
 * Turns a text into a fixed-length hex MD5 digest.
 */
using System.Security.Cryptography;
using System.Text;

namespace Gravity
{
    public static class HashUtility
    {
        /// <summary>
        /// MD5 of the UTF-8 text as 32 lowercase hex digits.
        /// </summary>
        public static string GetMD5Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                // The 16 hash bytes give 32 characters, two per byte.
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    // "x2" pads each byte to two digits, so 10 becomes "0a" and the length stays
                    // fixed.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
