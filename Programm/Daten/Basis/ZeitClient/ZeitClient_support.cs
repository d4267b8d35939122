/*
 * Connection, logon and bulk-read machinery behind the command methods. The private constructor,
 * reached through Create, asks an info pipe for a free slot and connects a NamedPipeClientStream
 * to it with retries, reporting slot and connect failures through Status. LogonProcess then builds
 * a LogonZeitClient over that stream and repeats greeting and public key exchange until the
 * shared-key state is reached. List reads follow one sequence: send a request record, check the
 * header for SendData and the expected record type, ACK with ReadData_Ready, then let RecordReader
 * pull blob blocks that DecodeRecords turns into records. Disconnect, Ping and Force_Disconnect
 * tear the session down and clear MandantIsConnected.
 */
using Daten.Basis.IPC;
using Daten.Basis.RALVENOR;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Text;
using System.Threading;


namespace Daten.Basis.ZeitClient
{
    public sealed partial class ZeitClient
    {
        public static readonly Guid TemporalMandantGuid = new Guid("7c9e6679-7425-40de-944b-e07fc1f90ae7");

        /// <summary>
        /// Signature for the ReConnect field: the handler returns the replacement client through
        /// newZeitClient.
        /// </summary>
        public delegate void ReConnect_dlgt(out ZeitClient newZeitClient);

        /// <summary>
        /// Decoder signature used by RecordReader. It turns one blob into a list and reports,
        /// through idx, the value echoed back in the ACK.
        /// </summary>
        public delegate TResult RecordReaderFunc<out TResult>(byte[] arg, out int idx) where TResult : IList;

        /// <summary>
        /// Person and mandant details that the access-code scan methods fill from error replies.
        /// </summary>
        public struct MandantPersonData
        {
            public Guid PersonGuid;
            public Guid MandantGuid;
            public string PersonName;
            public string MandantName;
            public string Aux;

            /// <summary>
            /// Explicit constructor, so new MandantPersonData() starts with empty strings.
            /// default(MandantPersonData) and array elements skip it and hold null strings.
            /// </summary>
            public MandantPersonData()
            {
                Aux = "";
                PersonName = "";
                MandantName = "";
                PersonGuid = Guid.Empty;
                MandantGuid = Guid.Empty;
            }
        }

        /// <summary>
        /// Failing to find a slot or to connect sets Status and returns normally; only exceptions
        /// outside the connect attempts are logged and rethrown. On success Status is OK and server
        /// records the host for Disconnect.
        /// </summary>
        private ZeitClient(string Server, string PipeNameZeitclient, int ConnectionTimeout = 3000)
        {
            string freeSlot = "?";
            // The slot pipes and the info pipe share this base. For example, PipeNameZeitclient
            // Zeit with slot 3 gives the prefix followed by Zeit\Slot3, and the info pipe is
            // Zeit\Slot_Info under the same prefix.
            string pipeBaseName = "VALNEFEN\\" + PipeNameZeitclient + "\\Slot";
            NpInfoClient infoClient = new NpInfoClient(pipeBaseName + "_Info");
            string methodName = MethodNameHelper.CallerMemberName(this, ".ctor");
            NamedPipeSupport.Enter_Method(methodName, null, null);
            // Up to ten attempts. A busy or missing slot costs a one-second sleep each, so a
            // server without free slots is tried for roughly ten seconds.
            for (int attempt = 0; attempt < 10; attempt++)
            {
                int slotIndex = 0;
                freeSlot = infoClient.GetFreeSlot(Server, out Daten.Basis.IPC.KVP slotStatus, ref slotIndex);
                // Bad credentials or an unknown server end the attempts at once with that status.
                if (slotStatus == Daten.Basis.IPC.NamedPipe_KVP.Status.WrongCredentials || slotStatus == Daten.Basis.IPC.NamedPipe_KVP.Status.ServerNotFound)
                {
                    Status = slotStatus;
                    NamedPipeSupport.Leave_Method(methodName, null, null);
                    return;
                }
                // An empty reply, or one starting with ?, means no slot is free. The reply stays
                // in freeSlot for the error check after the loop.
                if (freeSlot.Length == 0 || freeSlot.StartsWith("?"))
                {
                    Thread.Sleep(1000);
                    continue;
                }
                // Slot text is appended directly to the base name.
                string pipeName = pipeBaseName + freeSlot;
                NamedPipeSupport.Notify_Method(methodName, "Pipename=" + pipeName, null);
                try
                {
                    // A new stream is created on every attempt that got a slot.
                    _npZeitClientStream = new NamedPipeClientStream(Server, pipeName, PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous, TokenImpersonationLevel.None, HandleInheritability.Inheritable);
                    TheIpcAttributesList.Add(Logon_CommandIPCAttribute.A);
                    try
                    {
                        // A timeout moves on to the next attempt without changing StatusMessage.
                        _npZeitClientStream.Connect(ConnectionTimeout);
                        StatusMessage = "";
                        break;
                    }
                    catch (TimeoutException)
                    {
                        continue;
                    }
                    catch (IOException ioEx)
                    {
                        StatusMessage = "?<" + ioEx.Message + ">?";
                        // For this specific HRESULT one "net use" logon is tried and then a single
                        // reconnect. If that connects, the loop ends as after a first connect.
                        if (ioEx.HResult == -2147023570 && NetUse4NamedPipeServer(Server, "RALVENOR <password>", false))
                        {
                            try
                            {
                                _npZeitClientStream.Connect(ConnectionTimeout);
                                StatusMessage = "";
                                break;
                            }
                            catch (Exception retryEx)
                            {
                                string s = retryEx.Message;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Other exceptions are logged through Catch_Method and rethrown, so no
                    // instance is returned.
                    NamedPipeSupport.Catch_Method(methodName, ex, null);
                    throw ex;
                }
            }
            // A slot reply of the form ?<...>? that mentions Benutzername or Server becomes
            // WrongCredentials or ServerNotFound. StatusMessage gets the reply without its leading
            // two characters.
            if (freeSlot.StartsWith("?<") && freeSlot.EndsWith(">?") && (freeSlot.Contains("Benutzername") || freeSlot.Contains("Server")))
            {
                Status = freeSlot.Contains("Benutzername") ? Daten.Basis.IPC.NamedPipe_KVP.Status.WrongCredentials : Daten.Basis.IPC.NamedPipe_KVP.Status.ServerNotFound;
                StatusMessage = freeSlot.Substring(2, freeSlot.Length - 2);
                NamedPipeSupport.Leave_Method(methodName, null, null);
                return;
            }
            // Otherwise the result depends only on whether the stream ended up connected; ten
            // failed attempts give NotConnected.
            Status = (_npZeitClientStream?.IsConnected ?? false) ? Daten.Basis.IPC.NamedPipe_KVP.Status.OK : Daten.Basis.IPC.NamedPipe_KVP.Status.NotConnected;
            server = Status == Daten.Basis.IPC.NamedPipe_KVP.Status.OK ? Server : "";
            NamedPipeSupport.Leave_Method(methodName, null, null);
        }

        /// <summary>
        /// The finalizer attempts a full disconnect and ignores any exception from it.
        /// </summary>
        ~ZeitClient()
        {
            try
            {
                Disconnect(true);
            }
            catch
            {
            }
        }

        #region Supporting methods
        /// <summary>
        /// The only way to construct the client. The returned instance must be checked through
        /// Status before LogonProcess.
        /// </summary>
        public static ZeitClient Create(string Server, string Name, int ConnectionTimeout = 3000)
        {
            return new ZeitClient(Server, Name, ConnectionTimeout);
        }

        /// <summary>
        /// Sendet einen Testbefehl an den Zeit Server.
        /// </summary>
        public bool Ping()
        {
            // Null-conditional call: without a logon client the comparison is false, so Ping
            // reports failure and clears MandantIsConnected.
            bool Ok = (_logonNpZeitClient?.Ping() == Daten.Basis.IPC.NamedPipe_KVP.Status.OK);
            if (Ok == false)
            {
                MandantIsConnected = false;
            }
            return Ok;
        }

        /// <summary>
        /// Disconnect all possible connections to the Zeit-Server named pipes.
        /// </summary>
        public bool Disconnect(bool SendStatus = true)
        {
            // With SendStatus, the session is finished and the logon client dropped. Without it,
            // as from Force_Disconnect, the logon client stays assigned while the stream is
            // closed. Status is OK after a normal run and InvStatus if any step throws.
            MandantIsConnected = false;
            try
            {
                if (SendStatus == true)
                {
                    _logonNpZeitClient?.Finish();
                    _logonNpZeitClient = null;
                }
                Trace.WriteLine("ZeitClient::Disconnect START");
                if (_npZeitClientStream != null)
                {
                    if (_npZeitClientStream.IsConnected == true)
                    {
                        _npZeitClientStream.Close();
                    }
                    _npZeitClientStream = null;
                }
                // Removes the net use mapping only for a server the constructor connected to.
                if (!String.IsNullOrWhiteSpace(server))
                {
                    NetUse4NamedPipeServer(server, "", true);
                }
                Trace.WriteLine("ZeitClient::Disconnect OK");
                Status = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                return true;
            }
            catch
            {
                Trace.WriteLine("ZeitClient::Disconnect FAIL");
                Status = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
                return false;
            }
        }

        /// <summary>
        /// Client beantragt logoff vom Zeit Server
        /// </summary>
        public Daten.Basis.IPC.KVP Do_Logoff()
        {
            // Needs the logon client created by LogonProcess; without it the call throws
            // NullReferenceException.
            return _logonNpZeitClient.Logoff();
        }

        /// <summary>
        /// Full disconnect with session finish; returns true whatever Disconnect reported.
        /// </summary>
        public bool Exit_EX()
        {
            Disconnect(true);
            return true;
        }


        /// <summary>
        /// Test variant of the logon loop. It returns true on every path, so the outcome must be
        /// read from Status.
        /// </summary>
        public bool LogonProcess4Test()
        {
            bool go = true;
            bool handshake;
            Daten.Basis.IPC.KVP statusEx;
            do
            {
                // The second constructor argument is true here; LogonProcess passes its AdminMode
                // in this position.
                _logonNpZeitClient = new LogonZeitClient(_npZeitClientStream, go);
                statusEx = Do_Greetings();
                handshake = (statusEx == Daten.Basis.IPC.NamedPipe_KVP.Status.OK);
                if (handshake == true)
                {
                    // The codepage agreed during the greeting becomes active only after a
                    // successful greeting.
                    _logonNpZeitClient.SessionCodepage = _logonNpZeitClient.SessionCodepage_TMP;
                }
                while (handshake == true)
                {
                    if (statusEx == Daten.Basis.IPC.NamedPipe_KVP.Status.Exit)
                    {
                        Status = statusEx;
                        Disconnect(true);
                        return true;
                    }
                    NamedPipeSupport.Console_Splitter_WriteLine();
                    statusEx = Do_ExchangePublicKeys();
                    if ((statusEx == Daten.Basis.IPC.NamedPipe_KVP.Status.OK) ||
                        (statusEx == Daten.Basis.IPC.NamedPipe_KVP.KeyExchange.OK))
                    {
                        if (_logonNpZeitClient.CurrentState == LogonZeitClient.State.Hello_SharedKey)
                        {
                            Status = statusEx;
                            return true;
                        }
                    }
                    NamedPipeSupport.Console_Splitter_WriteLine();
                    if (statusEx != Daten.Basis.IPC.NamedPipe_KVP.Status.Exit)
                    {
                        // Only an OK exchange greets again; a failed one ends the loop with its
                        // status.
                        handshake = (statusEx == Daten.Basis.IPC.NamedPipe_KVP.Status.OK) ||
                            (statusEx == Daten.Basis.IPC.NamedPipe_KVP.KeyExchange.OK);
                        break;
                    }
                    Status = statusEx;
                    Disconnect(true);
                }
            } while (handshake == true);
            // Reached when the greeting fails or an exchange ends the loop; Status keeps that
            // status.
            Status = statusEx;
            return true;
        }

        /// <summary>
        /// Führt den Schlüsselaustausch mit dem verbundenen LogonZeitClient aus.
        /// </summary>
        /// <param name="RalvenorMandantGuid">Mandant per Public GUID auswählen</param>
        /// <returns>Das gelungene Handshake</returns>
        public bool LogonProcess(Guid? RalvenorMandantGuid, bool testModus = false, bool AdminMode = false)
        {
            // Returns false when there is no stream, when the greeting fails or when an exchange
            // fails. Returns true at the Hello_SharedKey state or after an Exit. The finally block
            // copies the last greeting or exchange status into Status on every exit, including
            // exceptions.
            if (testModus)
            {
                return LogonProcess4Test();
            }
            if (_npZeitClientStream == null) { return false; }
            // A supplied mandant replaces MandantGuid before logon; null keeps the current value.
            if (RalvenorMandantGuid != null) { MandantGuid = (Guid)RalvenorMandantGuid; }
            try
            {
                while (true)
                {
                    _logonNpZeitClient = new LogonZeitClient(_npZeitClientStream, AdminMode);
                    // Each new session gets a copy of the client's attribute list, plus the status
                    // attribute, before the greeting.
                    _logonNpZeitClient.TheIpcAttributesList.AddRange(this.TheIpcAttributesList);
                    _logonNpZeitClient.TheIpcStatAttributesList.Add(StatusIPCAttribute.A);
                    _statusEx = Do_Greetings();
                    _handshake = (_statusEx == Daten.Basis.IPC.NamedPipe_KVP.Status.OK);
                    if (!_handshake) 
                    {
                        return false;
                    }
                    _logonNpZeitClient.SessionCodepage = _logonNpZeitClient.SessionCodepage_TMP;
                    // Each round sends one key exchange. Exit disconnects and goes round again,
                    // which returns at the Exit check. A failed exchange ends the logon as a failed
                    // greeting does; an OK exchange without the complete state breaks to the outer
                    // loop and starts a new logon.
                    while (_handshake == true)
                    {
                        if (_statusEx == Daten.Basis.IPC.NamedPipe_KVP.Status.Exit)
                        {
                            Disconnect(true);
                            return true;
                        }
                        NamedPipeSupport.Console_Splitter_WriteLine();
                        _statusEx = Do_ExchangePublicKeys();
                        if ((_statusEx == Daten.Basis.IPC.NamedPipe_KVP.Status.OK) ||
                            (_statusEx == Daten.Basis.IPC.NamedPipe_KVP.KeyExchange.OK))
                        {
                            if (_logonNpZeitClient.CurrentState == LogonZeitClient.State.Hello_SharedKey)
                            {
                                return true;
                            }
                        }
                        NamedPipeSupport.Console_Splitter_WriteLine();
                        if (_statusEx == Daten.Basis.IPC.NamedPipe_KVP.Status.Exit)
                        {
                            Disconnect(true);
                        }
                        else if ((_statusEx != Daten.Basis.IPC.NamedPipe_KVP.Status.OK) &&
                            (_statusEx != Daten.Basis.IPC.NamedPipe_KVP.KeyExchange.OK))
                        {
                            return false;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(NamedPipeSupport.NPTag + $"NpClt::Process::Exception {ex}");
                throw;
            }
            finally
            {
                Status = _statusEx;
            }
        }
        #region NetUser
        /// <summary>
        /// Runs net.exe use to map a connection to the server, or with Delete to remove it. Names
        /// containing spaces, tabs, line breaks, quotes or slashes are refused before the command
        /// line is built. Returns whether the process started, not its exit code, and waits at most
        /// five seconds.
        /// </summary>
        public static bool NetUse4NamedPipeServer(string Server, string Credits = "", bool Delete = false)
        {
            try
            {
                if (Server != null && Server.IndexOfAny(new[] { ' ', '\t', '\r', '\n', '"', '/' }) >= 0)
                {
                    return false;
                }
                // For example, Server srv with Delete gives USE /DELETE \\srv. Without Delete, the
                // credits follow /USER: and the mapping is not persisted.
                string arguments = Delete ? $@" USE /DELETE \\{Server}" : $@" USE \\{Server} /USER:{Credits} /PERSISTENT:NO";
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    Arguments = arguments,
                    CreateNoWindow = true,
                    FileName = "net.exe",
                    UseShellExecute = false
                };
                using (System.Diagnostics.Process process = new System.Diagnostics.Process()
                {
                    StartInfo = psi
                })
                {
                    bool b = process.Start();
                    process.WaitForExit(5000);
                    return b;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Forwards a failure notice for the instruction to the server through the logon client.
        /// </summary>
        public void Send_CmdFailed(Instruction instruction, string message = null)
        {
            _logonNpZeitClient.Send_CmdFailed(instruction, message);
        }


        #endregion
        #region RecordReader

        private Daten.Basis.IPC.KVP Do_ExchangePublicKeys()
        {
            return _logonNpZeitClient.Do_PublicKeyExchange();
        }

        /// <summary>
        /// Fetches the access-code records of one person. The requested status is derived from the
        /// filters: gesperrt True asks for Undefined; otherwise aktiv True asks for Active and
        /// anything else for Inactive. After the read, the list is filtered again on the client.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_GetACP_Records(Guid PersGUID, out List<Protocol_AC01> records, eTriState aktiv = eTriState.Unset, eTriState gesperrt = eTriState.Unset)
        {
            records = null;
            Daten.Basis.IPC.KVP status = Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
            Daten.Basis.RALVENOR.Protocol_AC01 PSN0 = new Daten.Basis.RALVENOR.Protocol_AC01()
            {
                PersonGUID = PersGUID
            };
            if (gesperrt == eTriState.True)
            {
                PSN0.ACPStatus = eDS_Status.Undefined;
            }
            else
            {
                PSN0.ACPStatus = aktiv == eTriState.True ? eDS_Status.Active : eDS_Status.Inactive;
            }
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.GetACex);
            var answer = _logonNpZeitClient.Send_Cmd_StrList(instruction, PSN0, out List<string> Header, _logging);
            // The header must announce SendData and the AC01 record type. Otherwise no ACK is sent
            // and the result is Error.
            if (Header != null && Header.Contains(Daten.Basis.IPC.IpcStatus.SendData.Value) && Header.Contains(Daten.Basis.RALVENOR.Protocol_AC01.NameStc))
            {
                // Confirming ReadData_Ready starts the data phase. After a failed ACK,
                // RecordReader is not called and records stays null.
                status = _logonNpZeitClient.Send_ACK(instruction.Next(Daten.Basis.IPC.IpcStatus.ReadData_Ready), null, false) ? answer : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
                if (status != Daten.Basis.IPC.NamedPipe_KVP.Status.Error)
                {
                    status = RecordReader<Daten.Basis.RALVENOR.Protocol_AC01>(DecodeRecords<Daten.Basis.RALVENOR.Protocol_AC01>, out records);
                    if (records != null)
                    {
                        if (records.Count > 0)
                        {
                            List<Daten.Basis.RALVENOR.Protocol_AC01> list = null;
                            // Example: aktiv True with gesperrt True keeps the active records and
                            // appends those with Undefined status. With both filters Unset, the
                            // server list is returned unchanged.
                            if (aktiv != eTriState.Unset)
                            {
                                list = records.Where((Daten.Basis.RALVENOR.Protocol_AC01 a) => a.IsActive == (aktiv == eTriState.True)).ToList();
                            }
                            if (gesperrt == eTriState.True)
                            {
                                (list ?? (list = new List<Daten.Basis.RALVENOR.Protocol_AC01>())).AddRange(records.
                                    Where((Daten.Basis.RALVENOR.Protocol_AC01 a) => a.ACPStatus == eDS_Status.Undefined));
                            }
                            if (list != null) { records = list; }
                        }
                    }
                }
            }
            else
            {
                status = Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
            }
            return status;
        }

        /// <summary>
        /// Reads the event list chosen by context: VisualEventList and GlobalEventList map to their
        /// own commands, every other value to the local list. No request record is sent.
        /// </summary>
        private Daten.Basis.IPC.KVP Do_GetEventListe(out List<Daten.Basis.RALVENOR.Protocol_LST1> records, EventContext eventContext = EventContext.LocalEventList)
        {
            records = null;
            Daten.Basis.IPC.KVP status = Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
            try
            {
                Daten.Basis.IPC.Instruction instruction;
                if (eventContext == EventContext.VisualEventList)
                {
                    instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.GetVisualEventList);
                }
                else
                {
                    instruction = new Daten.Basis.IPC.Instruction(eventContext == EventContext.GlobalEventList ? Daten.Basis.IPC.IpcTimeAttendanceCmd.GetGlobalEventList : Daten.Basis.IPC.IpcTimeAttendanceCmd.GetLocalEventList);
                }
                // The answer status becomes the result only if the header, ACK and read all
                // succeed.
                var answer = _logonNpZeitClient.Send_Cmd_StrList(instruction, null, out List<string> Header, _logging);
                if (Header != null && Header.Contains(Daten.Basis.IPC.IpcStatus.SendData.Value) && Header.Contains(Daten.Basis.RALVENOR.Protocol_LST1.NameStc))
                {
                    status = _logonNpZeitClient.Send_ACK(instruction.Next(Daten.Basis.IPC.IpcStatus.ReadData_Ready), null, false) ? answer : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
                    if (status != Daten.Basis.IPC.NamedPipe_KVP.Status.Error)
                    {
                        status = RecordReader<Daten.Basis.RALVENOR.Protocol_LST1>(DecodeRecords<Daten.Basis.RALVENOR.Protocol_LST1>, out records);
                    }
                }
                else
                {
                    status = Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
                }
            } // end of try
            catch (PipeDoesNotRespondException)
            {
                // Any failure while reading forces a disconnect without session finish and reports
                // PipeErrorDisconnectionForced.
                status = Force_Disconnect();
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                status = Force_Disconnect();
            }
            return status;
        }

        /// <summary>
        /// Closes the stream and the net use mapping but keeps the logon client; the returned
        /// status tells callers the session was cut.
        /// </summary>
        private Daten.Basis.IPC.KVP Force_Disconnect()
        {
            this.Disconnect(false);
            return Daten.Basis.IPC.NamedPipe_KVP.Status.PipeErrorDisconnectionForced;
        }

        /// <summary>
        /// Uses the current MandantGuid and keeps only the first record, and only when the status
        /// is OK.
        /// </summary>
        private Daten.Basis.IPC.KVP Do_GetMandantRecord(out Daten.Basis.RALVENOR.Protocol_MND1 mandantRecord, eTriState aktiv = eTriState.Unset, eTriState gesperrt = eTriState.Unset)
        {
            var s = Do_GetMandantRecordsEx(this.MandantGuid, out List<Daten.Basis.RALVENOR.Protocol_MND1> records, aktiv, gesperrt);
            mandantRecord = (s == Daten.Basis.IPC.NamedPipe_KVP.Status.OK && records?.Count > 0) ? records[0] : null;
            return s;
        }

        private Daten.Basis.IPC.KVP Do_GetMandantRecords(List<Guid> MandantGUIDs, string Name, out List<Protocol_MND1> records, eTriState aktiv = eTriState.Unset, eTriState gesperrt = eTriState.Unset)
        {
            // A null or empty GUID list throws before anything is sent.
            ThrowExc_IfEmptyOrNullLength(MandantGUIDs);
            records = null;
            Daten.Basis.IPC.KVP status = Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
            var rq1 = new Daten.Basis.RALVENOR.Protocol_RQ03
            {
                Name = Name,
                Aktiv = aktiv,
                Gesperrt = gesperrt,
                MandantGUIDs = MandantGUIDs
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.GetMandants);
            var answer = _logonNpZeitClient.Send_Cmd_StrList(instruction, rq1, out List<string> Header, _logging);
            if (Header != null && Header.Contains(Daten.Basis.IPC.IpcStatus.SendData.Value) && Header.Contains(Daten.Basis.RALVENOR.Protocol_MND1.NameStc))
            {
                bool Ok = _logonNpZeitClient.Send_ACK(instruction.Next(Daten.Basis.IPC.IpcStatus.ReadData_Ready), null, false);
                status = Ok ? answer : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
                if (status != Daten.Basis.IPC.NamedPipe_KVP.Status.Error)
                {
                    status = RecordReader<Daten.Basis.RALVENOR.Protocol_MND1>(DecodeRecords<Daten.Basis.RALVENOR.Protocol_MND1>, out records);
                }
            }
            return status;
        }

        /// <summary>
        /// Sends ListActiveReporters for the current mandant and reads PSN1 records with the same
        /// header, ACK and read sequence as the other getters.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_GetActiveReportersRecords(out List<Protocol_PSN1> records)
        {
            records = null;
            Daten.Basis.IPC.KVP status = Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
            Daten.Basis.RALVENOR.Protocol_RQ04 rq1 = new Daten.Basis.RALVENOR.Protocol_RQ04
            {
                MandantGuid = this.MandantGuid
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.ListActiveReporters);
            var answer = _logonNpZeitClient.Send_Cmd_StrList(instruction, rq1, out List<string> Header, _logging);
            if (Header != null && Header.Contains(Daten.Basis.IPC.IpcStatus.SendData.Value) && Header.Contains(Daten.Basis.RALVENOR.Protocol_PSN1.NameStc))
            {
                status = _logonNpZeitClient.Send_ACK(instruction.Next(Daten.Basis.IPC.IpcStatus.ReadData_Ready), null, false) ? answer : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
                if (status != Daten.Basis.IPC.NamedPipe_KVP.Status.Error)
                {
                    status = RecordReader<Daten.Basis.RALVENOR.Protocol_PSN1>(DecodeRecords<Daten.Basis.RALVENOR.Protocol_PSN1>, out records);
                }
            }
            return status;
        }


        /// <summary>
        /// Fragt die Lizenz-Objekte beim Server-Programm ab
        /// </summary>
        public Daten.Basis.IPC.KVP Do_QueryLicensedObjects(out int LizensiertePersonen, out string Typ)
        {
            // Accepts only a four-field reply: command, E_Data marker, a whole-number count and a
            // type text. Any other reply gives Error, with a count of 0 and an empty type.
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.QueryLicensedObjects);
            bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
            string[] A = NamedPipeSupport.Splitter(answer ?? "");
            if(Ok && A != null && A.Length==4 && A[0]== instruction.C_Command.Value&& A[1]== Daten.Basis.IPC.IpcStatus.E_Data.Value
                && int.TryParse(A[2],out LizensiertePersonen))
            {
                Typ = A[3];
                return Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
            }
            Typ = "";
            LizensiertePersonen = 0;
            return Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
        }

        /// <summary>
        /// Fragt die Lizenzen ab
        /// </summary>
        public Daten.Basis.IPC.KVP Do_QueryLicenses(out int AnzahlLizenzen, out string LicenseMode)
        {
            // Expects two fields: the command and an EDAT-encoded value. That value is split; the
            // first part is parsed as the license count and the second, if present, becomes the
            // mode. A null key or an unparsable count gives Error.
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.QueryLicenses);
            bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
            string[] A = NamedPipeSupport.Splitter(answer ?? "");
            if(Ok && A != null && A.Length==2&& A[0]== instruction.C_Command.Value)
            {
                var kvp = NamedPipeSupport.Decode_EDAT(A[1]);
                if (kvp.Key != null)
                {
                    var A1 = NamedPipeSupport.SplitValues(kvp.Value);
                    LicenseMode = A1.Length > 1 ? A1[1] : "";
                    if (int.TryParse(A1[0], out AnzahlLizenzen))
                    {
                        return Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                    }
                }
            }
            LicenseMode = "";
            AnzahlLizenzen = 0;
            return Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
        }


        private Daten.Basis.IPC.KVP Do_GetPersonRecords(List<Guid> PersGUIDs, string Name, out List<Protocol_PSN1> records, eTriState aktiv = eTriState.Unset, eTriState gesperrt = eTriState.Unset)
        {
            ThrowExc_IfEmptyOrNullLength(PersGUIDs);
            records = null;
            Daten.Basis.IPC.KVP status = Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
            // In admin mode the request targets GuidHelper.Full instead of the current mandant,
            // and a null name is sent as an empty string.
            Daten.Basis.RALVENOR.Protocol_RQ02 rq1 = new Daten.Basis.RALVENOR.Protocol_RQ02
            {
                MandGUID = _logonNpZeitClient.AdminMode ? GuidHelper.Full : this.MandantGuid,
                Name = Name == null ? "" : Name,
                Aktiv = aktiv,
                Gesperrt = gesperrt,
                UserGUIDs = PersGUIDs
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.GetPersons);
            var answer = _logonNpZeitClient.Send_Cmd_StrList(instruction, rq1, out List<string> Header, _logging);
            if (Header != null && Header.Contains(Daten.Basis.IPC.IpcStatus.SendData.Value) && Header.Contains(Daten.Basis.RALVENOR.Protocol_PSN1.NameStc))
            {
                status = _logonNpZeitClient.Send_ACK(instruction.Next(Daten.Basis.IPC.IpcStatus.ReadData_Ready), null, false) ? answer : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
                if (status != Daten.Basis.IPC.NamedPipe_KVP.Status.Error)
                {
                    status = RecordReader<Daten.Basis.RALVENOR.Protocol_PSN1>(DecodeRecords<Daten.Basis.RALVENOR.Protocol_PSN1>, out records);
                }
            }
            else
            {
                return status;
            }
            return status;
        }

        /// <summary>
        /// Single-person lookup: returns the first record on OK, otherwise null, with the status
        /// from the list read.
        /// </summary>
        private Daten.Basis.IPC.KVP Prvt_Do_GetPersonRecord(Guid PersonGuid, out Protocol_PSN1 personRecord, eTriState aktiv = eTriState.Unset, eTriState gesperrt = eTriState.Unset)
        {
            var s = Do_GetPersonRecords(new List<Guid>(1) { PersonGuid }, null, out List<Daten.Basis.RALVENOR.Protocol_PSN1> records, aktiv, gesperrt);
            personRecord = (s == Daten.Basis.IPC.NamedPipe_KVP.Status.OK && records?.Count > 0) ? records[0] : null;
            return s;
        }

        /// <summary>
        /// The GUID list must be non-null and non-empty; the TRM1 request itself carries the name
        /// and both filters.
        /// </summary>
        private Daten.Basis.IPC.KVP Do_GetTerminalRecords(List<Guid> TerminalGUIDs, string Name, out List<Protocol_TRM1> records, eTriState aktiv = eTriState.Unset, eTriState gesperrt = eTriState.Unset)
        {
            ThrowExc_IfEmptyOrNullLength(TerminalGUIDs);
            records = null;
            Daten.Basis.IPC.KVP status = Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
            Daten.Basis.RALVENOR.Protocol_TRM1 rq1 = new Daten.Basis.RALVENOR.Protocol_TRM1
            {
                Name = Name == null ? "" : Name,
                Aktiv = aktiv,
                Gesperrt = gesperrt
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.ListTerminals);
            var answer = _logonNpZeitClient.Send_Cmd_StrList(instruction, rq1, out List<string> Header, _logging);
            if (Header != null && Header.Contains(Daten.Basis.IPC.IpcStatus.SendData.Value) && Header.Contains(Daten.Basis.RALVENOR.Protocol_TRM1.NameStc))
            {
                status = _logonNpZeitClient.Send_ACK(instruction.Next(Daten.Basis.IPC.IpcStatus.ReadData_Ready), null, false) ? answer : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
                if (status != Daten.Basis.IPC.NamedPipe_KVP.Status.Error)
                {
                    status = RecordReader<Daten.Basis.RALVENOR.Protocol_TRM1>(DecodeRecords<Daten.Basis.RALVENOR.Protocol_TRM1>, out records);
                }
            }
            else
            {
                return status;
            }
            return status;
        }

        /// <summary>
        /// Time records for one person, from serial number LfdNr on, between optional start and end
        /// dates. Admin mode again widens the mandant to GuidHelper.Full.
        /// </summary>
        private Daten.Basis.IPC.KVP Do_GetTimeRecords(Guid PersGUID, out List<Protocol_TR01> Records, DateTime? Anfang = null, DateTime? Ende = null, int LfdNr = -1, eTriState aktiv = eTriState.Unset)
        {
            Records = null;
            Daten.Basis.IPC.KVP status = Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
            Daten.Basis.RALVENOR.Protocol_RQ01 rq1 = new Daten.Basis.RALVENOR.Protocol_RQ01
            {
                MandGUID = _logonNpZeitClient.AdminMode ? GuidHelper.Full : this.MandantGuid,
                LfdNrMin = LfdNr,
                UserGUID = PersGUID,
                StartTermin = Anfang,
                EndTermin = Ende,
                Typ = ZeitRecordTyp.ZerUnset
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.GetTimeRecords);
            var answer = _logonNpZeitClient.Send_Cmd_StrList(instruction, rq1, out List<string> Header, _logging);
            if (Header != null && Header.Contains(Daten.Basis.IPC.IpcStatus.SendData.Value) && Header.Contains(Daten.Basis.RALVENOR.Protocol_TR01.NameStc))
            {
                status = _logonNpZeitClient.Send_ACK(instruction.Next(Daten.Basis.IPC.IpcStatus.ReadData_Ready), null, false) ? answer : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
                if (status != Daten.Basis.IPC.NamedPipe_KVP.Status.Error)
                {
                    status = RecordReader<Daten.Basis.RALVENOR.Protocol_TR01>(DecodeRecords<Daten.Basis.RALVENOR.Protocol_TR01>, out Records);
                }
            }
            else
            {
                status = Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
            }

            return status;
        }

        /// <summary>
        /// Maps a missing logon client, or a null greeting result, to NullObject so callers always
        /// compare against a status.
        /// </summary>
        private Daten.Basis.IPC.KVP Do_Greetings()
        {
            if (_logonNpZeitClient == null) { return Daten.Basis.IPC.NamedPipe_KVP.Status.NullObject; }
            return _logonNpZeitClient.Do_Greetings() ?? Daten.Basis.IPC.NamedPipe_KVP.Status.NullObject;
        }
        /// <summary>
        /// Reads blob blocks until a single SendData block or the last fragment arrives: SendData
        /// replaces the list, while SendDataFragment and SendDataLastFrgmnt append to it. A
        /// non-blob payload or any other command stops with WrongPayload and null Records, without
        /// an ACK. Each accepted block is ACKed with the status and the decoder's idx in hex.
        /// </summary>
        private Daten.Basis.IPC.KVP RecordReader<T>(RecordReaderFunc<List<T>> RecordReaderFunc, out List<T> Records) where T : ISerialization
        {
            if (RecordReaderFunc == null) { throw new ArgumentNullException(nameof(RecordReaderFunc)); }
            Daten.Basis.IPC.KVP status = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
            Records = new List<T>();
            Byte TypeByte = default;
            Byte[] Message = default;
            bool EndOfData = false;
            bool Busy = true;
            while (Busy && (Records != null))
            {
                var Cmd = _logonNpZeitClient.Read_Answer(ref TypeByte, ref Message, _logging);
                // A null answer ends the loop with status OK and whatever records were gathered so
                // far.
                if (Cmd == null) { break; }
                int idx = -1;
                Daten.Basis.IPC.KVP cmd = Cmd.C_Command;
                if ((status == Daten.Basis.IPC.NamedPipe_KVP.Status.OK) && (PayloadTypeBase.Convert(TypeByte) == PayloadTypeBase.Blob))
                {
                    if (cmd == Daten.Basis.IPC.IpcStatus.SendData)
                    {
                        if (Message != null)
                        {
                            Records = RecordReaderFunc(Message, out idx);
                        }
                        Busy = false;
                    }
                    else if ((cmd == Daten.Basis.IPC.IpcStatus.SendDataFragment) ||
                        (EndOfData = cmd == Daten.Basis.IPC.IpcStatus.SendDataLastFrgmnt))
                    {
                        if (Message != null)
                        {
                            Records.AddRange(RecordReaderFunc(Message, out idx));
                        }
                        // EndOfData is assigned only when the command is not SendDataFragment,
                        // because || stops early. It becomes true on the last fragment and ends
                        // the loop.
                        Busy = !EndOfData;
                    }
                    else
                    {
                        status = Daten.Basis.IPC.NamedPipe_KVP.Status.WrongPayload;
                        Records = null;
                        break;
                    }
                }
                else
                {
                    status = Daten.Basis.IPC.NamedPipe_KVP.Status.WrongPayload;
                    Records = null;
                    break;
                }
                // Example: idx 26 is sent as 1A. An idx of -1, left when no message was decoded,
                // is sent as FFFFFFFF.
                _logonNpZeitClient.Send_ACK_NACK(status, Cmd, idx.ToString("X"), false);
            }
            return status;
        }
        /// <summary>
        /// Blob layout: an int32 index for the ACK, an int32 record count, then for each record an
        /// int32 length followed by that many bytes. Records whose Deserialize returns false are
        /// skipped.
        /// </summary>
        private static List<T> DecodeRecords<T>(byte[] payload, out int idx) where T : ISerialization, new()
        {
            using (MemoryStream ms = new MemoryStream(payload))
            {
                BinaryReader rdr = new BinaryReader(ms);
                int next = rdr.ReadInt32();
                idx = next;
                int n = rdr.ReadInt32();
                long remaining = ms.Length - ms.Position;
                // Capacity is capped by the bytes left, since each record needs at least a 4-byte
                // length. For example, a count of 1000 with 40 bytes left reserves 10 slots. A
                // negative count reserves none, and the loop does not run.
                int capacity = n < 0 ? 0 : (int)Math.Min(n, remaining / sizeof(int));
                List<T> records = new List<T>(capacity);
                for (int i = 0; i < n; i++)
                {
                    int len = rdr.ReadInt32();
                    T rcrd = new T();
                    if (rcrd.Deserialize(rdr.ReadBytes(len)))
                    {
                        records.Add(rcrd);
                    }
                }
                return records;
            }
        }
        #endregion
        #region MiscPartial
        /// <summary>
        /// Null until LogonProcess has created the logon client.
        /// </summary>
        public LogonData LogonData
        {
            get
            {
                return _logonNpZeitClient?.LogonData;
            }
        }
        /// <summary>
        /// Set by Do_UseMandant; cleared by Disconnect, by a failed Ping and by a failed
        /// Do_UseMandant.
        /// </summary>
        public bool MandantIsConnected { get; set; }
        /// <summary>
        /// Guards the list getters: null throws ArgumentNullException, and an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void ThrowExc_IfEmptyOrNullLength(IList List)
        {
            if (List == null) { throw new ArgumentNullException(); }
            if (List.Count == 0) { throw new ArgumentOutOfRangeException(); }
        }
        #endregion
    }
}
