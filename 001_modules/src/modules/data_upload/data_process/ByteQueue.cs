/*
 * A first-in first-out queue of bytes on a ring buffer that grows as needed. The parser appends
 * each section's bytes and cuts records from the head; Peek and PeekOne look without consuming.
 */
using System;

namespace modules.data_upload.data_process
{
    public class ByteQueue
    {
        private byte[] _buffer = new byte[4096];
        private int _head;
        private int _length;

        public int Length { get { return _length; } }

        public void Clear()
        {
            _head = 0;
            _length = 0;
        }

        public void Enqueue(byte[] buf, int off, int count)
        {
            if (_length + count > _buffer.Length)
            {
                // grow to fit, keeping the queued bytes at the start of the new buffer
                var bigger = new byte[Math.Max(_buffer.Length * 2, _length + count)];
                Peek(bigger, 0, _length);
                _buffer = bigger;
                _head = 0;
            }
            int tail = (_head + _length) % _buffer.Length;
            int first = Math.Min(count, _buffer.Length - tail);
            Array.Copy(buf, off, _buffer, tail, first);
            Array.Copy(buf, off + first, _buffer, 0, count - first);
            _length += count;
        }

        /// <summary>
        /// Copies count bytes from the head without consuming them.
        /// </summary>
        public int Peek(byte[] buf, int off, int count)
        {
            count = Math.Min(count, _length);
            int first = Math.Min(count, _buffer.Length - _head);
            Array.Copy(_buffer, _head, buf, off, first);
            Array.Copy(_buffer, 0, buf, off + first, count - first);
            return count;
        }

        public int Dequeue(byte[] buf, int off, int count)
        {
            count = Peek(buf, off, count);
            _head = (_head + count) % _buffer.Length;
            _length -= count;
            return count;
        }

        /// <summary>
        /// The byte at index from the head.
        /// </summary>
        public byte PeekOne(int index)
        {
            if (index < 0 || index >= _length)
                throw new ArgumentOutOfRangeException("index");
            return _buffer[(_head + index) % _buffer.Length];
        }
    }
}
