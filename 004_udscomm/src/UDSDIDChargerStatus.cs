/*
 * Requests data identifier 0x4000 and decodes the reply on demand. Each getter computes its
 * field's fixed offset from the sizes of the fields before it and reads straight from the raw
 * buffer. The layout is two udsByte fields, three udsBool flags, a voltage word, a current word
 * and two time words. A getter returns its type's N/A value, or a default udsBool, when the buffer
 * is null, the reply is not positive or the payload ends before that field. The earlier fields of
 * a truncated reply therefore stay readable.
 */
using uds;
using System.Ex.Utils;

namespace uds_comm
{
    public class UDSDIDChargerStatus : UDSDIDGetCommandBase
    {
        /// <summary>
        /// Instance kept only so the offset arithmetic can ask it for udsBool's udsSize, which
        /// comes from an object rather than a static SizeInBytes.
        /// </summary>
        readonly udsBool _usless_udsbool = new udsBool();     


        public UDSDIDChargerStatus()
        {
            _debug_print_switch = false;
            Add((ushort)0x4000);

        }


        /// <summary>
        /// The charging type is the byte at offset 0.
        /// </summary>
        public udsByte getChargingType()
        {
            if (_rx_buffer != null && _rx_buffer.Length >= udsByte.SizeInBytes && isPositiveResponse)
            {
                return new udsByte(_rx_buffer[0]);
            }
            return udsByte.InstanceNA();
        }
        /// <summary>
        /// The protocol byte sits one udsByte width after the charging type.
        /// </summary>
        public udsByte getChargerProtocol()
        {
            var idx = udsByte.SizeInBytes;
            if (_rx_buffer != null && _rx_buffer.Length >= (idx + udsByte.SizeInBytes) && isPositiveResponse)
            {
                return new udsByte(_rx_buffer[idx]); 
            }
            return udsByte.InstanceNA();
        }

        /// <summary>
        /// The first flag starts after the two bytes. The check requires one full udsBool width
        /// beyond its offset.
        /// </summary>
        public udsBool getConnectStatus()
        {
            var idx = udsByte.SizeInBytes * 2;
            if (_rx_buffer != null && _rx_buffer.Length >= (_usless_udsbool.udsSize + idx) && isPositiveResponse)
            {
                return new udsBool(_rx_buffer, idx, true);
            }
            return new udsBool();
        }

        /// <summary>
        /// The second flag starts one udsBool width after the first.
        /// </summary>
        public udsBool getOpenStatus()
        {
            var idx = udsByte.SizeInBytes * 2 + _usless_udsbool.udsSize;
            if (_rx_buffer != null && _rx_buffer.Length >= (_usless_udsbool.udsSize + idx) && isPositiveResponse)
            {
                return new udsBool(_rx_buffer, idx, true);
            }
            return new udsBool();
        }

        /// <summary>
        /// The third flag starts two udsBool widths after the first.
        /// </summary>
        public udsBool getOnlineStatus()
        {
            var idx = udsByte.SizeInBytes * 2 + _usless_udsbool.udsSize * 2;
            if (_rx_buffer != null && _rx_buffer.Length >= (_usless_udsbool.udsSize + idx) && isPositiveResponse)
            {
                return new udsBool(_rx_buffer, idx, true);
            }
            return new udsBool();
        }

        public udsVoltage2 getVoltage2()
        {
            // The voltage word follows the three flags. For example, if udsByte and udsBool were
            // one byte each, idx would be 2 + 3 = 5 and the payload would need at least 5 +
            // udsVoltage2.SizeInBytes bytes.
            var idx = udsByte.SizeInBytes * 2 + _usless_udsbool.udsSize * 3;
            if (_rx_buffer != null && _rx_buffer.Length >= (idx + udsVoltage2.SizeInBytes) && isPositiveResponse)
            {
                return new udsVoltage2(byte_arrary_to_uint16(_rx_buffer, idx, true));
            }
            return udsVoltage2.InstanceNA();
        }

        public udsCurrent_100mA getCurrent()
        {
            var idx = udsByte.SizeInBytes * 2 + _usless_udsbool.udsSize * 3 + udsVoltage2.SizeInBytes;
            if (_rx_buffer != null && _rx_buffer.Length >= (idx + udsCurrent_100mA.SizeInBytes) && isPositiveResponse)
            {
                return new udsCurrent_100mA(byte_arrary_to_uint16(_rx_buffer, idx, true));
            }
            return udsCurrent_100mA.InstanceNA();
        }

        /// <summary>
        /// The time used word follows the current word.
        /// </summary>
        public udsTime3 getTimeUsed()
        {
            var idx = udsByte.SizeInBytes * 2 + _usless_udsbool.udsSize * 3 + udsVoltage2.SizeInBytes + udsCurrent_100mA.SizeInBytes;
            if (_rx_buffer != null && _rx_buffer.Length >= (idx + udsTime3.SizeInBytes) && isPositiveResponse)
            {
                return new udsTime3(byte_arrary_to_uint16(_rx_buffer, idx, true));
            }
            return udsTime3.InstanceNA();
        }

        /// <summary>
        /// The time left word is the last field, one udsTime3 width after the time used word.
        /// </summary>
        public udsTime3 getTimeLeft()
        {
            var idx = udsByte.SizeInBytes * 2 + _usless_udsbool.udsSize * 3 + udsVoltage2.SizeInBytes
                + udsCurrent_100mA.SizeInBytes + udsTime3.SizeInBytes;
            if (_rx_buffer != null && _rx_buffer.Length >= (idx + udsTime3.SizeInBytes) && isPositiveResponse)
            {
                return new udsTime3(byte_arrary_to_uint16(_rx_buffer, idx, true));
            }
            return udsTime3.InstanceNA();
        }

    }
}
