/*
 * Toolbox entry for ZephirLabel: labels dropped from the designer toolbox get AutoSize off and a
 * 250x21 size, the same height UpdateSize uses.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace WindowsControlLibrary.BaseControls
{
	public class ZephirLabelToolboxItem : ToolboxItem
	{
		public ZephirLabelToolboxItem() : base(typeof (ZephirLabel))
		{
		}

		protected override System.ComponentModel.IComponent[] CreateComponentsCore(IDesignerHost host)
		{
			IComponent[] comps = base.CreateComponentsCore(host);
			foreach (IComponent com in comps)
			{
				ZephirLabel c = com as ZephirLabel;
				if (c != null)
				{
					// Components that are not a ZephirLabel are returned unchanged.
					c.AutoSize = false;
					c.Size = new System.Drawing.Size(250, 21);
				}
			}
			return comps;
		}
	}
}
