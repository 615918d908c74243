/*
 * Renders byte and ushort arrays as uppercase hexadecimal text, two characters per byte with no
 * separators, using byte_to_chars for each byte.
 */
using System;
using System.Text;

namespace uds_comm
{
    class StringConvert
    {
        protected static char[] byte_to_chars(byte bVal)
        {
            // Splits the byte into high and low nibbles; a nibble of 0-9 maps to ASCII '0'-'9' and
            // 10-15 maps to 'A'-'F', so 0x3C gives '3','C'.
            char[] chars_ = new char[2];
            byte val_ = (byte)(bVal >> 4);
            chars_[0] = (char)((val_ > 9) ? (val_ - 10 + 0x41) : (val_ + 0x30));

            val_ = (byte)(bVal & 0xF);
            chars_[1] = (char)((val_ > 9) ? (val_ - 10 + 0x41) : (val_ + 0x30));

            return chars_;
        }

        /// <summary>
        /// Converts byte array to a string
        /// 
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static string ToHexString(byte[] array)
        {
            // A null array yields an empty string rather than an exception.
            if (array == null) return string.Empty;

            char[] buffer = new char[array.Length * 2];
            int cnt = 0;

            foreach (byte b in array)
            {
                char[] bc = byte_to_chars(b);
                buffer[cnt++] = bc[0];
                buffer[cnt++] = bc[1];
            }

            return new string(buffer);
        }

        public static string ToHexString(ushort[] array)
        {
            char[] buffer = new char[array.Length * sizeof(Int16) * 2];
            int j = 0, i = 0;

            for (i = 0; i < array.Length; i++)
            {
                // BitConverter emits each ushort's two bytes in machine order, low byte first on
                // little-endian hosts, so 0x1234 becomes "3412".
                foreach (byte b in BitConverter.GetBytes(array[i]))
                {
                    char[] bc = byte_to_chars(b);
                    buffer[j++] = bc[0];
                    buffer[j++] = bc[1];
                }              
            }

            return new string(buffer);
        }
    }
}
