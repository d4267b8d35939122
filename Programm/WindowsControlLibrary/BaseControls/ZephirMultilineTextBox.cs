namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Summary description for ZephirMultilineTextBox.
	/// </summary>
	public class ZephirMultilineTextBox :  WindowsControlLibrary.BaseControls.ZephirTextBox
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Multiline, and Return and Tab are typed into the text instead of moving focus.
		/// </summary>
		public ZephirMultilineTextBox()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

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
			this.SuspendLayout();
			// 
			// ZephirMultilineTextBox
			// 
			this.AcceptsReturn = true;
			this.AcceptsTab = true;
			this.MaxLength = WindowsControlLibrary.BaseControls.ZephirTextBox.MaxLength_MultiLine;
			this.Multiline = true;
            this.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TabForwardHandling = false;
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
