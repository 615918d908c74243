/*
 * Immutable three-part index of ushort values, with a copy constructor, an operator that advances
 * only the last part, and value equality over all three parts.
 */
namespace models.flash_partition_model
{
    public class flashSortIndex
    {
        private readonly ushort _bid;
        private readonly ushort _pid;
        private readonly ushort _sid;

        public ushort bid { get { return _bid; } }
        public ushort pid { get { return _pid; } }
        public ushort sid { get { return _sid; } }
        public override string ToString()
        {
            return string.Format("FlashSortIndex <{0}, {1}, {2}>", _bid, _pid, _sid);
        }
        public flashSortIndex(ushort bid, ushort pid, ushort sid)
        {
            _bid = bid;
            _pid = pid;
            _sid = sid;
        }
        public flashSortIndex(flashSortIndex idx)
        {
            _bid = idx._bid;
            _pid = idx._pid;
            _sid = idx._sid;
        }
        public static flashSortIndex operator + (flashSortIndex fsid, ushort sectionDelta)
        {
            // Only sid moves, and the cast wraps on overflow: sid 65535 plus 1 gives 0, with bid
            // and pid unchanged.
            return new flashSortIndex(fsid.bid, fsid.pid, (ushort)(fsid.sid + sectionDelta));
        }
        public static bool operator == (flashSortIndex f1, flashSortIndex f2)
        {
            // object.Equals is used instead of == so the null test does not call this operator
            // again. Two nulls compare equal; a single null operand compares unequal.
            if (object.Equals(f1, null) || object.Equals(f2, null))
            {
                return object.ReferenceEquals(f1, f2);
            }
            return (f1._bid == f2._bid) && (f1._pid == f2._pid) && (f1._sid == f2._sid);
        }
        
        public static bool operator != (flashSortIndex f1, flashSortIndex f2)
        {
            // Mirrors ==, so a single null operand counts as different and two nulls do not.
            if (object.Equals(f1, null) || object.Equals(f2, null))
            {
                return !object.ReferenceEquals(f1, f2);
            }
            return (f1._bid != f2._bid) || (f1._pid != f2._pid) || (f1._sid != f2._sid);
        }

    }
}
