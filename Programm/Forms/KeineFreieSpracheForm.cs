using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Forms
{
	/// <summary>
	/// Meldung, dass keine Sprache des Mandanten mehr frei ist (alle lizenzierten Sprachplätze belegt): Text in
	/// <see cref="lbPlatzhalter"/>, OK oder Abbrechen.
	/// </summary>
	public class KeineFreieSpracheForm : ZephirBaseDialog
	{
		public readonly Label lbPlatzhalter = new Label();
		private readonly Button buOK = new Button();
		private readonly Button buAbbrechen = new Button();

		public KeineFreieSpracheForm()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new Size(400, 140);

			lbPlatzhalter.SetBounds(12, 12, 376, 80);
			buOK.SetBounds(212, 105, 85, 25);
			buOK.Text = Sprachtools.Translate("OK");
			buOK.DialogResult = DialogResult.OK;
			buAbbrechen.SetBounds(303, 105, 85, 25);
			buAbbrechen.Text = Sprachtools.Translate("Abbrechen");
			buAbbrechen.DialogResult = DialogResult.Cancel;
			AcceptButton = buOK;
			CancelButton = buAbbrechen;
			Controls.AddRange(new Control[] { lbPlatzhalter, buOK, buAbbrechen });
		}
	}
}
