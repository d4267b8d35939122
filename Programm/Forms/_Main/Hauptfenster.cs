using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CallaTia;
using Daten;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Notifications;
using WindowsControlLibrary.RegistryHelper;

namespace Forms._Main
{
	/// <summary>
	/// Das MDI-Hauptfenster: Menü mit den Fenstern, die sonst nichts öffnet (nach den Menürechten des Benutzers
	/// gefiltert), die Fensterliste am Rand und die Schlange der Meldungs-Popups.
	/// </summary>
	public class Hauptfenster : Form
	{
		/// <summary>
		/// Menü, Eintrag und Fensterklasse. Fenster, deren Klasse nicht in der Anwendung ist, fehlen im Menü.
		/// </summary>
		private static readonly (string Menü, string Eintrag, string Klasse)[] Fenster =
		{
			("Stammdaten", "Banken", "WindowsControlLibrary.BankenControls.BankenFormular"),
			("Stammdaten", "Finanzämter", "WindowsControlLibrary.FinanzamtControls.FinanzamtFormular"),
			("Stammdaten", "Währungen", "WindowsControlLibrary.Währungen.WährungsFormular"),
			("Stammdaten", "Kategorien", "WindowsControlLibrary.KategorienControls.KategorieFormular"),
			("Dokumente", "Dokumentenverwaltung", "WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DocControlDialog"),
			("Dokumente", "Dokumentpfade", "WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DokPfadFormular"),
			("Formulare", "Schnelldruck-Einrichtung", "FormularModul.SchnelldruckEinrichtung"),
			("Formulare", "Steuercodes", "FormularModul.CRXI_PrintLib.SteuercodesSetup"),
			("Verwaltung", "Benutzerverwaltung", "WindowsControlLibrary.Benutzerverwaltung.BenutzerverwaltungsFormular"),
			("Verwaltung", "Mandant", "WindowsControlLibrary.Mandanten.MandantEinrichtungFormular"),
			("Verwaltung", "Lizenzen", "WindowsControlLibrary.LizenzManagement"),
			("Verwaltung", "Einstellungen exportieren", "WindowsControlLibrary.RegistryHelper.RegistryHelperDialog"),
			("?", "ecoDMS-Farbcodes", "Forms.Basis.Dms.ecoDMS.EcoDmsInfoDialog"),
		};

		private readonly User user;

		public Hauptfenster(User User)
		{
			user = User;
			Text = CurrentAnwendung.ZephirPaket?.Bezeichnung + " - " + WindowsControlLibrary.Mandanten.Mandant.Current?.Datenbank + " - " + User.Username;
			IsMdiContainer = true;
			WindowState = FormWindowState.Maximized;
			Icon = MainWindowHelper.GetZephirIcon();

			Menu = BaueMenü();
			if (User.MenuVerwaltung.MenüListe == null)
				User.MenuVerwaltung.InitMenuList(Menu.MenuItems, true);   // ohne gespeicherte Menürechte alle Einträge (was geöffnet werden darf, prüfen die Rollen beim Öffnen)
			User.MenuVerwaltung.PrepareMenu(Menu.MenuItems, true);

			MainWindowHelper.mainFensterlistePanel.Dock = DockStyle.Left;
			MainWindowHelper.mainFensterlistePanel.Width = 180;
			Controls.Add(MainWindowHelper.mainFensterlistePanel);

			MainWindowHelper.MainWindow = this;
			MainWindowHelper.NotificationPopupQueue = new MeldungPopupSchlange();
			MainWindowHelper.NotificationPopupQueue.StarteSchlange(MeldungsPosition.BottomLeft);
		}

		private MainMenu BaueMenü()
		{
			var menü = new MainMenu();
			var datei = menü.MenuItems.Add(Sprachtools.Translate("Datei"));
			datei.MenuItems.Add(Sprachtools.Translate("Beenden"), (s, e) => Close());

			foreach (var gruppe in Fenster.GroupBy(f => f.Menü))
			{
				MenuItem eintrag = null;
				foreach (var f in gruppe)
				{
					Type typ = typeof(Hauptfenster).Assembly.GetType(f.Klasse);
					if (typ == null)
						continue;
					eintrag = eintrag ?? menü.MenuItems.Add(Sprachtools.Translate(f.Menü));
					eintrag.MenuItems.Add(Sprachtools.Translate(f.Eintrag), (s, e) => Öffne(typ));
				}
			}

			var fenster = menü.MenuItems.Add(Sprachtools.Translate("Fenster"));
			fenster.MdiList = true;
			fenster.MenuItems.Add(Sprachtools.Translate("Überlappend"), (s, e) => LayoutMdi(MdiLayout.Cascade));
			fenster.MenuItems.Add(Sprachtools.Translate("Nebeneinander"), (s, e) => LayoutMdi(MdiLayout.TileVertical));
			return menü;
		}

		/// <summary>
		/// Öffnet ein Fenster: mit dem Konstruktor, der den Benutzer nimmt, sonst dem, der die Lizenz der Anmeldung nimmt,
		/// sonst ohne Argumente; MDI-Fenster im
		/// Hauptfenster, andere als Dialog. Fehlt die Lizenz, meldet das die LicenseException selbst.
		/// Der Einstellungsexport (RegistryHelperDialog) hat keine Oberfläche: sein Eintrag schreibt die Datei.
		/// </summary>
		private void Öffne(Type Typ)
		{
			Form form;
			try
			{
				ConstructorInfo mitUser = Typ.GetConstructors().FirstOrDefault(c =>
				{
					var p = c.GetParameters();
					return p.Length > 0 && p[0].ParameterType == typeof(User) && p.Skip(1).All(x => x.IsOptional);
				});
				ConstructorInfo mitLizenz = Typ.GetConstructor(new[] { typeof(Lizenz) });
				form = mitUser != null
					? (Form)mitUser.Invoke(new object[] { user }.Concat(mitUser.GetParameters().Skip(1).Select(p => p.DefaultValue)).ToArray())
					: mitLizenz != null ? (Form)mitLizenz.Invoke(new object[] { MainHelper.Hauptlizenz })
					: (Form)Activator.CreateInstance(Typ);
			}
			catch (TargetInvocationException ex) when (ex.InnerException is LicenseException)
			{
				return;
			}
			catch (TargetInvocationException ex)
			{
				VerweisManager.SendeAusnahme(ex.InnerException);
				return;
			}

			if (form is RegistryHelperDialog export)
				using (export)
					export.Regkopieren();
			else if (form is MdiBaseForm mdi)
				MdiHelper.AddChild(mdi);
			else
				using (form)
					form.ShowDialog(this);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			MainWindowHelper.NotificationPopupQueue?.Dispose();
			MainWindowHelper.NotificationPopupQueue = null;
			Controls.Remove(MainWindowHelper.mainFensterlistePanel);
			MainWindowHelper.MainWindow = null;
			base.OnFormClosed(e);
		}
	}
}
