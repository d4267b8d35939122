/*
 * Collects the settings for a new client (Mandant): name, optional description, host, port,
 * database name, maintenance name, database interface and a ZEPHIR password. The constructor fills
 * the interface combo and applies the read-only and define-on-import modes. The checkbox handler
 * switches edit mode and hides the input panel. OnClosing validates only when the user confirms
 * with OK and cancels the close on the first failed check.
 */
using DatabaseLibrary;
using Daten;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.SpecialControls;

namespace SyneLin
{
	/// <summary>
	/// Builds on ZephirDialog, which supplies buOK, buAbbrechen, buttonPanel and Editiermodus. This
	/// class adds its inputs to panelMain and the import checkbox to buttonPanel.
	/// </summary>
	public class NeuerMandantDialog : ZephirDialog
	{
		private System.ComponentModel.IContainer components;
		public ZephirTextBox tbBeschreibung;
		public System.Windows.Forms.Label label1;
		public System.Windows.Forms.Label label3;
		public System.Windows.Forms.Label label6;
		public System.Windows.Forms.Label label7;
		public ZephirTextBox tbBezeichnung;
		/// <summary>
		/// The designer limits this box to 5 characters with MinValue 0 and MaxValue 65536;
		/// OnClosing does not check it.
		/// </summary>
		public IntegerTextBox itbPort;
		/// <summary>
		/// CharacterCasing is Lower, which the character check in OnClosing relies on for typed
		/// capitals.
		/// </summary>
		public ZephirTextBox tbDatenbank;
		public ZephirTextBox tbHost;
		public Label label8;
		public ZephirTextBox tbZephirPassword;
		public Label label9;
		private Panel panel4;
		private ZephirLabel zephirLabel2;
		private ZephirLabel zephirLabel1;
		private Panel panel1;
		/// <summary>
		/// A DropDownList without tab stop, filled by the constructor with the one interface value.
		/// </summary>
		public ZephirComboBox cobInterfaces;
		private Label label2;
		private Label label10;
		/// <summary>
		/// Sits in buttonPanel, not panelMain, so it stays visible and clickable while panelMain is
		/// hidden.
		/// </summary>
		public ZephirCheckBox cbDefineOnImport;
		/// <summary>
		/// Docks Fill and holds every input control; hiding it leaves only the button panel in
		/// view.
		/// </summary>
		private Panel panelMain;
		public ZephirTextBox tbWartungsname;
		public Label label4;

		public NeuerMandantDialog(bool ReadOnly, bool AllowDefineOnImport)
		{
			this.InitializeComponent();

			// In the designer the combo stays empty and both modes keep their defaults.
			if (this.DesignMode)
			{
				return;
			}

			// The list is filtered to SERVER_NEXT, the MySQL/MariaDB interface; GetValues gives that value once per alias
			// name (MySql, MySQL, MYSQL, MYSQLI, MariaDB, SERVER_NEXT), so Distinct leaves exactly that one value.
			this.cobInterfaces.InitItems(Enum.GetValues(typeof(DB_INTERFACE)).Cast<DB_INTERFACE>().Where(w => w == DB_INTERFACE.SERVER_NEXT).Distinct().Select(s => new KeyValuePair<object, string>(s, s.ToString())).ToList(), false);

			// Editiermodus(false) is the override below, so the inputs are locked but OK can still
			// be pressed.
			if (ReadOnly)
			{
				this.Editiermodus(false);
			}

			// Setting Checked to true raises CheckedChanged, which hides panelMain and leaves
			// editing mode. Both happen only when import-time definition is allowed and the dialog
			// is editable.
			this.cbDefineOnImport.Visible = AllowDefineOnImport && !ReadOnly;
			this.cbDefineOnImport.Checked = AllowDefineOnImport && !ReadOnly;
		}

		/// <summary>
		/// Checks run only when closing with OK, and only on fields that are not Protected. Any
		/// failed check shows its message and cancels the close, so the dialog stays open with the
		/// input intact.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Base handling runs first; the checks below only add to its result by setting
			// e.Cancel.
			base.OnClosing(e);

			if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					// The checks run top to bottom. The first failure throws into the catch below,
					// which shows the message through SendeAusnahme, so later fields are not
					// checked.
					if (!this.tbBezeichnung.Protected && string.IsNullOrWhiteSpace(this.tbBezeichnung.Text))
					{
						throw new Exception("Bitte geben Sie eine Bezeichnung an.");
					}

					if (!this.tbHost.Protected && string.IsNullOrWhiteSpace(this.tbHost.Text))
					{
						throw new Exception("Bitte geben Sie einen Host an.");
					}

					if (!this.tbDatenbank.Protected)
					{
						if (string.IsNullOrWhiteSpace(this.tbDatenbank.Text))
						{
							throw new Exception("Bitte geben Sie eine Datenbank an.");
						}

						// Only ASCII a-z, 0-9 and '_' are accepted. Lower casing on the box turns
						// typed capitals into lowercase, but 'ä' or '-' still fail: "kunde_01"
						// passes, "kunde-01" does not.
						foreach (char c in this.tbDatenbank.Text.ToCharArray())
						{
							if ((c < '0' || c > '9') && (c < 'a' || c > 'z') && c != '_')
							{
								// Focus moves to the database box only for a bad character, not
								// when the field is empty.
								this.ActiveControl = this.tbDatenbank;
								throw new Exception("Das Feld 'Datenbank' darf nur Kleinbuchstaben, Dezimalziffern und Unterstriche enthalten."
									+ "Großbuchstaben, Umlaute, Sonderzeichen etc. sind nicht zulässig.");
							}
						}
					}

					// IsNullOrEmpty rather than IsNullOrWhiteSpace, so a password of spaces skips
					// the prompt. Any answer but Yes, including Cancel, keeps the dialog open.
					if (!this.tbZephirPassword.Protected && string.IsNullOrEmpty(this.tbZephirPassword.Text))
					{
						if (VerweisManager.SendeNachricht("ACHTUNG: Sie haben kein ZEPHIR-Passwort vergeben. Trotzdem fortfahren?",
								null, MessageType.Question, MessageOptions.YesNoCancel, null, MessageOutput.FehlerAnzeige) != MessageOption.Yes)
						{
							e.Cancel = true;
						}
					}
				}
				catch (Exception ex)
				{
					VerweisManager.SendeAusnahme(ex);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// OK stays unprotected in every mode, so a read-only dialog can still be confirmed.
		/// </summary>
		protected override void Editiermodus(bool Editmode)
		{
			base.Editiermodus(Editmode);
			this.buOK.Protected = false;
		}

		private void cbDefineOnImport_CheckedChanged(object sender, EventArgs e)
		{
			// Checked means edit mode off and the panel hidden; unchecking restores both.
			this.Editiermodus(!this.cbDefineOnImport.Checked);
			// Set after Editiermodus so that call cannot leave the checkbox locked; the user must
			// be able to uncheck it again.
			this.cbDefineOnImport.Protected = false;
			this.panelMain.Visible = !this.cbDefineOnImport.Checked;
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Releases designer components before the base form cleans up.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NeuerMandantDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.tbBeschreibung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.tbZephirPassword = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.itbPort = new WindowsControlLibrary.SpecialControls.IntegerTextBox();
			this.tbBezeichnung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.tbHost = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.tbDatenbank = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.panel4 = new System.Windows.Forms.Panel();
			this.zephirLabel2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.zephirLabel1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.cobInterfaces = new WindowsControlLibrary.BaseControls.ZephirComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.cbDefineOnImport = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
			this.panelMain = new System.Windows.Forms.Panel();
			this.tbWartungsname = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.buttonPanel.SuspendLayout();
			this.panelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.Location = new System.Drawing.Point(429, 8);
			this.buAbbrechen.TabIndex = 2;
			// 
			// buOK
			// 
			this.buOK.Location = new System.Drawing.Point(341, 8);
			this.buOK.TabIndex = 1;
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.Add(this.cbDefineOnImport);
			this.buttonPanel.Location = new System.Drawing.Point(0, 362);
			this.buttonPanel.Size = new System.Drawing.Size(515, 40);
			this.buttonPanel.Controls.SetChildIndex(this.cbDefineOnImport, 0);
			this.buttonPanel.Controls.SetChildIndex(this.buOK, 0);
			this.buttonPanel.Controls.SetChildIndex(this.buAbbrechen, 0);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(29, 136);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(67, 15);
			this.label1.TabIndex = 4;
			this.label1.Text = "Datenbank";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(29, 109);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(33, 15);
			this.label3.TabIndex = 0;
			this.label3.Text = "Host";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(29, 55);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(78, 15);
			this.label6.TabIndex = 8;
			this.label6.Text = "Bezeichnung";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(29, 82);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(115, 15);
			this.label7.TabIndex = 12;
			this.label7.Text = "Beschreibung (opt.)";
			// 
			// tbBeschreibung
			// 
			this.tbBeschreibung.ContextMenuReadOnly = false;
			this.tbBeschreibung.EnableProcessCmdKey = true;
			this.tbBeschreibung.FireDirtyOn = true;
			this.tbBeschreibung.Location = new System.Drawing.Point(150, 79);
			this.tbBeschreibung.MaxLength = 32767;
			this.tbBeschreibung.Name = "tbBeschreibung";
			this.tbBeschreibung.Size = new System.Drawing.Size(327, 21);
			this.tbBeschreibung.TabIndex = 1;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(29, 314);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(59, 15);
			this.label8.TabIndex = 14;
			this.label8.Text = "Passwort";
			// 
			// tbZephirPassword
			// 
			this.tbZephirPassword.ContextMenuReadOnly = false;
			this.tbZephirPassword.EnableProcessCmdKey = true;
			this.tbZephirPassword.FireDirtyOn = true;
			this.tbZephirPassword.Location = new System.Drawing.Point(150, 311);
			this.tbZephirPassword.MaxLength = 32767;
			this.tbZephirPassword.Name = "tbZephirPassword";
			this.tbZephirPassword.PasswordChar = '●';
			this.tbZephirPassword.Size = new System.Drawing.Size(327, 21);
			this.tbZephirPassword.TabIndex = 6;
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.label9.Location = new System.Drawing.Point(29, 234);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(448, 63);
			this.label9.TabIndex = 21;
			this.label9.Text = resources.GetString("label9.Text");
			// 
			// itbPort
			// 
			this.itbPort.ContextMenuReadOnly = false;
			this.itbPort.EnableProcessCmdKey = true;
			this.itbPort.FireDirtyOn = true;
			this.itbPort.Location = new System.Drawing.Point(365, 106);
			this.itbPort.MaxLength = 5;
			this.itbPort.MaxValue = 65536;
			this.itbPort.MinValue = 0;
			this.itbPort.Name = "itbPort";
			this.itbPort.Size = new System.Drawing.Size(112, 21);
			this.itbPort.TabIndex = 3;
			this.itbPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// tbBezeichnung
			// 
			this.tbBezeichnung.ContextMenuReadOnly = false;
			this.tbBezeichnung.EnableProcessCmdKey = true;
			this.tbBezeichnung.FireDirtyOn = true;
			this.tbBezeichnung.Location = new System.Drawing.Point(150, 52);
			this.tbBezeichnung.MaxLength = 32767;
			this.tbBezeichnung.Name = "tbBezeichnung";
			this.tbBezeichnung.Size = new System.Drawing.Size(327, 21);
			this.tbBezeichnung.TabIndex = 0;
			// 
			// tbHost
			// 
			this.tbHost.ContextMenuReadOnly = false;
			this.tbHost.EnableProcessCmdKey = true;
			this.tbHost.FireDirtyOn = true;
			this.tbHost.Location = new System.Drawing.Point(150, 106);
			this.tbHost.MaxLength = 32767;
			this.tbHost.Name = "tbHost";
			this.tbHost.Size = new System.Drawing.Size(147, 21);
			this.tbHost.TabIndex = 2;
			// 
			// tbDatenbank
			// 
			this.tbDatenbank.CharacterCasing = System.Windows.Forms.CharacterCasing.Lower;
			this.tbDatenbank.ContextMenuReadOnly = false;
			this.tbDatenbank.EnableProcessCmdKey = true;
			this.tbDatenbank.FireDirtyOn = true;
			this.tbDatenbank.Location = new System.Drawing.Point(150, 133);
			this.tbDatenbank.MaxLength = 32767;
			this.tbDatenbank.Name = "tbDatenbank";
			this.tbDatenbank.Size = new System.Drawing.Size(147, 21);
			this.tbDatenbank.TabIndex = 4;
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel4.Location = new System.Drawing.Point(15, 40);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(140, 1);
			this.panel4.TabIndex = 530;
			// 
			// zephirLabel2
			// 
			this.zephirLabel2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.zephirLabel2.Location = new System.Drawing.Point(23, 20);
			this.zephirLabel2.Name = "zephirLabel2";
			this.zephirLabel2.Size = new System.Drawing.Size(123, 17);
			this.zephirLabel2.TabIndex = 529;
			this.zephirLabel2.Text = "Neuer Mandant";
			this.zephirLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// zephirLabel1
			// 
			this.zephirLabel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.zephirLabel1.Location = new System.Drawing.Point(23, 194);
			this.zephirLabel1.Name = "zephirLabel1";
			this.zephirLabel1.Size = new System.Drawing.Size(123, 17);
			this.zephirLabel1.TabIndex = 529;
			this.zephirLabel1.Text = "ZEPHIR-Passwort";
			this.zephirLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Location = new System.Drawing.Point(15, 214);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(140, 1);
			this.panel1.TabIndex = 530;
			// 
			// cobInterfaces
			// 
			this.cobInterfaces.BackColor = System.Drawing.SystemColors.Info;
			this.cobInterfaces.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cobInterfaces.Location = new System.Drawing.Point(365, 132);
			this.cobInterfaces.Name = "cobInterfaces";
			this.cobInterfaces.SelectedID = 0;
			this.cobInterfaces.Size = new System.Drawing.Size(112, 23);
			this.cobInterfaces.Tabelle = null;
			this.cobInterfaces.TabIndex = 5;
			this.cobInterfaces.TabStop = false;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(330, 108);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(29, 15);
			this.label2.TabIndex = 533;
			this.label2.Text = "Port";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(305, 136);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(54, 15);
			this.label10.TabIndex = 534;
			this.label10.Text = "Interface";
			// 
			// cbDefineOnImport
			// 
			this.cbDefineOnImport.AutoSize = true;
			this.cbDefineOnImport.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.cbDefineOnImport.Location = new System.Drawing.Point(12, 11);
			this.cbDefineOnImport.Name = "cbDefineOnImport";
			this.cbDefineOnImport.ProtectedHelperMessage = null;
			this.cbDefineOnImport.Size = new System.Drawing.Size(278, 19);
			this.cbDefineOnImport.TabIndex = 0;
			this.cbDefineOnImport.Text = "Neuen Mandanten erst beim Import definieren";
			this.cbDefineOnImport.UseVisualStyleBackColor = true;
			this.cbDefineOnImport.CheckedChanged += new System.EventHandler(this.cbDefineOnImport_CheckedChanged);
			// 
			// panelMain
			// 
			this.panelMain.Controls.Add(this.tbWartungsname);
			this.panelMain.Controls.Add(this.label4);
			this.panelMain.Controls.Add(this.zephirLabel2);
			this.panelMain.Controls.Add(this.label2);
			this.panelMain.Controls.Add(this.label9);
			this.panelMain.Controls.Add(this.label10);
			this.panelMain.Controls.Add(this.tbDatenbank);
			this.panelMain.Controls.Add(this.cobInterfaces);
			this.panelMain.Controls.Add(this.label1);
			this.panelMain.Controls.Add(this.panel1);
			this.panelMain.Controls.Add(this.tbHost);
			this.panelMain.Controls.Add(this.panel4);
			this.panelMain.Controls.Add(this.label3);
			this.panelMain.Controls.Add(this.zephirLabel1);
			this.panelMain.Controls.Add(this.tbBezeichnung);
			this.panelMain.Controls.Add(this.label6);
			this.panelMain.Controls.Add(this.tbZephirPassword);
			this.panelMain.Controls.Add(this.tbBeschreibung);
			this.panelMain.Controls.Add(this.label8);
			this.panelMain.Controls.Add(this.label7);
			this.panelMain.Controls.Add(this.itbPort);
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point(0, 0);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(515, 402);
			this.panelMain.TabIndex = 535;
			// 
			// tbWartungsname
			// 
			this.tbWartungsname.ContextMenuReadOnly = false;
			this.tbWartungsname.EnableProcessCmdKey = true;
			this.tbWartungsname.FireDirtyOn = true;
			this.tbWartungsname.Location = new System.Drawing.Point(150, 160);
			this.tbWartungsname.MaxLength = 32767;
			this.tbWartungsname.Name = "tbWartungsname";
			this.tbWartungsname.Size = new System.Drawing.Size(327, 21);
			this.tbWartungsname.TabIndex = 535;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(29, 163);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(92, 15);
			this.label4.TabIndex = 536;
			this.label4.Text = "Wartungsname";
			// 
			// NeuerMandantDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(515, 402);
			this.Controls.Add(this.panelMain);
			this.FormSize = new System.Drawing.Size(531, 441);
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "NeuerMandantDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Neuer Mandant";
			this.Controls.SetChildIndex(this.panelMain, 0);
			this.Controls.SetChildIndex(this.buttonPanel, 0);
			this.buttonPanel.ResumeLayout(false);
			this.buttonPanel.PerformLayout();
			this.panelMain.ResumeLayout(false);
			this.panelMain.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
