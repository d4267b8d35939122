using System;
using System.Globalization;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
    /// <summary>
    /// Sortiert eine Spalte der Art <see cref="ZephirColumnTypes.FileSize"/> nach Bytes: Texte wie Dokumente.LadeGröße sie
    /// schreibt ("900 Byte", "1,5 MB"; Zahl in der aktuellen Kultur, Einheit Byte/KB/MB/GB/TB zu 1024). Leere oder
    /// unlesbare Texte stehen aufsteigend vorn.
    /// </summary>
    internal class DateigrößenComparer : BaseListView.BaseComparer
    {
        private static readonly string[] einheiten = { "Byte", "KB", "MB", "GB", "TB" };

        public DateigrößenComparer(int SortColumn, bool Ascend)
            : base(SortColumn, Ascend)
        {
        }

        internal static double Bytes(string Text)
        {
            string[] teile = (Text ?? "").Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (teile.Length != 2 || !double.TryParse(teile[0], NumberStyles.Number, CultureInfo.CurrentCulture, out double wert))
                return -1;
            int stufe = Array.FindIndex(einheiten, e => string.Equals(e, teile[1], StringComparison.OrdinalIgnoreCase));
            return stufe < 0 ? -1 : wert * Math.Pow(1024, stufe);
        }

        public override int Compare(object Item1, object Item2)
        {
            if (!ItemsValid(Item1, Item2))
                return 0;
            int result = Bytes(((ListViewItem)Item1).SubItems[sortColumn].Text).CompareTo(Bytes(((ListViewItem)Item2).SubItems[sortColumn].Text));
            return ascend ? result : -result;
        }
    }
}
