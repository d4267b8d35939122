/*
 * Gives access to the underlying Windows Forms Form of an implementer.
 */
using System.Windows.Forms;

namespace WindowsControlLibrary.Interfaces
{
	public interface INativeForm
	{
		Form NativeForm { get; }
	}
}
