/*
 * Writes a one-byte CAN ID to the fixed DID 0x3003.
 */
using System;

namespace uds_comm
{
    public class UDSDIDSetCanId : UDSDIDSetCommandBase
    {
        public UDSDIDSetCanId(byte canId)
        {
            _debug_print_switch = false;
            this.Add((UInt16)0x3003);
            this.Add(canId);
        }
    }
}
