using System;
using System.IO;
using System.Text;

namespace Daten.Basis.IPC
{
    /// <summary>
    /// Ein Rahmen auf der Pipe: Kommando, laufende Nummer der Unterhaltung, Payload-Typ und Payload.
    /// Next baut die Antwort auf einen Rahmen unter derselben Nummer.
    /// </summary>
    public class Instruction
    {
        private static int letzteNummer;
        private static readonly System.Collections.Generic.List<IPCAttribute> rahmenAttribute = new() { CommandIPCAttribute.A, StatusIPCAttribute.A };

        public KVP C_Command { get; private set; }
        public int Sequence { get; private set; }
        public byte PayloadType { get; private set; } = PayloadTypeBase.cEmpty;
        public byte[] Payload { get; private set; } = Protocol_Base.baZero;
        public bool Params_Valid { get; set; }

        public Instruction(KVP Command)
        {
            C_Command = Command ?? throw new ArgumentNullException(nameof(Command));
            Sequence = System.Threading.Interlocked.Increment(ref letzteNummer);
        }

        public Instruction(KVP Command, int Sequence, byte PayloadType, byte[] Payload)
        {
            C_Command = Command;
            this.Sequence = Sequence;
            this.PayloadType = PayloadType;
            this.Payload = Payload ?? Protocol_Base.baZero;
            Params_Valid = true;
        }

        /// <summary>Folgerahmen derselben Unterhaltung mit anderem Kommando.</summary>
        public Instruction Next(KVP Command) => new Instruction(Command, Sequence, PayloadTypeBase.cEmpty, null) { Params_Valid = false };

        public void SetParamsPayload(string Text, Encoding encoding = null)
        {
            SetParamsPayload_PB((encoding ?? Encoding.UTF8).GetBytes(Text ?? ""), PayloadTypeBase.String);
        }

        public void SetParamsPayload_PB(byte[] Data, PayloadTypeBase Type = null)
        {
            Payload = Data ?? Protocol_Base.baZero;
            PayloadType = (byte)(Type ?? PayloadTypeBase.Blob).ID;
            Params_Valid = true;
        }

        public void SetParamsPayload_PB(ISerialization Data) => SetParamsPayload_PB(Data?.Serialize(false));

        /// <summary>Rahmen: Startzeichen, Kommando-ID, Nummer, Payload-Typ, Länge, Payload, Endezeichen.</summary>
        public byte[] ToFrame(char Start, char Ende)
        {
            using var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write((byte)Start);
            bw.Write(C_Command.ID);
            bw.Write(Sequence);
            bw.Write(PayloadType);
            bw.Write(Payload.Length);
            bw.Write(Payload);
            bw.Write((byte)Ende);
            return ms.ToArray();
        }

        /// <summary>Liest einen Rahmen; das Kommando wird unter den angegebenen Attributen gesucht. Falsche Rahmen werfen InvalidDataException.</summary>
        public static Instruction FromFrame(byte[] Frame, char Start, char Ende, System.Collections.Generic.List<IPCAttribute> Attribute)
        {
            using var ms = new MemoryStream(Frame);
            var br = new BinaryReader(ms);
            if (br.ReadByte() != (byte)Start) throw new InvalidDataException("Rahmenanfang fehlt");
            int id = br.ReadInt32();
            int seq = br.ReadInt32();
            byte typ = br.ReadByte();
            byte[] daten = br.ReadBytes(br.ReadInt32());
            if (br.ReadByte() != (byte)Ende) throw new InvalidDataException("Rahmenende fehlt");
            // Ohne passendes Attribut gilt jedes Kommando oder jeder Status, nie ein Payload-Typ gleicher ID (Bool = 10 = HELO).
            KVP cmd = KVP.GetByID(id, Attribute ?? rahmenAttribute) ?? KVP.GetByID(id, rahmenAttribute);
            return new Instruction(cmd, seq, typ, daten);
        }
    }
}
