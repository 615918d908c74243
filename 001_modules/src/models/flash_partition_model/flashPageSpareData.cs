/*
 * The spare (oob) area of one flash page. Each section's oob free entry names where its date-time
 * (big-endian seconds since 2000-01-01, dt_length bytes) and its check word sit; the check word
 * holds the reboot id of the run that wrote the section (big-endian, check_length bytes).
 */
using System;
using uds_comm;

namespace models.flash_partition_model
{
    public class flashPageSpareData
    {
        private readonly flashPartitionModel _model;
        private readonly byte[] _data;

        public ushort bid { get; private set; }
        public ushort pid { get; private set; }

        public flashPageSpareData(flashPartitionModel model, ushort bid, ushort pid)
        {
            _model = model;
            _data = new byte[model.bytesPerPageSpare];
            this.bid = bid;
            this.pid = pid;
        }

        public void fillData(byte[] buf, int offset)
        {
            Array.Copy(buf, offset, _data, 0, _data.Length);
        }

        private uint read_big_endian(int offset, int length)
        {
            uint value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | _data[offset + i];
            }
            return value;
        }

        public ushort getRebootId(ushort sid)
        {
            var oob = _model.oobFreeTypeData[sid];
            return (ushort)read_big_endian(oob.checkOffset, oob.checkLength);
        }

        public uint getDateTime32(ushort sid)
        {
            var oob = _model.oobFreeTypeData[sid];
            return read_big_endian(oob.dateTimeOffset, oob.dateTimeLength);
        }

        public DateTime getDateTime(ushort sid)
        {
            return udsTime1.convert_dt32_to_datetime(getDateTime32(sid));
        }
    }
}
