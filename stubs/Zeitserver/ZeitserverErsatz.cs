// Ersatz (Stand-in) für den Zeiterfassungs-Server und seine Terminals: eine lokale Named Pipe
// "VALNEFEN\<Name>\Slot_Info" nennt den freien Slot, auf "VALNEFEN\<Name>\Slot01" laufen Begrüßung,
// Schlüsseltausch (ECDH P-521, danach AES) und die Kommandos, die das Programm braucht: NOOP, UMND,
// GREC (Zeitbuchungen), SREC (Buchung melden), GLEL/GGEL/GVEL (Ereignisliste Kommen, Gehen, Pause),
// EXIT, LOFF. Buchungen kommen über Stempeln() oder SREC statt von Terminals.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using Daten.Basis.IPC;
using Daten.Basis.IPC.Security;
using Daten.Basis.RALVENOR;

namespace Stubs.Zeitserver
{
    public sealed class ZeitserverErsatz : IDisposable
    {
        private readonly List<Protocol_TR01> buchungen = new List<Protocol_TR01>();
        private volatile bool ende;
        private NamedPipeServerStream infoPipe, slotPipe;

        public string PipeBasis { get; }
        public Guid MandantGuid { get; set; } = Guid.NewGuid();

        public ZeitserverErsatz(string Name) { PipeBasis = "VALNEFEN\\" + Name + "\\"; }

        public ZeitserverErsatz Start()
        {
            new Thread(InfoSchleife) { IsBackground = true }.Start();
            new Thread(SlotSchleife) { IsBackground = true }.Start();
            return this;
        }

        /// <summary>Eine Terminalbuchung; die laufende Nummer zählt ab 1.</summary>
        public Protocol_TR01 Stempeln(Guid Person, Guid Ereignis, DateTime Zeit)
        {
            lock (buchungen)
            {
                var tr = new Protocol_TR01
                {
                    LfdNr = buchungen.Count + 1, Zeitstempel = Zeit, MandantGuid = MandantGuid, PersonGuid = Person, EreignisGuid = Ereignis,
                    EreignisText = Ereignis == GUID.Gehen ? "Gehen" : Ereignis == GUID.Pause ? "Pause" : "Kommen",
                    Typ = Ereignis == GUID.Gehen ? ZeitRecordTyp.Gehen : ZeitRecordTyp.Kommen, Eingabequelle = Eingabequelle.Transponder, Terminal = "Ersatz-Terminal"
                };
                buchungen.Add(tr);
                return tr;
            }
        }

        private void InfoSchleife()
        {
            while (!ende)
            {
                try
                {
                    using (infoPipe = new NamedPipeServerStream(PipeBasis + "Slot_Info", PipeDirection.Out, NamedPipeServerStream.MaxAllowedServerInstances))
                    {
                        infoPipe.WaitForConnection();
                        infoPipe.Write(new[] { (byte)'0', (byte)'1' }, 0, 2);
                        infoPipe.Flush();
                    }
                }
                catch (Exception) when (ende) { }
                catch (IOException) { }
            }
        }

        private void SlotSchleife()
        {
            while (!ende)
            {
                try
                {
                    using (slotPipe = new NamedPipeServerStream(PipeBasis + "Slot01", PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances))
                    {
                        slotPipe.WaitForConnection();
                        new Sitzung(slotPipe, this).Laufen();
                    }
                }
                catch (Exception) when (ende) { }
                catch (IOException) { }
            }
        }

        public void Dispose()
        {
            ende = true;
            infoPipe?.Dispose();
            slotPipe?.Dispose();
        }

        /// <summary>Serverseite einer Sitzung, mit demselben Rahmen- und Blockformat wie der Client.</summary>
        private sealed class Sitzung : NamedPipeSupportWrapper
        {
            private readonly ZeitserverErsatz server;
            protected override PipeStream Stream { get; init; }

            public Sitzung(PipeStream Pipe, ZeitserverErsatz Server) : base('«', '»')
            {
                Stream = Pipe;
                binStream = new NamedPipeStreamBinary(Pipe);
                server = Server;
            }

            private Instruction Lies() => Read_Answer_Cmd(out _, out _, Logging);

            public void Laufen()
            {
                try
                {
                    // Begrüßung: Angebot des Servers, Quittung des Protokolls, Kennung des Clients
                    var hallo = new Instruction(LogonCmd.Hello);
                    // The greeting parameters are fixed; only the seed changes from one session to
                    // the next.
                    hallo.SetParamsPayload(NamedPipeSupport.Join_w_ArgSplt("PROT=2.0", "CDPG=65001", "SEED=" + Guid.NewGuid().ToString("N"), "CMTO=30000", "RDTO=5000", "WRTO=5000"));
                    Send_Cmd(hallo, Logging);
                    Instruction ins;
                    while ((ins = Lies()).C_Command != LogonCmd.Hello) { }
                    Send_ACK(ins, null);

                    // Schlüsseltausch: XPK1 mit dem Schlüssel des Clients, XPK2 mit GUID und eigenem Schlüssel
                    ins = Lies();
                    if (ins.C_Command != IpcTimeAttendanceCmd.ExchangePublicKeys1) { Send_ACK_NACK(NamedPipe_KVP.Status.InvCommand, ins); return; }
                    var client = new CryptorExt("Client", ins.Payload, false);
                    Send_ACK(ins, null);
                    var eigen = new CryptorExt("Zeitserver", true);
                    var xpk2 = new Instruction(IpcTimeAttendanceCmd.ExchangePublicKeys2);
                    xpk2.SetParamsPayload_PB(eigen.Guid.ToByteArray().Concat(eigen.PublicKey).ToArray());
                    Send_Cmd(xpk2, Logging);
                    Lies();
                    eigen.Couple(client);
                    binStream.CryptoR = eigen;

                    while (Kommando(Lies())) { }
                }
                catch (BrokenPipeException) { }
            }

            private bool Kommando(Instruction ins)
            {
                var cmd = ins.C_Command;
                if (cmd == LogonCmd.Exit) { Send_ACK(ins, null); return false; }
                // UMND and LOFF are only acknowledged: the mandant is not checked, and the session
                // stays open after LOFF until EXIT comes or the pipe breaks.
                if (cmd == LogonCmd.NOOP || cmd == LogonCmd.Logoff || cmd == IpcTimeAttendanceCmd.UseMandant) { Send_ACK(ins, null); return true; }
                if (cmd == IpcTimeAttendanceCmd.GetTimeRecords)
                {
                    var rq = new Protocol_RQ01();
                    if (!rq.Deserialize(ins.Payload)) { Send_ACK_NACK(NamedPipe_KVP.Status.WrongPayload, ins); return true; }
                    List<Protocol_TR01> liste;
                    lock (server.buchungen)
                        liste = server.buchungen.Where(b => (rq.UserGUID == Guid.Empty || b.PersonGuid == rq.UserGUID) && b.LfdNr >= rq.LfdNrMin && b.LfdNr <= rq.LfdNrMax
                            && (rq.StartTermin == null || b.Zeitstempel >= rq.StartTermin) && (rq.EndTermin == null || b.Zeitstempel <= rq.EndTermin)).ToList();
                    Send_ACK(ins, NamedPipeSupport.Join_w_ArgSplt(IpcStatus.SendData.Value, Protocol_TR01.NameStc));
                    Lies(); // RDRY des Clients
                    Protocol_TR01.SendRecords(ins, this, liste, Protocol_TR01.MaxRecordsPerDataBlock);
                    return true;
                }
                if (cmd == IpcTimeAttendanceCmd.SetTimeRecord)
                {
                    var tr = new Protocol_TR01();
                    if (!tr.Deserialize(ins.Payload)) { Send_ACK_NACK(NamedPipe_KVP.Status.WrongPayload, ins); return true; }
                    // Only the person, event and time of the incoming record are kept; its LfdNr,
                    // type, input source and terminal are replaced by the values that Stempeln
                    // sets.
                    server.Stempeln(tr.PersonGuid, tr.EreignisGuid, tr.Zeitstempel);
                    Send_ACK(ins, null);
                    return true;
                }
                if (cmd == IpcTimeAttendanceCmd.GetLocalEventList || cmd == IpcTimeAttendanceCmd.GetGlobalEventList || cmd == IpcTimeAttendanceCmd.GetVisualEventList)
                {
                    short pos = 0;
                    // All three list commands answer with the same fixed list (Kommen, Gehen,
                    // Pause at positions 1 to 3), whatever the command asked for.
                    var liste = new[] { (GUID.Kommen, "Kommen"), (GUID.Gehen, "Gehen"), (GUID.Pause, "Pause") }
                        .Select(e => new Protocol_LST1 { EventGuid = e.Item1, EventName = e.Item2, Position = ++pos }).ToList();
                    Send_ACK(ins, NamedPipeSupport.Join_w_ArgSplt(IpcStatus.SendData.Value, Protocol_LST1.NameStc));
                    Lies(); // RDRY des Clients
                    Protocol_LST1.SendRecords(ins, this, liste, 50);
                    return true;
                }
                Send_ACK_NACK(NamedPipe_KVP.Status.InvCommand, ins);
                return true;
            }
        }
    }
}
