/*
 * A six-button question dialog whose answer is read from the DialogResult returned when it closes.
 * "Ja (merken)" yields Abort, "Nein (merken)" yields Ignore and "Wiederherstellen" yields Retry,
 * so callers must map these results rather than the captions.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyneLin
{
	public class MandEntryQueryForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buYes;
		private System.Windows.Forms.Button buNo;
		private System.Windows.Forms.Button buCancel;
		private System.Windows.Forms.Button buRestore;
		/// <summary>
		/// Public, unlike the other labels, so outside code can put the entry's name into the bold
		/// middle line between "Der Eintrag" and the question.
		/// </summary>
		public System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buYesAll;
		private System.Windows.Forms.Button buNoAll;

		public MandEntryQueryForm()
		{
			//
			// Für die Unterstützung des Windows Forms-Designers
			//
			InitializeComponent();
			// Puts initial focus on "Nein" instead of the first-added button.
			this.ActiveControl = this.buNo;
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MandEntryQueryForm));
			this.buYes = new System.Windows.Forms.Button();
			this.buNo = new System.Windows.Forms.Button();
			this.buCancel = new System.Windows.Forms.Button();
			this.buRestore = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.buYesAll = new System.Windows.Forms.Button();
			this.buNoAll = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buYes
			// 
			this.buYes.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.buYes.Location = new System.Drawing.Point(81, 194);
			this.buYes.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.buYes.Name = "buYes";
			this.buYes.Size = new System.Drawing.Size(78, 27);
			this.buYes.TabIndex = 3;
			this.buYes.Text = "&Ja";
			this.buYes.UseVisualStyleBackColor = true;
			// 
			// buNo
			// 
			this.buNo.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.buNo.Location = new System.Drawing.Point(81, 227);
			this.buNo.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.buNo.Name = "buNo";
			this.buNo.Size = new System.Drawing.Size(78, 27);
			this.buNo.TabIndex = 6;
			this.buNo.Text = "&Nein";
			this.buNo.UseVisualStyleBackColor = true;
			// 
			// buCancel
			// 
			this.buCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buCancel.Location = new System.Drawing.Point(279, 194);
			this.buCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.buCancel.Name = "buCancel";
			this.buCancel.Size = new System.Drawing.Size(115, 27);
			this.buCancel.TabIndex = 5;
			this.buCancel.Text = "&Abbrechen";
			this.buCancel.UseVisualStyleBackColor = true;
			// 
			// buRestore
			// 
			this.buRestore.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buRestore.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.buRestore.Location = new System.Drawing.Point(279, 227);
			this.buRestore.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.buRestore.Name = "buRestore";
			this.buRestore.Size = new System.Drawing.Size(115, 27);
			this.buRestore.TabIndex = 8;
			this.buRestore.Text = "&Wiederherstellen";
			this.buRestore.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Padding = new System.Windows.Forms.Padding(24, 24, 24, 4);
			this.label1.Size = new System.Drawing.Size(474, 48);
			this.label1.TabIndex = 0;
			this.label1.Text = "Der Eintrag";
			// 
			// label2
			// 
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(0, 48);
			this.label2.Name = "label2";
			this.label2.Padding = new System.Windows.Forms.Padding(24, 14, 24, 16);
			this.label2.Size = new System.Drawing.Size(474, 46);
			this.label2.TabIndex = 1;
			this.label2.Text = "Mandant";
			// 
			// label3
			// 
			this.label3.Dock = System.Windows.Forms.DockStyle.Top;
			this.label3.Location = new System.Drawing.Point(0, 94);
			this.label3.Name = "label3";
			this.label3.Padding = new System.Windows.Forms.Padding(24, 4, 24, 24);
			this.label3.Size = new System.Drawing.Size(474, 48);
			this.label3.TabIndex = 2;
			this.label3.Text = "befindet sich nicht mehr in der Mandantenliste. Soll er entfernt werden?";
			// 
			// buYesAll
			// 
			this.buYesAll.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buYesAll.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.buYesAll.Location = new System.Drawing.Point(167, 194);
			this.buYesAll.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.buYesAll.Name = "buYesAll";
			this.buYesAll.Size = new System.Drawing.Size(104, 27);
			this.buYesAll.TabIndex = 4;
			this.buYesAll.Text = "Ja (merken)";
			this.buYesAll.UseVisualStyleBackColor = true;
			// 
			// buNoAll
			// 
			this.buNoAll.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buNoAll.DialogResult = System.Windows.Forms.DialogResult.Ignore;
			this.buNoAll.Location = new System.Drawing.Point(167, 227);
			this.buNoAll.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.buNoAll.Name = "buNoAll";
			this.buNoAll.Size = new System.Drawing.Size(104, 27);
			this.buNoAll.TabIndex = 7;
			this.buNoAll.Text = "Nein (merken) ";
			this.buNoAll.UseVisualStyleBackColor = true;
			// 
			// MandEntryQueryForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(474, 266);
			this.Controls.Add(this.buNoAll);
			this.Controls.Add(this.buYesAll);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buRestore);
			this.Controls.Add(this.buCancel);
			this.Controls.Add(this.buNo);
			this.Controls.Add(this.buYes);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.Name = "MandEntryQueryForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Fehlender Mandant";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
