using System.Windows.Forms;

namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>Meldet einen Eintrag des ZephirHyperGrid, der aktualisiert oder bearbeitet werden soll.</summary>
    public delegate void UpdateItemEventHandler(ListViewItem Item);
}
