/*
 * Requests DID 0x2810 and decodes the response as one fixed-layout record of seven consecutive
 * fields: two 16-bit counts, an average voltage, an average temperature, a maximum voltage delta,
 * a maximum temperature delta and a 16-bit cycle count. Each getter finds its own byte offset by
 * adding up the SizeInBytes of every field before it. It then checks that _rx_buffer exists, is
 * long enough and holds a positive response, and otherwise returns that type's N/A instance. The
 * getters read _rx_buffer at call time and store nothing, so they give values only once a response
 * has been received.
 */
using support;

namespace uds_comm
{
    public class UDSDIDQueryBCUBasicStatisticInfo : UDSDIDGetCommandBase
    {
        public UDSDIDQueryBCUBasicStatisticInfo()
        {
            _debug_print_switch = false;
            Add(0x2810);
        }

        /// <summary>
        /// The first field sits at offset 0, so only one udsUInt16 worth of bytes is needed; a
        /// missing, short or negative response gives N/A.
        /// </summary>
        public udsUInt16 getOnlineIndVolNum()
        {
            if (_rx_buffer != null
                && _rx_buffer.Length >= udsUInt16.SizeInBytes
                && isPositiveResponse)
            {
                return new udsUInt16(byte_arrary_to_uint16(_rx_buffer, 0, true));
            }

            return udsUInt16.InstanceNA();
        }

        public udsUInt16 getOnlineIndTmpNum()
        {
            int start_pos = udsUInt16.SizeInBytes;

            if (_rx_buffer != null
                && _rx_buffer.Length >= start_pos + udsUInt16.SizeInBytes
                && isPositiveResponse)
            {
                return new udsUInt16(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
            }

            return udsUInt16.InstanceNA();
        }

        public udsIndVoltage getAveVoltage()
        {
            // The offset skips the two leading udsUInt16 fields; if each is two bytes, the average
            // voltage starts at byte 4.
            int start_pos = udsUInt16.SizeInBytes * 2;

            if (_rx_buffer != null
                && _rx_buffer.Length >= start_pos + udsIndVoltage.SizeInBytes
                && isPositiveResponse)
            {
                return new udsIndVoltage(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
            }

            return udsIndVoltage.InstanceNA();
        }

        public udsTempreture getAveTempreture()
        {
            int start_pos = udsUInt16.SizeInBytes * 2
                + udsIndVoltage.SizeInBytes;

            if (_rx_buffer != null
                && _rx_buffer.Length >= start_pos + udsTempreture.SizeInBytes
                && isPositiveResponse)
            {
                // The temperature is taken from the single byte at start_pos rather than through
                // byte_arrary_to_uint16, even though the length check uses
                // udsTempreture.SizeInBytes.
                return new udsTempreture(_rx_buffer[start_pos]);
            }

            return udsTempreture.InstanceNA();
        }

        public udsIndVoltage getVoltageDeltaMax()
        {
            int start_pos = udsUInt16.SizeInBytes * 2
                + udsIndVoltage.SizeInBytes + udsTempreture.SizeInBytes;

            if (_rx_buffer != null
                && _rx_buffer.Length >= start_pos + udsIndVoltage.SizeInBytes
                && isPositiveResponse)
            {
                return new udsIndVoltage(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
            }

            return udsIndVoltage.InstanceNA();
        }

        public udsTempreture getTemretureDeltaMax()
        {
            // The terms of this sum follow the field order, so inserting or resizing a field means
            // updating the offset sum in every getter after it.
            int start_pos = udsUInt16.SizeInBytes * 2
                + udsIndVoltage.SizeInBytes + udsTempreture.SizeInBytes
                + udsIndVoltage.SizeInBytes;

            if (_rx_buffer != null
                && _rx_buffer.Length >= start_pos + udsTempreture.SizeInBytes
                && isPositiveResponse)
            {
                return new udsTempreture(_rx_buffer[start_pos]);
            }

            return udsTempreture.InstanceNA();
        }

        public udsUInt16 getChargeDischargCycleNum()
        {
            int start_pos = udsUInt16.SizeInBytes * 2
                + udsIndVoltage.SizeInBytes + udsTempreture.SizeInBytes
                + udsIndVoltage.SizeInBytes + udsTempreture.SizeInBytes;

            // The cycle count is the last field; a response that ends early still yields the
            // earlier fields while this getter returns N/A.
            if (_rx_buffer != null
                && _rx_buffer.Length >= start_pos + udsUInt16.SizeInBytes
                && isPositiveResponse)
            {
                return new udsUInt16(byte_arrary_to_uint16(_rx_buffer, start_pos, true));
            }

            return udsUInt16.InstanceNA();
        }
    }
}
