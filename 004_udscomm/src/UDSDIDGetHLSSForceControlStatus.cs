/*
 * Requests data identifier 0x0905 and returns every reply byte as a udsByte. An empty array stands
 * for a missing or non-positive reply.
 */
using System.Linq;
using uds;
using System.ComponentModel;

namespace uds_comm
{
    public class UDSDIDGetHLSSForceControlStatus : UDSDIDGetCommandBase
    {

        /// <summary>
        /// Names the byte values 0x00, 0x01 and 0x02, each with a Description string.
        /// getHLSSForceControlStatus returns raw udsByte values and does not map them to this enum.
        /// </summary>
        public enum ForceControlStatusEnum : byte
        {
            [Description("NO_FORCE_CONTROL")]
            free = 0x00,
            [Description("FORCE_CONTROL_BREAK_OFF")]
            unlock = 0x01,
            [Description("FORCE_CONTROL_CLOSE")]
            locked = 0x02,
        }
        public UDSDIDGetHLSSForceControlStatus()
        {
            _debug_print_switch = false;
            Add((ushort)0x0905);
        }


        public udsByte[] getHLSSForceControlStatus()
        {
            if(_rx_buffer == null)
            {
                return new udsByte[0];
            }
            if (!isPositiveResponse) return new udsByte[0];
            return (from bt in _rx_buffer select new udsByte(bt)).ToArray(); 
            
        }




    }
}
