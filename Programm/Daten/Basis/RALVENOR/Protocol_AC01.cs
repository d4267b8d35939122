/*
 * Serializes an assignment that links an ACP entry, a person and a security element, under the
 * header "AC01". The body is a version byte, three 16-byte GUIDs, the license flag, three status
 * bytes, the element type byte, the element code as a length-prefixed string, and the blob with a
 * 16-bit length. Overloads of both Sub methods let a derived class handle the version byte itself
 * before these shared fields. The parameterless overrides call them so that the version is read
 * and written here.
 */
using Daten.Basis.IPC;

using System;
using System.IO;
using System.Text;


namespace Daten.Basis.RALVENOR
  {
  public class Protocol_AC01 : TxRx_Helper<Protocol_AC01>
    {
    public static readonly byte DataVersion = 1;
    public static int MaxRecordsPerDataBlock = 25;

    /// <summary>
    /// ACP-Zuordnung global einmalige GUID
    /// </summary>
    public Guid ACPGUID { get; set; } = Guid.Empty;

    public Guid PersonGUID { get; set; } = Guid.Empty;
    public Guid SecurityElementGUID { get; set; } = Guid.Empty;

    public Protocol_AC01 () : base ()
      {
      }

    /// <summary>
    /// Sets the encoding that EncodeWriteString and DecodeReadString use for SecurityElementCode.
    /// </summary>
    public Protocol_AC01 (Encoding encoding)
      {
      this.encoding = encoding;
      }

    public static new string NameStc => "AC01";

    public override string ProtocolName => Protocol_AC01.NameStc;

    /// <summary>
    /// Ist der DS und der ACP freigegeben - Lizenzprüfung
    /// </summary>
    public bool IsActive => ACPStatus == eDS_Status.Enabled && SecurityElementStatus == eDS_Status.Enabled && PersonStatus == eDS_Status.Enabled;

    /// <summary>
    /// Ist die Karte Lizensiert
    /// </summary>
    public bool IsLicensed { get; set; }

    /// <summary> ACP-Datensatz-ID </summary>
    public int DatensatzID { get; set; }

    private string _vollname = "";

    /// <summary>
    /// Evt. nur beim ANLEGEN (NEW)
    /// </summary>
    public string Vollname
      {
      get => _vollname;
      set => _vollname = value ?? "";
      }

    /// <summary>
    /// Status des Zuordnungsdatensatzes
    /// </summary>
    public eDS_Status ACPStatus { get; set; }

    public eDS_Status PersonStatus { get; set; }

    public eDS_Status SecurityElementStatus { get; set; }
    public string SecurityElementCode { get; set; }

    /// <summary>
    ///  == 0 wenn noch nicht verschlüsselt wurde 
    /// </summary>
    public byte[] SecurityElementBlob { get; set; }
    public SecurityElement SecurityElementType { get; set; }

    protected override bool SubDeserialize (BinaryReader br, bool InternalData = false)
      {
      return SubDeserialize (br, InternalData, 0);
      }

    /// <summary>
    /// A DataVersion of 0 means the version byte still has to be read from the stream. A derived
    /// class that has already read it passes the value in, so the byte is not consumed twice.
    /// </summary>
    protected virtual bool SubDeserialize (BinaryReader br, bool InternalData = false, byte DataVersion = 0)
      {
      try
        {
        if (DataVersion == 0)
          DataVersion = br.ReadByte ();

        ACPGUID = new Guid (br.ReadBytes (16));
        PersonGUID = new Guid (br.ReadBytes (16));
        SecurityElementGUID = new Guid (br.ReadBytes (16));
        IsLicensed = br.ReadBoolean ();

        // Each status goes through sbyte so that negative enum values survive a single byte: -1 is
        // written as 0xFF and read back as -1.
        ACPStatus = (eDS_Status)(sbyte)br.ReadByte ();
        PersonStatus = (eDS_Status)(sbyte)br.ReadByte ();
        SecurityElementStatus = (eDS_Status)(sbyte)br.ReadByte ();

        SecurityElementType = (SecurityElement)br.ReadByte ();
        SecurityElementCode = DecodeReadString (br);
        ushort count = br.ReadUInt16 ();
        // A length of 0 yields null, so a null blob and an empty blob both read back as null.
        SecurityElementBlob = count == 0 ? null : br.ReadBytes (count);
        return true;
        }
      catch { return false; }
      }

    protected override bool SubSerialize (BinaryWriter bw, bool InternalData = false)
      {
      return SubSerialize (bw, InternalData, true);
      }

    /// <summary>
    /// When WriteDataVersion is false, the caller must already have written a version byte, or the
    /// layout no longer matches SubDeserialize.
    /// </summary>
    protected virtual bool SubSerialize (BinaryWriter bw, bool InternalData = false, bool WriteDataVersion = true)
      {
      try
        {
        if (WriteDataVersion)
          bw.Write (Protocol_AC01.DataVersion);

        bw.Write (ACPGUID.ToByteArray ());
        bw.Write (PersonGUID.ToByteArray ());
        bw.Write (SecurityElementGUID.ToByteArray ());
        bw.Write (IsLicensed);

        bw.Write ((byte)(sbyte)ACPStatus);
        bw.Write ((byte)(sbyte)PersonStatus);
        bw.Write ((byte)(sbyte)SecurityElementStatus);

        bw.Write ((byte)SecurityElementType);
        EncodeWriteString (bw, SecurityElementCode);

        // The length is written as a ushort, so the blob must not exceed 65535 bytes for the
        // length to match the bytes that follow it.
        if (SecurityElementBlob == null || SecurityElementBlob.Length == 0)
          bw.Write ((ushort)0);
        else
          {
          bw.Write ((ushort)SecurityElementBlob.Length);
          bw.Write (SecurityElementBlob);
          }
        return true;
        }
      catch { return false; }
      }
    }
  }
