namespace WindowsControlLibrary.SmtpMail
{
    /// <summary>
    /// Eine Antwortzeile des SMTP-Servers: dreistelliger Code und Text nach dem Trenner.
    /// </summary>
    internal class Reply
    {
        public int Code;
        public string Text;
    }
}
