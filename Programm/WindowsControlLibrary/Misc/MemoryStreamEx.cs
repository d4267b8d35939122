/*
 * Extends MemoryStream with integer reads and writes through BitConverter, so values use the
 * machine's byte order. Every typed read goes through the shared buffer buf. A read throws
 * EndOfStreamException when fewer bytes remain than the type needs. Writes store the value's bytes
 * at the current Position.
 */
using System;
using System.IO;

namespace WindowsControlLibrary.Misc;

/// <summary>
/// MemoryStream mit Funktionen zum Lesen und Schreiben von Ganzzahlen.
/// </summary>
public class MemoryStreamEx : MemoryStream
{
    /// <summary>
    /// Reused scratch buffer; four bytes are enough for the widest type read here.
    /// </summary>
    private byte[] buf = new byte[4];

    public MemoryStreamEx(int Cap)
        : base(Cap)
    {
    }

    /// <summary>
    /// A stream built over a fixed array cannot grow, so writing past its length throws.
    /// </summary>
    public MemoryStreamEx(byte[] Array)
        : base(Array)
    {
    }

    /// <summary>
    /// ToArray copies the contents, so this stream is independent of MemStrm and starts at position
    /// 0.
    /// </summary>
    public MemoryStreamEx(MemoryStream MemStrm)
        : base(MemStrm.ToArray())
    {
    }

    /// <summary>
    /// Hides Stream.ReadByte, which returns -1 at the end, with a version that returns a byte and
    /// throws instead.
    /// </summary>
    public byte ReadByte()
    {
        if (base.Read(buf, 0, 1) != 1)
            throw new EndOfStreamException();

        return buf[0];
    }

    public byte[] ReadBytes(int Len)
    {
        byte[] tmpBuf = new byte[Len];

        base.Read(tmpBuf, 0, Len);

        return tmpBuf;
    }

    public short ReadInt16()
    {
        if (base.Read(buf, 0, 2) != 2)
            throw new EndOfStreamException();

        return BitConverter.ToInt16(buf, 0);
    }

    public int ReadInt32()
    {
        if (base.Read(buf, 0, 4) != 4)
            throw new EndOfStreamException();

        return BitConverter.ToInt32(buf, 0);
    }

    public ushort ReadUInt16()
    {
        if (base.Read(buf, 0, 2) != 2)
            throw new EndOfStreamException();

        return BitConverter.ToUInt16(buf, 0);
    }

    public uint ReadUInt32()
    {
        if (base.Read(buf, 0, 4) == 4)
            return BitConverter.ToUInt32(buf, 0);

        throw new EndOfStreamException();
    }

    public void WriteInt16(short V)
    {
        base.Write(BitConverter.GetBytes(V), 0, 2);
    }

    public void WriteInt32(int V)
    {
        base.Write(BitConverter.GetBytes(V), 0, 4);
    }

    public void WriteUInt16(ushort V)
    {
        base.Write(BitConverter.GetBytes(V), 0, 2);
    }

    public void WriteUInt32(uint V)
    {
        base.Write(BitConverter.GetBytes(V), 0, 4);
    }
}
