/*
 * Defines the fixed set of commands exchanged with the MAPI proxy, each a static instance of a
 * key-value type that pairs a numeric key with a four-letter code. The constructor is private, so
 * the static fields below are the only commands that exist, and both sides must agree on their
 * keys and codes. Request commands go from client to server, and Error is an answer.
 */
using Daten.Basis.IPC;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using Daten.Basis.NamedPipe;

namespace MapiSupport.Mapi
{
    [MAPI_CommandIPC]
    [MAPI_StatusIPC]
    public class MapiCmd : KVP
    {
        /// <summary>
        /// Every key below equals baseValue plus a small offset, from Exit at 1001 to AddRecipient
        /// at 1013. The keys are written out rather than computed, so a new command must choose an
        /// unused key by hand.
        /// </summary>
        public const int baseValue = 1000;
        /// <summary>
        /// Being private, this constructor lets no code outside the class add commands. It passes
        /// null as the third base argument.
        /// </summary>
        MapiCmd(int Key, string Value) : base(Key, Value, null) { }

        /// <summary>
        /// 'Request-Command': Server will close connection/named pipe.
        /// </summary>
        public static readonly MapiCmd Exit = new MapiCmd(1001, "EXIT");

        /// <summary>
        /// 'Answer-Command'
        /// </summary>
        public static readonly MapiCmd Error = new MapiCmd(1002, "EROR");

        /// <summary>
        /// 'Request-Command': Beginning communication.
        /// </summary>
        public static readonly MapiCmd Hello = new MapiCmd(1003, "HELO");

        /// <summary>
        /// 'Request-Command': Login data to mail account.
        /// </summary>
        public static readonly MapiCmd Logon = new MapiCmd(1004, "LGON");

        /// <summary>
        /// 'Request-Command': Logout command.
        /// </summary>
        public static readonly MapiCmd Logoff = new MapiCmd(1005, "LGOF");

        /// <summary>
        /// Status at 1006 and Terminate at 1007 carry no direction note. Keys 1008 and 1009 are not
        /// assigned here, and the send-related commands start at 1010.
        /// </summary>
        public static readonly MapiCmd Status = new MapiCmd(1006, "STAT");

        public static readonly MapiCmd Terminate = new MapiCmd(1007, "TERM");

        /// <summary>
        /// 'Request-Command': Send a mail with addresses, attachments and content.
        /// </summary>
        public static readonly MapiCmd SendMessage = new MapiCmd(1010, "SNDM");

        /// <summary>
        /// 'Request-Command': Send a mail with an Outlook dependent data.
        /// </summary>
        public static readonly MapiCmd SendDocuments = new MapiCmd(1011, "SNDD");

        /// <summary>
        /// 'Request-Command': Adds an attachment.
        /// </summary>
        public static readonly MapiCmd AddAttachment = new MapiCmd(1012, "AATM");

        /// <summary>
        /// 'Request-Command': Adds a recipient.
        /// </summary>
        public static readonly MapiCmd AddRecipient = new MapiCmd(1013, "ARCP");
    }
}
