/*
 * Wraps a native UDS stack behind one process-wide object. getInstance creates it lazily, and
 * Start hands a CAN/CanTp configuration to the native side and works out the default transmit
 * N-SDU id. The Transmit family sends UDSCommandBase requests or raw byte arrays and writes each
 * reply back into the command. Public methods that touch the native object go through one
 * single-slot SemaphoreSlim, so Start, Stop, sends and dongle mode changes do not overlap; the Try
 * variants give up at once when it is taken. Overloads without a PDU id use _host_sdu_id, which
 * stays 0 until the first Start overload sets it.
 */
using System;
using System.Linq;
using System.Threading;
using sky.csharp;
using libdebug.logging.log;

using uds_comm.interop;
using static uds_comm.interop.UDSWrapper;
using static uds_comm.interop.UDSLibWrapper;

namespace uds_comm
{
    public class UDSComm
    {
        protected bool _enable_uds_trace = false;

        protected UDSWrapper.Can_piParam_Type_Json _config;

		protected byte _host_sdu_id = 0;
		
		private readonly UDSWrapper _uds_native;
		/// <summary>
		/// Single-slot semaphore (1, 1) that serialises public access to _uds_native.
		/// </summary>
		private readonly SemaphoreSlim _pool;

		private static volatile UDSComm _instance = null; //声明一个静态变量用来保存实例.volatile:    ---易变的
		private static readonly object _syslock = new object(); //线程锁

		private appBlockEventProcessDelegate _block_event_process_callback;

		public static UDSComm getInstance()
		{
		    // Checked outside and inside the lock, so the usual call skips locking and concurrent
		    // first calls still build only one instance.
		    if (_instance == null)
		    {
				lock (_syslock) //多线程同时进来会排队
				{
					if (_instance == null)
					{
						_instance = new UDSComm();
					}
				}
			}
			return _instance;
		}

		public bool EnableUDSTrace
		{
			get { return _enable_uds_trace;}
			set { _enable_uds_trace = value;}
		}

		// 构造
		private UDSComm()
		{
			_block_event_process_callback = uds_block_event_cbk_func;
			_uds_native = new UDSWrapper();
			_pool = new SemaphoreSlim(1, 1);
		}
		~UDSComm()
		{
			// Stops the native stack when the instance is collected, without taking _pool.
			_uds_native.app_stop_m();
		}

		// 启动函数
		public bool Start(UDSWrapper.Can_piParam_Type_Json config, appRxIndicationDelegate fn)
		{
			_pool.Wait();
			var bVal = false;
			if (config != null)
			{
				// 启动
				bVal = start_imp(config, fn);
				
				// 保存config
				_host_sdu_id = 0;
				// The host id is reset and recomputed from the saved copy even when start_imp
				// returned false.
				_config = config.Copy();

				#region 寻找host sdu id（依赖于config设置的底层参数）
				var canIf_TxPdu_CanId_ls = _config.canif_piParam.txPdu_Host;
				var cantp_TxNsdu_id_ls = _config.canif_piParam.pCanIf_Txpdu_piParam_Array
					.Select(x => x.Canid).ToList();
				// Example: if txPdu_Host is 0x7E0 and the CanIf TX CanIds are [0x700, 0x7E0], the
				// index is 1 and the second CanTp TX N-SDU's channel id becomes the host id. No
				// match gives -1, and the id stays 0.
				var tmp_nsd_pdu_index = cantp_TxNsdu_id_ls.IndexOf(canIf_TxPdu_CanId_ls);

				// config内的所有TX Nsdu
				var txNdu_id_ls = _config.cantp_piParam.pCanTp_TxNsdu_piParam_Array
					.Select(x => x.CanTpChannelId).ToList();
				// The two arrays are paired by position, so the index is used only if the CanTp
				// list is long enough.
				if (tmp_nsd_pdu_index >= 0 && tmp_nsd_pdu_index < txNdu_id_ls.Count)
				{
					var tmp_nsd_pdu = txNdu_id_ls[tmp_nsd_pdu_index];
					_host_sdu_id = tmp_nsd_pdu;
				}
				#endregion
			}

			_pool.Release();

			return bVal;
		}

		// 启动函数
		public bool Start(UDSWrapper.Can_piParam_Type_Json config, appRxIndicationDelegate fn, int pos, uint canid)
		{
			_pool.Wait();
			var bVal = false;
			if (config != null)
			{
				var rx_cfg_ls = config.canif_piParam.pCanIf_Rxpdu_piParam_Array;
				if (pos >= 0 && pos < rx_cfg_ls.Length)
				{
					// Overwrites the CAN id of RX PDU entry pos in config; an out-of-range pos
					// leaves config unchanged and still starts. This overload neither saves the
					// config nor recomputes _host_sdu_id.
					rx_cfg_ls[pos].Canid = canid;
				}

				bVal = start_imp(config, fn);;
			}
			_pool.Release();

			return bVal;
		}

		// 停止函数
		public void Stop()
		{
			_pool.Wait();
			stop_imp();
			_pool.Release();
		}

		// 发送一包
		public bool Transmit(UDSCommandBase cmd)
		{
			return Transmit(cmd, _host_sdu_id);

		}
		
		// 发送一包
		public bool Transmit(UDSCommandBase cmd, byte txPduId)
		{
			// 多线程锁
			_pool.Wait();

			var ret = transmit_imp(txPduId, cmd);

			_pool.Release();

			return ret == TryTxResult.ok;
		}

		// 发送一包
		public bool Transmit(UDSCommandBase cmd, int retryNum)
		{
			return Transmit(cmd, _host_sdu_id, retryNum);
		}
		
		// 发送一包失败则重试N次
		public bool Transmit(UDSCommandBase cmd, byte txPduId, int retryNum)
		{
			// 多线程锁
			TryTxResult ret = TryTxResult.ok;
			_pool.Wait();
			{
				// With retryNum 0 or less the loop never runs and the method returns true, because
				// ret starts as ok; otherwise sending stops at the first ok result.
				for (var i = 0; i < retryNum; i ++)
				{
					var retryCmd = cmd.Copy();
					ret = transmit_imp(txPduId, cmd);
					if (ret == TryTxResult.ok)
					{
						cmd = retryCmd.Copy();
						break;
					}
				}
			}
			_pool.Release();
			return ret == TryTxResult.ok;
		}
		
		// 发一包，用于网关烧写
		public byte[] Transmit(byte[] txData, UInt32 timeoutMs, bool dbgFlag)
		{
			return Transmit(txData, _host_sdu_id, timeoutMs, dbgFlag);
		}
		
		// 发一包，用于网关烧写
		public byte[] Transmit(byte[] txData, byte txPduId, UInt32 timeoutMs, bool dbgFlag)
		{
			_pool.Wait();
			var o = transmit_imp(txPduId, txData, timeoutMs, dbgFlag);
			_pool.Release();
			return o;
		}

		// 发送一包
		public bool TransmitIgnoreHeartFailFlag(UDSCommandBase cmd)
		{
			return TransmitIgnoreHeartFailFlag(cmd, _host_sdu_id);
		}
		
		// 发送一包
		public bool TransmitIgnoreHeartFailFlag(UDSCommandBase cmd, byte txPduId)
		{
			// 多线程锁
			_pool.Wait();

			var ret = transmit_imp(txPduId, cmd, true);

			_pool.Release();

			return ret == TryTxResult.ok;
		}


		public TryTxResult TryLockTransmit(UDSCommandBase cmd)
		{
			return TryLockTransmit(cmd, _host_sdu_id);
		}
		
		// 发送一包, 尝试锁
		public TryTxResult TryLockTransmit(UDSCommandBase cmd, byte txPduId)
		{
			// 多线程锁
			if (!_pool.Wait(0))
			{
				// Wait(0) returns immediately, so a busy stack yields lock_fail instead of
				// blocking the caller.
				return TryTxResult.lock_fail;
			}

			var ret = transmit_imp(txPduId, cmd);

			_pool.Release();

			return ret;
		}

		
		
		public TryTxResult tryLockTransmitIgnoreHeartFailFlag(UDSCommandBase cmd)
		{
			return tryLockTransmitIgnoreHeartFailFlag(cmd, _host_sdu_id);
		}
		
		// 发送一包, 尝试锁
		public TryTxResult tryLockTransmitIgnoreHeartFailFlag(UDSCommandBase cmd, byte txPduId)
		{
			// 多线程锁
			if (!_pool.Wait(0))
			{
				return TryTxResult.lock_fail;
			}

			var ret = transmit_imp(txPduId, cmd, true);

			_pool.Release();

			return ret;
		}

		// 设置dongle模式
		public void setDongleModeData()
		{
			// 多线程锁
			_pool.Wait();

			// 设置dongle模式
			_uds_native.app_set_dongle_mode_data_m();

			// 多线程锁
			_pool.Release();
		}

		// 设置dongle模式
		public void setDongleModeCalibraton()
		{
			// 多线程锁
			_pool.Wait();

			// 设置dongle模式
			_uds_native.app_set_dongle_mode_calibration_m();

			// 多线程锁
			_pool.Release();
		}

		// 设置dongle模式
		public void setDongleModeFixture()
		{
			// 多线程锁
			_pool.Wait();

			// 设置dongle模式
			_uds_native.app_set_dongle_mode_fixture_m();

			// 多线程锁
			_pool.Release();
		}
		
		// 设置dongle模式
		public void setDongleModeNormal()
		{
			// 多线程锁
			_pool.Wait();

			// 设置dongle模式
			_uds_native.app_set_dongle_mode_nomal_m();

			// 多线程锁
			_pool.Release();
		}

		// 启动函数
		protected bool start_imp(UDSWrapper.Can_piParam_Type_Json param, appRxIndicationDelegate fn)
		{
			_uds_native.app_start_m(param, fn);
			return _uds_native.Started;
		}

		// 停止函数
		protected void stop_imp()
		{
			_uds_native.app_stop_m();
		}
		
		
		/// <summary>
		/// Negative values are failures; the bool Transmit overloads collapse all of them to false.
		/// </summary>
		public enum TryTxResult: int
		{
			ok = 0,
			tx_fail = -1,
			tx_timeout = -2,
			lock_fail = -3,
			uds_not_started = -4,
		}
		
		protected TryTxResult transmit_imp(byte sduId, UDSCommandBase cmd, bool ignoreHeartFailFlag=false)
		{
			// 收发一包
			var txData = cmd.TxData;
			TryTxResult val = TryTxResult.ok;

			var newBuff = new UDSWrapper.App_uds_rx_buff_type(0);

			cmd.debugprint_tx(_enable_uds_trace);
			// A command flagged HeartFailFlag is not sent unless ignoreHeartFailFlag is set; it is
			// reported as tx_timeout and gets an empty reply.
			if (cmd.HeartFailFlag == false || ignoreHeartFailFlag == true)
			{
				int err = _uds_native.app_transmit_m(sduId, txData, (ushort)txData.Length, cmd.TimeOutMs, out newBuff);

				// Native codes other than the three mapped here leave the result ok.
				if (err == (int) AppTransmitRet.send_fail)
				{
					val = TryTxResult.tx_fail;
				}
				else if (err == (int) AppTransmitRet.uds_not_started)
				{
					val = TryTxResult.uds_not_started;
				}
				else if (err == (int) AppTransmitRet.timeout)
				{
					val = TryTxResult.tx_timeout;
				}
			}
			else
			{
				val = TryTxResult.tx_timeout;
			}

			// The reply is stored before debugprint_rx and post_process so both see it; with no
			// bytes, the parameterless update_rx_buff is called instead.
			if (newBuff.length > 0)
			{
				cmd._rxpduid = newBuff.rxpduid;
				cmd.update_rx_buff(newBuff.buffer, newBuff.length);
			}
			else
			{
				cmd.update_rx_buff();
			}
			
			cmd.debugprint_rx(_enable_uds_trace);
			cmd.post_process();

			return val;
		}

		protected byte[] transmit_imp(byte sduId, byte[] txData, UInt32 timeoutMs, bool flag)
		{
			if (txData == null)
			{
				return new byte[0];
			}
			
			// 收发一包
			UDSCommandBase.debugprint_tx(txData, _enable_uds_trace || flag);

			var newBuff  = new UDSWrapper.App_uds_rx_buff_type();
			_uds_native.app_transmit_m(sduId, txData, (ushort) txData.Length, timeoutMs, out newBuff);

			// check
			if (newBuff.length > (UInt32) newBuff.buffer.Length)
			{
				// A reported length larger than the returned buffer is clamped to 0, so Array.Copy
				// cannot read past the buffer and the result is an empty array.
				newBuff.length = 0;
			}

			var oVal = new byte[newBuff.length];
			Array.Copy(newBuff.buffer, oVal, newBuff.length);
			UDSCommandBase.debugprint_rx(oVal, _enable_uds_trace || flag);
				
			return oVal;
		}

		
		// 判断是否为负响应
		private bool is_negative_response(UDSWrapper.App_uds_rx_buff_type response)
		{
			// 判断首字节是否为0x7F
			if (response.buffer[0] != 0x7f)
			{
				return false;
			}

			return true;
		}
		
		private void rx_indication_cbk_func(byte rxPduId, IntPtr ptrAppUdsRxBuff)
		{
		}

		private void uds_block_event_cbk_func()
		{
		}
	}
}
