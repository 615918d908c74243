/*
 * Defines a set of read commands, one per identifier in the 0xa50x range, each returning one
 * firmware or board description field. None of them overrides post_process: each getter decodes
 * the whole received buffer when called. It returns a udsString, a udsByteArray for the hardware
 * ID, or a single byte for the address-space flag. It gives an NA value, or 0xff, when the buffer
 * is missing or empty or the response is negative. Some constructors switch debug printing off and
 * others leave the base setting.
 */
namespace uds_comm
{
    // 2.25.1 FW ID字段
    public class UDSDIDBCUFWIDString : UDSDIDGetCommandBase
    {
        public UDSDIDBCUFWIDString()
        {
            _debug_print_switch = false;

            this.Add((ushort)0xa505);
        }

        /// <summary>
        /// The string is built from every received byte, from offset 0 through _rx_buffer.Length.
        /// </summary>
        public udsString getFwidString()
        {
            // The length check comes before the response check, so a zero-length buffer gives NA
            // even for a positive response.
            if(_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return udsString.InstanceNA();
            }
            return new udsString(_rx_buffer, 0, _rx_buffer.Length);
        }
    }

    // 2.25.2 BurnID字段
    public class UDSDIDBCUBurnIDString : UDSDIDGetCommandBase
    {
        public UDSDIDBCUBurnIDString()
        {
            _debug_print_switch = false;

            this.Add((ushort)0xa506);
        }

        public udsString getBurnidString()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return udsString.InstanceNA();
            }
            return new udsString(_rx_buffer, 0, _rx_buffer.Length);
        }
    }

    //2.25.3 BcuHwid字段
    public class UDSDIDBCUHWIDString : UDSDIDGetCommandBase
    {
        public UDSDIDBCUHWIDString()
        {
            _debug_print_switch = false;

            this.Add((ushort)0xa50d);
        }

        /// <summary>
        /// The hardware ID is returned as raw bytes through udsByteArray, not as a string, over the
        /// same full-buffer range.
        /// </summary>
        public udsByteArray getHwidString()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return udsByteArray.InstanceNA();
            }
            return new udsByteArray(_rx_buffer, 0, _rx_buffer.Length);
        }

    }

    //2.25.4 Commit ID字段
    public class UDSDIDBCUCommitIDString : UDSDIDGetCommandBase
    {
        public UDSDIDBCUCommitIDString()
        {
            _debug_print_switch = false;

            this.Add((ushort)0xa507);
        }

        /// <summary>
        /// Each call builds a new udsString from the buffer as it is now, so it reflects whichever
        /// response was stored last, not a value captured earlier.
        /// </summary>
        public udsString getCommitIDString()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return udsString.InstanceNA();
            }
            return new udsString(_rx_buffer, 0, _rx_buffer.Length);
        }
    }

    //2.25.5 硬件版本字段
    public class UDSDIDBCUHWVersionString : UDSDIDGetCommandBase
    {
        public UDSDIDBCUHWVersionString()
        {
            _debug_print_switch = false;

            this.Add((ushort)0xa50e);
        }

        public udsString getHWVersionString()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return udsString.InstanceNA();
            }
            return new udsString(_rx_buffer, 0, _rx_buffer.Length);
        }
    }

    //2.25.6 软件版本字段
    public class UDSDIDBCUSWVersionString : UDSDIDGetCommandBase
    {
        /// <summary>
        /// There is no _debug_print_switch assignment here, so this command keeps whatever the base
        /// class sets. The system-name, module-name, release-info and address-space commands do the
        /// same.
        /// </summary>
        public UDSDIDBCUSWVersionString()
        {
            this.Add((ushort)0xa50c);
        }

        public udsString getSWVersionString()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return udsString.InstanceNA();
            }
            return new udsString(_rx_buffer, 0, _rx_buffer.Length);
        }
    }

    //2.25.7	系统名字符串字段
    public class UDSDIDBCUSystemNameString : UDSDIDGetCommandBase
    {
        public UDSDIDBCUSystemNameString()
        {
            this.Add((ushort)0xa502);
        }

        public udsString getSystemNameString()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return udsString.InstanceNA();
            }
            return new udsString(_rx_buffer, 0, _rx_buffer.Length);
        }
    }

    // 2.25.8 模块名字段
    public class UDSDIDBCUModuleNameString : UDSDIDGetCommandBase
    {
        public UDSDIDBCUModuleNameString()
        {
            this.Add((ushort)0xa503);
        }

        public udsString getModuleNameString()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return udsString.InstanceNA();
            }
            return new udsString(_rx_buffer, 0, _rx_buffer.Length);
        }
    }

    // 2.25.9	厂商字段
    public class UDSDIDBCUVenderString : UDSDIDGetCommandBase
    {
        public UDSDIDBCUVenderString()
        {
            _debug_print_switch = false;

            this.Add((ushort)0xa501);
        }

        public udsString getVenderString()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return udsString.InstanceNA();
            }
            return new udsString(_rx_buffer, 0, _rx_buffer.Length);
        }
    }

    // 2.25.10	发布特性字段
    public class UDSDIDBCUReleaseInfoString : UDSDIDGetCommandBase
    {
        public UDSDIDBCUReleaseInfoString()
        {
            this.Add((ushort)0xa50f);
        }

        public udsString getReaseInfoString()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return udsString.InstanceNA();
            }
            return new udsString(_rx_buffer, 0, _rx_buffer.Length);
        }
    }

    // 2.25.11	在位标志位字段
    public class UDSDIDBCUFwAddressSpace : UDSDIDGetCommandBase
    {
        public UDSDIDBCUFwAddressSpace()
        {
            this.Add((ushort)0xa500);
        }

        /// <summary>
        /// Only the first byte is used and any further bytes are ignored. 0xff is also the no-data
        /// value, so a device reporting 0xff cannot be told apart here from a missing or negative
        /// response.
        /// </summary>
        public byte getFwAddressSpace()
        {
            if (_rx_buffer == null || _rx_buffer.Length == 0 || !this.isPositiveResponse)
            {
                return 0xff;
            }
            return (byte)(_rx_buffer[0]);
        }
    }
}
