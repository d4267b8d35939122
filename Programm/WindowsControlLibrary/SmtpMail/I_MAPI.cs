using System;
using MapiSupport.Mapi;

namespace WindowsControlLibrary.SmtpMail
{
    /// <summary>
    /// Gemeinsame Schnittstelle der externen E-Mail-Wege (Simple MAPI, 64-Bit-MAPI-Proxy, Outlook,
    /// Exchange/SMTP): anmelden, Empfänger und Anhänge sammeln, senden, zurücksetzen.
    /// Ausgegeben wird die passende Umsetzung von <see cref="MAPIFactory.Instance"/>.
    /// </summary>
    public interface I_MAPI
    {
        bool Logon(string UserProfile, string Password, IntPtr hwnd);
        bool Logoff();
        bool AddRecip(string Name, string Addr, MAPIBase.RcpType Type);
        void Attach(string FilePath);
        bool Send(string Subject, string Body, int Priority);
        bool SendDocuments(string Files);
        string Error();
        void Reset();
    }
}
