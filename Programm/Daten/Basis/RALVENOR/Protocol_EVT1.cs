/*
 * Serializes an event record under the header "EVT1": client, person and event GUIDs, event
 * number, position, global flag, name, input source, time record type and a location. Writing
 * always uses data version 3. Reading takes the two type bytes only when the stored version is 2
 * or more, and the location only when it is 3 or more, so older records stop after the name or
 * after the type bytes. SubDeserialize assigns through the validating setters, so a rejected value
 * in the stream makes the whole read return false.
 */
using Daten.Basis.IPC;
using System;
using System.IO;


namespace Daten.Basis.RALVENOR
  {
  /// <summary>
  /// EVT1: "GeoSpot erweitert"
  /// </summary>
  public class Protocol_EVT1 : TxRx_Helper<Protocol_EVT1>, IMandantGuid
    {
    public static readonly byte DataVersion = 3;
    public static int MaxRecordsPerDataBlock = 25;

    #region ------------------- Properties ------------------
    public Guid EventGuid { get; set; } = Guid.Empty;

    public Guid MandantGuid { get; set; } = Guid.Empty;
    public Guid PersonGuid { get; set; } = Guid.Empty;
    #endregion ------------------- Properties ------------------

    public Protocol_EVT1 ()
      {
      }

    public Protocol_EVT1 (System.Text.Encoding encoding)
      {
      this.encoding = encoding;
      }

    public static new string NameStc => "EVT1";

    /// <inheritdoc cref="Protocol_Base.ProtocolName"/>
    public override string ProtocolName
      {
      get
        {
        return Protocol_EVT1.NameStc;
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
        // Cuts the name to 127 characters, so a 200-character name keeps only its first 127.
        if (_eventname.Length > 127)
          _eventname = _eventname.Substring(0, 127);
        }
      }

    private Eingabequelle _eingabequelle;

    public Eingabequelle Eingabequelle
      {
      get => _eingabequelle;
      set
        {
        // Remote, Barcode, Fingerprint and Transponder throw. During SubDeserialize the exception
        // is caught and the read returns false.
        switch (value)
          {
          case Eingabequelle.Remote:
          case Eingabequelle.Barcode:
          case Eingabequelle.Fingerprint:
          case Eingabequelle.Transponder:
            throw new ArgumentOutOfRangeException (nameof (value));
          }
        _eingabequelle = value;
        }
      }

    public GeoLocation GeoLocation { get; set; }

    private ZeitRecordTyp _zeitRecordTyp;
    public ZeitRecordTyp ZeitRecordTyp
      {
      get => _zeitRecordTyp;
      set
        {
        // Only Gehen and Kommen are accepted. SubSerialize writes the field directly and skips
        // this check, so a value never set goes out as the enum default, which the reading side
        // accepts only if it is one of those two.
        switch (value)
          {
          case ZeitRecordTyp.Gehen:
          case ZeitRecordTyp.Kommen:
            _zeitRecordTyp = value;
            break;
          default:
            throw new ArgumentOutOfRangeException (nameof (value));
          }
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
        // Values below -1 are clamped: -5 becomes -1, while -1 and anything above it are kept.
        _position = value < -1 ? (short)-1 : value;
        }
      }

    public bool IsGlobal { get; set; }

    protected override bool SubDeserialize (BinaryReader br, bool InternalData = false)
      {
      try
        {
        byte iDataVersion = br.ReadByte ();

        MandantGuid = new Guid (br.ReadBytes (16));
        PersonGuid = new Guid (br.ReadBytes (16));
        EventGuid = new Guid (br.ReadBytes (16));
        EventNr = br.ReadInt32 ();
        Position = br.ReadInt16 ();
        IsGlobal = br.ReadBoolean ();
        EventName = DecodeReadString (br) ?? "";

        if (iDataVersion >= 2)
          {
          Eingabequelle = (Eingabequelle)br.ReadByte ();
          ZeitRecordTyp = (ZeitRecordTyp)br.ReadByte ();

          if (iDataVersion >= 3)
            {
            var s = (GeoLocation.eStatus)br.ReadByte ();
            // Two doubles follow only when the status is 0 (Valid). C# evaluates the arguments
            // left to right, so the first is latitude and the second longitude, matching the write
            // order.
            this.GeoLocation = s == 0 ?
              new GeoLocation (s, br.ReadDouble (), br.ReadDouble ()) :         // Valid
              new GeoLocation (s);                                              // Other then valid
            }
          }
        return true;
        }
      catch { return false; }
      }

    protected override bool SubSerialize (BinaryWriter bw, bool InternalData = false)
      {
      try
        {
        bw.Write (Protocol_EVT1.DataVersion);

        bw.Write (MandantGuid.ToByteArray ());
        bw.Write (PersonGuid.ToByteArray ());
        bw.Write (EventGuid.ToByteArray ());
        bw.Write (EventNr);
        bw.Write (_position);
        bw.Write (IsGlobal);
        EncodeWriteString (bw, EventName);
        bw.Write ((byte)_eingabequelle);
        bw.Write ((byte)_zeitRecordTyp);

        // A missing location is replaced with an Empty one and stored on the object, so after
        // serializing, GeoLocation is no longer null.
        if (this.GeoLocation ==  null)
          this.GeoLocation = new GeoLocation (GeoLocation.eStatus.Empty);

        bw.Write ((byte)this.GeoLocation.Status);
        if (this.GeoLocation.Status == 0)
          {
          // A Valid location with a null coordinate is written as 0.
          bw.Write (this.GeoLocation.Latitude ?? 0);
          bw.Write (this.GeoLocation.Longitude ?? 0);
          }

        return true;
        }
      catch { return false; }
      }
    }
  }
