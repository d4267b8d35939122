using System.Windows.Forms;

namespace WindowsControlLibrary.Base
{
	public partial class ZephirBaseDialog
	{
		/// <summary>
		/// Prüft alle Eingabefelder unter C (wie MdiToolbarForm); beim ersten ungültigen Feld wird dessen Reiter
		/// gewählt, das Feld fokussiert und false geliefert.
		/// </summary>
		protected bool ValidateAllControls(Control C)
		{
			return ZephirDialogHelper.ValidateAllControls(C);
		}
	}
}
