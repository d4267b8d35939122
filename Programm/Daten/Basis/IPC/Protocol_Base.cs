/*
 * Base for binary messages with a fixed layout. Every serialized message starts with the four
 * ASCII bytes of ProtocolName, followed by a body that a derived class writes in SubSerialize and
 * reads in SubDeserialize. Serialize and Deserialize wrap those calls around a MemoryStream with a
 * BinaryWriter or BinaryReader, and turn any exception or failed body into an empty array or
 * false. DecodeReadString and EncodeWriteString give derived classes one length-prefixed string
 * format based on the shared encoding field, so both ends must use the same encoding.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

using Daten.Basis.IPC;
using System.Collections.Concurrent;

namespace Daten.Basis.IPC
  {
  public abstract class Protocol_Base : ISerialization
    {
    /// <summary>
    /// Only the string helpers use this encoding; the header is always ASCII. Derived constructors
    /// may replace it, and a reader must use the encoding the writer used.
    /// </summary>
    protected Encoding encoding = Encoding.UTF8;
    /// <summary>
    /// Serialize returns this one shared empty array on every failure, so callers test for length 0
    /// rather than for null.
    /// </summary>
    public static readonly byte[] baZero = new byte[] { };

    public abstract string ProtocolName { get; }
    protected abstract bool SubDeserialize (BinaryReader br, bool InternalData = false);
    protected abstract bool SubSerialize (BinaryWriter bw, bool InternalData = false);

    public static string DecodeHeader (byte[] ba)
      {
      // ASCII decoding turns bytes above 0x7F into '?', so such a header can never equal a
      // ProtocolName.
      return Encoding.ASCII.GetString (ba);
      }

    public static byte[] EncodeHeader (string Name)
      {
      return ASCIIEncoding.ASCII.GetBytes (Name);
      }

    /// <summary>
    /// Liest einen wie mit EncodeWriteString geschrieben wurde aus
    /// -1 = null
    /// 0 = ""
    /// >0 = String mit Länge x
    /// </summary>
    /// <param name="br"></param>
    /// <returns></returns>
    public string DecodeReadString(BinaryReader br)
      {
      // The length is a little-endian Int32 that counts encoded bytes, not characters. Any
      // negative value other than -1 makes ReadBytes throw. A stream that ends early yields fewer
      // bytes than the length says.
      int iLeng = br.ReadInt32();
      return iLeng switch
        {
        -1 => null,
        0 => "",
        _ => encoding.GetString(br.ReadBytes(iLeng)),
        };
      }
    #region ================================= ISerialization Implementierung =========================

    public bool Deserialize (byte[] bytes, bool InternalData = false)
      {
      try
        {
        // This check runs before anything is read. A name that is null or not four characters long
        // throws here, and the catch below logs the message and returns false.
        if (ProtocolName?.Length != 4)
          {
          throw new ArgumentOutOfRangeException ("ProtocolName", "Der Protokollname '" + ProtocolName + "' hat die falsche Länge, er muss 4 Zeichen lang sein!");
          }

        using (var ms = new MemoryStream (bytes))
          {
          BinaryReader br = new BinaryReader (ms);

          // A different header means the bytes belong to another message type, so this returns
          // false without reading the body or logging.
          if (DecodeHeader (br.ReadBytes (4)) != ProtocolName) return false;

          return SubDeserialize (br, InternalData);
          }
        }
      catch (Exception ex)
        {
        NamedPipeSupport.Console_WriteLine (ex.Message, true);
        return false;
        }
      }
    /// <summary>
    /// Schreibt einen String so dass er mit DecodeReadString wieder gelesen werden kann
    /// -1 = null
    /// 0 = ""
    /// >0 = String mit Länge x
    /// </summary>
    /// <param name="bw"></param>
    /// <param name="Text"></param>
    /// <returns></returns>
    public void EncodeWriteString(BinaryWriter bw, string Text)
      {
      // With UTF-8, "Ä" encodes to 2 bytes, so 2 is written and then C3 84. Null writes only -1,
      // and "" writes only 0.
      int iLeng = -1;
      byte[] ba = null;
      if (Text != null)
        {
        if (Text == "")
          iLeng = 0;
        else
          {
          ba = encoding.GetBytes(Text);
          iLeng = ba.Length;
          }
        }

      bw.Write(iLeng);
      if (ba != null) bw.Write(ba);
      }
    /// <summary>
    /// Gibt im Fehlerfall Länge 0 zurück
    /// </summary>
    /// <param name="InternalData"></param>
    /// <returns></returns>
    public byte[] Serialize (bool InternalData = false)
      {
      try
        {
        using (var ms = new MemoryStream ())
          {
          BinaryWriter bw = new BinaryWriter (ms);

          bw.Write (EncodeHeader (ProtocolName));

          // The buffer is returned only when the body reports success; a false result falls
          // through to baZero.
          if (SubSerialize (bw, InternalData))
            return ms.ToArray ();
          }
        }
      catch (Exception ex)
        {
        _ = ex.Message;
        }

      return baZero;
      }
    #endregion ================================= ISerialization Implementierung =========================
    }
  }
