namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// 0 is email and 1 is letter; the numbers may be stored.
	/// </summary>
	public enum DokumentTyp
	{
		EMail = 0,
		Brief = 1,
		// Allgemeiner Kontakt ohne festen Dokumenttyp (EMailFormular: Empfänger aus Adressliste und Kontaktauswahl);
		// nächster freier Wert, kein Leser im Baum speichert oder vergleicht ihn
		Allgemein = 2
	}
}
