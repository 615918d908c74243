/*
 * Hex text to bytes: two hex digits per byte; characters that are not hex digits are skipped and
 * counted, and an odd last digit is dropped and counted too.
 */
using System;
using System.Text;

namespace Utility
{
    public static class HexEncoding
    {
        public static byte[] GetBytes(string hexString, out int discarded)
        {
            discarded = 0;
            StringBuilder digits = new StringBuilder(hexString.Length);
            foreach (char c in hexString)
            {
                if (Uri.IsHexDigit(c))
                {
                    digits.Append(c);
                }
                else
                {
                    discarded++;
                }
            }

            if (digits.Length % 2 != 0)
            {
                discarded++;
                digits.Length--;
            }

            byte[] bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(digits.ToString(i * 2, 2), 16);
            }
            return bytes;
        }
    }
}
