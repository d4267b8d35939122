using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Forms._Main;
using Tests.Fenvito;
using Tests.Steuerelemente;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.RegistryHelper;
using Xunit;

namespace Tests.Fenster
{
    // Das Menü des Hauptfensters hinter der Anmeldung: MDI-Fenster kommen ins Hauptfenster, andere als Dialog, der
    // Einstellungsexport schreibt seine Datei.
    public class HauptfensterTests : IClassFixture<XvfbAnzeige>, IClassFixture<MandantFixture>
    {
        private readonly MandantFixture m;

        public HauptfensterTests(XvfbAnzeige x, MandantFixture f)
        {
            m = f;
            if (System.Environment.GetEnvironmentVariable("SystemRoot") == null)
                System.Environment.SetEnvironmentVariable("SystemRoot", @"C:\Windows");
        }

        // merkt die Meldungen, statt sie anzuzeigen
        private class Meldungen : Logik.LogVerweisManager
        {
            public readonly List<string> Texte = new List<string>();
            public Meldungen() : base(Tools.ZephirPaket.Avenue) { }
            protected override Daten.MessageOption SendeNachricht(Daten.ZephirMessage Nachricht, Daten.MessageOutput Ausgabe)
            {
                Texte.Add(Nachricht.AnzeigeNachricht);
                return Daten.MessageOption.None;
            }
        }

        private static MenuItem Eintrag(Menu Menü, string Text) => Menü.MenuItems.Cast<MenuItem>().Single(i => i.Text == Text);

        // ein MDI-Fenster ohne Lizenzprüfung: die Fenster des Menüs (MdiBaseForm) verlangen alle eine Lizenz, die der Dongle verweigert
        private class MdiFenster : WindowsControlLibrary.Base.MdiBaseForm
        {
            public MdiFenster() : base(CallaTia.Basis.LizenzTyp._Undefiniert, WindowsControlLibrary.Benutzerverwaltung.Rolle.System_Benutzer_Admin) { }
        }

        // MDI-Fenster kommen als Kind ins Hauptfenster (Öffne, wie es jeder Menüeintrag aufruft), andere Fenster (? > ecoDMS-Farbcodes) als Dialog
        [Fact]
        public void MdiFensterImHauptfensterAndereAlsDialog()
        {
            m.Anmelden();
            bool dialog = false;
            // schließt jeden modalen Dialog (wäre das MDI-Fenster einer, fehlte es danach im Hauptfenster)
            var zu = new Timer { Interval = 1000 };
            zu.Tick += (s, e) => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) { dialog |= f is Forms.Basis.Dms.ecoDMS.EcoDmsInfoDialog; f.Close(); } };
            try
            {
                using (Hauptfenster fenster = MainHelper.ÖffneHauptfenster())
                {
                    fenster.Show();
                    zu.Start();
                    Eintrag(Eintrag(fenster.Menu, "?"), "ecoDMS-Farbcodes").PerformClick();
                    Assert.True(dialog);

                    typeof(Hauptfenster).GetMethod("Öffne", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fenster, new object[] { typeof(MdiFenster) });
                    var kind = Assert.Single(fenster.MdiChildren.OfType<MdiFenster>());
                    Assert.True(kind.Visible);
                    Assert.False(kind.Modal);
                    fenster.Close();
                }
            }
            finally
            {
                zu.Dispose();
                MainHelper.Abmelden();
            }
        }

        // Verwaltung > Einstellungen exportieren schreibt die Datei (zeigte der Eintrag das leere Fenster als Dialog, schlösse es
        // der Zeitgeber, und die Prüfung schlüge fehl)
        [Fact]
        public void EinstellungenExportierenSchreibtDieRegistrierungsdatei()
        {
            m.Anmelden();
            var vorher = Daten.VerweisManager.Instanz;
            var meldungen = new Meldungen();
            Daten.VerweisManager.Instanz = meldungen;
            string datei = Path.Combine(Application.StartupPath, "Zephirregistry.reg");
            File.Delete(datei);
            try
            {
                var zu = new Timer { Interval = 3000 };
                zu.Tick += (s, e) => { zu.Stop(); foreach (var f in Application.OpenForms.OfType<RegistryHelperDialog>().ToList()) f.Close(); };
                zu.Start();
                using (zu)
                using (Hauptfenster fenster = MainHelper.ÖffneHauptfenster())
                {
                    fenster.Show();
                    Eintrag(Eintrag(fenster.Menu, "Verwaltung"), "Einstellungen exportieren").PerformClick();
                    fenster.Close();
                }
                var zeilen = File.ReadAllLines(datei);
                Assert.Equal("Windows Registry Editor Version 5.00", zeilen[0]);
                Assert.Contains(@"[HKEY_CURRENT_USER\SOFTWARE\Valnefen\ZEPHIR\Mandant]", zeilen);
                Assert.Contains("Export erfolgreich beendet", meldungen.Texte);
            }
            finally
            {
                Daten.VerweisManager.Instanz = vorher;
                File.Delete(datei);
                MainHelper.Abmelden();
            }
        }

        // Menürechte der Benutzerverwaltung: ein neuer Benutzer (kein admin/boss) ohne gespeicherte Menürechte sieht jeden Eintrag
        // (was er öffnen darf, prüfen die Rollen beim Öffnen); der Reiter Menüs baut die Liste aus dem Menü des Hauptfensters,
        // Stammdaten\Banken angehakt, Speichern schreibt den Benutzer und seine Menürechte (auf die mitgelieferte Menüliste 1):
        // danach sieht er nur diesen Eintrag
        [Fact]
        public void MenuerechteDerBenutzerverwaltungGeltenBeiDerAnmeldung()
        {
            // das Hauptfenster des angemeldeten Benutzers, wie nach der Anmeldung geöffnet und wieder geschlossen
            void Hauptfenster(System.Action<Hauptfenster> Prüfung)
            {
                using (Hauptfenster fenster = MainHelper.ÖffneHauptfenster())
                {
                    fenster.Show();
                    try { Prüfung(fenster); }
                    finally { fenster.Close(); }
                }
            }
            void Tester() => new User(new DatabaseLibrary.LogonData(DatabaseLibrary.DB_INTERFACE.MySql, "127.0.0.1", m.Name, 3306, "tester", "geheim1"));

            m.Anmelden();
            var neu = new User();
            typeof(User).GetField("blobRollenRechte", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(neu, Rolle.RollenToBlob(new Dictionary<Rolle, RolleAccess>()));
            Assert.True(neu.Set_User_Password("tester", "geheim1"));
            Assert.True(neu.Save());
            try
            {
                MainHelper.Abmelden();
                Tester();
                Hauptfenster(f =>
                {
                    Assert.True(Eintrag(Eintrag(f.Menu, "Stammdaten"), "Währungen").Visible);
                    Assert.True(Eintrag(Eintrag(f.Menu, "Verwaltung"), "Benutzerverwaltung").Visible);
                });
                MainHelper.Abmelden();

                m.Anmelden();
                Hauptfenster(f =>
                {
                    var selUser = new User(neu.ID, true);                        // UserLaden
                    var menüs = new MenuVerwaltung(selUser);
                    Assert.Null(menüs.MenüListe);                                // Reiter Menüs
                    menüs.InitMenuList(f.Menu.MenuItems, false);
                    var ba = (System.Collections.BitArray)typeof(MenuVerwaltung).GetField("ba", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menüs);
                    ba[menüs.MenüListe.IndexOf("Stammdaten")] = true;           // Haken (treeView1_AfterCheck: Tag des Knotens = Index)
                    ba[menüs.MenüListe.IndexOf("Stammdaten\\Banken")] = true;
                    Assert.True(selUser.Save());                                 // Speichern
                    menüs.Save(selUser);
                });
                MainHelper.Abmelden();

                Tester();
                Hauptfenster(f =>
                {
                    Assert.True(Eintrag(Eintrag(f.Menu, "Stammdaten"), "Banken").Visible);
                    Assert.False(Eintrag(Eintrag(f.Menu, "Stammdaten"), "Währungen").Visible);
                    Assert.False(Eintrag(f.Menu, "Verwaltung").Visible);
                });
            }
            finally
            {
                MainHelper.Abmelden();
            }
        }
    }
}
