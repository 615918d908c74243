/*
 * Requests data identifier 0x0962 and wraps each reply byte in a udsByte. A missing or
 * non-positive reply returns an empty array.
 */
using System.Linq;
using uds;

namespace uds_comm
{
    public class UDSDIDGetElecLockForceControlStatus : UDSDIDGetCommandBase
    {

        public UDSDIDGetElecLockForceControlStatus()
        {
            _debug_print_switch = false;
            Add((ushort)0x0962);
        }


        public udsByte[] getElecLockForceControlStatus()
        {
            if(_rx_buffer == null)
            {
                return new udsByte[0];
            }
            if (!isPositiveResponse) return new udsByte[0];
            // Each call builds a new array from the current buffer.
            return (from x in _rx_buffer select new udsByte(x)).ToArray(); 
            
        }




    }
}
