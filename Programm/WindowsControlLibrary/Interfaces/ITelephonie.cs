/*
 * Dials numbers, shows a settings dialog and raises an event for incoming calls.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface ITelephonie
	{
		void DialNummer(string Nummmer);
		void ShowSettingsDialog();
		event IncomingCallEventHandler EingehenderAnruf;
	}
}
