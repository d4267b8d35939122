namespace WindowsControlLibrary.SmtpMail
{
    /// <summary>
    /// Wohin ein Anhang in der MIME-Nachricht kommt: als gewöhnlicher Anhang oder eingebettet
    /// (multipart/related, z. B. Bilder, auf die der HTML-Text per cid: verweist).
    /// </summary>
    public enum AttachmentLocation
    {
        ATTACH_TO_MIME,
        ATTACH_AS_RELATED
    }
}
