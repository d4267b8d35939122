using System;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>
	/// Wahl der Uhrzeit zu einem Datum (Kontextmenü des Datumsfelds): Stunden und Minuten, bei
	/// TimeFormat.ZeitSek auch Sekunden. Das Datum bleibt, nur die Uhrzeit ändert sich.
	/// </summary>
	public class UhrzeitDialog : Form
	{
		private readonly DateTimePicker dtpZeit = new DateTimePicker();

		public UhrzeitDialog(DateTime Wert, ZephirDateTimePicker.TimeFormat Format)
		{
			Text = Sprachtools.Translate("Uhrzeit");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(200, 75);
			dtpZeit.Format = DateTimePickerFormat.Custom;
			dtpZeit.CustomFormat = Format == ZephirDateTimePicker.TimeFormat.ZeitSek ? "HH:mm:ss" : "HH:mm";
			dtpZeit.ShowUpDown = true;
			dtpZeit.Bounds = new Rectangle(10, 10, 180, 22);
			dtpZeit.Value = Wert;
			var buOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(25, 42, 80, 25) };
			var buAbbrechen = new Button { Text = Sprachtools.Translate("Abbrechen"), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(110, 42, 80, 25) };
			AcceptButton = buOK;
			CancelButton = buAbbrechen;
			Controls.AddRange(new Control[] { dtpZeit, buOK, buAbbrechen });
			this.Format = Format;
		}

		private ZephirDateTimePicker.TimeFormat Format { get; }

		/// <summary>Das Datum des übergebenen Werts mit der gewählten Uhrzeit (ohne Sekunden, außer bei ZeitSek).</summary>
		public DateTime SelectedValue
		{
			get
			{
				DateTime z = dtpZeit.Value;
				return z.Date + new TimeSpan(z.Hour, z.Minute, Format == ZephirDateTimePicker.TimeFormat.ZeitSek ? z.Second : 0);
			}
		}
	}
}
