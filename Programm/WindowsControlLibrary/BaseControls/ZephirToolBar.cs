using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Werkzeugleiste der Zephir-Bibliothek (klassische ToolBar mit ToolBarButtons, z. B. in der Änderungsübersicht).
	/// </summary>
	public class ZephirToolBar : ToolBar
	{
	}
}
