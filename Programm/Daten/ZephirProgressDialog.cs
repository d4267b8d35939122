using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Daten
{
	/// <summary>
	/// Fortschrittsfenster des Programms. Run zeigt es modal über dem Elternfenster und lässt die Arbeit
	/// in einem Hintergrund-Thread laufen (bei <see cref="ProgressDialogTyp.Synchron"/> im GUI-Thread);
	/// ein Fehler der Arbeit wird nach dem Schließen im Aufrufer weitergeworfen. Die Arbeit meldet ihre
	/// Stufen über <see cref="IProgressDialog"/>; jede Stufe gilt bis zu ihrem Dispose.
	/// </summary>
	public class ZephirProgressDialog : Form, IProgressDialog
	{
		private readonly IWin32Window elter;
		private readonly ProgressDialogTyp typ;
		private readonly Label laText;
		private readonly Label laUntertext;
		private readonly ProgressBar pbFortschritt;
		private readonly Button buAbbrechen;
		private readonly Stack<Stufe> stufen = new Stack<Stufe>();
		private readonly string grundText;
		private volatile bool abgebrochen;
		private bool fertig;

		public ZephirProgressDialog(IWin32Window Elter, ProgressDialogTyp Typ, string Text = null)
		{
			elter = Elter;
			typ = Typ;
			grundText = Text ?? "";

			laText = new Label { AutoSize = false, Location = new Point(12, 12), Size = new Size(376, 20), Text = grundText };
			laUntertext = new Label { AutoSize = false, Location = new Point(12, 34), Size = new Size(376, 20) };
			pbFortschritt = new ProgressBar { Location = new Point(12, 58), Size = new Size(376, 20) };
			buAbbrechen = new Button { Text = "Abbrechen", Location = new Point(313, 86), Size = new Size(75, 23) };
			buAbbrechen.Click += (s, e) => { abgebrochen = true; buAbbrechen.Enabled = false; };

			// Laufband, solange keine Stufe mit bekannter Länge läuft; beim Startbild kein Balken.
			pbFortschritt.Style = typ == ProgressDialogTyp.GaugeOnly ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee;
			pbFortschritt.Visible = typ != ProgressDialogTyp.Splash;

			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = elter == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
			ClientSize = new Size(400, 118);
			base.Text = grundText;
			Controls.AddRange(new Control[] { laText, laUntertext, pbFortschritt, buAbbrechen });
		}

		/// <summary>Der Benutzer hat auf Abbrechen gedrückt; die Arbeit prüft das selbst und beendet sich.</summary>
		public bool HasAborted => abgebrochen;

		/// <summary>Führt die Arbeit aus, solange das Fenster angezeigt wird.</summary>
		public void Run(Action Arbeit)
		{
			if (typ == ProgressDialogTyp.Synchron)
			{
				Show(elter);
				try
				{
					Arbeit();
				}
				finally
				{
					fertig = true;
					Close();
				}
				return;
			}

			Exception fehler = null;
			Task aufgabe = Task.Run(() =>
			{
				try
				{
					Arbeit();
				}
				catch (Exception ex)
				{
					fehler = ex;
				}
			});
			Warten(aufgabe);
			if (fehler != null)
				ExceptionDispatchInfo.Capture(fehler).Throw();
		}

		/// <summary>Führt eine asynchrone Arbeit aus, solange das Fenster angezeigt wird.</summary>
		public void Run(Func<Task> Arbeit)
		{
			Run(() => Arbeit().GetAwaiter().GetResult());
		}

		private void Warten(Task Aufgabe)
		{
			// Das Fenster schließt sich, sobald die Arbeit fertig ist; war sie es schon vor dem Anzeigen,
			// wird es gar nicht erst gezeigt.
			Shown += (s, e) => Aufgabe.ContinueWith(t => Schließen(), TaskScheduler.FromCurrentSynchronizationContext());
			if (!Aufgabe.IsCompleted)
				ShowDialog(elter);
			Aufgabe.Wait();
		}

		private void Schließen()
		{
			fertig = true;
			Close();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Nur das Ende der Arbeit schließt das Fenster.
			if (!fertig && e.CloseReason == CloseReason.UserClosing)
				e.Cancel = true;
			base.OnFormClosing(e);
		}

		public IProgressIncrement UseIndefinit(string Text)
		{
			return NeueStufe(new Stufe(this, Text, 0, null, 0));
		}

		public IProgressIncrement UseIncrement(int Anzahl, string Einheit, string Text, int Start = 0)
		{
			return NeueStufe(new Stufe(this, Text, Anzahl, Einheit, Start));
		}

		private Stufe NeueStufe(Stufe Stufe)
		{
			lock (stufen)
				stufen.Push(Stufe);
			Anzeigen(Stufe);
			return Stufe;
		}

		private void StufeBeenden(Stufe Stufe)
		{
			Stufe vorige = null;
			lock (stufen)
			{
				if (stufen.Count == 0 || stufen.Peek() != Stufe)
					return;
				stufen.Pop();
				if (stufen.Count > 0)
					vorige = stufen.Peek();
			}
			if (vorige != null)
				Anzeigen(vorige);
			else
				ImGuiThread(() => { laText.Text = grundText; laUntertext.Text = ""; pbFortschritt.Style = ProgressBarStyle.Marquee; });
		}

		private void Anzeigen(Stufe Stufe)
		{
			string text = Stufe.Beschreibung();
			string untertext = Stufe.Untertext;
			int anzahl = Stufe.Anzahl, position = Math.Min(Stufe.Position, Stufe.Anzahl);
			ImGuiThread(() =>
			{
				laText.Text = text;
				laUntertext.Text = untertext ?? "";
				if (anzahl > 0)
				{
					pbFortschritt.Style = ProgressBarStyle.Continuous;
					pbFortschritt.Maximum = anzahl;
					pbFortschritt.Value = position;
				}
				else
					pbFortschritt.Style = ProgressBarStyle.Marquee;
			});
		}

		private void ImGuiThread(Action Aktion)
		{
			if (IsDisposed)
				return;
			if (InvokeRequired)
			{
				if (IsHandleCreated)
					BeginInvoke(Aktion);
			}
			else
				Aktion();
		}

		/// <summary>Eine Stufe der Anzeige: ein Laufband oder ein Zähler über Anzahl Schritte.</summary>
		private sealed class Stufe : IProgressIncrement
		{
			private readonly ZephirProgressDialog dialog;
			private readonly string einheit;
			private string text;

			public Stufe(ZephirProgressDialog Dialog, string Text, int Anzahl, string Einheit, int Start)
			{
				dialog = Dialog;
				text = Text;
				this.Anzahl = Anzahl;
				einheit = Einheit;
				Position = Start;
			}

			public int Anzahl { get; }

			public int Position { get; private set; }

			public string Untertext { get; private set; }

			/// <summary>z. B. "werden importiert (3 von 120 Artikel)".</summary>
			public string Beschreibung()
			{
				if (Anzahl <= 0)
					return text;
				return $"{text} ({Math.Min(Position, Anzahl)} / {Anzahl} {einheit})".Replace(" )", ")");
			}

			public void BeginIncrement()
			{
				Position++;
				dialog.Anzeigen(this);
			}

			public void BeginIncrement(string Untertext)
			{
				Position++;
				this.Untertext = Untertext;
				dialog.Anzeigen(this);
			}

			public void SetIncrementValue(int Wert, string Untertext)
			{
				Position = Wert;
				if (Untertext != null)
					this.Untertext = Untertext;
				dialog.Anzeigen(this);
			}

			public void SetText(string Text, bool Untertext = false)
			{
				if (Untertext)
					this.Untertext = Text;
				else
					text = Text;
				dialog.Anzeigen(this);
			}

			public void Dispose()
			{
				dialog.StufeBeenden(this);
			}
		}
	}
}
