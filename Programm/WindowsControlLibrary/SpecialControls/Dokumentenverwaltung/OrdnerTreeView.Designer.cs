namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
	partial class OrdnerTreeView
  {
    /// <summary>
    /// Icon-Handle freigeben
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    static extern uint DestroyIcon(System.IntPtr HICON);
    /// <summary>
    /// Iconcollection holen
    /// </summary>
    [System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    static extern uint ExtractIconEx(string LpszFile, int NIconIndex, System.IntPtr[] PhiconLarge, System.IntPtr[] PhiconSmall, uint NIcons);

    #region Private Felder

    private static System.Drawing.Bitmap bmCloseDir;
    private static System.Drawing.Bitmap bmOpenDir;
    private static System.Drawing.Bitmap bmRoot;
    private System.Windows.Forms.MenuItem ctxMiLöschen;
    private System.Windows.Forms.MenuItem ctxMiUnterverzeichnisErstellen;
    private System.Windows.Forms.MenuItem ctxMiVerzeichnisErstellen;
    private System.Windows.Forms.MenuItem ctxMiVerzeichnisUmbenennen;
    #endregion

    #region Windows Form-Designer generierter Code
    /// <summary>
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    #endregion

    static OrdnerTreeView()
    {
      try
      {
        bmRoot = GetIconBitmap(41);
      }
      catch
      {
        bmRoot = new System.Drawing.Bitmap(16, 16);
      }
      try
      {
        bmOpenDir = GetIconBitmap(3);
      }
      catch
      {
        bmOpenDir = new System.Drawing.Bitmap(16, 16);
      }
      try
      {
        bmCloseDir = GetIconBitmap(4);
      }
      catch
      {
        bmCloseDir = new System.Drawing.Bitmap(16, 16);
      }
    }
    private System.Windows.Forms.TreeNode AusgewählterKnoten;
    private string AusgewählterKnotenPfad;
    private System.Windows.Forms.ContextMenu contextMenu;

		/// <summary>
		/// Die aktuell benutzten Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.SuspendLayout();
			// 
			// contextMenu
			// 
			this.contextMenu.Popup += new System.EventHandler(this.ContextMenu_Popup);
			// 
			// OrdnerTreeView
			// 
			this.AllowDrop = true;
			this.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.DirectoryTreeView_AfterExpand);
			this.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DirectoryTreeView_AfterSelect);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.DirectoryTreeView_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.DirectoryTreeView_DragEnter);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DirectoryTreeView_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion
  }
}
