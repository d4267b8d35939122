using System;
using System.Collections.Generic;

using Daten.Basis.RALVENOR;

namespace Daten.Basis.IPC
{
    /// <summary>
    /// Range of IPC commands
    /// </summary>
    public class CmdSet
    {
        /// <summary>
        /// Both bounds are inclusive, so a set built with Offset 9 covers ten codes, e.g. Min 1010
        /// gives 1010 to 1019.
        /// </summary>
        private readonly int max, min;
        /// <summary>
        /// IPCCmd lookup for range
        /// </summary>
        /// <param name="Min">Minimum</param>
        /// <param name="Offset">Offset</param>
        public CmdSet(int Min, int Offset)
        {
            min = Min;
            max = Min + Offset;
        }
        /// <summary>
        /// Test if IpcCmd is in range
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        public bool Contains(KVP Value)
        {
            // A null command is never in any set, so callers can test replies without a null check
            // of their own.
            return !(Value is null) && InRange(Value.ID);
        }
        /// <summary>
        /// Verify Range
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public bool InRange(int Key)
        {
            // Inclusive on both ends; the code at Min + Offset still belongs to this set.
            return Key >= min && Key <= max;
        }
    }
    /// <summary>
    /// Basis für IpC-Kommandos der Zeiterfassung
    /// </summary>
    [Ralvenor_CommandIPC, Ralvenor_StatusIPC, StatusIPC]
    public class IpcTimeAttendanceCmd : KVP
    {
        /// <summary>
        /// Default Basis
        /// </summary>
        public const int baseValue = 1000; 
        /// <summary>
        /// Private so the command list stays closed: every code exists only as one of the static
        /// fields below, each pairing a numeric ID with a four-character token.
        /// </summary>
        private IpcTimeAttendanceCmd(int Key, string Value) : base(Key, Value, null) { /* nothing to do */ }

        #region Crypto
        /// <summary>
        /// Block für IPC-Kommandos betreff der Public Key Exchange
        /// </summary>
        public static readonly int SecKey_Cmd = 1000; 
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet SecKey_CmdSet = new(SecKey_Cmd, 9);
        /// <summary>
        /// XPK1 - Exchange Public Keys 1
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ExchangePublicKeys1 = new(SecKey_Cmd + 1, "XPK1");
        /// <summary>
        /// XPK2 - Exchange Public Keys 2
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ExchangePublicKeys2 = new(SecKey_Cmd + 2, "XPK2"); 
        #endregion

        #region TimeRecord
        /// <summary>
        /// Block für IPC-Kommandos betreff der Zeitbuchungen
        /// </summary>
        public static readonly int TimeRecord_Cmd = 1010;
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet TimeRecord_CmdSet = new(TimeRecord_Cmd, 9);
        /// <summary>
        /// Get Time Records
        /// </summary>
        public static readonly IpcTimeAttendanceCmd GetTimeRecords = new(TimeRecord_Cmd, "GREC");
        /// <summary>
        /// Set Time Records
        /// </summary>
        public static readonly IpcTimeAttendanceCmd SetTimeRecord = new(TimeRecord_Cmd + 1, "SREC");
        #endregion

        #region Mandant
        /// <summary>
        /// Block für IPC-Kommandos betreff Mandant
        /// </summary>
        public static readonly int Mandant_Cmd = 1020;
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet Mandant_CmdSet = new(Mandant_Cmd, 9);
        /// <summary>
        /// Add Mandant command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd AddMandant = new(Mandant_Cmd, "AMND");
        /// <summary>
        /// Change Mandant command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ChangeMandant = new(Mandant_Cmd + 1, "CMND");
        /// <summary>
        /// Remove Mandant command
        /// </summary>
        [Restricted]
        public static readonly IpcTimeAttendanceCmd RemoveMandant = new(Mandant_Cmd + 2, "RMND");
        /// <summary>
        /// List Mandants command
        /// </summary>
        [Restricted]
        public static readonly IpcTimeAttendanceCmd ListMandants = new(Mandant_Cmd + 3, "LMND");
        /// <summary>
        /// Use Mandant command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd UseMandant = new(Mandant_Cmd + 4, "UMND");
        /// <summary>
        /// Get Mandants command
        /// </summary>
        [Restricted]
        public static readonly IpcTimeAttendanceCmd GetMandants = new(Mandant_Cmd + 5, "GMND");
        /// <summary>
        /// Query Mandant
        /// </summary>
        public static readonly IpcTimeAttendanceCmd QueryMandant = new(Mandant_Cmd + 6, "QMND");
        #endregion

        #region Person
        /// <summary>
        /// Block für IPC-Kommandos betreff Person
        /// </summary>
        public static readonly int Person_Cmd = 1030;
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet Person_CmdSet = new(Person_Cmd, 9);
        /// <summary>
        /// Add Person command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd AddPerson = new(Person_Cmd, "APSN");
        /// <summary>
        /// Change Person command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ChangePerson = new(Person_Cmd + 1, "CPSN");
        /// <summary>
        /// Remove Person command
        /// </summary>
        [Restricted]
        public static readonly IpcTimeAttendanceCmd RemovePerson = new(Person_Cmd + 2, "RPSN");
        /// <summary>
        /// List Persons command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ListPersons = new(Person_Cmd + 3, "LPSN");
        /// <summary>
        /// Use Person command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd UsePerson = new(Person_Cmd + 4, "UPSN");
        /// <summary>
        /// Get Persons command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd GetPersons = new(Person_Cmd + 5, "GPSN");
        /// <summary>
        /// Query Person
        /// </summary>
        public static readonly IpcTimeAttendanceCmd QueryPerson = new(Person_Cmd + 6, "QPSN");
        /// <summary>
        /// Get Salden
        /// </summary>
        public static readonly IpcTimeAttendanceCmd PersonSalden = new(Person_Cmd + 9, "PNSD");
        /// <summary>
        /// List active reporters
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ListActiveReporters = new(Person_Cmd + 9, "LARP");
        #endregion

        #region Event
        /// <summary>
        /// Block für IPC-Kommandos betreff Event
        /// </summary>
        public static readonly int Event_Cmd = 1040;
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet Event_CmdSet = new(Event_Cmd, 9);
        /// <summary>
        /// Add Event command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd AddEvent = new(Event_Cmd, "AEVT");
        /// <summary>
        /// Change Event command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ChangeEvent = new(Event_Cmd + 1, "CEVT");
        /// <summary>
        /// Remove Event command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd RemoveEvent = new(Event_Cmd + 2, "REVT");
        /// <summary>
        /// List Events command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ListEvents = new(Event_Cmd + 3, "LEVT");
        /// <summary>
        /// Use Event command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd UseEvent = new(Event_Cmd + 4, "UEVT");
        /// <summary>
        /// Get global Event list command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd GetGlobalEventList = new(Event_Cmd + 5, "GGEL");
        /// <summary>
        /// Get visual Event list command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd GetVisualEventList = new(Event_Cmd + 6, "GVEL");
        /// <summary>
        /// Get locale Event list command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd GetLocalEventList = new(Event_Cmd + 7, "GLEL");
        /// <summary>
        /// Set locale Event list command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd SetLocalEventList = new(Event_Cmd + 8, "SLEL");
        /// <summary>
        /// Update Events command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd UpdateEvents = new(Event_Cmd + 9, "LPEV");       
        #endregion

        #region AccessCode
        /// <summary>
        /// Block für IPC-Kommandos betreff AccessCode
        /// </summary>
        public static readonly int AccessCode_Cmd = 1050;
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet AccessCode_CmdSet = new(AccessCode_Cmd, 9);
        /// <summary>
        /// Add AccessCode command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd AddAccessCode = new(AccessCode_Cmd, "AASC");
        /// <summary>
        /// Change AccessCode command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ChangeAccessCode = new(AccessCode_Cmd + 1, "CASC");
        /// <summary>
        /// Remove AccessCode command
        /// </summary>
        [Restricted]
        public static readonly IpcTimeAttendanceCmd RemoveAccessCode = new(AccessCode_Cmd + 2, "RASC");
        /// <summary>
        /// List AccessCode command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ListAccessCodes = new(AccessCode_Cmd + 3, "LASC");
        /// <summary>
        /// Use AccessCode command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd UseAccessCode = new(AccessCode_Cmd + 4, "UASC");
        #endregion

        #region AC-Scan
        /// <summary>
        /// Block für IPC-Kommandos betreff ACP
        /// </summary>
        public static readonly int ACP_Cmd = 1060;
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet ACP_CmdSet = new(ACP_Cmd, 9);
        /// <summary>
        /// Add AC-Point command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd AddACP = new(ACP_Cmd, "AACP");
        /// <summary>
        /// Change AC-Point command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ChangeACP = new(ACP_Cmd + 1, "CACP");
        /// <summary>
        /// Remove AC-Point command
        /// </summary>
        [Restricted]
        public static readonly IpcTimeAttendanceCmd RemoveACP = new(ACP_Cmd + 2, "RACP");
        /// <summary>
        /// List AC-Point command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ListACPs = new(ACP_Cmd + 3, "LSCP");
        /// <summary>
        /// Use AC-Point command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd UseACP = new(ACP_Cmd + 4, "UACP");

        /// <summary>
        /// Trigger AC-Scan command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd TriggerACP_Scan = new(ACP_Cmd + 5, "TACP");
        /// <summary>
        /// Cancel AC-Scan command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd CancelACP_Scan = new(ACP_Cmd + 6, "XACP");
        /// <summary>
        /// Query AC-Scan command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd QueryACP_Scan = new(ACP_Cmd + 7, "QACP");
        #endregion

        #region AC-Access
        /// <summary>
        /// Block für IPC-Kommandos betreff ACPrivileges
        /// </summary>
        public static readonly int ACex_Cmd = 1070;
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet ACex_CmdSet = new(ACex_Cmd, 9);
        /// <summary>
        /// Get AccessMatrix command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd GetACex = new(ACex_Cmd, "0AC0");
        /// <summary>
        /// Set AccessMatrix command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd SetACex = new(ACex_Cmd + 1, "0AC1");  
        #endregion

        #region License
        /// <summary>
        /// Block für IPC-Kommandos betreff Lizenzen
        /// </summary>
        public static readonly int License_Cmd = 1080;
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet License_CmdSet = new(License_Cmd, 9);
        /// <summary>
        /// Query Licenses command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd QueryLicenses = new(License_Cmd, "QLCS");
        /// <summary>
        /// Query Licensed Objects command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd QueryLicensedObjects = new(License_Cmd + 1, "QLOB");
        #endregion

        #region Terminal
        /// <summary>
        /// Block für IPC-Kommandos betreff Terminals
        /// </summary>
        public static readonly int Terminal_Cmd = 1100;
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet Terminal_CmdSet = new(Terminal_Cmd, 9);
        /// <summary>
        /// Add Terminal command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd AddTerminal = new(Terminal_Cmd, "ATRM");
        /// <summary>
        /// Change Terminal command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ChangeTerminal = new(Terminal_Cmd + 1, "CTRM");
        /// <summary>
        /// Remove Terminal command
        /// </summary>
        [Restricted]
        public static readonly IpcTimeAttendanceCmd RemoveTerminal = new(Terminal_Cmd + 2, "RTRM");
        /// <summary>
        /// List Terminals command
        /// </summary>
        public static readonly IpcTimeAttendanceCmd ListTerminals = new(Terminal_Cmd + 3, "LTRM");
        #endregion

        #region Flight mode
        /// <summary>
        /// Block für IPC-Kommandos betreff FlightMode
        /// </summary>
        public static readonly int FlightMode_Cmd = 1090;
        /// <summary>
        /// IPCCmd lookup for cmd
        /// </summary>
        public static readonly CmdSet FlightMode_CmdSet = new(FlightMode_Cmd, 9);
        /// <summary>
        /// Set Flight Mode
        /// </summary>
        public static readonly IpcTimeAttendanceCmd FlightMode = new(FlightMode_Cmd + 9, "FLGT");
    }
    #endregion


    /// <summary>
    /// Generische Auswertung von OK & Err
    /// </summary>
    public class Evaluation_OkErr
    {
        /// <summary>
        /// Generischer Konstruktor
        /// </summary>
        /// <param name="instruction">Erstes Element des Strings vergleichen</param>
        /// <param name="status">Direkten OK-Status vergleichen</param>
        /// <param name="StatusStr">Auszuwertender String</param>
        public Evaluation_OkErr(Instruction instruction, bool status, string StatusStr): this(instruction.C_Command, status, StatusStr) { /* nothing to do */ }

        /// <summary>
        /// Gespiegelter Array
        /// </summary>
        public readonly string[] StrArray = Array.Empty<string>();
        /// <summary>
        /// Direktzugriff auf StrArray
        /// </summary>
        /// <param name="i">Index inkl. bias</param>
        /// <returns>Element von StrArray</returns>
        public string this[int i]
        {
            get
            {
                // Bias shifts the caller's index onto StrArray; with Bias -1 index 0 maps to
                // element 1, with Bias -3 index 0 maps to element 3, so the caller skips the
                // header fields of the reply.
                int b = i - Bias;
                // The lifted comparison with a null StrArray yields false, so a missing array ends
                // in the exception below rather than a null dereference.
                if (b > -1 && b < StrArray?.Length)
                {
                    return StrArray[b];
                }
                // Any index that falls outside StrArray after the bias is applied throws instead
                // of returning null.
                throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Length von StrArray
        /// </summary>
        public int Length { get => StrArray?.Length ?? 0; }

        /// <summary>
        /// Globale ID
        /// </summary>
        public Guid GUID { get; private set; } = Guid.Empty; // GUID
        /// <summary>
        /// Ergebnis
        /// </summary>
        public KVP Result { get; private set; } = NamedPipe_KVP.Status.UnknownStatus; // C_Result
        /// <summary>
        /// LfdNr
        /// </summary>
        public int LfdNr { get; private set; } = -1; // C_LfdNr
        /// <summary>
        /// Kopplungscode für Verschlüsselung
        /// </summary>
        public Guid Secret { get; private set; } = Guid.Empty; // C_Secret
        /// <summary>
        /// Vereinfachter Konstruktor im OK/ERR-Kontext
        /// </summary>
        /// <param name="cmd">Auszuwertendes Kommando</param>
        /// <param name="status">Bool-Wert des Ergebnisses vom Call</param>
        /// <param name="StatusStr">Zurückgegebener IPCCmd-String</param>
        public Evaluation_OkErr(KVP cmd, bool status, string StatusStr)
        {
            // StrArray keeps the raw split so the indexer and CmdOK can read positional fields;
            // the list copy is only for keyword search.
            StrArray = NamedPipeSupport.Splitter(StatusStr);
            List<string> stack = StrArray is not null && StrArray.Length > 0 ? new List<string>(StrArray) : new List<string>();
            // Bias -1 is the OK-reply layout: element 0 holds the echoed command token and the
            // payload starts at element 1.
            Bias = -1;

            // For a successful call the reply must begin with the same four-character token as the
            // command sent, e.g. "GREC" for GetTimeRecords.
            CmdOK = StrArray?.Length >= 1 && StrArray[0] == cmd.Value;

            // Positional form: the value is the element after the keyword. ++i moves to that
            // element, and the Count check skips a keyword that ends the reply.
            int i = stack.IndexOf("GUID");
            if (i > -1)
            {
                if (stack.Count > ++i)
                {
                    HasGuid = Guid.TryParse(stack[i], out Guid global);
                    GUID = HasGuid ? global : Guid.Empty;
                }
            }
            i = stack.IndexOf("LFNR");
            if (i > -1)
            {
                if (stack.Count > ++i)
                {
                    HasLfdNr = int.TryParse(stack[i], out int lfdNr);
                    LfdNr = HasLfdNr ? lfdNr : -1;
                }
            }  
            i = stack.IndexOf("SCRT");
            if (i > -1)
            {
                if (stack.Count > ++i)
                {
                    HasSecret = Guid.TryParse(stack[i], out Guid secret);
                    Secret = HasSecret ? secret : Guid.Empty;
                }
            }

            // Second pass over the same reply in key=value form; when a key appears in both forms,
            // this pass runs later and its value wins.
            Queue<string> cpyB = NamedPipeSupport.SplitterQ(StatusStr);
            while (cpyB.Count > 0)
            {
                string[] parameter = cpyB.Dequeue().Split('=');
                // Entries without '=' are skipped. An entry with more than one '=' keeps its key
                // but gets an empty value, so the parse fails and the field falls back to
                // Guid.Empty or -1.
                if (parameter.Length >= 2)
                {
                    string k = parameter.Length >= 1 ? parameter[0] : string.Empty;
                    string v = parameter.Length == 2 ? parameter[1] : string.Empty;

                    if (k == "GUID")
                    {
                        HasGuid = Guid.TryParse(v, out Guid global);
                        GUID = HasGuid ? global : Guid.Empty;
                    }
                    else if (k == "LFNR")
                    {
                        HasLfdNr = int.TryParse(v, out int lfdNr);
                        LfdNr = HasLfdNr ? lfdNr : -1;
                    }
                    else if (k == "SCRT")
                    {
                        HasSecret = Guid.TryParse(v, out Guid secret);
                        Secret = HasSecret ? secret : Guid.Empty;
                    }
                    else if (k == "EVNR")
                    {
                        HasEventNr = int.TryParse(v, out int eventNr);
                        EventNr = HasEventNr ? eventNr : -1;
                    }
                }
            }

            // For a successful call, Result is OK only when the command token matched; otherwise
            // it is None.
            if (status)
            {
                if (CmdOK)
                {
                    Result = NamedPipe_KVP.Status.OK;
                }
                else
                {
                    Result = (status && CmdOK) ? NamedPipe_KVP.Status.OK : NamedPipe_KVP.Status.None;
                }
            }
            else
            {
                // Error-reply layout: element 1 holds the command token, element 2 the status
                // code, and the payload starts at element 3, hence Bias -3.
                Bias = -3;
                // CmdOK is recomputed here, so its earlier value from element 0 does not apply to
                // error replies.
                CmdOK = StrArray?.Length >= 2 && StrArray[1] == cmd.Value;
                if (CmdOK)
                {
                    if (StrArray?.Length >= 3)
                    {
                        // An unknown status code falls back to UnknownStatus. A matching error
                        // reply with fewer than three elements keeps the initial UnknownStatus.
                        Result = KVP.Convert(StrArray[2]) ?? NamedPipe_KVP.Status.UnknownStatus;
                    }
                }
                else
                {
                    Result = NamedPipe_KVP.Status.UnknownStatus;
                }
            }
        }

        /// <summary>
        /// Bias für Array 
        /// </summary>
        public int Bias { get; private set; }
        /// <summary>
        /// Kommando im Rückmeldestring enthalten
        /// </summary>
        public bool CmdOK { get; private set; } 
        /// <summary>
        /// Event-Nr., falls im Event-Kontext
        /// </summary>
        public int EventNr { get; private set; }
        /// <summary>
        /// EventNr im Rückmeldestring enthalten
        /// </summary>
        public bool HasEventNr { get; private set; }
        /// <summary>
        /// Globale ID im Rückmledestring vorhanden
        /// </summary>
        public bool HasGuid { get; private set; }
        /// <summary>
        /// Lfd. Nr im Rückmeldestring vorhanden
        /// </summary>
        public bool HasLfdNr { get; private set; }
        /// <summary>
        /// Secret im Rückmeldestring enthalten
        /// </summary>
        public bool HasSecret { get; private set; }
    }
}
