/*
 * Shows a dialog that lists recipient rows from a data table, lets the user pick one, and on
 * confirmation moves the table's cursor to the chosen row so the caller can read it from the same
 * table object. The constructor reads from the table's current position up to EOF and builds one
 * list item per row, storing that row's cursor in the item's Tag. The OK handler reads the Tag
 * back and repositions the table. The close flag is set only by the two buttons, so FormClosing
 * cancels any other way of closing the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace FormularModul
{
    /// <summary>
    /// Summary description for EMailListe.
    /// </summary>
    public class EMailListe : System.Windows.Forms.Form
    {
        /// <summary>
        /// Kept so buOk_Click can move this same table to the selected row after the constructor
        /// has left it at EOF.
        /// </summary>
        private DatabaseLibrary.ZephirDataTable zdt;

        private System.Windows.Forms.ColumnHeader chFirma;
        private System.Windows.Forms.ColumnHeader chAP;
        private System.Windows.Forms.ColumnHeader chTyp;
        private BaseListView lvEMailAuswahl;
        private ZephirLabel zlbText;
        private Button buOk;

        /// <summary>
        /// Set just before Close() in both button handlers; while false, EMailListe_FormClosing
        /// cancels the close.
        /// </summary>
        private bool close;
        private Button buAbbrechen;

        private int iTag;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Konstruktor, Init...
        public EMailListe(string Text, DatabaseLibrary.ZephirDataTable ZDT)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            #region Translate
            // Without a current user the constructor returns here, so zdt stays null and the list
            // stays empty.
            if (User.Current == null) return; //Designer Träger gerät auf wirre Abwege

            SprachtoolsHelper.ControlÜbersetzen(this);
            #endregion

            zlbText.Text = Text;
            zdt = ZDT;

            // The table is not rewound, so rows before its current position are skipped;
            // afterwards it sits at EOF until OK moves it.
            while (!ZDT.EOF)
            {
                ListViewItem lvi = new ListViewItem();
                // The item Text (column 4) fills the first column, "Empfänger"; this column 5
                // value goes under "Ansprechpartner".
                lvi.SubItems.Add(ZDT.GetString(5));

                iTag = ZDT.GetInt32(0);
                // Column 0 selects the kind of row and column 2 the partner code. For example, 1
                // with "22" gives "Ansprechpartner (Hersteller)". For an unmatched code, kind 1
                // keeps the bare prefix and kind 2 adds no subitem. Kinds other than 1 to 4 leave
                // the "Typ" column empty.
                if (iTag == 1)
                {
                    string Art = Sprachtools.Translate("Ansprechpartner ");
                    if (ZDT.GetString(2).StartsWith("1"))
                        Art += Sprachtools.Translate("(Kunde)");
                    else if (ZDT.GetString(2) == "21")
                        Art += Sprachtools.Translate("(Lieferant)");
                    else if (ZDT.GetString(2) == "22")
                        Art += Sprachtools.Translate("(Hersteller)");
                    else if (ZDT.GetString(2) == "23")
                        Art += Sprachtools.Translate("(Lieferant/Hersteller)");
                    lvi.SubItems.Add(Art);
                }
                else if (iTag == 2)
                {
                    if (ZDT.GetString(2).StartsWith("1"))
                        lvi.SubItems.Add(Sprachtools.Translate("Kunde"));
                    else if (ZDT.GetString(2) == "21")
                        lvi.SubItems.Add(Sprachtools.Translate("Lieferant"));
                    else if (ZDT.GetString(2) == "22")
                        lvi.SubItems.Add(Sprachtools.Translate("Hersteller"));
                    else if (ZDT.GetString(2) == "23")
                        lvi.SubItems.Add(Sprachtools.Translate("Lieferant/Hersteller"));
                }
                else if (iTag == 3)
                    lvi.SubItems.Add(Sprachtools.Translate("Personal"));
                else if (iTag == 4)
                    lvi.SubItems.Add(Sprachtools.Translate("Fremdpersonal"));

                // buOk_Click unboxes this as int to pass to MoveTo.
                lvi.Tag = ZDT.Cursor;
                lvi.Text = ZDT.GetString(4);
                lvEMailAuswahl.Items.Add(lvi);
                ZDT.Next();
            }
        }
        #endregion
        #region Methoden

        #region Buttons

        private void buAbbrechen_Click(object sender, EventArgs e)
        {
            close = true;
            DialogResult = DialogResult.Cancel;
            this.Close();
        }
        private void buOk_Click(object sender, EventArgs e)
        {
            // Only the first selected item is used. With nothing selected, the dialog stays open
            // and shows a hint.
            if (lvEMailAuswahl.SelectedItems.Count > 0)
            {
                int iCursor = (int)lvEMailAuswahl.SelectedItems[0].Tag;
                // Moving the table before Close() means a DialogResult of OK always leaves zdt on
                // the chosen row.
                zdt.MoveTo(iCursor);
                close = true;
                DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            else
                Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Bitte wählen Sie einen Empfänger aus."), Sprachtools.Translate("Hinweis"));
        }

        #endregion

        /// <summary>
        /// The form has no control box, so this handler only has to block closes that do not come
        /// from the buttons.
        /// </summary>
        private void EMailListe_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!close)
            {
                e.Cancel = true;
                Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Bitte wählen Sie einen Empfänger aus."), Sprachtools.Translate("Hinweis"));
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EMailListe));
            this.lvEMailAuswahl = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
            this.chFirma = new System.Windows.Forms.ColumnHeader();
            this.chAP = new System.Windows.Forms.ColumnHeader();
            this.chTyp = new System.Windows.Forms.ColumnHeader();
            this.zlbText = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.buOk = new System.Windows.Forms.Button();
            this.buAbbrechen = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvEMailAuswahl
            // 
            this.lvEMailAuswahl.AllowColumnReorder = true;
            this.lvEMailAuswahl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvEMailAuswahl.BackColor = System.Drawing.SystemColors.Window;
            this.lvEMailAuswahl.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chFirma,
            this.chAP,
            this.chTyp});
            this.lvEMailAuswahl.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvEMailAuswahl.FullRowSelect = true;
            this.lvEMailAuswahl.GridLines = true;
            this.lvEMailAuswahl.HideSelection = false;
            this.lvEMailAuswahl.Location = new System.Drawing.Point(12, 51);
            this.lvEMailAuswahl.Name = "lvEMailAuswahl";
            this.lvEMailAuswahl.Protected = false;
            this.lvEMailAuswahl.Size = new System.Drawing.Size(668, 306);
            this.lvEMailAuswahl.TabIndex = 0;
            this.lvEMailAuswahl.UseCompatibleStateImageBehavior = false;
            this.lvEMailAuswahl.View = System.Windows.Forms.View.Details;
            // 
            // chFirma
            // 
            this.chFirma.Text = "Empfänger";
            this.chFirma.Width = 200;
            // 
            // chAP
            // 
            this.chAP.Text = "Ansprechpartner";
            this.chAP.Width = 200;
            // 
            // chTyp
            // 
            this.chTyp.Text = "Typ";
            this.chTyp.Width = 150;
            // 
            // zlbText
            // 
            this.zlbText.AutoSize = true;
            this.zlbText.Location = new System.Drawing.Point(12, 18);
            this.zlbText.Name = "zlbText";
            this.zlbText.Size = new System.Drawing.Size(78, 15);
            this.zlbText.TabIndex = 1;
            this.zlbText.Text = "zephirLabel1";
            this.zlbText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buOk
            // 
            this.buOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buOk.Location = new System.Drawing.Point(216, 376);
            this.buOk.Name = "buOk";
            this.buOk.Size = new System.Drawing.Size(113, 27);
            this.buOk.TabIndex = 2;
            this.buOk.Text = "Übernehmen";
            this.buOk.UseVisualStyleBackColor = true;
            this.buOk.Click += new System.EventHandler(this.buOk_Click);
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buAbbrechen.Location = new System.Drawing.Point(360, 376);
            this.buAbbrechen.Name = "buAbbrechen";
            this.buAbbrechen.Size = new System.Drawing.Size(113, 27);
            this.buAbbrechen.TabIndex = 3;
            this.buAbbrechen.Text = "Abbrechen";
            this.buAbbrechen.UseVisualStyleBackColor = true;
            this.buAbbrechen.Click += new System.EventHandler(this.buAbbrechen_Click);
            // 
            // EMailListe
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 415);
            this.ControlBox = false;
            this.Controls.Add(this.buAbbrechen);
            this.Controls.Add(this.buOk);
            this.Controls.Add(this.zlbText);
            this.Controls.Add(this.lvEMailAuswahl);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "EMailListe";
            this.Text = "E-MailListe";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EMailListe_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
