/*
 * Extends the AC01 assignment with the GUID of the active client and sends it under the header
 * "AC09". The body is the version byte, the 16-byte MandantGUID, and then the AC01 fields without
 * a second version byte.
 */
using Daten.Basis.IPC;

using System;
using System.IO;
using System.Text;


namespace Daten.Basis.RALVENOR
  {
  public class Protocol_AC09 : Protocol_AC01
    {
    /// <summary>
    /// GUID für den Mandanten der aktuell aktiv ist. 
    /// </summary>
    public Guid MandantGUID { get; set; } = Guid.Empty;
    public Protocol_AC09 () : base ()
      {
      }

    public Protocol_AC09 (Encoding encoding) : base (encoding)
      {
      }

    public static new string NameStc => "AC09";

    public override string ProtocolName => Protocol_AC09.NameStc;

    /// <summary>
    /// ID des aktuell aktiven Mandanten
    /// Hier ist der Zuordnungsdatensatz gematched
    /// </summary>
    public int MandantID { get; set; }

    protected override bool SubDeserialize (BinaryReader br, bool InternalData = false, byte DataVersion = 0)
      {
      try
        {
        byte iDataVersion = br.ReadByte ();
        MandantGUID = new Guid (br.ReadBytes (16));
        // Passes the version already read, so the base overload does not read another byte before
        // its GUIDs.
        bool x = base.SubDeserialize (br, InternalData, iDataVersion);

        // An empty MandantGUID only writes a trace line; the result still comes from the base
        // read.
        if (this.MandantGUID == Guid.Empty)
          System.Diagnostics.Trace.WriteLine (NamedPipeSupport.NPTag + " SubDeserialize AC09 (MandantGUID ist leer)");

        return x;
        }
      catch { return false; }
      }
    protected override bool SubSerialize (BinaryWriter bw, bool InternalData = false, bool WriteDataVersion = true)
      {

      if (this.MandantGUID == Guid.Empty)
        System.Diagnostics.Trace.WriteLine (NamedPipeSupport.NPTag + " SubSerialize AC09 (MandantGUID ist leer)");

      try
        {
        bw.Write (Protocol_AC01.DataVersion);
        bw.Write (MandantGUID.ToByteArray ());
        // The argument assigns false to the parameter and passes it. The base therefore writes no
        // version byte of its own, which matches the read order in SubDeserialize.
        return base.SubSerialize (bw, InternalData, WriteDataVersion = false);
        }
      catch { return false; }
      }

    }
  }
