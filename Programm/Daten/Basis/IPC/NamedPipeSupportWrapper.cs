/*
 * Serves as the base class for one end of a pipe conversation. The subclass supplies the stream
 * and binStream, Send_Cmd writes an Instruction framed with the constructor's start and end
 * characters, and Read_Answer reads one frame back. The Send_Cmd_Stat family pairs both steps and
 * reduces the reply to a status KVP. Protocol_Check and Protocol_Codepage choose values from an
 * offer, and SessionCodepage then sets the encoding used for all status texts.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Text;

namespace Daten.Basis.IPC
{
    /// <summary>
    /// Eine Seite einer Pipe-Sitzung: schickt Instruction-Rahmen über den (ab dem Schlüsseltausch
    /// verschlüsselten) Blockstrom und liest die Antworten. Antworten sind ACKN bzw. FAIL mit dem
    /// Statustext "KOMMANDO¦…" oder einer Status-ID als Int32.
    /// </summary>
    public abstract class NamedPipeSupportWrapper
    {
        /// <summary>
        /// Reads and writes the shared static NamedPipeSupport.NPTag, so setting it on one wrapper
        /// changes the trace prefix for every pipe in the process.
        /// </summary>
        protected static string NPTypTag { get => NamedPipeSupport.NPTag; set => NamedPipeSupport.NPTag = value; }
        /// <summary>
        /// Send_Cmd and Read_Answer use the same pair, so a wrapper reads frames with the same
        /// delimiters it writes.
        /// </summary>
        private readonly char startZeichen, endZeichen;

        protected NamedPipeSupportWrapper(char Start, char Ende) { startZeichen = Start; endZeichen = Ende; }

        protected abstract PipeStream Stream { get; init; }
        protected NamedPipeStreamBinary binStream;
        public bool Logging { get; set; }

        public string[] SupportedVersions { get; protected set; } = Array.Empty<string>();
        public string[] SupportedCodepages { get; protected set; } = { "65001", "1252" };
        public string SessionProtocol { get; set; }
        public string SessionCodepage_TMP { get; set; }
        private string sessionCodepage;
        /// <summary>Mit der vereinbarten Codepage werden die Statustexte kodiert.</summary>
        public string SessionCodepage
        {
            get => sessionCodepage;
            // Only a numeric codepage such as '1252' changes the encoding; a non-numeric value is
            // stored, but the previous encoding stays in use.
            set { sessionCodepage = value; if (int.TryParse(value, out int cp)) encodingCSTM = Encoding.GetEncoding(cp); }
        }
        protected Encoding encodingCMD = Encoding.UTF8;
        protected Encoding encodingCSTM = Encoding.UTF8;
        protected Encoding encodingCSTM_TMP = Encoding.UTF8;
        protected Encoding encodingTMP = Encoding.UTF8;

        /// <summary>
        /// Extra attributes for decoding answers come from the subclass when it implements
        /// IIpcAttributesList; otherwise this is null.
        /// </summary>
        protected virtual List<IPCAttribute> AttributeZumLesen => (this as IIpcAttributesList)?.TheIpcAttributesList;

        #region Senden/Lesen
        public void Send_Cmd(Instruction Instruction, bool Logging)
        {
            if (Logging) NamedPipeSupport.Console_WriteLine("-> " + Instruction.C_Command?.Value);
            binStream.Write(Instruction.ToFrame(startZeichen, endZeichen));
        }

        /// <summary>
        /// The optional StatAttribute goes first, followed by the subclass attributes; when both
        /// are absent, FromFrame gets null instead of an empty list.
        /// </summary>
        public Instruction Read_Answer(ref byte PayloadType, ref byte[] PayloadData, bool Logging, bool Warten = true, IPCAttribute StatAttribute = null)
        {
            var attr = new List<IPCAttribute>();
            if (StatAttribute != null) attr.Add(StatAttribute);
            if (AttributeZumLesen != null) attr.AddRange(AttributeZumLesen);
            Instruction ins = Instruction.FromFrame(binStream.Read(), startZeichen, endZeichen, attr.Count > 0 ? attr : null);
            // Payload type and bytes are handed back through the ref parameters as well as inside
            // the returned Instruction.
            PayloadType = ins.PayloadType;
            PayloadData = ins.Payload;
            if (Logging) NamedPipeSupport.Console_WriteLine("<- " + ins.C_Command?.Value);
            return ins;
        }

        public Instruction Read_Answer_Cmd(out byte PayloadType, out byte[] PayloadData, bool Logging)
        {
            PayloadType = 0; PayloadData = null;
            return Read_Answer(ref PayloadType, ref PayloadData, Logging);
        }

        public bool Send_ACK(Instruction Instruction, string Text, bool Logging = true)
        {
            try
            {
                // The reply is derived from the incoming instruction via Next, and its text starts
                // with the acknowledged command code: a HELO with text 'x' gets 'HELO¦x'.
                var ack = Instruction.Next(LogonCmd.Acknowledgment);
                ack.SetParamsPayload(Text == null ? Instruction.C_Command.Value : NamedPipeSupport.Join_w_ArgSplt(Instruction.C_Command.Value, Text), encodingCSTM);
                Send_Cmd(ack, Logging);
                return true;
            }
            catch (Exception ex)
            {
                NamedPipeSupport.Catch_Method(nameof(Send_ACK), ex);
                return false;
            }
        }

        public bool Send_ACK_NACK(KVP Status, Instruction Instruction, string Text = null, bool Logging = true)
        {
            // Only the OK status sends ACKN; any other status sends FAIL whose payload is the
            // status ID as a four-byte Int32, which DecodeStatus maps back to a KVP.
            if (Status == NamedPipe_KVP.Status.OK) return Send_ACK(Instruction, Text, Logging);
            try
            {
                var nack = Instruction.Next(LogonCmd.Failed);
                nack.SetParamsPayload_PB(BitConverter.GetBytes(Status.ID), PayloadTypeBase.Int32);
                Send_Cmd(nack, Logging);
                // true only means that the reply was written, not that the status was OK.
                return true;
            }
            catch (Exception ex)
            {
                NamedPipeSupport.Catch_Method(nameof(Send_ACK_NACK), ex);
                return false;
            }
        }

        /// <summary>Schickt das Kommando und liest die Antwort: OK mit Statustext bei ACKN, sonst der gemeldete Fehlerstatus.</summary>
        public KVP Send_Cmd_Stat(Instruction Instruction, out string Status, bool Logging)
        {
            Status = null;
            try
            {
                Send_Cmd(Instruction, Logging);
                byte typ = 0; byte[] daten = null;
                Instruction antwort = Read_Answer(ref typ, ref daten, Logging);
                // The payload is decoded before the command is checked, so Status receives the
                // text of an ACKN and of a FAIL alike.
                KVP ret = DecodeStatus(typ, daten, Logging, out Status);
                if (antwort.C_Command == LogonCmd.Acknowledgment) return NamedPipe_KVP.Status.OK;
                // A FAIL whose payload decodes as OK, such as an empty or text payload, is
                // reported as Error, so a failure never reads as success; any command other than
                // ACKN or FAIL gives InvCommand.
                if (antwort.C_Command == LogonCmd.Failed) return ret == NamedPipe_KVP.Status.OK ? NamedPipe_KVP.Status.Error : ret;
                return NamedPipe_KVP.Status.InvCommand;
            }
            catch (Exception ex)
            {
                NamedPipeSupport.Catch_Method(nameof(Send_Cmd_Stat), ex);
                // Exceptions from sending or reading are logged and turned into a status by
                // InspectException instead of propagating.
                return NamedPipe_KVP.Status.InspectException(ex);
            }
        }

        public KVP Send_Cmd_Stat(Instruction Instruction, bool Logging, bool Ping = false) => Send_Cmd_Stat(Instruction, out string _, Logging);

        public KVP Send_Cmd_Stat(Instruction Instruction, string Message, bool Logging)
        {
            Instruction.SetParamsPayload(Message, encodingCSTM);
            return Send_Cmd_Stat(Instruction, out string _, Logging);
        }

        public bool Send_Cmd_Stat_OkErr(Instruction Instruction, out string Answer, bool Logging)
            => Send_Cmd_Stat(Instruction, out Answer, Logging) == NamedPipe_KVP.Status.OK;

        public bool Send_Cmd_Stat_OkErr(Instruction Instruction, out string[] Responses, bool Logging, char Splitter = NamedPipeSupport.ArgSplitter)
        {
            bool ok = Send_Cmd_Stat_OkErr(Instruction, out string answer, Logging);
            // The answer is split into fields even when the status is not OK; a missing answer
            // gives null, not an empty array.
            Responses = answer == null ? null : answer.Split(Splitter);
            return ok;
        }
        #endregion

        #region Dekodieren
        /// <summary>Int32-Payload: Status-ID; Text: der Statustext (erstes Feld als Fehlercode, wenn es einer ist).</summary>
        public KVP DecodeStatus(byte PayloadType, byte[] PayloadData, bool Logging, out string StatusText)
        {
            StatusText = null;
            var pt = PayloadTypeBase.Convert(PayloadType);
            // A four-byte Int32 payload is looked up as a status ID, and an unknown ID becomes
            // UnknownStatus; an Int32 payload of any other length falls through to WrongPayload.
            if (pt == PayloadTypeBase.Int32 && PayloadData?.Length == 4)
                return KVP.GetByID(BitConverter.ToInt32(PayloadData, 0), new List<IPCAttribute> { StatusIPCAttribute.A }) ?? NamedPipe_KVP.Status.UnknownStatus;
            if (pt == PayloadTypeBase.String)
            {
                // Text is decoded with the encoding that SessionCodepage last set.
                StatusText = encodingCSTM.GetString(PayloadData ?? Protocol_Base.baZero);
                return NamedPipe_KVP.Status.OK;
            }
            return pt == PayloadTypeBase.Empty ? NamedPipe_KVP.Status.OK : NamedPipe_KVP.Status.WrongPayload;
        }

        public string DecodePayloadAsString(KVP PayloadType, byte[] PayloadData)
        {
            if (PayloadData == null) return "";
            // Example: the four bytes of 42 sent as an Int32 payload return '42'; any other
            // payload is decoded as text with the session encoding.
            if (PayloadType == PayloadTypeBase.Int32 && PayloadData.Length == 4) return BitConverter.ToInt32(PayloadData, 0).ToString();
            return encodingCSTM.GetString(PayloadData);
        }

        public bool DecodePayload(PayloadTypeBase PayloadType, byte[] PayloadData, out object Value)
        {
            Value = null;
            if (PayloadData == null) return false;
            // Blob and Byte both return the raw array, Int32 needs exactly four bytes, and Bool
            // needs exactly one, where any nonzero byte is true; any other combination returns
            // false with Value null.
            if (PayloadType == PayloadTypeBase.Blob || PayloadType == PayloadTypeBase.Byte) Value = PayloadData;
            else if (PayloadType == PayloadTypeBase.String) Value = encodingCSTM.GetString(PayloadData);
            else if (PayloadType == PayloadTypeBase.Int32 && PayloadData.Length == 4) Value = BitConverter.ToInt32(PayloadData, 0);
            else if (PayloadType == PayloadTypeBase.Bool && PayloadData.Length == 1) Value = PayloadData[0] != 0;
            else return false;
            return true;
        }

        /// <summary>Wählt die höchste vom Gegenüber angebotene Version, die auch diese Seite kennt.</summary>
        public KVP Protocol_Check(string Angebot, string[] Unterstuetzt, ref string Gewaehlt)
        {
            // Entries in the offer may be separated by ';' or ','; they are trimmed and kept only
            // if this side supports them.
            var gemeinsam = (Angebot ?? "").Split(NamedPipeSupport.ValueSplitter, ',').Select(s => s.Trim()).Where(s => Unterstuetzt.Contains(s)).ToList();
            if (gemeinsam.Count == 0) return NamedPipe_KVP.Status.UnsuppProtocol;
            // Example: offer '1.0;2.1,1.5' with support for 1.0 and 1.5 picks '1.5'; an entry that
            // does not parse as a Version sorts as 0.0.
            Gewaehlt = gemeinsam.OrderByDescending(s => Version.TryParse(s, out var v) ? v : new Version()).First();
            return NamedPipe_KVP.Status.OK;
        }

        public KVP Protocol_Codepage(string Angebot, string[] Unterstuetzt, ref string Gewaehlt)
        {
            // Unlike the protocol choice, this takes the first supported entry in the offer's
            // order, not the highest: with both supported, offer '1252;65001' picks '1252'.
            var cp = (Angebot ?? "").Split(NamedPipeSupport.ValueSplitter, ',').Select(s => s.Trim()).FirstOrDefault(s => Unterstuetzt.Contains(s));
            // On failure Gewaehlt keeps its previous value.
            if (cp == null) return NamedPipe_KVP.Status.InvCodepage;
            Gewaehlt = cp;
            return NamedPipe_KVP.Status.OK;
        }
        #endregion
    }
}
