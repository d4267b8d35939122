/*
 * Runs the client side of a named-pipe logon session with a time-attendance server. The expected
 * call order is Do_Greetings, then Do_PublicKeyExchange, then commands through the inherited
 * Send_Cmd* helpers, and finally Logoff and Finish. Do_Greetings agrees on protocol version, code
 * page and timeouts, then sends a client identity. Do_PublicKeyExchange couples a local key pair
 * with the server's key and attaches it to the binary pipe stream. Progress is recorded as bits in
 * currentState. The last status is kept in the status field and exposed through ErrorNr and
 * ErrorStr.
 */
using DatabaseLibrary;
using Daten.Basis.IPC;
using Daten.Basis.IPC.IO;
using Daten.Basis.IPC.Security;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using static Daten.Basis.IPC.LogonCmd;
using static Daten.Basis.IPC.NamedPipeSupport;
using static Daten.Basis.IPC.IpcStatus;
using static Daten.Basis.IPC.PayloadType_KVP;
using static Daten.Basis.IPC.NamedPipe_KVP.Status;
using KeyExchange = Daten.Basis.IPC.NamedPipe_KVP.KeyExchange;
using static Daten.Basis.IPC.IpcTimeAttendanceCmd;

namespace Daten.Basis.ZeitClient
{
    public class LogonZeitClient : NamedPipeSupportWrapper, IIpcAttributesList
    {
        /// <summary>
        /// Bit flags that are OR-ed into currentState as each phase succeeds, so several phases can
        /// be set at once.
        /// </summary>
        [Flags]
        public enum State
        {
            Hello = 0x01,
            Logon = 0x02,
            SharedKey = 0x04,
            /// <summary>
            /// Convenience mask for checking that both the greeting and the key exchange have
            /// succeeded.
            /// </summary>
            Hello_SharedKey = Hello | SharedKey,
            /// <summary>
            /// Kept apart from the low bits so that Logoff can be tested on its own, and so that a
            /// second Logoff returns early.
            /// </summary>
            Logoff = 0x0100
        }
        public LogonData LogonData;
        /// <summary>
        /// These three are filled from the CMTO, RDTO and WRTO entries of the server's Hello. Each
        /// one keeps its old value when its entry is absent or is not an integer.
        /// </summary>
        public int Srv_CmdTimeout;
        public int Srv_RdTimeout;
        public int Srv_WrTimeout;
        public List<IPCAttribute> TheIpcAttributesList { get; set; } = new();
        public List<IPCAttribute> TheIpcStatAttributesList { get; set; } = new();

        private readonly NamedPipeClientStream pipeClient;
        private byte[] baPayloadServer;
        private bool connected = false;
        private State currentState;
        /// <summary>
        /// Peer cryptor created in Do_PublicKeyExchange from the server's key bytes; it stays null
        /// until a key of an accepted length arrives.
        /// </summary>
        private CryptorExt alice;
        private readonly CryptorExt bob;

        /// <summary>
        /// Runs once per type and sets the shared tag and the versions list; each instance copies
        /// the versions list into SupportedVersions, which Protocol_Check chooses from during the
        /// greeting.
        /// </summary>
        static LogonZeitClient()
        {
            NPTypTag = "TimeAtdcCLT ";
            stcSupportedVersions = new string[] { "1.8", "2.0" };
        }

        public State CurrentState => currentState;
        public bool AdminMode { get; private set; } = false;

        /// <summary>
        /// The stream is stored three times: as the base Stream, as the raw pipeClient used for
        /// IsConnected checks, and wrapped in binStream, which later receives the cryptor. The
        /// AdminMode passed here only asks for admin mode; Do_Greetings replaces it with what the
        /// server grants.
        /// </summary>
        public LogonZeitClient(NamedPipeClientStream pipeClient, bool AdminMode = false) : base('«', '»')
        {
            Enter_Method(System.Reflection.MethodBase.GetCurrentMethod().Name);

            SupportedVersions = stcSupportedVersions;
            Stream = pipeClient;
            this.pipeClient = pipeClient;
            binStream = new NamedPipeStreamBinary(pipeClient);
            connected = true;
            this.AdminMode = AdminMode;

            // init asymmetric keys for connection, so we can exchange AES keys
            bob = new CryptorExt("Bob Transport", true);

            Leave_Method(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// errorcode is set to OK by Logoff and is returned by Do_Greetings. status holds the
        /// result of the last operation, and ErrorNr and ErrorStr read from status, not from
        /// errorcode.
        /// </summary>
        private KVP errorcode = NamedPipe_KVP.Status.OK;
        public int ErrorNr => status.ID;
        private KVP status = NamedPipe_KVP.Status.None;
        public string ErrorStr => status.Value;

        protected override PipeStream Stream { get; init; }


        #region Server/Client

        /// <summary>
        /// Send a 'NOOP' for testing purposes: Checking the existing of the ZeitServer
        /// </summary>
        public KVP Ping()
        {
            // Once Finish has cleared connected, Ping returns OK without sending anything.
            if (connected == false) { return OK; }

            if (pipeClient.IsConnected == false) { return NotConnected; }
            status = OK;
            Instruction cmd = new(LogonCmd.NOOP) { Params_Valid = true };
            return Send_Cmd_Stat(cmd, Logging, true);
        }

        /// <summary>
        /// Sends Exit with the current status ID (OK) as an Int32 payload and ignores the reply's
        /// result. It then marks the client disconnected, so later Ping and Finish calls send
        /// nothing.
        /// </summary>
        public KVP Finish()
        {
            if (connected == false) { return OK; }

            if (pipeClient.IsConnected == false) { return NotConnected; }
            status = OK;
            Instruction si = new(LogonCmd.Exit);
            si.SetParamsPayload_PB(BitConverter.GetBytes(status.ID), PayloadTypeBase.Int32);
            Send_Cmd_Stat(si, Logging);
            connected = false;
            return OK;
        }

        private readonly static string[] stcSupportedVersions;

        /// <summary>
        /// The server speaks first, so this method begins by reading. A Hello is parsed entry by
        /// entry and answered with the client identity. A Status reply is decoded and leaves ret at
        /// KeyExchange.Fail. Any other command returns InvCommand.
        /// </summary>
        public KVP Do_Greetings()
        {
            string selectedProtocol = null;
            string selectedCodePage = null;
            bool do_NackOnException = false; // variable is used in final block - initialized here
            KVP ret = KeyExchange.Fail;
            Instruction answerInstruction = null;
            // All three custom encodings are reset to the command encoding, so the Hello is
            // decoded before any code page has been agreed.
            encodingCSTM = encodingCMD;
            encodingCSTM_TMP = encodingCMD;
            encodingTMP = encodingCMD;

            try
            {
                answerInstruction = Read_Answer_Cmd(out byte payloadType, out byte[] payloadData, Logging);
                if (answerInstruction == null) { return UnknownStatus; }

                KVP cmd = answerInstruction.C_Command;
                // A null command and Exit are both treated as the server ending the session.
                if (cmd == null || cmd == LogonCmd.Exit) { ret = NamedPipe_KVP.Status.Exit; return ret; }

                if (cmd == Hello)
                {
                    KVP pt = PayloadType_KVP.Convert(payloadType);
                    Queue<string> qStr = SplitterQ(DecodePayloadAsString(pt, payloadData));
                    bool SeedSet = false;
                    while (qStr.Count > 0)
                    {
                        // Entries are key=value pairs, and the value is kept only when the entry
                        // splits into exactly two parts. For example, "CMTO=30" gives 30, while
                        // "A=b=c" or "SEED" gives an empty value.
                        string[] sSplit = qStr.Dequeue().Split('=');
                        string key = sSplit.Length > 0 ? sSplit[0] : string.Empty;
                        string value = sSplit.Length == 2 ? sSplit[1] : string.Empty;
                        if (key == "PROT")
                        {
                            ret = Protocol_Check(value, SupportedVersions, ref selectedProtocol);
                            if (ret != OK) { return ret; }
                            SessionProtocol = selectedProtocol;
                            // The protocol is acknowledged at once, with the chosen version,
                            // before the remaining entries are read. A version that is not
                            // supported returns before any ACK is sent.
                            Send_ACK(answerInstruction.Next(Hello), Join_w_ArgSplt(ret, Join_Key_Value("PROT", SessionProtocol)));
                        }
                        else if (key == "CDPG")
                        {
                            ret = Protocol_Codepage(value, SupportedCodepages, ref selectedCodePage);
                            if (ret != OK) { return ret; }
                            // The code page is only stored as a temporary value here; it is sent
                            // back in the CDPG entry of the identity below.
                            SessionCodepage_TMP = selectedCodePage;
                        }
                        else if (key == "SEED")
                        {
                            // Only the presence of SEED is recorded; its value is not used.
                            SeedSet = true;
                        }
                        else if (key == "CMTO")
                        {
                            if (int.TryParse(value, out int ival))
                            {
                                Srv_CmdTimeout = ival;
                            }
                        }
                        else if (key == "RDTO")
                        {
                            if (int.TryParse(value, out int ival))
                            {
                                Srv_RdTimeout = ival;
                            }
                        }
                        else if (key == "WRTO")
                        {
                            if (int.TryParse(value, out int ival))
                            {
                                Srv_WrTimeout = ival;
                            }
                        }
                    }  // while (qStr.Count > 0)

                    // all OK, now send identifier

                    answerInstruction = answerInstruction.Next(Hello);
                    string cifo;
                    try
                    {
                        // The identity is the machine name, process id and Windows account name,
                        // joined by '¦'. If any of these lookups throws, the identity becomes "?"
                        // so that the greeting can still go on.
                        cifo = Join_w_Splitter('¦',
                            Environment.MachineName,
                            Process.GetCurrentProcess().Id.ToString(),
                            System.Security.Principal.WindowsIdentity.GetCurrent().Name);
                    }
                    catch
                    {
                        cifo = "?";
                    }
                    // Split(',')[1] of the assembly full name is its " Version=…" part, so the
                    // comment entry carries the client assembly version.
                    List<string> identList =
                    [
                        Join_Key_Value("PROT", SessionProtocol),
                        Join_Key_Value("CDPG", SessionCodepage_TMP),
                        Join_Key_Value("CIFO", cifo),
                        Join_Key_Value("CMNT", "from FENVITO Avenue (" + Assembly.GetExecutingAssembly().FullName.Split(',')[1] + ")")
                    ];

                    // The HRST entry is added only when the server offered a SEED and the caller
                    // asked for admin mode.
                    if (SeedSet && AdminMode)
                    {
                        identList.Add(Join_Key_Value("HRST", "<hrst-key>"));
                    }
                    string sident = Join_w_ArgSplt(identList);
                    answerInstruction.SetParamsPayload(sident);
                    Send_Cmd(answerInstruction, Logging);
                    IPCAttribute statAttribute = TheIpcStatAttributesList.Count > 0 ? TheIpcStatAttributesList[0] : null;
                    // The first entry of TheIpcStatAttributesList, if there is one, is passed
                    // along to read the server's verdict on the identity.
                    answerInstruction = Read_Answer(ref payloadType, ref payloadData, Logging, false, statAttribute);
                    string sIdentQ = answerInstruction?.C_Command?.Value;
                    List<string> identAttribut = new(DecodePayloadAsString(PayloadTypeBase.Convert(payloadType), payloadData).Split('¦'));
                    // AdminMode is overwritten by the reply, so it is true only if the server's
                    // '¦'-separated answer contains "ADMM", whatever the constructor was given.
                    AdminMode = identAttribut.Contains("ADMM");
                    // State.Hello is set only when the reply command is the Acknowledgment. The
                    // returned value is errorcode in every case.
                    if (errorcode == OK && sIdentQ == Acknowledgment.Value)
                    {
                        currentState |= State.Hello;
                    }
                    ret = errorcode;
                }
                else if (cmd == LogonCmd.Status)
                {
                    DecodeStatus(payloadType, payloadData, Logging, out _);
                }
                else { return InvCommand; }
            }
            finally
            {
                if (answerInstruction != null && do_NackOnException)
                {
                    Send_ACK_NACK(ret, answerInstruction);
                }
            }
            return ret;
        }

        public KVP Logoff()
        {
            // Makes repeated Logoff calls return OK without sending again.
            if (currentState.HasFlag(State.Logoff))
            {
                return OK;
            }

            // On failure errorcode is left as it was, so the result can still be OK from an
            // earlier call.
            if (Send_Cmd_Stat_OkErr(new Instruction(LogonCmd.Logoff), out _, Logging))
            {
                currentState |= State.Logoff;
                errorcode = OK;
            }
            return errorcode;
        }

        #endregion

        #region SharedKey-Exchange
        public KVP Do_PublicKeyExchange()
        {
            status = KeyExchange.Fail;

            bool sendingOK = false;
            //Phase I: Send the Public Key
            using (MemoryStream ms = new())
            {
                // The key goes through a BinaryWriter, so the payload holds the key bytes as
                // written by BinaryWriter.Write(byte[]).
                new BinaryWriter(ms).Write(bob.PublicKey);
                Instruction cmd = new(IpcTimeAttendanceCmd.ExchangePublicKeys1);
                cmd.SetParamsPayload_PB(ms.ToArray());
                sendingOK = Send_Cmd_Stat_OkErr(cmd, out _, Logging);
            }

            // Phase II runs if sending reported success or status already shows Phase1 or OK;
            // otherwise the result is Error.
            if (sendingOK || status == KeyExchange.Phase1 || status == OK)
            {

                //Phase II: Get the Public peeer Key
                byte payloadType;
                byte[] payloadData;
                Instruction instruction = Read_Answer_Cmd(out payloadType, out payloadData, Logging);
                string s0 = instruction?.C_Command?.Value;

                PayloadTypeBase pt = PayloadTypeBase.Convert(payloadType);

                if (instruction?.C_Command == ExchangePublicKeys2)
                {
                    if (DecodePayload(pt, payloadData, out object value))
                    {
                        byte[] aliceKey = value as byte[];
                        if (aliceKey != null)
                        {
                            Guid id = Guid.Empty;
                            baPayloadServer = aliceKey;

                            // payload type 'AESK' without guid was originally sent by Fenvito server
                            byte[] aliceAesk = null;
                            // Two layouts are accepted. 156 bytes means a 16-byte Guid followed by
                            // a 140-byte key (16 + 140 = 156). 140 bytes is the key alone, and the
                            // Guid stays Empty. For any other length aliceAesk stays null, no peer
                            // is built, and status follows bob.IsCoupled.
                            if (aliceKey.Length == 156)
                            {
                                // with key exchange extension, the originally 'AESK' bytes started with Guid
                                aliceAesk = new byte[140];
                                using MemoryStream msAliceKey = new(baPayloadServer);
                                using BinaryReader brAliceKey = new(msAliceKey);
                                id = new Guid(brAliceKey.ReadBytes(16));
                                aliceAesk = brAliceKey.ReadBytes(140);
                            }
                            else if (aliceKey.Length == 140)
                            {
                                // talking to an old fenvito server, so AESK is as it was before
                                aliceAesk = baPayloadServer;
                            }

                            try
                            {
                                // Any exception from building or coupling the peer cryptor turns
                                // into KeyExchange.Fail rather than escaping.
                                if (aliceAesk != null)
                                {
                                    alice = new CryptorExt("Alice", aliceAesk, false) { Guid = id };
                                    bob.Couple(alice);
                                }
                                status = bob.IsCoupled ? KeyExchange.OK : KeyExchange.Fail;
                            }
                            catch
                            {
                                status = KeyExchange.Fail;
                            }
                        }
                        else
                        {
                            status = Error;
                        }
                    }
                    else
                    {
                        status = Error;
                    }

                    // The ACK is sent even when decoding failed. It is sent before the cryptor is
                    // attached to binStream.
                    bool ok = Send_ACK(instruction, KeyExchange.OK.Value);
                    if (bob.IsCoupled) { binStream.CryptoR = bob; }
                    // If not coupled, the earlier failure status is kept. If coupled, the result
                    // is OK when the ACK was sent and Error otherwise.
                    status = !bob.IsCoupled ? status : ok ? OK : Error;
                    if (bob.IsCoupled) { currentState |= State.SharedKey; }
                }
                else
                {
                    status = Error;
                }
            }
            else
            {
                status = Error;
            }
            Console_Splitter_WriteLine();

            return status;
        }

        #endregion

        /// <summary>
        /// Sends a command, optionally with a serialized object as its payload. It succeeds only
        /// when the status string splits on '¦' and its first element equals the command value. For
        /// example, a command value of "X" with status "X¦a¦b" gives the list [X, a, b] and OK.
        /// Every other case gives a null list and Error.
        /// </summary>
        public KVP Send_Cmd_StrList(Instruction Instruction, ISerialization DataObject, out List<string> StatusStrList, bool Logging)
        {
            if (DataObject != null)
            {
                Instruction.SetParamsPayload_PB(DataObject.Serialize(false));
            }

            KVP ret = Send_Cmd_Stat(Instruction, out var status, Logging);
            // The local status here is the out string from Send_Cmd_Stat, not the status field.
            if (ret == OK || ret == StatusAsString)
            {
                if (status?.Length > 0)
                {
                    StatusStrList = new List<string>(status.Split('¦'));
                    if (Instruction.C_Command.Value == StatusStrList[0])
                    {
                        return OK;
                    }
                }
            }

            StatusStrList = null;
            return Error;
        }

        /// <summary>
        /// Sets the status field to Error and replies with Failed, chained from the given
        /// instruction. A blank message is replaced by Error's numeric ID as an Int32 payload.
        /// </summary>
        public KVP Send_CmdFailed(Instruction instruction, string Message)
        {
            status = Error;
            Instruction si = instruction.Next(Failed);
            if (string.IsNullOrWhiteSpace(Message))
            {
                si.SetParamsPayload_PB(BitConverter.GetBytes(status.ID), PayloadTypeBase.Int32);
                return Send_Cmd_Stat(si, Logging);
            }
            else
            {
                return Send_Cmd_Stat(si, Message, Logging);
            }
        }

    } // CLASS: LogonZeitClient
}
