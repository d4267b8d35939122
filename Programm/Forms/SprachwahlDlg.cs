using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Forms
{
	/// <summary>
	/// Auswahl der Sprache beim Anmelden: bis zu fünf Sprachen auf radioButton1 bis radioButton5 (die ID der
	/// Mandantensprache im Tag); <see cref="SpracheID"/> ist die gewählte, null ohne Wahl.
	/// </summary>
	public class SprachwahlDlg : ZephirBaseDialog
	{
		public readonly Label label1 = new Label();
		public readonly RadioButton radioButton1 = new RadioButton();
		public readonly RadioButton radioButton2 = new RadioButton();
		public readonly RadioButton radioButton3 = new RadioButton();
		public readonly RadioButton radioButton4 = new RadioButton();
		public readonly RadioButton radioButton5 = new RadioButton();
		private readonly Button buOK = new Button();
		private readonly Button buAbbrechen = new Button();

		public SprachwahlDlg()
		{
			Text = "Sprachwahl";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new Size(320, 240);

			label1.SetBounds(12, 12, 296, 40);
			Controls.Add(label1);
			var Knöpfe = new[] { radioButton1, radioButton2, radioButton3, radioButton4, radioButton5 };
			for (int i = 0; i < Knöpfe.Length; i++)
			{
				Knöpfe[i].SetBounds(24, 56 + i * 26, 280, 22);
				Knöpfe[i].Visible = false;
				Controls.Add(Knöpfe[i]);
			}
			buOK.SetBounds(132, 205, 85, 25);
			buOK.Text = "OK";
			buOK.DialogResult = DialogResult.OK;
			buAbbrechen.SetBounds(223, 205, 85, 25);
			buAbbrechen.Text = "Abbrechen";
			buAbbrechen.DialogResult = DialogResult.Cancel;
			AcceptButton = buOK;
			CancelButton = buAbbrechen;
			Controls.AddRange(new Control[] { buOK, buAbbrechen });
		}

		/// <summary>Die Mandantensprache des gewählten Knopfes (sein Tag), null wenn keiner gewählt ist.</summary>
		public int? SpracheID
		{
			get
			{
				var Gewählt = new[] { radioButton1, radioButton2, radioButton3, radioButton4, radioButton5 }.FirstOrDefault(r => r.Visible && r.Checked);
				return Gewählt?.Tag as int?;
			}
		}

		/// <summary>Übersetzt die Texte des Dialogs in die angegebene Sprache.</summary>
		public void ControlÜbersetzen(Sprache Sprache)
		{
			SprachtoolsHelper.ControlÜbersetzen(this, Sprache);
		}
	}
}
