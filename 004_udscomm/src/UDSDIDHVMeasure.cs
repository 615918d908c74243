/*
 * Requests data identifier 0x0E00 and converts its payload into an array of udsVoltage2 values,
 * one for each 16-bit word, on every call.
 */
using uds;
using System.Ex.Utils;

namespace uds_comm
{
    public class UDSDIDHVMeasure : UDSDIDGetCommandBase
    {
        public UDSDIDHVMeasure()
        {
            _debug_print_switch = false;
            Add((ushort)0x0E00);
        }


        public udsVoltage2[] getVoltageArray()
        {
            // Null, too short or non-positive replies all give an empty array, never null.
            if (_rx_buffer != null &&
                _rx_buffer.Length >= (udsVoltage2.SizeInBytes) &&
               isPositiveResponse)
            {
                var volatageArray = byte_arrary_to_uint16_arrary(_rx_buffer, 0, -1, true);
                var ret = new udsVoltage2[volatageArray.Length];
                for (int i = 0; i < volatageArray.Length; i++)
                {
                    ret[i].setValue(volatageArray[i]);
                }
                return ret;
            }
            return new udsVoltage2[0];
        }


    }
}
