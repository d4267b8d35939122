/*
 * Laden loads the telephony plug-in into the static TelephonieInstanz and subscribes a handler
 * that shows a notification for each incoming call. When no plug-in is loaded, the field stays
 * null and no handler is attached.
 */
using Daten;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace WindowsControlLibrary.Customizing;

public class Telephonie
{
	public static ITelephonie? TelephonieInstanz;

	private static void TelephonieInstanze_EingehenderAnruf(object sender, IncomingCallEventArgs e)
	{
		// An empty number gets the unknown-caller text.
		string text = ((e.Number == "") ? Sprachtools.Translate("Sie werden von einer unbekannten Nummer aus angerufen.") : Sprachtools.Translate("Sie werden von der Nummer {0} aus angerufen.", e.Number));
		string titel = Sprachtools.Translate("Eingehender Anruf");
		VerweisManager.SendeNachricht(text, titel, null, null, null, MessageOutput.Notification);
	}

	public static void Laden()
	{
		TelephonieInstanz = PluginLader.LadePlugin<ITelephonie>("Global", "", "Telephony");
		if (TelephonieInstanz != null)
		{
			TelephonieInstanz.EingehenderAnruf += TelephonieInstanze_EingehenderAnruf;
		}
	}
}
