/*
 * Lists the documentation files of one kind from the update server or from an external folder
 * listing. If the server fails, it rebuilds the list from copies cached in a per-user local
 * folder. It then picks the best file for the current language and main version, and downloads or
 * opens it. The constructor resolves the language and normally fills Dokumente at once;
 * LadeAktuellesDokument ranks that list, and each nested Dokument caches itself under a
 * timestamped name. AnfrageError keeps the query failure text so later exceptions can carry it,
 * and the static helpers chain these steps for common uses.
 */
using Daten;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using Tools;
using Exception = System.Exception;
using Task = System.Threading.Tasks.Task;

namespace SyneLin
{
	public class DokumentationManager
	{
		/// <summary>
		/// Cache folder shared by the offline fallback in Abfrage and by DownloadWennNötig, built
		/// from two package keys below LocalApplicationData.
		/// </summary>
		public static string LokalerOrdner { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ZephirPaket.Fenvito.UniqueKey, ZephirPaket.Dokumentation.UniqueKey);

		public List<Dokument> Dokumente { get; set; } = [];

		public ZephirDokumentation FenvitoDokumentation { get; }

		public IsoCode AktuelleSprache { get; }

		/// <summary>
		/// Starts with two line breaks because it is appended to exception texts in
		/// LadeAktuellesDokument; it is reset to null after a successful query.
		/// </summary>
		public string? AnfrageError { get; set; }

		public DokumentationManager(IProgressDialog ProgressDialog, ZephirDokumentation FenvitoDokumentation, bool IstAdminConsole, bool Anfrage = true)
		{
			// Stored first because Abfrage reads it. The language below comes from the current
			// user's code, compared upper-case with the IsoCode values, and otherwise from the UI
			// culture (English, Spanish or French), with German as the last fallback.
			this.FenvitoDokumentation = FenvitoDokumentation;

			// Ermitteln der aktuellen Sprache
			AktuelleSprache = EnumWrapper.GetValues<IsoCode>().Where(w => w.CodeUpper == User.Current?.Sprache.IsoCode.Code.ToUpper()).SingleOrDefault() ??
				(Thread.CurrentThread.CurrentUICulture.Name == User.KulturENGUS ? IsoCode.ENG :
				(Thread.CurrentThread.CurrentUICulture.Name == User.KulturSPAKOL ? IsoCode.SPA :
				(Thread.CurrentThread.CurrentUICulture.Name == User.KulturFRFR ? IsoCode.FRE : IsoCode.GER)));

			// With Anfrage false, Dokumente stays empty until the caller runs Abfrage itself.
			if (Anfrage)
			{
				Abfrage(ProgressDialog, IstAdminConsole);
			}
		}

		/// <summary>
		/// AktuelleSprache is not assigned on this path and keeps its default value.
		/// </summary>
		public DokumentationManager(IProgressDialog ProgressDialog, ZephirDokumentation FenvitoDokumentation, bool IstAdminConsole, string ExternUPD, string ElementMuster, List<Regex> UrlErgänzen)
		{
			this.FenvitoDokumentation = FenvitoDokumentation;

			AnfrageExtern(ProgressDialog, IstAdminConsole, ExternUPD, ElementMuster, UrlErgänzen);
		}

		public void Abfrage(IProgressDialog ProgressDialog, bool IstAdminConsole)
		{
			using (ProgressDialog.UseIndefinit("Dokumente vom Typ '{0}' werden abgerufen".Translate(FenvitoDokumentation.Bezeichnung)))
			{
				// Server folder for this kind, made from the package key and the kind's UpdFolder.
				string UpdPfad = "https://upd.example/" + ZephirPaket.Dokumentation.PaketKey + "/" + FenvitoDokumentation.UpdFolder;
				List<UpdElement> UpdElemente;
				try
				{
					UpdElemente = UpdHelper.SucheOrdner(UpdPfad, FenvitoDokumentation.GetFilePattern(), IstAdminConsole);
					AnfrageError = null;
				}
				catch (Exception ex)
				{
					AnfrageError = "\n\n" + "Abruf der Dokumente vom UPD-Server fehlgeschlagen. Stellen Sie sicher, dass eine Internetverbindung vorliegt.".Translate() + " " + ex.Message;
					VerweisManager.SendeAusnahme(ex, "Dokumentationen werden lokal abgerufen, da Server-Verbindung fehlgeschlagen.");
					UpdElemente = [];
					// Offline fallback: every cached file whose name starts with the kind's
					// UniqueKey and an underscore is turned back into an UpdElement.
					foreach (var Datei in (Directory.Exists(LokalerOrdner) ? Directory.GetFiles(LokalerOrdner) : Array.Empty<string>())
						.Select(s => Path.GetFileName(s))
						.Where(w => w.StartsWith(FenvitoDokumentation.UniqueKey + "_"))
						.ToList())
					{
						try
						{
							// Reverses DateiNameMitZeitstempel. The suffix " (" + 16 timestamp
							// characters + ").pdf" has 23 characters, so dropping 23 and adding
							// ".pdf" restores the element name. For "Key_A (<stamp>).pdf" this
							// gives "Key_A.pdf", and the stamp starts at 9 + 2 − 4 = 7.
							var ElementDateiname = Datei.Substring(0, Datei.Length - ("yyyy-MM-dd_HH-mm".Length + 7)) + ".pdf";
							// A stamp that does not parse throws here, and the catch below skips
							// only that file.
							UpdElemente.Add(new UpdElement(UpdPfad, ElementDateiname, DateTime.TryParseExact(Datei.Substring(ElementDateiname.Length + 2 - 4, "yyyy-MM-dd_HH-mm".Length), "yyyy-MM-dd_HH-mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var zeit) ? zeit : throw new Exception("Invalider Zeitstempel"), FenvitoDokumentation.GetFilePattern()));
						}
						catch (Exception ex2)
						{
							VerweisManager.SendeAusnahme(ex2, "Invalides lokales Dokument gefunden: '" + Datei + "'");
						}
					}
				}

				// Each element is wrapped with a back reference to this manager and sorted by
				// ascending version.
				Dokumente = UpdElemente.Select(s => new Dokument(this, s)).OrderBy(o => o.UpdElement.Version).ToList();
			}
		}

		public void AnfrageExtern(IProgressDialog ProgressDialog, bool IstAdminConsole, string ExternUPD, string ElementMuster, List<Regex> UrlErgänzen)
		{
			using (ProgressDialog.UseIndefinit("Dokumente vom Typ '{0}' werden abgerufen".Translate(FenvitoDokumentation.Bezeichnung)))
			{
				try
				{
					var UpdElemente = UpdHelper.SucheExternenOrdner(ExternUPD, ElementMuster, IstAdminConsole, UrlErgänzen);
					AnfrageError = null;

					// On failure this assignment is skipped, so Dokumente keeps its earlier
					// content.
					Dokumente = UpdElemente.Select(s => new Dokument(this, s)).OrderBy(o => o.UpdElement.Version).ToList();
				}
				catch (Exception ex)
				{
					AnfrageError = "\n\n" + "Abruf der Dokumente fehlgeschlagen. Stellen Sie sicher, dass eine Internetverbindung vorliegt.".Translate() + " " + ex.Message;
					VerweisManager.SendeAusnahme(ex, "Server-Verbindung fehlgeschlagen.");
				}
			}
		}

		/// <summary>
		/// Sorting booleans in descending order puts true first. The keys are: a matching main
		/// version (any version if the kind has none), then the current language, then German, then
		/// the highest version. For ENG and main version 5, the list (GER,5), (ENG,4) yields
		/// (GER,5), because the version key comes first.
		/// </summary>
		public Dokument LadeAktuellesDokument(bool ErlaubeAndereVariante = true)
		{
			var deutschSprachkürzel = IsoCode.GER;
			var currentHauptversion = CurrentAnwendung.Version.Convert(0);
			Dokument? gefundeneVariante = Dokumente.OrderByDescending(o => !FenvitoDokumentation.HasHauptversion || o.UpdElement.Version == currentHauptversion)
				.ThenByDescending(v => v.UpdElement.IsoCode == AktuelleSprache)
				.ThenByDescending(v => v.UpdElement.IsoCode == deutschSprachkürzel)
				.ThenByDescending(v => v.UpdElement.Version)
				.FirstOrDefault();

			// Returns the top candidate even if its language or version differs; it fails only
			// when there are no documents at all.
			if (ErlaubeAndereVariante)
			{
				return gefundeneVariante ?? throw new Exception("Es steht kein Dokument vom Typ '{0}' zur Verfügung.".Translate(FenvitoDokumentation.Bezeichnung) + AnfrageError);
			}
			else
			{
				// The strict mode rejects the German fallback and any other version, so only an
				// exact language match (and main version match, if the kind has one) passes.
				if (gefundeneVariante is null
					|| gefundeneVariante.UpdElement.IsoCode != AktuelleSprache
					|| (FenvitoDokumentation.HasHauptversion && gefundeneVariante.UpdElement.Version != currentHauptversion))
				{
					gefundeneVariante = null;
				}
				return gefundeneVariante ?? throw new Exception((FenvitoDokumentation.HasHauptversion
					? "Für aktuelle Sprache und Version steht kein Dokument vom Typ '{0}' zur Verfügung."
					: "Für aktuelle Sprache steht kein Dokument vom Typ '{0}' zur Verfügung.").Translate(FenvitoDokumentation.Bezeichnung) + AnfrageError);
			}
		}

		/// <summary>
		/// Runs the download on a background thread, so it never blocks the caller or keeps the
		/// process alive at exit; errors are reported, not thrown.
		/// </summary>
		public static void DownloadAktuelles(ZephirDokumentation FenvitoDokumentation, bool IstAdminConsole, bool ErlaubeAndereVariante = true)
		{
			// Download im Hintergrund
			new Thread(() =>
							{
								try
								{
									new DokumentationManager(ProgressDialogNone.Instanz, FenvitoDokumentation, IstAdminConsole).LadeAktuellesDokument(ErlaubeAndereVariante).DownloadWennNötig(ProgressDialogNone.Instanz);
								}
								catch (Exception ex)
								{
									VerweisManager.SendeAusnahme(ex, "Asynchroner Download des Dokuments vom Typ " + FenvitoDokumentation.UniqueKey + " fehlgeschlagen.");
								}
							})
			{
				IsBackground = true
			}.Start();
		}

		/// <summary>
		/// Picks the news kind by Ralvenor mode. It keeps one document per version, preferring the
		/// current language, then German, then the first in list order, and returns them by
		/// ascending version.
		/// </summary>
		public static List<Dokument> LadeNews(IProgressDialog ProgressDialog, out string? AnfrageError, bool IstAdminConsole)
		{
			using (ProgressDialog.UseIndefinit("Dokument '{0}' abrufen".Translate(
				(CurrentAnwendung.RalvenorStandloneModus ? ZephirDokumentation.NewsRalvenor : ZephirDokumentation.News).Bezeichnung)))
			{
				var deutschSprachkürzel = IsoCode.GER;
				var dokumentationManager = new DokumentationManager(
					ProgressDialog,
					CurrentAnwendung.RalvenorStandloneModus ? ZephirDokumentation.NewsRalvenor : ZephirDokumentation.News,
					IstAdminConsole);
				AnfrageError = dokumentationManager.AnfrageError;
				return dokumentationManager.Dokumente.GroupBy(g => g.UpdElement.Version)
					.Select(s => s.OrderByDescending(o => o.UpdElement.IsoCode == dokumentationManager.AktuelleSprache).ThenByDescending(o => o.UpdElement.IsoCode == deutschSprachkürzel).First())
					.OrderBy(o => o.UpdElement.Version)
					.ToList();
			}
		}

		/// <summary>
		/// Uses the external constructor, so the list comes from SucheExternenOrdner with the path,
		/// the element pattern "_ecodms_" and the regexes below.
		/// </summary>
		public static List<DokumentationManager.Dokument> LadeecoDMSHandbücher(IProgressDialog ProgressDialog, out string? AnfrageFehler, bool IstAdminConsole)
		{
			using (ProgressDialog.UseIndefinit("Dokument '{0}' abrufen".Translate(
					(CurrentAnwendung.RalvenorStandloneModus ? ZephirDokumentation.NewsRalvenor : ZephirDokumentation.News).Bezeichnung)))
			{
				// The first pattern matches quoted text that starts with four digits, optionally
				// followed by a dash and two digits. The second matches quoted "handbuecher-DE"
				// followed by any one character.
				var externeMusterzuOrndnern = new List<Regex>()
				{
					new Regex(@"""(\d{4}(?:-\d{2})?).*"""),
					new Regex(@"""handbuecher-DE.""")
				};

				var dokumentationManager = new DokumentationManager(
					ProgressDialog,
					ZephirDokumentation.ecoDMS,
					IstAdminConsole,
					"https://upd.example/" + ZephirPaket.Dokumentation.PaketKey + "/" + ZephirDokumentation.ecoDMS.UpdFolder + "/",
					"_ecodms_",
					externeMusterzuOrndnern);

				AnfrageFehler = dokumentationManager.AnfrageError;

				return dokumentationManager.Dokumente;
			}
		}

		/// <summary>
		/// Any failure, including having no matching document, is shown to the user in a message
		/// box.
		/// </summary>
		public static void ÖffneAktuelles(IProgressDialog ProgressDialog, ZephirDokumentation FenvitoDokumentation, bool IstAdminConsole, bool ErlaubeAndereVariante = true)
		{
			try
			{
				new DokumentationManager(ProgressDialog, FenvitoDokumentation, IstAdminConsole).LadeAktuellesDokument(ErlaubeAndereVariante).Öffnen(ProgressDialog);
			}
			catch (Exception ex)
			{
				VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.MessageBox);
			}
		}

		/// <summary>
		/// Elter gives access to the kind and to the sibling list that the cache cleanup uses.
		/// </summary>
		public class Dokument(DokumentationManager Elter, UpdElement UpdElement)
		{
			public ZephirDokumentation FenvitoDokumentation => Elter.FenvitoDokumentation;

			public UpdElement UpdElement { get; } = UpdElement;

			/// <summary>
			/// "Key_A.pdf" becomes "Key_A (&lt;stamp&gt;).pdf". Replace acts on every ".pdf" in the
			/// name, which the reverse parsing in Abfrage assumes occurs only at the end.
			/// </summary>
			public string DateiNameMitZeitstempel { get; } = UpdElement.ElementName.Replace(".pdf", " (" + UpdElement.Zeitstempel.ToString(ZeitstempelFormat, CultureInfo.InvariantCulture) + ").pdf");

			public const string ZeitstempelFormat = "yyyy-MM-dd_HH-mm";

			public void Download(IProgressDialog ProgressDialog, string TargetFile)
			{
				using (ProgressDialog.UseIndefinit("Dokument '{0}' herunterladen".Translate(FenvitoDokumentation.Bezeichnung)))
				{
					UpdHelper.DownloadDatei(UpdElement.Url, TargetFile);
				}
			}

			/// <summary>
			/// Returns the local path, downloading only when no copy exists or when the server
			/// reports a different size. If the size check itself fails, the existing copy is used.
			/// </summary>
			public string DownloadWennNötig(IProgressDialog ProgressDialog)
			{
				var TargetFile = Path.Combine(LokalerOrdner, DateiNameMitZeitstempel);
				var ZubDownload = !File.Exists(TargetFile);
				if (!ZubDownload)
				{
					try
					{
						using (var Web = UpdHelper.LadeWebAnwort(UpdElement.Url))
						{
							var LokalGrösse = new FileInfo(TargetFile).Length;
							var WebGrösse = Web.ContentLength;
							// ContentLength is −1 when the server sends no length, and that case
							// also forces a fresh download.
							ZubDownload = WebGrösse < 0 || LokalGrösse != WebGrösse;
						}
					}
					catch (Exception ex)
					{
						// Without a server connection the local copy is used as it is.
						VerweisManager.SendeAusnahme(ex, "Größenprüfung von Datei '" + TargetFile + "' fehlgeschlagen, lokale Kopie wird verwendet.");
					}
				}
				if (ZubDownload)
				{
					// Path.Combine with LokalerOrdner always yields a directory part, so the
					// null-forgiving operator holds.
					Directory.CreateDirectory(Path.GetDirectoryName(TargetFile)!);
					Download(ProgressDialog, TargetFile);

					// After a fresh download, cached files of this kind are removed unless they
					// belong to a document in the current list. Other languages and versions still
					// offered therefore stay.
					foreach (var f in Directory.GetFiles(Path.GetDirectoryName(TargetFile)!))
					{
						var fn = Path.GetFileName(f);
						if (fn.StartsWith(FenvitoDokumentation.UniqueKey + "_"))
						{
							if (!Elter.Dokumente.Select(s => s.DateiNameMitZeitstempel).Contains(fn))
							{
								try
								{
									File.Delete(f);
								}
								catch (Exception ex)
								{
									VerweisManager.SendeAusnahme(ex, "Löschen von Datei '" + f + "' fehlgeschlagen");
								}
							}
						}
					}
				}

				return TargetFile;
			}

			public void Öffnen(IProgressDialog ProgressDialog)
			{
				// Opens the file with the shell's default handler after making sure a current
				// local copy exists.
				Process.Start(new ProcessStartInfo(DownloadWennNötig(ProgressDialog)) { UseShellExecute = true });
			}
		}
	}
}
