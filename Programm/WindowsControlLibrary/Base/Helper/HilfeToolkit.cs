/*
 * Opens help documents: a given manual file, or the main manual fetched through a progress dialog
 * and cached, plus helpers for jump-mark text. OpenAvenueHandbuch keeps the fetched path and the
 * fetch time in static fields and reuses one help form across calls, recreating it once it is
 * disposed. When showing a form fails, each opening path falls back to starting the file with the
 * shell. Jump marks are cut to 40 characters both when cleaned and when passed to the form.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Daten;
using Forms;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using VerweisManager = Daten.VerweisManager;

#nullable disable
namespace WindowsControlLibrary.Base.Helper
{
  public static class HilfeToolkit
  {
	  public const string SuchpanelSprungmarke = "Suche";

	  /// <summary>
	  /// Shared help form for the main manual; it is replaced only when null, disposing or
	  /// disposed.
	  /// </summary>
	  private static HilfeFormular hilfeFormular;
	  /// <summary>
	  /// Time of the last successful fetch; MinValue until the first one.
	  /// </summary>
	  private static DateTime lastAccess = DateTime.MinValue;
	  /// <summary>
	  /// Local path of the fetched manual; null forces a fetch on the next call.
	  /// </summary>
	  private static string dokumentPath;

	  public static void OpenSpezialHandbuch(string HandbuchPfad, string HandbuchTitel)
		{
			GuiTools.BeginWait();
			
			try
			{
				// Windows Forms need an STA thread to show a form, so on an MTA thread the file is
				// handed to the shell, with its path taken relative to the startup folder.
				if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
				{
					Process.Start(Application.StartupPath + "\\" + HandbuchPfad);
				}
				else
				{
					// A new form is created on every call, unlike the shared one below. TopMost is
					// set only while showing, to bring the form to the front, and is then cleared
					// so it behaves as a normal window.
					HilfeFormular hilfeFormular = new HilfeFormular(HandbuchPfad, HandbuchTitel, false);
					hilfeFormular.Text = Sprachtools.Translate("Handbuch ZEPHIR Avenue");
					hilfeFormular.TopMost = true;
					hilfeFormular.Show();
					if (hilfeFormular.WindowState == FormWindowState.Minimized)
						hilfeFormular.WindowState = FormWindowState.Normal;

					hilfeFormular.TopMost = false;
				}
			}
			catch
			{
				// Any failure above, including one inside the form, falls back to the shell; a
				// message appears only if that fails too.
				try
				{
					Process.Start(Application.StartupPath + "\\" + HandbuchPfad);
				}
				catch (Exception)
				{
					VerweisManager.SendeNachricht("Hilfedatei nicht verfügbar.", null, null, null, null, MessageOutput.MessageBox);
				}
			}
			finally
			{
				GuiTools.EndWait();
			}
		}

        public static void OpenAvenueHandbuch(
		  bool IstAdminConsole = false,
		  string Sprungmarke = null)
		{
			// Refetch when nothing is cached or the cache is older than an hour: after a fetch at
			// 10:00, a call at 10:59 reuses the path and a call at 11:01 downloads again.
			if (HilfeToolkit.dokumentPath == null || (DateTime.Now - HilfeToolkit.lastAccess).TotalMinutes > 60.0)
			{
				ZephirProgressDialog progressDialog = new ZephirProgressDialog(MainWindowHelper.MainParent, ProgressDialogTyp.Standard, Sprachtools.Translate("Handbuch abrufen"));
				progressDialog.Run((() =>
				{
					try
					{
						HilfeToolkit.dokumentPath = new SyneLin.DokumentationManager(progressDialog, CurrentAnwendung.RalvenorStandloneModus ? ZephirDokumentation.AvenueRalvenor : ZephirDokumentation.Avenue, IstAdminConsole, true).LadeAktuellesDokument(true).DownloadWennNötig(progressDialog);
						HilfeToolkit.lastAccess = DateTime.Now;
					}
					catch (Exception ex)
					{
						// Clearing the path makes the check below return without opening anything,
						// and the next call tries again.
						HilfeToolkit.dokumentPath = null;
						VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.MessageBox);
					}
				}));
			}
			if (HilfeToolkit.dokumentPath == null)
				return;
			try
			{
				// The form is created and shown on the main window's thread.
				InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainParent, (Delegate)(() =>
				{
					if (HilfeToolkit.hilfeFormular == null || HilfeToolkit.hilfeFormular.Disposing || HilfeToolkit.hilfeFormular.IsDisposed)
					{
						HilfeToolkit.hilfeFormular = new HilfeFormular(HilfeToolkit.dokumentPath);
						HilfeToolkit.hilfeFormular.Text = Sprachtools.Translate("Handbuch") + " " + ZephirPaket.Avenue.Bezeichnung;
					}
					if (!string.IsNullOrEmpty(Sprungmarke))
					{
						try
						{
							// The jump mark is cut to 40 characters, the same limit
							// SprungmarkeAufräumen uses. Any error while setting it is ignored so
							// the manual still opens.
							HilfeToolkit.hilfeFormular.setNamedDest(Sprungmarke.Length > 40 ? Sprungmarke.Substring(0, 40) : Sprungmarke);
						}
						catch
						{
						}
					}
					HilfeToolkit.hilfeFormular.Show();
					if (HilfeToolkit.hilfeFormular.WindowState == FormWindowState.Minimized)
						HilfeToolkit.hilfeFormular.WindowState = FormWindowState.Normal;
					HilfeToolkit.hilfeFormular.BringToFront();
				}), false);
			}
			catch
			{
				// If showing the form fails, the document is opened with the shell instead.
				Process.Start(HilfeToolkit.dokumentPath);
			}
		}

        /// <summary>
        /// Removes every character that is not a regex word character (letters, digits, underscore)
        /// and keeps at most 40: "Kunden-Liste #2" becomes "KundenListe2". A null input throws from
        /// Regex.Replace.
        /// </summary>
        public static string SprungmarkeAufräumen(this string Sprungmarke)
		{
			string input = Regex.Replace(Sprungmarke, "[^\\w]", "");
			if (input.Length > 40)
				return input.Substring(0, 40);
			return input;
		}

        /// <summary>
        /// Shows the jump mark with its form name and copies the mark to the clipboard only when
        /// the user confirms with OK.
        /// </summary>
        public static void SprungMarkenTest(string Formular, string Sprungmarke)
		{
			if (VerweisManager.SendeNachricht(Sprachtools.Translate("Sprungmarke: {0}\n\nFormular: {1}", Sprungmarke, Formular), Sprachtools.Translate("Sprungmarkenausgabe"), null, MessageOptions.OkCancel, null, MessageOutput.MessageBox) != MessageOption.OK)
				return;
			Clipboard.SetDataObject(Sprungmarke);
		}
	}
}
