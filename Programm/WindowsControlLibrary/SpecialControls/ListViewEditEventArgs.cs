/*
 * Event data for editing a list view item: the item, whether it is to be duplicated, and a Fertig
 * flag that starts false and may be set by handlers.
 */
using System;
using System.Windows.Forms;

namespace WindowsControlLibrary.SpecialControls
{
    public class ListViewEditEventArgs : EventArgs
    {
        public ListViewItem Lvi { get; }
        public bool Fertig { get; set; }
        public bool Duplizieren { get; }
        public ListViewEditEventArgs() : this(null, false) { }
        public ListViewEditEventArgs(ListViewItem Lvi, bool Duplizieren = false)
        {
            this.Lvi = Lvi;
            this.Duplizieren = Duplizieren;
            Fertig = false;
        }
    }
}
