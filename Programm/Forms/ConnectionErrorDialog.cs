/*
 * Builds a fixed-size dialog that shows a connection error, with an optional remark above it, and
 * then five labelled rows filled with server, port, login, password and database. Each row is
 * locked unless its edit flag allows changes. The constructor places every control at absolute
 * coordinates through Feld. After the dialog closes, the caller reads the possibly edited values
 * back through the string properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Forms
{
	/// <summary>
	/// Meldet einen Fehler beim Verbinden mit der Datenbank und lässt Server/Port, Benutzer/Kennwort und Datenbank
	/// neu eingeben, soweit sie änderbar sind; mit OK wird erneut verbunden.
	/// </summary>
	public class ConnectionErrorDialog : ZephirBaseDialog
	{
		private readonly TextBox tbFehler = new TextBox();
		private readonly TextBox tbServer = new TextBox();
		private readonly TextBox tbPort = new TextBox();
		private readonly TextBox tbLogin = new TextBox();
		private readonly TextBox tbPassword = new TextBox();
		private readonly TextBox tbDatabase = new TextBox();
		private readonly Button buOK = new Button();
		private readonly Button buAbbrechen = new Button();

		public ConnectionErrorDialog(Exception Ex, string Bemerkung, string Server, uint Port, string Login, string Password, string Database,
			bool ServerPortEditieren, bool DatenbankEditieren, bool UserPasswortEditieren)
		{
			Text = Sprachtools.Translate("Verbindungsfehler");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new Size(420, 320);

			tbFehler.SetBounds(12, 12, 396, 100);
			tbFehler.Multiline = true;
			tbFehler.ReadOnly = true;
			tbFehler.ScrollBars = ScrollBars.Vertical;
			// A null or empty remark adds no leading line. A null exception leaves only the
			// remark, because Ex?.Message is then null and string concatenation treats null as
			// empty.
			tbFehler.Text = (string.IsNullOrEmpty(Bemerkung) ? "" : Bemerkung + Environment.NewLine) + Ex?.Message;
			Controls.Add(tbFehler);

			Feld(Sprachtools.Translate("Server"), tbServer, Server, 0, ServerPortEditieren);
			// The port is shown as plain text, so the Port property returns exactly what was typed
			// and is not parsed back to a number.
			Feld(Sprachtools.Translate("Port"), tbPort, Port.ToString(), 1, ServerPortEditieren);
			Feld(Sprachtools.Translate("Benutzer"), tbLogin, Login, 2, UserPasswortEditieren);
			Feld(Sprachtools.Translate("Kennwort"), tbPassword, Password, 3, UserPasswortEditieren);
			tbPassword.UseSystemPasswordChar = true;
			Feld(Sprachtools.Translate("Datenbank"), tbDatabase, Database, 4, DatenbankEditieren);

			buOK.SetBounds(232, 285, 85, 25);
			buOK.Text = Sprachtools.Translate("Verbinden");
			buOK.DialogResult = DialogResult.OK;
			buAbbrechen.SetBounds(323, 285, 85, 25);
			buAbbrechen.Text = Sprachtools.Translate("Abbrechen");
			buAbbrechen.DialogResult = DialogResult.Cancel;
			AcceptButton = buOK;
			CancelButton = buAbbrechen;
			Controls.AddRange(new Control[] { buOK, buAbbrechen });
		}

		/// <summary>
		/// Places one label and its box on row Zeile, 30 pixels per row starting near y 124. For
		/// example, row 4 (database) puts the label at y 244 and the box at y 242, ending just
		/// above the buttons at y 285.
		/// </summary>
		private void Feld(string Bezeichnung, TextBox Box, string Wert, int Zeile, bool Editierbar)
		{
			var lb = new Label { Text = Bezeichnung };
			lb.SetBounds(12, 124 + Zeile * 30, 100, 22);
			Box.SetBounds(120, 122 + Zeile * 30, 288, 22);
			Box.Text = Wert;
			// Ohne Änderungsrecht bleibt das Feld sichtbar, aber gesperrt.
			Box.Enabled = Editierbar;
			Controls.Add(lb);
			Controls.Add(Box);
		}

		public string Server => tbServer.Text;
		public string Port => tbPort.Text;
		public string Login => tbLogin.Text;
		public string Password => tbPassword.Text;
		public string Database => tbDatabase.Text;
	}
}
