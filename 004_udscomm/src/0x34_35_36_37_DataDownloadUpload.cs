/*
 * Builds the UDS transfer sequence. UDSDataDownloadQueryBlockStart (0x34) or
 * UDSDataUploadQueryStart (0x35) opens a transfer for an address range. UDSDataDownloadData or
 * UDSDataUploadData, sent with a sequence counter, moves each block, and
 * UDSDataDownloadQueryBlockEnd (0x37) closes it. Their isSuccess checks are stricter than the
 * other services: they need a positive response and no timeout, not just a non-negative reply.
 */
using System;
using System.Linq;
using System.Text;
using sky.csharp;

using uds_comm;

namespace uds_comm
{
	// 0x34 or 0x35进入数据传输模式
	public class UDSDataDownloadUploadQuery_Base : UDSCommandBase
	{
		public UDSDataDownloadUploadQuery_Base(byte sid, uint address, UInt16 size)
		{
			// 0x24 puts a 2-byte length in the high nibble and a 4-byte address in the low nibble,
			// matching the bytes added below.
			var LengthFormatIdentifier = (byte)0x24;
			
			Add(sid);
			Add((byte)0x00);	// 数据压缩标志
			Add(LengthFormatIdentifier);	// 地址长度标志符

			var tmp_address = BitConverter.GetBytes(address);
			// BitConverter gives host order; reversing yields big-endian on a little-endian host.
			// For example, address 0x08004000 becomes 08 00 40 00 and size 0x0400 becomes 04 00.
			Array.Reverse(tmp_address, 0, tmp_address.Length);
			Add(tmp_address);	// 4字节地址信息

			var tmp_size = BitConverter.GetBytes(size);
			Array.Reverse(tmp_size);
			Add(tmp_size);	// 2字节数据长度信息
			
		}
		
		public bool isSuccess()
		{
			if (_rx_buffer == null || isTimeOut)
			{
				return false;
			}

			if ( ! isPositiveResponse)
			{
				return false;
			}
			
			return true;
		}
	}

	
	public class UDSDataDownloadQueryBlockStart : UDSDataDownloadUploadQuery_Base
	{
		// 构造函数
		public UDSDataDownloadQueryBlockStart(UInt32 Address, UInt16 Size) : base(0x34, Address, Size)
		{
			_debug_print_switch = false;
		}
	}
	

	public class UDSDataDownloadQueryBlockEnd : UDSCommandBase
	{
		// 构造函数
		// 此包不包含任何数据域
		public UDSDataDownloadQueryBlockEnd()
		{
			_debug_print_switch = false;
			Add((byte)0x37);
		}

		public bool isSuccess()
		{
			if (_rx_buffer == null || isTimeOut)
			{
				return false;
			}

			if ( ! isPositiveResponse)
			{
				return false;
			}
			
			return true;
		}
	}

	
	// 0x36 or 0x37传block数据,带相应顺序计数器
	public class UDSDataDownloadUpload_Base : UDSCommandBase
	{
		public UDSDataDownloadUpload_Base()
		{
			Add((byte)0x36);
		}

		public bool isSuccess()
		{
			if (_rx_buffer == null || isTimeOut)
			{
				return false;
			}

			if ( ! isPositiveResponse)
			{
				return false;
			}
			
			return true;
		}
	}

	// 0x36 数据下载第一个包
	public class UDSDataDownloadData : UDSDataDownloadUpload_Base
	{
		public UDSDataDownloadData(byte SequenceCounter, byte[] dataWithCrc16, int Length)
		{
			_debug_print_switch = false;
			Add(SequenceCounter);
			Add(dataWithCrc16, Length);
		}
	}

	// 0x36 数据上传报文
	public class UDSDataUploadData : UDSDataDownloadUpload_Base
	{
		public UDSDataUploadData(byte SequenceCounter)
		{
			
			_debug_print_switch = false;
			Add(SequenceCounter);
		}

		public byte[] getData()
		{
			if (_rx_buffer == null || ( ! isPositiveResponse))
			{
				return new byte[0];
			}
			
			return get_trimed_rx_buff();
		}
	}

	// 0x35 数据上传 预期响应
	public class UDSDataUploadQueryStart : UDSDataDownloadUploadQuery_Base
	{
		public UDSDataUploadQueryStart(UInt32 address, UInt16 size) : base(0x35, address, size)
		{
			_debug_print_switch = false;
		}
		
		override internal void post_process()
		{
			// The base step runs first; afterwards _rx_buffer holds only the trimmed reply, so
			// later reads of it see that form.
			base.post_process();
			_rx_buffer = get_trimed_rx_buff();
		}
	}
}
