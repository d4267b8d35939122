using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Summary description for ZephirListbox.
	/// </summary>
	public class ZephirListBox : System.Windows.Forms.ListBox,IZephirControl,IProtectableControl,IContentChangeableControl,IValidatableControl
	{
		public event EventHandler ContentChanged;
	    
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// When true, the configured Enter and Leave keys move focus to the next or previous
		/// control.
		/// </summary>
		private bool tabStattEnter=true;

		public ZephirListBox()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

            if (Benutzerverwaltung.User.Current == null)
            {
				return; 
			}
		}

		public bool TabStattEnter{
			get{ return tabStattEnter;}
			set{ tabStattEnter = value;}
		}
	
		/// <summary>
		/// Protected is stored as the inverse of Enabled.
		/// </summary>
		public virtual bool Protected
		{
			get
			{
				return (!this.Enabled);
			}
			set
			{
				this.Enabled = !value;
			}
		}

		public void OnContentChanged()
		{
			if (ContentChanged != null)
			{
				ContentChanged(this, new System.EventArgs());
			}
		}

		/// <summary>
		/// Runs the Validating handlers directly; returns false if any of them cancels.
		/// </summary>
		public bool ValidateAndAcceptChanges()
		{
			System.ComponentModel.CancelEventArgs ce=new System.ComponentModel.CancelEventArgs();
			this.OnValidating(ce);
			return !ce.Cancel;
		}
		/// <summary>
		/// Focus is moved, but the key still goes to base processing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if ( tabStattEnter && keyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Leave))
			{
				Misc.GuiTools.Prev(this); 
			}
			else if (tabStattEnter && keyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Enter))
			{
				Misc.GuiTools.Next(this);
			}
			return base.ProcessCmdKey (ref msg, keyData);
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
			this.SuspendLayout();
			// 
			// ZephirListBox
			// 
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion


	}
}
