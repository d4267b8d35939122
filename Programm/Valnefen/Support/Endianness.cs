using System;
using Tools.Basis;

namespace Valnefen.Support
{
    /// <summary>
    /// Endianess Reverser
    /// </summary>
    public static class Endianness
    {
        /// <summary>
        /// Reverses a primitive value by performing an endianness swap
        /// </summary>
        /// <typeparam name="T">A primitive type</typeparam>
        /// <param name="value">the vallue</param>
        /// <returns>the reversed value</returns>
        // Refer to C# specification - 18.3.7 Sizes
        public static unsafe T Reverse<T>(T value) where T : unmanaged
        {
            // sizeof(T) is the unmanaged size in bytes; single-byte types have no order to swap.
            var size = sizeof(T);
            if (size == 1)
            {
                return value;
            };
            var newValue = new T();
            // The pointer names are swapped relative to their use: "to" reads the source value
            // from its last byte, "from" writes the result from its first.
            byte* to = (byte*)&value, from = (byte*)&newValue;
            // Pre-decrementing makes size the index of the last byte; the loop then runs size+1
            // times.
            to += --size;
            do {
                *from++ = *to--;
            } while (--size >= 0);

            return newValue;
        }
        /// <summary>
        /// Reverses a primitive value of type T defined by an byte-array, by performing an endianness swap.
        /// If the bytearray is too short for type T an exception is thrown.
        /// If the bytearray is longer than the primitive type T, then its truncated.
        /// </summary>
        /// <typeparam name="T">A primitive type</typeparam>
        /// <param name="value">the value</param>
        /// <returns>the reversed</returns>
        /// <exception cref="ArgumentException"></exception>
        // Refer to C# specification - 18.3.7 Sizes
        public static unsafe T Reverse<T>(ArraySegment<byte> value) where T : unmanaged
        {
            DebugHelper.DebugMsgStc("Reverse<T> +");
            var size = sizeof(T);
            var cnt = value.Count;

            // Fewer bytes than sizeof(T) throws; extra bytes are ignored and only the first
            // sizeof(T) bytes from Offset are used.
            if (cnt < size)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }
            else if (cnt > size)
            {
                cnt = size;
            }

            var newValue = new T();
            // Pins the backing array so the pointers stay valid while the GC could otherwise move
            // it.
            fixed (byte *data = value.Array)
            {
                var to = (byte*)&newValue;
                var from = data;
                from += value.Offset;

                // Start reading at the last used byte of the segment and copy backwards into
                // newValue.
                from += --cnt;
                do
                {
                    *to++ = *from--;
                } while (--cnt >= 0);
            }
            DebugHelper.DebugMsgStc("Reverse<T> -");

            return newValue;
        }
    }
}
