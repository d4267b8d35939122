namespace WindowsControlLibrary.SmtpMail
{
    /// <summary>
    /// Anmeldeart am SMTP-Server des Mandanten (Mandant.SMTP_Auth). Gespeichert werden die Werte
    /// Anonymous … ESMTPA; None (= Empty) steht für "keine gültige Anmeldeart eingestellt".
    /// </summary>
    public enum AuthenticationType
    {
        None = -1,
        Empty = None,
        Anonymous = 0,
        GSSAPI = 1,
        Kerberos = 2,
        Login = 3,
        PlainText = 4,
        CRAMMD5 = 5,
        Digest = 6,
        ESMTPA = 7
    }
}
