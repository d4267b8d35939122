/*
 * Static table giving each ZephirKeyActions value one key combination, plus decoding of Ctrl+digit
 * into a tab index. Many actions share a key, such as Insert for several "new" actions and F4 for
 * the search and drop-down actions. The table therefore only works from action to key: a key does
 * not identify a single action. Callers compare GetKey(action) with the pressed key data including
 * modifiers.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Tastenbelegung der Oberfläche: ordnet jeder ZephirKeyActions-Aktion ihre Taste zu
	/// (Enter/Pfeil ab wechseln das Feld, Umschalt+Enter/Pfeil auf gehen zurück, Strg+Ziffer wählt eine Registerkarte).
	/// </summary>
	public class ZephirTastenBelegung
	{
		/// <summary>
		/// Modifiers are ORed into the value, e.g. Control | Shift | P. The initializer calls
		/// Dictionary.Add, so listing an action twice throws when the class is first used; a key
		/// may repeat freely.
		/// </summary>
		private static readonly Dictionary<ZephirKeyActions, Keys> belegung = new Dictionary<ZephirKeyActions, Keys>
		{
			{ ZephirKeyActions.Allgemein_Neu, Keys.Control | Keys.N },
			{ ZephirKeyActions.Allgemein_Neu2, Keys.Insert },
			{ ZephirKeyActions.Allgemein_Bearbeiten, Keys.F2 },
			{ ZephirKeyActions.Allgemein_Speichern, Keys.F12 },
			{ ZephirKeyActions.Allgemein_Abbrechen, Keys.Control | Keys.Z },
			{ ZephirKeyActions.Allgemein_ESC, Keys.Escape },
			{ ZephirKeyActions.Allgemein_Hilfe, Keys.F1 },
			{ ZephirKeyActions.Allgemein_Drucken, Keys.Control | Keys.P },
			{ ZephirKeyActions.Allgemein_Schnelldruck, Keys.Control | Keys.Shift | Keys.P },
			{ ZephirKeyActions.Allgemein_Suchen, Keys.Control | Keys.F },
			{ ZephirKeyActions.Allgemein_Kopieren, Keys.Control | Keys.D },
			{ ZephirKeyActions.Allgemein_Loeschen, Keys.Control | Keys.Delete },
			{ ZephirKeyActions.Allgemein_Listenwechsel, Keys.Control | Keys.L },
			{ ZephirKeyActions.Allgemein_Naechster, Keys.Control | Keys.PageDown },
			{ ZephirKeyActions.Allgemein_Voriger, Keys.Control | Keys.PageUp },
			{ ZephirKeyActions.Allgemein_Vollbild, Keys.F11 },
			{ ZephirKeyActions.Allgemein_Refresh, Keys.F5 },
			{ ZephirKeyActions.OkButton, Keys.F12 },
			{ ZephirKeyActions.DoForm, Keys.Control | Keys.Enter },
			{ ZephirKeyActions.CancelForm, Keys.Escape },
			{ ZephirKeyActions.OpenHelp, Keys.F1 },
			{ ZephirKeyActions.Neu, Keys.Insert },
			{ ZephirKeyActions.New, Keys.Insert },
			{ ZephirKeyActions.NeuButton, Keys.Insert },
			{ ZephirKeyActions.NeuesObjekt, Keys.Insert },
			{ ZephirKeyActions.NeuesDokument, Keys.Control | Keys.N },
			{ ZephirKeyActions.Hinzufügen, Keys.Add },
			{ ZephirKeyActions.HinzufügenButton, Keys.Control | Keys.Add },
			{ ZephirKeyActions.Insert, Keys.Insert },
			{ ZephirKeyActions.Bearbeiten, Keys.F2 },
			{ ZephirKeyActions.Editieren, Keys.F2 },
			{ ZephirKeyActions.Edit, Keys.F2 },
			{ ZephirKeyActions.Ändern, Keys.F2 },
			{ ZephirKeyActions.EintragBearbeiten, Keys.F2 },
			{ ZephirKeyActions.BearbeiteButton, Keys.F2 },
			{ ZephirKeyActions.Löschen, Keys.Delete },
			{ ZephirKeyActions.Entfernen, Keys.Delete },
			{ ZephirKeyActions.EntfernenButton, Keys.Control | Keys.Delete },
			{ ZephirKeyActions.Clear, Keys.Control | Keys.Delete },
			{ ZephirKeyActions.Speichern, Keys.F12 },
			{ ZephirKeyActions.SaveAttribut, Keys.F12 },
			{ ZephirKeyActions.Recordconfirm, Keys.Control | Keys.Enter },
			{ ZephirKeyActions.Apply, Keys.Control | Keys.Enter },
			{ ZephirKeyActions.Suche, Keys.F4 },
			{ ZephirKeyActions.Seach, Keys.F4 },
			{ ZephirKeyActions.Suchen, Keys.Control | Keys.F },
			{ ZephirKeyActions.PickerSuche, Keys.F4 },
			{ ZephirKeyActions.SearchInListView, Keys.Control | Keys.F },
			{ ZephirKeyActions.Schnelldruck, Keys.Control | Keys.Shift | Keys.P },
			{ ZephirKeyActions.Druckeinstellung, Keys.Control | Keys.Shift | Keys.D },
			{ ZephirKeyActions.Tab, Keys.Enter },
			{ ZephirKeyActions.BackTab, Keys.Shift | Keys.Enter },
			{ ZephirKeyActions.TantoDotTab, Keys.Down },
			{ ZephirKeyActions.TantoKommaBackTab, Keys.Up },
			{ ZephirKeyActions.NaechstesSteuerelement, Keys.Enter },
			{ ZephirKeyActions.FirstBtmButton, Keys.Control | Keys.Enter },
			{ ZephirKeyActions.Enter, Keys.Enter },
			{ ZephirKeyActions.Leave, Keys.Escape },
			{ ZephirKeyActions.PageUp, Keys.PageUp },
			{ ZephirKeyActions.PageDown, Keys.PageDown },
			{ ZephirKeyActions.Dropdown, Keys.F4 },
			{ ZephirKeyActions.DropDownButton, Keys.F4 },
			{ ZephirKeyActions.ShowDefaultSelectionList, Keys.F4 },
			{ ZephirKeyActions.ZephirAuswahlAnzeigen, Keys.F4 },
			{ ZephirKeyActions.Verzweige, Keys.Control | Keys.Right },
			{ ZephirKeyActions.AllSelect, Keys.Control | Keys.A },
			{ ZephirKeyActions.ItemsAuswählenAll, Keys.Control | Keys.A },
			{ ZephirKeyActions.Ersetzung, Keys.Control | Keys.E },
			{ ZephirKeyActions.Nachricht, Keys.Control | Keys.M },
		};

		/// <summary>
		/// Liefert die Taste (mit Umschalt-/Strg-/Alt-Anteil) der Aktion, Keys.None wenn sie keine hat.
		/// </summary>
		public static Keys GetKey(ZephirKeyActions Aktion)
		{
			Keys taste;
			// Actions without an entry give Keys.None, so an action needs no entry just to have no
			// key.
			return belegung.TryGetValue(Aktion, out taste) ? taste : Keys.None;
		}

		/// <summary>
		/// Strg+1 bis Strg+9 wählen die Registerkarten 0 bis 8; liefert deren Index oder -1 für jede andere Taste.
		/// </summary>
		public static int GetTabPageSelection(Keys keyData)
		{
			// The modifiers must be exactly Control: Ctrl+Shift+1 or Ctrl+Alt+1 give -1.
			if ((keyData & Keys.Modifiers) != Keys.Control)
				return -1;
			// Masking with KeyCode removes the modifier bits and leaves the bare key.
			Keys taste = keyData & Keys.KeyCode;
			if (taste >= Keys.D1 && taste <= Keys.D9)
				return taste - Keys.D1;
			if (taste >= Keys.NumPad1 && taste <= Keys.NumPad9)
				return taste - Keys.NumPad1;
			return -1;
		}
	}
}
