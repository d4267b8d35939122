/*
 * UI tests that build the program's forms and controls on a display fixture and check them against
 * a tenant database fixture. Most tests log in through the shared MandantFixture, put a control
 * into a carrier Form or open a form directly, and drive it through public members, small nested
 * subclasses that expose protected handlers, or reflection on private fields. Results are read
 * back from control state or from rows returned by the static MandantFixture.Mysql helper. Tests
 * that change a global user setting restore it and reset the related caches in a finally block.
 * Modal dialogs are operated from a WinForms Timer whose ticks run inside the dialog's own message
 * loop.
 */
using System.Windows.Forms;
using Tests.Fenvito;
using Tests.Steuerelemente;
using WindowsControlLibrary.BankenControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Xunit;

namespace Tests.Fenster
{
    // Fenster und Steuerelemente des Fenster-Rahmens hinter der Anmeldung
    public class FensterTests : IClassFixture<XvfbAnzeige>, IClassFixture<MandantFixture>
    {
        /// <summary>
        /// An xUnit class fixture is created once per test class, so this same instance and its
        /// database name serve every test here.
        /// </summary>
        private readonly MandantFixture m;

        /// <summary>
        /// The display fixture x is not stored; declaring it as a parameter makes xUnit construct
        /// it for this class before any test runs.
        /// </summary>
        public FensterTests(XvfbAnzeige x, MandantFixture f) => m = f;

        [Fact]
        public void DezimalfeldNimmtNurWerteImBereichUndZeigtSieImFormat()
        {
            // Needs no login: the range is 0 to 100 and the display format is "n2".
            using (var träger = new Form())
            using (var tb = new DecimalTextBox { MinValue = 0, MaxValue = 100, Format = "n2" })
            {
                tb.ErrorProviderHost = tb;
                träger.Controls.Add(tb);
                tb.Value = 12.5m;
                // The expected text is built with the same "n2" format under the current culture,
                // so the check holds whether the culture gives "12.50" or "12,50".
                Assert.Equal(12.5m.ToString("n2"), tb.Text);
                tb.Value = 150m;                      // außerhalb: bleibt beim alten Wert
                Assert.Equal(12.5m.ToString("n2"), tb.Text);
                // Text that does not parse reads back as Value 0, not as the last valid 12.5.
                tb.Text = "kein Wert";
                Assert.Equal(0m, tb.Value);
            }
        }

        [Fact]
        public void BankensucheFindetBankUeberDieBLZ()
        {
            // The static helper is given no schema, so each call selects m.Name first. The first
            // bank takes LAST_INSERT_ID() from the address inserted just before it, so the two
            // statements must keep this order. The second bank has no address.
            MandantFixture.Mysql($"USE `{m.Name}`; INSERT INTO anschrift (LandID, aOrt) VALUES (1, 'Köln');" +
                "INSERT INTO bank (aBankname, aBLZ, aSWIFT, AnschriftID) VALUES ('Testbank', '37040044', 'COBADEFFXXX', LAST_INSERT_ID()), ('Andere Bank', '10010010', 'PBNKDEFF', NULL);");
            // Login comes after the inserts and before the panel is created.
            m.Anmelden();
            using (var träger = new Form())
            using (var panel = new BankSuchPanel())
            {
                träger.Controls.Add(panel);
                träger.Show();
                panel.Initialisierung = false;
                // Searching the BLZ field for "37040044" matches only the first bank.
                panel.VorauswahlSetzen("37040044", "BLZ");
                Assert.Single(panel.BankListView.VirtuelleItems);
                // Virtual items carry only a DatensatzID. FindByTag maps it back to the displayed
                // row, whose chName subitem holds the bank name.
                Assert.Equal("Testbank", panel.BankListView.FindByTag(panel.BankListView.VirtuelleItems[0].DatensatzID.Value).SubItems[panel.chName.Index].Text);
                // Both names, "Testbank" and "Andere Bank", contain "bank", which gives the count
                // of 2.
                panel.VorauswahlSetzen("bank", null);  // alle Felder: beide Banken
                Assert.Equal(2, panel.BankListView.VirtuelleItems.Count);
            }
        }

        // Spaltenziehen im Kopf endet in OnHeaderEndDrag; das Schließen des Fensters speichert die Ansicht
        private class Liste : BaseListView
        {
            /// <summary>
            /// Exposes the protected handler so the test can end a header drag without any mouse
            /// input.
            /// </summary>
            public void SpalteGezogen() => OnHeaderEndDrag();
        }

        /// <summary>
        /// Both tests build the list with the same Name, the same three columns and the widths 50,
        /// 60 and 70, so a later list can be compared with an earlier one.
        /// </summary>
        private static Liste ListeÖffnen(Form träger)
        {
            var lv = new Liste { Name = "lvAnsicht", View = View.Details };
            lv.Columns.Add("Nummer", 50);
            lv.Columns.Add("Name", 60);
            lv.Columns.Add("Ort", 70);
            träger.Controls.Add(lv);
            träger.Show();
            return lv;
        }

        [Fact]
        public void ListenansichtBehaeltSpaltenfolgeUndBreite()
        {
            m.Anmelden();
            using (var träger = new Form())
            {
                var lv = ListeÖffnen(träger);
                // Moving column 2 to display position 0 shifts the other two columns right, giving
                // the display order 2, 0, 1 that is asserted below.
                lv.Columns[2].DisplayIndex = 0;
                lv.Columns[1].Width = 90;
                // The drag end is simulated before the using block disposes the first form. The
                // second form is then built from scratch and must show the stored layout.
                lv.SpalteGezogen();
            }
            using (var träger = new Form())
            {
                var lv = ListeÖffnen(träger);
                // GetColumnOrder lists column indices in display order, not display positions per
                // column.
                Assert.Equal(new[] { 2, 0, 1 }, lv.GetColumnOrder());
                Assert.Equal(90, lv.Columns[1].Width);
            }
        }
    
        // Kategorienbaum: Gruppen über den Baum angelegt kommen in ihrer Reihenfolge wieder (verschachtelte Menge, lft über 9),
        // der Mehrfachauswahl-Dialog ordnet die gewählte Gruppe dem Datensatz zu
        [Fact]
        public void KategorienbaumLegtGruppenAnUndOrdnetSieZu()
        {
            m.Anmelden();
            int erste;
            using (var träger = new Form())
            using (var baum = new KategorieControl())
            {
                träger.Controls.Add(baum);
                träger.Show();
                // Init is called before the inserts so that the tree is set to the customer
                // category type.
                baum.Init(KategorieTyp.Kunden);
                for (int i = 0; i < 5; i++)
                    baum.InsertNode("Gruppe " + i, (int)KategorieTyp.Kunden);
                // The second Init rebuilds the tree after the five inserts, so the assertion
                // checks the order the tree reports after a reload.
                baum.Init(KategorieTyp.Kunden);
                Assert.Equal(new[] { "Gruppe 0", "Gruppe 1", "Gruppe 2", "Gruppe 3", "Gruppe 4" },
                    System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<TreeNode>(baum.tvKategorien.Nodes), n => n.Text));
                // The node Tag holds the category ID as an int. It is read now because the control
                // is disposed before the database check.
                erste = (int)baum.tvKategorien.Nodes[0].Tag;
            }
            // Record 7, the table name and the key column given here are the same ones queried in
            // the final assertion.
            var liste = new KategorieListe(7, "kundenkategorienzuordnung", "KundenID", KategorieTyp.Kunden);
            using (var dlg = new KategorieMultiSuchDialog(liste))
                dlg.Hinzufügen();                     // der erste Knoten ist gewählt
            // The helper returns text. Trim removes the surrounding whitespace, so the single
            // KategorienID value can be compared with the stored ID.
            Assert.Equal(erste.ToString(), MandantFixture.Mysql($"USE `{m.Name}`; SELECT KategorienID FROM kundenkategorienzuordnung WHERE KundenID=7;").Trim());
        }

        // Einheitenauswahl des Lagermodus: die Einheit aus dem Pickertext ist vorgewählt, samt Schreibweise; ausgeschlossene
        // Kategorien fehlen in der Liste
        [Fact]
        public void EinheitenauswahlWaehltEinheitAusDemPickertext()
        {
            m.Anmelden();
            // Reloads the unit table after login, before any unit dialog is built.
            EinheitenTabelle.Neuladen();
            // The picker text "Minuten" must select unit 12 in the plural designation mode and
            // keep the spelling exactly as given.
            using (var dlg = new EinheitAuswahlDlg("Minuten", null, null, false, null))
            {
                Assert.Equal(12, dlg.Einheit.ID);
                Assert.Equal(WaWiEinheitModus.Bezeichnung_MZ, dlg.EinheitModus);
                Assert.Equal("Minuten", dlg.EinheitString);
            }
            // With a category list and a true flag, the text "kg" leads to no preselected unit.
            using (var dlg = new EinheitAuswahlDlg("kg", new System.Collections.Generic.List<EinheitKategorie> { EinheitKategorie.Gewicht }, null, true, null))
                Assert.Null(dlg.Einheit);
        }

        // Fenster-Cache: mit der Einstellung des Benutzers wird ein geschlossenes Fenster aufgehoben (nicht verworfen) und beim
        // nächsten Anfordern derselben Art wiedergegeben (das Verstecken im FormClosing übergeht Mono)
        [Fact]
        public void FensterCacheGibtGeschlossenesFensterWieder()
        {
            var u = m.Anmelden();
            // Turns on the form cache setting for this user. ResetCache makes the next lookup read
            // the new value.
            WindowsControlLibrary.RegistryHelper.GlobalRegistryHelper.SetValue("FormCache", u.UserID, DatabaseLibrary.GlobalGroup.Performance, true);
            WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.ResetCache();
            try
            {
                // Request takes a factory. The first call has nothing cached yet, so the form
                // comes from the lambda.
                var erstes = WindowsControlLibrary.Base.FormCache.Request(() => new WindowsControlLibrary.Base.MdiBaseForm(CallaTia.Basis.LizenzTyp._Undefiniert, WindowsControlLibrary.Benutzerverwaltung.Rolle.System_Benutzer_Admin));
                erstes.Show();
                erstes.Close();
                // With the cache on, Close leaves the form undisposed.
                Assert.False(erstes.IsDisposed);
                // The second Request returns the cached instance and does not use the new factory.
                Assert.Same(erstes, WindowsControlLibrary.Base.FormCache.Request(() => new WindowsControlLibrary.Base.MdiBaseForm(CallaTia.Basis.LizenzTyp._Undefiniert, WindowsControlLibrary.Benutzerverwaltung.Rolle.System_Benutzer_Admin)));
            }
            finally
            {
                // Restores the setting and clears both the settings cache and the form cache, so
                // later tests get freshly built forms.
                WindowsControlLibrary.RegistryHelper.GlobalRegistryHelper.SetValue("FormCache", u.UserID, DatabaseLibrary.GlobalGroup.Performance, false);
                WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.ResetCache();
                WindowsControlLibrary.Base.FormCache.Reset();
            }
        }

        // Fensterprofil: die gezogene Größe eines Fensters wird für das Profil des Benutzers gespeichert und beim nächsten
        // Öffnen wiederhergestellt (Ziehen: OnResizeBegin bis OnResizeEnd)
        private class Fenster : WindowsControlLibrary.Base.MdiBaseForm
        {
            /// <summary>
            /// Uses the undefined license type and the system administrator role, the same
            /// arguments as the cache test.
            /// </summary>
            public Fenster() : base(CallaTia.Basis.LizenzTyp._Undefiniert, WindowsControlLibrary.Benutzerverwaltung.Rolle.System_Benutzer_Admin) { }
            public void GrößeZiehen(System.Drawing.Size Größe)
            {
                // The begin, resize and end calls follow the order of a user drag: the size is
                // changed between them so that the end handler sees the new size.
                OnResizeBegin(System.EventArgs.Empty);
                ClientSize = Größe;
                OnResizeEnd(System.EventArgs.Empty);
            }
        }

        [Fact]
        public void FensterBehaeltGroesseImProfil()
        {
            m.Anmelden();
            using (var f = new Fenster())
            {
                f.Show();
                // 520 by 330 is set as the client size, which excludes the border and the title
                // bar. The same client size is expected when the next form opens.
                f.GrößeZiehen(new System.Drawing.Size(520, 330));
                f.Close();
            }
            using (var f = new Fenster())
            {
                f.Show();
                Assert.Equal(new System.Drawing.Size(520, 330), f.ClientSize);
            }
        }

        // Gruppenfeld mit Liste: im Bearbeitungsmodus übernimmt das aktivierte Feld die Knöpfe, "Neu" legt in seiner Liste an
        private class GruppenFenster : WindowsControlLibrary.Base.MdiToolbarForm
        {
            /// <summary>
            /// The list sits inside this group box, so focusing the list is what activates the
            /// group box in the test below.
            /// </summary>
            public readonly WindowsControlLibrary.BaseControls.FocusableGroupBox Feld = new WindowsControlLibrary.BaseControls.FocusableGroupBox();
            public readonly BaseEditableListView Liste = new BaseEditableListView();
            public bool FensterNeu;
            public GruppenFenster() : base(CallaTia.Basis.LizenzTyp._Undefiniert, WindowsControlLibrary.Benutzerverwaltung.Rolle.System_Benutzer_Admin)
            {
                Feld.Controls.Add(Liste);
                Controls.Add(Feld);
            }
            /// <summary>
            /// Only records the call, so the test can show that the form-level Neu did not run.
            /// </summary>
            protected override void Neu() => FensterNeu = true;
            public void Bearbeiten() => Editiermodus(true);
            /// <summary>
            /// Exposes the handler that the toolbar's "Neu" button raises.
            /// </summary>
            public void NeuKlick() => OnNeuBeide();
            /// <summary>
            /// Sends the key through ProcessCmdKey with an empty Message, the same path a real key
            /// press takes.
            /// </summary>
            public void Taste(Keys Taste) { var msg = new Message(); ProcessCmdKey(ref msg, Taste); }
        }

        [Fact]
        public void NeuImBearbeitungsmodusLegtImAktivenGruppenfeldAn()
        {
            m.Anmelden();
            using (var f = new GruppenFenster())
            {
                bool listeNeu = false;
                f.Liste.ItemHinzufügen += (s, e) => listeNeu = true;
                f.Show();
                f.Bearbeiten();
                // Setting ActiveControl to the nested list is expected to mark the surrounding
                // group box as activated, which is asserted next.
                f.ActiveControl = f.Liste;
                Assert.True(f.Feld.Activated);
                f.NeuKlick();
                Assert.True(listeNeu);
                // In edit mode the list received the "Neu", and the form's own Neu was bypassed.
                Assert.False(f.FensterNeu);
            }
        }

        // Suchdialog: die Abbrechen-Taste schließt ihn mit Cancel, der Aufrufer übernimmt keine Auswahl
        [Fact]
        public void AbbrechenTasteSchliesstDenSuchdialogMitCancel()
        {
            m.Anmelden();
            // Runs the form in search dialog mode, the mode in which the cancel key closes it.
            using (var f = new GruppenFenster { SuchDialogModus = true })
            using (var t = new Timer { Interval = 200 })
            {
                // Waits for the first tick on which the dialog is visible and stops the timer so
                // the key is sent only once. The key is taken from the configured binding for the
                // cancel action instead of a fixed key.
                t.Tick += (s, e) => { if (f.Visible) { t.Stop(); f.Taste(WindowsControlLibrary.Misc.ZephirTastenBelegung.GetKey(WindowsControlLibrary.Misc.ZephirKeyActions.Allgemein_Abbrechen)); } };
                t.Start();
                // ShowDialog blocks this thread. The timer ticks are handled by the dialog's
                // message loop until the key closes it.
                Assert.Equal(DialogResult.Cancel, f.ShowDialog());
            }
        }

        // Fortschrittsdialog vor der Anmeldung: der Start-Handler bekommt den Dialog, den er steuern soll
        [Fact]
        public void FortschrittsdialogOhneAnmeldungReichtSichAnDenStartHandler()
        {
            // Logs out any current user so the dialog runs without a login. With no user, the
            // null-conditional call does nothing, and any failure of the logout is ignored.
            try { WindowsControlLibrary.Benutzerverwaltung.User.Current?.LogoutEx(false); } catch { }
            using (var dlg = new WindowsControlLibrary.SpecialControls.ProgressDialoge.ProgressDialog1_OBSOLETE("Import"))
            using (var gestartet = new System.Threading.ManualResetEventSlim())
            {
                object erhalten = null;
                // Keeps the dialog passed in the event arguments and signals that the handler has
                // run.
                dlg.StartThread += (s, e) => { erhalten = e.IProgressDialog; gestartet.Set(); };
                dlg.Show();
                // Waits at most 5000 ms for the signal. A timeout fails the test instead of
                // hanging it.
                Assert.True(gestartet.Wait(5000));
                Assert.Same(dlg, erhalten);
                dlg.Close();
            }
        }

        // Dokumentenverwaltung: eine in die Dateiliste gezogene Datei wird in den Ordner des Datensatzes unter dem Serverpfad
        // kopiert und mit Name und Ordner in der Dokumententabelle geführt (kleiner Dateiname: MONO_IOMAP)
        [Fact]
        public void DokumentWirdInDenOrdnerDesDatensatzesKopiert()
        {
            m.Anmelden();
            // A unique temporary folder for each run. The subfolder "5" matches the record ID
            // given to Activate.
            string basis = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dok_" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(basis, "5"));
            string quelle = System.IO.Path.Combine(basis, "angebot.txt");
            // The source file lies directly in the base folder, so the copy into "5" can be told
            // apart from the original.
            System.IO.File.WriteAllText(quelle, "Angebot");
            try
            {
                using (var träger = new Form())
                using (var dok = new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DokControl())
                {
                    träger.Controls.Add(dok);
                    träger.Show();
                    // The table name and the base folder given here are where the row and the
                    // copied file are looked for.
                    dok.Initialize("kundendokumente", basis);
                    dok.Activate(5, "Kunde 5");
                    var daten = new DataObject(DataFormats.FileDrop, new[] { quelle });
                    // Calls the drop handler directly with a FileDrop data object that holds one
                    // path, as if a file had been dragged onto the list with the Copy effect.
                    dok.lvDateien_DragDrop(dok, new DragEventArgs(daten, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                }
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(basis, "5", "angebot.txt")));
                // The helper returns the two columns separated by a tab: the file name and the
                // target folder "5".
                Assert.Equal("angebot.txt\t5", MandantFixture.Mysql($"USE `{m.Name}`; SELECT aDateiName, aZielVerzeichnis FROM kundendokumente WHERE DokumentenID=5;").Trim());
            }
            finally
            {
                // Removes the folder tree even when an assertion failed.
                System.IO.Directory.Delete(basis, true);
            }
        }

        // Spalte der Art Dateigröße sortiert nach Bytes, nicht nach dem Text
        [Fact]
        public void DateigroessenSpalteSortiertNachBytes()
        {
            m.Anmelden();
            using (var träger = new Form())
            {
                var lv = ListeÖffnen(träger);
                // Only the third column is typed as a file size. The first column keeps the same
                // text as a plain string, so the sorted order can be read from the item Text.
                lv.SetColumnTypes(ZephirColumnTypes.STRING, ZephirColumnTypes.STRING, ZephirColumnTypes.FileSize);
                // "1.5" is formatted with the current culture, so the size text uses the same
                // decimal separator the column parses.
                foreach (var größe in new[] { 1.5.ToString("#.##") + " MB", "900 Byte", "12 KB" })
                    lv.Items.Add(new ListViewItem(new[] { größe, "", größe }));
                // By bytes the order is 900 Byte, then 12 KB, then 1.5 MB. By plain character
                // order it would be reversed, because "1.5" and "1,5" sort before "12", and "12"
                // sorts before "900".
                lv.SortBy(2, true);
                Assert.Equal(new[] { "900 Byte", "12 KB", 1.5.ToString("#.##") + " MB" },
                    System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<ListViewItem>(lv.Items), i => i.Text));
            }
        }

        // Fensterfelder und geschützte Handler über Reflexion (so wie die Knöpfe der Werkzeugleiste sie rufen)
        private static T Feld<T>(object f, string name) =>
            (T)f.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.FlattenHierarchy).GetValue(f);

        /// <summary>
        /// Invokes a parameterless public or non-public instance method by name and returns its
        /// result as object, for example the bool from Speichern.
        /// </summary>
        private static object Aufruf(object f, string name) =>
            f.GetType().GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).Invoke(f, null);

        // Verwaltungsfenster hinter der Lizenzprüfung (Benutzer: "Professional", Finanzämter: "FibuBasis", Banken, Währungen,
        // Änderungsübersicht: ohne Lizenztyp): der Lizenz-Stellvertreter verweigert jede Lizenz, die Fenster öffnen nicht
        [Fact]
        public void VerwaltungsfensterVerweigernOhneLizenz()
        {
            var u = m.Anmelden();
            // Each constructor runs inside a lambda so that Assert.Throws can catch the license
            // exception raised during construction.
            Assert.Throws<CallaTia.LicenseException>(() => new WindowsControlLibrary.Benutzerverwaltung.BenutzerverwaltungsFormular(u));
            Assert.Throws<CallaTia.LicenseException>(() => new BankenFormular());
            Assert.Throws<CallaTia.LicenseException>(() => new WindowsControlLibrary.FinanzamtControls.FinanzamtFormular());
            Assert.Throws<CallaTia.LicenseException>(() => new WindowsControlLibrary.Währungen.WährungsFormular(u));
            Assert.Throws<CallaTia.LicenseException>(() => new WindowsControlLibrary.Änderungsverfolgung.ÄnderungsübersichtFormular());
        }

        // Kreditkarte: über den Eintragsdialog erfasst (OK speichert beim Schließen) steht sie mit Firma in der Kartentabelle
        [Fact]
        public void KreditkarteWirdUeberDenEintragsdialogGespeichert()
        {
            m.Anmelden();
            // The card is created for a card list built with 0.
            var karte = new WindowsControlLibrary.BankenControls.KreditkartenControls.Kreditkarte(new WindowsControlLibrary.BankenControls.KreditkartenControls.Kreditkarten(0));
            using (var dlg = new WindowsControlLibrary.BankenControls.KreditkartenControls.KreditkartenEintragFormular(karte))
            {
                dlg.Show();
                // The private fields are set through reflection, as a user would fill them in.
                Feld<TextBox>(dlg, "tbNummer").Text = "4111111111111111";
                Feld<TextBox>(dlg, "tbName").Text = "Muster";
                // The database key 4 chosen here is the KredfirmID expected in the row.
                Feld<WindowsControlLibrary.SpecialControls.EditableComboBox>(dlg, "cobName").SetzeSelectedValueDBKey(4);
                // DialogResult is set to OK before Close, because the card is saved only when the
                // dialog closes with OK.
                dlg.DialogResult = DialogResult.OK;
                dlg.Close();
            }
            // Tab-separated columns: number, card company, holder and bStandard. bStandard comes
            // out as 1 without being set in the dialog.
            Assert.Equal("4111111111111111\t4\tMuster\t1", MandantFixture.Mysql($"USE `{m.Name}`; SELECT aNummer, KredfirmID, aInhaberName, bStandard FROM kreditkarte;").Trim());
        }

        // Bankverbindung: im Eintragsdialog erfasst (OK übernimmt beim Schließen) und vom Bankverbindungsdialog gespeichert,
        // steht sie mit BIC und (verschlüsselter) IBAN in der Tabelle
        [Fact]
        public void BankverbindungWirdUeberDenEintragsdialogGespeichert()
        {
            var u = m.Anmelden();
            // The holder "Muster" passed here is the aKontoinhaber value the query filters on.
            var liste = new WindowsControlLibrary.BankenControls.KontenControls.Bankverbindungen(u, 0, "Muster");
            // The search dialog is shown before the entry dialog. Its Speichern call below is what
            // writes the connection to the database.
            using (var such = new WindowsControlLibrary.BankenControls.KontenControls.BankverbSuchDialog(liste, null, false, false, false))
            {
                such.Show();
                var konto = new WindowsControlLibrary.BankenControls.KontenControls.Bankverbindung(liste);
                using (var dlg = new WindowsControlLibrary.BankenControls.KontenControls.BankverbindungEintragFormular(konto, false))
                {
                    dlg.Show();
                    Feld<MaskedTextBox>(dlg, "tbIBAN").Text = "DE89370400440532013000";
                    Feld<TextBox>(dlg, "tbSwift").Text = "COBADEFFXXX";
                    // Closing with OK hands the entry over to the list. Nothing is stored until
                    // Speichern runs.
                    dlg.DialogResult = DialogResult.OK;
                    dlg.Close();
                }
                Assert.True((bool)Aufruf(such, "Speichern"));
            }
            // The query joins the connection to its list row and filters by BIC, the checked flag
            // and the holder. It expects exactly one ID.
            string id = MandantFixture.Mysql($"USE `{m.Name}`; SELECT BankverbindungID FROM bankverbindung JOIN bankverbindungen USING (BankverbindungenID) " +
                "WHERE aSWIFT='COBADEFFXXX' AND bIBANgeprueft=1 AND aKontoinhaber='Muster';").Trim();
            // The IBAN is compared by loading the connection by ID, because the stored column does
            // not hold the plain value.
            Assert.Equal("DE89370400440532013000", new WindowsControlLibrary.BankenControls.KontenControls.Bankverbindung(int.Parse(id)).IBAN);
        }

        // Änderungsverlauf: Anlage und Felder einer neuen Währung werden mit ihr gespeichert; der Verlaufsdialog des Datensatzes
        // listet die Änderung aus der Tabelle
        [Fact]
        public void VerlaufsdialogListetDieAnlageEinerWaehrung()
        {
            var u = m.Anmelden();
            var w = new WindowsControlLibrary.Währungen.Währung(u) { Bezeichnung = "Schweizer Franken", Kurzbez = "CHF" };
            // Save writes the new currency together with its history entries.
            w.Save();
            using (var dlg = new WindowsControlLibrary.Änderungsverfolgung.HistoryAnzeigeDialog(w.History))
            {
                dlg.Show();
                // lvHistory sits inside the private ucHistory control, so two reflection reads are
                // needed.
                var lv = Feld<ListView>(Feld<Control>(dlg, "ucHistory"), "lvHistory");
                Assert.NotEqual(0, lv.Items.Count);
                // The list must show as many rows as the history table holds for this record ID.
                Assert.Equal(MandantFixture.Mysql($"USE `{m.Name}`; SELECT COUNT(*) FROM history WHERE eHistoryModul=4 AND DatensatzID={w.ID};").Trim(),
                    lv.Items.Count.ToString());
            }
        }

        // Flächen- und Volumenberechnung der Einheiteneingabe: Seiten bzw. Kanten samt Verschnitt in Prozent; bei OK liefert der
        // Dialog das Ergebnis (EinheitenControl übernimmt es als Wert)
        [Fact]
        public void DimensionsdialogeLiefernFlaecheUndVolumenMitVerschnitt()
        {
            m.Anmelden();
            // Shows the dialog, sets the Text of each named control (the first match, searching
            // nested controls too), closes with OK and returns Fläche or Volumen depending on the
            // dialog type.
            decimal Berechnet(Form dlg, params (string Feld, string Wert)[] Eingaben)
            {
                dlg.Show();
                foreach (var (feld, wert) in Eingaben)
                    dlg.Controls.Find(feld, true)[0].Text = wert;
                dlg.DialogResult = DialogResult.OK;
                dlg.Close();
                return dlg is FlaechenDimensionenEingabeDialog f ? f.Fläche : ((VolumenDimensionenEingabeDialog)dlg).Volumen;
            }
            using (var dlg = new FlaechenDimensionenEingabeDialog())
                Assert.Equal(13.2m, Berechnet(dlg, ("dtbRechteckA", "3"), ("dtbRechteckB", "4"), ("dtbVerschnitt", "10")));
            using (var dlg = new VolumenDimensionenEingabeDialog())
                Assert.Equal(8m, Berechnet(dlg, ("dtbQuaderA", "2")));   // nur eine Kante: Würfel
        }

        // Suchpanel der Einheiten: ein Eintrag passt, wenn ein Zeichen (mit Groß-/Kleinschreibung) oder eine Bezeichnung
        // (ohne) mit dem Suchtext beginnt; die Liste folgt jeder Eingabe
        [Fact]
        public void EinheitensucheFindetNachZeichenOderBezeichnungsanfang()
        {
            m.Anmelden();
            EinheitenTabelle.Neuladen();
            using (var träger = new Form())
            using (var panel = new EinheitenSuchPanel())
            {
                träger.Controls.Add(panel);
                träger.Show();
                string[] Treffer(string Suche)
                {
                    // Setting the search text is enough; the list is refilled on each change, and
                    // the symbols of the listed units are returned.
                    panel.Controls.Find("tbSuche", true)[0].Text = Suche;
                    return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<ListViewItem>(panel.lvEinheiten.Items),
                        i => ((Einheit)i.Tag).Einheitenzeichen));
                }
                // "m" matches "mm" because that symbol starts with "m". "cm" does not match,
                // because neither its symbol nor its designation starts with "m".
                Assert.Contains("mm", Treffer("m"));
                Assert.DoesNotContain("cm", Treffer("m"));
                // "zenti" matches only through the start of the designation, which is compared
                // without regard to case.
                Assert.Equal(new[] { "cm" }, Treffer("zenti"));
                // "CM" does not match "cm", because symbols are compared with case.
                Assert.DoesNotContain("cm", Treffer("CM"));
            }
        }

        // die Anmeldung beim Start (ZephirDialog, modal) lehnt OK ohne Benutzernamen in ihrer Schließen-Prüfung ab;
        // unter Mono bleibt sie dann mit der Eingabe offen, das nächste OK mit Benutzernamen liefert OK, Abbrechen liefert Cancel
        [Fact]
        public void AbgelehntesOkLaesstDenDialogOffen()
        {
            var mandant = new SyneLin.MandantenEintrag("127.0.0.1", 3306, DatabaseLibrary.DB_INTERFACE.MySql, m.Name, m.Name, null, null, false, "");
            // This local helper hides the class-level Feld and reads private fields declared on
            // the login dialog type.
            T Feld<T>(Forms._Main.AnmeldeDialog d, string Name) => (T)typeof(Forms._Main.AnmeldeDialog)
                .GetField(Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(d);
            // der Anwender bedient den modalen Dialog im Takt eines Timers (Takt 1, 2, ...)
            DialogResult Anmeldung(System.Action<Forms._Main.AnmeldeDialog, int> Anwender)
            {
                using (var d = new Forms._Main.AnmeldeDialog(new[] { mandant }))
                using (var t = new Timer { Interval = 200 })
                {
                    int takt = 0;
                    // takt is counted only on ticks where the dialog is visible, so tick 1 is the
                    // first tick the user can act on.
                    t.Tick += (s, e) => { if (d.Visible) Anwender(d, ++takt); };
                    t.Start();
                    // The dialog's result is returned before the using blocks dispose the timer
                    // and the dialog.
                    return d.ShowDialog();
                }
            }
            bool offen = false;
            Assert.Equal(DialogResult.OK, Anmeldung((d, takt) =>
            {
                if (takt == 1)
                {
                    Feld<TextBox>(d, "tbPasswort").Text = "geheim";
                    // Only the password is filled in, so the check on closing must refuse this OK.
                    Feld<Button>(d, "buOK").PerformClick();          // ohne Benutzernamen: abgelehnt
                }
                else if (takt == 2)
                {
                    // On tick 2 the dialog must still be visible and still hold the password typed
                    // before the refused OK.
                    offen = d.Visible && Feld<TextBox>(d, "tbPasswort").Text == "geheim";
                    Feld<TextBox>(d, "tbBenutzer").Text = "admin";
                    Feld<Button>(d, "buOK").PerformClick();
                }
            }));
            Assert.True(offen);
            Assert.Equal(DialogResult.Cancel, Anmeldung((d, takt) => Feld<Button>(d, "buAbbrechen").PerformClick()));
        }

        // Ganzzahlfeld: ein Wert außerhalb von MinValue/MaxValue bleibt beim Verlassen stehen und die Prüfung schlägt fehl,
        // statt still durch 0 ersetzt zu werden
        [Fact]
        public void GanzzahlfeldBehaeltWertAusserhalbDesBereichsUndLehntIhnAb()
        {
            using (var träger = new Form())
            using (var tb = new IntegerTextBox { MinValue = 0, MaxValue = 100 })
            {
                träger.Controls.Add(tb);
                tb.Text = "500";
                // 500 is above MaxValue 100, so the check fails and the text is kept instead of
                // being replaced.
                Assert.False(tb.ValidateAndAcceptChanges());
                Assert.Equal("500", tb.Text);
                tb.Text = "42";
                Assert.True(tb.ValidateAndAcceptChanges());
                Assert.Equal("42", tb.Text);
            }
        }

        // Verlauf der bestätigten Liefertermine eines Belegs: Positionen ohne Kundenpositionsnummer (der Normalfall, Vorgabe '')
        // erscheinen mit leerer Spalte, die anderen ohne die letzten zwei Zeichen
        [Fact]
        public void LieferterminverlaufListetPositionenOhneKundenpositionsnummer()
        {
            m.Anmelden();
            // Creates document 95 with number 9501, two positions, one with an empty customer
            // position number and one with "10.1", and one history row for each position.
            MandantFixture.Mysql($"USE `{m.Name}`; INSERT INTO einkaufbeleg (BelegID, BelegTyp, BelegNummer) VALUES (95, -1073741822, 9501);\n" +
                "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, aArtikelNummer, aKundenpositionsnummer, dateFaellig2) VALUES " +
                "(951, 95, 'A-1', '', '2026-05-09'), (952, 95, 'A-2', '10.1', '2026-05-09');\n" +
                "INSERT INTO datehistory (dateZeit, datefaellig, PositionsID) VALUES ('2026-05-01', '2026-05-09', 951), ('2026-05-01', '2026-05-09', 952);");
            // The number 9501 and the ID 95 match the inserted document.
            using (var dlg = new WindowsControlLibrary.Änderungsverfolgung.HistoryAnzeigeDialog(9501, WindowsControlLibrary.Belege.BelegTyp.Bestellung, 95))
            {
                var lv = Feld<ListView>(Feld<Control>(dlg, "ucHistory"), "lvHistory");
                // The column index is taken from the private column header so the right subitem is
                // read.
                var spalte = Feld<ColumnHeader>(Feld<Control>(dlg, "ucHistory"), "chKundenpositionsnummer").Index;
                // The values are sorted so that row order does not matter. "10.1" without its last
                // two characters gives "10", and the empty value stays empty.
                Assert.Equal(new[] { "", "10" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(
                    System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<ListViewItem>(lv.Items), i => i.SubItems[spalte].Text), t => t)));
            }
        }
    }
}
