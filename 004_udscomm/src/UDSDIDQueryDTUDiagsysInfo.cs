/*
 * Requests DID 0x630 and turns the first three response bytes into display text: byte 0 through a
 * connection-status enum, byte 1 through an intensity enum and byte 2 through an error-rate enum.
 * Each getter casts its byte to a private enum and returns that member's Description text, using
 * the Description() extension from support.enumextension. If the buffer is missing or too short,
 * the response is negative, or the byte matches no enum member, the getter returns udsByte's N/A
 * string instead.
 */
using System;

using support.enumextension;

namespace uds_comm
{
    /// <summary>
    /// 查询DTU设备的通信状况
    /// </summary>
    public class UDSDIDQueryDTUDiagsysInfo : UDSDIDGetCommandBase
    {
        public UDSDIDQueryDTUDiagsysInfo()
        {
            Add(0x630);
        }

        enum EnumSimConnStatus
        {
            [System.ComponentModel.Description("UnConnection")]
            disconnect = 0,
            [System.ComponentModel.Description("Connectted")]
            connected = 1
        }

        public string getSimConnStatus()
        {
            if (_rx_buffer != null
                && _rx_buffer.Length >= udsByte.SizeInBytes
                && isPositiveResponse)
            {
                EnumSimConnStatus stt = (EnumSimConnStatus)_rx_buffer[0];
                // Casting any byte to an enum succeeds in C#, so a value such as 7 would give an
                // unnamed member; IsDefined routes such values to the N/A string.
                if (Enum.IsDefined(typeof(EnumSimConnStatus), stt))
                {
                    return stt.Description();
                }
            }

            return udsByte.InstanceNA().ValueString;
        }

        enum EnumIntensity
        {
            [System.ComponentModel.Description("UnKnow")]
            unknown = 0,
            [System.ComponentModel.Description("None")]
            zero = 1,
            [System.ComponentModel.Description("weak")]
            weak = 2,
            [System.ComponentModel.Description("Middle")]
            medium = 3,
            [System.ComponentModel.Description("Strong")]
            high = 4
        }

        public string getIntensity()
        {
            // One udsByte past the status byte, so the intensity is read from byte 1 and needs a
            // buffer of at least two bytes.
            int start_pos = udsByte.SizeInBytes;

            if (_rx_buffer != null
                && _rx_buffer.Length >= start_pos + udsByte.SizeInBytes
                && isPositiveResponse)
            {
                EnumIntensity stt = (EnumIntensity)_rx_buffer[start_pos];
                if (Enum.IsDefined(typeof(EnumIntensity), stt))
                {
                    return stt.Description();
                }
            }

            return udsByte.InstanceNA().ValueString;
        }

        /// <summary>
        /// These numeric values are not aligned with EnumIntensity: here 1 maps to "Low", while in
        /// EnumIntensity 1 maps to "None".
        /// </summary>
        enum EnumErrorRate
        {
            [System.ComponentModel.Description("UnKnow")]
            unknown = 0,
            [System.ComponentModel.Description("Low")]
            weak = 1,
            [System.ComponentModel.Description("Middle")]
            medium = 2,
            [System.ComponentModel.Description("High")]
            high = 3
        }

        public string getErrorRate()
        {
            int start_pos = udsByte.SizeInBytes * 2;

            if (_rx_buffer != null
                && _rx_buffer.Length >= start_pos + udsByte.SizeInBytes
                && isPositiveResponse)
            {
                EnumErrorRate stt = (EnumErrorRate)_rx_buffer[start_pos];
                if (Enum.IsDefined(typeof(EnumErrorRate), stt))
                {
                    return stt.Description();
                }
            }

            return udsByte.InstanceNA().ValueString;
        }
    }
}
