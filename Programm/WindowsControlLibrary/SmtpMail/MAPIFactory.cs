/*
 * Hands out the mail client chosen by the user's ExternerEMailClient setting, which is read again
 * on every Instance access. SMTP yields null. The Outlook, Exchange and 32-bit SimpleMAPI clients
 * are created once and kept in static fields, while the 64-bit setting returns
 * SimpleMAPI_NP_Client.Create() on each call without storing it. The finalizer logs off whichever
 * cached clients exist.
 */
namespace WindowsControlLibrary.SmtpMail;

public sealed class MAPIFactory
{
    static MAPIFactory()
    {
    }

    private static I_MAPI simpleMAPI;
    private static I_MAPI outlookMAPI;
    private static I_MAPI exchangeMAPI;

    ~MAPIFactory()
    {
        if (simpleMAPI != null)
            simpleMAPI.Logoff();
        if (outlookMAPI != null)
            outlookMAPI.Logoff();
        if (exchangeMAPI != null)
            exchangeMAPI.Logoff();
    }


    private static I_MAPI Creator()
    {
        switch (WindowsControlLibrary.Benutzerverwaltung.User.ExternerEMailClient)
        {
            case WindowsControlLibrary.Benutzerverwaltung.EmailClients.SMTP:
                return null;

            case WindowsControlLibrary.Benutzerverwaltung.EmailClients.MicrosoftOutlook:
                return outlookMAPI ?? (outlookMAPI = new OutlookMAPI());

            case WindowsControlLibrary.Benutzerverwaltung.EmailClients.MicrosoftExchange:
                return exchangeMAPI ?? (exchangeMAPI = new SmtpExchange());

            default:
                return WindowsControlLibrary.Benutzerverwaltung.User.ExternerEMailClient_64Bit
                           ? SimpleMAPI_NP_Client.Create()
                           : simpleMAPI ?? (simpleMAPI = new SimpleMAPI());
        }
    }


    public static I_MAPI Instance => Creator();
}
