/*
 * Small file helpers: the MD5 of a file's bytes as lower-case hex text.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace misc_tools
{
    public static class MiscTools
    {
        public static string GetMD5WithFilePath(string filePath)
        {
            // Throws if the file can't be opened, and closes it when the method returns.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (MD5 md5 = MD5.Create())
            {
                // MD5 gives 16 bytes. Each byte becomes two lower-case hex digits, so the result
                // is always 32 characters.
                byte[] hash = md5.ComputeHash(fs);
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
