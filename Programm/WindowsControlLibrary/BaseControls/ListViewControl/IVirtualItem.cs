using System.Collections.Generic;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
    /// <summary>
    /// Ein Eintrag einer virtuellen Liste (ZephirFastListView): der Datensatz und, sobald angezeigt, sein ListViewItem.
    /// </summary>
    public interface IVirtualItem
    {
        object Datensatz { get; }
        int? DatensatzID { get; set; }
        int Index { get; set; }
        ListViewItem Lvi { get; set; }
        bool LviGeladen { get; }
        object AngepassterTag { get; set; }
        /// <summary>Tooltip-Text je Spaltenindex</summary>
        Dictionary<int, string> TooltipTexte { get; }
        /// <summary>Selektiert diesen Eintrag in seiner Liste</summary>
        void Selektieren(bool Sicherbarkeit = true);
        /// <summary>Verwirft das aufgebaute ListViewItem samt Tooltips; es wird beim nächsten Zugriff neu gebaut</summary>
        void Entladen();
        /// <summary>Liefert das ListViewItem, baut es bei Bedarf (neu) auf</summary>
        ListViewItem LadeLvi();
    }

    /// <summary>Eintrag einer virtuellen Liste mit typisiertem Datensatz.</summary>
    public interface IVirtualItem<TDatensatz> : IVirtualItem
    {
        new TDatensatz Datensatz { get; set; }
    }
}
