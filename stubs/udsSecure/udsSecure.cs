/*
 * Stand-in for the controller's security library udsSecure: the key for a security-access seed
 * (27 02) and the CRC16 appended to every firmware section (36). The controller's own key
 * algorithm is not in the tree; this one is a plain deterministic function of the seed, and the
 * device stand-in accepts any key. The CRC is CRC-16/CCITT (polynomial 0x1021) from the given
 * initial value.
 */
using System;

namespace udsSecure
{
    public static class udsSecure
    {
        /// <summary>
        /// Bytes of the CRC sent after each section.
        /// </summary>
        public const int CRCSizeInBytes = 2;

        /// <summary>
        /// Returns a key as long as the seed: each seed byte inverted and mixed with its position.
        /// </summary>
        public static byte[] CalculateKey_m(byte[] seed)
        {
            byte[] key = new byte[seed.Length];
            for (int i = 0; i < seed.Length; i++)
            {
                key[i] = (byte)(~seed[i] ^ (0x5A + i));
            }
            return key;
        }

        /// <summary>
        /// CRC16 of count bytes of data from offset, starting from init.
        /// </summary>
        public static ushort CalculateCRC16_m(byte[] data, int offset, int count, ushort init)
        {
            ushort crc = init;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}
