using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Base.Helper
{
	/// <summary>
	/// Fenster zum Handbuch (PDF): zeigt Titel, Datei und die angesprungene Stelle und öffnet das Dokument mit dem
	/// PDF-Betrachter des Systems, auf Wunsch an der benannten Sprungmarke (<c>#nameddest=</c>).
	/// </summary>
	public class HilfeFormular : Form
	{
		private readonly Label lbDatei = new Label();
		private readonly Label lbSprungmarke = new Label();
		private readonly Button buÖffnen = new Button();

		public HilfeFormular(string DokumentPfad) : this(DokumentPfad, null, true)
		{
		}

		/// <param name="DokumentPfad">Pfad des Handbuchs; ein relativer Pfad gilt ab dem Programmordner.</param>
		/// <param name="Titel">Überschrift des Fensters (null: unverändert).</param>
		/// <param name="AbsoluterPfad">false: DokumentPfad ist relativ zum Programmordner.</param>
		public HilfeFormular(string DokumentPfad, string Titel, bool AbsoluterPfad)
		{
			this.DokumentPfad = AbsoluterPfad || Path.IsPathRooted(DokumentPfad) ? DokumentPfad : Path.Combine(Application.StartupPath, DokumentPfad);
			Text = Titel ?? Sprachtools.Translate("Handbuch");
			ClientSize = new System.Drawing.Size(480, 120);

			lbDatei.SetBounds(10, 10, 460, 40);
			lbDatei.Text = this.DokumentPfad;
			lbSprungmarke.SetBounds(10, 55, 460, 20);
			buÖffnen.SetBounds(370, 85, 100, 25);
			buÖffnen.Text = Sprachtools.Translate("Öffnen");
			buÖffnen.Click += (s, e) => Öffnen();
			Controls.AddRange(new Control[] { lbDatei, lbSprungmarke, buÖffnen });
		}

		public string DokumentPfad { get; }

		/// <summary>Die zuletzt gesetzte Sprungmarke (benanntes Ziel im PDF), null für den Anfang.</summary>
		public string Sprungmarke { get; private set; }

		/// <summary>Setzt das benannte Ziel, an dem das Handbuch geöffnet wird.</summary>
		public void setNamedDest(string NamedDest)
		{
			Sprungmarke = NamedDest;
			lbSprungmarke.Text = string.IsNullOrEmpty(NamedDest) ? "" : Sprachtools.Translate("Sprungmarke") + ": " + NamedDest;
		}

		/// <summary>Öffnet das Handbuch mit dem Programm, das das System für PDF-Dateien vorsieht.</summary>
		public void Öffnen()
		{
			Process.Start(new ProcessStartInfo(DokumentPfad) { UseShellExecute = true });
		}
	}
}
