/*
 * Event handlers for the client setup form: they turn the ecoDMS interface on and off, test it,
 * show its licence, migrate documents into it and estimate the transfer, control the pCon.basket
 * session, keep the offline time window, and copy field input into the mandant record. Most
 * handlers share two states: the form's mandant with its IsEditiermodus flag, and the
 * DmsManager.Instanz singleton with its client and DmsKonfig. The longer DMS steps run inside a
 * ZephirProgressDialog action and reach controls through InvokeHelper. Field handlers write to
 * mandant only in edit mode, and most changes end in DatensatzWurdeVerändert or
 * mandant.SetModified.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace WindowsControlLibrary.Mandanten
{
    /// <summary>
    /// Einrichtungsdialog für Mandanten mit mehr Einstellungsoptionen
    /// </summary>
    public partial class MandantEinrichtungFormular : Base.MdiToolbarForm
    {
        private void buAktivierungDmsSchnittstelle_Click(object sender, EventArgs e)
        {
            // Switching the DMS on or off is refused while other users are logged in; the check
            // reports this itself, so the handler only returns.
            if (!User.Current.PrüfungAndereNutzerAngmeldet(Globalization.Sprachtools.Translate("DMS-Aktivierung / DMS-Deaktiverung nicht möglich"), true))
                return;

            // The button's Checked state holds the state from before the click, so a checked
            // button means the interface is on and this click turns it off; the title follows
            // that.
            var progressDlg = new Daten.ZephirProgressDialog(this, Daten.ProgressDialogTyp.Intern, buAktivierungDmsSchnittstelle.Checked ? Globalization.Sprachtools.Translate("DMS-Schnittstelle deaktivieren") : Globalization.Sprachtools.Translate("DMS-Schnittstelle aktivieren"));
            progressDlg.Run(new Action(() => {
                try
                {
                    // Activation path. An early return inside the action still runs the finally
                    // block, so the DMS buttons are refreshed even when nothing changed.
                    if (!buAktivierungDmsSchnittstelle.Checked)
                    {
                        // If a client exists and the configuration already says activated, there
                        // is nothing to do and no message is shown.
                        if (Logik.Basis.Dms.DmsManager.Instanz.HatClient && Logik.Basis.Dms.DmsManager.Instanz.DmsKonfig.IstDMSAktiviert)
                            return;

                        if (!ValidateDmsDaten())
                        {
                            Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Bitte geben Sie gültige Anmelde- und Serverdaten ein."), Globalization.Sprachtools.Translate("Eingabefehler"));
                            return;
                        }

                        // The user must confirm with Yes; any other answer leaves the
                        // configuration untouched.
                        if (Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Wenn die Schnittstelle zu ecoDMS aktiviert wird, werden in der Dokumentenverwaltung zukünftig nicht mehr die Dateipfade zu Dokumenten abgelegt. Ihre Dokumente werden im ecoDMS archiviert. Zur einfacheren Bedienung wird in Ihrem Archiv ein Status \"Fenvito\" angelegt, sowie ein neuer Hauptordner \"FENVITO Avenue\". Möchten Sie die ecoDMS-Schnittstelle jetzt aktivieren?"),
                                           null,
                                           Daten.MessageType.Question,
                                           Daten.MessageOptions.YesNo) != Daten.MessageOption.Yes)
                            return;

                        // The progress action can run away from the UI thread, so reading the
                        // form's DMS fields goes through the invoke helper.
                        Base.Helper.InvokeHelper.InvokeIfRequired_OBSOLETE(this, () => { UpdateDmsEngineDaten(); }, false);

                        // The flag is set before InitClient, so the manager's client is rebuilt
                        // after the new setting.
                        Logik.Basis.Dms.DmsManager.Instanz.DmsKonfig.IstDMSAktiviert = true;
                        Logik.Basis.Dms.DmsManager.Instanz.InitClient();
                        // Only activation updates the API connection count; deactivation skips it.
                        UpdateApiConnectionCount();
                    }
                    else
                    {
                        // Deactivation also takes over the form's DMS fields before the flag is
                        // cleared and the client is re-initialised.
                        Base.Helper.InvokeHelper.InvokeIfRequired_OBSOLETE(this, () => { UpdateDmsEngineDaten(); }, false);

                        Logik.Basis.Dms.DmsManager.Instanz.DmsKonfig.IstDMSAktiviert = false;
                        Logik.Basis.Dms.DmsManager.Instanz.InitClient();
                    }

                    // Checked is still the old state here, so its inverse is the new on/off state
                    // shown by the LED.
                    Base.Helper.InvokeHelper.InvokeIfRequired_OBSOLETE(this, () => { dmsConnectionLED.Activated = !buAktivierungDmsSchnittstelle.Checked; }, false);

                    // The message is chosen from the same old Checked value: unchecked means a
                    // connection was made, checked means it was closed.
                    string msg = !buAktivierungDmsSchnittstelle.Checked ? Globalization.Sprachtools.Translate("Verbindung zum DMS-Server wurde erfolgreich hergestellt.") : Globalization.Sprachtools.Translate("Verbindung zum DMS-Server wurde erfolgreich getrennt.");

                    // The configuration is saved only after the client was re-initialised without
                    // an exception.
                    Logik.Basis.Dms.DmsManager.Instanz.DmsKonfig.Speichern(true, true, true);

                    Daten.VerweisManager.SendeNachricht(msg);
                }
                catch (Exception ex)
                {
                    // Any failure in either path leaves the DMS switched off: flag cleared, client
                    // rebuilt and LED off, then the exception is reported.
                    Logik.Basis.Dms.DmsManager.Instanz.DmsKonfig.IstDMSAktiviert = false;
                    Logik.Basis.Dms.DmsManager.Instanz.InitClient();
                    Base.Helper.InvokeHelper.InvokeIfRequired_OBSOLETE(this, () => { dmsConnectionLED.Activated = false; }, false);

                    Daten.VerweisManager.SendeAusnahme(ex);
                }
                finally
                {
                    // Runs on success, failure and early return, so the button states always match
                    // the final configuration.
                    Base.Helper.InvokeHelper.InvokeIfRequired_OBSOLETE(this, () => { UpdateDmsButtons(); }, false);
                }
            }));
        }

        private void buArchivierungstafel_Click(object sender, EventArgs e)
        {
            try
            {
                // The mapping dialog needs an active DMS client; without one the user is told to
                // enable the interface first.
                if (!Logik.Basis.Dms.DmsManager.Instanz.HatClient)
                {
                    Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Bitte schalten sie zuerst die Schnittstelle zu einem DMS-System ein."), Globalization.Sprachtools.Translate("DMS-System nicht gefunden"));
                    return;
                }

                using (var dlg = new Forms.Basis.Dms.DmsEinstellungstafel())
                {
                    if (DialogResult.OK == dlg.ShowDialog())
                    {
                        // Each ComboBox in both panels must carry an EcoDMSDokumentArtZuordnung in
                        // its Tag; only modified mappings are saved, and only after OK. A cast
                        // failure ends up in the catch below.
                        foreach (Control ctrl in dlg.pBelegtypen.Controls)
                        {
                            if (ctrl is ComboBox && ((Daten.Basis.Dms.ecoDMS.EcoDMSDokumentArtZuordnung)ctrl.Tag).Modified)
                            {
                                ((Daten.Basis.Dms.ecoDMS.EcoDMSDokumentArtZuordnung)ctrl.Tag).Save();
                            }
                        }

                        foreach (Control ctrl in dlg.pSonst.Controls)
                        {
                            if (ctrl is ComboBox && ((Daten.Basis.Dms.ecoDMS.EcoDMSDokumentArtZuordnung)ctrl.Tag).Modified)
                            {
                                ((Daten.Basis.Dms.ecoDMS.EcoDMSDokumentArtZuordnung)ctrl.Tag).Save();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Daten.VerweisManager.SendeAusnahme(ex);
            }
        }

        /// <summary>
        /// Tests the values currently typed into the form, not the saved configuration, so a
        /// connection can be tried before activation.
        /// </summary>
        private void buEcoDmsVerbindungstest_Click(object sender, EventArgs e)
        {
            if (!ValidateDmsDaten())
            {
                Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Bitte geben Sie gültige Anmelde- und Serverdaten ein."), Globalization.Sprachtools.Translate("Eingabefehler"));
                return;
            }

            var progressDlg = new Daten.ZephirProgressDialog(this, Daten.ProgressDialogTyp.Intern, Globalization.Sprachtools.Translate("Verbindung zum DMS-Server testen"));

            progressDlg.Run(new Action(() =>
            {
                try
                {
                    // A non-blank profile user name switches both user name and password to the
                    // profile fields; the two are never mixed.
                    bool useProfileUser = !String.IsNullOrWhiteSpace(tbDmsProfilUsername.Text);

                    string username = useProfileUser ? tbDmsProfilUsername.Text : tbDmsUsername.Text;
                    string password = useProfileUser ? tbDmsProfilPassword.Text : tbDmsPassword.Text;

                    var client = new Logik.Basis.Dms.ecoDMS.EcoDmsClient(
                        Logik.Web.REST.HttpClientProvider.GetNamedClient("ecoDms", $"http://{ztbDmsAddresse.Text}:{ztbDmsPort.Value}/api/"),
                        username,
                        password);

                    client.TesteVerbindung();

                    Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Verbindungstest: Erfolgreich"));
                }
                catch (Exception ex)
                {
                    // The exception message is appended after two line breaks to the translated
                    // error text.
                    Daten.VerweisManager.SendeAusnahme(ex, Globalization.Sprachtools.Translate("Beim Verbindungsaufbau ist ein Fehler aufgetreten.") + "\n\n" + ex.Message);
                }
            }));
        }

        private void buEndSession_Click(object sender, EventArgs e)
        {
            // Only an explicit No cancels; the main window's basket web view is then
            // re-initialised.
            if (Daten.VerweisManager.SendeNachricht_OBSOLETE(Globalization.Sprachtools.Translate("Soll die pCon.basket Session wirklich geschlossen werden?"), Globalization.Sprachtools.S_Frage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
            Forms.MainWindowHelper.mainFensterlistePanel.InitBasketWebview();

            // Two empty strings overwrite the stored basket session values in the user profile.
            User.Current.Profile.SaveBasketSessionValues("", "");

            buPConEndSession.Enabled = false;
            // The start button is offered again only when the main window no longer holds a basket
            // form.
            BasketStartMöglich(Forms.MainWindowHelper.mainFensterlistePanel.pConBasketFormular == null);
        }

        private void buLizenz_Click(object sender, EventArgs e)
        {
            if (!ValidateDmsDaten())
            {
                Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Bitte geben Sie gültige Anmelde- und Serverdaten ein."), Globalization.Sprachtools.Translate("Eingabefehler"));
                return;
            }
            // The licence query uses the manager's active client, not the form fields; when the
            // manager yields no ecoDMS client, nothing is shown.
            var client = Logik.Basis.Dms.DmsManager.Instanz.GetClient<Logik.Basis.Dms.ecoDMS.EcoDmsClient>();

            if (client != null)
            {
                string[] lizenzInfos = client.GetLizenzInfos();
                var serverversion = client.GetServerVersion();

                // zeigt Lizenzinformationen
                using (var info = new Forms.Dokumentenverwaltung.Dms.EcoDmsLizenzDialog(lizenzInfos, serverversion))                
                    info.ShowDialog();                               
            }
        }

        /// <summary>
        /// Migration needs valid form data, an active DMS client and a Yes from the options dialog,
        /// checked in that order.
        /// </summary>
        private void buMigration_Click(object sender, EventArgs e)
        {
            if (!ValidateDmsDaten())
            {
                Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Bitte geben Sie gültige Anmelde- und Serverdaten ein."), Globalization.Sprachtools.Translate("Eingabefehler"));
                return;
            }

            if (!Logik.Basis.Dms.DmsManager.Instanz.HatClient)
            {
                Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Bitte schalten sie zuerst die Schnittstelle zu einem DMS-System ein."), Globalization.Sprachtools.Translate("DMS-System nicht gefunden"));
                return;
            }

            using (var migrationsOptionenDlg = new Forms.Dokumentenverwaltung.Dms.DmsMigrationOptionsDialog())
            {
                if (migrationsOptionenDlg.ShowDialog(this) != DialogResult.Yes)
                    return;
                
                var progressDialog = new Daten.ZephirProgressDialog(this, Daten.ProgressDialogTyp.Intern, Globalization.Sprachtools.Translate("Migriere DMS-Dokumente..."));
                progressDialog.Run(new Action(() => {
                    try
                    {
                        // The migrator works on the active ecoDMS client and the form's database
                        // connection; the options dialog decides whether local document references
                        // are deleted. The progress dialog is handed in so the migrator can report
                        // progress.
                        var migrator = new Logik.Basis.Dms.Migration.EcoDmsMigrator(Logik.Basis.Dms.DmsManager.Instanz.GetClient<Logik.Basis.Dms.ecoDMS.EcoDmsClient>(), DbConn, migrationsOptionenDlg.LöscheLokaleVerweise);
                        migrator.MigriereDokumentenpfade(progressDialog);
                    }
                    catch (Exception ex)
                    {
                        Daten.VerweisManager.SendeAusnahme(ex);
                    }
                }));
            }
        }

        private void buPConReset_Click(object sender, EventArgs e)
        {
            // Session values are saved before the web view is re-initialised, then the start
            // button state is refreshed.
            Forms.MainWindowHelper.mainFensterlistePanel.SaveBasketSessionValues();
            Forms.MainWindowHelper.mainFensterlistePanel.InitBasketWebview();
            
            BasketStartMöglich(Forms.MainWindowHelper.mainFensterlistePanel.pConBasketFormular == null);
        }

        private void buQuellensteuer_Click(object sender, EventArgs e)
        {
            // The withholding tax dialog edits the mandant object directly; only OK marks it
            // modified and refreshes the buttons.
            if (IsEditiermodus && mandant != null)
            {
                using (var qsd = new QuellenSteuerMandantDialog(mandant))
                {
                    if (qsd.ShowDialog(this) == DialogResult.OK)
                    {
                        mandant.SetModified();
                        UpdateButtons();
                    }
                }
            }
        }

        /// <summary>
        /// Estimates the migration effort from database row counts alone; no DMS call is made.
        /// </summary>
        private void buSchätzen_Click(object sender, EventArgs e)
        {
            if (!ValidateDmsDaten())
            {
                Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Bitte geben Sie gültige Anmelde- und Serverdaten ein."), Globalization.Sprachtools.Translate("Eingabefehler"));
                return;
            }

            if (!Logik.Basis.Dms.DmsManager.Instanz.HatClient)
            {
                Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Bitte schalten sie zuerst die Schnittstelle zu einem DMS-System ein."), Globalization.Sprachtools.Translate("DMS-System nicht gefunden"));
                return;
            }

            int anzahlApiCalls = 0;

            // Top-Level-Ordner mit Dokumenten-Belegung
            foreach (var ordner in EnumWrapper.GetValues<Daten.Basis.Dms.DmsOrdnerEnum>())
            {
                // Every folder with a document table counts, except the import documents table;
                // each row counts as one API call.
                if (!String.IsNullOrEmpty(ordner.DokTabelle) && ordner.DokTabelle != SpecialControls.Dokumentenverwaltung.DocPfad.ImportDokumente)
                {
                    // The table name comes from the enum value and is placed into the SQL text;
                    // COUNT(*) is converted to int and summed.
                    anzahlApiCalls += Convert.ToInt32(DbConn.getScalar($"SELECT COUNT(*) FROM {ordner.DokTabelle}"));
                    // Anmerkung: wird nicht überprüft, ob bereits im DMS vorhanden, da dies die API ohnehin filtert
                }
            }

            // 0.7 seconds per call, rounded up to whole seconds: 1000 calls give 700 s, shown as
            // "0h 11m 40s".
            TimeSpan gecshaetzteZeit = TimeSpan.FromSeconds((int)Math.Ceiling((0.7f * anzahlApiCalls))); // ~0,35s für den ersten Aufruf, 0,02 für weitere - gerundet auf 0,7s
            string zeitschaetzung = String.Format("{0}h {1}m {2}s", gecshaetzteZeit.Hours, gecshaetzteZeit.Minutes, gecshaetzteZeit.Seconds);

            Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Geschätzte Anzahl benötigter Aufrufe: {0}", anzahlApiCalls)
                + "\r\n" + Globalization.Sprachtools.Translate("Geschätzte Dauer der Übertragung: {0}", zeitschaetzung),
                Globalization.Sprachtools.Translate("Hinweis"));

            // The estimate is also kept in two labels on the form, which become visible from this
            // point on.
            laCallsGebraucht.Visible = true;
            laCallsGebraucht.Text = Globalization.Sprachtools.Translate("Benötigte Aufrufe: {0}", anzahlApiCalls);
            laZeitGebraucht.Visible = true;
            laZeitGebraucht.Text = Globalization.Sprachtools.Translate("Vorraussichtlich benötigte Zeit: {0}", zeitschaetzung);
        }

        private void buStartBasket_Click(object sender, EventArgs e)
        {
            // Starting reuses the main window's own basket label handler, then the start button
            // state is refreshed.
            Forms.MainWindowHelper.mainFensterlistePanel.laPConBasket_Click(sender, e);
            BasketStartMöglich(Forms.MainWindowHelper.mainFensterlistePanel.pConBasketFormular == null);
        }

        /// <summary>
        /// In edit mode both pickers get the same value, so the shown lock duration becomes zero,
        /// and the record is marked changed.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (IsEditiermodus)
            {
                dateTimePicker1.Value = Mandant.OfflineTime;
                dateTimePicker2.Value = Mandant.OfflineTime;
                DatensatzWurdeVerändert();
            }
        }

        /// <summary>
        /// Only success is announced here; failure reporting is left to VerbindungstestBasket.
        /// </summary>
        private async void buVerbindungstest_Click(object sender, EventArgs e)
        {
            var success = await VerbindungstestBasket();
            if (success)
            {
                Daten.VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Verbindungstest: Erfolgreich"));
            }
            
        }

        private void cbAutoCadPreview_CheckedChanged(object sender, EventArgs e)
        {
            // The warning appears only when enabling in edit mode. Answering No unchecks the box;
            // if that raises this handler again, Checked is false and no second prompt follows.
            if (cbAutoCadPreview.Checked && IsEditiermodus)
            {
                if (Daten.VerweisManager.SendeNachricht_OBSOLETE(Globalization.Sprachtools.Translate("Für die Vorschau einer AutoCAD-Datei (*.dwg) wird immer ein API-Aufruf pro Vorschau benötigt. Möchten Sie die Vorschau aktivieren?"), Globalization.Sprachtools.Translate("Hinweis"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    cbAutoCadPreview.Checked = false;
            }
        }

        private void cbFirmenkurzbezAnzeigen_CheckedChanged(object sender, EventArgs e)
        {
            // With the demo dongle, or outside edit mode, the check box change is not written to
            // mandant.
            if (!CallaTia.Lizenzen.IsFenvitoDemoDongle && IsEditiermodus)
                mandant.FirmenKurzbezAnzeigen = cbFirmenkurzbezAnzeigen.Checked;
        }

        private void cobDmsSystem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The whole DMS tab is editable for every system except the file system; the general
            // group box inside it is then set again from edit mode, so the second call wins there.
            ZephirDialogHelper.SetEditable(tpDMS, (cobDmsSystem.SelectedValue as Daten.Basis.Dms.DmsSystem) != Daten.Basis.Dms.DmsSystem.Dateisystem);
            ZephirDialogHelper.SetEditable(groupBoxDmsAllgemein, IsEditiermodus);
            // The licence button is only enabled when ecoDMS is selected.
            buecoDmsLizenz.Enabled = (cobDmsSystem.SelectedValue as Daten.Basis.Dms.DmsSystem) == Daten.Basis.Dms.DmsSystem.EcoDMS;            
            UpdateDmsButtons();
        }

        private void cobShopwareVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guarded by IsLoading, so filling the combo box while loading neither updates the
            // Shopware controls nor marks the record as changed.
            if (mandant != null && !IsLoading)
            {
                UpdateShopwareControls();

                DatensatzWurdeVerändert();
            }
            return;
        }

        /// <summary>
        /// A null sender means a direct call while the form is being filled: the duration label is
        /// updated, but mandant is left alone.
        /// </summary>
        private void dateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            if (IsEditiermodus || sender == null)
            {
                var sDate = dateTimePicker1.Value;
                var eDate = dateTimePicker2.Value;

                // Days are added to the end until it is not before the start, e.g. start 22:00 and
                // end 06:00 on the same day give end 06:00 the next day.
                while (sDate > eDate) // sehr lange Sperrzeiten machen Probleme, wenn der Nutzer mal eines der beiden Felder anfasst, deswegen korrigieren
                {
                    eDate = eDate.AddDays(1);
                }

                // The span is turned into a DateTime only to format hours and minutes: 22:00 to
                // 06:00 shows "08:00".
                var duration = new DateTime(eDate.Subtract(sDate).Ticks);
                var str = duration.ToString("HH:mm");

                label25.Text = str;
                // A zero duration greys out the label.
                label25.Enabled = str != "00:00";

                if (sender != null) // wir wollen nicht beim Datenbankaufbau was verändern
                {
                    mandant.Offline_BeginTime = sDate;
                    mandant.Offline_EndTime = eDate;

                    DatensatzWurdeVerändert();
                }
            }
        }

        private void ecbSprache_Validating(object sender, CancelEventArgs e)
        {
            if (IsEditiermodus)
            {
                // The language is stored as the database key of the selected entry.
                mandant.SprachID = ecbSprache.LadeSelectedValueDBKey();
            }
        }

        private void LabelUStIDArt_SelectedIndexChanged(object sender, EventArgs e)
        {
            // NIT mode on the tax ID box is on only when an item is selected and it is the NIT
            // type.
            tbUSTID.Nitmodus = LabelUStIDArt.SelektiertesItem != null && (Belege.UmsatzsteuerIDArt)LabelUStIDArt.SelektiertesItem == Belege.UmsatzsteuerIDArt.NIT;
        }

        /// <summary>
        /// Closing calls the base first, then re-enables the timer thread when the form's
        /// disableTimer flag is set.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (disableTimer)
            {
                WindowsControlLibrary.Misc.TimerThreadManager.EnableTimer();
            }
        }

        /// <summary>
        /// The record is marked changed before the image is copied, then bildTag is updated from
        /// its old value and the new image.
        /// </summary>
        private void pictureHolder1_ContentChanged(object sender, EventArgs e)
        {
            DatensatzWurdeVerändert();
            mandant.SetModified();
            mandant.ImageData = pictureHolder1.ImageData;
            // No image sets bildTag 3. With an image, 0 becomes 1, 3 or higher becomes 2, and 1, 2
            // or negative values stay as they are.
            if (mandant.ImageData == null)
            {
                mandant.bildTag = 3;
                return;
            }
            else
            {
                if (mandant.bildTag == 0)
                {
                    mandant.bildTag = 1;
                    return;
                }
                else if (mandant.bildTag >= 3)
                {
                    mandant.bildTag = 2;
                    return;
                }
                return;
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting the OFML tab starts the basket connection test without waiting for its
            // result.
            if (tabControl1.SelectedTab == tabOFML)
            {
                VerbindungstestBasket().GetAwaiter();
            }
        }

        /// <summary>
        /// The Validating handlers below copy their text into the matching mandant field only in
        /// edit mode, when focus leaves the control.
        /// </summary>
        private void tbFax_Validating(object sender, CancelEventArgs e)
        {
            if (IsEditiermodus)
            {
                mandant.Fax = tbFax.Text;
            }
        }

        private void tbFirma1_Validating(object sender, CancelEventArgs e)
        {
            if (IsEditiermodus)
            {
                mandant.Firma1 = tbFirma1.Text;
            }
        }

        private void tbFirma2_Validating(object sender, CancelEventArgs e)
        {
            if (IsEditiermodus)
            {
                mandant.Firma2 = tbFirma2.Text;
            }
        }

        private void tbHomepage_Validating(object sender, CancelEventArgs e)
        {
            if (IsEditiermodus)
            {
                mandant.Homepage = tbHomepage.Text;
            }
        }

        private void tbMail_Validating(object sender, CancelEventArgs e)
        {
            if (IsEditiermodus)
            {
                mandant.Email = tbMail.Text;
            }
        }

        private void tbNotizen_Validating(object sender, CancelEventArgs e)
        {
            if (IsEditiermodus)
            {
                mandant.Notizen = tbNotizen.Text;
            }
        }

        private void tbTelefon_Validating(object sender, CancelEventArgs e)
        {
            if (IsEditiermodus)
            {
                mandant.Telefon = tbTelefon.Text;
            }
        }

        private void tbVorwahl_Validating(object sender, CancelEventArgs e)
        {
            if (IsEditiermodus)
            {
                mandant.Vorwahl = tbVorwahl.Text;
            }
        }

        private void zcbSperre_CheckedChanged(object sender, EventArgs e)
        {
            // Like the short name check box, the lock flag is not written with the demo dongle.
            if (!CallaTia.Lizenzen.IsFenvitoDemoDongle && IsEditiermodus)
                mandant.Sperre = zcbSperre.Checked;
        }

        private void ztbVorstand_Validating(object sender, CancelEventArgs e)
        {
            if (IsEditiermodus)
            {
                mandant.Vorstand1 = ztbVorstand.Text;
            }
        }

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer's component container is disposed first, only when disposing, then the
            // base form releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
