/*
 * Reads numbers from byte arrays in a chosen byte order, whatever the byte order of the machine.
 * Little and Big are the only two instances; each To method reads its width through read, which
 * builds the value most significant byte first, and the floating-point methods reinterpret the
 * bits of the matching integer.
 */
using System;

namespace endian_conversion
{
    /// <summary>
    /// 按指定字节序(大端/小端)把字节数组转换为基本类型
    /// </summary>
    public class EndianBitConverter
    {
        public static EndianBitConverter Little { get; } = new EndianBitConverter(true);
        public static EndianBitConverter Big { get; } = new EndianBitConverter(false);

        private readonly bool _is_little;

        private EndianBitConverter(bool isLittle)
        {
            _is_little = isLittle;
        }

        // 按本转换器的字节序读取 bytes 个字节
        private ulong read(byte[] value, int startIndex, int bytes)
        {
            ulong ret = 0;
            for (int i = 0; i < bytes; i++)
            {
                // Little order walks from the last byte back: bytes 34 12 at startIndex give
                // 0x1234 for Little and 0x3412 for Big. An index past the array throws
                // IndexOutOfRangeException.
                ret = (ret << 8) | value[_is_little ? startIndex + bytes - 1 - i : startIndex + i];
            }
            return ret;
        }

        public bool ToBoolean(byte[] value, int startIndex) { return value[startIndex] != 0; }
        public char ToChar(byte[] value, int startIndex) { return (char)read(value, startIndex, 2); }
        public short ToInt16(byte[] value, int startIndex) { return (short)read(value, startIndex, 2); }
        public int ToInt32(byte[] value, int startIndex) { return (int)read(value, startIndex, 4); }
        public long ToInt64(byte[] value, int startIndex) { return (long)read(value, startIndex, 8); }
        public ushort ToUInt16(byte[] value, int startIndex) { return (ushort)read(value, startIndex, 2); }
        public uint ToUInt32(byte[] value, int startIndex) { return (uint)read(value, startIndex, 4); }
        public ulong ToUInt64(byte[] value, int startIndex) { return read(value, startIndex, 8); }
        /// <summary>
        /// GetBytes and BitConverter.ToSingle both use the machine's byte order, so the 32 bits
        /// pass through unchanged.
        /// </summary>
        public float ToSingle(byte[] value, int startIndex) { return BitConverter.ToSingle(BitConverter.GetBytes(ToInt32(value, startIndex)), 0); }
        public double ToDouble(byte[] value, int startIndex) { return BitConverter.Int64BitsToDouble(ToInt64(value, startIndex)); }

        // 16字节: lo, mid, hi, flags 四个 Int32
        public decimal ToDecimal(byte[] value, int startIndex)
        {
            // The decimal constructor takes lo, mid, hi and flags in that order, each read here in
            // this converter's byte order.
            return new decimal(new[] { ToInt32(value, startIndex), ToInt32(value, startIndex + 4), ToInt32(value, startIndex + 8), ToInt32(value, startIndex + 12) });
        }
    }
}
