/*
 * Writes the 32-bit DateTime32 argument to the fixed DID 0x2801.
 */
using System;

namespace uds_comm
{
    public class UDSDIDSetRTC : UDSDIDSetCommandBase
    {
        public UDSDIDSetRTC(UInt32 DateTime32)
        {
            _debug_print_switch = false;
            this.Add((UInt16)0x2801);
            this.Add(DateTime32);
        }
    }
}
