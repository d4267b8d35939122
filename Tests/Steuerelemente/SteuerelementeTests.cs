/*
 * Runs xUnit tests against Windows Forms controls and dialogs of the control library, the forms
 * assembly and the help chat client. XvfbAnzeige is a class fixture that makes sure an X display
 * exists before any control is created. SteuerelementeTests and SprachauswahlTests depend on it.
 * Each test builds a control, drives it through properties, reflection on protected key handlers,
 * a local HTTP listener, temporary folders or a tenant database from MandantFixture, and asserts
 * the visible result. Process-wide changes such as culture, the ThreadException handler, the
 * logged-in user and temporary folders are undone in finally blocks or right after use.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.SpecialControls;
using Xunit;

namespace Tests.Steuerelemente
{
    // Windows Forms braucht unter Mono einen X-Server: ohne DISPLAY startet die Klasse ein eigenes Xvfb.
    public class XvfbAnzeige : IDisposable
    {
        /// <summary>
        /// Stays null when a DISPLAY was already set, so Dispose only stops a server this fixture
        /// started itself.
        /// </summary>
        private readonly Process xvfb;

        /// <summary>
        /// xUnit builds this once per test class through IClassFixture, before the first test
        /// creates any Form.
        /// </summary>
        public XvfbAnzeige()
        {
            // An existing display is reused as is, and nothing is started.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            // The display number comes from the process id and always lies between :90 and :489,
            // e.g. process id 12345 gives 12345 % 400 = 345, so ":435".
            string anzeige = ":" + (90 + Process.GetCurrentProcess().Id % 400);
            // Without TCP listening the X server accepts only local connections; UseShellExecute =
            // false starts the Xvfb executable directly from the PATH.
            xvfb = Process.Start(new ProcessStartInfo("Xvfb", anzeige + " -nolisten tcp") { UseShellExecute = false });
            // A fixed one-second pause gives Xvfb time to open the display before DISPLAY points
            // at it and the first form connects.
            System.Threading.Thread.Sleep(1000);
            // Set in this process's environment, so every later Windows Forms call in the test run
            // connects to the new display.
            Environment.SetEnvironmentVariable("DISPLAY", anzeige);
        }

        public void Dispose()
        {
            if (xvfb != null && !xvfb.HasExited)
                xvfb.Kill();
        }
    }

    // Regeln der Steuerelemente, auf denen Dialoge und Listen aufbauen
    public class SteuerelementeTests : IClassFixture<XvfbAnzeige>
    {
        /// <summary>
        /// ListViewItemsBase collects items first and hands them to the wrapped ListView only on
        /// ShowAddedListViewItems.
        /// </summary>
        [Fact]
        public void GesammelteEintraegeErscheinenErstBeimAnzeigen()
        {
            using (var lv = new ListView())
            {
                var items = new ListViewItemsBase(lv.Items);
                items.AddOptimiert(new ListViewItem("a"));
                items.AddOptimiert(new ListViewItem("b"));
                // After two AddOptimiert calls the ListView itself still holds nothing.
                Assert.Empty(lv.Items);
                items.ShowAddedListViewItems();
                // The collected items arrive in the order they were added.
                Assert.Equal(new[] { "a", "b" }, new[] { lv.Items[0].Text, lv.Items[1].Text });

                items.AddOptimiert(new ListViewItem("c"));
                // ClearALL drops both the items already shown (a, b) and the pending one (c), so
                // the following Show adds nothing.
                items.ClearALL();
                items.ShowAddedListViewItems();
                Assert.Empty(lv.Items);
            }
        }

        [Fact]
        public void GeschuetzterButtonLoestKeinenClickAusUndBehaeltEnabled()
        {
            using (var bu = new ZephirButton())
            {
                int clicks = 0;
                bu.Click += (s, e) => clicks++;
                // While Protected is true, a click raises no Click event, and Enabled changes are
                // only remembered.
                bu.Protected = true;
                bu.Enabled = false;          // während des Schutzes nur gemerkt
                bu.PerformClick();
                Assert.Equal(0, clicks);
                bu.Protected = false;
                // Clearing Protected applies the Enabled value set during protection, here false.
                Assert.False(bu.Enabled);    // der gemerkte Zustand gilt wieder
                bu.Enabled = true;
                bu.PerformClick();
                // Once unprotected and enabled, the same PerformClick counts exactly one click.
                Assert.Equal(1, clicks);
            }
        }
            [Fact]
        public void FortschrittsfensterMeldetFehlerDerArbeitNachDemSchliessen()
        {
            using (var dlg = new Daten.ZephirProgressDialog(null, Daten.ProgressDialogTyp.Marquee, "Test"))
            {
                // arbeitsThread starts equal to guiThread, so the NotEqual check below fails
                // unless the work really ran on another thread.
                int guiThread = System.Threading.Thread.CurrentThread.ManagedThreadId, arbeitsThread = guiThread;
                var fehler = Assert.Throws<InvalidOperationException>(() => dlg.Run(() =>
                {
                    arbeitsThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    // A stage of three steps is opened, advanced once and disposed before the
                    // exception is thrown.
                    using (var stufe = dlg.UseIncrement(3, "Artikel", "werden importiert"))
                        stufe.BeginIncrement();
                    throw new InvalidOperationException("kaputt");
                }));
                // Run passes the worker's exception to the caller with its type and message
                // intact.
                Assert.Equal("kaputt", fehler.Message);
                Assert.NotEqual(guiThread, arbeitsThread);
                // The dialog is already hidden when the exception reaches the caller.
                Assert.False(dlg.Visible);
            }
        }

        [Fact]
        public void BildfeldVerkleinertZuGrosseBilderImSeitenverhaeltnis()
        {
            // Local helper that encodes an empty bitmap of the given width and height as PNG
            // bytes.
            byte[] Png(int b, int h)
            {
                using (var bmp = new System.Drawing.Bitmap(b, h))
                using (var ms = new System.IO.MemoryStream())
                {
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    return ms.ToArray();
                }
            }
            using (var ph = new PictureHolder { Größeändern = true, Maxbreite = 128, Maxhöhe = 152 })
            {
                byte[] klein = Png(100, 50);
                // An image inside the limits comes back as the very same array, not a copy.
                Assert.Same(klein, ph.BildBytes(klein));
                // For 400×200 with limits 128×152, the width factor is 128/400 = 0.32 and the
                // height factor 152/200 = 0.76; the smaller one gives 128×64.
                using (var ms = new System.IO.MemoryStream(ph.BildBytes(Png(400, 200))))
                using (var bild = System.Drawing.Image.FromStream(ms))
                    Assert.Equal(new System.Drawing.Size(128, 64), bild.Size);
            }
        }
            [Fact]
        public void FensterDerSteuerelementeteileOeffnenOhneFehlendeRessource()
        {
            // Jedes Fenster und Steuerelement aus 018/021 mit parameterlosem Konstruktor wird angelegt und
            // angezeigt; ohne angemeldeten Benutzer läuft dabei nur InitializeComponent, das die Ressourcen liest.
            var teile = new[] { "WindowsControlLibrary.", "Forms.", "SyneLin.", "ZephirFormSplitter." };
            // Collects "type: message" for each missing manifest resource or missing file.
            var fehlend = new System.Collections.Generic.List<string>();
            // Counts the controls that opened, so the test cannot pass with an empty type list.
            int geöffnet = 0;
            // Ausnahmen in Ereignissen der Fenster (ohne angemeldeten Benutzer, z. B. OnClosing) gehen an diesen Handler;
            // ohne ihn beendet Mono die Nachrichtenschleife (Application.Exit), und ein späterer Dialog schlösse sofort.
            System.Threading.ThreadExceptionEventHandler ereignisfehler = (s, e) => { };
            // Removed again after the loop so later tests see the default handling.
            Application.ThreadException += ereignisfehler;
            foreach (Type t in typeof(ZephirButton).Assembly.GetTypes())
            {
                // Keeps only concrete, closed Control types with a public parameterless
                // constructor. Appending "." lets namespace "Forms" match "Forms." while "FormsX"
                // and a null namespace do not.
                if (t.IsAbstract || t.ContainsGenericParameters || !typeof(Control).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null
                    || !System.Linq.Enumerable.Any(teile, n => (t.Namespace + ".").StartsWith(n)))
                    continue;
                try
                {
                    // Disposing at the end of each pass keeps handles from piling up across
                    // hundreds of types.
                    using (var c = (Control)Activator.CreateInstance(t))
                    {
                        // A Form is shown by itself; any other control is placed on a temporary
                        // host form so it gets a handle and runs its layout.
                        if (c is Form f) { f.Show(); f.Close(); }
                        else using (var träger = new Form()) { träger.Controls.Add(c); träger.Show(); träger.Close(); }
                        geöffnet++;
                    }
                }
                catch (Exception ex)
                {
                    // The whole InnerException chain is checked because Activator.CreateInstance
                    // wraps constructor exceptions. Exceptions of any other kind are ignored here.
                    for (Exception e = ex; e != null; e = e.InnerException)
                        if (e is System.Resources.MissingManifestResourceException || e is System.IO.FileNotFoundException)
                            fehlend.Add(t.FullName + ": " + e.Message);
                }
            }
            Application.ThreadException -= ereignisfehler;
            // Guards against the filter matching no type, which would make the empty check below
            // meaningless.
            Assert.NotEqual(0, geöffnet);
            Assert.Empty(fehlend);
        }
        [Fact]
        public void LänderauswahlDerAnschriftLädtDieTabelleInDeutscherSortierung()
        {
            // ZephirComboBox.Laden sortiert mit COLLATE latin1_german1_ci (AnschriftControl: Länderliste);
            // das geht nur, wenn das Schema die Spalte in latin1 hält. Ä steht dabei wie A.
            var mandant = new Tests.Fenvito.MandantFixture();
            try
            {
                // Replaces the country table with four rows inserted out of order, including one
                // with an umlaut.
                Tests.Fenvito.MandantFixture.Mysql($"USE `{mandant.Name}`; DELETE FROM land; " +
                    "INSERT INTO land (aLandname, aISO3166_A3) VALUES ('Belgien','BEL'),('Ägypten','EGY'),('Zypern','CYP'),('Albanien','ALB');");
                mandant.Anmelden();
                using (var cb = new ZephirComboBox())
                {
                    // Fills the box from column aLandname of table land, with LandID passed as the
                    // key column.
                    cb.Laden("aLandname", "LandID", "land", "", false, "aISO3166_A3");
                    var namen = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<object>(cb.Items), o => o.ToString()));
                    // Ägypten comes before Albanien because Ä sorts like A and "g" comes before
                    // "l".
                    Assert.Equal(new[] { "Ägypten", "Albanien", "Belgien", "Zypern" }, namen);
                }
            }
            finally
            {
                // Logs out before the fixture is disposed, and ignores failures so that Dispose
                // still runs.
                try { WindowsControlLibrary.Benutzerverwaltung.User.Current?.LogoutEx(false); } catch { }
                mandant.Dispose();
            }
        }
        // Auswahl in der aufgeklappten Liste: beim Zuklappen erfahren die Abonnenten jede Änderung genau einmal
        [Fact]
        public void AuswahlInDerAufgeklapptenListeMeldetDieÄnderungBeimZuklappen()
        {
            using (var f = new Form())
            using (var cb = new ZephirComboBox())
            {
                cb.Items.AddRange(new object[] { "A", "B", "C" });
                f.Controls.Add(cb);
                // Showing the form creates the handles, so DroppedDown has a real effect.
                f.Show();
                // The start index is set before subscribing, so it does not count as a
                // notification.
                cb.SelectedIndex = 0;
                int meldungen = 0;
                cb.SelectedIndexChanged += (s, e) => meldungen++;
                // i % 2 + 1 alternates between 2 and 1 (i=1 gives 2, i=2 gives 1), so every pass
                // is a real change. Twenty passes must give exactly twenty notifications.
                for (int i = 1; i <= 20; i++)
                {
                    cb.DroppedDown = true;
                    // Lets the open and close messages of the list be handled before the next
                    // step.
                    Application.DoEvents();
                    cb.SelectedIndex = i % 2 + 1;
                    cb.DroppedDown = false;
                    Application.DoEvents();
                }
                Assert.Equal(20, meldungen);
            }
        }
        [Fact]
        public void DokumentenordnerLegtUnterordnerAufDerPlatteUndUnterDerWurzelAn()
        {
            // A unique temporary folder keeps parallel or repeated runs apart; it is removed in
            // finally.
            string basis = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dokordner_" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(basis, "Angebote"));
            try
            {
                using (var träger = new Form())
                using (var tv = new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DirectoryTreeView())
                {
                    träger.Controls.Add(tv);
                    tv.GesetztesVerzeichnis = basis;
                    tv.GesetzterWurzelName = "Belege";
                    // Builds the tree with a single root node named after GesetzterWurzelName
                    // rather than the folder name.
                    tv.GetDirs(false);
                    Assert.Equal("Belege", tv.Nodes[0].Text);

                    // ohne Auswahl kommt ein neuer Unterordner unter die Wurzel
                    tv.SelectedNode = null;
                    // With no selected node, the new folder is created on disk under the base
                    // folder and added as a child of the root.
                    tv.AddDirectory2(basis, System.IO.Path.Combine(basis, "Rechnungen"), true);
                    Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(basis, "Rechnungen")));
                    Assert.Contains("Rechnungen", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<TreeNode>(tv.Nodes[0].Nodes), n => n.Text));
                    // The newly added node becomes the selection.
                    Assert.Equal("Rechnungen", tv.SelectedNode.Text);
                }
            }
            finally
            {
                System.IO.Directory.Delete(basis, true);
            }
        }
        [Fact]
        public void HilfeChatZeigtEinenAbschnittAusNurEinerZahl()
        {
            // Der Hilfe-Chat streamt die Antwort in Abschnitten; ein Abschnitt "31" ist JSON, aber kein Objekt,
            // und wird wie jeder andere Text gezeigt, statt die Antwort abzubrechen.
            var frei = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            frei.Start();
            int port = ((System.Net.IPEndPoint)frei.LocalEndpoint).Port;
            frei.Stop();
            using (var server = new System.Net.HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                // Answers exactly one request with a server-sent event stream of two chunk events
                // and a done event, then closes the response.
                var senden = System.Threading.Tasks.Task.Run(() =>
                {
                    var anfrage = server.GetContext();
                    byte[] strom = System.Text.Encoding.UTF8.GetBytes(
                        "event: chunk\ndata: Ein Monat hat höchstens \n\nevent: chunk\ndata: 31\n\nevent: done\ndata: {}\n\n");
                    anfrage.Response.ContentType = "text/event-stream";
                    anfrage.Response.OutputStream.Write(strom, 0, strom.Length);
                    anfrage.Response.Close();
                });
                var texte = new System.Collections.Generic.List<string>();
                bool fertig = false;
                // The client gets the local base URL; the callback receives each parsed stream
                // event.
                using (var dienst = new Forms.Hilfe.Services.RagDienst("http://127.0.0.1:" + port, 10))
                    dienst.FrageStreamen("Wie viele Tage hat ein Monat?", ereignis =>
                    {
                        if (ereignis.Typ == Forms.Hilfe.Services.Models.RagStreamEreignisTyp.Chunk) texte.Add(ereignis.Text);
                        if (ereignis.Typ == Forms.Hilfe.Services.Models.RagStreamEreignisTyp.Done) fertig = true;
                        // The callback finishes at once, so the events are handled one by one as
                        // they arrive.
                        return System.Threading.Tasks.Task.CompletedTask;
                    }, System.Threading.CancellationToken.None).GetAwaiter().GetResult();
                // Waiting on the server task brings out any exception it raised.
                senden.Wait();
                // The chunk "31" arrives unchanged as text, after the first one.
                Assert.Equal(new[] { "Ein Monat hat höchstens ", "31" }, texte);
                Assert.True(fertig);
            }
        }
        [Fact]
        public void DatumsfeldNimmtEinDatumOhneTrennzeichenAn()
        {
            // Ein Datum darf ohne Punkte getippt werden: 10102022 bzw. 031122 wird zum 10.10.2022 bzw. 03.11.2022.
            var kultur = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The German culture is set because the expected dates follow day.month.year; the old
            // culture is restored in finally.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                using (var träger = new Form())
                using (var datum = new ZephirDatePicker_OBSOLETE())
                {
                    träger.Controls.Add(datum);
                    träger.Show();
                    // The picker must contain exactly one ZephirTextBox, which is where the user
                    // types.
                    var eingabe = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<ZephirTextBox>(datum.Controls));
                    // Eight digits are read as ddMMyyyy.
                    eingabe.Text = "10102022";
                    Assert.True(datum.ValidateAndAcceptChanges());
                    Assert.Equal(new DateTime(2022, 10, 10), datum.SelectedValue);
                    // Six digits are read as ddMMyy, and year 22 becomes 2022.
                    eingabe.Text = "031122";
                    Assert.True(datum.ValidateAndAcceptChanges());
                    Assert.Equal(new DateTime(2022, 11, 3), datum.SelectedValue);
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = kultur;
            }
        }
        [Fact]
        public void OrdnerbaumLiestDieUnterordnerJederWurzelAusIhremVerzeichnis()
        {
            // Zwei Datensätze nebeneinander (nächster Knoten): die erste Wurzel zeigt beim Aufklappen die Unterordner aus ihrem
            // eigenen Verzeichnis, nicht aus dem zuletzt gesetzten.
            string basis = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ordnerbaum_" + Guid.NewGuid().ToString("N"));
            // Folder 1 holds Angebote/2024 and folder 2 holds Rechnungen, so a mix-up would show
            // up as the wrong children.
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(basis, "1", "Angebote", "2024"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(basis, "2", "Rechnungen"));
            try
            {
                using (var träger = new Form())
                using (var tv = new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.OrdnerTreeView())
                {
                    träger.Controls.Add(tv);
                    träger.Show();
                    tv.GesetztesVerzeichnis = System.IO.Path.Combine(basis, "1");
                    tv.GesetzterWurzelName = "Artikel 1";
                    tv.GetDirs(false);
                    tv.GesetztesVerzeichnis = System.IO.Path.Combine(basis, "2");
                    tv.GesetzterWurzelName = "Artikel 2";
                    // The second call, with true, adds a second root for folder 2 after
                    // GesetztesVerzeichnis was switched.
                    tv.GetDirs(true);
                    tv.Nodes[0].Collapse();
                    // Collapsing and expanding the first root reloads its children, which must
                    // come from folder 1.
                    tv.Nodes[0].Expand();
                    var angebote = tv.Nodes[0].Nodes[0];
                    Assert.Equal("Angebote", angebote.Text);
                    // Angebote must contain exactly one subfolder, 2024.
                    Assert.Equal("2024", Assert.Single(System.Linq.Enumerable.Cast<TreeNode>(angebote.Nodes)).Text);
                }
            }
            finally
            {
                System.IO.Directory.Delete(basis, true);
            }
        }
        [Fact]
        public void TextfeldNimmtZwoelfNitZiffernUndWeistEinVerbotenesZeichenAb()
        {
            // The protected key handlers are called through reflection, so no real keyboard input
            // or focus is needed.
            var taste = typeof(ZephirTextBox).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var unten = typeof(ZephirTextBox).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            using (var tb = new ZephirTextBox())
            {
                // Die NIT hat zwölf Ziffern (123.456.789-012): nach elf Ziffern samt Trennzeichen kommt die zwölfte noch hinein.
                tb.Nitmodus = true;
                // Eleven digits plus separators are present before the twelfth key is tried.
                tb.Text = "123.456.789-01";
                var zwölfte = new KeyPressEventArgs('2');
                taste.Invoke(tb, new object[] { zwölfte });
                // Handled false means the twelfth digit is accepted.
                Assert.False(zwölfte.Handled);
                tb.Text = "123.456.789-012";
                var dreizehnte = new KeyPressEventArgs('3');
                taste.Invoke(tb, new object[] { dreizehnte });
                // With twelve digits present, a thirteenth is refused.
                Assert.True(dreizehnte.Handled);
            }
            using (var tb = new ZephirTextBox())
            {
                // Das Semikolon kommt über die Taste OemSemicolon, deren Tastencode nicht das Zeichen ist.
                tb.VerbieteZeichen(';');
                // OnKeyDown runs first with OemSemicolon, as a real key press would, before
                // OnKeyPress gets the ';' character.
                unten.Invoke(tb, new object[] { new KeyEventArgs(Keys.OemSemicolon) });
                var semikolon = new KeyPressEventArgs(';');
                taste.Invoke(tb, new object[] { semikolon });
                // The forbidden character is refused even though the key code differs from the
                // character.
                Assert.True(semikolon.Handled);
            }
        }
    }

    // Fenster über dem Mandanten: Wahl der Sprache für eine neue Sprachvariante (Formulare, Mehrsprachentexte)
    public class SprachauswahlTests : IClassFixture<XvfbAnzeige>, IClassFixture<Tests.Fenvito.MandantFixture>
    {
        /// <summary>
        /// One tenant is shared by all tests of this class.
        /// </summary>
        private readonly Tests.Fenvito.MandantFixture mandant;

        public SprachauswahlTests(Tests.Fenvito.MandantFixture Mandant) { mandant = Mandant; }

        /// <summary>
        /// Reads the texts of the single ListBox placed directly on the form.
        /// </summary>
        private static string[] Sprachen(Form f) =>
            System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<object>(
                System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<ListBox>(f.Controls)).Items), o => o.ToString()));

        [Fact]
        public void BietetDieMandantenspracheNurAufWunschAnUndLiefertDieGewaehlte()
        {
            // Adds English with language ID 2 next to the German already present in the tenant.
            Tests.Fenvito.MandantFixture.Mysql($"USE `{mandant.Name}`; INSERT INTO sprache (glSprachID, aSprache) VALUES (2, 'Englisch');");
            mandant.Anmelden();
            // With true, the tenant's own language is offered as well.
            using (var mit = new WindowsControlLibrary.Globalization.Sprachauswahl(DatabaseLibrary.DbConnection.Current, true))
                Assert.Equal(new[] { "Deutsch", "Englisch" }, Sprachen(mit));

            var ohne = new WindowsControlLibrary.Globalization.Sprachauswahl(DatabaseLibrary.DbConnection.Current, false);
            ohne.Show();
            // With false, only the other languages are listed.
            Assert.Equal(new[] { "Englisch" }, Sprachen(ohne));
            // Closing with OK makes the form report the chosen language.
            ohne.DialogResult = DialogResult.OK;
            ohne.Close();
            // With only Englisch listed, the result is ID 2 and its name.
            Assert.Equal(2, ohne.SprachID);
            Assert.Equal("Englisch", ohne.Sprache);
        }
    }
}
