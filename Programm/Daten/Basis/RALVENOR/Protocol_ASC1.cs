/*
 * Carries an ACP and person pairing with a transponder number and a security element type, under
 * the header "ASC1". The body is a version byte, two 16-byte GUIDs, the UInt64 transponder, the
 * type byte and one string.
 */
using Daten.Basis.IPC;

using System;
using System.IO;
using System.Text;


namespace Daten.Basis.RALVENOR
  {
  public class Protocol_ASC1 : Protocol_Base
    {
    public static readonly byte DataVersion = 1;

    public Guid ACPGuid { get; set; } = Guid.Empty;
    public Guid PersonGuid { get; set; } = Guid.Empty;

    public Protocol_ASC1 ()
      {
      }

    public Protocol_ASC1 (Encoding encoding)
      {
      this.encoding = encoding;
      }

    public static new string NameStc => "ASC1";

    public override string ProtocolName => Protocol_ASC1.NameStc;

    public int DatensatzID { get; set; }
    public int PersonID { get; set; }
    public ulong Transponder { get; set; }
    public SecurityElement Typ_SE { get; set; }
    public string SuperPIN { get; set; }
    public string SuperPIN_Prev { get; set; }
    public eDS_Status Status { get; set; }

    protected override bool SubDeserialize (BinaryReader br, bool InternalData = false)
      {
      try
        {
        byte DataVersion = br.ReadByte();

        ACPGuid = new Guid (br.ReadBytes (16));
        PersonGuid = new Guid (br.ReadBytes (16));
        Transponder = br.ReadUInt64 ();
        Typ_SE = (SecurityElement)br.ReadByte ();
        // Uses BinaryReader's own 7-bit length-prefixed string format, not DecodeReadString, to
        // match how the writer below writes this field.
        SuperPIN = br.ReadString ();
        return true;
        }
      catch { return false; }
      }

    protected override bool SubSerialize (BinaryWriter bw, bool InternalData = false)
      {
      try
        {
        bw.Write(Protocol_ASC1.DataVersion);

        bw.Write (ACPGuid.ToByteArray ());
        bw.Write (PersonGuid.ToByteArray ());
        bw.Write (Transponder);
        bw.Write ((byte)Typ_SE);
        // The fixed text "***" is written in SuperPIN's place in the layout, so a reader receives
        // "***" as SuperPIN.
        bw.Write ("***");
        return true;
        }
      catch { return false; }
      }
    }
  }
