// Stand-in (plain) für die TAPI-3-COM-Bibliothek von Windows: dieselben Namen wie die Interop-Assembly, soweit
// WindowsControlLibrary.TAPI sie nutzt. Es gibt keinen Telefonie-Dienst: TAPIClass kennt keine Leitungen, Anrufe werden abgelehnt.
using System;

namespace TAPI3Lib
{
    public enum TAPI_EVENT { TE_TAPIOBJECT = 1, TE_ADDRESS = 2, TE_CALLNOTIFICATION = 4, TE_CALLSTATE = 8, TE_CALLMEDIA = 16, TE_CALLHUB = 32, TE_CALLINFOCHANGE = 64, TE_PRIVATE = 128, TE_REQUEST = 256, TE_AGENT = 512, TE_AGENTSESSION = 1024, TE_QOSEVENT = 2048, TE_AGENTHANDLER = 4096, TE_ACDGROUP = 8192, TE_QUEUE = 16384, TE_DIGITEVENT = 32768, TE_GENERATEEVENT = 65536, TE_ASRTERMINAL = 131072, TE_TTSTERMINAL = 262144, TE_FILETERMINAL = 524288, TE_TONETERMINAL = 1048576, TE_PHONEEVENT = 2097152, TE_TONEEVENT = 4194304, TE_GATHERDIGITS = 8388608, TE_ADDRESSDEVSPECIFIC = 16777216, TE_PHONEDEVSPECIFIC = 33554432 }
    public enum CALL_STATE { CS_IDLE, CS_INPROGRESS, CS_CONNECTED, CS_DISCONNECTED, CS_OFFERING, CS_HOLD, CS_QUEUED }
    public enum ADDRESS_CAPABILITY { AC_ADDRESSTYPES, AC_BEARERMODES, AC_MAXACTIVECALLS, AC_MAXONHOLDCALLS, AC_MAXONHOLDPENDINGCALLS, AC_MAXNUMCONFERENCE, AC_MAXNUMTRANSCONF, AC_MONITORDIGITSUPPORT, AC_GENERATEDIGITSUPPORT, AC_GENERATETONEMODES, AC_GENERATETONEMAXNUMFREQ, AC_MONITORTONEMAXNUMFREQ, AC_MONITORTONEMAXNUMENTRIES, AC_DEVCAPFLAGS, AC_ANSWERMODES, AC_LINEFEATURES, AC_SETTABLEDEVSTATUS, AC_PARKSUPPORT, AC_CALLERIDSUPPORT, AC_CALLEDIDSUPPORT, AC_CONNECTEDIDSUPPORT, AC_REDIRECTIONIDSUPPORT, AC_REDIRECTINGIDSUPPORT, AC_ADDRESSCAPFLAGS, AC_CALLFEATURES1, AC_CALLFEATURES2, AC_REMOVEFROMCONFCAPS, AC_REMOVEFROMCONFSTATE, AC_TRANSFERMODES, AC_ADDRESSFEATURES, AC_PREDICTIVEAUTOTRANSFERSTATES, AC_MAXCALLDATASIZE, AC_LINEID, AC_ADDRESSID, AC_FORWARDMODES, AC_MAXFORWARDENTRIES, AC_MAXSPECIFICENTRIES, AC_MINFWDNUMRINGS, AC_MAXFWDNUMRINGS, AC_MAXCALLCOMPLETIONS, AC_CALLCOMPLETIONCONDITIONS, AC_CALLCOMPLETIONMODES, AC_PERMANENTDEVICEID, AC_GATHERDIGITS, AC_MEDIAMODES }
    [Flags] public enum LINEADDRESSTYPE { LAT_PHONENUMBER = 1, LAT_SDP = 2, LAT_EMAILNAME = 4, LAT_DOMAINNAME = 8, LAT_IPADDRESS = 16 }
    [Flags] public enum TAPIMEDIATYPE { TAPIMEDIATYPE_AUDIO = 8, TAPIMEDIATYPE_VIDEO = 32768, TAPIMEDIATYPE_DATAMODEM = 16, TAPIMEDIATYPE_G3FAX = 32, TAPIMEDIATYPE_MULTITRACK = 65536 }
    public enum QOS_SERVICE_LEVEL { QSL_NEEDED = 1, QSL_IF_AVAILABLE = 2, QSL_BEST_EFFORT = 3 }

    public interface ITTAPIEventNotification { void Event(TAPI_EVENT TapiEvent, object pEvent); }
    public interface ITCallInfo { CALL_STATE CallState { get; } }
    public interface ITCallNotificationEvent { ITCallInfo Call { get; } }
    public interface ITCallStateEvent { ITCallInfo Call { get; } }
    public interface ITDigitDetectionEvent { }
    public interface ITDigitGenerationEvent { }
    public interface ITBasicCallControl { void Connect(bool fSync); void SetQOS(int lMediaType, QOS_SERVICE_LEVEL ServiceLevel); }
    public interface ITAddress { ITBasicCallControl CreateCall(string pDestAddress, int lAddressType, int lMediaTypes); }
    public interface ITAddressCapabilities { int get_AddressCapability(ADDRESS_CAPABILITY AddressCap); }
    public interface ITCallingCard { int PermanentCardID { get; } int Options { get; } }
    public interface IEnumCallingCard { void Next(uint celt, out ITCallingCard ppElements, ref uint pceltFetched); void Reset(); }
    public interface ITTranslateResults { string DialableString { get; } }
    public interface ITAddressTranslation { ITTranslateResults TranslateAddress(string pAddressToTranslate, int lCard, int lTranslateOptions); IEnumCallingCard EnumerateCallingCards(); }
    public interface IEnumAddress { void Next(uint celt, out ITAddress ppElements, ref uint pceltFetched); }

    /// <summary>Der TAPI-Dienst ohne Leitungen: die Aufzählung ist leer, Anmeldungen für Anrufe werden abgelehnt.</summary>
    public class TAPIClass
    {
        public void Initialize() { }
        public void Shutdown() { }
        public IEnumAddress EnumerateAddresses() => new KeineAdressen();
        /// <summary>
        /// Every registration throws InvalidOperationException, so callers get a .NET exception
        /// here instead of the COMException that a failing TAPI call gives through interop.
        /// </summary>
        public int RegisterCallNotifications(ITAddress pAddress, bool fMonitor, bool fOwner, int lMediaTypes, int lCallbackInstance)
            => throw new InvalidOperationException("Stand-in: kein TAPI-Dienst vorhanden.");
        public void UnregisterNotifications(int lRegister) { }

        private sealed class KeineAdressen : IEnumAddress
        {
            /// <summary>
            /// Next always reports zero fetched elements and a null element, so a loop that stops
            /// when pceltFetched is 0 ends on its first call.
            /// </summary>
            public void Next(uint celt, out ITAddress ppElements, ref uint pceltFetched) { ppElements = null; pceltFetched = 0; }
        }
    }
}
