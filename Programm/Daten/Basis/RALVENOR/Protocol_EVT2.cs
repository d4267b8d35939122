/*
 * Serializes a shorter event record under the header "EVT2": version byte, client, person and
 * event GUIDs, event number, position, global flag and name. This is the same layout EVT1 uses for
 * its version 1 body. The setters apply the same rules as EVT1: names are cut to 127 characters
 * and positions below -1 become -1.
 */
using Daten.Basis.IPC;
using System;
using System.IO;


namespace Daten.Basis.RALVENOR
  {
  public class Protocol_EVT2 : TxRx_Helper<Protocol_EVT2>, IMandantGuid
    {
    public static readonly byte DataVersion = 1;
    public static int MaxRecordsPerDataBlock = 25;

    #region ------------------- Properties ------------------
    public Guid EventGuid { get; set; } = Guid.Empty;

    public Guid MandantGuid { get; set; } = Guid.Empty;
    public Guid PersonGuid { get; set; } = Guid.Empty;
    #endregion ------------------- Properties ------------------

    public Protocol_EVT2 ()
      {
      }

    public Protocol_EVT2 (System.Text.Encoding encoding)
      {
      this.encoding = encoding;
      }

    public static new string NameStc => "EVT2";

    /// <inheritdoc cref="Protocol_Base.ProtocolName"/>
    public override string ProtocolName
      {
      get
        {
        return Protocol_EVT2.NameStc;
        }
      }

    public int EventNr { get; set; }
    private string _eventname = "";

    public string EventName
      {
      get
        {
        return _eventname;
        }
      set
        {
        _eventname = value ?? "";
        if (_eventname.Length > 127)
          _eventname = _eventname.Substring(0, 127);
        }
      }

    private short _position;

    public short Position
      {
      get
        {
        return _position;
        }
      set
        {
        _position = value < -1 ? (short)-1 : value;
        }
      }

    public bool IsGlobal { get; set; }

    protected override bool SubDeserialize (BinaryReader br, bool InternalData = false)
      {
      try
        {
        // The version byte is read to move past it; the fields that follow are read the same way
        // whatever its value.
        byte iDataVersion = br.ReadByte ();

        MandantGuid = new Guid (br.ReadBytes (16));
        PersonGuid = new Guid (br.ReadBytes (16));
        EventGuid = new Guid (br.ReadBytes (16));
        EventNr = br.ReadInt32 ();
        // Goes through the setter, so a stored value below -1 comes back as -1.
        Position = br.ReadInt16 ();
        IsGlobal = br.ReadBoolean ();
        // A null string (length -1) becomes "" here, and a name longer than 127 characters is cut
        // by the setter.
        EventName = DecodeReadString (br) ?? "";        
        return true;
        }
      catch { return false; }
      }

    protected override bool SubSerialize (BinaryWriter bw, bool InternalData = false)
      {
      try
        {
        bw.Write (Protocol_EVT2.DataVersion);

        bw.Write (MandantGuid.ToByteArray ());
        bw.Write (PersonGuid.ToByteArray ());
        bw.Write (EventGuid.ToByteArray ());
        bw.Write (EventNr);
        // Writes the field, which the setter has already kept at -1 or above.
        bw.Write (_position);
        bw.Write (IsGlobal);
        EncodeWriteString (bw, EventName);
        return true;
        }
      catch { return false; }
      }
    }
  }
