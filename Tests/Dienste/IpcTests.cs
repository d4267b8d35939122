/*
 * Tests the IPC layer at several levels: records written and read back byte for byte, message
 * queue order, status and command lookups, paired cryptors, named-pipe sessions of ZeitClient and
 * RalvenorClient against ZeitserverErsatz or a hand-built server, and a WebSocket relay against a
 * minimal echo server. Each pipe test draws a random pipe name, and each session runs on a task
 * with a time limit so a hung side fails the test instead of blocking it. The last test swaps the
 * global database connection and restores it in finally.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ConcurrentMessageQueue;
using DatabaseLibrary;
using Daten.Basis.ZeitClient;
using Logik.Mgmt;
using Stubs.Zeitserver;
using Tests.Datenbank;
using Valnefen.RalvenorCore.WebSocketLibrary;
using Daten.Basis.IPC;
using Daten.Basis.IPC.IO;
using Daten.Basis.RALVENOR;
using Xunit;

namespace Tests.Dienste
{
    public class IpcTests
    {
        /// <summary>Füllt die einfachen beschreibbaren Eigenschaften mit Werten ungleich dem Vorgabewert; abgelehnte Werte bleiben aus.</summary>
        private static void Fuelle(object o)
        {
            // Only writable, non-indexed public properties are filled; read-only and indexer
            // properties stay as the constructor left them.
            foreach (var p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                // Nullable types are unwrapped so that an int? property also gets 4711.
                var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                // Each supported type gets a value other than its default, and the string includes
                // a non-ASCII character so the text encoding is exercised; any other type yields
                // null and is skipped below.
                object v = t == typeof(Guid) ? Guid.NewGuid()
                    : t == typeof(string) ? "Zeit-Ä " + p.Name
                    : t == typeof(int) ? 4711 : t == typeof(short) ? (short)12 : t == typeof(long) ? 99L
                    : t == typeof(uint) ? 17u : t == typeof(ulong) ? 1234567UL : t == typeof(byte) ? (byte)3
                    : t == typeof(bool) ? true : t == typeof(double) ? 1.5
                    : t == typeof(DateTime) ? new DateTime(2024, 5, 6, 7, 8, 9)
                    : null;
                // A setter that rejects a value throws inside reflection and arrives as
                // TargetInvocationException, so each enum value is tried from the last declared
                // one backwards until one is accepted.
                if (t.IsEnum)
                {
                    // Der höchste Wert, den der Setter annimmt.
                    foreach (var e in Enum.GetValues(t).Cast<object>().Reverse())
                        try { p.SetValue(o, e); break; } catch (TargetInvocationException) { }
                    continue;
                }
                // Enums were handled above; a null here means the type has no test value.
                if (v == null) continue;
                // A rejected value leaves the property unchanged rather than failing the whole
                // fill.
                try { p.SetValue(o, v); } catch (TargetInvocationException) { }
            }
        }

        /// <summary>
        /// Runs once per protocol type; each type needs a parameterless constructor.
        /// </summary>
        [Theory]
        [InlineData(typeof(Protocol_AC01))] [InlineData(typeof(Protocol_AC09))] [InlineData(typeof(Protocol_ASC1))]
        [InlineData(typeof(Protocol_DF01))] [InlineData(typeof(Protocol_EVT1))] [InlineData(typeof(Protocol_EVT2))]
        [InlineData(typeof(Protocol_LST1))] [InlineData(typeof(Protocol_MND1))] [InlineData(typeof(Protocol_PSN1))]
        [InlineData(typeof(Protocol_RQ01))] [InlineData(typeof(Protocol_RQ02))] [InlineData(typeof(Protocol_RQ03))]
        [InlineData(typeof(Protocol_RQ04))] [InlineData(typeof(Protocol_SLD1))] [InlineData(typeof(Protocol_TR01))]
        [InlineData(typeof(Protocol_TRM1))]
        public void Protokollsatz_geschrieben_und_gelesen_bleibt_gleich(Type typ)
        {
            var satz = (Protocol_Base)Activator.CreateInstance(typ);
            Fuelle(satz);
            byte[] bytes = satz.Serialize();
            // The first four bytes hold the record header, so anything shorter cannot even carry a
            // name.
            Assert.True(bytes.Length >= 4, "Serialize lieferte nichts");
            Assert.Equal(satz.ProtocolName, Protocol_Base.DecodeHeader(bytes.Take(4).ToArray()));

            var gelesen = (Protocol_Base)Activator.CreateInstance(typ);
            // Comparing the rewritten bytes with the first bytes covers every serialized field
            // without naming them one by one.
            Assert.True(gelesen.Deserialize(bytes));
            Assert.Equal(bytes, gelesen.Serialize());
        }

        [Fact]
        public void Fremder_Satzkopf_wird_abgewiesen()
        {
            var tr = new Protocol_TR01 { LfdNr = 5 };
            // TR01 bytes fed to a TRM1 record must be refused because the header names another
            // protocol.
            Assert.False(new Protocol_TRM1().Deserialize(tr.Serialize()));
        }

        [Fact]
        public void Zwei_Nachrichten_gehen_in_Reihenfolge_durch_die_Warteschlange()
        {
            // Server and client share one queue instance; both are started before anything is
            // pushed.
            var queue = new ConcurrentSingleMessageQueue<string>();
            var server = new ConcurrentSingleMessageQueueServer(queue);
            var client = new ConcurrentSingleMessageQueueClient(queue);
            server.Run();
            client.Run();
            try
            {
                client.PushText("erste");
                // Waiting on the semaphore after each push makes sure the first message has
                // arrived before the second is sent.
                Assert.True(server.QueueSema.Wait(5000));
                client.PushText("zweite");
                Assert.True(server.QueueSema.Wait(5000));
                Assert.True(server.QueueTxt.TryDequeue(out string a));
                Assert.True(server.QueueTxt.TryDequeue(out string b));
                // Dequeuing in this order checks that the queue keeps arrival order.
                Assert.Equal(new[] { "erste", "zweite" }, new[] { a, b });
            }
            finally { queue.Clear(); }
        }

        [Fact]
        public void Status_wird_ueber_ID_und_Kurztext_gefunden()
        {
            // Assert.Same checks identity, so each status or command must resolve to one shared
            // instance, whether looked up by ID, short text or exception type.
            Assert.Same(NamedPipe_KVP.Status.BrokenPipe, NamedPipe_KVP.DecodeError("-12"));
            Assert.Same(IpcTimeAttendanceCmd.GetTimeRecords, KVP.GetByShortString("GREC"));
            Assert.Same(NamedPipe_KVP.Status.BrokenPipe, NamedPipe_KVP.Status.InspectException(new BrokenPipeException()));
        }
    

        [Fact]
        public void Zwei_vollstaendige_Cryptor_koppeln_und_tauschen_Nachrichten()
        {
            var alice = new Daten.Basis.IPC.Security.CryptorExt("Alice");
            var bob = new Daten.Basis.IPC.Security.CryptorExt("Bob");
            // Coupling is started from one side only, yet the other side must then report itself
            // coupled.
            alice.Couple(bob);
            Assert.True(bob.IsCoupled);
            byte[] text = Encoding.UTF8.GetBytes("Kommen 07:58 am Terminal Halle 2, Ausweis 4711");
            // Both directions are checked, since each side encrypts with its own send state.
            Assert.Equal(text, bob.ReceiveDataIV(alice.SendDataIV(text)));
            Assert.Equal(text, alice.ReceiveDataIV(bob.SendDataIV(text)));
        }

        [Fact]
        public void Kommen_am_Terminal_kommt_ueber_den_ZeitClient_an()
        {
            using var server = new ZeitserverErsatz("Test" + Guid.NewGuid().ToString("N").Substring(0, 8)).Start();
            Guid person = Guid.NewGuid();
            // A record for another person is stamped first, so the query below must filter by
            // person to return exactly one record.
            server.Stempeln(Guid.NewGuid(), GUID.Gehen, DateTime.Now);
            var kommen = server.Stempeln(person, GUID.Kommen, new DateTime(2024, 3, 4, 7, 58, 0));

            // The second backslash-separated segment of PipeBasis is passed as the server name.
            var zc = ZeitClient.Create(".", server.PipeBasis.Split('\\')[1]);
            Assert.Equal(NamedPipe_KVP.Status.OK, zc.Status);
            // Die Pipe kennt keine Lesezeitgrenze: hängt eine Seite, scheitert der Test statt zu warten.
            var lauf = Task.Run(() =>
            {
                Assert.True(zc.LogonProcess(server.MandantGuid));
                Assert.True(zc.Ping());
                Assert.Equal(NamedPipe_KVP.Status.OK, zc.Do_GetTimeRecordsEx(person, out var records, LfdNr: 1));
                // Assert.Single both checks the count and hands back the single record for the
                // outer assertions.
                return Assert.Single(records);
            });
            try
            {
                Assert.True(lauf.Wait(30000), "Zeitserver-Sitzung hängt");
                var tr = lauf.Result;
                // Comparing tuples checks sequence number, time stamp, event and record type in
                // one assertion.
                Assert.Equal((kommen.LfdNr, kommen.Zeitstempel, GUID.Kommen, ZeitRecordTyp.Kommen), (tr.LfdNr, tr.Zeitstempel, tr.EreignisGuid, tr.Typ));
            }
            finally { if (lauf.IsCompleted) zc.Disconnect(true); }
        }

        /// <summary>Zeitserver, der nach jeder Begrüßung den Schlüssel des Clients abweist und wieder begrüßt.</summary>
        private sealed class AbweisenderZeitserver : NamedPipeSupportWrapper
        {
            protected override System.IO.Pipes.PipeStream Stream { get; init; }

            public AbweisenderZeitserver(System.IO.Pipes.PipeStream Pipe) : base('«', '»')
            {
                Stream = Pipe;
                binStream = new NamedPipeStreamBinary(Pipe);
            }

            public void Laufen()
            {
                try
                {
                    // Each round greets, skips everything until the client's Hello, acknowledges
                    // it, then answers the next command with WrongPublicKey and greets again; a
                    // broken pipe ends the loop through the catch.
                    while (true)
                    {
                        var hallo = new Instruction(LogonCmd.Hello);
                        hallo.SetParamsPayload(NamedPipeSupport.Join_w_ArgSplt("PROT=2.0", "CDPG=65001"));
                        Send_Cmd(hallo, Logging);
                        Instruction ins;
                        while ((ins = Read_Answer_Cmd(out _, out _, Logging)).C_Command != LogonCmd.Hello) { }
                        Send_ACK(ins, null);
                        Send_ACK_NACK(NamedPipe_KVP.KeyExchange.WrongPublicKey, Read_Answer_Cmd(out _, out _, Logging));
                    }
                }
                catch (Exception) { }
            }
        }

        // Weist der Zeitserver nach der Begrüßung den Schlüssel des Clients ab, scheitert die Anmeldung, statt endlos neu zu begrüßen.
        [Fact]
        public void Abgewiesener_Schluesseltausch_beendet_die_Anmeldung()
        {
            string name = "Test" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using var info = new System.IO.Pipes.NamedPipeServerStream("VALNEFEN\\" + name + "\\Slot_Info", System.IO.Pipes.PipeDirection.Out);
            using var slot = new System.IO.Pipes.NamedPipeServerStream("VALNEFEN\\" + name + "\\Slot01", System.IO.Pipes.PipeDirection.InOut);
            // The info pipe sends the two characters '0' and '1', matching the name of the Slot01
            // pipe opened next to it.
            Task.Run(() => { info.WaitForConnection(); info.Write(new[] { (byte)'0', (byte)'1' }, 0, 2); info.Flush(); });
            Task.Run(() => { slot.WaitForConnection(); new AbweisenderZeitserver(slot).Laufen(); });
            var zc = ZeitClient.Create(".", name);
            Assert.Equal(NamedPipe_KVP.Status.OK, zc.Status);
            // Logon runs on a task so that an endless greeting loop shows up as a timeout instead
            // of blocking the test.
            var lauf = Task.Run(() => zc.LogonProcess(Guid.NewGuid()));
            Assert.True(lauf.Wait(10000), "Anmeldung hängt");
            Assert.False(lauf.Result);
        }

        /// <summary>Kleinster WebSocket-Server (Monos HttpListener kann keine WebSockets): Handschlag, dann die erste Nachricht mit "echo:" davor zurück.</summary>
        private static Task<string> EchoWebSocketServer(TcpListener Listener) => Task.Run(() =>
        {
            using var c = Listener.AcceptTcpClient();
            var s = c.GetStream();
            var kopf = "";
            while (!kopf.EndsWith("\r\n\r\n")) kopf += (char)s.ReadByte();
            var key = kopf.Split(new[] { "\r\n" }, StringSplitOptions.None).First(z => z.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase)).Substring(18).Trim();
            // The accept value is the SHA-1 of the client key plus the fixed WebSocket GUID,
            // base64-encoded, as the handshake requires.
            var accept = Convert.ToBase64String(System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            var h = Encoding.ASCII.GetBytes($"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: {accept}\r\n\r\n");
            s.Write(h, 0, h.Length);
            // The first frame byte holds FIN and opcode and is ignored.
            s.ReadByte();
            // The mask bit is dropped; only payloads up to 125 bytes are read this way, and the
            // test message has 4 bytes.
            int len = s.ReadByte() & 0x7F;
            var maske = new byte[4];
            s.Read(maske, 0, 4);
            var daten = new byte[len];
            // Client frames are masked: each payload byte is XORed with mask byte n mod 4.
            for (int n = 0; n < len; n++) daten[n] = (byte)(s.ReadByte() ^ maske[n % 4]);
            var text = Encoding.UTF8.GetString(daten);
            var antwort = Encoding.UTF8.GetBytes("echo:" + text);
            // 0x82 marks a final binary frame sent unmasked; "echo:GREC" gives a length byte of 9.
            s.Write(new byte[] { 0x82, (byte)antwort.Length }.Concat(antwort).ToArray(), 0, antwort.Length + 2);
            s.Flush();
            // The pause keeps the connection open briefly before the using closes it, so the
            // client can read the reply.
            Thread.Sleep(500);
            return text;
        });

        [Fact]
        public void WebSocket_Relais_bringt_Pipe_Daten_zum_Server_und_die_Antwort_zurueck()
        {
            // Port 0 lets the system choose a free loopback port, read back from LocalEndpoint
            // below.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            try
            {
                var server = EchoWebSocketServer(tcp);
                // pp2ws carries data from the pipe side to the WebSocket, ws2pp carries the
                // replies back.
                var pp2ws = new ArraySegmentStream();
                var ws2pp = new ArraySegmentStream();
                using var client = new RalvenorCore_WebSocket_Client(pp2ws, ws2pp);
                Assert.True(client.Connect(new Uri($"ws://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/")));
                client.DoWork();
                var puffer = new byte[64];
                // The read is started before the write, so it is already waiting when the reply
                // arrives.
                var lesen = ws2pp.ReadAsync(puffer, 0, puffer.Length, CancellationToken.None);
                pp2ws.Write(Encoding.UTF8.GetBytes("GREC"));
                Assert.True(lesen.Wait(10000), "keine Antwort im Rückweg");
                // server.Result blocks until the echo server has returned the text it received.
                Assert.Equal("GREC", server.Result);
                Assert.Equal("echo:GREC", Encoding.UTF8.GetString(puffer, 0, lesen.Result));
            }
            finally { tcp.Stop(); }
        }

        [Fact]
        public void RalvenorClient_liest_Buchungen_und_Ereignisse_und_meldet_ein_Gehen()
        {
            string name = "Test" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using var server = new ZeitserverErsatz(name).Start();
            using var f = new DatenbankFixture();
            // Points the time settings at the mandant of ZeitserverErsatz so RalvenorClient logs
            // on to it.
            f.Db.nonquery("UPDATE personaleinrichtung SET RalvenorServer = '', RalvenorMandantGuid = @g WHERE EinrichtungID = 1", new Parameter("g", server.MandantGuid.ToString()));
            // Replaces the global main connection; the old one is put back in finally even if an
            // assertion fails.
            var alt = DbConnection.Current.ReplaceMainConnection(f.Db.Datenbankverbindung);
            RegistryKonfiguration.Instance.Pipename = name;
            Guid person = Guid.NewGuid();
            server.Stempeln(person, GUID.Kommen, new DateTime(2024, 3, 4, 7, 58, 0));
            server.Stempeln(person, GUID.Pause, new DateTime(2024, 3, 4, 12, 0, 0));
            try
            {
                var lauf = Task.Run(() =>
                {
                    using var rc = new RalvenorClient();
                    rc.Connect();
                    // Per the assertions, a start of 2 returns only the Pause, the second stamp,
                    // while 0 returns every record.
                    var ab2 = rc.GetDaten(person, 2);
                    rc.LoadEvents(EventContext.Unterbrechungen, true);
                    // The Gehen sent here must appear as the third record in the final query.
                    rc.SendEvent(person, GUID.Gehen, ZeitRecordTyp.Automatisch_AppStart);
                    return (ab2, rc.RalvenorEvents.Select(e => e.EventGuid).ToList(), rc.GetDaten(person, 0));
                });
                Assert.True(lauf.Wait(30000), "Zeitserver-Sitzung hängt");
                var (ab2, ereignisse, alle) = lauf.Result;
                Assert.Equal(GUID.Pause, Assert.Single(ab2).EreignissGuid);
                Assert.Contains(GUID.Kommen, ereignisse);
                Assert.Equal(new[] { GUID.Kommen, GUID.Pause, GUID.Gehen }, alle.Select(b => b.EreignissGuid));
            }
            finally { DbConnection.Current.ReplaceMainConnection(alt); }
        }
}
}
