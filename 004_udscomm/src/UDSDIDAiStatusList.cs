/*
 * Reads data identifier 0x0F30 and turns its reply payload into an array of udsIndVoltage values,
 * one for each 16-bit word, on every call.
 */
using uds;

namespace uds_comm
{
    public class UDSDIDAiStatusList : UDSDIDGetCommandBase
    {
        public UDSDIDAiStatusList()
        {
            _debug_print_switch = false;
            Add((ushort)0x0F30);
        }


        public udsIndVoltage[] getList()
        {
            // A null buffer, a payload shorter than one udsIndVoltage or a reply that is not
            // positive all give an empty array, never null.
            if (_rx_buffer != null && 
                _rx_buffer.Length >= (udsIndVoltage.SizeInBytes) &&
               isPositiveResponse)
            {
                var volatageArray = byte_arrary_to_uint16_arrary(_rx_buffer, 0, -1, true);
                var ret = new udsIndVoltage[volatageArray.Length];
                for(int i = 0; i < volatageArray.Length; i++)
                {
                    ret[i].setValue(volatageArray[i]); 
                }
                return ret;
            }
            return new udsIndVoltage[0];
        }


    }
}
