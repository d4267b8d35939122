using System.Windows.Forms;

namespace ZephirFormSplitter
{
    /// <summary>
    /// Was ein Fenster mit Such- und Detailbereich dem SplitterWindowProvider bereitstellt.
    /// </summary>
    public interface ISplitterSupport
    {
        Control SuchPanel { get; }
        Splitter DetailSplitter { get; }
        Control DetailPanel { get; }
        ToolStrip ToolStrip { get; }
        string InstanzName { get; }
        ToolTip FormToolTip { get; }
        bool RestrictedModus { get; }
    }
}
