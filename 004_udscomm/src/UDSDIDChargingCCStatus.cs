/*
 * Reads one of two consecutive data identifiers, 0x0ED0 for cc or 0x0ED1 for cc2, chosen at
 * construction. It decodes a resistance word at offset 0 followed by a voltage word. Each getter
 * reads the raw buffer on demand and returns N/A when the payload is too short or the reply is not
 * positive.
 */
using System;
using uds;
using System.Ex.Utils;
namespace uds_comm
{
    public class UDSDIDChargingCCStatus : UDSDIDGetCommandBase
    {
        public enum EnumID : int
        {
            cc = 0,
            cc2 = 1,
        }
        public const int cmd_id_base = 0x0ED0;
        public UDSDIDChargingCCStatus(EnumID cmdID)
        {
            // Any int can be cast to EnumID, so undefined values are rejected here before they
            // could form an identifier outside the two known ones.
            if (!Enum.IsDefined(typeof(EnumID), cmdID))
            {
                throw new System.ArgumentOutOfRangeException();
            }

            _debug_print_switch = false;
            // The identifier is the base plus the enum value, so cc2 gives 0x0ED0 + 1 = 0x0ED1.
            Add((UInt16)(cmd_id_base + (int)cmdID));

        }
        public udsInsResistance_ohm getResistence()
        {
            if(_rx_buffer != null && 
                _rx_buffer.Length >= udsInsResistance_ohm.SizeInBytes && 
                isPositiveResponse)
            {
                var res = byte_arrary_to_uint16(_rx_buffer, 0, true); 
                return new udsInsResistance_ohm(res);
            }
            return udsInsResistance_ohm.InstanceNA();
        }

        public udsIndVoltage getVoltage()
        {
            // The voltage word starts right after the resistance word.
            var idx = udsInsResistance_ohm.SizeInBytes;
            if (_rx_buffer != null &&
                _rx_buffer.Length >= (idx + udsIndVoltage.SizeInBytes) &&
                isPositiveResponse)
            {
                var res = byte_arrary_to_uint16(_rx_buffer, idx, true);
                return new udsIndVoltage(res);
            }
            return udsIndVoltage.InstanceNA();
        }

       
    }
}
