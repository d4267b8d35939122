/*
 * Carries one time booking as a named protocol record that the TxRx_Helper base turns into bytes
 * and back. SubSerialize writes a fixed field order: a version byte, LfdNr, the timestamp ticks,
 * three 16-byte Guids, EreignisText, two single bytes, and then Terminal. SubDeserialize reads
 * exactly that order back, so any change to one method must be made to the other as well. The
 * second constructor stores the encoding in the base's encoding field, which the string helpers of
 * the base use.
 */
using System;
using System.IO;
using Daten.Basis.IPC;

namespace Daten.Basis.RALVENOR
{
    /// <summary>
    /// TR01: eine Zeitbuchung des Zeitservers (laufende Nummer, Zeitstempel, Person, Ereignis, Art).
    /// </summary>
    public class Protocol_TR01 : TxRx_Helper<Protocol_TR01>, IMandantGuid
    {
        /// <summary>
        /// Written as the first byte of every record; reading skips it without comparing it.
        /// </summary>
        public static readonly byte DataVersion = 1;
        public static int MaxRecordsPerDataBlock = 50;

        public Protocol_TR01() { }
        public Protocol_TR01(System.Text.Encoding encoding) { this.encoding = encoding; }

        public static string NameStc => "TR01";
        public override string ProtocolName => NameStc;

        public int LfdNr { get; set; }
        public DateTime Zeitstempel { get; set; }
        public Guid MandantGuid { get; set; } = Guid.Empty;
        public Guid PersonGuid { get; set; } = Guid.Empty;
        public Guid EreignisGuid { get; set; } = Guid.Empty;
        public string EreignisText { get; set; } = "";
        public ZeitRecordTyp Typ { get; set; }
        public Eingabequelle Eingabequelle { get; set; }
        public string Terminal { get; set; } = "";

        protected override bool SubDeserialize(BinaryReader br, bool InternalData = false)
        {
            try
            {
                // Skips the version byte written by SubSerialize, so a record with any other
                // version number is still read with this layout.
                br.ReadByte();
                LfdNr = br.ReadInt32();
                // Only Ticks travel on the wire, so a value read back always has
                // DateTimeKind.Unspecified, whatever Kind it had when written.
                Zeitstempel = new DateTime(br.ReadInt64());
                MandantGuid = new Guid(br.ReadBytes(16));
                PersonGuid = new Guid(br.ReadBytes(16));
                EreignisGuid = new Guid(br.ReadBytes(16));
                // A null from DecodeReadString becomes "", so the string properties are never null
                // after a successful read.
                EreignisText = DecodeReadString(br) ?? "";
                Typ = (ZeitRecordTyp)br.ReadByte();
                Eingabequelle = (Eingabequelle)br.ReadByte();
                Terminal = DecodeReadString(br) ?? "";
                // Any read error, such as a stream that ends early, goes to the catch and gives
                // false; properties assigned before the error keep their new values.
                return true;
            }
            catch { return false; }
        }

        protected override bool SubSerialize(BinaryWriter bw, bool InternalData = false)
        {
            bw.Write(DataVersion);
            bw.Write(LfdNr);
            bw.Write(Zeitstempel.Ticks);
            bw.Write(MandantGuid.ToByteArray());
            bw.Write(PersonGuid.ToByteArray());
            bw.Write(EreignisGuid.ToByteArray());
            EncodeWriteString(bw, EreignisText);
            // Typ and Eingabequelle are narrowed to one byte each, so only enum values from 0 to
            // 255 survive a round trip.
            bw.Write((byte)Typ);
            bw.Write((byte)Eingabequelle);
            EncodeWriteString(bw, Terminal);
            return true;
        }
    }
}
