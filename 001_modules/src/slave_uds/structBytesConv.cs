/*
 * Converts between structures and raw byte arrays by marshalling through a temporary unmanaged
 * buffer sized by Marshal.SizeOf. Each call allocates its own buffer and frees it in finally, so
 * calls share no state and the memory is released even when marshalling throws.
 */
using System;
using System.Runtime.InteropServices;


namespace slave_uds
{
    public class structBytesConv
    {
        public static byte[] structToBytes(object structObj)
        {
            int rawSize = Marshal.SizeOf(structObj);
            IntPtr buffer = Marshal.AllocHGlobal(rawSize);
            try
            {
                Marshal.StructureToPtr(structObj, buffer, false);
                byte[] rawDatas = new byte[rawSize];
                Marshal.Copy(buffer, rawDatas, 0, rawSize);
                return rawDatas;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public static T bytesToStruct<T>(byte[] bytes)
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr allocIntPtr = Marshal.AllocHGlobal(size);
            try
            {
                // Reads exactly SizeOf(T) bytes from the start of bytes and ignores any extra
                // bytes. An array shorter than that makes Marshal.Copy throw.
                Marshal.Copy(bytes, 0, allocIntPtr, size);
                return (T)Marshal.PtrToStructure(allocIntPtr, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(allocIntPtr);
            }
        }
    }
}
