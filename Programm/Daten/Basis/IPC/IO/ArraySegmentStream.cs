/*
 * An in-memory, seekable stream that keeps written data as a list of ArraySegment<byte> entries in
 * write order, without copying the bytes into one buffer, and reads them back across segment
 * boundaries. Writes append a segment and grow the length. Reads copy from the segment at
 * listIndex, starting at curAsPos, and move the read position forward. Every change of the read
 * position re-evaluates eviReadable, which is set while unread bytes remain, so ReadAsync can
 * block until a writer appends data. Reads, writes, Seek and Clear take semaLock, whose wait
 * timeout is LockTimeout, which serializes them between threads.
 */
using Valnefen.Support;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Daten.Basis.IPC.IO
{
    public class ArraySegmentStream : Stream, IDisposable
    {
        /// <summary>
        /// Each holder calls Wait and releases the returned SemaToken in a finally. A token with
        /// Taken false is treated as a timed-out wait.
        /// </summary>
        private readonly SemaLock semaLock;
        /// <summary>
        /// Set while completeLength exceeds read_position, and ReadAsync blocks on it. Because it
        /// is auto-reset, a successful wait consumes the signal, so it has to be re-evaluated after
        /// each read; the position setter does this.
        /// </summary>
        private readonly AutoResetEvent eviReadable = new AutoResetEvent(false);
        private long read_position;
        /// <summary>
        /// Entries reference the writers' own arrays. A caller that changes an array after Write
        /// changes what is later read from it.
        /// </summary>
        private readonly List<ArraySegment<byte>> list = new List<ArraySegment<byte>>();
        private readonly byte[] oneByteArray = new byte[1];

        /// <summary>
        /// Sum of the Count of every segment added since the last Clear; Length reports this value.
        /// </summary>
        private int completeLength;
        public int VirtualCompleteLength => completeLength + virtualHistoricalLength;

        private int virtualHistoricalLength;

        /// <summary>
        /// Offset into list[listIndex] where the next read starts. It can equal that segment's
        /// Count when the read position sits at its end.
        /// </summary>
        private int curAsPos;
        private int curAsPosRegelabweichung;
        private int curAsPosNichtRegelabweichung;
        private bool isDisposed;
        /// <summary>
        /// Index of the segment to read next. It becomes list.Count once all written data has been
        /// read, so the next appended segment is picked up with curAsPos 0.
        /// </summary>
        private int listIndex;
        public int LockTimeout { get; private set; } = 100*1000;

        public string Name { get; set; } = "";

        private bool autoCompact;
        private bool autoResize;

        public ArraySegmentStream()
        {
            this.semaLock = new SemaLock() { WaitTimeout = LockTimeout };
        }

        public ArraySegmentStream(bool debugModus)
            : this()
        {
            if (debugModus)
            {
                this.autoCompact = false;
                this.autoResize = false;
            }
        }

        public ArraySegmentStream(bool autoCompact, bool autoResize)
            : this()
        {
            this.autoCompact = autoCompact;
            this.autoResize = autoResize;
        }

        /// <summary>
        /// Every assignment to the read position, including the += in critical_Read, runs
        /// critical_UpdateARE so that eviReadable follows the number of unread bytes.
        /// </summary>
        private long position { get => read_position; set { read_position = value; critical_UpdateARE(); } }

        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => true;
        public override long Length => completeLength;
        public override long Position { get => position; set => this.Seek(value, SeekOrigin.Begin); }

        private void CheckDisposed()
        {
            if (this.isDisposed) { throw new ObjectDisposedException(this.GetType().FullName); }
        }

        /// <summary>
        /// Copies up to count bytes, starting at segment listIndex at offset curAsPos, and moves to
        /// the next segment whenever the current one is used up. Example with segments of 3 and 5
        /// bytes and a read from 0 with count 4: the first pass copies 3 bytes, and since 3 &lt; 4
        /// it moves to segment 1 with curAsPos 0. The second pass copies 1 byte, leaves curAsPos at
        /// 1, and the call returns 4 at position 4. It returns 0 when nothing is unread and does
        /// not wait for data.
        /// </summary>
        private int critical_Read(byte[] dstBuffer, int offset, int count)
        {
            CheckDisposed();
            int intRead = 0;
            SemaToken token = null;
            try
            {
                token = this.semaLock.Wait(this.CallerMemberName());
                if (token.Taken)
                {
                    int remainingCount = count;
                    int curDstBufferPos = offset;
                    ArraySegment<byte> asDatagram;
                    bool first = true;
                    while (remainingCount > 0 && listIndex >= 0)
                    {
                        if (listIndex < list.Count)
                        {
                            asDatagram = list[listIndex];
                            int offs;
                            int size;
                            // Only the first segment of a call can start part-way through. Later
                            // segments are entered with curAsPos already reset to 0.
                            if (first)
                            {
                                offs = asDatagram.Offset + curAsPos;
                                size = asDatagram.Count - curAsPos;
                            }
                            else
                            {
                                offs = asDatagram.Offset;
                                size = asDatagram.Count;
                            }
                            if (size > 0)
                            {
                                int cpSize = Math.Min(size, remainingCount);
                                Array.Copy(asDatagram.Array, offs, dstBuffer, curDstBufferPos, cpSize);
                                curDstBufferPos += cpSize;
                                intRead += cpSize;
                                remainingCount -= cpSize;
                                curAsPos += cpSize;
                                position += cpSize;
                            }
                            // The current segment was exhausted before anything was copied because
                            // the position sat at its end, and a later segment exists. Step into
                            // it and retry with first still true.
                            if (intRead == 0 && size <= 0 && listIndex + 1 < list.Count)
                            {
                                ++listIndex;
                                curAsPos = 0;
                                continue;
                            }
                            // No segment holds unread bytes, so stop and return 0.
                            if (intRead == 0)
                            {
                                if (autoCompact)
                                {
                                    Compact();
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else if (intRead < count || curAsPos == asDatagram.Count)
                            {
                                // Reached when the segment is used up, either because more bytes
                                // were wanted or because its last byte was just copied. The next
                                // pass or call starts at the following segment, which may not
                                // exist yet.
                                ++listIndex;
                                curAsPos = 0;
                            }
                            first = false;
                        }
                        else { break; }
                    }
                }
                else { throw new TimeoutException("ArraySegmentStream::critical_Read"); }
            }
            finally { token?.Release(); }
            return intRead;
        }

        /// <summary>
        /// Only absolute positions from SeekOrigin.Begin are accepted, and negative offsets throw.
        /// After the position is set, critical_UpdateArraySegIndex finds the matching segment and
        /// in-segment offset; a position past Length leaves listIndex at list.Count.
        /// </summary>
        private long critical_Seek(long offset, SeekOrigin origin)
        {
            CheckDisposed();
            SemaToken token = null;
            try
            {
                token = this.semaLock.Wait(this.CallerMemberName());
                if (offset < 0) { throw new ArgumentOutOfRangeException(nameof(offset)); }
                switch (origin)
                {
                    case SeekOrigin.Begin:
                        position = offset;
                        critical_UpdateArraySegIndex();
                        break;
                    default:
                        throw new NotSupportedException();
                }
                return position;
            }
            finally { token?.Release(); }
        }

        /// <summary>
        /// Example: with a length of 8, position 5 leaves 3 unread bytes and sets the event, while
        /// position 8 leaves 0 and resets it.
        /// </summary>
        private void critical_UpdateARE()
        {
            long len = completeLength - read_position;
            if (len > 0) { this.eviReadable.Set(); }
            else { this.eviReadable.Reset(); }
        }

        /// <summary>
        /// Walks the segments, keeping the running range [start, end1) of absolute positions that
        /// each one covers. Example with segments of 3 and 5 bytes: position 3 falls in [3, 8),
        /// giving listIndex 1 and curAsPos 0. Position 8 matches the end of the last segment,
        /// giving listIndex 1 and curAsPos 5, which critical_Read steps past once another segment
        /// exists. A position that is not matched, or an empty list, sets listIndex to list.Count,
        /// leaves curAsPos unchanged and returns false.
        /// </summary>
        private bool critical_UpdateArraySegIndex()
        {
            int start;
            int end1 = 0;
            for (int i = 0; i < list.Count; i++)
            {
                ArraySegment<byte> asDatagram = list[i];
                if (i == 0)
                {
                    start = 0;
                    end1 = asDatagram.Count;
                }
                else
                {
                    start = end1;
                    end1 += asDatagram.Count;
                }
                if (position >= start && position < (end1))
                {
                    listIndex = i;
                    curAsPos = (int)position - start;
                    return true;
                }
                if (position == (end1) && i == (list.Count - 1)) // letztes Element
                {
                    listIndex = i;
                    curAsPos = (int)position - start;
                    return true;
                }
            }
            listIndex = list.Count;
            return false;
        }

        /// <summary>
        /// Appends the segment as it is, raises completeLength, then re-evaluates eviReadable so a
        /// waiting ReadAsync wakes up. Zero-length segments are ignored before even the disposed
        /// check, so list never holds an empty entry.
        /// </summary>
        private void criticat_Write(ArraySegment<byte> array)
        {
            int len = array.Count;
            if (len > 0)
            {
                CheckDisposed();
                SemaToken token = null;
                try
                {
                    token = this.semaLock.Wait(LockTimeout, this.CallerMemberName());
                    if (token.Taken)
                    {
                        list.Add(array);
                        completeLength += len;
                        critical_UpdateARE();
                    }
                    else { throw new TimeoutException("ArraySegmentStream::criticat_Write"); }
                }
#pragma warning disable CA1031 // Do not catch general exception types
                catch (Exception ex) 
                {
                    // Any exception raised in the try above, including the TimeoutException when
                    // the lock is not taken, is caught here and not rethrown, so the caller of
                    // Write gets no exception.
                    string message = ex.Message; 
                }
#pragma warning restore CA1031 // Do not catch general exception types
                finally { token?.Release(); }
            }
        }
        /// <summary>
        /// Drops all segments and returns to position 0, which also resets eviReadable. If the lock
        /// is not taken, nothing changes and no exception reaches the caller.
        /// </summary>
        public void Clear()
        {
            SemaToken token = null;
            try
            {
                token = this.semaLock.Wait(this.CallerMemberName());
                if (token.Taken)
                {
                    list.Clear();
                    listIndex = 0;
                    curAsPos = 0;
                    completeLength = 0;
                    position = 0; // Virtuell
                }
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception ex) 
            { 
                string message = ex.Message; 
            }
#pragma warning restore CA1031 // Do not catch general exception types
            finally { token?.Release(); }
        }
        public bool Compact()
        {
            return true;
        }

        /// <summary>
        /// Setting position to -1 makes critical_UpdateARE see a positive unread count and set
        /// eviReadable, so a ReadAsync waiting on it wakes up.
        /// </summary>
        public void Dispose()
        {
            if (!this.isDisposed)
            {
                list.Clear();
                position = -1;
                completeLength = 0;
                isDisposed = true;
                base.Dispose(true);
            }
        }
        /// <summary>
        /// Written data lives only in list, so there is nothing to flush.
        /// </summary>
        public override void Flush()
        {
        }

        public Task FlushAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the live list, not a copy, and does not take semaLock. Changes made through it
        /// bypass completeLength, listIndex and curAsPos.
        /// </summary>
        public List<ArraySegment<byte>> List4Compact()
        {
            CheckDisposed();
            return list;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return critical_Read(buffer, offset, count);
        }

        public Task<ArraySegment<byte>> ReadAsync(int maxCount, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Validates the arguments on the calling thread, then on a pool thread waits with no
        /// timeout until eviReadable is set or the token is cancelled. When data is available it
        /// performs an ordinary read, which may return fewer bytes than count. On cancellation it
        /// returns -1 instead of throwing, so callers must check for -1. A count of 0 returns 0
        /// without waiting.
        /// </summary>
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            CheckDisposed();
            if (offset < 0) { throw new ArgumentException(nameof(offset)); }
            if (count < 0) { throw new ArgumentException(nameof(count)); }
            if (buffer.Length < offset + count) { throw new ArgumentException(nameof(buffer)); }
            return Task.Run(() =>
            {
                int intRead = 0;
                if (count > 0)
                {
                    // WaitAny returns the lowest signalled index, so when data and cancellation
                    // arrive together the read wins. With CancellationToken.None, only eviReadable
                    // is waited on.
                    if (WaitHandle.WaitAny(cancellationToken == CancellationToken.None ? new WaitHandle[] { eviReadable } : new WaitHandle[] { eviReadable, cancellationToken.WaitHandle }) == 0)
                    { 
                        intRead = critical_Read(buffer, offset, count); 
                    }
                    else
                    {
                        // Re-evaluates eviReadable before giving up, so its state again matches
                        // the unread count for other readers.
                        this.critical_UpdateARE();
                        Valnefen.Support.DebugHelper.DebugMsgStc(">>> [Clt] ArraySegmentStream::ReadAsync BEGIN >>>");
                        return (-1);
                    }
                }
                return intRead;
            }
            );
        }
        /// <summary>
        /// Writes every segment, in order, into one MemoryStream and formats the bytes with
        /// Array2HexString. Any exception is returned as the result string. It reads list without
        /// taking semaLock.
        /// </summary>
        public string Debug_DumpBufferString()
        {
            try
            {
                _ = new byte[Length];
                using (var ms = new MemoryStream())
                {
                    BinaryWriter bw = new BinaryWriter(ms);
                    for (int i = 0; i < list.Count; i++)
                    {
                        ArraySegment<byte> asDatagram = list[i];
                        bw.Write(asDatagram.Array, asDatagram.Offset, asDatagram.Count);
                    }
                    return Valnefen.Support.DebugHelper.Array2HexString(ms.ToArray(), 32);
                }
            }
            catch (Exception ed) { return ed.Message; }
        }
        /// <summary>
        /// Does the same for the single segment at idx. An index outside list returns a fixed error
        /// text instead of throwing.
        /// </summary>
        public string Debug_DumpBufferString(int idx)
        {
            if (idx < 0 || idx >= list.Count) { return "Index-Fehler!"; }
            try
            {
                _ = new byte[Length];
                using (var ms = new MemoryStream())
                {
                    BinaryWriter bw = new BinaryWriter(ms);

                    ArraySegment<byte> asDatagram = list[idx];
                    bw.Write(asDatagram.Array, asDatagram.Offset, asDatagram.Count);
                    return Valnefen.Support.DebugHelper.Array2HexString(ms.ToArray(), 32);
                }
            }
            catch (Exception ed) { return ed.Message; }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return critical_Seek(offset, origin);
        }

        /// <summary>
        /// A result of -1 means no unread byte is present at the moment; a later Write can still
        /// add more.
        /// </summary>
        public override int ReadByte()
        {
            if (Read(oneByteArray, 0, 1) != 1)
                return -1;
            return oneByteArray[0];
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Wraps the whole array without copying it.
        /// </summary>
        public void Write(byte[] buffer)
        {
            this.Write(new ArraySegment<byte>(buffer));
        }

        public void Write(ArraySegment<byte> buffer)
        {
            criticat_Write(buffer);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.Write(new ArraySegment<byte>(buffer, offset, count));
        }

        public Task WriteAsync(byte[] buffer, CancellationToken cancellationToken)
        {
            return WriteAsync(buffer, 0, buffer.Length, cancellationToken);
        }

        /// <summary>
        /// Completes synchronously. Cancellation is checked once before writing, and a count of 0
        /// or less skips validation and writes nothing.
        /// </summary>
        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            CheckDisposed();
            cancellationToken.ThrowIfCancellationRequested();
            if (count > 0)
            {
                if (offset < 0) { throw new ArgumentException(nameof(offset)); }
                if (buffer.Length < offset + count) { throw new ArgumentException(nameof(buffer)); }
                this.Write(new ArraySegment<byte>(buffer, offset, count));
            }
            return Task.CompletedTask;
        }

        public Task WriteAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken)
        {
            CheckDisposed();
            cancellationToken.ThrowIfCancellationRequested();
            if (buffer.Count > 0) { this.Write(buffer); }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each call allocates a new one-byte array, so every byte written this way becomes its own
        /// list entry.
        /// </summary>
        public override void WriteByte(byte value)
        {
            CheckDisposed();
            SemaToken token = null;
            try
            {
                token = this.semaLock.Wait(this.CallerMemberName());
                this.Write(new ArraySegment<byte>(new byte[] { value }));
            }
            finally { token?.Release(); }
        }
    }
}
