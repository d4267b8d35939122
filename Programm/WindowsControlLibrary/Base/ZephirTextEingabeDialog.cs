/*
 * Asks the user for one line of text under a prompt, with an optional checkbox whose text the
 * caller supplies. The constructor fills the prompt, title and default value, and shows the
 * checkbox only when a text is given. ProcessCmdKey lets Enter and the configured save and confirm
 * keys trigger OK. Escape cancels only when the cancel button is hidden. After the dialog closes,
 * callers read the typed text through Verzeichnis and the checkbox state through CheckboxValue.
 */
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.BaseControls;

namespace WindowsControlLibrary.Base
{
	/// <summary>
	/// Dialog mit Label, Texteingabe und optionaler Checkbox (mit frei konfigurierbarem Text)
	/// </summary>
	public class ZephirTextEingabeDialog : ZephirDialog
	{
		// Variables
		#region Variables
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		protected System.Windows.Forms.Label lblPrompt;
		protected System.Windows.Forms.TextBox txtInput;
		protected ZephirCheckBox cbCustom;
		#endregion

		// Instance
		#region Constructors/Destructors
		/// <summary>
		/// Constructor
		///	</summary>
		public ZephirTextEingabeDialog()
		{
			InitializeComponent();

			// Reads User.Current and discards the value.
			_ = User.Current;
		}

		/// <summary>
		/// Constructor
		///	</summary>
		public ZephirTextEingabeDialog(string Label, string Title, string DefaultWert, string CheckboxText = null, bool CBchecked = false)
		{
			InitializeComponent();

			_ = User.Current;

			// Null keeps the checkbox hidden, while an empty string shows it without a label.
			if (CheckboxText != null)
			{
				cbCustom.Visible = true;
				cbCustom.Text = CheckboxText;
				cbCustom.Checked = CBchecked;
			}

			txtInput.Text = DefaultWert;
			lblPrompt.Text = Label;
			Text = Title;
			// Selecting the default text means the first keystroke replaces it.
			txtInput.SelectAll();
			txtInput.Focus();
		}
		#endregion

		// Properties
		#region Properties
		/// <summary>
		/// Zustand der Checkbox
		/// </summary>
		public bool CheckboxValue => cbCustom.Checked;

		/// <summary>
		/// Returns the text box content exactly as typed, without trimming.
		/// </summary>
		public string Verzeichnis => txtInput.Text;
		#endregion

		// Event report functions that are overridden -> Methods
		#region Methods
		/// <summary>
		/// Esc- und Enter-Taste erkennen
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// These keys only act while DialogResultOKAllowed is true. Focusing buOK first moves
			// focus out of the text box, so its Leave and Validating events run before
			// PerformClick raises OK's click.
			if (DialogResultOKAllowed && (
					keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.SaveAttribut)
					|| keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Recordconfirm)
					|| keyData == Keys.Enter
				))
			{
				this.buOK.Focus();
				this.buOK.PerformClick();
				return true;
			}

			// Escape closes the dialog with Cancel here only when the cancel button is hidden;
			// otherwise the key goes to the base handling.
			if (keyData == (Keys.Escape) && !this.buAbbrechen.Visible)
			{
				this.DialogResult = DialogResult.Cancel;
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion Methods

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			lblPrompt = new System.Windows.Forms.Label();
			txtInput = new System.Windows.Forms.TextBox();
			cbCustom = new ZephirCheckBox();
			buttonPanel.SuspendLayout();
			SuspendLayout();
			// 
			// buAbbrechen
			// 
			buAbbrechen.Location = new System.Drawing.Point(386, 8);
			// 
			// buOK
			// 
			buOK.Location = new System.Drawing.Point(298, 8);
			// 
			// buttonPanel
			// 
			buttonPanel.Controls.Add(cbCustom);
			buttonPanel.Location = new System.Drawing.Point(0, 99);
			buttonPanel.Size = new System.Drawing.Size(472, 40);
			buttonPanel.Controls.SetChildIndex(cbCustom, 0);
			buttonPanel.Controls.SetChildIndex(buOK, 0);
			buttonPanel.Controls.SetChildIndex(buAbbrechen, 0);
			// 
			// lblPrompt
			// 
			lblPrompt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			lblPrompt.Location = new System.Drawing.Point(12, 10);
			lblPrompt.Name = "lblPrompt";
			lblPrompt.Size = new System.Drawing.Size(454, 36);
			lblPrompt.TabIndex = 3;
			// 
			// txtInput
			// 
			txtInput.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			txtInput.Location = new System.Drawing.Point(12, 60);
			txtInput.Name = "txtInput";
			txtInput.Size = new System.Drawing.Size(448, 21);
			txtInput.TabIndex = 0;
			// 
			// cbCustom
			// 
			cbCustom.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			cbCustom.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			cbCustom.Location = new System.Drawing.Point(12, 7);
			cbCustom.Name = "cbCustom";
			cbCustom.ProtectedHelperMessage = null;
			cbCustom.Size = new System.Drawing.Size(280, 26);
			cbCustom.TabIndex = 4;
			cbCustom.UseVisualStyleBackColor = true;
			cbCustom.Visible = false;
			// 
			// ZephirTextEingabeDialog
			// 
			AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			ClientSize = new System.Drawing.Size(472, 139);
			Controls.Add(txtInput);
			Controls.Add(lblPrompt);
			FormSize = new System.Drawing.Size(488, 178);
			Location = new System.Drawing.Point(0, 0);
			Name = "ZephirTextEingabeDialog";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Controls.SetChildIndex(lblPrompt, 0);
			Controls.SetChildIndex(txtInput, 0);
			Controls.SetChildIndex(buttonPanel, 0);
			buttonPanel.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion Designer generated code
	}
}
