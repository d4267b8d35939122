/*
 * Serializes a list entry for an event under the header "LST1": version byte, event GUID, event
 * number, position, global flag, event name, client name and a signed status byte. Unlike the EVT
 * messages it carries no person or client GUID. MandantName keeps null and "" distinct across a
 * round trip.
 */
using Daten.Basis.IPC;
using System;
using System.IO;


namespace Daten.Basis.RALVENOR
  {
  public class Protocol_LST1 : TxRx_Helper<Protocol_LST1>
    {
    public static readonly byte DataVersion = 1;
    public static int MaxRecordsPerDataBlock = 25;

    #region ------------------- Properties ------------------
    public Guid EventGuid { get; set; } = Guid.Empty;
    /// <summary>
    /// Defaults to Enabled, so a new entry that never sets Status is written as enabled.
    /// </summary>
    public eDS_Status Status { get; set; } = eDS_Status.Enabled;
    #endregion ------------------- Properties ------------------

    public Protocol_LST1 ()
      {
      }

    public Protocol_LST1 (System.Text.Encoding encoding)
      {
      this.encoding = encoding;
      }

    public static new string NameStc => "LST1";

    /// <inheritdoc cref="Protocol_Base.ProtocolName"/>
    public override string ProtocolName
      {
      get
        {
        return Protocol_LST1.NameStc;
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
        // Values below -1 are stored as -1; for example, -3 becomes -1.
        _position = value < -1 ? (short)-1 : value;
        }
      }

    public bool IsGlobal { get; set; }
    public bool IsProtected { get; set; }
    public string MandantName { get; set; }

    #region --------------------------------- Implementierung Serialisierung --------------------------
    protected override bool SubDeserialize (BinaryReader br, bool InternalData = false)
      {
      try
        {
        // Read only to move past the version byte; its value does not change what is read next.
        byte iDataVersion = br.ReadByte ();

        EventGuid = new Guid (br.ReadBytes (16));
        EventNr = br.ReadInt32 ();
        Position = br.ReadInt16 ();
        IsGlobal = br.ReadBoolean ();
        EventName = DecodeReadString (br) ?? "";
        // There is no ?? "" here, so a length of -1 restores MandantName as null.
        MandantName = DecodeReadString (br);
        // Read as a signed byte to match the sbyte write, so negative status values survive the
        // round trip.
        Status = (eDS_Status)br.ReadSByte ();

        return true;
        }
      catch { return false; }
      }

    protected override bool SubSerialize (BinaryWriter bw, bool InternalData = false)
      {
      try
        {
        bw.Write (Protocol_LST1.DataVersion);

        bw.Write (EventGuid.ToByteArray ());
        bw.Write (EventNr);
        bw.Write (Position);
        bw.Write (IsGlobal);
        EncodeWriteString (bw, EventName);
        EncodeWriteString (bw, MandantName);
        bw.Write ((sbyte)Status);

        return true;
        }
      catch { return false; }
      }
    #endregion --------------------------------- Implementierung Serialisierung --------------------------
    }
  }
