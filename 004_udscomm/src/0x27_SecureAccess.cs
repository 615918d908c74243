/*
 * Builds UDS security access requests: 0x27 0x01 asks for a seed, and 0x27 0x02 sends the caller's
 * key bytes after it. isSuccess accepts any non-empty, non-negative reply. getSeed reads the seed
 * from a successful reply, and needWaitForNextTime signals that the seed request should be sent
 * again.
 */
using System;
using System.Runtime.InteropServices;
using sky.csharp;

using uds_comm;

namespace uds_comm
{
	public class UDSSecureAccessQuerySeed : UDSCommandBase
	{
		/// <summary>
		/// Wait in milliseconds, 10 s, exposed to callers of the seed request.
		/// </summary>
		public static readonly int NeedWaitTimeInMs = 10_000;
		
		public UDSSecureAccessQuerySeed()
		{
			_debug_print_switch = false;
			Add((byte)0x27);
			Add((byte)0x01);
		}
		
		// 发送的查询放问安全等级的指令，收到一条0x67的响应，则视为成功
		public bool isSuccess()
		{
			if (_rx_buffer == null || _rx_buffer.Length <= 0)
			{
				return false;
			}

			if (isNegativeResponse)
			{
				return false;
			}
			
			return true;
		}
		
		// 与dongle通讯的时候，dongle收到指令后要2s才能有响应
		// 此时dongle会先响应一个57 78错误，告诉tool，这是reqeust pending状态
		// 待后续dongle响应后会重新发送一个背景memory查询指令
		public bool needWaitForNextTime()
		{
			if (_rx_buffer == null || _rx_buffer.Length <= 0)
			{
				return false;
			}

			// Timeouts and positive replies never call for a resend.
			if (isTimeOut || isPositiveResponse)
			{
				return false;
			}
			
			// dongle特殊处理
			if (_rx_buffer.Length > _tx_buff_size)
			{
				// Reached only when the reply is longer than the request; the byte at index
				// _tx_buff_size is compared with 0x37.
				return _rx_buffer[_tx_buff_size] == 0x37;
			}

			return false;
		}
		
		// 发送的查询放问安全等级的指令，收到一条0x67的响应，则视为成功
		public byte[] getSeed()
		{
			if ( ! isSuccess())
			{
				return new byte[0];
			}
			
			// Marshal.SizeOf(UInt32) is 4, so a trimmed reply under 4 bytes yields an empty array.
			int i = Marshal.SizeOf(typeof(UInt32));
			var data = get_trimed_rx_buff();
			if (data == null || data.Length < i)
			{
				return new byte[0];
			}
			
			return data;
		}
		
	}
	
	
	public class UDSSecureSendKey : UDSCommandBase
	{
		public UDSSecureSendKey(byte[] keyArray)
		{
			_debug_print_switch = false;
			Add((byte)0x27);
			Add((byte)0x02);
			Add(keyArray);
		}
		
		// 发送的查询放问安全等级的指令，收到一条0x67的响应，则视为成功
		public bool isSuccess()
		{
			if (_rx_buffer == null || _rx_buffer.Length <= 0)
			{
				return false;
			}

			if (isNegativeResponse)
			{
				return false;
			}
			
			return true;
		}
	}
}
