/*
 * Picture box whose window class requests the system drop shadow by adding CS_DROPSHADOW to its
 * class style.
 */
using System.Windows.Forms;

namespace Forms._BaseControls;

public class ZephirPictureBox : PictureBox
{
	private const int CS_DROPSHADOW = 131072;

	protected override CreateParams CreateParams
	{
		get
		{
			CreateParams createParams = base.CreateParams;
			createParams.ClassStyle |= CS_DROPSHADOW;
			return createParams;
		}
	}
}
