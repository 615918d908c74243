/*
 * Lists the allowed memory unit sizes in bytes, from one byte to 2048.
 */
namespace s19_process.rw_length_converter
{
    public enum S19UnitMemSizeValueEnum : ushort
    {
        size_byte = 1,
        size_256 = 256,
        size_512 = 512,
        size_1k = 1024,
        size_2k = 2048,
    }
}
