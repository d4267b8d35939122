using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// Kontextmenü einer Textbox mit den Standardfunktionen (Rückgängig, Ausschneiden, Kopieren, Einfügen,
    /// Löschen, Alle auswählen). Wird ein vorhandenes Menü übergeben, werden dessen Einträge übernommen;
    /// ohne Menü (Textbox mit Systemmenü) werden die Standardeinträge angelegt. Die Einträge wirken auf
    /// die Textbox, an der das Menü geöffnet wurde.
    /// </summary>
    public class customContextMenu : IEnumerable<MenuItem>
    {
        public customContextMenu(ContextMenu Menu)
        {
            CustomCM = Menu ?? new ContextMenu(new[]
            {
                new MenuItem("Rückgängig".Translate(), (s, e) => Box?.Undo()),
                new MenuItem("-"),
                new MenuItem("Ausschneiden".Translate(), (s, e) => Box?.Cut()),
                new MenuItem("Kopieren".Translate(), (s, e) => Box?.Copy()),
                new MenuItem("Einfügen".Translate(), (s, e) => Box?.Paste()),
                new MenuItem("Löschen".Translate(), (s, e) => { if (Box != null) Box.SelectedText = ""; }),
                new MenuItem("-"),
                new MenuItem("Alle auswählen".Translate(), (s, e) => Box?.SelectAll()),
            });
        }

        public ContextMenu CustomCM { get; }

        private TextBoxBase Box => CustomCM.SourceControl as TextBoxBase;

        public IEnumerator<MenuItem> GetEnumerator()
        {
            // Kopie der Liste: die Einträge werden beim Durchlaufen in ein neues Menü übernommen.
            return new List<MenuItem>(System.Linq.Enumerable.Cast<MenuItem>(CustomCM.MenuItems)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
