/*
 * Defines the "DF01" message, whose body reads and writes nothing. Serialize therefore produces
 * only the four header bytes, and Deserialize succeeds on any input that starts with that header.
 */
using System;
using System.IO;
using System.Text;

using Daten.Basis.IPC;

namespace Daten.Basis.RALVENOR
  {
  public class Protocol_DF01 : Protocol_Base
    {
    public static readonly byte DataVersion = 1;

    protected override bool SubDeserialize (BinaryReader br, bool InternalData = false)
      {
      // Returns true without reading, so any bytes after the header are ignored and the properties
      // keep their current values.
      return true;
      }

    protected override bool SubSerialize (BinaryWriter bw, bool InternalData = false)
      {
      return true;
      }

    public Protocol_DF01 ()
      {
      }

    public Protocol_DF01 (Encoding encoding)
      {
      this.encoding = encoding;
      }

    public static new string NameStc => "DF01";
    public ulong AccessCode { get; set; }
    public string AuxMsg { get; set; }
    public int EventNr { get; set; }
    public byte InputSource { get; set; }
    public override string ProtocolName => Protocol_DF01.NameStc;
    public string Protokol { get; set; }
    public int ProcRecordCounter { get; set; }
    public string Serial { get; set; }
    public string Terminal { get; set; }
    public DateTime TimeStamp { get; set; }
    }
  }
