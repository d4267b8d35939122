using System.ComponentModel;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Summary description for ZephirMenuItem.
	/// </summary>
	public class ZephirMenuItem : System.Windows.Forms.MenuItem
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// With no current user, the item is not added to the given container.
		/// </summary>
		public ZephirMenuItem(System.ComponentModel.IContainer Container)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (Benutzerverwaltung.User.Current == null)
			{
				return;
			}
			Container.Add(this);
		}

		/// <summary>
		/// Creates the item with the given caption and runs the designer setup.
		/// </summary>
		public ZephirMenuItem(string Text)
			:
			base(Text) 
		{
			// This call is required by the Windows Form Designer.
			this.InitializeComponent();

			if (Benutzerverwaltung.User.Current == null)
			{
				return;
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
		}
		#endregion
		#endregion
	}
}
