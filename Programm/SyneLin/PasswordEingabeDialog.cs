/*
 * A password prompt built on ZephirDialog, with the heading passed to the constructor shown beside
 * a masked text box. Focus goes to the text box when the dialog first appears. OnClosing
 * normalises the text according to how the dialog ends, and the Password property then reads that
 * text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daten;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;

namespace SyneLin
{
	public class PasswordEingabeDialog : ZephirDialog
	{
		private System.ComponentModel.IContainer components;
		private ZephirLabel zephirLabel1;
		private ZephirTextBox zephirTextBox1;

		#region Konstruktoren 

		public PasswordEingabeDialog(string Heading)
		{
			this.InitializeComponent();

			// In design mode the constructor returns before touching the label, so the designer
			// keeps the default caption "Passwort".
			if(CurrentAnwendung.DesignMode)
			{
				return;
			}

			this.zephirLabel1.Text = Heading;
		}
		#endregion

		#region Properties 

		/// <summary>
		/// Reads the text box live, so its value depends on what OnClosing left there.
		/// </summary>
		public string Password
		{
			get { return this.zephirTextBox1.Text; }
		}
		#endregion

		#region Funktionen 

		/// <summary>
		/// der Dialog wird beendet
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Runs the base closing logic first, then adjusts the text box for the chosen result.
			base.OnClosing(e);

			if(this.DialogResult == DialogResult.OK)
			{
				// For OK, a null text becomes an empty string.
				if (this.zephirTextBox1.Text == null)
				{
					this.zephirTextBox1.Text = string.Empty;
				}
			}
			else
			{
				// Any result other than OK clears the entry by assigning null.
				this.zephirTextBox1.Text = null;
			}
		}

		/// <summary>
		/// wird aufgerufen, wenn der Dialog das erste Mal angezeigt wird
		/// </summary>
		private void PasswordEingabeDialog_Shown(object sender, System.EventArgs e)
		{
			// Moves the cursor into the password box so the user can type at once.
			this.zephirTextBox1.Focus();
		}
		#endregion

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
			this.zephirLabel1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.zephirTextBox1 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.Location = new System.Drawing.Point(219, 8);
			// 
			// buOK
			// 
			this.buOK.Location = new System.Drawing.Point(131, 8);
			// 
			// buttonPanel
			// 
			this.buttonPanel.Location = new System.Drawing.Point(0, 63);
			this.buttonPanel.Size = new System.Drawing.Size(305, 40);
			// 
			// zephirLabel1
			// 
			this.zephirLabel1.Location = new System.Drawing.Point(12, 20);
			this.zephirLabel1.Name = "zephirLabel1";
			this.zephirLabel1.Size = new System.Drawing.Size(126, 21);
			this.zephirLabel1.TabIndex = 501;
			this.zephirLabel1.Text = "Passwort";
			this.zephirLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// zephirTextBox1
			// 
			this.zephirTextBox1.ContextMenuReadOnly = false;
			this.zephirTextBox1.EnableProcessCmdKey = true;
			this.zephirTextBox1.FireDirtyOn = true;
			this.zephirTextBox1.Location = new System.Drawing.Point(144, 20);
			this.zephirTextBox1.MaxLength = 32767;
			this.zephirTextBox1.Name = "zephirTextBox1";
			this.zephirTextBox1.PasswordChar = '*';
			this.zephirTextBox1.Size = new System.Drawing.Size(133, 21);
			this.zephirTextBox1.TabIndex = 502;
			// 
			// PasswordEingabeDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(305, 103);
			this.Controls.Add(this.zephirTextBox1);
			this.Controls.Add(this.zephirLabel1);
			this.FormSize = new System.Drawing.Size(321, 142);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "PasswordEingabeDialog";
			this.Text = "Authentifizierung";
			this.Shown += new System.EventHandler(this.PasswordEingabeDialog_Shown);
			this.Controls.SetChildIndex(this.buttonPanel, 0);
			this.Controls.SetChildIndex(this.zephirLabel1, 0);
			this.Controls.SetChildIndex(this.zephirTextBox1, 0);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
