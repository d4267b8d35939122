/*
 * Supplies the designer toolbox entry for the check box, so a box dropped onto a form starts with
 * AutoSize off at 250 by 21 pixels.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
	public class ZephirCheckBoxToolboxItem : System.Drawing.Design.ToolboxItem
	{
		public ZephirCheckBoxToolboxItem()
			: base(typeof(WindowsControlLibrary.BaseControls.ZephirCheckBox))
		{
		}

		/// <summary>
		/// Lets the base create the components, then adjusts only the ZephirCheckBox instances and
		/// returns the same array.
		/// </summary>
		protected override System.ComponentModel.IComponent[] CreateComponentsCore(IDesignerHost host)
		{
			System.ComponentModel.IComponent[] components = base.CreateComponentsCore(host);
			System.ComponentModel.IComponent[] array = components;
			foreach (System.ComponentModel.IComponent c in array)
			{
				if (c is WindowsControlLibrary.BaseControls.ZephirCheckBox)
				{
					WindowsControlLibrary.BaseControls.ZephirCheckBox checkbox = c as WindowsControlLibrary.BaseControls.ZephirCheckBox;
					checkbox.AutoSize = false;
					checkbox.Size = new Size(250, 21);
				}
			}
			return components;
		}
	}
}
