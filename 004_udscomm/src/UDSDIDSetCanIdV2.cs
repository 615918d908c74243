/*
 * Writes a CAN ID to DID 0x3005, sending the 16-bit crc before the ID byte.
 */
using System;

namespace uds_comm
{
    public class UDSDIDSetCanIdV2 : UDSDIDSetCommandBase
    {
        public UDSDIDSetCanIdV2(byte canId, UInt16 crc)
        {
            _debug_print_switch = false;
            this.Add((UInt16)0x3005);
            this.Add(crc);
            this.Add(canId);
        }
    }
}
