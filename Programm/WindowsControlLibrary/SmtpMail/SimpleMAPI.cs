/*
 * Implements I_MAPI through P/Invoke calls to the Simple MAPI exports of MAPI32.DLL. Logon stores
 * the session and window handle, AddRecip and Attach collect recipients and file paths, and Send
 * marshals them into unmanaged arrays for MAPISendMail, freeing those blocks afterwards. Logoff
 * ends the session. Every failing call writes a text that Error returns. Recipients and
 * attachments stay across Send calls until Reset, which leaves the session alone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MapiSupport.Mapi;

namespace WindowsControlLibrary.SmtpMail
{
    /// <summary>
    /// Simple MAPI (MAPI32.DLL) des eingestellten 32-Bit-Mailprogramms: Anmelden, Empfänger und
    /// Anhänge sammeln, mit MAPISendMail senden. Ohne MAPI32.DLL (z. B. unter Mono) scheitert die
    /// Anmeldung, und Error() nennt den Grund.
    /// </summary>
    public class SimpleMAPI : I_MAPI
    {
        /// <summary>
        /// Logon passes MAPI_LOGON_UI | MAPI_NEW_SESSION (0x1 | 0x2 = 3); Send passes MAPI_DIALOG.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x1, MAPI_NEW_SESSION = 0x2, MAPI_DIALOG = 0x8;
        private const int SUCCESS_SUCCESS = 0;

        /// <summary>
        /// These classes are marshalled sequentially with ANSI strings, so field order and types
        /// must match the MAPI structures exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position = -1;
            public string path;
            public string name;
            public IntPtr type;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPILogon(IntPtr hwnd, string profile, string password, int flags, int reserved, out IntPtr session);

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPILogoff(IntPtr session, IntPtr hwnd, int flags, int reserved);

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendDocuments(IntPtr hwnd, string delimiter, string filePaths, string fileNames, int reserved);

        /// <summary>
        /// Zero until a successful Logon and again after Logoff or a failed Logon. Send passes
        /// whatever value it holds.
        /// </summary>
        private IntPtr session = IntPtr.Zero;
        private IntPtr window = IntPtr.Zero;
        private readonly List<MapiRecipDesc> recipients = new List<MapiRecipDesc>();
        private readonly List<string> attachments = new List<string>();
        /// <summary>
        /// Logon, Send and SendDocuments clear this at the start; Logoff only overwrites it on an
        /// exception.
        /// </summary>
        private string error = "";

        public bool Logon(string UserProfile, string Password, IntPtr hwnd)
        {
            window = hwnd;
            error = "";
            try
            {
                // An empty profile is passed as null. A missing DLL or entry point throws, which
                // the catch turns into the message.
                int rc = MAPILogon(hwnd, string.IsNullOrEmpty(UserProfile) ? null : UserProfile, Password, MAPI_LOGON_UI | MAPI_NEW_SESSION, 0, out session);
                if (rc == SUCCESS_SUCCESS)
                    return true;
                // A non-zero return code is kept as text, e.g. "MAPILogon: 3".
                error = "MAPILogon: " + rc;
            }
            catch (Exception exc)
            {
                error = exc.Message;
            }
            // Reached on every failure, so a failed logon leaves no old handle behind.
            session = IntPtr.Zero;
            return false;
        }

        public bool Logoff()
        {
            // Without a session there is nothing to end, and this counts as success.
            if (session == IntPtr.Zero)
                return true;
            try
            {
                // The return code of MAPILogoff is not checked: only an exception counts as
                // failure. In both cases finally clears the session.
                MAPILogoff(session, window, 0, 0);
            }
            catch (Exception exc)
            {
                error = exc.Message;
                return false;
            }
            finally
            {
                session = IntPtr.Zero;
            }
            return true;
        }

        /// <summary>
        /// Die MAPI-Empfängerklassen: 0 Absender, 1 An, 2 Cc, 3 Bcc (= RcpType).
        /// </summary>
        public bool AddRecip(string Name, string Addr, MAPIBase.RcpType Type)
        {
            // The display name falls back to the address, and the address always gets the prefix,
            // e.g. Addr "x" becomes "SMTP:x". No check is made, so this always returns true.
            recipients.Add(new MapiRecipDesc
            {
                recipClass = (int)Type,
                name = string.IsNullOrEmpty(Name) ? Addr : Name,
                address = "SMTP:" + Addr
            });
            return true;
        }

        public void Attach(string FilePath)
        {
            // The path is stored unchecked; its file name is derived in Send.
            attachments.Add(FilePath);
        }

        public bool Send(string Subject, string Body, int Priority)
        {
            error = "";
            // Every unmanaged block goes into this list, so finally frees all of them even if
            // marshalling throws halfway.
            var speicher = new List<IntPtr>();
            try
            {
                MapiMessage msg = new MapiMessage { subject = Subject, noteText = Body };
                // Find returns only the first originator. FindAll leaves out every originator, so
                // any further originator is neither sender nor recipient.
                MapiRecipDesc absender = recipients.Find(r => r.recipClass == (int)MAPIBase.RcpType.Originator);
                List<MapiRecipDesc> empfänger = recipients.FindAll(r => r.recipClass != (int)MAPIBase.RcpType.Originator);
                if (absender != null)
                    msg.originator = Block(new List<MapiRecipDesc> { absender }, speicher);
                msg.recipCount = empfänger.Count;
                // With no recipients Block returns IntPtr.Zero and recipCount is 0.
                msg.recips = Block(empfänger, speicher);
                // The attachment name is the file part of the path, e.g. "C:\Ordner\Bericht.pdf"
                // gives "Bericht.pdf".
                var dateien = attachments.ConvertAll(f => new MapiFileDesc { path = f, name = System.IO.Path.GetFileName(f) });
                msg.fileCount = dateien.Count;
                msg.files = Block(dateien, speicher);

                // With MAPI_DIALOG, the mail program shows its message window before sending.
                int rc = MAPISendMail(session, window, msg, MAPI_DIALOG, 0);
                if (rc == SUCCESS_SUCCESS)
                    return true;
                error = "MAPISendMail: " + rc;
            }
            catch (Exception exc)
            {
                error = exc.Message;
            }
            finally
            {
                // The blocks are freed only after MAPISendMail has returned, because the message
                // points into them until then.
                speicher.ForEach(Marshal.FreeHGlobal);
            }
            return false;
        }

        public bool SendDocuments(string Files)
        {
            error = "";
            try
            {
                // Files is one string with paths separated by ";". The window comes from the last
                // Logon and is zero without one.
                int rc = MAPISendDocuments(window, ";", Files, null, 0);
                if (rc == SUCCESS_SUCCESS)
                    return true;
                error = "MAPISendDocuments: " + rc;
            }
            catch (Exception exc)
            {
                error = exc.Message;
            }
            return false;
        }

        public string Error()
        {
            return error;
        }

        public void Reset()
        {
            // Only the collected recipients and attachments are dropped; the session and error
            // stay.
            recipients.Clear();
            attachments.Clear();
        }

        /// <summary>
        /// Legt die Einträge hintereinander in einen Speicherblock, wie MAPI sie als Feld erwartet.
        /// </summary>
        private static IntPtr Block<T>(List<T> Einträge, List<IntPtr> Speicher)
        {
            // An empty list allocates nothing and gives a null pointer, which fits a count of 0.
            if (Einträge.Count == 0)
                return IntPtr.Zero;
            // Elements lie back to back: with element size S, entries 0, 1 and 2 start at offsets
            // 0, S and 2S.
            int größe = Marshal.SizeOf(typeof(T));
            IntPtr block = Marshal.AllocHGlobal(größe * Einträge.Count);
            Speicher.Add(block);
            for (int i = 0; i < Einträge.Count; i++)
                Marshal.StructureToPtr(Einträge[i], (IntPtr)((long)block + i * größe), false);
            return block;
        }
    }
}
