using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.SpecialControls;

namespace FormularModul
{
    partial class EMailListenDialog
    {
        private IContainer components;
        private ZephirFastListView lvEmail;
        private ColumnHeader chBezeichnung;
        private ColumnHeader chEmail;
        private ColumnHeader chTyp;
        private ZephirButton buOK;
        private ZephirButton buAbbrechen;
        private ColumnHeader chFirma;
        private CheckBox cbGeschäftspartner;
        private CheckBox cbAnsprechpartner;
        private ZephirComboBox cbSuchTyp;
        public ZephirTextBox tbSuche;
        private CheckBox cbMitarbeiter;
        private Label label1;
        private ColumnHeader chArchiv;
        private CheckBox cbArchiv;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(EMailListenDialog));
            lvEmail = new ZephirFastListView();
            chBezeichnung = new ColumnHeader();
            chFirma = new ColumnHeader();
            chEmail = new ColumnHeader();
            chTyp = new ColumnHeader();
            chArchiv = new ColumnHeader();
            buOK = new ZephirButton();
            buAbbrechen = new ZephirButton();
            cbGeschäftspartner = new CheckBox();
            cbAnsprechpartner = new CheckBox();
            tbSuche = new ZephirTextBox();
            cbSuchTyp = new ZephirComboBox();
            cbMitarbeiter = new CheckBox();
            label1 = new Label();
            cbArchiv = new CheckBox();
            SuspendLayout();
            // 
            // lvEmail
            // 
            lvEmail.AllowColumnReorder = true;
            lvEmail.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvEmail.BackColor = SystemColors.Window;
            lvEmail.Columns.AddRange(new[] { chBezeichnung, chFirma, chEmail, chTyp, chArchiv });
            lvEmail.ForeColor = SystemColors.ControlText;
            lvEmail.FullRowSelect = true;
            lvEmail.GridLines = true;
            lvEmail.HideSelection = false;
            lvEmail.ItemBearbeitenAktion = ItemBearbeitenAktion.Keine;
            lvEmail.Location = new Point(4, 66);
            lvEmail.Name = "lvEmail";
            lvEmail.Size = new Size(750, 382);
            lvEmail.SpalteAnpassen = true;
            lvEmail.TabIndex = 10;
            lvEmail.UseCompatibleStateImageBehavior = false;
            lvEmail.View = View.Details;
            lvEmail.VirtualMode = true;
            lvEmail.ItemActivate += buOK_Click;
            lvEmail.GotFocus += lvEmail_GotFocus;
            lvEmail.LostFocus += lvEmail_LostFocus;
            // 
            // chBezeichnung
            // 
            chBezeichnung.Text = "Name";
            chBezeichnung.Width = 161;
            // 
            // chFirma
            // 
            chFirma.Text = "Firma";
            chFirma.Width = 142;
            // 
            // chEmail
            // 
            chEmail.Text = "E-Mail";
            chEmail.Width = 171;
            // 
            // chTyp
            // 
            chTyp.Text = "Typ";
            chTyp.Width = 125;
            // 
            // chArchiv
            // 
            chArchiv.Text = "Archiviert";
            chArchiv.Width = 130;
            // 
            // buOK
            // 
            buOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buOK.Location = new Point(557, 456);
            buOK.Name = "buOK";
            buOK.Size = new Size(75, 23);
            buOK.TabIndex = 20;
            buOK.Text = "OK";
            buOK.UseVisualStyleBackColor = true;
            buOK.Click += buOK_Click;
            // 
            // buAbbrechen
            // 
            buAbbrechen.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buAbbrechen.Location = new Point(652, 456);
            buAbbrechen.Name = "buAbbrechen";
            buAbbrechen.Size = new Size(75, 23);
            buAbbrechen.TabIndex = 21;
            buAbbrechen.Text = "Abbrechen";
            buAbbrechen.UseVisualStyleBackColor = true;
            buAbbrechen.Click += buAbbrechen_Click;
            // 
            // cbGeschäftspartner
            // 
            cbGeschäftspartner.Checked = true;
            cbGeschäftspartner.CheckState = CheckState.Checked;
            cbGeschäftspartner.Location = new Point(164, 39);
            cbGeschäftspartner.Name = "cbGeschäftspartner";
            cbGeschäftspartner.Size = new Size(130, 21);
            cbGeschäftspartner.TabIndex = 7;
            cbGeschäftspartner.Text = "Geschäftspartner";
            cbGeschäftspartner.UseVisualStyleBackColor = true;
            cbGeschäftspartner.CheckedChanged += FilterEmailList;
            // 
            // cbAnsprechpartner
            // 
            cbAnsprechpartner.Checked = true;
            cbAnsprechpartner.CheckState = CheckState.Checked;
            cbAnsprechpartner.Location = new Point(14, 39);
            cbAnsprechpartner.Name = "cbAnsprechpartner";
            cbAnsprechpartner.Size = new Size(122, 21);
            cbAnsprechpartner.TabIndex = 5;
            cbAnsprechpartner.Text = "Ansprechpartner";
            cbAnsprechpartner.UseVisualStyleBackColor = true;
            cbAnsprechpartner.CheckedChanged += FilterEmailList;
            // 
            // tbSuche
            // 
            tbSuche.AcceptsReturn = true;
            tbSuche.AcceptsTab = true;
            tbSuche.BackColor = SystemColors.Window;
            tbSuche.ContextMenuReadOnly = false;
            tbSuche.EnableProcessCmdKey = true;
            tbSuche.FireDirtyOn = true;
            tbSuche.ForeColor = SystemColors.ControlText;
            tbSuche.Location = new Point(103, 10);
            tbSuche.MaxLength = 32767;
            tbSuche.Name = "tbSuche";
            tbSuche.Size = new Size(201, 21);
            tbSuche.TabIndex = 1;
            tbSuche.Text = "*";
            tbSuche.TextChanged += FilterEmailList;
            // 
            // cbSuchTyp
            // 
            cbSuchTyp.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSuchTyp.FormattingEnabled = true;
            cbSuchTyp.Location = new Point(319, 10);
            cbSuchTyp.Name = "cbSuchTyp";
            cbSuchTyp.SelectedID = 0;
            cbSuchTyp.Size = new Size(159, 23);
            cbSuchTyp.Tabelle = null;
            cbSuchTyp.TabIndex = 3;
            cbSuchTyp.ContentChanged += FilterEmailList;
            // 
            // cbMitarbeiter
            // 
            cbMitarbeiter.BackColor = Color.Transparent;
            cbMitarbeiter.Checked = true;
            cbMitarbeiter.CheckState = CheckState.Checked;
            cbMitarbeiter.Location = new Point(319, 39);
            cbMitarbeiter.Name = "cbMitarbeiter";
            cbMitarbeiter.Size = new Size(101, 21);
            cbMitarbeiter.TabIndex = 22;
            cbMitarbeiter.Text = "Mitarbeiter";
            cbMitarbeiter.UseVisualStyleBackColor = false;
            cbMitarbeiter.CheckedChanged += FilterEmailList;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(11, 13);
            label1.Name = "label1";
            label1.Size = new Size(76, 15);
            label1.TabIndex = 23;
            label1.Text = "Suchbegriffe";
            // 
            // cbArchiv
            // 
            cbArchiv.BackColor = Color.Transparent;
            cbArchiv.Location = new Point(426, 39);
            cbArchiv.Name = "cbArchiv";
            cbArchiv.Size = new Size(159, 21);
            cbArchiv.TabIndex = 24;
            cbArchiv.Text = "Archiv einbeziehen";
            cbArchiv.UseVisualStyleBackColor = false;
            cbArchiv.CheckedChanged += FilterEmailList;
            // 
            // EMailListenDialog
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(757, 485);
            Controls.Add(cbArchiv);
            Controls.Add(label1);
            Controls.Add(cbMitarbeiter);
            Controls.Add(cbSuchTyp);
            Controls.Add(tbSuche);
            Controls.Add(cbAnsprechpartner);
            Controls.Add(cbGeschäftspartner);
            Controls.Add(buAbbrechen);
            Controls.Add(buOK);
            Controls.Add(lvEmail);
            Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "EMailListenDialog";
            Text = "EMailListe";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
