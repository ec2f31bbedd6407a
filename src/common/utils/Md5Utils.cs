/*
 * Hashes text with MD5 over its UTF-8 bytes.
 */
using System.Security.Cryptography;
using System.Text;

namespace NordeTec.common.utils
{
    public static class Md5Utils
    {
        /// <summary>
        /// UTF-8 文本的 MD5，32 位小写十六进制
        /// </summary>
        public static string Md5Encrypt(string text)
        {
            using (var md5 = MD5.Create())
            {
                // Null hashes like an empty string instead of throwing.
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                var sb = new StringBuilder();
                // x2 keeps leading zeros, so each byte always gives two characters.
                foreach (var b in bytes) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
