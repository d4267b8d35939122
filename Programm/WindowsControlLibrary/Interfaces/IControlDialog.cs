/*
 * Dialog exposing its DialogResult, a text result and the text box content.
 */
using System.Windows.Forms;

namespace WindowsControlLibrary.Interfaces
{
	public interface IControlDialog
	{
		DialogResult DialogResult { get; }
		string TextResult { get; }
		string getTextBox();
	}
}
