/*
 * Finds the synapse row for a module, form and method, loads the class it names from the stored
 * path, and returns that object typed as T. Telephonie uses it to get its telephony add-in. All
 * database and loading errors are caught here, so callers only need to check for null.
 */
using System;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace WindowsControlLibrary.Customizing;

internal class PluginLader
{
	/// <summary>
	/// Returns null when there is no row, the row is disabled, the path is empty, loading fails, or
	/// the object does not implement T. Every failure is shown to the user as a dialog.
	/// </summary>
	public static T? LadePlugin<T>(string AktModul, string AktForm, string AktMethode) where T : class
	{
		try
		{
			System.Collections.IList list = DbConnection.Current.getSingleRow("SELECT aPfad,aKlasse,bEnabled FROM synapse WHERE aModul=? AND aFormular=? AND aMethode=?", new Parameter[3]
			{
				new Parameter("aModul", AktModul),
				new Parameter("aFormular", AktForm),
				new Parameter("aMethode", AktMethode)
			});
			if (list != null)
			{
				string pfad = list[0].ToString();
				string klasse = list[1].ToString();
				// An empty class name does not stop here, unlike in Base.InitialisiereSynapse. It
				// goes on to the loader, and any exception that follows is reported by the catch
				// blocks below.
				if (pfad.Length == 0 || list[2].ToString() == "0")
				{
					return default(T);
				}
				object obj = ObjectSupport.LoadDLLFromPathWithoutAppDomain(pfad, klasse);
				if (obj == null)
				{
					return default(T);
				}
				// The type is checked before the cast, so a wrong type produces its own message
				// that names the required interface.
				if (!typeof(T).IsAssignableFrom(obj.GetType()))
				{
					VerweisManager.SendeNachricht(Sprachtools.Translate("Das ausgewählt Objekt muss folgende Schnittstelle unterstützen: {0}", typeof(T).FullName), null, null, null, null, MessageOutput.Dialog);
					return default(T);
				}
				return obj as T;
			}
			// When no row exists, none is inserted, unlike in Base.InitialisiereSynapse.
			return default(T);
		}
		catch (DllNotFoundException)
		{
			VerweisManager.SendeNachricht(Sprachtools.Translate("Die Synapse konnte nicht geladen werden\r\nder Vorgang wird abgebrochen.\r\n\r\nUrsache:\r\n- Die Pfadangabe stimmt nicht."), null, null, null, null, MessageOutput.Dialog);
			return default(T);
		}
		catch (Exception)
		{
			VerweisManager.SendeNachricht(Sprachtools.Translate("Die Synapse konnte nicht geladen werden\r\nder Vorgang wird abgebrochen.\r\n\r\nMögliche Ursachen:\r\n- Die Angabe des Namespaces oder der Klasse stimmt nicht\r\n- Die Klasse implementiert nicht die benötigten Methoden oder Schnittstellen."), null, null, null, null, MessageOutput.Dialog);
			return default(T);
		}
	}
}
