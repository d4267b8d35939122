namespace WindowsControlLibrary.SmtpMail
{
	/// <summary>
	/// Anmeldeverfahren am SMTP-Server (mandant.SMTP_Auth). ESMTPA ist der höchste gültige Wert.
	/// </summary>
	public enum AuthenticationType
	{
		None = 0,
		Empty = 1,
		Anonymous = 2,
		PlainText = 3,
		Login = 4,
		CRAMMD5 = 5,
		Digest = 6,
		GSSAPI = 7,
		Kerberos = 8,
		ESMTPA = 9,
	}
}
