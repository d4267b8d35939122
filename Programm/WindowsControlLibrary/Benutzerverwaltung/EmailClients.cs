namespace WindowsControlLibrary.Benutzerverwaltung
{
	/// <summary>
	/// Values are fixed numbers that may be stored per user, so keep them stable.
	/// </summary>
	public enum EmailClients
	{
		SMTP = 0,
		MAPI = 1,
		MicrosoftOutlook = 2,
		MicrosoftExchange = 3,
		TobitDavid = 4,
		Extern = 5,
		// Simple MAPI meldet sich mit einem Profilnamen an (SMTP_Username, siehe ZephirMailMessage: MAPI.Logon)
		EmailProfile = MAPI
	}
}
