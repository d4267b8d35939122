using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CallaTia;
using Forms._Main;
using Tests.Fenvito;
using Tests.Steuerelemente;
using WindowsControlLibrary;
using Xunit;

namespace Tests.Fenster
{
    // Lizenzverwaltung (LizenzManagement) hinter der Anmeldung: der Dongle-Stellvertreter verweigert die Lizenz des
    // Fensters, die Lizenzanforderung (C2V) und das Programmieren einer Lizenzdatei
    public class LizenzFensterTests : IClassFixture<XvfbAnzeige>, IClassFixture<MandantFixture>
    {
        private readonly MandantFixture m;

        public LizenzFensterTests(XvfbAnzeige x, MandantFixture f) => m = f;

        // merkt die Meldungen, statt sie anzuzeigen
        private class Meldungen : Logik.LogVerweisManager
        {
            public readonly List<string> Texte = new List<string>();
            public Meldungen() : base(Tools.ZephirPaket.Avenue) { }
            protected override Daten.MessageOption SendeNachricht(Daten.ZephirMessage Nachricht, Daten.MessageOutput Ausgabe)
            {
                Texte.Add(Nachricht.AnzeigeÜberschrift + ": " + Nachricht.AnzeigeNachricht);
                return Daten.MessageOption.None;
            }
        }

        private static MenuItem Eintrag(Menu Menü, string Text) => Menü.MenuItems.Cast<MenuItem>().Single(i => i.Text == Text);

        [Fact]
        public void LizenzverwaltungZeigtDieAblehnungDesDongles()
        {
            if (System.Environment.GetEnvironmentVariable("SystemRoot") == null)
                System.Environment.SetEnvironmentVariable("SystemRoot", @"C:\Windows");
            m.Anmelden();
            var vorher = Daten.VerweisManager.Instanz;
            var meldungen = new Meldungen();
            Daten.VerweisManager.Instanz = meldungen;
            string datei = Path.GetTempFileName();
            try
            {
                // Menü Verwaltung > Lizenzen: das Fenster nimmt die Lizenz der Anmeldung und öffnet ohne Lizenz nicht
                // (öffnete es doch als Dialog, schlösse es der Zeitgeber, und die Prüfung schlüge fehl)
                bool geöffnet = false;
                var zu = new Timer { Interval = 3000 };
                zu.Tick += (s, e) => { zu.Stop(); foreach (var f in Application.OpenForms.OfType<LizenzManagement>().ToList()) { geöffnet = true; f.Close(); } };
                zu.Start();
                using (Hauptfenster fenster = MainHelper.ÖffneHauptfenster())
                {
                    fenster.Show();
                    Eintrag(Eintrag(fenster.Menu, "Verwaltung"), "Lizenzen").PerformClick();
                    fenster.Close();
                }
                zu.Dispose();
                Assert.False(geöffnet);
                Assert.Contains(meldungen.Texte, t => t.StartsWith("Fehlende Lizenz: Sie haben keine Lizenz für das ") && t.Contains(" erworben."));

                // die Lizenzanforderung (C2V) und das Programmieren einer Lizenzdatei verweigert der Dongle
                Assert.Null(Lizenzen.Get_C2V(null));
                Assert.Equal("ZP-1-NF", Lizenzen.Get_LastError());
                File.WriteAllText(datei, "<fenvito_avenue_license><counter>7</counter></fenvito_avenue_license>");
                Assert.False(Lizenzen.ProgramLicenseFile(null, datei));
                Assert.Equal("ZP-1-NF", Lizenzen.Get_LastError());
            }
            finally
            {
                Daten.VerweisManager.Instanz = vorher;
                File.Delete(datei);
                MainHelper.Abmelden();
            }
        }
    }
}
