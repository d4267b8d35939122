using System.Windows.Forms;
using System.ComponentModel;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Summary description for ZephirPanel.
	/// </summary>
	public class ZephirPanel : System.Windows.Forms.Panel,IProtectableSperre
	{
		private System.ComponentModel.IContainer components;
		private bool protectableSperre=false;
		/// <summary>
		/// Constructor returns early when there is no current user.
		/// </summary>
		public ZephirPanel()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			if (Benutzerverwaltung.User.Current == null)
			{
				return; 
			}
		}

		/// <summary>
		/// The lock flag is stored only here; nothing in this class reads it.
		/// </summary>
		[DefaultValue(false)]
		public bool ProtectedSperre
		{
			get
			{
				return protectableSperre;
			}
			set
			{
				protectableSperre = value;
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
