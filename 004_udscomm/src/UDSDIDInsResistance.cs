/*
 * Requests data identifier 0x0E21 and decodes the whole payload in post_process into an array of
 * udsInsResistance_kohm, one for each 16-bit word. getAt returns one entry by index and getList
 * returns the cached array itself. copyTo gives the target its own copies of each entry.
 */
using System;
using uds;
using System.Ex.Utils;

namespace uds_comm
{
    public class UDSDIDInsResistance : UDSDIDGetCommandBase
    {
        /// <summary>
        /// Starts empty so the getters work before any reply. The array is replaced as a whole on
        /// each decoded positive reply.
        /// </summary>
        udsInsResistance_kohm[] _ins_resistance_array = new udsInsResistance_kohm[0];

        public UDSDIDInsResistance()
        {
            _debug_print_switch = false;
            Add((ushort)0x0E21);

        }

        public override bool copyTo(UDSCommandBase other)
        {
            if (!base.copyTo(other)) return false;
            if (other != null && other.GetType() == GetType())
            {
                var o_other = (UDSDIDInsResistance)other;
                // Resizing the target first makes its length match this array before the
                // element-by-element Copy calls.
                Array.Resize(ref o_other._ins_resistance_array, _ins_resistance_array.Length); 
                for (int i = 0; i < _ins_resistance_array.Length; i++)
                {
                    o_other._ins_resistance_array[i] = _ins_resistance_array[i].Copy();
                }
            }
            return true;
        }
        internal override void post_process()
        {
            base.post_process();
            if (_rx_buffer == null) return;
            if (!isPositiveResponse) return;
            // A reply shorter than one value leaves the previous array in place.
            if (_rx_buffer.Length < (udsInsResistance_kohm.SizeInBytes))
            {
                return;
            }
            var data_array = byte_arrary_to_uint16_arrary(_rx_buffer, 0, -1, true);
            _ins_resistance_array = new udsInsResistance_kohm[data_array.Length];
            for (int i = 0; i < data_array.Length; i++)
            {
                _ins_resistance_array[i] = new udsInsResistance_kohm(data_array[i]);
            }

        }


        public udsInsResistance_kohm getAt(int ID)
        {
            if (_ins_resistance_array == null) return udsInsResistance_kohm.InstanceNA();
            // Indices out of range, negative ones included, give N/A instead of throwing. For
            // example, with three entries getAt(3) returns N/A.
            if (ID < 0 || ID >= _ins_resistance_array.Length) return udsInsResistance_kohm.InstanceNA();
            return _ins_resistance_array[ID];
        }

        public udsInsResistance_kohm[] getList()
        {
            if (_ins_resistance_array == null) return new udsInsResistance_kohm[0];
            // Returns the stored array, not a copy, so changes the caller makes to its elements
            // reach this object.
            return _ins_resistance_array;
        }



    }
}
