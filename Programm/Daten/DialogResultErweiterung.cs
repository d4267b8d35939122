using System.Windows.Forms;

namespace Daten
{
    /// <summary>
    /// Ergebnis eines Windows-Forms-Dialogs als <see cref="MessageOption"/> (None bis No haben dieselben Werte).
    /// </summary>
    public static class DialogResultErweiterung
    {
        public static MessageOption ToMessageOption(this DialogResult Ergebnis) => (MessageOption)(int)Ergebnis;
    }
}
