namespace WindowsControlLibrary.SpecialControls
{
    using System.ComponentModel;
    using WindowsControlLibrary.BaseControls;

    /// <summary>
    /// Zeile unter einer Suche, die das Ergebnis meldet ("Es wurden {0} ... gefunden."). Der Text kommt
    /// vom Suchpanel; das Label zeigt ihn in der Standardschrift und kürzt ihn mit "...", wenn er nicht passt.
    /// </summary>
    [DesignerCategory("Code")]
    public class SuchergebnisLabel : ZephirLabel
    {
        public SuchergebnisLabel()
        {
            base.AutoEllipsis = true;
        }
    }
}
