/*
 * Declares the handler signature for toolbar button clicks, which uses the Windows Forms click
 * event data.
 */
using System.Windows.Forms;

namespace FormularModul
{
    public delegate void ToolBarButtonEventHandler( object sender, ToolBarButtonClickEventArgs e );
}
