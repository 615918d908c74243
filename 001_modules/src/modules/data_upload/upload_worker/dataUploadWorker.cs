/*
 * Reads a span of the controller's external flash by address over UDS: 0x35 request upload
 * (address and length), 0x36 transfer data with a byte sequence counter from 1 until the length is
 * in, then 0x37 transfer exit.
 */
using System.Collections.Generic;
using uds_comm;

namespace modules.data_upload.upload_worker
{
    public class dataUploadWorker
    {
        private readonly UDSComm _uds_comm;

        public dataUploadWorker(UDSComm udsComm)
        {
            _uds_comm = udsComm;
        }

        /// <summary>
        /// The bytes read, or null when the device refuses the upload or sends fewer bytes.
        /// </summary>
        public byte[] qreadAddressData(uint address, int length)
        {
            var start = new UDSDataUploadQueryStart(address, (ushort)length);
            _uds_comm.Transmit(start);
            if (!start.isSuccess())
            {
                return null;
            }

            var data = new List<byte>(length);
            // The counter wraps from 255 to 0, being a byte.
            byte sequence = 1;
            while (data.Count < length)
            {
                var cmd = new UDSDataUploadData(sequence++);
                _uds_comm.Transmit(cmd);
                var part = cmd.getData();
                if (!cmd.isSuccess() || part.Length <= 0)
                {
                    break;
                }
                data.AddRange(part);
            }

            _uds_comm.Transmit(new UDSDataDownloadQueryBlockEnd());

            if (data.Count < length)
            {
                return null;
            }
            return data.GetRange(0, length).ToArray();
        }
    }
}
