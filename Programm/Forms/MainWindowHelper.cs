using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Forms
{
	/// <summary>
	/// Zugang zum Hauptfenster für Fenster, Dialoge und den VerweisManager: das MDI-Hauptfenster,
	/// der Elternteil modaler Dialoge, die Liste offener Fenster und der Zähler geöffneter Fenster.
	/// Das Hauptfenster trägt sich beim Start selbst ein; solange es fehlt, sind MainWindow und MainParent null.
	/// </summary>
	public static partial class MainWindowHelper
	{
		/// <summary>Das MDI-Hauptfenster.</summary>
		public static Form MainWindow { get; set; }

		/// <summary>Elternteil für modale Dialoge; ohne eigenes Setzen das Hauptfenster.</summary>
		public static Form MainParent
		{
			get { return mainParent ?? MainWindow; }
			set { mainParent = value; }
		}
		private static Form mainParent;

		/// <summary>Die Fensterliste des Hauptfensters mit dem pCon-Warenkorb.</summary>
		public static FensterlistePanel mainFensterlistePanel { get; set; } = new FensterlistePanel();

		/// <summary>
		/// Wie oft jeder Fenstertyp in dieser Sitzung geöffnet wurde, getrennt nach Suchmodus (true) und normal.
		/// </summary>
		public static Dictionary<(Type, bool), int> formCounter { get; } = new Dictionary<(Type, bool), int>();

		private static readonly Stopwatch perfUhr = Stopwatch.StartNew();

		/// <summary>
		/// Zählt das Öffnen eines Fensters für die Sitzungsübersicht (Fehlerbericht).
		/// </summary>
		public static void IncrementFormCounter(Form Form)
		{
			// MdiToolbarForm.SuchDialogModus: als Suchdialog geöffnet
			bool suchModus = Form.GetType().GetProperty("SuchDialogModus")?.GetValue(Form) is bool b && b;
			var key = (Form.GetType(), suchModus);
			lock (formCounter)
			{
				formCounter.TryGetValue(key, out int anzahl);
				formCounter[key] = anzahl + 1;
			}
		}

		/// <summary>
		/// Schreibt einen Zeitstempel für ein Fenster in das Leistungsprotokoll (Trace):
		/// O = geöffnet, L = geladen, C = geschlossen, D = verworfen.
		/// </summary>
		public static void PerfLogger(object Obj, char Tag)
		{
			Trace.WriteLine($"PERF {perfUhr.ElapsedMilliseconds,10} ms {Tag} {Obj?.GetType().FullName}");
		}

		/// <summary>
		/// Die offenen Fenster der Anwendung; mit MitMdiKindern auch die im Hauptfenster eingebetteten.
		/// </summary>
		public static List<Form> GetOpenForms(bool MitMdiKindern)
		{
			return Application.OpenForms.Cast<Form>()
				.Where(f => MitMdiKindern || !f.IsMdiChild)
				.ToList();
		}

		/// <summary>Das Programmsymbol für Fenster und Dialoge.</summary>
		public static Icon GetZephirIcon()
		{
			return MainWindow?.Icon ?? Forms.Properties.Resources.ZephirIcon;
		}
	}
}
