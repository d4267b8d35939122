/*
 * Lets a user view and change the folder where documents of each business area are kept, and
 * carries existing files over when a folder changes. The form loads a DocPfad for its user, fills
 * empty area paths with defaults below the Allgemein base folder, and shows every path in a
 * read-only box. A shared TextChanged handler, verändert, collects edited boxes in editbox. That
 * list, together with a flag from DocPfad, decides whether OK has any work to do. On OK,
 * btnok_Click first creates every target folder, then copies each old folder's content into a new
 * one that differs, and only then writes the box texts into the DocPfad and saves it. Copying
 * depends on DocPfad still holding the old paths, so that order must be kept.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
	/// <summary>
	/// Inherits from MdiBaseForm, whose constructor receives the user. base.User is later used for
	/// the permission check and to build the DocPfad.
	/// </summary>
	public class DokPfadFormular : MdiBaseForm
	{
		/// <summary>
		/// Each row is made of a label, a read-only ZephirTextBox, a ZephirButton that opens a
		/// folder dialog and a plain Button that copies the path; the Belegeinrichtung row has no
		/// folder button. The numbered labels and search buttons are tied to their rows only by
		/// position and by the handler wiring in InitializeComponent; for example, buSucheMandant
		/// runs btnsearch4_Click.
		/// </summary>
		private WindowsControlLibrary.BaseControls.ZephirLabel label1;
		private WindowsControlLibrary.BaseControls.ZephirLabel label2;
		private WindowsControlLibrary.BaseControls.ZephirLabel label3;
		private WindowsControlLibrary.BaseControls.ZephirLabel laMandant;
		private WindowsControlLibrary.BaseControls.ZephirLabel laPersonal;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheArtikel;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheLieferant;
		private WindowsControlLibrary.BaseControls.ZephirButton btnok;
		private WindowsControlLibrary.BaseControls.ZephirButton btnclose;
		private WindowsControlLibrary.BaseControls.ZephirButton btnsearch1;
		private WindowsControlLibrary.BaseControls.ZephirButton btnsearch2;
		private WindowsControlLibrary.BaseControls.ZephirButton btnsearch3;
		private WindowsControlLibrary.BaseControls.ZephirButton buSucheMandant;
		private WindowsControlLibrary.BaseControls.ZephirButton buSuchePersonal;
		private WindowsControlLibrary.BaseControls.ZephirLabel laFremdpersonal;
		private WindowsControlLibrary.BaseControls.ZephirLabel label8;
		private WindowsControlLibrary.BaseControls.ZephirButton buSucheLeiharbeiter;
		private WindowsControlLibrary.BaseControls.ZephirButton btnsearch7;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheMandant;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSuchePersonal;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheKunden;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheLeiharbeiter;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheProjekt;
		private WindowsControlLibrary.BaseControls.ZephirLabel laAllgemein;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheAllgemein;
		private WindowsControlLibrary.BaseControls.ZephirButton buSucheAllgemein;
		private WindowsControlLibrary.BaseControls.ZephirLabel label7;
		private WindowsControlLibrary.BaseControls.ZephirButton btnsearch8;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSuchePlanung;
		private WindowsControlLibrary.BaseControls.ZephirLabel label9;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSuchePostbuch;
		private WindowsControlLibrary.BaseControls.ZephirButton btnsearch9;
		private WindowsControlLibrary.BaseControls.ZephirLabel label11;
		private WindowsControlLibrary.BaseControls.ZephirButton btnsearch10;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheBriefe;
		private WindowsControlLibrary.BaseControls.ZephirButton btnSearch11;
		private WindowsControlLibrary.BaseControls.ZephirLabel label12;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheAktionen;
		private WindowsControlLibrary.BaseControls.ZephirLabel label13;
		private WindowsControlLibrary.BaseControls.ZephirButton btnSearch12;
		private WindowsControlLibrary.BaseControls.ZephirLabel label14;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheRessourcen;
		private WindowsControlLibrary.BaseControls.ZephirButton btnSearch13;
		private WindowsControlLibrary.BaseControls.ZephirLabel label15;
		private WindowsControlLibrary.BaseControls.ZephirButton btnSearch14;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheImport;
		private WindowsControlLibrary.BaseControls.ZephirLabel label16;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSearchAnlagengut;
		private WindowsControlLibrary.BaseControls.ZephirButton buSearchAnlagengut;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheArbeitsgang;
		private WindowsControlLibrary.BaseControls.ZephirLabel label17;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbVerträgeEinkauf;
		private WindowsControlLibrary.BaseControls.ZephirLabel label18;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbVerträgeVerkauf;
		private WindowsControlLibrary.BaseControls.ZephirButton buVerträgeEinkauf;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbSucheFertigung;
		private WindowsControlLibrary.BaseControls.ZephirButton buSearchFertigung;
		private WindowsControlLibrary.BaseControls.ZephirLabel label19;
		private WindowsControlLibrary.BaseControls.ZephirButton buPruefauftraege;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbPrüfaufträge;
		private WindowsControlLibrary.BaseControls.ZephirLabel label20;
		private WindowsControlLibrary.BaseControls.ZephirButton buPruefplaene;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbPrüfpläne;
		private WindowsControlLibrary.BaseControls.ZephirLabel label21;
		private WindowsControlLibrary.BaseControls.ZephirLabel label22;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbRechnungswesen;
		private WindowsControlLibrary.BaseControls.ZephirButton buRechnungswesen;
		private WindowsControlLibrary.BaseControls.ZephirButton buVerträgeVerkauf;
		private System.Windows.Forms.Button buAllgemeinKopieren;
		private System.Windows.Forms.Button buMandantKopieren;
		private System.Windows.Forms.Button buPostbücherKopieren;
		private System.Windows.Forms.Button buBriefeKopieren;
		private System.Windows.Forms.Button buImportKopieren;
		private System.Windows.Forms.Button buArtikelKopieren;
		private System.Windows.Forms.Button buKundenKopieren;
		private System.Windows.Forms.Button buLieferantenKopieren;
		private System.Windows.Forms.Button buProjekteKopieren;
		private System.Windows.Forms.Button buPersonalKopieren;
		private System.Windows.Forms.Button buFremdpersonalKopieren;
		private System.Windows.Forms.Button buAktionenKopieren;
		private System.Windows.Forms.Button buPPSKopieren;
		private System.Windows.Forms.Button buArbeitsgängeKopieren;
		private System.Windows.Forms.Button buPlanungenKopieren;
		private System.Windows.Forms.Button buFertigungKopieren;
		private System.Windows.Forms.Button buAnlagengüterKopieren;
		private System.Windows.Forms.Button buEinkaufverträgeKopieren;
		private System.Windows.Forms.Button buVerkaufverträgeKopieren;
		private System.Windows.Forms.Button buPrüfaufträgeKopieren;
		private System.Windows.Forms.Button buPrüfpläneKopieren;
		private System.Windows.Forms.Button buRechnungswesenKopieren;
		private System.Windows.Forms.ToolTip toolTip1;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbBelegeinrichtung;
		private WindowsControlLibrary.BaseControls.ZephirLabel zephirLabel1;
		private System.Windows.Forms.Button buBelegeinrichtungKopieren;
		/// <summary>
		/// Holds the paths loaded for the user. Its properties keep the old values until SetzePfad
		/// runs in btnok_Click, which IstVerändert relies on. The browse handlers also pass them to
		/// SetzeVerzeichnis as a fallback start folder.
		/// </summary>
		private DocPfad dp;
		/// <summary>
		/// Holds the boxes counted as changed since loading, each at most once, added by verändert
		/// and by ValidiereDokPfad for defaulted paths. For example, browsing Kunden twice still
		/// leaves one entry. btnok_Click reads only its Count, so all that matters there is whether
		/// it is empty.
		/// </summary>
		private ArrayList editbox;
		/// <summary>
		/// True when DocPfad reported NeuInitialisiert at load. It makes OK run the full
		/// copy-and-save sequence even with an empty editbox.
		/// </summary>
		private bool bAenderungenVorhanden;
		/// <summary>
		/// Gate for verändert. The constructor raises it only after LadePfad has filled the boxes.
		/// </summary>
		private bool bIstInitialisert;
		private IContainer components;

		public DokPfadFormular(User User)
			: base(User, (CallaTia.Basis.LizenzTyp)0u, Rolle.Null)
		{
			// InitializeComponent must come first because LadePfad writes into the boxes it
			// creates.
			InitializeComponent();
			InitForm((HandBuchTyp)1, true);
			// Without a current user, no paths are loaded and editbox stays null. btnok_Click
			// assumes both are set.
			if (User.Current == null)
			{
				return;
			}
			// While false, verändert ignores TextChanged, so loading the stored paths does not
			// count as an edit.
			bIstInitialisert = false;
			bAenderungenVorhanden = false;
			LadePfad();
			// From here on editbox is non-null, which verändert needs to record edits and
			// btnok_Click needs for its Count check.
			if (editbox == null)
			{
				editbox = new ArrayList();
			}
			bIstInitialisert = true;
			// Without admin rights on System_Mandant_Admin, only browsing and OK are blocked. The
			// copy-to-clipboard buttons stay usable.
			if (!base.User.RollePermission(Rolle.System_Mandant_Admin, (RolleAccess)15))
			{
				btnok.Enabled = false;
				btnsearch1.Enabled = false;
				btnsearch2.Enabled = false;
				btnsearch3.Enabled = false;
				buSucheMandant.Enabled = false;
				buSuchePersonal.Enabled = false;
				buSucheLeiharbeiter.Enabled = false;
				btnsearch7.Enabled = false;
				btnsearch8.Enabled = false;
				btnsearch9.Enabled = false;
				btnsearch10.Enabled = false;
				btnSearch11.Enabled = false;
				btnSearch12.Enabled = false;
				btnSearch13.Enabled = false;
				btnSearch14.Enabled = false;
				buSucheAllgemein.Enabled = false;
				buSearchAnlagengut.Enabled = false;
				buVerträgeEinkauf.Enabled = false;
				buVerträgeVerkauf.Enabled = false;
				buSearchFertigung.Enabled = false;
				buPruefauftraege.Enabled = false;
				buPruefplaene.Enabled = false;
				buRechnungswesen.Enabled = false;
			}
			// One translated text serves all 23 copy buttons, and the hover delay before a tooltip
			// appears is set to 300 milliseconds.
			string text = Sprachtools.Translate("Pfad kopieren");
			toolTip1.InitialDelay = 300;
			toolTip1.SetToolTip(buAllgemeinKopieren, text);
			toolTip1.SetToolTip(buMandantKopieren, text);
			toolTip1.SetToolTip(buPostbücherKopieren, text);
			toolTip1.SetToolTip(buBriefeKopieren, text);
			toolTip1.SetToolTip(buImportKopieren, text);
			toolTip1.SetToolTip(buArtikelKopieren, text);
			toolTip1.SetToolTip(buKundenKopieren, text);
			toolTip1.SetToolTip(buLieferantenKopieren, text);
			toolTip1.SetToolTip(buProjekteKopieren, text);
			toolTip1.SetToolTip(buPersonalKopieren, text);
			toolTip1.SetToolTip(buFremdpersonalKopieren, text);
			toolTip1.SetToolTip(buAktionenKopieren, text);
			toolTip1.SetToolTip(buPPSKopieren, text);
			toolTip1.SetToolTip(buArbeitsgängeKopieren, text);
			toolTip1.SetToolTip(buPlanungenKopieren, text);
			toolTip1.SetToolTip(buFertigungKopieren, text);
			toolTip1.SetToolTip(buAnlagengüterKopieren, text);
			toolTip1.SetToolTip(buEinkaufverträgeKopieren, text);
			toolTip1.SetToolTip(buVerkaufverträgeKopieren, text);
			toolTip1.SetToolTip(buPrüfaufträgeKopieren, text);
			toolTip1.SetToolTip(buPrüfpläneKopieren, text);
			toolTip1.SetToolTip(buRechnungswesenKopieren, text);
			toolTip1.SetToolTip(buBelegeinrichtungKopieren, text);
			// Outside standalone mode the full form is shown. In standalone mode every control
			// except the listed Allgemein, Mandant, Personal and Fremdpersonal rows and the
			// OK/Cancel buttons is hidden.
			if (!Tools.CurrentAnwendung.RalvenorStandloneModus)
			{
				return;
			}
			// Except compares controls by reference and ToList takes a snapshot of Controls, so
			// exactly the controls present now and not listed are hidden. Hidden rows keep their
			// values, and btnok_Click still validates, copies and saves them.
			Enumerable.ToList(Enumerable.Except(Enumerable.Cast<Control>(Controls), new Control[]
			{
				laAllgemein,
				tbSucheAllgemein,
				buSucheAllgemein,
				buAllgemeinKopieren,
				laMandant,
				tbSucheMandant,
				buSucheMandant,
				buMandantKopieren,
				laPersonal,
				tbSuchePersonal,
				buSuchePersonal,
				buPersonalKopieren,
				laFremdpersonal,
				tbSucheLeiharbeiter,
				buSucheLeiharbeiter,
				buFremdpersonalKopieren,
				btnok,
				btnclose
			})).ForEach(delegate (Control c)
			{
				c.Visible = false;
			});
		}

		/// <summary>
		/// Copies the contents of the stored folder into the folder now in the text box, but only
		/// when the two paths differ. The old folder is left in place, as the OK prompt tells the
		/// user.
		/// </summary>
		private void IstVerändert(string AlterPfad, ZephirTextBox Neuebox)
		{
			// A null stored path means there is nothing to copy from.
			if (AlterPfad == null)
			{
				return;
			}
			// Appends a trailing backslash so the comparison matches the box text, which
			// überprüfen has already normalised. For example, "C:\Dok" becomes "C:\Dok\", which
			// equals "C:\Dok\", so nothing is copied.
			if (AlterPfad.LastIndexOf("\\") != AlterPfad.Length - 1)
			{
				AlterPfad += "\\";
			}
			// The comparison is ordinal, so paths that differ only in letter case, such as
			// "D:\Dok\" and "d:\dok\", count as different and lead to a copy.
			if (!(AlterPfad == Neuebox.Text))
			{
				// If the old folder is gone, nothing is copied, but the new path is still saved
				// afterwards.
				if (!Directory.Exists(AlterPfad))
				{
					return;
				}
				// Neuebox.Text is assumed to exist here. Otherwise GetFileSystemEntries throws.
				// btnok_Click guarantees this by running überprüfen, which creates every target
				// folder, before any IstVerändert call.
				if (Directory.GetFileSystemEntries(Neuebox.Text).Length != 0 && VerweisManager.SendeNachricht_OBSOLETE("Im Verzeichnis '" + Neuebox.Text + "' sind schon Daten vorhanden.\nMöchten sie diese überschreiben?", "Achtung", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No)
				{
					// Declining ends the whole OK sequence through btnok_Click's catch. Folders
					// already copied by earlier calls stay copied, and no path is saved.
					throw new InvalidOperationException(Sprachtools.Translate("Das Verzeichnis ist nicht leer."));
				}
				// Reached only when the target folder is empty or the user agreed to overwrite its
				// contents.
				Dokumente.KopiereOrdner(AlterPfad, Neuebox.Text);
			}
		}

		/// <summary>
		/// Whitespace-only text is ignored so the clipboard is not cleared for an empty path. The
		/// untrimmed text is what gets copied.
		/// </summary>
		private void KopiereInZwischenablage(string Text)
		{
			if (!string.IsNullOrEmpty(Text.Trim()))
			{
				Clipboard.Clear();
				Clipboard.SetText(Text);
			}
		}

		/// <summary>
		/// Public and repeatable: each call builds a new DocPfad for the form's user and drops any
		/// unsaved values of the previous one. If it is called after the constructor,
		/// bIstInitialisert is already true, so the box assignments below are then recorded by
		/// verändert.
		/// </summary>
		public void LadePfad()
		{
			dp = new DocPfad(base.User);
			// NeuInitialisiert counts as a pending change, so OK goes through the copy and save
			// path even if the user edits nothing.
			bAenderungenVorhanden = dp.NeuInitialisiert;
			// Defaults are applied to dp before the boxes are filled, so the boxes show them.
			// bIstInitialisert is still false here, so these assignments are not recorded by
			// verändert.
			ValidiereDokPfad();
			// Boxes and DocPfad properties pair up one to one, and SetzePfad writes the same pairs
			// back. A new area therefore needs a line here, in SetzePfad, in ValidiereDokPfad, in
			// btnsearchgeneral_Click and in btnok_Click's lists.
			tbSucheAllgemein.Text = dp.Allgemein;
			tbSucheKunden.Text = dp.Kunde;
			tbSucheLieferant.Text = dp.Lieferanten;
			tbSucheArtikel.Text = dp.Artikel;
			tbSucheMandant.Text = dp.Mandanten;
			tbSuchePersonal.Text = dp.Personal;
			tbSucheLeiharbeiter.Text = dp.Leihpersonal;
			tbSucheProjekt.Text = dp.Projekte;
			tbSuchePlanung.Text = dp.Planung;
			tbSuchePostbuch.Text = dp.Postbuch;
			tbSucheBriefe.Text = dp.Briefe;
			tbSucheAktionen.Text = dp.Aktionen;
			tbSucheArbeitsgang.Text = dp.PPS_AG;
			tbSucheRessourcen.Text = dp.PPS_Ressourcen;
			tbSucheFertigung.Text = dp.PPS_Fertigung;
			tbSucheImport.Text = dp.Import;
			tbSearchAnlagengut.Text = dp.Anlagengut;
			tbVerträgeEinkauf.Text = dp.VerträgeEinkauf;
			tbVerträgeVerkauf.Text = dp.VerträgeVerkauf;
			tbPrüfaufträge.Text = dp.Pruefauftraege;
			tbPrüfpläne.Text = dp.Pruefplaene;
			tbRechnungswesen.Text = dp.Rechnungswesen;
			tbBelegeinrichtung.Text = dp.Belegeinrichtung;
		}

		/// <summary>
		/// Public. It copies every box, visible or hidden, into dp but does not save, so dp.Save
		/// has to follow for the paths to persist.
		/// </summary>
		public void SetzePfad()
		{
			dp.Allgemein = tbSucheAllgemein.Text;
			dp.Kunde = tbSucheKunden.Text;
			dp.Artikel = tbSucheArtikel.Text;
			dp.Projekte = tbSucheProjekt.Text;
			dp.Leihpersonal = tbSucheLeiharbeiter.Text;
			dp.Personal = tbSuchePersonal.Text;
			dp.Mandanten = tbSucheMandant.Text;
			dp.Lieferanten = tbSucheLieferant.Text;
			dp.Planung = tbSuchePlanung.Text;
			dp.Postbuch = tbSuchePostbuch.Text;
			dp.PPS_AG = tbSucheArbeitsgang.Text;
			dp.Briefe = tbSucheBriefe.Text;
			dp.Aktionen = tbSucheAktionen.Text;
			dp.PPS_Ressourcen = tbSucheRessourcen.Text;
			dp.PPS_Fertigung = tbSucheFertigung.Text;
			dp.Import = tbSucheImport.Text;
			dp.Anlagengut = tbSearchAnlagengut.Text;
			dp.VerträgeEinkauf = tbVerträgeEinkauf.Text;
			dp.VerträgeVerkauf = tbVerträgeVerkauf.Text;
			dp.Pruefauftraege = tbPrüfaufträge.Text;
			dp.Pruefplaene = tbPrüfpläne.Text;
			dp.Rechnungswesen = tbRechnungswesen.Text;
			dp.Belegeinrichtung = tbBelegeinrichtung.Text;
		}

		/// <summary>
		/// Opens a folder picker for one area. It returns the chosen folder with a trailing
		/// backslash, or TB unchanged on cancel. Returning the same text raises no TextChanged, so
		/// cancelling records no edit.
		/// </summary>
		private string SetzeVerzeichnis(string TB, string DBtext)
		{
			try
			{
				if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
				{
					Thread.CurrentThread.SetApartmentState(ApartmentState.Unknown);
				}
			}
			catch
			{
			}
			// Directory.Exists returns false for null or empty input, so an empty box or an unset
			// DocPfad value just skips preselection.
			using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
			{
				// Preselects the folder currently in the box. It falls back to the stored path,
				// and then to the dialog's own default if neither exists.
				if (Directory.Exists(TB))
				{
					folderBrowserDialog.SelectedPath = TB;
				}
				else if (Directory.Exists(DBtext))
				{
					folderBrowserDialog.SelectedPath = DBtext;
				}
				// Passing this makes the form the dialog's owner, so the dialog stays above the
				// form and blocks it until closed.
				if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
				{
					// SelectedPath has no trailing backslash. One is appended to keep the same
					// form as all other paths, for example "D:\Dok" becomes "D:\Dok\".
					return folderBrowserDialog.SelectedPath + "\\";
				}
			}
			return TB;
		}

		/// <summary>
		/// Returns true only when every box's folder exists or could be created. A failure does not
		/// stop the loop: each failing box turns red, and one message is shown at the end. Folders
		/// for the boxes that succeeded are created even when the result is false.
		/// </summary>
		private bool überprüfen(ArrayList Veränderte)
		{
			bool flag = false;
			// btnok_Click passes all 23 boxes, so the cast to ZephirTextBox holds for every item.
			foreach (ZephirTextBox item in Veränderte)
			{
				// Each path is trimmed and given a trailing backslash before the folder is
				// created. For example, " D:\Dok " becomes "D:\Dok\".
				string text = item.Text.Trim();
				// An empty box stays empty, since LastIndexOf returns -1 and Length - 1 is also
				// -1. CreateDirectory then throws for the empty path, so the box is marked red and
				// OK stops.
				if (text.LastIndexOf("\\") != text.Length - 1)
				{
					text += "\\";
				}
				try
				{
					if (!Directory.Exists(text))
					{
						// CreateDirectory also creates missing parent folders, so
						// "E:\Neu\WaWi\Kunden\" succeeds even when "E:\Neu\" does not exist yet.
						Directory.CreateDirectory(text);
					}
				}
				catch
				{
					flag = true;
					// The red background is the only per-box feedback. The message shown
					// afterwards names no path.
					item.BackColor = Color.Red;
				}
				// Writing the normalised text back fires TextChanged, which adds the box to
				// editbox via verändert.
				item.Text = text;
			}
			if (flag)
			{
				VerweisManager.SendeNachricht(Sprachtools.Translate("Überprüfen sie bitte die rot makierten Pfadangaben"));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Fills every empty area path with a default below Allgemein. Each box that got a default
		/// is recorded so that OK treats it as changed.
		/// </summary>
		private void ValidiereDokPfad()
		{
			if (dp != null)
			{
				// If Allgemein is empty, nothing is defaulted. Empty area paths then stay empty,
				// and überprüfen marks them red when OK is pressed.
				ArrayList arrayList = new ArrayList();
				// Defaults are built only when Allgemein is set. They assume it ends with a
				// backslash, for example "D:\Dok\" + "WaWi\Kunden\" gives "D:\Dok\WaWi\Kunden\".
				if (!string.IsNullOrEmpty(dp.Allgemein))
				{
					if (string.IsNullOrEmpty(dp.Kunde))
					{
						dp.Kunde = dp.Allgemein + "WaWi\\" + "Kunden" + "\\";
						arrayList.Add(tbSucheKunden);
					}
					if (string.IsNullOrEmpty(dp.Artikel))
					{
						dp.Artikel = dp.Allgemein + "WaWi\\" + "Artikel\\";
						arrayList.Add(tbSucheArtikel);
					}
					if (string.IsNullOrEmpty(dp.Projekte))
					{
						dp.Projekte = dp.Allgemein + "WaWi\\" + "Projekte\\";
						arrayList.Add(tbSucheProjekt);
					}
					if (string.IsNullOrEmpty(dp.Leihpersonal))
					{
						dp.Leihpersonal = dp.Allgemein + "Personal\\" + "Leihpersonal" + "\\";
						arrayList.Add(tbSucheLeiharbeiter);
					}
					if (string.IsNullOrEmpty(dp.Personal))
					{
						dp.Personal = dp.Allgemein + "Personal\\" + "Personal" + "\\";
						arrayList.Add(tbSuchePersonal);
					}
					if (string.IsNullOrEmpty(dp.Mandanten))
					{
						// Mandanten, Import, Rechnungswesen and Belegeinrichtung sit directly
						// below Allgemein. The other areas are grouped under subfolders such as
						// WaWi, Personal, Post, PPS, QMS, Marketing or Anlagenbuchhaltung.
						dp.Mandanten = dp.Allgemein + "Mandant\\";
						arrayList.Add(tbSucheMandant);
					}
					if (string.IsNullOrEmpty(dp.Lieferanten))
					{
						dp.Lieferanten = dp.Allgemein + "WaWi\\" + "Lieferanten" + "\\";
						arrayList.Add(tbSucheLieferant);
					}
					if (string.IsNullOrEmpty(dp.Planung))
					{
						dp.Planung = dp.Allgemein + "PPS\\" + "Planungen" + "\\";
						arrayList.Add(tbSuchePlanung);
					}
					if (string.IsNullOrEmpty(dp.Postbuch))
					{
						dp.Postbuch = dp.Allgemein + "Post\\" + "Postbücher" + "\\";
						arrayList.Add(tbSuchePostbuch);
					}
					if (string.IsNullOrEmpty(dp.PPS_AG))
					{
						dp.PPS_AG = dp.Allgemein + "PPS\\" + "Arbeitsgänge" + "\\";
						arrayList.Add(tbSucheArbeitsgang);
					}
					if (string.IsNullOrEmpty(dp.Briefe))
					{
						dp.Briefe = dp.Allgemein + "Post\\" + "Briefe" + "\\";
						arrayList.Add(tbSucheBriefe);
					}
					if (string.IsNullOrEmpty(dp.Aktionen))
					{
						dp.Aktionen = dp.Allgemein + "Marketing\\" + "Aktionen" + "\\";
						arrayList.Add(tbSucheAktionen);
					}
					if (string.IsNullOrEmpty(dp.PPS_Ressourcen))
					{
						dp.PPS_Ressourcen = dp.Allgemein + "PPS\\" + "Ressourcen" + "\\";
						arrayList.Add(tbSucheRessourcen);
					}
					if (string.IsNullOrEmpty(dp.PPS_Fertigung))
					{
						dp.PPS_Fertigung = dp.Allgemein + "PPS\\" + "Fertigung" + "\\";
						arrayList.Add(tbSucheFertigung);
					}
					if (string.IsNullOrEmpty(dp.Import))
					{
						dp.Import = dp.Allgemein + "Import" + "\\";
						arrayList.Add(tbSucheImport);
					}
					if (string.IsNullOrEmpty(dp.Anlagengut))
					{
						dp.Anlagengut = dp.Allgemein + "Anlagenbuchhaltung" + "\\" + "Anlagengüter" + "\\";
						arrayList.Add(tbSearchAnlagengut);
					}
					if (string.IsNullOrEmpty(dp.VerträgeEinkauf))
					{
						dp.VerträgeEinkauf = dp.Allgemein + "WaWi\\" + "Verträge_Einkauf" + "\\";
						arrayList.Add(tbVerträgeEinkauf);
					}
					if (string.IsNullOrEmpty(dp.VerträgeVerkauf))
					{
						dp.VerträgeVerkauf = dp.Allgemein + "WaWi\\" + "Verträge_Verkauf" + "\\";
						arrayList.Add(tbVerträgeVerkauf);
					}
					if (string.IsNullOrEmpty(dp.Pruefauftraege))
					{
						dp.Pruefauftraege = dp.Allgemein + "QMS\\" + "Prüfaufträge" + "\\";
						arrayList.Add(tbPrüfaufträge);
					}
					if (string.IsNullOrEmpty(dp.Pruefplaene))
					{
						dp.Pruefplaene = dp.Allgemein + "QMS\\" + "Prüfpläne" + "\\";
						arrayList.Add(tbPrüfpläne);
					}
					if (string.IsNullOrEmpty(dp.Rechnungswesen))
					{
						dp.Rechnungswesen = dp.Allgemein + "Rechnungswesen" + "\\";
						arrayList.Add(tbRechnungswesen);
					}
					if (string.IsNullOrEmpty(dp.Belegeinrichtung))
					{
						dp.Belegeinrichtung = dp.Allgemein + "Belegeinrichtung" + "\\";
						arrayList.Add(tbBelegeinrichtung);
					}
				}
				// editbox is replaced only when at least one default was filled in. Otherwise the
				// constructor creates an empty list.
				if (arrayList.Count > 0)
				{
					editbox = new ArrayList();
					editbox = arrayList;
				}
			}
		}

		/// <summary>
		/// Closes without touching dp or saving, so edits in the boxes are lost. Folders created by
		/// an earlier OK that stopped in überprüfen or IstVerändert remain on disk.
		/// </summary>
		private void btnclose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Runs a fixed sequence: decide whether anything needs doing, ask for confirmation, create
		/// the folders, copy the old contents, then store and save the paths.
		/// </summary>
		private void btnok_Click(object sender, EventArgs e)
		{
			// Closes without a prompt only when no box was edited or defaulted, DocPfad did not
			// report a fresh initialisation, and all folders already exist.
			if (editbox.Count == 0 && !bAenderungenVorhanden && dp.AllDirectoryExists)
			{
				Close();
				return;
			}
			// Any answer other than OK returns with the form open and editbox unchanged, so the
			// user can keep editing.
			if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Verzeichnisse werden in die neuen Verzeichnisse kopiert. Das Originalverzeichnis muss ggf. manuell gelöscht werden."), Sprachtools.Translate("Verzeichnisse ändern"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
			{
				return;
			}
			try
			{
				// Allgemein is included so that a base folder that cannot be created is marked red
				// like the others.
				ArrayList arrayList = new ArrayList();
				arrayList.Add(tbSucheAllgemein);
				arrayList.Add(tbSucheArtikel);
				arrayList.Add(tbSucheKunden);
				arrayList.Add(tbSucheLeiharbeiter);
				arrayList.Add(tbSucheProjekt);
				arrayList.Add(tbSuchePersonal);
				arrayList.Add(tbSucheMandant);
				arrayList.Add(tbSucheLieferant);
				arrayList.Add(tbSuchePlanung);
				arrayList.Add(tbSuchePostbuch);
				arrayList.Add(tbSucheArbeitsgang);
				arrayList.Add(tbSucheBriefe);
				arrayList.Add(tbSucheAktionen);
				arrayList.Add(tbSucheRessourcen);
				arrayList.Add(tbSucheFertigung);
				arrayList.Add(tbSucheImport);
				arrayList.Add(tbSearchAnlagengut);
				arrayList.Add(tbVerträgeEinkauf);
				arrayList.Add(tbVerträgeVerkauf);
				arrayList.Add(tbPrüfaufträge);
				arrayList.Add(tbPrüfpläne);
				arrayList.Add(tbRechnungswesen);
				arrayList.Add(tbBelegeinrichtung);
				// Creating the folders first is what lets IstVerändert inspect and copy into the
				// targets. If any path fails, nothing is copied or saved.
				if (!überprüfen(arrayList))
				{
					// The form stays open with the failing boxes red, so the user can pick other
					// folders and press OK again.
					return;
				}
				// Every call must come before SetzePfad. The dp values are still the old paths
				// here, and SetzePfad overwrites them with the box texts.
				IstVerändert(dp.Artikel, tbSucheArtikel);
				IstVerändert(dp.Kunde, tbSucheKunden);
				IstVerändert(dp.Leihpersonal, tbSucheLeiharbeiter);
				IstVerändert(dp.Planung, tbSuchePlanung);
				IstVerändert(dp.Projekte, tbSucheProjekt);
				IstVerändert(dp.Lieferanten, tbSucheLieferant);
				IstVerändert(dp.Mandanten, tbSucheMandant);
				IstVerändert(dp.Personal, tbSuchePersonal);
				IstVerändert(dp.Postbuch, tbSuchePostbuch);
				IstVerändert(dp.PPS_AG, tbSucheArbeitsgang);
				IstVerändert(dp.PPS_Ressourcen, tbSucheRessourcen);
				IstVerändert(dp.Briefe, tbSucheBriefe);
				IstVerändert(dp.Aktionen, tbSucheAktionen);
				IstVerändert(dp.Import, tbSucheImport);
				IstVerändert(dp.Anlagengut, tbSearchAnlagengut);
				IstVerändert(dp.VerträgeEinkauf, tbVerträgeEinkauf);
				IstVerändert(dp.VerträgeVerkauf, tbVerträgeVerkauf);
				IstVerändert(dp.PPS_Fertigung, tbSucheFertigung);
				IstVerändert(dp.Pruefauftraege, tbPrüfaufträge);
				IstVerändert(dp.Pruefplaene, tbPrüfpläne);
				IstVerändert(dp.Rechnungswesen, tbRechnungswesen);
				// Allgemein has no call of its own. Files lying directly in the old base folder
				// are not copied, only the contents of area folders whose path changed.
				IstVerändert(dp.Belegeinrichtung, tbBelegeinrichtung);
				// dp receives the box texts only after all copies succeeded. Save then persists
				// them.
				SetzePfad();
				dp.Save();
				VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Setzen der Pfade erfolgreich"), Sprachtools.Translate("Erfolg"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				Close();
			}
			catch (Exception ex)
			{
				// Exceptions from copying or saving land here and the form stays open. dp keeps
				// the old paths unless the failure came from Save, and copies already made are not
				// undone.
				VerweisManager.SendeNachricht_OBSOLETE(ex.Message, Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Every browse handler follows this pattern. The box text and the stored DocPfad value go
		/// to SetzeVerzeichnis, and the result is written back, which records the box through
		/// verändert when the text changed.
		/// </summary>
		private void btnsearch1_Click(object sender, EventArgs e)
		{
			tbSucheArtikel.Text = SetzeVerzeichnis(tbSucheArtikel.Text, dp.Artikel);
		}

		private void btnsearch2_Click(object sender, EventArgs e)
		{
			tbSucheKunden.Text = SetzeVerzeichnis(tbSucheKunden.Text, dp.Kunde);
		}

		private void btnsearch3_Click(object sender, EventArgs e)
		{
			tbSucheLieferant.Text = SetzeVerzeichnis(tbSucheLieferant.Text, dp.Lieferanten);
		}

		/// <summary>
		/// Wired to buSucheMandant, on the Mandant row.
		/// </summary>
		private void btnsearch4_Click(object sender, EventArgs e)
		{
			tbSucheMandant.Text = SetzeVerzeichnis(tbSucheMandant.Text, dp.Mandanten);
		}

		/// <summary>
		/// Wired to buSuchePersonal, on the Mitarbeiter row.
		/// </summary>
		private void btnsearch5_Click(object sender, EventArgs e)
		{
			tbSuchePersonal.Text = SetzeVerzeichnis(tbSuchePersonal.Text, dp.Personal);
		}

		/// <summary>
		/// Wired to buSucheLeiharbeiter, on the Fremdpersonal row.
		/// </summary>
		private void btnsearch6_Click(object sender, EventArgs e)
		{
			tbSucheLeiharbeiter.Text = SetzeVerzeichnis(tbSucheLeiharbeiter.Text, dp.Leihpersonal);
		}

		private void btnsearch7_Click(object sender, EventArgs e)
		{
			tbSucheProjekt.Text = SetzeVerzeichnis(tbSucheProjekt.Text, dp.Projekte);
		}

		private void btnsearch8_Click(object sender, EventArgs e)
		{
			tbSuchePlanung.Text = SetzeVerzeichnis(tbSuchePlanung.Text, dp.Planung);
		}

		private void btnsearch9_Click(object sender, EventArgs e)
		{
			tbSuchePostbuch.Text = SetzeVerzeichnis(tbSuchePostbuch.Text, dp.Postbuch);
		}

		private void btnsearch10_Click(object sender, EventArgs e)
		{
			tbSucheArbeitsgang.Text = SetzeVerzeichnis(tbSucheArbeitsgang.Text, dp.PPS_AG);
		}

		private void btnSearch11_Click(object sender, EventArgs e)
		{
			tbSucheBriefe.Text = SetzeVerzeichnis(tbSucheBriefe.Text, dp.Briefe);
		}

		private void btnSearch12_Click(object sender, EventArgs e)
		{
			tbSucheAktionen.Text = SetzeVerzeichnis(tbSucheAktionen.Text, dp.Aktionen);
		}

		private void btnSearch13_Click(object sender, EventArgs e)
		{
			tbSucheRessourcen.Text = SetzeVerzeichnis(tbSucheRessourcen.Text, dp.PPS_Ressourcen);
		}

		private void btnSearch14_Click(object sender, EventArgs e)
		{
			tbSucheImport.Text = SetzeVerzeichnis(tbSucheImport.Text, dp.Import);
		}

		/// <summary>
		/// Rebuilds every area path from the base folder, overwriting paths the user set
		/// individually. This also happens when the dialog is cancelled, because the unchanged base
		/// text is reused. The subfolders match those in ValidiereDokPfad.
		/// </summary>
		private void btnsearchgeneral_Click(object sender, EventArgs e)
		{
			tbSucheAllgemein.Text = SetzeVerzeichnis(tbSucheAllgemein.Text, dp.Allgemein);
			// Each area path is built from the base box text, not from dp.Allgemein. For example,
			// choosing E:\Neu puts "E:\Neu\" in the base box and "E:\Neu\Mandant\" here. Rebuilt
			// boxes that are wired to verändert are then recorded as changed.
			tbSucheMandant.Text = tbSucheAllgemein.Text + "Mandant\\";
			tbSucheImport.Text = tbSucheAllgemein.Text + "Import\\";
			tbSucheArtikel.Text = tbSucheAllgemein.Text + "WaWi\\" + "Artikel\\";
			tbSucheKunden.Text = tbSucheAllgemein.Text + "WaWi\\" + "Kunden" + "\\";
			tbSucheLieferant.Text = tbSucheAllgemein.Text + "WaWi\\" + "Lieferanten" + "\\";
			tbSucheProjekt.Text = tbSucheAllgemein.Text + "WaWi\\" + "Projekte\\";
			tbVerträgeEinkauf.Text = tbSucheAllgemein.Text + "WaWi\\" + "Verträge_Einkauf" + "\\";
			tbVerträgeVerkauf.Text = tbSucheAllgemein.Text + "WaWi\\" + "Verträge_Verkauf" + "\\";
			tbSuchePersonal.Text = tbSucheAllgemein.Text + "Personal\\" + "Personal" + "\\";
			tbSucheLeiharbeiter.Text = tbSucheAllgemein.Text + "Personal\\" + "Leihpersonal" + "\\";
			tbSucheBriefe.Text = tbSucheAllgemein.Text + "Post\\" + "Briefe" + "\\";
			tbSuchePostbuch.Text = tbSucheAllgemein.Text + "Post\\" + "Postbücher" + "\\";
			tbSucheAktionen.Text = tbSucheAllgemein.Text + "Marketing\\" + "Aktionen" + "\\";
			tbSuchePlanung.Text = tbSucheAllgemein.Text + "PPS\\" + "Planungen" + "\\";
			tbSucheRessourcen.Text = tbSucheAllgemein.Text + "PPS\\" + "Ressourcen" + "\\";
			tbSucheArbeitsgang.Text = tbSucheAllgemein.Text + "PPS\\" + "Arbeitsgänge" + "\\";
			tbSucheFertigung.Text = tbSucheAllgemein.Text + "PPS\\" + "Fertigung" + "\\";
			tbSearchAnlagengut.Text = tbSucheAllgemein.Text + "Anlagenbuchhaltung" + "\\" + "Anlagengüter" + "\\";
			tbPrüfaufträge.Text = tbSucheAllgemein.Text + "QMS\\" + "Prüfaufträge" + "\\";
			tbPrüfpläne.Text = tbSucheAllgemein.Text + "QMS\\" + "Prüfpläne" + "\\";
			tbRechnungswesen.Text = tbSucheAllgemein.Text + "Rechnungswesen" + "\\";
			// Belegeinrichtung is rebuilt as well, though its row has no browse button of its own.
			tbBelegeinrichtung.Text = tbSucheAllgemein.Text + "Belegeinrichtung" + "\\";
		}

		/// <summary>
		/// Each copy handler passes the current box text, including unsaved changes, not the stored
		/// DocPfad value.
		/// </summary>
		private void buAktionenKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheAktionen.Text);
		}

		private void buAllgemeinKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheAllgemein.Text);
		}

		private void buAnlagengüterKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSearchAnlagengut.Text);
		}

		private void buArbeitsgängeKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheArbeitsgang.Text);
		}

		private void buArtikelKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheArtikel.Text);
		}

		private void buBelegeinrichtungKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbBelegeinrichtung.Text);
		}

		private void buBriefeKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheBriefe.Text);
		}

		private void buEinkaufverträgeKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbVerträgeEinkauf.Text);
		}

		private void buFertigungKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheFertigung.Text);
		}

		private void buFremdpersonalKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheLeiharbeiter.Text);
		}

		private void buImportKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheImport.Text);
		}

		private void buKundenKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheKunden.Text);
		}

		private void buLieferantenKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheLieferant.Text);
		}

		private void buMandantKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheMandant.Text);
		}

		private void buPersonalKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSuchePersonal.Text);
		}

		private void buPlanungenKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSuchePlanung.Text);
		}

		private void buPostbücherKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSuchePostbuch.Text);
		}

		/// <summary>
		/// This button sits on the PPS Ressourcen row, so it copies the Ressourcen path.
		/// </summary>
		private void buPPSKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheRessourcen.Text);
		}

		private void buProjekteKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbSucheProjekt.Text);
		}

		private void buPrüfaufträgeKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbPrüfaufträge.Text);
		}

		private void buPrüfpläneKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbPrüfpläne.Text);
		}

		private void buPruefauftraege_Click(object sender, EventArgs e)
		{
			tbPrüfaufträge.Text = SetzeVerzeichnis(tbPrüfaufträge.Text, dp.Pruefauftraege);
		}

		private void buPruefplaene_Click(object sender, EventArgs e)
		{
			tbPrüfpläne.Text = SetzeVerzeichnis(tbPrüfpläne.Text, dp.Pruefplaene);
		}

		private void buRechnungswesen_Click(object sender, EventArgs e)
		{
			tbRechnungswesen.Text = SetzeVerzeichnis(tbRechnungswesen.Text, dp.Rechnungswesen);
		}

		private void buRechnungswesenKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbRechnungswesen.Text);
		}

		private void buSearchAnlagengut_Click(object sender, EventArgs e)
		{
			tbSearchAnlagengut.Text = SetzeVerzeichnis(tbSearchAnlagengut.Text, dp.Anlagengut);
		}

		private void buSearchFertigung_Click(object sender, EventArgs e)
		{
			tbSucheFertigung.Text = SetzeVerzeichnis(tbSucheFertigung.Text, dp.PPS_Fertigung);
		}

		private void buVerkaufverträgeKopieren_Click(object sender, EventArgs e)
		{
			KopiereInZwischenablage(tbVerträgeVerkauf.Text);
		}

		private void buVerträgeEinkauf_Click(object sender, EventArgs e)
		{
			tbVerträgeEinkauf.Text = SetzeVerzeichnis(tbVerträgeEinkauf.Text, dp.VerträgeEinkauf);
		}

		private void buVerträgeVerkauf_Click(object sender, EventArgs e)
		{
			tbVerträgeVerkauf.Text = SetzeVerzeichnis(tbVerträgeVerkauf.Text, dp.VerträgeVerkauf);
		}

		/// <summary>
		/// KeyPreview is on, so Escape closes the form even while a child control has focus.
		/// </summary>
		private void DokPfadFormular_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				Close();
			}
		}

		/// <summary>
		/// Shared TextChanged handler. It records each box at most once, so editbox holds distinct
		/// changed boxes. Input is ignored until loading has finished.
		/// </summary>
		private void verändert(object sender, EventArgs e)
		{
			if (editbox == null || !bIstInitialisert)
			{
				return;
			}
			// The cast to ZephirTextBox holds because only text boxes are ever added. sender comes
			// from TextChanged on ZephirTextBox controls, and ValidiereDokPfad adds boxes.
			foreach (ZephirTextBox item in editbox)
			{
				if (sender == item)
				{
					return;
				}
			}
			editbox.Add(sender);
		}

		/// <summary>
		/// Disposing components releases toolTip1. base.Dispose handles the form and its child
		/// controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and places all controls, sets every path box to ReadOnly with TabStop off, and
		/// wires the handlers. Most path boxes raise verändert on TextChanged. The copy buttons are
		/// plain Buttons with the kopieren2 image. KeyPreview lets DokPfadFormular_KeyDown see keys
		/// before the focused control, and the OK and Abbrechen buttons carry DialogResult OK and
		/// Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DokPfadFormular));
			this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.laMandant = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.laPersonal = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbSucheArtikel = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.tbSucheKunden = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.tbSucheLieferant = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.tbSucheMandant = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.tbSuchePersonal = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.btnok = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.btnclose = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.btnsearch1 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.btnsearch2 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.btnsearch3 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.buSucheMandant = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.buSuchePersonal = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.laFremdpersonal = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label8 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbSucheLeiharbeiter = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.tbSucheProjekt = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.buSucheLeiharbeiter = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.btnsearch7 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.laAllgemein = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbSucheAllgemein = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.buSucheAllgemein = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.label7 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbSuchePlanung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.btnsearch8 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.label9 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbSuchePostbuch = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.btnsearch9 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.btnsearch10 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.tbSucheArbeitsgang = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label11 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbSucheBriefe = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.btnSearch11 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.label12 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbSucheAktionen = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.btnSearch12 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.label13 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label14 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.btnSearch13 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.tbSucheRessourcen = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label15 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.btnSearch14 = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.tbSucheImport = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.tbSearchAnlagengut = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.buSearchAnlagengut = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.label16 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label17 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbVerträgeEinkauf = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label18 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbVerträgeVerkauf = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.buVerträgeEinkauf = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.buVerträgeVerkauf = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.tbSucheFertigung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.buSearchFertigung = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.label19 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.buPruefauftraege = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.tbPrüfaufträge = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label20 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.buPruefplaene = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.tbPrüfpläne = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label21 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label22 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tbRechnungswesen = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.buRechnungswesen = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.buAllgemeinKopieren = new System.Windows.Forms.Button();
			this.buMandantKopieren = new System.Windows.Forms.Button();
			this.buPostbücherKopieren = new System.Windows.Forms.Button();
			this.buBriefeKopieren = new System.Windows.Forms.Button();
			this.buImportKopieren = new System.Windows.Forms.Button();
			this.buArtikelKopieren = new System.Windows.Forms.Button();
			this.buKundenKopieren = new System.Windows.Forms.Button();
			this.buLieferantenKopieren = new System.Windows.Forms.Button();
			this.buProjekteKopieren = new System.Windows.Forms.Button();
			this.buPersonalKopieren = new System.Windows.Forms.Button();
			this.buFremdpersonalKopieren = new System.Windows.Forms.Button();
			this.buAktionenKopieren = new System.Windows.Forms.Button();
			this.buPPSKopieren = new System.Windows.Forms.Button();
			this.buArbeitsgängeKopieren = new System.Windows.Forms.Button();
			this.buPlanungenKopieren = new System.Windows.Forms.Button();
			this.buFertigungKopieren = new System.Windows.Forms.Button();
			this.buAnlagengüterKopieren = new System.Windows.Forms.Button();
			this.buEinkaufverträgeKopieren = new System.Windows.Forms.Button();
			this.buVerkaufverträgeKopieren = new System.Windows.Forms.Button();
			this.buPrüfaufträgeKopieren = new System.Windows.Forms.Button();
			this.buPrüfpläneKopieren = new System.Windows.Forms.Button();
			this.buRechnungswesenKopieren = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.tbBelegeinrichtung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.zephirLabel1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.buBelegeinrichtungKopieren = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.label1.Location = new System.Drawing.Point(8, 128);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(134, 21);
			this.label1.TabIndex = 0;
			this.label1.Text = "Artikel / Technologien:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label2.Location = new System.Drawing.Point(8, 152);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(134, 21);
			this.label2.TabIndex = 1;
			this.label2.Text = "Kunden:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label3.Location = new System.Drawing.Point(8, 176);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(134, 21);
			this.label3.TabIndex = 2;
			this.label3.Text = "Lieferanten:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.laMandant.Location = new System.Drawing.Point(8, 32);
			this.laMandant.Name = "laMandant";
			this.laMandant.Size = new System.Drawing.Size(134, 21);
			this.laMandant.TabIndex = 3;
			this.laMandant.Text = "Mandant:";
			this.laMandant.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.laPersonal.Location = new System.Drawing.Point(8, 224);
			this.laPersonal.Name = "laPersonal";
			this.laPersonal.Size = new System.Drawing.Size(134, 21);
			this.laPersonal.TabIndex = 4;

			this.laPersonal.Text = "Mitarbeiter:";
			this.laPersonal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbSucheArtikel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheArtikel.ContextMenuReadOnly = false;
			this.tbSucheArtikel.EnableProcessCmdKey = true;
			this.tbSucheArtikel.FireDirtyOn = true;
			this.tbSucheArtikel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheArtikel.Location = new System.Drawing.Point(148, 128);
			this.tbSucheArtikel.MaxLength = 32767;
			this.tbSucheArtikel.Name = "tbSucheArtikel";
			this.tbSucheArtikel.Protected = true;
			this.tbSucheArtikel.ReadOnly = true;
			this.tbSucheArtikel.Size = new System.Drawing.Size(548, 21);
			this.tbSucheArtikel.TabIndex = 3;
			this.tbSucheArtikel.TabStop = false;
			this.tbSucheArtikel.TextChanged += new System.EventHandler(this.verändert);
			this.tbSucheKunden.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheKunden.ContextMenuReadOnly = false;
			this.tbSucheKunden.EnableProcessCmdKey = true;
			this.tbSucheKunden.FireDirtyOn = true;
			this.tbSucheKunden.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheKunden.Location = new System.Drawing.Point(148, 152);
			this.tbSucheKunden.MaxLength = 32767;
			this.tbSucheKunden.Name = "tbSucheKunden";
			this.tbSucheKunden.Protected = true;
			this.tbSucheKunden.ReadOnly = true;
			this.tbSucheKunden.Size = new System.Drawing.Size(548, 21);
			this.tbSucheKunden.TabIndex = 5;
			this.tbSucheKunden.TabStop = false;
			this.tbSucheKunden.TextChanged += new System.EventHandler(this.verändert);
			this.tbSucheLieferant.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheLieferant.ContextMenuReadOnly = false;
			this.tbSucheLieferant.EnableProcessCmdKey = true;
			this.tbSucheLieferant.FireDirtyOn = true;
			this.tbSucheLieferant.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheLieferant.Location = new System.Drawing.Point(148, 176);
			this.tbSucheLieferant.MaxLength = 32767;
			this.tbSucheLieferant.Name = "tbSucheLieferant";
			this.tbSucheLieferant.Protected = true;
			this.tbSucheLieferant.ReadOnly = true;
			this.tbSucheLieferant.Size = new System.Drawing.Size(548, 21);
			this.tbSucheLieferant.TabIndex = 7;
			this.tbSucheLieferant.TabStop = false;
			this.tbSucheLieferant.TextChanged += new System.EventHandler(this.verändert);
			this.tbSucheMandant.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheMandant.ContextMenuReadOnly = false;
			this.tbSucheMandant.EnableProcessCmdKey = true;
			this.tbSucheMandant.FireDirtyOn = true;
			this.tbSucheMandant.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheMandant.Location = new System.Drawing.Point(148, 32);
			this.tbSucheMandant.MaxLength = 32767;
			this.tbSucheMandant.Name = "tbSucheMandant";
			this.tbSucheMandant.Protected = true;
			this.tbSucheMandant.ReadOnly = true;
			this.tbSucheMandant.Size = new System.Drawing.Size(548, 21);
			this.tbSucheMandant.TabIndex = 9;
			this.tbSucheMandant.TabStop = false;
			this.tbSucheMandant.TextChanged += new System.EventHandler(this.verändert);
			this.tbSuchePersonal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSuchePersonal.ContextMenuReadOnly = false;
			this.tbSuchePersonal.EnableProcessCmdKey = true;
			this.tbSuchePersonal.FireDirtyOn = true;
			this.tbSuchePersonal.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSuchePersonal.Location = new System.Drawing.Point(148, 224);
			this.tbSuchePersonal.MaxLength = 32767;
			this.tbSuchePersonal.Name = "tbSuchePersonal";
			this.tbSuchePersonal.Protected = true;
			this.tbSuchePersonal.ReadOnly = true;
			this.tbSuchePersonal.Size = new System.Drawing.Size(548, 21);
			this.tbSuchePersonal.TabIndex = 11;
			this.tbSuchePersonal.TabStop = false;
			this.tbSuchePersonal.TextChanged += new System.EventHandler(this.verändert);
			this.btnok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnok.Location = new System.Drawing.Point(580, 567);
			this.btnok.Name = "btnok";
			this.btnok.Size = new System.Drawing.Size(75, 23);
			this.btnok.TabIndex = 19;
			this.btnok.Text = "&OK";
			this.btnok.Click += new System.EventHandler(this.btnok_Click);
			this.btnclose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnclose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnclose.Location = new System.Drawing.Point(668, 567);
			this.btnclose.Name = "btnclose";
			this.btnclose.Size = new System.Drawing.Size(75, 23);
			this.btnclose.TabIndex = 20;
			this.btnclose.Text = "&Abbrechen";
			this.btnclose.Click += new System.EventHandler(this.btnclose_Click);
			this.btnsearch1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnsearch1.Image = ((System.Drawing.Image)(resources.GetObject("btnsearch1.Image")));
			this.btnsearch1.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnsearch1.Location = new System.Drawing.Point(699, 127);
			this.btnsearch1.Name = "btnsearch1";
			this.btnsearch1.Size = new System.Drawing.Size(19, 23);
			this.btnsearch1.TabIndex = 4;
			this.btnsearch1.Click += new System.EventHandler(this.btnsearch1_Click);
			this.btnsearch2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnsearch2.Image = ((System.Drawing.Image)(resources.GetObject("btnsearch2.Image")));
			this.btnsearch2.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnsearch2.Location = new System.Drawing.Point(699, 151);
			this.btnsearch2.Name = "btnsearch2";
			this.btnsearch2.Size = new System.Drawing.Size(19, 23);
			this.btnsearch2.TabIndex = 6;
			this.btnsearch2.Click += new System.EventHandler(this.btnsearch2_Click);
			this.btnsearch3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnsearch3.Image = ((System.Drawing.Image)(resources.GetObject("btnsearch3.Image")));
			this.btnsearch3.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnsearch3.Location = new System.Drawing.Point(699, 175);
			this.btnsearch3.Name = "btnsearch3";
			this.btnsearch3.Size = new System.Drawing.Size(19, 23);
			this.btnsearch3.TabIndex = 8;
			this.btnsearch3.Click += new System.EventHandler(this.btnsearch3_Click);
			this.buSucheMandant.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buSucheMandant.Image = ((System.Drawing.Image)(resources.GetObject("buSucheMandant.Image")));
			this.buSucheMandant.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buSucheMandant.Location = new System.Drawing.Point(699, 31);
			this.buSucheMandant.Name = "buSucheMandant";
			this.buSucheMandant.Size = new System.Drawing.Size(19, 23);
			this.buSucheMandant.TabIndex = 10;
			this.buSucheMandant.Click += new System.EventHandler(this.btnsearch4_Click);
			this.buSuchePersonal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buSuchePersonal.Image = ((System.Drawing.Image)(resources.GetObject("buSuchePersonal.Image")));
			this.buSuchePersonal.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buSuchePersonal.Location = new System.Drawing.Point(699, 223);
			this.buSuchePersonal.Name = "buSuchePersonal";
			this.buSuchePersonal.Size = new System.Drawing.Size(19, 23);
			this.buSuchePersonal.TabIndex = 12;
			this.buSuchePersonal.Click += new System.EventHandler(this.btnsearch5_Click);
			this.laFremdpersonal.Location = new System.Drawing.Point(8, 248);
			this.laFremdpersonal.Name = "laFremdpersonal";
			this.laFremdpersonal.Size = new System.Drawing.Size(134, 21);
			this.laFremdpersonal.TabIndex = 17;
			this.laFremdpersonal.Text = "Fremdpersonal:";
			this.laFremdpersonal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label8.Location = new System.Drawing.Point(8, 200);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(134, 21);
			this.label8.TabIndex = 19;
			this.label8.Text = "Projekte:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbSucheLeiharbeiter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheLeiharbeiter.ContextMenuReadOnly = false;
			this.tbSucheLeiharbeiter.EnableProcessCmdKey = true;
			this.tbSucheLeiharbeiter.FireDirtyOn = true;
			this.tbSucheLeiharbeiter.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheLeiharbeiter.Location = new System.Drawing.Point(148, 248);
			this.tbSucheLeiharbeiter.MaxLength = 32767;
			this.tbSucheLeiharbeiter.Name = "tbSucheLeiharbeiter";
			this.tbSucheLeiharbeiter.Protected = true;
			this.tbSucheLeiharbeiter.ReadOnly = true;
			this.tbSucheLeiharbeiter.Size = new System.Drawing.Size(548, 21);
			this.tbSucheLeiharbeiter.TabIndex = 13;
			this.tbSucheLeiharbeiter.TabStop = false;
			this.tbSucheLeiharbeiter.TextChanged += new System.EventHandler(this.verändert);
			this.tbSucheProjekt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheProjekt.ContextMenuReadOnly = false;
			this.tbSucheProjekt.EnableProcessCmdKey = true;
			this.tbSucheProjekt.FireDirtyOn = true;
			this.tbSucheProjekt.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheProjekt.Location = new System.Drawing.Point(148, 200);
			this.tbSucheProjekt.MaxLength = 32767;
			this.tbSucheProjekt.Name = "tbSucheProjekt";
			this.tbSucheProjekt.Protected = true;
			this.tbSucheProjekt.ReadOnly = true;
			this.tbSucheProjekt.Size = new System.Drawing.Size(548, 21);
			this.tbSucheProjekt.TabIndex = 15;
			this.tbSucheProjekt.TabStop = false;
			this.tbSucheProjekt.TextChanged += new System.EventHandler(this.verändert);
			this.buSucheLeiharbeiter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buSucheLeiharbeiter.Image = ((System.Drawing.Image)(resources.GetObject("buSucheLeiharbeiter.Image")));
			this.buSucheLeiharbeiter.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buSucheLeiharbeiter.Location = new System.Drawing.Point(699, 247);
			this.buSucheLeiharbeiter.Name = "buSucheLeiharbeiter";
			this.buSucheLeiharbeiter.Size = new System.Drawing.Size(19, 23);
			this.buSucheLeiharbeiter.TabIndex = 14;
			this.buSucheLeiharbeiter.Click += new System.EventHandler(this.btnsearch6_Click);
			this.btnsearch7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnsearch7.Image = ((System.Drawing.Image)(resources.GetObject("btnsearch7.Image")));
			this.btnsearch7.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnsearch7.Location = new System.Drawing.Point(699, 199);
			this.btnsearch7.Name = "btnsearch7";
			this.btnsearch7.Size = new System.Drawing.Size(19, 23);
			this.btnsearch7.TabIndex = 16;
			this.btnsearch7.Click += new System.EventHandler(this.btnsearch7_Click);
			this.laAllgemein.Location = new System.Drawing.Point(8, 8);
			this.laAllgemein.Name = "laAllgemein";
			this.laAllgemein.Size = new System.Drawing.Size(134, 21);
			this.laAllgemein.TabIndex = 29;
			this.laAllgemein.Text = "Allgemein:";
			this.laAllgemein.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbSucheAllgemein.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheAllgemein.ContextMenuReadOnly = false;
			this.tbSucheAllgemein.EnableProcessCmdKey = true;
			this.tbSucheAllgemein.FireDirtyOn = true;
			this.tbSucheAllgemein.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheAllgemein.Location = new System.Drawing.Point(148, 8);
			this.tbSucheAllgemein.MaxLength = 32767;
			this.tbSucheAllgemein.Name = "tbSucheAllgemein";
			this.tbSucheAllgemein.Protected = true;
			this.tbSucheAllgemein.ReadOnly = true;
			this.tbSucheAllgemein.Size = new System.Drawing.Size(548, 21);
			this.tbSucheAllgemein.TabIndex = 1;
			this.tbSucheAllgemein.TabStop = false;
			this.buSucheAllgemein.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buSucheAllgemein.Image = ((System.Drawing.Image)(resources.GetObject("buSucheAllgemein.Image")));
			this.buSucheAllgemein.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buSucheAllgemein.Location = new System.Drawing.Point(699, 7);
			this.buSucheAllgemein.Name = "buSucheAllgemein";
			this.buSucheAllgemein.Size = new System.Drawing.Size(19, 23);
			this.buSucheAllgemein.TabIndex = 2;
			this.buSucheAllgemein.Click += new System.EventHandler(this.btnsearchgeneral_Click);
			this.label7.Location = new System.Drawing.Point(8, 344);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(134, 21);
			this.label7.TabIndex = 32;
			this.label7.Text = "Planungen:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbSuchePlanung.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSuchePlanung.ContextMenuReadOnly = false;
			this.tbSuchePlanung.EnableProcessCmdKey = true;
			this.tbSuchePlanung.FireDirtyOn = true;
			this.tbSuchePlanung.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSuchePlanung.Location = new System.Drawing.Point(148, 344);
			this.tbSuchePlanung.MaxLength = 32767;
			this.tbSuchePlanung.Name = "tbSuchePlanung";
			this.tbSuchePlanung.Protected = true;
			this.tbSuchePlanung.ReadOnly = true;
			this.tbSuchePlanung.Size = new System.Drawing.Size(548, 21);
			this.tbSuchePlanung.TabIndex = 17;
			this.tbSuchePlanung.TabStop = false;
			this.tbSuchePlanung.TextChanged += new System.EventHandler(this.verändert);
			this.btnsearch8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnsearch8.Image = ((System.Drawing.Image)(resources.GetObject("btnsearch8.Image")));
			this.btnsearch8.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnsearch8.Location = new System.Drawing.Point(699, 343);
			this.btnsearch8.Name = "btnsearch8";
			this.btnsearch8.Size = new System.Drawing.Size(19, 23);
			this.btnsearch8.TabIndex = 18;
			this.btnsearch8.Click += new System.EventHandler(this.btnsearch8_Click);
			this.label9.Location = new System.Drawing.Point(8, 56);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(134, 21);
			this.label9.TabIndex = 33;
			this.label9.Text = "Postbücher:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbSuchePostbuch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSuchePostbuch.ContextMenuReadOnly = false;
			this.tbSuchePostbuch.EnableProcessCmdKey = true;
			this.tbSuchePostbuch.FireDirtyOn = true;
			this.tbSuchePostbuch.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSuchePostbuch.Location = new System.Drawing.Point(148, 56);
			this.tbSuchePostbuch.MaxLength = 32767;
			this.tbSuchePostbuch.Name = "tbSuchePostbuch";
			this.tbSuchePostbuch.Protected = true;
			this.tbSuchePostbuch.ReadOnly = true;
			this.tbSuchePostbuch.Size = new System.Drawing.Size(548, 21);
			this.tbSuchePostbuch.TabIndex = 34;
			this.tbSuchePostbuch.TabStop = false;
			this.tbSuchePostbuch.TextChanged += new System.EventHandler(this.verändert);
			this.btnsearch9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnsearch9.Image = ((System.Drawing.Image)(resources.GetObject("btnsearch9.Image")));
			this.btnsearch9.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnsearch9.Location = new System.Drawing.Point(699, 55);
			this.btnsearch9.Name = "btnsearch9";
			this.btnsearch9.Size = new System.Drawing.Size(19, 23);
			this.btnsearch9.TabIndex = 35;
			this.btnsearch9.Click += new System.EventHandler(this.btnsearch9_Click);
			this.btnsearch10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnsearch10.Image = ((System.Drawing.Image)(resources.GetObject("btnsearch10.Image")));
			this.btnsearch10.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnsearch10.Location = new System.Drawing.Point(699, 319);
			this.btnsearch10.Name = "btnsearch10";
			this.btnsearch10.Size = new System.Drawing.Size(19, 23);
			this.btnsearch10.TabIndex = 38;
			this.btnsearch10.Click += new System.EventHandler(this.btnsearch10_Click);
			this.tbSucheArbeitsgang.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheArbeitsgang.ContextMenuReadOnly = false;
			this.tbSucheArbeitsgang.EnableProcessCmdKey = true;
			this.tbSucheArbeitsgang.FireDirtyOn = true;
			this.tbSucheArbeitsgang.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheArbeitsgang.Location = new System.Drawing.Point(148, 320);
			this.tbSucheArbeitsgang.MaxLength = 32767;
			this.tbSucheArbeitsgang.Name = "tbSucheArbeitsgang";
			this.tbSucheArbeitsgang.Protected = true;
			this.tbSucheArbeitsgang.ReadOnly = true;
			this.tbSucheArbeitsgang.Size = new System.Drawing.Size(548, 21);
			this.tbSucheArbeitsgang.TabIndex = 37;
			this.tbSucheArbeitsgang.TabStop = false;
			this.tbSucheArbeitsgang.TextChanged += new System.EventHandler(this.verändert);
			this.label11.Location = new System.Drawing.Point(8, 320);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(134, 21);
			this.label11.TabIndex = 36;
			this.label11.Text = "Arbeitsgänge";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbSucheBriefe.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheBriefe.ContextMenuReadOnly = false;
			this.tbSucheBriefe.EnableProcessCmdKey = true;
			this.tbSucheBriefe.FireDirtyOn = true;
			this.tbSucheBriefe.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheBriefe.Location = new System.Drawing.Point(148, 80);
			this.tbSucheBriefe.MaxLength = 32767;
			this.tbSucheBriefe.Name = "tbSucheBriefe";
			this.tbSucheBriefe.Protected = true;
			this.tbSucheBriefe.ReadOnly = true;
			this.tbSucheBriefe.Size = new System.Drawing.Size(548, 21);
			this.tbSucheBriefe.TabIndex = 39;
			this.tbSucheBriefe.TabStop = false;
			this.tbSucheBriefe.TextChanged += new System.EventHandler(this.verändert);
			this.btnSearch11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSearch11.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch11.Image")));
			this.btnSearch11.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnSearch11.Location = new System.Drawing.Point(699, 79);
			this.btnSearch11.Name = "btnSearch11";
			this.btnSearch11.Size = new System.Drawing.Size(19, 23);
			this.btnSearch11.TabIndex = 40;
			this.btnSearch11.Click += new System.EventHandler(this.btnSearch11_Click);
			this.label12.Location = new System.Drawing.Point(8, 80);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(134, 21);
			this.label12.TabIndex = 41;
			this.label12.Text = "Briefe:";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbSucheAktionen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheAktionen.ContextMenuReadOnly = false;
			this.tbSucheAktionen.EnableProcessCmdKey = true;
			this.tbSucheAktionen.FireDirtyOn = true;
			this.tbSucheAktionen.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheAktionen.Location = new System.Drawing.Point(148, 272);
			this.tbSucheAktionen.MaxLength = 32767;
			this.tbSucheAktionen.Name = "tbSucheAktionen";
			this.tbSucheAktionen.Protected = true;
			this.tbSucheAktionen.ReadOnly = true;
			this.tbSucheAktionen.Size = new System.Drawing.Size(548, 21);
			this.tbSucheAktionen.TabIndex = 42;
			this.tbSucheAktionen.TabStop = false;
			this.tbSucheAktionen.TextChanged += new System.EventHandler(this.verändert);
			this.btnSearch12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSearch12.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch12.Image")));
			this.btnSearch12.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnSearch12.Location = new System.Drawing.Point(699, 271);
			this.btnSearch12.Name = "btnSearch12";
			this.btnSearch12.Size = new System.Drawing.Size(19, 23);
			this.btnSearch12.TabIndex = 43;
			this.btnSearch12.Click += new System.EventHandler(this.btnSearch12_Click);
			this.label13.Location = new System.Drawing.Point(8, 272);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(134, 21);
			this.label13.TabIndex = 0;
			this.label13.Text = "Aktionen:";
			this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label14.Location = new System.Drawing.Point(8, 296);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(134, 21);
			this.label14.TabIndex = 44;
			this.label14.Text = "PPS Ressourcen:";
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnSearch13.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSearch13.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch13.Image")));
			this.btnSearch13.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnSearch13.Location = new System.Drawing.Point(699, 295);
			this.btnSearch13.Name = "btnSearch13";
			this.btnSearch13.Size = new System.Drawing.Size(19, 23);
			this.btnSearch13.TabIndex = 46;
			this.btnSearch13.Click += new System.EventHandler(this.btnSearch13_Click);
			this.tbSucheRessourcen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheRessourcen.ContextMenuReadOnly = false;
			this.tbSucheRessourcen.EnableProcessCmdKey = true;
			this.tbSucheRessourcen.FireDirtyOn = true;
			this.tbSucheRessourcen.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheRessourcen.Location = new System.Drawing.Point(148, 296);
			this.tbSucheRessourcen.MaxLength = 32767;
			this.tbSucheRessourcen.Name = "tbSucheRessourcen";
			this.tbSucheRessourcen.Protected = true;
			this.tbSucheRessourcen.ReadOnly = true;
			this.tbSucheRessourcen.Size = new System.Drawing.Size(548, 21);
			this.tbSucheRessourcen.TabIndex = 45;
			this.tbSucheRessourcen.TabStop = false;
			this.tbSucheRessourcen.TextChanged += new System.EventHandler(this.verändert);
			this.label15.Location = new System.Drawing.Point(8, 104);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(134, 21);
			this.label15.TabIndex = 47;
			this.label15.Text = "Import:";
			this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnSearch14.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSearch14.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch14.Image")));
			this.btnSearch14.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnSearch14.Location = new System.Drawing.Point(699, 103);
			this.btnSearch14.Name = "btnSearch14";
			this.btnSearch14.Size = new System.Drawing.Size(19, 23);
			this.btnSearch14.TabIndex = 49;
			this.btnSearch14.Click += new System.EventHandler(this.btnSearch14_Click);
			this.tbSucheImport.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheImport.ContextMenuReadOnly = false;
			this.tbSucheImport.EnableProcessCmdKey = true;
			this.tbSucheImport.FireDirtyOn = true;
			this.tbSucheImport.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheImport.Location = new System.Drawing.Point(148, 104);
			this.tbSucheImport.MaxLength = 32767;
			this.tbSucheImport.Name = "tbSucheImport";
			this.tbSucheImport.Protected = true;
			this.tbSucheImport.ReadOnly = true;
			this.tbSucheImport.Size = new System.Drawing.Size(548, 21);
			this.tbSucheImport.TabIndex = 48;
			this.tbSucheImport.TabStop = false;
			this.tbSucheImport.TextChanged += new System.EventHandler(this.verändert);
			this.tbSearchAnlagengut.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSearchAnlagengut.ContextMenuReadOnly = false;
			this.tbSearchAnlagengut.EnableProcessCmdKey = true;
			this.tbSearchAnlagengut.FireDirtyOn = true;
			this.tbSearchAnlagengut.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSearchAnlagengut.Location = new System.Drawing.Point(148, 392);
			this.tbSearchAnlagengut.MaxLength = 32767;
			this.tbSearchAnlagengut.Name = "tbSearchAnlagengut";
			this.tbSearchAnlagengut.Protected = true;
			this.tbSearchAnlagengut.ReadOnly = true;
			this.tbSearchAnlagengut.Size = new System.Drawing.Size(548, 21);
			this.tbSearchAnlagengut.TabIndex = 50;
			this.tbSearchAnlagengut.TabStop = false;
			this.tbSearchAnlagengut.TextChanged += new System.EventHandler(this.verändert);
			this.buSearchAnlagengut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buSearchAnlagengut.Image = ((System.Drawing.Image)(resources.GetObject("buSearchAnlagengut.Image")));
			this.buSearchAnlagengut.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buSearchAnlagengut.Location = new System.Drawing.Point(699, 391);
			this.buSearchAnlagengut.Name = "buSearchAnlagengut";
			this.buSearchAnlagengut.Size = new System.Drawing.Size(19, 23);
			this.buSearchAnlagengut.TabIndex = 51;
			this.buSearchAnlagengut.Click += new System.EventHandler(this.buSearchAnlagengut_Click);
			this.label16.Location = new System.Drawing.Point(8, 392);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(134, 21);
			this.label16.TabIndex = 52;
			this.label16.Text = "Anlagengüter:";
			this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label17.Location = new System.Drawing.Point(8, 416);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(134, 21);
			this.label17.TabIndex = 32;
			this.label17.Text = "Verträge Einkauf:";
			this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbVerträgeEinkauf.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbVerträgeEinkauf.ContextMenuReadOnly = false;
			this.tbVerträgeEinkauf.EnableProcessCmdKey = true;
			this.tbVerträgeEinkauf.FireDirtyOn = true;
			this.tbVerträgeEinkauf.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbVerträgeEinkauf.Location = new System.Drawing.Point(148, 416);
			this.tbVerträgeEinkauf.MaxLength = 32767;
			this.tbVerträgeEinkauf.Name = "tbVerträgeEinkauf";
			this.tbVerträgeEinkauf.Protected = true;
			this.tbVerträgeEinkauf.ReadOnly = true;
			this.tbVerträgeEinkauf.Size = new System.Drawing.Size(548, 21);
			this.tbVerträgeEinkauf.TabIndex = 17;
			this.tbVerträgeEinkauf.TabStop = false;
			this.tbVerträgeEinkauf.TextChanged += new System.EventHandler(this.verändert);
			this.label18.Location = new System.Drawing.Point(8, 440);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(134, 21);
			this.label18.TabIndex = 52;
			this.label18.Text = "Verträge Verkauf:";
			this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbVerträgeVerkauf.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbVerträgeVerkauf.ContextMenuReadOnly = false;
			this.tbVerträgeVerkauf.EnableProcessCmdKey = true;
			this.tbVerträgeVerkauf.FireDirtyOn = true;
			this.tbVerträgeVerkauf.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbVerträgeVerkauf.Location = new System.Drawing.Point(148, 440);
			this.tbVerträgeVerkauf.MaxLength = 32767;
			this.tbVerträgeVerkauf.Name = "tbVerträgeVerkauf";
			this.tbVerträgeVerkauf.Protected = true;
			this.tbVerträgeVerkauf.ReadOnly = true;
			this.tbVerträgeVerkauf.Size = new System.Drawing.Size(548, 21);
			this.tbVerträgeVerkauf.TabIndex = 50;
			this.tbVerträgeVerkauf.TabStop = false;
			this.tbVerträgeVerkauf.TextChanged += new System.EventHandler(this.verändert);
			this.buVerträgeEinkauf.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buVerträgeEinkauf.Image = ((System.Drawing.Image)(resources.GetObject("buVerträgeEinkauf.Image")));
			this.buVerträgeEinkauf.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buVerträgeEinkauf.Location = new System.Drawing.Point(699, 415);
			this.buVerträgeEinkauf.Name = "buVerträgeEinkauf";
			this.buVerträgeEinkauf.Size = new System.Drawing.Size(19, 23);
			this.buVerträgeEinkauf.TabIndex = 53;
			this.buVerträgeEinkauf.Click += new System.EventHandler(this.buVerträgeEinkauf_Click);
			this.buVerträgeVerkauf.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buVerträgeVerkauf.Image = ((System.Drawing.Image)(resources.GetObject("buVerträgeVerkauf.Image")));
			this.buVerträgeVerkauf.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buVerträgeVerkauf.Location = new System.Drawing.Point(699, 439);
			this.buVerträgeVerkauf.Name = "buVerträgeVerkauf";
			this.buVerträgeVerkauf.Size = new System.Drawing.Size(19, 23);
			this.buVerträgeVerkauf.TabIndex = 54;
			this.buVerträgeVerkauf.Click += new System.EventHandler(this.buVerträgeVerkauf_Click);
			this.tbSucheFertigung.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSucheFertigung.ContextMenuReadOnly = false;
			this.tbSucheFertigung.EnableProcessCmdKey = true;
			this.tbSucheFertigung.FireDirtyOn = true;
			this.tbSucheFertigung.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSucheFertigung.Location = new System.Drawing.Point(148, 368);
			this.tbSucheFertigung.MaxLength = 32767;
			this.tbSucheFertigung.Name = "tbSucheFertigung";
			this.tbSucheFertigung.Protected = true;
			this.tbSucheFertigung.ReadOnly = true;
			this.tbSucheFertigung.Size = new System.Drawing.Size(548, 21);
			this.tbSucheFertigung.TabIndex = 55;
			this.tbSucheFertigung.TabStop = false;
			this.tbSucheFertigung.TextChanged += new System.EventHandler(this.verändert);
			this.buSearchFertigung.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buSearchFertigung.Image = ((System.Drawing.Image)(resources.GetObject("buSearchFertigung.Image")));
			this.buSearchFertigung.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buSearchFertigung.Location = new System.Drawing.Point(699, 367);
			this.buSearchFertigung.Name = "buSearchFertigung";
			this.buSearchFertigung.Size = new System.Drawing.Size(19, 23);
			this.buSearchFertigung.TabIndex = 56;
			this.buSearchFertigung.Click += new System.EventHandler(this.buSearchFertigung_Click);
			this.label19.Location = new System.Drawing.Point(8, 368);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(134, 21);
			this.label19.TabIndex = 57;
			this.label19.Text = "Fertigung:";
			this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buPruefauftraege.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buPruefauftraege.Image = ((System.Drawing.Image)(resources.GetObject("buPruefauftraege.Image")));
			this.buPruefauftraege.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buPruefauftraege.Location = new System.Drawing.Point(699, 463);
			this.buPruefauftraege.Name = "buPruefauftraege";
			this.buPruefauftraege.Size = new System.Drawing.Size(19, 23);
			this.buPruefauftraege.TabIndex = 60;
			this.buPruefauftraege.Click += new System.EventHandler(this.buPruefauftraege_Click);
			this.tbPrüfaufträge.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbPrüfaufträge.ContextMenuReadOnly = false;
			this.tbPrüfaufträge.EnableProcessCmdKey = true;
			this.tbPrüfaufträge.FireDirtyOn = true;
			this.tbPrüfaufträge.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbPrüfaufträge.Location = new System.Drawing.Point(148, 464);
			this.tbPrüfaufträge.MaxLength = 32767;
			this.tbPrüfaufträge.Name = "tbPrüfaufträge";
			this.tbPrüfaufträge.Protected = true;
			this.tbPrüfaufträge.ReadOnly = true;
			this.tbPrüfaufträge.Size = new System.Drawing.Size(548, 21);
			this.tbPrüfaufträge.TabIndex = 58;
			this.tbPrüfaufträge.TabStop = false;
			this.tbPrüfaufträge.TextChanged += new System.EventHandler(this.verändert);
			this.label20.Location = new System.Drawing.Point(8, 464);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(134, 21);
			this.label20.TabIndex = 59;
			this.label20.Text = "Prüfaufträge:";
			this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buPruefplaene.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buPruefplaene.Image = ((System.Drawing.Image)(resources.GetObject("buPruefplaene.Image")));
			this.buPruefplaene.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buPruefplaene.Location = new System.Drawing.Point(699, 487);
			this.buPruefplaene.Name = "buPruefplaene";
			this.buPruefplaene.Size = new System.Drawing.Size(19, 23);
			this.buPruefplaene.TabIndex = 63;
			this.buPruefplaene.Click += new System.EventHandler(this.buPruefplaene_Click);
			this.tbPrüfpläne.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbPrüfpläne.ContextMenuReadOnly = false;
			this.tbPrüfpläne.EnableProcessCmdKey = true;
			this.tbPrüfpläne.FireDirtyOn = true;
			this.tbPrüfpläne.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbPrüfpläne.Location = new System.Drawing.Point(148, 488);
			this.tbPrüfpläne.MaxLength = 32767;
			this.tbPrüfpläne.Name = "tbPrüfpläne";
			this.tbPrüfpläne.Protected = true;
			this.tbPrüfpläne.ReadOnly = true;
			this.tbPrüfpläne.Size = new System.Drawing.Size(548, 21);
			this.tbPrüfpläne.TabIndex = 61;
			this.tbPrüfpläne.TabStop = false;
			this.tbPrüfpläne.TextChanged += new System.EventHandler(this.verändert);
			this.label21.Location = new System.Drawing.Point(8, 488);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(134, 21);
			this.label21.TabIndex = 62;
			this.label21.Text = "Prüfpläne:";
			this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label22.Location = new System.Drawing.Point(8, 512);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(134, 21);
			this.label22.TabIndex = 64;
			this.label22.Text = "Rechnungswesen:";
			this.label22.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tbRechnungswesen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbRechnungswesen.ContextMenuReadOnly = false;
			this.tbRechnungswesen.EnableProcessCmdKey = true;
			this.tbRechnungswesen.FireDirtyOn = true;
			this.tbRechnungswesen.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbRechnungswesen.Location = new System.Drawing.Point(148, 512);
			this.tbRechnungswesen.MaxLength = 32767;
			this.tbRechnungswesen.Name = "tbRechnungswesen";
			this.tbRechnungswesen.Protected = true;
			this.tbRechnungswesen.ReadOnly = true;
			this.tbRechnungswesen.Size = new System.Drawing.Size(548, 21);
			this.tbRechnungswesen.TabIndex = 65;
			this.tbRechnungswesen.TabStop = false;
			this.tbRechnungswesen.TextChanged += new System.EventHandler(this.verändert);
			this.buRechnungswesen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buRechnungswesen.Image = ((System.Drawing.Image)(resources.GetObject("buRechnungswesen.Image")));
			this.buRechnungswesen.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buRechnungswesen.Location = new System.Drawing.Point(699, 511);
			this.buRechnungswesen.Name = "buRechnungswesen";
			this.buRechnungswesen.Size = new System.Drawing.Size(19, 23);
			this.buRechnungswesen.TabIndex = 66;
			this.buRechnungswesen.Click += new System.EventHandler(this.buRechnungswesen_Click);
			this.buAllgemeinKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buAllgemeinKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buAllgemeinKopieren.Location = new System.Drawing.Point(719, 7);
			this.buAllgemeinKopieren.Name = "buAllgemeinKopieren";
			this.buAllgemeinKopieren.Size = new System.Drawing.Size(24, 24);
			this.buAllgemeinKopieren.TabIndex = 67;
			this.buAllgemeinKopieren.Text = "button1";
			this.buAllgemeinKopieren.UseVisualStyleBackColor = true;
			this.buAllgemeinKopieren.Click += new System.EventHandler(this.buAllgemeinKopieren_Click);
			this.buMandantKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buMandantKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buMandantKopieren.Location = new System.Drawing.Point(719, 31);
			this.buMandantKopieren.Name = "buMandantKopieren";
			this.buMandantKopieren.Size = new System.Drawing.Size(24, 24);
			this.buMandantKopieren.TabIndex = 68;
			this.buMandantKopieren.Text = "button2";
			this.buMandantKopieren.UseVisualStyleBackColor = true;
			this.buMandantKopieren.Click += new System.EventHandler(this.buMandantKopieren_Click);
			this.buPostbücherKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buPostbücherKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buPostbücherKopieren.Location = new System.Drawing.Point(719, 55);
			this.buPostbücherKopieren.Name = "buPostbücherKopieren";
			this.buPostbücherKopieren.Size = new System.Drawing.Size(24, 24);
			this.buPostbücherKopieren.TabIndex = 69;
			this.buPostbücherKopieren.Text = "button3";
			this.buPostbücherKopieren.UseVisualStyleBackColor = true;
			this.buPostbücherKopieren.Click += new System.EventHandler(this.buPostbücherKopieren_Click);
			this.buBriefeKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buBriefeKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buBriefeKopieren.Location = new System.Drawing.Point(719, 79);
			this.buBriefeKopieren.Name = "buBriefeKopieren";
			this.buBriefeKopieren.Size = new System.Drawing.Size(24, 24);
			this.buBriefeKopieren.TabIndex = 70;
			this.buBriefeKopieren.Text = "button4";
			this.buBriefeKopieren.UseVisualStyleBackColor = true;
			this.buBriefeKopieren.Click += new System.EventHandler(this.buBriefeKopieren_Click);
			this.buImportKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buImportKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buImportKopieren.Location = new System.Drawing.Point(719, 103);
			this.buImportKopieren.Name = "buImportKopieren";
			this.buImportKopieren.Size = new System.Drawing.Size(24, 24);
			this.buImportKopieren.TabIndex = 71;
			this.buImportKopieren.Text = "button5";
			this.buImportKopieren.UseVisualStyleBackColor = true;
			this.buImportKopieren.Click += new System.EventHandler(this.buImportKopieren_Click);
			this.buArtikelKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buArtikelKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buArtikelKopieren.Location = new System.Drawing.Point(719, 127);
			this.buArtikelKopieren.Name = "buArtikelKopieren";
			this.buArtikelKopieren.Size = new System.Drawing.Size(24, 24);
			this.buArtikelKopieren.TabIndex = 72;
			this.buArtikelKopieren.Text = "button6";
			this.buArtikelKopieren.UseVisualStyleBackColor = true;
			this.buArtikelKopieren.Click += new System.EventHandler(this.buArtikelKopieren_Click);
			this.buKundenKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buKundenKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buKundenKopieren.Location = new System.Drawing.Point(719, 151);
			this.buKundenKopieren.Name = "buKundenKopieren";
			this.buKundenKopieren.Size = new System.Drawing.Size(24, 24);
			this.buKundenKopieren.TabIndex = 73;
			this.buKundenKopieren.Text = "button7";
			this.buKundenKopieren.UseVisualStyleBackColor = true;
			this.buKundenKopieren.Click += new System.EventHandler(this.buKundenKopieren_Click);
			this.buLieferantenKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buLieferantenKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buLieferantenKopieren.Location = new System.Drawing.Point(719, 175);
			this.buLieferantenKopieren.Name = "buLieferantenKopieren";
			this.buLieferantenKopieren.Size = new System.Drawing.Size(24, 24);
			this.buLieferantenKopieren.TabIndex = 74;
			this.buLieferantenKopieren.Text = "button8";
			this.buLieferantenKopieren.UseVisualStyleBackColor = true;
			this.buLieferantenKopieren.Click += new System.EventHandler(this.buLieferantenKopieren_Click);
			this.buProjekteKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buProjekteKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buProjekteKopieren.Location = new System.Drawing.Point(719, 199);
			this.buProjekteKopieren.Name = "buProjekteKopieren";
			this.buProjekteKopieren.Size = new System.Drawing.Size(24, 24);
			this.buProjekteKopieren.TabIndex = 75;
			this.buProjekteKopieren.Text = "button9";
			this.buProjekteKopieren.UseVisualStyleBackColor = true;
			this.buProjekteKopieren.Click += new System.EventHandler(this.buProjekteKopieren_Click);
			this.buPersonalKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buPersonalKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buPersonalKopieren.Location = new System.Drawing.Point(719, 223);
			this.buPersonalKopieren.Name = "buPersonalKopieren";
			this.buPersonalKopieren.Size = new System.Drawing.Size(24, 24);
			this.buPersonalKopieren.TabIndex = 76;
			this.buPersonalKopieren.Text = "button10";
			this.buPersonalKopieren.UseVisualStyleBackColor = true;
			this.buPersonalKopieren.Click += new System.EventHandler(this.buPersonalKopieren_Click);
			this.buFremdpersonalKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buFremdpersonalKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buFremdpersonalKopieren.Location = new System.Drawing.Point(719, 247);
			this.buFremdpersonalKopieren.Name = "buFremdpersonalKopieren";
			this.buFremdpersonalKopieren.Size = new System.Drawing.Size(24, 24);
			this.buFremdpersonalKopieren.TabIndex = 77;
			this.buFremdpersonalKopieren.Text = "button11";
			this.buFremdpersonalKopieren.UseVisualStyleBackColor = true;
			this.buFremdpersonalKopieren.Click += new System.EventHandler(this.buFremdpersonalKopieren_Click);
			this.buAktionenKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buAktionenKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buAktionenKopieren.Location = new System.Drawing.Point(719, 271);
			this.buAktionenKopieren.Name = "buAktionenKopieren";
			this.buAktionenKopieren.Size = new System.Drawing.Size(24, 24);
			this.buAktionenKopieren.TabIndex = 78;
			this.buAktionenKopieren.Text = "button12";
			this.buAktionenKopieren.UseVisualStyleBackColor = true;
			this.buAktionenKopieren.Click += new System.EventHandler(this.buAktionenKopieren_Click);
			this.buPPSKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buPPSKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buPPSKopieren.Location = new System.Drawing.Point(719, 296);
			this.buPPSKopieren.Name = "buPPSKopieren";
			this.buPPSKopieren.Size = new System.Drawing.Size(24, 24);
			this.buPPSKopieren.TabIndex = 79;
			this.buPPSKopieren.Text = "button13";
			this.buPPSKopieren.UseVisualStyleBackColor = true;
			this.buPPSKopieren.Click += new System.EventHandler(this.buPPSKopieren_Click);
			this.buArbeitsgängeKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buArbeitsgängeKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buArbeitsgängeKopieren.Location = new System.Drawing.Point(719, 319);
			this.buArbeitsgängeKopieren.Name = "buArbeitsgängeKopieren";
			this.buArbeitsgängeKopieren.Size = new System.Drawing.Size(24, 24);
			this.buArbeitsgängeKopieren.TabIndex = 80;
			this.buArbeitsgängeKopieren.Text = "button14";
			this.buArbeitsgängeKopieren.UseVisualStyleBackColor = true;
			this.buArbeitsgängeKopieren.Click += new System.EventHandler(this.buArbeitsgängeKopieren_Click);
			this.buPlanungenKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buPlanungenKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buPlanungenKopieren.Location = new System.Drawing.Point(719, 343);
			this.buPlanungenKopieren.Name = "buPlanungenKopieren";
			this.buPlanungenKopieren.Size = new System.Drawing.Size(24, 24);
			this.buPlanungenKopieren.TabIndex = 81;
			this.buPlanungenKopieren.Text = "button15";
			this.buPlanungenKopieren.UseVisualStyleBackColor = true;
			this.buPlanungenKopieren.Click += new System.EventHandler(this.buPlanungenKopieren_Click);
			this.buFertigungKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buFertigungKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buFertigungKopieren.Location = new System.Drawing.Point(719, 367);
			this.buFertigungKopieren.Name = "buFertigungKopieren";
			this.buFertigungKopieren.Size = new System.Drawing.Size(24, 24);
			this.buFertigungKopieren.TabIndex = 82;
			this.buFertigungKopieren.Text = "button16";
			this.buFertigungKopieren.UseVisualStyleBackColor = true;
			this.buFertigungKopieren.Click += new System.EventHandler(this.buFertigungKopieren_Click);
			this.buAnlagengüterKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buAnlagengüterKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buAnlagengüterKopieren.Location = new System.Drawing.Point(719, 391);
			this.buAnlagengüterKopieren.Name = "buAnlagengüterKopieren";
			this.buAnlagengüterKopieren.Size = new System.Drawing.Size(24, 24);
			this.buAnlagengüterKopieren.TabIndex = 83;
			this.buAnlagengüterKopieren.Text = "button17";
			this.buAnlagengüterKopieren.UseVisualStyleBackColor = true;
			this.buAnlagengüterKopieren.Click += new System.EventHandler(this.buAnlagengüterKopieren_Click);
			this.buEinkaufverträgeKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buEinkaufverträgeKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buEinkaufverträgeKopieren.Location = new System.Drawing.Point(719, 415);
			this.buEinkaufverträgeKopieren.Name = "buEinkaufverträgeKopieren";
			this.buEinkaufverträgeKopieren.Size = new System.Drawing.Size(24, 24);
			this.buEinkaufverträgeKopieren.TabIndex = 84;
			this.buEinkaufverträgeKopieren.Text = "button18";
			this.buEinkaufverträgeKopieren.UseVisualStyleBackColor = true;
			this.buEinkaufverträgeKopieren.Click += new System.EventHandler(this.buEinkaufverträgeKopieren_Click);
			this.buVerkaufverträgeKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buVerkaufverträgeKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buVerkaufverträgeKopieren.Location = new System.Drawing.Point(719, 439);
			this.buVerkaufverträgeKopieren.Name = "buVerkaufverträgeKopieren";
			this.buVerkaufverträgeKopieren.Size = new System.Drawing.Size(24, 24);
			this.buVerkaufverträgeKopieren.TabIndex = 85;
			this.buVerkaufverträgeKopieren.Text = "button19";
			this.buVerkaufverträgeKopieren.UseVisualStyleBackColor = true;
			this.buVerkaufverträgeKopieren.Click += new System.EventHandler(this.buVerkaufverträgeKopieren_Click);
			this.buPrüfaufträgeKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buPrüfaufträgeKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buPrüfaufträgeKopieren.Location = new System.Drawing.Point(719, 463);
			this.buPrüfaufträgeKopieren.Name = "buPrüfaufträgeKopieren";
			this.buPrüfaufträgeKopieren.Size = new System.Drawing.Size(24, 24);
			this.buPrüfaufträgeKopieren.TabIndex = 86;
			this.buPrüfaufträgeKopieren.Text = "button20";
			this.buPrüfaufträgeKopieren.UseVisualStyleBackColor = true;
			this.buPrüfaufträgeKopieren.Click += new System.EventHandler(this.buPrüfaufträgeKopieren_Click);
			this.buPrüfpläneKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buPrüfpläneKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buPrüfpläneKopieren.Location = new System.Drawing.Point(719, 487);
			this.buPrüfpläneKopieren.Name = "buPrüfpläneKopieren";
			this.buPrüfpläneKopieren.Size = new System.Drawing.Size(24, 24);
			this.buPrüfpläneKopieren.TabIndex = 87;
			this.buPrüfpläneKopieren.Text = "button21";
			this.buPrüfpläneKopieren.UseVisualStyleBackColor = true;
			this.buPrüfpläneKopieren.Click += new System.EventHandler(this.buPrüfpläneKopieren_Click);
			this.buRechnungswesenKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buRechnungswesenKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buRechnungswesenKopieren.Location = new System.Drawing.Point(719, 511);
			this.buRechnungswesenKopieren.Name = "buRechnungswesenKopieren";
			this.buRechnungswesenKopieren.Size = new System.Drawing.Size(24, 24);
			this.buRechnungswesenKopieren.TabIndex = 88;
			this.buRechnungswesenKopieren.Text = "button22";
			this.buRechnungswesenKopieren.UseVisualStyleBackColor = true;
			this.buRechnungswesenKopieren.Click += new System.EventHandler(this.buRechnungswesenKopieren_Click);
			this.tbBelegeinrichtung.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbBelegeinrichtung.ContextMenuReadOnly = false;
			this.tbBelegeinrichtung.EnableProcessCmdKey = true;
			this.tbBelegeinrichtung.FireDirtyOn = true;
			this.tbBelegeinrichtung.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbBelegeinrichtung.Location = new System.Drawing.Point(148, 536);
			this.tbBelegeinrichtung.MaxLength = 32767;
			this.tbBelegeinrichtung.Name = "tbBelegeinrichtung";
			this.tbBelegeinrichtung.Protected = true;
			this.tbBelegeinrichtung.ReadOnly = true;
			this.tbBelegeinrichtung.Size = new System.Drawing.Size(548, 21);
			this.tbBelegeinrichtung.TabIndex = 90;
			this.tbBelegeinrichtung.TabStop = false;
			this.zephirLabel1.Location = new System.Drawing.Point(8, 536);
			this.zephirLabel1.Name = "zephirLabel1";
			this.zephirLabel1.Size = new System.Drawing.Size(134, 21);
			this.zephirLabel1.TabIndex = 89;
			this.zephirLabel1.Text = "Belegeinrichtung:";
			this.zephirLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buBelegeinrichtungKopieren.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buBelegeinrichtungKopieren.Image = global::Forms.Properties.Resources.kopieren2;
			this.buBelegeinrichtungKopieren.Location = new System.Drawing.Point(719, 535);
			this.buBelegeinrichtungKopieren.Name = "buBelegeinrichtungKopieren";
			this.buBelegeinrichtungKopieren.Size = new System.Drawing.Size(24, 24);
			this.buBelegeinrichtungKopieren.TabIndex = 91;
			this.buBelegeinrichtungKopieren.Text = "button22";
			this.buBelegeinrichtungKopieren.UseVisualStyleBackColor = true;
			this.buBelegeinrichtungKopieren.Click += new System.EventHandler(this.buBelegeinrichtungKopieren_Click);
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(750, 598);
			this.Controls.Add(this.buBelegeinrichtungKopieren);
			this.Controls.Add(this.tbBelegeinrichtung);
			this.Controls.Add(this.zephirLabel1);
			this.Controls.Add(this.buRechnungswesenKopieren);
			this.Controls.Add(this.buPrüfpläneKopieren);
			this.Controls.Add(this.buPrüfaufträgeKopieren);
			this.Controls.Add(this.buVerkaufverträgeKopieren);
			this.Controls.Add(this.buEinkaufverträgeKopieren);
			this.Controls.Add(this.buAnlagengüterKopieren);
			this.Controls.Add(this.buFertigungKopieren);
			this.Controls.Add(this.buPlanungenKopieren);
			this.Controls.Add(this.buArbeitsgängeKopieren);
			this.Controls.Add(this.buPPSKopieren);
			this.Controls.Add(this.buAktionenKopieren);
			this.Controls.Add(this.buFremdpersonalKopieren);
			this.Controls.Add(this.buPersonalKopieren);
			this.Controls.Add(this.buProjekteKopieren);
			this.Controls.Add(this.buLieferantenKopieren);
			this.Controls.Add(this.buKundenKopieren);
			this.Controls.Add(this.buArtikelKopieren);
			this.Controls.Add(this.buImportKopieren);
			this.Controls.Add(this.buBriefeKopieren);
			this.Controls.Add(this.buPostbücherKopieren);
			this.Controls.Add(this.buMandantKopieren);
			this.Controls.Add(this.buAllgemeinKopieren);
			this.Controls.Add(this.buRechnungswesen);
			this.Controls.Add(this.tbRechnungswesen);
			this.Controls.Add(this.label22);
			this.Controls.Add(this.buPruefplaene);
			this.Controls.Add(this.tbPrüfpläne);
			this.Controls.Add(this.label21);
			this.Controls.Add(this.buPruefauftraege);
			this.Controls.Add(this.tbPrüfaufträge);
			this.Controls.Add(this.label20);
			this.Controls.Add(this.label19);
			this.Controls.Add(this.buSearchFertigung);
			this.Controls.Add(this.tbSucheFertigung);
			this.Controls.Add(this.buVerträgeVerkauf);
			this.Controls.Add(this.buVerträgeEinkauf);
			this.Controls.Add(this.tbSearchAnlagengut);
			this.Controls.Add(this.tbSucheImport);
			this.Controls.Add(this.tbSucheRessourcen);
			this.Controls.Add(this.tbSucheAktionen);
			this.Controls.Add(this.tbSucheBriefe);
			this.Controls.Add(this.tbSucheArbeitsgang);
			this.Controls.Add(this.tbSuchePostbuch);
			this.Controls.Add(this.tbSuchePlanung);
			this.Controls.Add(this.tbSucheAllgemein);
			this.Controls.Add(this.tbSucheProjekt);
			this.Controls.Add(this.tbSucheLeiharbeiter);
			this.Controls.Add(this.tbSuchePersonal);
			this.Controls.Add(this.tbSucheMandant);
			this.Controls.Add(this.tbSucheLieferant);
			this.Controls.Add(this.tbSucheKunden);
			this.Controls.Add(this.tbSucheArtikel);
			this.Controls.Add(this.tbVerträgeEinkauf);
			this.Controls.Add(this.tbVerträgeVerkauf);
			this.Controls.Add(this.buSearchAnlagengut);
			this.Controls.Add(this.label16);
			this.Controls.Add(this.label15);
			this.Controls.Add(this.btnSearch14);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.btnSearch13);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.btnSearch12);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.btnSearch11);
			this.Controls.Add(this.btnsearch10);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.btnsearch9);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.btnsearch8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.buSucheAllgemein);
			this.Controls.Add(this.laAllgemein);
			this.Controls.Add(this.btnsearch7);
			this.Controls.Add(this.buSucheLeiharbeiter);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.laFremdpersonal);
			this.Controls.Add(this.buSuchePersonal);
			this.Controls.Add(this.buSucheMandant);
			this.Controls.Add(this.btnsearch3);
			this.Controls.Add(this.btnsearch2);
			this.Controls.Add(this.btnsearch1);
			this.Controls.Add(this.btnclose);
			this.Controls.Add(this.btnok);
			this.Controls.Add(this.laPersonal);
			this.Controls.Add(this.laMandant);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label17);
			this.Controls.Add(this.label18);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DocPathFormular";
			this.Text = "Dokumenten Pfadangabe";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DokPfadFormular_KeyDown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
