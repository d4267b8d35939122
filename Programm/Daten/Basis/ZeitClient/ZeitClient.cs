/*
 * Client-side commands for a time-attendance server reached over a named pipe. Each sending method
 * builds a protocol record (access codes, events, mandants, persons, terminals, balances), wraps
 * it in an Instruction and sends it through the LogonZeitClient held in _logonNpZeitClient.
 * Replies come back in one of two ways: an OK flag plus string fields read by index, or an
 * Evaluation_OkErr that yields the result status and any returned GUID, serial number or secret.
 * The list getters here only fill in defaults and delegate to the record readers in the support
 * part of the class. The sending methods assume LogonProcess has created _logonNpZeitClient, and
 * the mandant-scoped requests use MandantGuid, which Do_UseMandant sets on success.
 */
using Daten.Basis.IPC;
using Daten.Basis.RALVENOR;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace Daten.Basis.ZeitClient
{
    public sealed partial class ZeitClient : IIpcAttributesList
    {
        /// <summary>
        /// Set by LogonProcess after the greeting; it keeps the inner key-exchange loop there
        /// running while the exchange stays OK.
        /// </summary>
        private bool _handshake;
        /// <summary>
        /// Session object that LogonProcess builds over _npZeitClientStream. The command methods
        /// send through it, so it must exist before any call that talks to the server.
        /// </summary>
        private LogonZeitClient _logonNpZeitClient;
        /// <summary>
        /// Pipe stream opened by the constructor; Disconnect closes it when connected and sets it
        /// to null.
        /// </summary>
        private NamedPipeClientStream _npZeitClientStream;
        /// <summary>
        /// Public hook of type ReConnect_dlgt, which hands back a new ZeitClient through its out
        /// parameter.
        /// </summary>
        public ReConnect_dlgt ReConnect;
        /// <summary>
        /// Gate read by CheckPrivilegedAccess; while it is false, the L2 methods that call the
        /// check throw UnauthorizedAccessException.
        /// </summary>
        private bool privilegedAccess;
        /// <summary>
        /// Passed as the logging flag to the Send_Cmd and Read_Answer calls; the ACK calls pass
        /// false instead.
        /// </summary>
        private readonly bool _logging = true;
        /// <summary>
        /// Status of the last greeting or key exchange in LogonProcess, copied to Status by its
        /// finally block.
        /// </summary>
        private Daten.Basis.IPC.KVP _statusEx = Daten.Basis.IPC.NamedPipe_KVP.Status.None;
        /// <summary>
        /// Server name kept only when the constructor ended connected. Disconnect uses it to remove
        /// the net use mapping, and an empty value skips that step.
        /// </summary>
        private string server = "";

        #region IPCAttributesList
        /// <summary>
        /// The constructor adds to this list before each connect attempt, and LogonProcess copies
        /// it into every new LogonZeitClient.
        /// </summary>
        public List<IPCAttribute> TheIpcAttributesList { get; set; } = new List<IPCAttribute>();
        #endregion

        /// <summary>
        /// Mandant sent with person, balance, reporter and time requests. It stays empty until
        /// LogonProcess receives a mandant argument or Do_UseMandant succeeds.
        /// </summary>
        public Guid MandantGuid { get; set; } = Guid.Empty;

        /// <summary>
        /// Outcome of construction, logon or disconnect. Callers of Create must check it, because
        /// slot and connect failures are reported here rather than thrown.
        /// </summary>
        public Daten.Basis.IPC.KVP Status { get; internal set; } = Daten.Basis.IPC.NamedPipe_KVP.Status.None;

        /// <summary>
        /// Holds the IOException text wrapped as ?&lt;...&gt;? after a failed connect, or the slot
        /// error text; a successful connect clears it.
        /// </summary>
        public string StatusMessage { get; internal set; } = "";

        /// <summary>
        /// Asks the server to start an access-code scan for one person with status Active. OK is
        /// returned only for a success reply of exactly two fields, command and timeout; any other
        /// success shape, or an exception, returns InvStatus. AccessCodeGuid is set to Guid.Empty
        /// before sending, and data starts as an empty MandantPersonData.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_TriggerNewAccessCode(Guid PersonGuid, out Guid AccessCodeGuid, out string Timeout, out MandantPersonData data)
        {
            Daten.Basis.IPC.IpcTimeAttendanceCmd cmd = Daten.Basis.IPC.IpcTimeAttendanceCmd.TriggerACP_Scan;
            Daten.Basis.IPC.KVP status = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
            AccessCodeGuid = Guid.Empty;
            Timeout = null;
            data = new MandantPersonData();
            {
                try
                {
                    Daten.Basis.RALVENOR.Protocol_ASC1 asc1 = new Daten.Basis.RALVENOR.Protocol_ASC1()
                    {
                        PersonGuid = PersonGuid,
                        Status = eDS_Status.Active
                    };
                    var instruction = new Daten.Basis.IPC.Instruction(cmd);
                    instruction.SetParamsPayload_PB(asc1);
                    bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                    // A null answer is passed to Splitter as an empty string, so Splitter never
                    // receives null.
                    var responses = Daten.Basis.IPC.NamedPipeSupport.Splitter(answer ?? "");
                    if (Ok)
                    {
                        if (responses.Length == 2 && responses[0] == cmd.Value)
                        {
                            Timeout = responses[1];
                            return Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                        }
                    }
                    else
                    {
                        // Error replies carry the command in field 1 and the status code in field
                        // 2. A reply too short for these indexes throws, and the catch returns
                        // InvStatus.
                        if (responses[1] == cmd.Value)
                        {
                            status = Daten.Basis.IPC.KVP.Convert(responses[2]);
                            // Field 3 is copied to Timeout whenever the error reply has at least
                            // four fields.
                            if (responses.Length >= 4)
                            {
                                Timeout = responses[3];
                            }

                            // A five-field reply with the MXLZ marker in field 3 carries extra
                            // text in field 4. An eight-field reply names the person and mandant
                            // the scan belongs to. Other lengths leave data empty.
                            if (responses.Length == 5 && responses[3] == "MXLZ")
                            {
                                data.Aux = responses[4];
                            }
                            else if (responses.Length == 8)
                            {
                                // Fields 6 and 7 must be GUID strings. A malformed one throws
                                // FormatException, and the method then returns the status already
                                // taken from field 2.
                                data.PersonName = responses[4];
                                data.MandantName = responses[5];
                                data.PersonGuid = new Guid(responses[6]);
                                data.MandantGuid = new Guid(responses[7]);
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Exceptions are swallowed; the method returns whatever status was set before
                    // the failure.
                    string s = ex.Message;
                }
            }
            return status;
        }
        /// <summary>
        /// Polls the state of a pending access-code scan. A two-field success reply returns OK and
        /// the timeout. On an error reply only Busy is passed through as the result; every other
        /// server status returns InvStatus, even when Timeout and data were filled.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_QueryTrigger4NewAccessCode(out string Timeout, out MandantPersonData data)
        {
            Daten.Basis.IPC.IpcTimeAttendanceCmd cmd = Daten.Basis.IPC.IpcTimeAttendanceCmd.QueryACP_Scan;
            Daten.Basis.IPC.KVP status = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
            // Default timeout returned when no reply sets one.
            Timeout = "00:00:00";
            data = new MandantPersonData();
            {
                try
                {
                    Daten.Basis.RALVENOR.Protocol_ASC1 asc1 = new Daten.Basis.RALVENOR.Protocol_ASC1();
                    var instruction = new Daten.Basis.IPC.Instruction(cmd);
                    instruction.SetParamsPayload_PB(asc1);
                    bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                    var responses = Daten.Basis.IPC.NamedPipeSupport.Splitter(answer ?? "");
                    if (Ok)
                    {
                        if (responses.Length == 2 && responses[0] == cmd.Value)
                        {
                            Timeout = responses[1];
                            return Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                        }
                    }
                    else
                    {
                        if (responses[1] == cmd.Value)
                        {
                            Daten.Basis.IPC.KVP sts = Daten.Basis.IPC.KVP.Convert(responses[2]);
                            // Example: a four-field error reply whose field 2 decodes to Busy
                            // returns Busy, with Timeout taken from field 3.
                            if (sts == Daten.Basis.IPC.NamedPipe_KVP.Status.Busy)
                            {
                                status = sts;
                            }

                            if (responses.Length == 4)
                            {
                                Timeout = responses[3];
                            }
                            else if (responses.Length == 8)
                            {
                                Timeout = responses[3];
                                data.PersonName = responses[4];
                                data.MandantName = responses[5];
                                // An eight-field reply carries timeout, person name, mandant name
                                // and both GUIDs in fields 3 to 7. A malformed GUID throws, and
                                // the catch keeps the status decided above.
                                data.PersonGuid = new Guid(responses[6]);
                                data.MandantGuid = new Guid(responses[7]);
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    string s = ex.Message;
                }
            }
            return status;
        }


        /// <summary>
        /// Registers transponder number AccessCodeNr, with the given security element, as an active
        /// access code of the person. Evaluation_OkErr reads the OK flag and the answer and
        /// supplies the result status and any returned GUID. An exception yields InvStatus together
        /// with an empty GUID.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_AddTokenToPerson(Guid PersonGuid, ulong AccessCodeNr, Daten.Basis.RALVENOR.SecurityElement SecurityElement, out Guid AccessCodeGuid)
        {
            //	Liefert die GUID des Token zurück, oder leere GUID wenn ein Fehler auftritt
            try
            {
                Daten.Basis.RALVENOR.Protocol_ASC1 asc1 = new Daten.Basis.RALVENOR.Protocol_ASC1()
                {
                    PersonGuid = PersonGuid,
                    Transponder = AccessCodeNr,
                    Status = eDS_Status.Active,
                    Typ_SE = SecurityElement
                };
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.AddAccessCode);
                instruction.SetParamsPayload_PB(asc1);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(instruction, Ok, answer);
                AccessCodeGuid = evalResp.HasGuid ? evalResp.GUID : Guid.Empty;
                return evalResp.Result;
            }
            catch(Exception ex)
            {
                string s = ex.Message;
            }
            AccessCodeGuid = Guid.Empty;
            return Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
        }

        /// <summary>
        /// Sends ChangeAccessCode with code, person and new state. The result comes from the OK
        /// flag alone, so any failure maps to Error and the server's status detail is not returned.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_ChangeAccessCode(Guid AccessCodeGuid, Guid PersonGUID, eDS_Status State)
        {
            Daten.Basis.RALVENOR.Protocol_ASC1 asc1 = new Protocol_ASC1()
            {
                ACPGuid = AccessCodeGuid,
                PersonGuid = PersonGUID,
                Status = State
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.ChangeAccessCode);
            instruction.SetParamsPayload_PB(asc1);
            bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string _, _logging);
            return Ok ? Daten.Basis.IPC.NamedPipe_KVP.Status.OK : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
        }

        /// <summary>
        /// Same request as Do_ChangeAccessCode, but with the ChangeACP command;
        /// L2_Do_ChangeAccessCodePerson sends an identical request.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_ChangeAccessCodePerson(Guid AccessCodeGuid, Guid PersonGUID, eDS_Status State)
        {
            Daten.Basis.RALVENOR.Protocol_ASC1 asc1 = new Protocol_ASC1()
            {
                ACPGuid = AccessCodeGuid,
                PersonGuid = PersonGUID,
                Status = State
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.ChangeACP);
            instruction.SetParamsPayload_PB(asc1);
            bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string _, _logging);
            return Ok ? Daten.Basis.IPC.NamedPipe_KVP.Status.OK : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
        }

        /// <summary>
        /// Unlike the change methods, this one serializes the record itself and sends it as a Blob
        /// payload with the RemoveACP command.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_RemoveAccessCodePerson(Guid AccessCodeGuid, Guid PersonGuid)
        {
            Daten.Basis.RALVENOR.Protocol_ASC1 asc1 = new Protocol_ASC1()
            {
                ACPGuid = AccessCodeGuid,
                PersonGuid = PersonGuid
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.RemoveACP);
            instruction.SetParamsPayload_PB(asc1.Serialize(), Daten.Basis.IPC.PayloadTypeBase.Blob);
            bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string _, _logging);
            return Ok ? Daten.Basis.IPC.NamedPipe_KVP.Status.OK : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
        }

        /// <summary>
        /// Sends RemoveAccessCode with the status cast from -1. The status from Send_Cmd_Stat is
        /// returned as it is, not mapped to OK or Error. L2_Do_RemoveAccessCode builds the same
        /// request after its privilege check.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_RemoveAccessCode(Guid AccessCodeGUID, Guid PersonGUID)
        {
            Daten.Basis.RALVENOR.Protocol_ASC1 asc1 = new Protocol_ASC1()
            {
                ACPGuid = AccessCodeGUID,
                PersonGuid = PersonGUID,
                Status = (eDS_Status)(-1)
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.RemoveAccessCode);
            instruction.SetParamsPayload_PB(asc1.Serialize(), Daten.Basis.IPC.PayloadTypeBase.Blob);
            return _logonNpZeitClient.Send_Cmd_Stat(instruction, _logging);
        }

        /// <summary>
        /// Delegates to L2_Do_ChangeAccessCodePerson, passing the status cast from -1 with the
        /// ChangeACP command.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_RemoveToken(Guid AccessCodeGuid, Guid PersonGUID)
        {
            return L2_Do_ChangeAccessCodePerson(AccessCodeGuid, PersonGUID, (eDS_Status)(-1));
        }

        /// <summary>
        /// Cancels a running access-code scan; returns the OK flag and leaves Error null on
        /// success.
        /// </summary>
        public bool Do_CancelTokenScan(out string Error)
        {
            // On failure the error text is looked up from the numeric status ID in responses[1]. A
            // non-numeric or missing field gives the InvStatus text.
            bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.CancelACP_Scan), out string[] responses, _logging);
            Error = Ok ? null : (responses != null && responses.Length > 1 && int.TryParse(responses[1], out int statusId) ? Daten.Basis.IPC.KVP.GetByID(statusId).Value : Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus.Value);
            return Ok;
        }

        /// <summary>
        /// Throws UnauthorizedAccessException unless privilegedAccess is set; when it returns at
        /// all, it returns true.
        /// </summary>
        private bool CheckPrivilegedAccess()
        {
            if(!privilegedAccess)
            {
                throw new UnauthorizedAccessException();
            }
            return true;
        }

        #region Privileged

        /// <summary>
        /// Privileged form of Do_RemoveAccessCode. The check runs before the record is built, so a
        /// refused call sends nothing.
        /// </summary>
        public Daten.Basis.IPC.KVP L2_Do_RemoveAccessCode(Guid AccessCodeGUID, Guid PersonGUID)
        {
            CheckPrivilegedAccess();
            Daten.Basis.RALVENOR.Protocol_ASC1 asc1 = new Protocol_ASC1()
            {
                ACPGuid = AccessCodeGUID,
                PersonGuid = PersonGUID,
                Status = (eDS_Status)(-1)
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.RemoveAccessCode);
            instruction.SetParamsPayload_PB(asc1.Serialize(), Daten.Basis.IPC.PayloadTypeBase.Blob);
            return _logonNpZeitClient.Send_Cmd_Stat(instruction, _logging);
        }

        /// <summary>
        /// Runs the privilege check, then sends ChangeACP with status cast from -1 through
        /// L2_Do_ChangeAccessCodePerson.
        /// </summary>
        public Daten.Basis.IPC.KVP L2_Do_RemoveAccessCodePerson(Guid AccessCodeGuid, Guid PersonGUID)
        {
            CheckPrivilegedAccess();
            return L2_Do_ChangeAccessCodePerson(AccessCodeGuid, PersonGUID, (eDS_Status)(-1));
        }

        /// <summary>
        /// Makes no privilege check itself. Success is judged from the OK flag alone, as in
        /// Do_ChangeAccessCodePerson.
        /// </summary>
        public Daten.Basis.IPC.KVP L2_Do_ChangeAccessCodePerson(Guid AccessCodeGuid, Guid PersonGUID, eDS_Status State)
        {
            Daten.Basis.RALVENOR.Protocol_ASC1 asc1 = new Protocol_ASC1()
            {
                ACPGuid = AccessCodeGuid,
                PersonGuid = PersonGUID,
                Status = State
            };
            var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.ChangeACP);
            instruction.SetParamsPayload_PB(asc1);
            bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string _, _logging);
            return Ok ? Daten.Basis.IPC.NamedPipe_KVP.Status.OK : Daten.Basis.IPC.NamedPipe_KVP.Status.Error;
        }
        #endregion

        #region ListFetcher

        /// <summary>
        /// The Ex getters wrap a single GUID into the list form the record readers need, or pass
        /// the filters straight through to those readers in the support part.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_GetACP_RecordsEx(Guid PersGuid, out List<Protocol_AC01> Records, eTriState Aktiv = eTriState.Unset, eTriState Gesperrt = eTriState.Unset)
        {
            return Do_GetACP_Records(PersGuid, out Records, Aktiv, Gesperrt);
        }

        /// <summary>
        /// An unset mandant returns UnknownMandant without contacting the server.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_GetCurrentMandantRecordEx(out Protocol_MND1 MandantRecord, eTriState Aktiv = eTriState.Unset, eTriState Gesperrt = eTriState.Unset)
        {
            if (MandantGuid == Guid.Empty)
            {
                MandantRecord = null;
                return Daten.Basis.IPC.NamedPipe_KVP.Status.UnknownMandant;
            }
            return Do_GetMandantRecord(out MandantRecord, Aktiv, Gesperrt);
        }


        public Daten.Basis.IPC.KVP Do_GetEventListeEx(EventContext EvntContext, out List<Protocol_LST1> Records)
        {
            return Do_GetEventListe(out Records, EvntContext);
        }

        /// <summary>
        /// A one-element list passes ThrowExc_IfEmptyOrNullLength even when MandGuid is Guid.Empty.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_GetMandantRecordsEx(Guid MandGuid, out List<Protocol_MND1> Records, eTriState Aktiv = eTriState.Unset, eTriState Gesperrt = eTriState.Unset)
        {

            List<Guid> MandantGUIDs = new List<Guid>() { MandGuid };
            return Do_GetMandantRecords(MandantGUIDs, null, out Records, Aktiv, Gesperrt);
        }


        public Daten.Basis.IPC.KVP Do_GetTerminalRecordsEx(Guid TermGuid, out List<Protocol_TRM1> Records, eTriState Aktiv = eTriState.Unset, eTriState Gesperrt = eTriState.Unset)
        {

            List<Guid> TermGuids = new List<Guid>() { TermGuid };
            return Do_GetTerminalRecords(TermGuids, null, out Records, Aktiv, Gesperrt);
        }
        /// <summary>
        /// Unlike the other getters, the filters default to Aktiv True and Gesperrt False. An empty
        /// GUID returns InvalidData. A lookup that yields no record returns DatasetNotFound, even
        /// when the server status was OK.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_GetPersonRecordEx(Guid PersGuid, out Protocol_PSN1 PersonRecord, eTriState Aktiv = eTriState.True, eTriState Gesperrt = eTriState.False)
        {
            try
            {
                if (PersGuid == Guid.Empty)
                {
                    PersonRecord = null;
                    return Daten.Basis.IPC.NamedPipe_KVP.Status.InvalidData;
                }
                var s = Prvt_Do_GetPersonRecord(PersGuid, out PersonRecord, Aktiv, Gesperrt);
                return PersonRecord == null ? Daten.Basis.IPC.NamedPipe_KVP.Status.DatasetNotFound : s;
            }
            catch (BrokenPipeException ex)
            {
                // A broken pipe is reported as the BrokenPipe status; any other exception reaches
                // the caller.
                PersonRecord = null;
                return Daten.Basis.IPC.NamedPipe_KVP.Status.BrokenPipe;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Name goes to the server-side filter; Do_GetPersonRecords sends a null name as an empty
        /// string.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_GetPersonRecordsEx(Guid PersGuid, string Name, out List<Protocol_PSN1> Records, eTriState Aktiv = eTriState.Unset, eTriState Gesperrt = eTriState.Unset)
        {

            List<Guid> PersGUIDs = new List<Guid>() { PersGuid };
            return Do_GetPersonRecords(PersGUIDs, Name, out Records, Aktiv, Gesperrt);
        }

        /// <summary>
        /// An LfdNr of -1 is forwarded as the lower serial-number bound, and null dates are sent
        /// unset in the request.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_GetTimeRecordsEx(Guid guid, out List<Protocol_TR01> Records, DateTime? DateVon = null, DateTime? DateBis = null, int LfdNr = -1)
        {
            return Do_GetTimeRecords(guid, out Records, DateVon, DateBis, LfdNr);
        }

        /// <summary>
        /// Reduces the visual event list to GUID and name pairs. Records is an empty list, not
        /// null, whenever the fetch is not OK.
        /// </summary>
        public Daten.Basis.IPC.KVP Do_GetVisibleEventList(out List<KeyValuePair<Guid, string>> Records)
        {
            var answ = Do_GetEventListeEx(EventContext.VisualEventList, out List<Protocol_LST1> lst);
            Records = new List<KeyValuePair<Guid, string>>();
            if (answ == Daten.Basis.IPC.NamedPipe_KVP.Status.OK)
            {
                foreach (var item in lst)
                {
                    Records.Add(new KeyValuePair<Guid, string>(item.EventGuid, item.EventName));
                }
            }
            return answ;
        }


        #endregion

        #region Handler

        /// <summary>
        /// Adds an event. On OK, the server-assigned GUID and event number are written back into
        /// evt1 through ref, with Guid.Empty and 0 when the reply lacks them. Exceptions are
        /// rethrown, unlike in the change and remove variants.
        /// </summary>
        public bool Do_AddEvent(ref Protocol_EVT1 evt1, out Daten.Basis.IPC.KVP result)
        {
            result = Daten.Basis.IPC.NamedPipe_KVP.Status.UnknownStatus;
            try
            {
                Daten.Basis.IPC.Instruction instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.AddEvent);
                instruction.SetParamsPayload_PB(evt1);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(instruction.C_Command, Ok, answer);
                result = evalResp.Result;
                if (result == Daten.Basis.IPC.NamedPipe_KVP.Status.OK)
                {
                    evt1.EventGuid = evalResp.HasGuid ? evalResp.GUID : Guid.Empty;
                    evt1.EventNr = evalResp.HasEventNr ? evalResp.EventNr : 0;
                }
                // True only for OK; otherwise result holds the evaluated server status.
                return result == Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Sends the full event record with ChangeEvent. Exceptions are swallowed, so a failure
        /// before evaluation leaves UnknownStatus and returns false.
        /// </summary>
        public bool Do_ChangeEvent(Protocol_EVT1 evt1, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.UnknownStatus;
            try
            {
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.ChangeEvent);
                instruction.SetParamsPayload_PB(evt1);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(instruction.C_Command, Ok, answer);
                Result = evalResp.Result;
            }
            catch { };
            return Result == Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
        }

        /// <summary>
        /// Same flow as Do_ChangeEvent, with the RemoveEvent command.
        /// </summary>
        public bool Do_RemoveEvent(Protocol_EVT1 evt1, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.UnknownStatus;
            try
            {
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.RemoveEvent);
                instruction.SetParamsPayload_PB(evt1);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(instruction.C_Command, Ok, answer);
                Result = evalResp.Result;
            }
            catch { };
            return Result == Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
        }

        /// <summary>
        /// Sends the event record with the SetTimeRecord command. The return value is CmdOK from
        /// Evaluation_OkErr, while Result carries the evaluated status. An exception is converted
        /// by InspectException and gives false.
        /// </summary>
        public bool Do_Send_ChangeEvent(Protocol_EVT1 evt1, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.UnknownStatus;
            try
            {
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.SetTimeRecord);
                instruction.SetParamsPayload_PB(evt1);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(instruction.C_Command, Ok, answer);
                Result = evalResp.Result;
                return evalResp.CmdOK;
            }
            catch (Exception ex)
            {
                Result = Daten.Basis.IPC.NamedPipe_KVP.Status.InspectException(ex);
            }
            return false;
        }

        /// <summary>
        /// Uploads a local event list in two phases. The command goes out first; only if the server
        /// replies with exactly the ready header built below is the list streamed, in blocks of
        /// MaxRecordsPerDataBlock. Any other reply, or an exception, returns false.
        /// </summary>
        public bool Do_Send_Local_EventList(List<Protocol_LST1> ListLST1, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.UnknownStatus;
            try
            {
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.SetLocalEventList);
                // Expected reply: the command value, ReadData_Ready and the LST1 record name,
                // joined by the ¦ separator.
                string ReadyHeader = $"{instruction.C_Command}¦{Daten.Basis.IPC.IpcStatus.ReadData_Ready}¦{Protocol_LST1.NameStc}";
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(instruction.C_Command, Ok, answer);
                Result = evalResp.Result;
                if ((Result == Daten.Basis.IPC.NamedPipe_KVP.Status.OK) && (answer == ReadyHeader))
                {
                    // The ACK switches the exchange to SendData. The method reports true only when
                    // the ACK and SendRecords both succeed.
                    Ok = _logonNpZeitClient.Send_ACK(instruction.Next(Daten.Basis.IPC.IpcStatus.SendData), null, false);
                    // SendRecords stands to the left of &&, so it runs even when the ACK returned
                    // false.
                    return Daten.Basis.RALVENOR.TxRx_Helper<Protocol_LST1>.SendRecords(instruction, _logonNpZeitClient, ListLST1, Protocol_LST1.MaxRecordsPerDataBlock) && Ok;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Creates a mandant by full name. The out GUIDs are filled only when the reply carries a
        /// GUID, and the secret only when the reply has one. Without a GUID, or after an exception,
        /// both are Guid.Empty and the method returns false; Result keeps the evaluated status.
        /// </summary>
        public bool Do_AddMandant(string Vollname, out Guid MandantGuid, out Guid Secret, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.UnknownStatus;
            try
            {
                Protocol_MND1 mND = new Protocol_MND1
                {
                    Vollname = Vollname
                };
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.AddMandant);
                instruction.SetParamsPayload_PB(mND);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(instruction, Ok, answer);
                Result = evalResp.Result;
                if (evalResp.HasGuid)
                {
                    MandantGuid = evalResp.GUID;
                    Secret = evalResp.HasSecret ? evalResp.Secret : Guid.Empty;
                    return (Ok && Result == Daten.Basis.IPC.NamedPipe_KVP.Status.OK);
                }
            }
            catch { };
            MandantGuid = System.Guid.Empty;
            Secret = System.Guid.Empty;
            return false;
        }

        /// <summary>
        /// Change, query and remove share one reply check: success means the OK flag plus field 0
        /// equal to the command value.
        /// </summary>
        public bool Do_ChangeMandant(string Vollname, Guid MandantGuid, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
            try
            {
                Protocol_MND1 mND = new Protocol_MND1()
                {
                    GUID = MandantGuid,
                    Vollname = Vollname
                };
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.ChangeMandant);
                instruction.SetParamsPayload_PB(mND);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string[] responses, _logging);
                if (Ok && responses.Length >= 1 && responses[0] == instruction.C_Command.Value)
                {
                    Result = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                    return true;
                }
                else
                {
                    // On failure the status code is read from field 2. A shorter reply throws
                    // inside the try, and Result stays InvStatus.
                    Result = Daten.Basis.IPC.KVP.Convert(responses[2]);
                    return false;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Sends the same record as Do_ChangeMandant, with the QueryMandant command.
        /// </summary>
        public bool Do_QueryMandant(string Vollname, Guid MandantGuid, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
            try
            {
                Protocol_MND1 mND = new Protocol_MND1()
                {
                    GUID = MandantGuid,
                    Vollname = Vollname
                };
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.QueryMandant);
                instruction.SetParamsPayload_PB(mND);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string[] responses, _logging);
                if (Ok && responses.Length >= 1 && responses[0] == instruction.C_Command.Value)
                {
                    Result = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                    return true;
                }
                else
                {
                    Result = Daten.Basis.IPC.KVP.Convert(responses[2]);
                    return false;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Only the GUID is set in the record for removal.
        /// </summary>
        public bool Do_RemoveMandant(Guid MandantGuid, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
            try
            {
                Protocol_MND1 mND = new Protocol_MND1()
                {
                    GUID = MandantGuid
                };
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.RemoveMandant);
                instruction.SetParamsPayload_PB(mND);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string[] responses, _logging);
                if (Ok && responses.Length >= 1 && responses[0] == instruction.C_Command.Value)
                {
                    Result = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                    return true;
                }
                else
                {
                    Result = Daten.Basis.IPC.KVP.Convert(responses[2]);
                    return false;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Switches the session to a mandant. On success MandantGuid and MandantIsConnected are
        /// updated; every failure path leaves MandantIsConnected false.
        /// </summary>
        public bool Do_UseMandant(Guid mandantGuid, out Daten.Basis.IPC.KVP result)
        {
            result = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;

            // Fallback secret used when the database gives no usable key.
            Guid AdminSecret = GuidHelper.Full;
            var DbAdmSec = DbConnection.Current.getScalar("SELECT RalvenorMandantKey FROM personaleinrichtung LIMIT 1");
            if (DbAdmSec != null)
            {
                // The stored value is used as the secret only when it is exactly 16 bytes, the
                // size of a Guid; other lengths keep the fallback. The database query runs before
                // the try, so its exceptions reach the caller.
                byte[] bytes = (byte[])DbAdmSec;
                if (bytes.Length == 16)
                {
                    AdminSecret = new Guid(bytes);
                }
            }
            try
            {
                Protocol_MND1 mND = new Protocol_MND1()
                {
                    GUID = mandantGuid,
                    Secret = AdminSecret,
                    SecretValid = true
                };
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.UseMandant);
                instruction.SetParamsPayload_PB(mND);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string[] responses, _logging);
                if (Ok && responses.Length >= 1 && responses[0] == instruction.C_Command.Value)
                {
                    result = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                    MandantGuid = mandantGuid;
                    MandantIsConnected = true;
                    return true;
                }
                else
                {
                    result = Daten.Basis.IPC.KVP.Convert(responses[2]);
                    MandantIsConnected = false;
                    return false;
                }
            }
            catch { }
            MandantIsConnected = false;
            return false;
        }

        /// <summary>
        /// Adds a person to the current mandant, passing ForceNew to the server. On OK, the GUID
        /// and serial number LfdNr are returned. On PersonExists or PersonExistsNA, the existing
        /// GUID is returned with false. Other outcomes give Guid.Empty and LfdNr -1.
        /// </summary>
        public bool Do_AddPerson(string Vollname, out Guid PersonGuid, out Daten.Basis.IPC.KVP Result, out int LfdNr, bool ForceNew = false)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.UnknownStatus;
            LfdNr = -1;
            try
            {
                Protocol_PSN1 psN = new Protocol_PSN1()
                {
                    ForceNew = ForceNew,
                    Vollname = Vollname,
                    MandantGuid = MandantGuid
                };
                if (psN.MandantGuid == Guid.Empty)
                {
                    psN.MandantGuid = MandantGuid;
                }
                var cmd = Daten.Basis.IPC.IpcTimeAttendanceCmd.AddPerson;
                var instruction = new Daten.Basis.IPC.Instruction(cmd);
                instruction.SetParamsPayload_PB(psN);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(cmd, Ok, answer);
                Result = evalResp.Result;
                if (evalResp.HasGuid)
                {
                    PersonGuid = evalResp.GUID;
                    if (Ok && Result == Daten.Basis.IPC.NamedPipe_KVP.Status.OK)
                    {
                        LfdNr = evalResp.LfdNr;
                        return true;
                    }
                    if ((Result == Daten.Basis.IPC.NamedPipe_KVP.Status.PersonExists) || (Result == Daten.Basis.IPC.NamedPipe_KVP.Status.PersonExistsNA))
                    {
                        return false;
                    }
                }
            }
            catch { };
            PersonGuid = System.Guid.Empty;
            return false;
        }

        /// <summary>
        /// Renames a person. The evaluated reply is checked first; if that does not decide the
        /// outcome, the raw answer is split and matched against the success and error forms below.
        /// Exceptions are swallowed and give false.
        /// </summary>
        public bool Do_ChangePerson(string Vollname, Guid PersonGuid, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
            try
            {
                Protocol_PSN1 psN = new Protocol_PSN1()
                {
                    PersonGuid = PersonGuid,
                    MandantGuid = MandantGuid,
                    Vollname = Vollname
                };
                var cmd = Daten.Basis.IPC.IpcTimeAttendanceCmd.ChangePerson;
                var instruction = new Daten.Basis.IPC.Instruction(cmd);
                instruction.SetParamsPayload_PB(psN);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(cmd, Ok, answer);
                Result = evalResp.Result;
                if (evalResp.HasGuid)
                {
                    PersonGuid = evalResp.GUID;
                    if (Ok && Result == Daten.Basis.IPC.NamedPipe_KVP.Status.OK)
                    {
                        return true;
                    }
                    if (Result == Daten.Basis.IPC.NamedPipe_KVP.Status.PersonExists)
                    {
                        return false;
                    }
                }
                string[] strs = Daten.Basis.IPC.NamedPipeSupport.Splitter(answer);
                // Success forms: the command alone or with one more field, or three fields made of
                // command, GUID marker and a GUID.
                if (Ok && (strs[0] == cmd.Value))
                {
                    if (strs.Length <= 2)
                    {
                        Result = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                        return true;
                    }
                    else if (strs.Length == 3 && strs[1] == "GUID")
                    {
                        psN.PersonGuid = new Guid(strs[2]); // Setze die Server-seitig vergebene Personen GUID
                        Result = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                        return true;
                    }
                }
                // Error form of five fields: field 1 the command, field 2 the error code and field
                // 3 the GUID marker. Only the error code is decoded into Result.
                if (strs.Length==5 && (strs[1] == cmd.Value) && strs[3] == "GUID")
                {
                    Result = Daten.Basis.IPC.NamedPipe_KVP.DecodeError(strs[2]);
                }
            }
            catch (Exception) 
            {
            }
            return false;
        }

        /// <summary>
        /// Sets Aktiv with Gesperrt false, so RemovePerson sends ChangePerson rather than
        /// RemovePerson.
        /// </summary>
        public bool Do_ActivatePerson(Guid PersonGuid, bool Active, out Daten.Basis.IPC.KVP Result, out int LfdNr)
        {
            Protocol_PSN1 psN = new Protocol_PSN1()
            {
                PersonGuid = PersonGuid,
                MandantGuid = MandantGuid,
                Gesperrt = false,
                Aktiv = Active
            };
            return RemovePerson(psN, out Result, out LfdNr);
        }

        /// <summary>
        /// Marks the person inactive. Gesperrt is left at the record's default, which decides the
        /// command RemovePerson sends.
        /// </summary>
        public bool Do_RemovePerson(Guid PersonGuid, out Daten.Basis.IPC.KVP Result, out int LfdNr)
        {
            Protocol_PSN1 psN = new Protocol_PSN1()
            {
                PersonGuid = PersonGuid,
                MandantGuid = MandantGuid,
                Aktiv = false
            };
            return RemovePerson(psN, out Result, out LfdNr);
        }
        /// <summary>
        /// Success comes either from the evaluated status, with LfdNr taken from the reply, or from
        /// a raw reply whose field 0 is the command, where LfdNr stays -1. Otherwise the error code
        /// in field 2 is decoded. A shorter reply throws, and Result keeps the evaluated status.
        /// </summary>
        private bool RemovePerson(Protocol_PSN1 psn1, out Daten.Basis.IPC.KVP Result, out int LfdNr)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
            LfdNr = -1;
            try
            {
                // RemovePerson is sent only when Gesperrt is true; every other value sends
                // ChangePerson.
                var cmd = (psn1.Gesperrt == true) ? Daten.Basis.IPC.IpcTimeAttendanceCmd.RemovePerson : Daten.Basis.IPC.IpcTimeAttendanceCmd.ChangePerson;
                var instruction = new Daten.Basis.IPC.Instruction(cmd);
                instruction.SetParamsPayload_PB(psn1);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(cmd, Ok, answer);
                Result = evalResp.Result;
                if(evalResp.Result==Daten.Basis.IPC.NamedPipe_KVP.Status.OK)
                {
                    Result = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                    LfdNr = evalResp.LfdNr;
                    return true;
                }
                string[] strs = evalResp.StrArray;
                if (Ok && evalResp.StrArray.Length >= 1 && (strs[0] == cmd.Value))
                {
                    Result = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                    return true;
                }
                Result = strs.Length == 3 && strs[1] == cmd.Value ?
                  Daten.Basis.IPC.NamedPipe_KVP.DecodeError(strs[2]) :
                  Daten.Basis.IPC.NamedPipe_KVP.DecodeError(strs[2]);
            }
            catch { };
            return false;
        }

        /// <summary>
        /// Sends balance text for one person in the current mandant with the PersonSalden command;
        /// true only for an OK flag together with OK status.
        /// </summary>
        public bool Do_SetSalden(Guid PersonGuid, string SaldenText, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.UnknownStatus;
            try
            {
                Protocol_SLD1 sLD = new Protocol_SLD1()
                {
                    SaldenText = SaldenText,
                    PersonGuid = PersonGuid,
                    MandantGuid = MandantGuid
                };
                if (sLD.MandantGuid == Guid.Empty)
                {
                    sLD.MandantGuid = MandantGuid;
                }
                var cmd = Daten.Basis.IPC.IpcTimeAttendanceCmd.PersonSalden;
                var instruction = new Daten.Basis.IPC.Instruction(cmd);
                instruction.SetParamsPayload_PB(sLD);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(cmd, Ok, answer);
                Result = evalResp.Result;
                if (Ok && Result == Daten.Basis.IPC.NamedPipe_KVP.Status.OK)
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Creates a terminal by name. TerminalGuid is filled only when the reply carries a GUID;
        /// otherwise it is Guid.Empty and the method returns false.
        /// </summary>
        public bool Do_AddTerminal(string Name, out Guid TerminalGuid, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.UnknownStatus;
            try
            {
                Protocol_TRM1 tRM = new Protocol_TRM1()
                {
                    Name = Name
                };
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.AddTerminal);
                instruction.SetParamsPayload_PB(tRM);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string answer, _logging);
                var evalResp = new Evaluation_OkErr(instruction, Ok, answer);
                Result = evalResp.Result;
                if (evalResp.HasGuid)
                {
                    TerminalGuid = evalResp.GUID;
                    return (Ok && Result == Daten.Basis.IPC.NamedPipe_KVP.Status.OK);
                }
            }
            catch { }
            TerminalGuid = System.Guid.Empty;
            return false;
        }

        /// <summary>
        /// Terminal change and remove use the same field-0 success check and field-2 error decoding
        /// as the mandant methods.
        /// </summary>
        public bool Do_ChangeTerminal(string Name, Guid TerminalGuid, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
            try
            {
                Protocol_TRM1 tRM = new Protocol_TRM1()
                {
                    GUID = TerminalGuid,
                    Name = Name
                };
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.ChangeTerminal);
                instruction.SetParamsPayload_PB(tRM);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string[] responses, _logging);
                if (Ok && responses.Length >= 1 && responses[0] == instruction.C_Command.Value)
                {
                    Result = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                    return true;
                }
                else
                {
                    Result = Daten.Basis.IPC.KVP.Convert(responses[2]);
                    return false;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Removal sends only the terminal GUID in the record.
        /// </summary>
        public bool Do_RemoveTerminal(Guid TerminalGuid, out Daten.Basis.IPC.KVP Result)
        {
            Result = Daten.Basis.IPC.NamedPipe_KVP.Status.InvStatus;
            try
            {
                Protocol_TRM1 tRM = new Protocol_TRM1()
                {
                    GUID = TerminalGuid
                };
                var instruction = new Daten.Basis.IPC.Instruction(Daten.Basis.IPC.IpcTimeAttendanceCmd.RemoveTerminal);
                instruction.SetParamsPayload_PB(tRM);
                bool Ok = _logonNpZeitClient.Send_Cmd_Stat_OkErr(instruction, out string[] responses, _logging);
                if (Ok && responses.Length >= 1 && responses[0] == instruction.C_Command.Value)
                {
                    Result = Daten.Basis.IPC.NamedPipe_KVP.Status.OK;
                    return true;
                }
                else
                {
                    Result = Daten.Basis.IPC.KVP.Convert(responses[2]);
                    return false;
                }
            }
            catch { }
            return false;
        }
        #endregion

    }
}
