// Plain stand-in for the Tobit David API (Interop.DvApi32): there is no David client or server
// here, so creating DavidAPIClass fails as it does where David is not installed (COMException).
// The other types carry only the members the code calls.
using System;
using System.Runtime.InteropServices;

namespace Interop.DvApi32
{
    public enum DvLoginOptions { DvLogonLocal = 0 }
    public enum DvArchiveTypes { DvOutbox = 2 }
    public enum DvItemTypes { DvMailItem = 1, DvAddressItem = 7 }
    public enum DvMessagePriority { DvPriorityLow = 0, DvPriorityNormal = 1, DvPriorityHigh = 2 }

    public class DavidAPIClass
    {
        public DavidAPIClass()
        {
            throw new COMException("Tobit David ist auf diesem Rechner nicht installiert (Klasse nicht registriert).", unchecked((int)0x80040154));
        }
        public DvLoginOptions LoginOptions { get; set; }
        /// <summary>
        /// In this stub Logon always gives null, and Send, Logoff and the Add methods do nothing,
        /// whereas the David API logs on to the server, returns the account and sends the message.
        /// </summary>
        public Account Logon(string Server, string User, string Password, string Reserved1, string Reserved2, string Options) => null;
    }

    public class Account
    {
        public Archive GetSpecialArchive(DvArchiveTypes Type) => null;
        public void Logoff() { }
    }

    public class Archive
    {
        public object NewItem(DvItemTypes Type) => null;
    }

    public class AddressItem
    {
        public string EMail { get; set; }
        public string DisplayName { get; set; }
        public string Address => EMail;
    }

    public class Addresses
    {
        public void Add(string Address, string DisplayName, string Reserved) { }
    }

    public class Attachments
    {
        public void Add(string Path, string ContentId) { }
    }

    public class BodyText
    {
        public string HTMLText { get; set; }
        public string PlainText { get; set; }
    }

    public class MessageOptions
    {
        public string Sender { get; set; }
        public bool OptimizedDelivery { get; set; }
        public bool UserHold { get; set; }
        public DvMessagePriority Priority { get; set; }
    }

    public class MailItem
    {
        public MessageOptions Options { get; } = new MessageOptions();
        public Addresses Recipients { get; } = new Addresses();
        public Addresses CC { get; } = new Addresses();
        public Addresses BCC { get; } = new Addresses();
        public string Subject { get; set; }
        public Attachments Attachments { get; } = new Attachments();
        public BodyText BodyText { get; } = new BodyText();
        public void Send(object Reserved1, object Reserved2) { }
    }
}
