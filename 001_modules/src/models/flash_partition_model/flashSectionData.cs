/*
 * One flash section as read from the device: where it sits, the reboot id its spare area carries,
 * and its main-area bytes, which the parser joins into the record stream. Consecutive sections
 * continue one stream only while they are one ring step apart and carry the same reboot id.
 */
namespace models.flash_partition_model
{
    public class flashSectionData
    {
        private readonly byte[] _data;

        public flashSortIndex flashSortId { get; private set; }
        public ushort rebootId { get; private set; }

        public flashSectionData(flashSortIndex flashSortId, ushort rebootId, byte[] data)
        {
            this.flashSortId = flashSortId;
            this.rebootId = rebootId;
            _data = data ?? new byte[0];
        }

        public byte[] getData()
        {
            return _data;
        }
    }
}
