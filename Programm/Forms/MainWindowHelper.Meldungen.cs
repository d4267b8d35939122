using WindowsControlLibrary.Notifications;

namespace Forms
{
	public static partial class MainWindowHelper
	{
		/// <summary>Die Schlange der Meldungs-Popups des Hauptfensters; null, solange es fehlt.</summary>
		public static MeldungPopupSchlange NotificationPopupQueue { get; set; }
	}
}
