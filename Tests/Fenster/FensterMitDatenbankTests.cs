using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Daten;
using Tests.Fenvito;
using Tests.Steuerelemente;
using Xunit;

namespace Tests.Fenster
{
    // Fenster des Fenster-Rahmens hinter der Anmeldung, je eines mit seiner Arbeit auf MariaDB
    public class FensterMitDatenbankTests : IClassFixture<XvfbAnzeige>, IClassFixture<MandantFixture>
    {
        private readonly MandantFixture m;

        public FensterMitDatenbankTests(XvfbAnzeige x, MandantFixture f) => m = f;

        private static T Feld<T>(object f, string name) =>
            (T)f.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(f);

        private static void Aufruf(object f, string name) =>
            f.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty });

        private string Sql(string sql) => MandantFixture.Mysql($"USE `{m.Name}`; {sql}").Trim();

        // Antwortet auf modale Dialoge wie ein Anwender: jeder Takt gibt das oberste offene Fenster an die Antwort, die es
        // (nachgestellt, damit der Takt zurückkehrt) bedient und true liefert, wenn sie fertig ist
        private static Timer Anwender(Func<Form, bool> Antwort)
        {
            var t = new Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                var f = Application.OpenForms.Cast<Form>().LastOrDefault(o => o.Visible);
                if (f != null && f.IsHandleCreated)
                    f.BeginInvoke((Action)(() => { if (Antwort(f)) t.Stop(); }));
            };
            t.Start();
            return t;
        }

        // Anschriftseingabe: Straße, Ort, PLZ und Land aus den Feldern des Steuerelements kommen in den Datensatz und mit ihm in
        // die Anschriftentabelle
        [Fact]
        public void AnschriftfeldSchreibtDieEingabeInDieAnschrift()
        {
            Sql("INSERT INTO land (LandID, aLandname, aISO3166_A3) VALUES (77, 'Testland', 'TST');");
            m.Anmelden();
            using (var träger = new Form())
            using (var feld = new WindowsControlLibrary.AnschriftControls.AnschriftControl())
            {
                träger.Controls.Add(feld);
                träger.Show();
                var anschrift = new WindowsControlLibrary.AnschriftControls.Anschrift(false);
                feld.Anschrift = anschrift;
                feld.tbStraße.Text = "Hauptstraße 5";
                feld.tbOrt.Text = "Köln";
                feld.tbPLZ.Text = "50667";
                feld.cobLand.SelectedID = 77;
                Assert.True(feld.ValidateAndAcceptChanges());
                anschrift.Save();
                Assert.Equal("Hauptstraße 5\tKöln\t50667\t77", Sql($"SELECT aStrasse, aOrt, aPLZ, LandID FROM anschrift WHERE AnschriftID={anschrift.ID};"));
            }
        }

        // Dokumentenpfade (Fenster mit Lizenzprüfung, ohne Lizenztyp): ohne Lizenz öffnet das Fenster nicht; der Stammordner und
        // ein Bereichsordner, wie das Fenster sie mit OK übergibt (DocPfad), stehen in der Pfadtabelle
        [Fact]
        public void DokumentenpfadeWerdenGespeichert()
        {
            var u = m.Anmelden();
            Assert.Throws<CallaTia.LicenseException>(() => new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DokPfadFormular(u));
            var dp = new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DocPfad(u);
            typeof(WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DocPfad).GetProperty("Allgemein").SetValue(dp, "/srv/dok/");   // SetzePfad des Fensters
            typeof(WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DocPfad).GetProperty("Kunde").SetValue(dp, "/srv/dok/Kunden/");
            dp.Save();
            Assert.Equal("/srv/dok/\t/srv/dok/Kunden/", Sql("SELECT Allgemein, Kunden FROM dokumentenpfade;"));
        }

        // Strukturbaum: ein neuer Stamm über das Kontextmenü entsteht als Kind der Wurzel des Typs (verschachtelte Menge) und
        // steht nach dem Neuladen im Baum
        [Fact]
        public void StrukturbaumLegtNeuenStammUnterDerWurzelAn()
        {
            var u = m.Anmelden();
            using (var träger = new Form())
            using (var baum = new WindowsControlLibrary.Strukturen.StrukturTreeView { User = u })
            {
                träger.Controls.Add(baum);
                träger.Show();
                var typ = WindowsControlLibrary.Strukturen.StrukturTyp.Material;
                baum.Init(typ);
                baum.ContextMenu.MenuItems[0].PerformClick();          // "Neuer Stamm"
                baum.Init(typ);
                TreeNode knoten = Assert.Single(baum.Nodes.Cast<TreeNode>());
                Assert.Equal("1990\t2\t3\t1990\t1\t4", Sql($"SELECT s.root, s.lft, s.rgt, w.StrukturTypID, w.lft, w.rgt FROM strukturtyp s JOIN strukturtyp w " +
                    $"ON w.StrukturTypID=s.root WHERE s.StrukturTypID={(int)knoten.Tag};"));
            }
        }

        // Benachrichtigung: eine Meldung in der Schlange des Hauptfensters erscheint als Popup mit Überschrift und Text
        [Fact]
        public void MeldungErscheintAlsBenachrichtigung()
        {
            m.Anmelden();
            var schlange = new WindowsControlLibrary.Notifications.MeldungPopupSchlange();
            using (var haupt = new Form())
            {
                haupt.Show();
                Forms.MainWindowHelper.MainWindow = haupt;
                Forms.MainWindowHelper.NotificationPopupQueue = schlange;
                try
                {
                    schlange.StarteSchlange(WindowsControlLibrary.Notifications.MeldungsPosition.BottomRight);
                    var form = new WindowsControlLibrary.Notifications.MessagePopupForm(new ZephirMessage("Lieferung eingetroffen", "Wareneingang"));
                    schlange.FügeHinuzMeldung(new WindowsControlLibrary.Notifications.MeldungPopup(form, 8000));
                    for (int i = 0; i < 50 && !form.Visible; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(100); }
                    Assert.True(form.Visible);
                    Assert.Equal("Wareneingang", Feld<Label>(form, "laTitle").Text);
                    Assert.Equal("Lieferung eingetroffen", Feld<Label>(form, "laText").Text);
                }
                finally
                {
                    schlange.StoppeSchlange();
                    Forms.MainWindowHelper.NotificationPopupQueue = null;
                    Forms.MainWindowHelper.MainWindow = null;
                }
            }
        }

        // Meldungen des VerweisManagers der Fenster: die Rückfrage als MessageBox liefert die Wahl des Anwenders, die
        // Protokollausgabe zeigt den Text im Protokollfenster
        [Fact]
        public void VerweisManagerFragtUndZeigtDasProtokoll()
        {
            m.Anmelden();
            var vorher = VerweisManager.Instanz;
            VerweisManager.Instanz = new Forms.VerweisManager(Tools.ZephirPaket.Avenue);
            string protokoll = null;
            try
            {
                using (Anwender(f => { f.DialogResult = DialogResult.Yes; return true; }))
                    Assert.Equal(DialogResult.Yes, VerweisManager.SendeNachricht_OBSOLETE("Wirklich löschen?", "Frage", MessageBoxButtons.YesNo));
                using (Anwender(f =>
                {
                    if (!(f is WindowsControlLibrary.Misc.ProtokollDialog)) return false;
                    protokoll = Feld<TextBox>(f, "textbox").Text;
                    f.Close();
                    return true;
                }))
                    VerweisManager.SendeNachricht("Zeile 1\nZeile 2", "Import", Output: MessageOutput.Protokoll);
                Assert.Equal("Zeile 1" + Environment.NewLine + "Zeile 2", protokoll);
            }
            finally
            {
                VerweisManager.Instanz = vorher;
            }
        }

        // Dialog "Neuer Mandant" des VerweisManagers (Mandantenwahl): aus der Vorlage wird eine Kopie vorgeschlagen; mit OK und
        // Kennwort kommt der neue Verbindungseintrag zurück
        [Fact]
        public void NeuerMandantDialogLiefertDenEintragAusDerVorlage()
        {
            m.Anmelden();
            var vorher = VerweisManager.Instanz;
            VerweisManager.Instanz = new Forms.VerweisManager(Tools.ZephirPaket.Avenue);
            try
            {
                var vorlage = new SyneLin.MandantenEintrag("127.0.0.1", 3306, DatabaseLibrary.DB_INTERFACE.MySql, "firma", "Firma", null, null, false, "");
                SyneLin.MandantenEintrag neu;
                string kennwort;
                using (Anwender(f =>
                {
                    if (!(f is SyneLin.NeuerMandantDialog d)) return false;
                    d.tbZephirPassword.Text = "geheim";
                    Feld<Button>(d, "buOK").PerformClick();
                    return true;
                }))
                    Assert.True(Daten.VerweisManager.Instanz.ShowNeuerMandantDialog("Neuer Mandant", vorlage, out neu, out kennwort, false));
                Assert.Equal("geheim", kennwort);
                Assert.Equal(("firma_kopie", "Firma (Kopie)", "127.0.0.1", 3306u), (neu.Datenbank, neu.Bezeichnung, neu.Host, neu.Port));
            }
            finally
            {
                VerweisManager.Instanz = vorher;
            }
        }

        // Fehlerbericht: eine Ausnahme öffnet den Fehlerdialog; "Senden" mit Beschreibung schickt den Bericht als Mail über den
        // SMTP-Server des Mandanten (SMTP-Ersatz)
        [Fact]
        public void FehlerberichtGehtAlsMailAnDenSupport()
        {
            var u = m.Anmelden();
            var vorher = VerweisManager.Instanz;
            var client = WindowsControlLibrary.Benutzerverwaltung.User.ExternerEMailClient;
            VerweisManager.Instanz = new Forms.VerweisManager(Tools.ZephirPaket.Avenue);
            using (var senke = new SmtpErsatz.SmtpSenke())
                try
                {
                    WindowsControlLibrary.Mandanten.Mandant.Current.SMTP_Server = "127.0.0.1";
                    WindowsControlLibrary.Mandanten.Mandant.Current.SMTP_Port = senke.Port;
                    WindowsControlLibrary.Benutzerverwaltung.User.ExternerEMailClient = WindowsControlLibrary.Benutzerverwaltung.EmailClients.SMTP;
                    bool gesendet = false;
                    using (Anwender(f =>
                    {
                        if (f is WindowsControlLibrary.BugReporterDialoge.BugDialog && !gesendet) { gesendet = true; Aufruf(f, "buSenden_Click"); }
                        else if (f is WindowsControlLibrary.BugReporterDialoge.SendBugDialog)
                        {
                            Feld<TextBox>(f, "tbZusatzInfo").Text = "Beim Speichern des Kunden";
                            Feld<Button>(f, "buOK").PerformClick();
                            return true;
                        }
                        return false;
                    }))
                        VerweisManager.SendeAusnahme(new InvalidOperationException("Datensatz gesperrt"));
                    var mail = Assert.Single(senke.Mails);
                    Assert.Contains("Datensatz gesperrt", mail.Kopf("Subject"));
                    string rumpf = mail.Text.Substring(mail.Text.IndexOf("base64") + 6);   // Text des Berichts (base64)
                    rumpf = rumpf.Substring(0, rumpf.IndexOf("--"));
                    Assert.Contains("Beim Speichern des Kunden", System.Text.Encoding.UTF8.GetString(
                        Convert.FromBase64String(string.Concat(rumpf.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))));
                }
                finally
                {
                    VerweisManager.Instanz = vorher;
                    WindowsControlLibrary.Benutzerverwaltung.User.ExternerEMailClient = client;
                }
        }

        // Update-Server-Ersatz (stubs/UpdateServer) mit den Dateien im Ordner der Dokumentation, in der Registry eingetragen
        private static void MitUpdateServer(Tools.ZephirDokumentation Art, string[] Dateien, Action Aktion)
        {
            string server = Path.Combine(Path.GetTempPath(), "doku_" + Guid.NewGuid().ToString("N"));
            string ordner = Path.Combine(server, Tools.ZephirPaket.Dokumentation.PaketKey, Art.UpdFolder);
            Directory.CreateDirectory(ordner);
            foreach (var datei in Dateien)
                File.WriteAllText(Path.Combine(ordner, datei), datei);
            string wurzel = Path.GetDirectoryName(typeof(FensterMitDatenbankTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(wurzel, "stubs", "UpdateServer"))) wurzel = Path.GetDirectoryName(wurzel);
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var proz = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("python3",
                $"\"{Path.Combine(wurzel, "stubs", "UpdateServer", "update_server.py")}\" \"{server}\" {port}") { UseShellExecute = false });
            const string Schlüssel = @"SOFTWARE\Valnefen\DB_Update";
            object alt;
            using (var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Schlüssel)) alt = k.GetValue("UpdateServer");
            var vorher = VerweisManager.Instanz;
            try
            {
                using (var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Schlüssel)) k.SetValue("UpdateServer", $"http://127.0.0.1:{port}/");
                for (int i = 0; i < 50; i++)   // bis der Server lauscht
                    try { using (new System.Net.Sockets.TcpClient("127.0.0.1", port)) break; }
                    catch (System.Net.Sockets.SocketException) { System.Threading.Thread.Sleep(100); }
                VerweisManager.Instanz = new Forms.VerweisManager(Tools.ZephirPaket.Avenue);
                Aktion();
            }
            finally
            {
                VerweisManager.Instanz = vorher;
                proz.Kill();
                using (var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Schlüssel))
                    if (alt == null) k.DeleteValue("UpdateServer", false); else k.SetValue("UpdateServer", alt);
                Directory.Delete(server, true);
            }
        }

        // Neuigkeiten (wie nach einem Update): das Fenster des VerweisManagers lädt die News-PDFs vom Update-Server-Ersatz und
        // zeigt je Version einen Knopf, die laufende Hauptversion hervorgehoben; OK bestätigt
        [Fact]
        public void NeuigkeitenfensterZeigtJeVersionEinPdf()
        {
            m.Anmelden();
            MitUpdateServer(Tools.ZephirDokumentation.News, new[] { "News-Avenue_GER_1.0.pdf", "News-Avenue_GER_2.0.pdf", "News-Avenue_FRE_2.0.pdf" }, () =>
            {
                Button[] knöpfe = null;
                using (Anwender(f =>
                {
                    if (!(f is Mainproject.NewsDialog)) return false;
                    knöpfe = Feld<FlowLayoutPanel>(f, "flpAddButtons").Controls.Cast<Button>().ToArray();
                    f.DialogResult = DialogResult.OK;
                    return true;
                }))
                    Assert.True(Logik.VerweisManager.Instanz.ShowNewsDialog(new Version(2, 0), true, false));
                Assert.Equal(new[] { "1.0.0", "2.0.0" }, knöpfe.Select(b => b.Text));
                Assert.NotEqual(knöpfe[0].BackColor, knöpfe[1].BackColor);
                Assert.Contains("_GER_", ((SyneLin.DokumentationManager.Dokument)knöpfe[1].Tag).UpdElement.ElementName);
            });
        }

        // Hilfe (F1): das Handbuch wird vom Update-Server-Ersatz geladen und im Hilfefenster an der Sprungmarke des Fensters
        // angezeigt (gekürzt auf 40 Zeichen)
        [Fact]
        public void HilfeZeigtDasGeladeneHandbuchAnDerSprungmarke()
        {
            m.Anmelden();
            MitUpdateServer(Tools.ZephirDokumentation.Avenue, new[] { "Handbuch-Avenue_GER_1.0.pdf", "Handbuch-Avenue_GER_2.0.pdf" }, () =>
            {
                string marke = "KundenformularSuche".PadRight(45, 'x');
                // das Handbuch merkt sich der Prozess eine Stunde lang; ein früherer Test kann es geladen haben
                typeof(WindowsControlLibrary.Base.Helper.HilfeToolkit).GetField("dokumentPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                WindowsControlLibrary.Base.Helper.HilfeToolkit.OpenAvenueHandbuch(false, marke);
                var hilfe = Application.OpenForms.OfType<WindowsControlLibrary.Base.Helper.HilfeFormular>().Single();
                try
                {
                    Assert.True(hilfe.Visible);
                    // welches der beiden: das der Hauptversion des Programms, sonst das neueste (DokumentationManager.LadeAktuellesDokument)
                    Assert.StartsWith("Handbuch-Avenue_GER_", File.ReadAllText(hilfe.DokumentPfad));
                    Assert.Equal(marke.Substring(0, 40), hilfe.Sprungmarke);
                }
                finally
                {
                    hilfe.Close();
                    File.Delete(hilfe.DokumentPfad);
                }
            });
        }

        // Finanzämter (Fenster mit Lizenz FibuBasis, verweigert ohne Lizenz): ein Finanzamt, wie das Fenster es anlegt und
        // speichert (Finanzamt), steht im Land des Mandanten und wird vom Suchpanel des Fensters über den Namen gefunden
        [Fact]
        public void FinanzamtWirdGespeichertUndImSuchpanelGefunden()
        {
            m.Anmelden();
            Assert.Throws<CallaTia.LicenseException>(() => new WindowsControlLibrary.FinanzamtControls.FinanzamtFormular());
            var fa = new WindowsControlLibrary.FinanzamtControls.Finanzamt { Bufa_nr = "5214", Bezeichnung = "Köln-Altstadt", Ort = "Köln" };
            fa.Save();
            fa.LeaveEditmode();
            using (var träger = new Form())
            using (var panel = new WindowsControlLibrary.FinanzamtControls.FinanzamtSuchPanel())
            {
                träger.Controls.Add(panel);
                träger.Show();
                Feld<TextBox>(panel, "tbSuchbegriff").Text = "Altstadt";
                panel.SucheBeginnen();
                var treffer = Assert.Single(panel.FinanzamtListview.VirtuelleItems);
                Assert.Equal(fa.ID, treffer.DatensatzID);
            }
            Assert.Equal("5214\tKöln-Altstadt\tKöln", Sql($"SELECT BUFA_Nr, Finanzamtsname, Ort FROM finanzaemter WHERE FinanzamtID={fa.ID};"));
        }

        // Benutzer- und Gruppenauswahl der Benutzerverwaltung: der Auswahldialog findet den Benutzer über den Namensanfang und
        // liefert ihn beim Markieren; das Gruppen-Suchpanel findet die Gruppe über ihre Beschreibung
        [Fact]
        public void BenutzerUndGruppeWerdenUeberDieAuswahlGefunden()
        {
            var u = m.Anmelden();
            Sql($"UPDATE user SET aName='Musterfrau', aVName='Erika', aUsernummer='U7' WHERE UserID={u.ID}; " +
                "INSERT INTO benutzergruppen (aName, aBeschreibung) VALUES ('Vertrieb', 'Innendienst Nord'), ('Lager', 'Versand');");
            using (var dlg = new WindowsControlLibrary.Benutzerverwaltung.BenutzerauswahlDialog(null))
            {
                dlg.Show();
                Feld<TextBox>(dlg, "tbSuche").Text = "Muster";
                Aufruf(dlg, "buAktualisieren_Click");
                var lv = Feld<ListView>(dlg, "lvBenutzer");
                Assert.Equal("Erika", Assert.Single(lv.Items.Cast<ListViewItem>()).SubItems[Feld<ColumnHeader>(dlg, "chVorname").Index].Text);
                lv.Items[0].Selected = true;
                Assert.Equal(u.ID, dlg.AusgewählterUser.ID);
            }
            using (var träger = new Form())
            using (var panel = new WindowsControlLibrary.Benutzerverwaltung.GruppenSuchPanel { User = u })   // wie InitForm des Fensters
            {
                träger.Controls.Add(panel);
                träger.Show();
                panel.tbSuche.Text = "Innen";
                panel.SucheBeginnen();
                Assert.Equal("Vertrieb", Assert.Single(panel.lvGruppen.Items.Cast<ListViewItem>()).SubItems[panel.chName.Index].Text);
                panel.tbSuche.Text = "Innen\\'";   // Rückstrich und Apostroph sind Text der Suche
                panel.SucheBeginnen();
                Assert.Empty(panel.lvGruppen.Items);
            }
        }

        // Bereinigen des Änderungsverlaufs (aus der Änderungsübersicht): OK löscht die Einträge des Moduls vor dem vorgeschlagenen
        // Datum (ein Jahr zurück); jüngere und die anderer Module bleiben
        [Fact]
        public void VerlaufBereinigenLoeschtAlteEintraegeDesModuls()
        {
            m.Anmelden();
            Sql("DELETE FROM history; INSERT INTO history (dateZeit, aFeld, eHistoryModul, DatensatzID) VALUES " +
                "(NOW() - INTERVAL 3 YEAR, 'alt', 4, 1), (NOW(), 'neu', 4, 1), (NOW() - INTERVAL 3 YEAR, 'anderes Modul', 1, 1);");
            using (var dlg = new WindowsControlLibrary.Änderungsverfolgung.HistoryBereinigenDialog(WindowsControlLibrary.Änderungsverfolgung.HistoryModul.Währung))
            {
                dlg.Show();
                dlg.DialogResult = DialogResult.OK;
                dlg.Close();
            }
            Assert.Equal("anderes Modul\nneu", Sql("SELECT aFeld FROM history ORDER BY aFeld;"));
        }

        // Zusatzkürzel einer Einheit: der Dialog speichert ein freies Kürzel zur Einheit; ein Kürzel, das schon Zeichen einer
        // Einheit ist, weist er ab
        [Fact]
        public void ZusatzkuerzelWirdZurEinheitGespeichert()
        {
            m.Anmelden();
            WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
            var einheit = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.StückEinheit;
            foreach (var kürzel in new[] { "St.", "stk" })
                using (var dlg = new Forms.Einheiten.EinheitenZusatzKürzelDlg(null, einheit))
                {
                    dlg.Show();
                    dlg.ztbEinheitenzeichen.Text = kürzel;
                    Aufruf(dlg, "buOK_Click");
                }
            Assert.Equal("32", Sql("SELECT EinheitID FROM ppseinheitzusatzeichen WHERE aEinheitenzeichen LIKE '%St.%';"));
            Assert.Equal("1", Sql("SELECT COUNT(*) FROM ppseinheitzusatzeichen;"));
        }

        // Rechtematrix der Benutzerverwaltung: eine Rolle aus den verfügbaren übernommen und "Lesen erlaubt" angehakt; die Rechte
        // des Steuerelements, wie das Fenster sie beim Speichern als Blob an den Benutzer gibt, kommen mit ihm wieder
        [Fact]
        public void RechtematrixGibtDieRolleMitLeserechtAnDenBenutzer()
        {
            m.Anmelden();
            var rolle = WindowsControlLibrary.Benutzerverwaltung.Rolle.FiBu_Admin;
            var neu = new WindowsControlLibrary.Benutzerverwaltung.User();
            using (var träger = new Form())
            using (var matrix = new WindowsControlLibrary.Benutzerverwaltung.RollenRechteControl())
            {
                träger.Controls.Add(matrix);
                träger.Show();
                matrix.Editiermodus = true;
                matrix.GetType().GetMethod("MaskenLaden", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(matrix, null);
                Feld<ListView>(matrix, "zlvRollen2").Items.Cast<ListViewItem>().Single(i => i.Tag == rolle).Selected = true;
                Aufruf(matrix, "zbPlusRolle_Click");
                var lesen = Feld<CheckBox>(matrix, "cbRoleRead_A");
                lesen.Checked = true;
                matrix.GetType().GetMethod("cbRole_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(matrix, new object[] { lesen, EventArgs.Empty });
                var rechte = Feld<System.Collections.Generic.Dictionary<WindowsControlLibrary.Benutzerverwaltung.Rolle, WindowsControlLibrary.Benutzerverwaltung.RolleAccess>>(matrix, "dictRollenRechte");
                typeof(WindowsControlLibrary.Benutzerverwaltung.User).GetField("blobRollenRechte", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(neu, WindowsControlLibrary.Benutzerverwaltung.Rolle.RollenToBlob(rechte));
            }
            Assert.True(neu.Set_User_Password("tester", "geheim1"));
            Assert.True(neu.Save());
            var geladen = new WindowsControlLibrary.Benutzerverwaltung.User(neu.ID, true);   // wie das Fenster einen Benutzer lädt
            geladen.GetType().GetMethod("Read_User_Gruppen", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(geladen, null);
            var geladeneRechte = (System.Collections.IDictionary)Feld<object>(geladen, "dictRollenRechteUser");
            Assert.Equal(WindowsControlLibrary.Benutzerverwaltung.RolleAccess.Read, geladeneRechte[rolle]);
            neu.Delete();
        }

        // Mandanteneinrichtung (Lizenztyp Mandant): ohne Lizenz öffnet das Fenster nicht; was sein Speichern dem Mandanten
        // übergibt (USt-IdNr., Finanzamt aus dem Picker samt Bundesfinanzamtsnummer), steht nach Mandant.Save in der Mandantenzeile
        [Fact]
        public void MandanteneinrichtungSpeichertFinanzamtUndUStId()
        {
            var u = m.Anmelden();
            Assert.Throws<CallaTia.LicenseException>(() => new WindowsControlLibrary.Mandanten.MandantEinrichtungFormular(u, true));
            var fa = new WindowsControlLibrary.FinanzamtControls.Finanzamt { Bufa_nr = "2201", Bezeichnung = "Bonn-Innenstadt" };
            fa.Save();
            fa.LeaveEditmode();
            var mandant = WindowsControlLibrary.Mandanten.Mandant.Current;
            mandant.UST_ID = "DE123456789";
            mandant.Finanzamt_ID = fa.ID;
            mandant.Save();
            Assert.Equal($"DE123456789\t{fa.ID}\t2201", Sql("SELECT aUmstID, FinanzamtID, BUFA_Nr FROM mandant;"));
        }

        // Benutzersuche: die Vorauswahl über die Benutzernummer findet und markiert den Benutzer, auch wenn als Suchart gerade
        // der Vorname eingestellt ist
        [Fact]
        public void BenutzersucheWaehltDenBenutzerUeberSeineNummerVor()
        {
            var u = m.Anmelden();
            int id = int.Parse(Sql("INSERT INTO user (aUserName, aUsernummer, aName, aVName) VALUES ('vogel', 'V42', 'Vogel', 'Vera'); SELECT LAST_INSERT_ID();"));
            try
            {
                using (var träger = new Form())
                using (var panel = new WindowsControlLibrary.Benutzerverwaltung.UserSuchPanel { User = u })
                {
                    träger.Controls.Add(panel);
                    träger.Show();
                    panel.cobSuchArt.SelectedIndex = 2;   // Vorname
                    panel.VorauswahlSetzen("V42", id);
                    Assert.Equal(id, Assert.Single(panel.lvBenutzer.SelectedItems.Cast<ListViewItem>()).Tag);
                }
            }
            finally
            {
                Sql($"DELETE FROM user WHERE UserID={id};");
            }
        }

        // Rechtematrix: eine Rolle mit Leserecht entfernt und wieder übernommen zeigt keine Rechte mehr an, wie sie auch
        // keine mehr hält
        [Fact]
        public void RechtematrixZeigtNachEntfernenUndWiederuebernehmenKeineAltenRechte()
        {
            m.Anmelden();
            var rolle = WindowsControlLibrary.Benutzerverwaltung.Rolle.FiBu_Admin;
            using (var träger = new WindowsControlLibrary.Base.MdiToolbarForm(CallaTia.Basis.LizenzTyp._Undefiniert, WindowsControlLibrary.Benutzerverwaltung.Rolle.System_Benutzer_Admin))
            using (var matrix = new WindowsControlLibrary.Benutzerverwaltung.RollenRechteControl())
            {
                träger.Controls.Add(matrix);   // wie im Benutzerfenster (die Auswahl der Rollenliste fragt das Fenster)
                träger.Show();
                matrix.Editiermodus = true;
                matrix.GetType().GetMethod("MaskenLaden", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(matrix, null);
                var zugeordnet = Feld<ListView>(matrix, "zlvRollen1");
                var verfügbar = Feld<ListView>(matrix, "zlvRollen2");
                var eintrag = verfügbar.Items.Cast<ListViewItem>().Single(i => i.Tag == rolle);
                eintrag.Selected = true;
                Aufruf(matrix, "zbPlusRolle_Click");
                var lesen = Feld<CheckBox>(matrix, "cbRoleRead_A");
                lesen.Checked = true;
                matrix.GetType().GetMethod("cbRole_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(matrix, new object[] { lesen, EventArgs.Empty });
                Assert.Equal(WindowsControlLibrary.Benutzerverwaltung.RolleHelper.Format(WindowsControlLibrary.Benutzerverwaltung.RolleAccess.Read), eintrag.SubItems[1].Text);
                Aufruf(matrix, "zbMinusRolle_Click");
                Assert.Same(verfügbar, eintrag.ListView);
                Aufruf(matrix, "zbPlusRolle_Click");
                Assert.Same(zugeordnet, eintrag.ListView);
                Assert.Equal(".  .  .  .", eintrag.SubItems[1].Text);
            }
        }

        // Virtuelle Baumliste: Init zeigt die Zeilen, die ihre Abfrage liest
        [Fact]
        public void VirtuelleBaumlisteZeigtDieGelesenenZeilen()
        {
            m.Anmelden();
            using (var lv = new WindowsControlLibrary.SpecialControls.TreeListView.VirtualTreeListView())
            {
                lv.Init(DatabaseLibrary.DbConnection.Current, "SELECT seq FROM seq_1_to_200", "", 100);
                Assert.Equal(50, lv.Items.Count);
            }
        }

        // Auswahlliste mit Filterspalte und Filterwert: geladen werden nur die Zeilen mit diesem Wert
        [Fact]
        public void AuswahllisteLaedtNurDieZeilenDesFilterwerts()
        {
            Sql("INSERT INTO bundesland (LandID, aBundname) VALUES (9001, 'Filterland Nord'), (9001, 'Filterland Süd'), (9002, 'Anderland');");
            m.Anmelden();
            using (var cb = new WindowsControlLibrary.BaseControls.ZephirComboBox())
            {
                cb.Laden("aBundname", "BundID", "bundesland", "", "LandID", "9001");
                Assert.Equal(new[] { "Filterland Nord", "Filterland Süd" }, cb.Items.Cast<object>().Select(o => o.ToString()).ToArray());
            }
        }
    }
}
