/*
 * Status values for the named-pipe IPC layer, each a KVP with an integer ID, a description and
 * sometimes a short code. The nested KeyExchange and Status classes hold their values as static
 * readonly instances, and their private constructors allow no further instances outside those
 * classes. DecodeError turns a received error string back into a KVP through KVP.GetByID or
 * KVP.GetByShortString. InspectException maps a caught exception to a status, and
 * KVP_2_CustomerSpeech turns a few statuses into translated user-facing text.
 */
using System;

namespace Daten.Basis.IPC
{
    public class NamedPipe_KVP : KVP
    {
        public NamedPipe_KVP(int ID, string Bezeichnung, string Shorty = null) : base(ID, Bezeichnung, Shorty) { }
        /// <summary>
        /// A null or blank string returns null. A string that int.TryParse accepts, such as "-12",
        /// is looked up by ID. Anything else, such as "dsnf", is looked up by short string.
        /// </summary>
        public static KVP DecodeError(string ErrStr)
        {
            if (string.IsNullOrWhiteSpace(ErrStr)) { return null; }
            if (int.TryParse(ErrStr, out int val))
            {
                return KVP.GetByID(val);
            }
            else
            {
                return KVP.GetByShortString(ErrStr);
            }
        }

        /// <summary>
        /// None of these entries passes a short code, so Shorty stays null for all of them.
        /// </summary>
        [Ralvenor_StatusIPC]
        public class KeyExchange : NamedPipe_KVP
        {
            public const int baseValue = 88880;
            private KeyExchange(int Key, string Value) : base(Key, Value) { }

            public static readonly KeyExchange Phase1 = new KeyExchange(88887, "KeyExchange=Phase1");
            public static readonly KeyExchange OK = new KeyExchange(88888, "KeyExchange=OK");
            public static readonly KeyExchange Fail = new KeyExchange(88889, "KeyExchange=Fail");
            public static readonly KeyExchange WrongGUID = new KeyExchange(88890, "KeyExchange=Wrong GUID");
            public static readonly KeyExchange WrongPublicKey = new KeyExchange(88891, "KeyExchange=Wrong PublicKey");
            public static readonly KeyExchange WrongSharedKey = new KeyExchange(88892, "KeyExchange=Wrong SharedKey");
            public static readonly KeyExchange Error1 = new KeyExchange(88901, "KeyExchange=Error1");
            public static readonly KeyExchange Error2 = new KeyExchange(88902, "KeyExchange=Error2");
            public static readonly KeyExchange Error3 = new KeyExchange(88903, "KeyExchange=Error3");
        }

        /// <summary>
        /// Some entries pass a four-character Shorty, such as "dsnf" for DatasetNotFound, and the
        /// rest leave it null.
        /// </summary>
        [StatusIPC]
        public class Status : NamedPipe_KVP
        {
            private Status(int Key, string Value, string Shorty = null) : base(Key, Value,Shorty) { }

            public static readonly Status WsNotConnected = new Status(-311, "WebSocket is not connected");
            public static readonly Status NoDatabaseConnection = new Status(-210, "No Database-Connection", "nodb");
            public static readonly Status NullObject = new Status(-200, "Object is null");

            public static readonly Status ProtectedDataset = new Status(-107, "Dataset is protected", "dprt");

            public static readonly Status DuplicateNumber = new Status(-106, "Duplicate number", "dup#");

            public static readonly Status DuplicateName = new Status(-105, "Duplicate name", "dupn");

            public static readonly Status DatasetNotFound = new Status(-104, "Dataset not found", "dsnf");

            public static readonly Status DatasetExistsNA = new Status(-103, "Dataset exists (not active)", "dexd");

            public static readonly Status DatasetExists = new Status(-102, "Dataset exists", "dsex");

            public static readonly Status DatasetIsLocked = new Status(-101, "Dataset is locked", "dslk");
            public static readonly Status DatasetIsDisabled = new Status(-100, "Dataset is disabled", "dsds");

            public static readonly Status AccessCodeIsLocked = new Status(-93, "AccessCode is locked");
            public static readonly Status ACPIsLocked = new Status(-92, "AccessCodePerson is locked");
            public static readonly Status PersonIsLocked = new Status(-91, "Person is locked");
            public static readonly Status MandantIsLocked = new Status(-90, "Mandant is locked");

            public static readonly Status AccessCodeIsDisabled = new Status(-83, "AccessCode is disabled");
            public static readonly Status ACPIsDisabled = new Status(-82, "AccessCodePerson is disabled");
            public static readonly Status PersonIsDisabled = new Status(-81, "Person is disabled");
            public static readonly Status MandantIsDisabled = new Status(-80, "Mandant is disabled");

            public static readonly Status AccessCodeIsUsed = new Status(-73, "AccessCode is used");

            public static readonly Status AccessCodeNotLicensed = new Status(-64, "AccessCode is not licensed");
            public static readonly Status PersonNotLicensed = new Status(-63, "Person is not licensed");
            public static readonly Status LicenseError3 = new Status(-62, "LicenseError3");
            public static readonly Status LicenseError2 = new Status(-61, "LicenseError2");
            public static readonly Status AllLicensesInUse = new Status(-60, "All licenses in use");

            public static readonly Status MandantExistsNA = new Status(-53, "Mandant exists (not active)", "mexd");
            public static readonly Status PersonExistsNA = new Status(-52, "Person exists (not active)", "pexd");
            public static readonly Status PersonExists = new Status(-51, "Person exists", "pnex");
            public static readonly Status MandantExists = new Status(-50, "Mandant exists", "mdex");

            public static readonly Status RestrictedCommand = new Status(-44, "Restricted Command");
            public static readonly Status InsufficientRights = new Status(-43, "Insufficient Rights");
            public static readonly Status WrongMandant = new Status(-42, "Wrong Mandant");
            public static readonly Status WrongPayload = new Status(-41, "Wrong Payload");
            public static readonly Status WrongCommand = new Status(-40, "Wrong Command");

            public static readonly Status UnsuppCommChnl = new Status(-32, "Unsupported Comm-Channel");
            public static readonly Status UnsuppCommand = new Status(-31, "Unsupported Command");
            public static readonly Status UnsuppProtocol = new Status(-30, "Unsupported Protocol");
            public static readonly Status UnknownSecElem = new Status(-27, "Unknown SecurityElement");
            public static readonly Status UnknownACP = new Status(-26, "Unknown AccessCodePerson");
            public static readonly Status UnknownPerson = new Status(-25, "Unknown Person");
            public static readonly Status UnknownAC = new Status(-24, "Unknown AccessCode");
            public static readonly Status UnknownStatus = new Status(-23, "Unknown Status");
            public static readonly Status UnknownMandant = new Status(-21, "Unknown Mandant");
            public static readonly Status UnknownCommand = new Status(-20, "Unknown Command");

            public static readonly Status PipeDoesNotRespond = new Status(-19, "Pipe does not respond");
            /// <summary>
            /// Declarations are grouped by topic and not strictly sorted by ID.
            /// PipeErrorDisconnectionForced (-14) sits between -19 and -18, and DataOutOfRange
            /// (-28) sits between -10 and -9, so check the whole class for a free number before
            /// adding one.
            /// </summary>
            public static readonly Status PipeErrorDisconnectionForced = new Status(-14, "Pipe error - disconnection forced", "pedf");
            public static readonly Status Exception = new Status(-18, "Exception occurred");
            public static readonly Status ServerNotFound = new Status(-17, "Server not found");
            public static readonly Status WrongCredentials = new Status(-16, "WrongCredentials");
            public static readonly Status AllSlotsInUse = new Status(-15, "All slots in use");
            public static readonly Status MissingCryptoKey = new Status(-13, "Missing Cryptokey");
            public static readonly Status BrokenPipe = new Status(-12, "Broken pipe");
            public static readonly Status NotConnected = new Status(-11, "Pipe is not connected");
            public static readonly Status Error = new Status(-10, "Error");
            public static readonly Status DataOutOfRange = new Status(-28, "Data Out Of Range");
            public static readonly Status InvalidData = new Status(-9, "Invalid Data");
            public static readonly Status InvCodepage = new Status(-8, "Invalid Codepage");
            public static readonly Status InvStatus = new Status(-7, "Invalid Status");
            public static readonly Status InvCommand = new Status(-6, "Invalid Command");
            public static readonly Status InvProtocol = new Status(-5, "Invalid Protocol");
            public static readonly Status SendError = new Status(-4, "Send Error");
            public static readonly Status Timeout = new Status(-3, "Timeout");
            public static readonly Status Exit = new Status(-2, "Exit");
            public static readonly Status None = new Status(-1, "None");
            public static readonly Status OK = new Status(0, "OK");
            /// <summary>
            /// Apart from OK (0), only Maintenance, Busy and StatusAsString have non-negative IDs
            /// in this class.
            /// </summary>
            public static readonly Status Maintenance = new Status(800, "Maintenance Mode");
            public static readonly Status Busy = new Status(999, "Busy");

            public static readonly Status StatusAsString = new Status(50, "StatusAsString");

            /// <summary>
            /// An exception that implements IPipeBaseException supplies its own status; a
            /// BrokenPipeException, for example, gives BrokenPipe. Every other exception gives
            /// Exception (-18). A null argument also gives Exception, because the is pattern does
            /// not match null.
            /// </summary>
            public static KVP InspectException(Exception exception)
            {
                return (exception is IPipeBaseException base_exceptn) ? base_exceptn.Typus : Exception;
            }
            /// <summary>
            /// Compares kvp against the static instances with ==. BrokenPipe, PipeDoesNotRespond
            /// and Timeout share one text, while UnknownPerson, UnknownMandant and ServerNotFound
            /// each have their own. Any other status returns an empty string, so callers need their
            /// own text for it.
            /// </summary>
            public static string KVP_2_CustomerSpeech(KVP kvp)
            {
                if (kvp == BrokenPipe || kvp == PipeDoesNotRespond || kvp == Timeout)
                {
                    return DatabaseLibrary.Misc.Sprachtools2.Translate("Die Gegenstelle ist zur Zeit nicht erreichbar.");
                }
                else if (kvp == UnknownPerson)
                {
                    return DatabaseLibrary.Misc.Sprachtools2.Translate("Unbekannte Person");
                }
                else if (kvp == UnknownMandant)
                {
                    return DatabaseLibrary.Misc.Sprachtools2.Translate("Unbekannter Mandant");
                }
                else if (kvp == ServerNotFound)
                {
                    return DatabaseLibrary.Misc.Sprachtools2.Translate("Unbekannte Gegenstelle");
                }

                return "";
            }
        }
    }
}
