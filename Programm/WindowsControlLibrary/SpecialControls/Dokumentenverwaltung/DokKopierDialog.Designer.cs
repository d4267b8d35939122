namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
	partial class DokKopierDialog
  {
    /// <summary>
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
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
      this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.cbVerzeichnisse = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
      this.cbVerzeichnisseDateien = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
      this.buttonPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // buAbbrechen
      // 
      this.buAbbrechen.Location = new System.Drawing.Point(232, 8);
      this.kp.SetToolTip(this.buAbbrechen, "Escape");
      // 
      // buOK
      // 
      this.buOK.Location = new System.Drawing.Point(144, 8);
      this.kp.SetToolTip(this.buOK, "F2 oder StrgEnter");
      // 
      // buttonPanel
      // 
      this.buttonPanel.Location = new System.Drawing.Point(0, 111);
      this.buttonPanel.Size = new System.Drawing.Size(314, 40);
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(16, 16);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(214, 21);
      this.label1.TabIndex = 1001;
      this.label1.Text = "Sollen Dokumente kopiert werden?";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // cbVerzeichnisse
      // 
      this.cbVerzeichnisse.Location = new System.Drawing.Point(16, 48);
      this.cbVerzeichnisse.Name = "cbVerzeichnisse";
      this.cbVerzeichnisse.Size = new System.Drawing.Size(239, 21);
      this.cbVerzeichnisse.TabIndex = 1002;
      this.cbVerzeichnisse.Text = "Verzeichnisse (ohne Dateien)";
      this.cbVerzeichnisse.CheckedChanged += new System.EventHandler(this.cbVerzeichnisse_CheckedChanged);
      // 
      // cbVerzeichnisseDateien
      // 
      this.cbVerzeichnisseDateien.Location = new System.Drawing.Point(16, 72);
      this.cbVerzeichnisseDateien.Name = "cbVerzeichnisseDateien";
      this.cbVerzeichnisseDateien.Size = new System.Drawing.Size(198, 21);
      this.cbVerzeichnisseDateien.TabIndex = 1002;
      this.cbVerzeichnisseDateien.Text = "Verzeichnisse und Dateien";
      this.cbVerzeichnisseDateien.CheckedChanged += new System.EventHandler(this.cbVerzeichnisseDateien_CheckedChanged);
      // 
      // DocKopierDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
      this.ClientSize = new System.Drawing.Size(314, 151);
      this.Controls.Add(this.cbVerzeichnisse);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.cbVerzeichnisseDateien);
      this.Name = "DocKopierDialog";
      this.Text = "Datensatz Voreinstellung kopieren";
      this.Controls.SetChildIndex(this.buttonPanel, 0);
      this.Controls.SetChildIndex(this.cbVerzeichnisseDateien, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.cbVerzeichnisse, 0);
      this.buttonPanel.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
