/*
 * Three read commands turn every byte of a positive response into one list element. Relay states
 * (0x0920) and the UDSDIDGetAllHLSSStatus states (0x0900) become udsBool, and relay function
 * settings (0x0940) become udsByte. Each getter builds a new list on every call, so callers may
 * change it freely. A null buffer or a negative response gives an empty list, not null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace uds_comm
{
    // 2.36 获取继电器状态
    public class UDSDIDGetRelayStatus : UDSDIDGetCommandBase
    {
        public UDSDIDGetRelayStatus()
        {
            _debug_print_switch = false;

            this.Add((ushort)0x0920);
        }

        public List<udsBool> getRelayStatus()
        {
            List<udsBool> list = new List<udsBool>();
            if (_rx_buffer != null && this.isPositiveResponse)
            {
                // Each byte is wrapped in its own one-element array so that udsBool decodes it at
                // offset 0; a 5-byte response gives 5 entries.
                list.AddRange(_rx_buffer.Select(x => new udsBool(new byte[] { x }, 0, true)));
            }
            return list;
        }

    }

    // 2.36 获取高低压辅助供电状态

    public class UDSDIDGetAllHLSSStatus : UDSDIDGetCommandBase 
    {
        public UDSDIDGetAllHLSSStatus()
        {
            _debug_print_switch = false;

            this.Add((ushort)0x0900);
        }

        public List<udsBool> getRelayStatus()
        {
            List<udsBool> list = new List<udsBool>();
            if (_rx_buffer != null && this.isPositiveResponse)
            {
                list.AddRange(_rx_buffer.Select(x => new udsBool(new byte[] { x }, 0, true)));
            }
            return list;
        }
    }

    // 2.37 获取继电器功能配置
    public class UDSDIDGetRelayFunctionConfig : UDSDIDGetCommandBase
    {
        public UDSDIDGetRelayFunctionConfig()
        {
            _debug_print_switch = false;

            this.Add((ushort)0x0940);
        }

        public List<udsByte> getRelayConfig()
        {
            List<udsByte> list = new List<udsByte>();
            if (_rx_buffer != null && this.isPositiveResponse)
            {
                list.AddRange(_rx_buffer.Select(x => new udsByte(x)));
            }
            return list;
        }
    }
}
