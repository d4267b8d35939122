/*
 * Serializes one terminal record, or a terminal query, through TxRx_Helper in a fixed order: a
 * version byte, the 16-byte GUID, the encoded Name, then Aktiv and Gesperrt as one signed byte
 * each. SubDeserialize reads the same order back and returns false on any read error.
 */
using System;
using System.IO;
using DatabaseLibrary.Misc;
using Daten.Basis.IPC;

namespace Daten.Basis.RALVENOR
{
    /// <summary>
    /// TRM1: ein Zeiterfassungs-Terminal; als Anfrage tragen Name und die Filter Aktiv/Gesperrt die Auswahl.
    /// </summary>
    public class Protocol_TRM1 : TxRx_Helper<Protocol_TRM1>
    {
        public static readonly byte DataVersion = 1;

        public Protocol_TRM1() { }

        public static string NameStc => "TRM1";
        public override string ProtocolName => NameStc;

        public Guid GUID { get; set; } = Guid.Empty;
        public string Name { get; set; } = "";
        public eTriState Aktiv { get; set; }
        public eTriState Gesperrt { get; set; }

        protected override bool SubDeserialize(BinaryReader br, bool InternalData = false)
        {
            try
            {
                // The version byte is read and discarded.
                br.ReadByte();
                GUID = new Guid(br.ReadBytes(16));
                Name = DecodeReadString(br) ?? "";
                // eTriState goes over the wire as sbyte, paired with the (sbyte) casts in
                // SubSerialize, so its values must fit -128 to 127.
                Aktiv = (eTriState)br.ReadSByte();
                Gesperrt = (eTriState)br.ReadSByte();
                return true;
            }
            catch { return false; }
        }

        protected override bool SubSerialize(BinaryWriter bw, bool InternalData = false)
        {
            bw.Write(DataVersion);
            bw.Write(GUID.ToByteArray());
            EncodeWriteString(bw, Name);
            bw.Write((sbyte)Aktiv);
            bw.Write((sbyte)Gesperrt);
            return true;
        }
    }
}
