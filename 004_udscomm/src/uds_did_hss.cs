/*
 * Three readers for consecutive data identifiers 0x0900, 0x0901 and 0x0902. The first gives a
 * status list with one udsBool for each reply byte, the second a voltage list of udsIndVoltage
 * words and the third a current list of udsCurrent_mA words. Each getter converts the raw buffer
 * on every call and returns an empty array for a null, too short or non-positive reply.
 */
using uds;
using System.Ex.Utils;

namespace uds_comm
{
    public class UDSDIDHssStatusList : UDSDIDGetCommandBase
    {
        public UDSDIDHssStatusList()
        {
            _debug_print_switch = false;
            Add((ushort)0x0900);
        }

        public udsBool[] getList()
        {
            var udsbool = new udsBool();
            // The minimum length is one udsBool width, and every byte then becomes one flag.
            if (_rx_buffer != null &&
                _rx_buffer.Length >= udsbool.udsSize &&
                isPositiveResponse)
            {
                var ret = new udsBool[_rx_buffer.Length];
                for (int i = 0; i < _rx_buffer.Length; i++)
                {
                    ret[i] = new udsBool(_rx_buffer, i, true);
                }
                return ret;
            }
            return new udsBool[0];
        }
    }




    public class UDSDIDHssVoltageList : UDSDIDGetCommandBase
    {
        public UDSDIDHssVoltageList()
        {
            _debug_print_switch = false;
            Add((ushort)0x0901);
        }


        public udsIndVoltage[] getList()
        {
            // Each 16-bit word of the payload becomes one udsIndVoltage element.
            if (_rx_buffer != null &&
                _rx_buffer.Length >= (udsIndVoltage.SizeInBytes) &&
               isPositiveResponse)
            {
                var volatageArray = byte_arrary_to_uint16_arrary(_rx_buffer, 0, -1, true);
                var ret = new udsIndVoltage[volatageArray.Length];
                for (int i = 0; i < volatageArray.Length; i++)
                {
                    ret[i].setValue(volatageArray[i]);
                }
                return ret;
            }
            return new udsIndVoltage[0];
        }


    }


    public class UDSDIDHssCurrentList : UDSDIDGetCommandBase
    {
        public UDSDIDHssCurrentList()
        {
            _debug_print_switch = false;
            Add((ushort)0x0902);
        }


        public udsCurrent_mA[] getList()
        {
            // A payload shorter than udsCurrent_100mA.SizeInBytes yields an empty array. Otherwise
            // each 16-bit word becomes one udsCurrent_mA element.
            if (_rx_buffer != null &&
                _rx_buffer.Length >= (udsCurrent_100mA.SizeInBytes) &&
               isPositiveResponse)
            {
                var currentArray = byte_arrary_to_uint16_arrary(_rx_buffer, 0, -1, true);
                var ret = new udsCurrent_mA[currentArray.Length];
                for (int i = 0; i < currentArray.Length; i++)
                {
                    ret[i].setValue(currentArray[i]);
                }
                return ret;
            }
            return new udsCurrent_mA[0];
        }


    }
}
