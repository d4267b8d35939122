namespace WindowsControlLibrary.Base
{
	/// <summary>
	/// Das Fenster des pCon-Warenkorbs (Fensterliste des Hauptfensters): es wird ohne Rückfrage wiederverwendet,
	/// und beim Schließen bleiben seine entfernten Steuerelemente erhalten.
	/// </summary>
	public interface IPConBasketForm
	{
	}
}
