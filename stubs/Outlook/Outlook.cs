// Plain stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): Outlook is not
// installed here, so creating the Application fails as it does on a machine without Outlook
// (COMException, class not registered). The other types carry only the members the code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }
    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }
    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
    public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }

    public class Application
    {
        public Application()
        {
            throw new COMException("Outlook ist auf diesem Rechner nicht installiert (Klasse nicht registriert).", unchecked((int)0x80040154));
        }
        /// <summary>
        /// Session, GetNamespace and CreateItem give null here, whereas Outlook returns its MAPI
        /// namespace and a new item.
        /// </summary>
        public NameSpace Session => null;
        public NameSpace GetNamespace(string Type) => null;
        public object CreateItem(OlItemType ItemType) => null;
    }

    public class NameSpace
    {
        public Accounts Accounts { get; } = new Accounts();
        public void Logon(object Profile, object Password, object ShowDialog, object NewSession) { }
        public void Logoff() { }
    }

    public class Accounts : IEnumerable
    {
        private readonly List<Account> liste = new List<Account>();
        /// <summary>
        /// The list is never filled, so enumerating gives no account, unlike Outlook, which lists
        /// the profile's accounts.
        /// </summary>
        public IEnumerator GetEnumerator() => liste.GetEnumerator();
    }

    public class Account
    {
        public string SmtpAddress { get; set; }
    }

    public class Recipient
    {
        public string Name { get; set; }
        public int Type { get; set; }
    }

    public class Recipients
    {
        private readonly List<Recipient> liste = new List<Recipient>();
        public Recipient Add(string Name)
        {
            var r = new Recipient { Name = Name };
            liste.Add(r);
            return r;
        }
    }

    public class PropertyAccessor
    {
        public void SetProperty(string SchemaName, object Value) { }
    }

    public class Attachment
    {
        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();
    }

    public class Attachments
    {
        public Attachment Add(object Source, object Type, object Position, object DisplayName) => new Attachment();
    }

    public interface _MailItem
    {
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        Account SendUsingAccount { get; set; }
        string SentOnBehalfOfName { get; set; }
        string Subject { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        string HTMLBody { get; set; }
        string Body { get; set; }
        OlImportance Importance { get; set; }
        void Send();
    }
}
