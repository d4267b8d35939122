/*
 * Loads a client company record (`mandant`), the current user's profile settings and the shared
 * `DmsManager.Instanz` configuration into the setup form's controls, then validates the form and
 * writes the values back. `MaskenLaden` fills the controls from these three sources. `Speichern`
 * validates the input, copies values back, pushes the DMS settings through `UpdateDmsEngineDaten`,
 * saves `mandant`, and saves the profile only if one of its fields differs from the form.
 * `Verwerfen` discards pending changes and reloads through `MaskenLaden`. `UpdateButtons` and
 * `UpdateShopwareControls` derive enabled and protected states from `IsEditiermodus`, so they need
 * to run again after the edit mode changes.
 */
#region Using

using Daten;
using Logik.Basis.Dms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.FinanzamtControls;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDms.DTOs;
using Logik.Basis.Dms.ecoDMS;
using WindowsControlLibrary;
using Daten.WebShop;
using VerweisManager = Daten.VerweisManager;

#endregion

namespace WindowsControlLibrary.Mandanten
{
    public partial class MandantEinrichtungFormular : MdiToolbarForm
    {

        #region Methoden

        /// <summary>
        /// Fills every control from `mandant`, the user profile and `DmsKonfig`. The DMS init has
        /// to happen before the ecoDMS block, which dereferences `DmsKonfig`. An unsupported SMTP
        /// authentication type throws in the middle of this method, so the DMS and Shopware
        /// sections after it are not filled.
        /// </summary>
        protected override void MaskenLaden()
        {
            tbFirma1.Text = mandant.Firma1;
            tbFirma2.Text = mandant.Firma2;
            tbNotizen.Text = mandant.Notizen;
            tbHomepage.Text = mandant.Homepage;

            anschriftsFeld1.Anschrift = mandant.Anschrift;

            tbVorwahl.Text = mandant.Vorwahl;
            tbTelefon.Text = mandant.Telefon;
            tbMail.Text = mandant.Email;
            tbFax.Text = mandant.Fax;

            ecbSprache.Text = mandant.Sprache;

            tbBasketEmail.Text = mandant.pConBasketEmail;
            tbBasketPasswort.Text = mandant.pConBasketPasswort;
            tbBasketClientID.Text = mandant.pConBasketClientID;
            tbBasketGatekeeperID.Text = mandant.pConBasketGatekeeperID;
            ztbVorstand.Text = mandant.Vorstand1;

            tbBasketEmailProfil.Text = User.Current.Profile.pConBasketEmail;
            tbBasketPasswortProfil.Text = User.Current.Profile.pConBasketPasswort;

            // The stored index is applied only when it falls inside the item range. For example,
            // with 3 items a `KonfiguratorID` of 3 leaves the current selection unchanged instead
            // of throwing.
            if (cobPConSystem.Items.Count > 0 && cobPConSystem.Items.Count > mandant.KonfiguratorID)
            {
                cobPConSystem.SelectedIndex = mandant.KonfiguratorID;
            }
            // Same range guard as above, but for the user's own configurator choice stored in the
            // profile.
            if (cobAbwKonfig.Items.Count > 0 && cobAbwKonfig.Items.Count > User.Current.Profile.KonfiguratorID)
            {
                cobAbwKonfig.SelectedIndex = User.Current.Profile.KonfiguratorID;
            }

            // DMS

            // Wenn der DMSManager noch nicht initialisiert wurde (Butler während des Setup geöffnet), dann tu das jetzt.
            if (DmsManager.Instanz.DmsKonfig == null)
            {
                // `Init` runs here so that `DmsKonfig` is set before the reads of `Server`,
                // `Port`, credentials and `DmsSystem` further down.
                DmsManager.Instanz.Init();
            }
            // `DateTimePicker` throws when a value lies outside its `MinDate`/`MaxDate` range. In
            // that case both pickers fall back to the shared `Mandant.OfflineTime` value.
            try
            {
                dateTimePicker1.Value = mandant.Offline_BeginTime;
                dateTimePicker2.Value = mandant.Offline_EndTime;
            }
            catch
            {
                dateTimePicker1.Value = Mandant.OfflineTime;
                dateTimePicker2.Value = Mandant.OfflineTime;
            }
            // The change handler is invoked directly with null arguments, so whatever it derives
            // from the two pickers is refreshed for the loaded values.
            dateTimePicker_ValueChanged(null, null);

            cobWährung.SelectedID = mandant.WährungID;
            LabelUStIDArt.ItemSelektieren(mandant.UStIDArt.ID);
            LabelSteuerNrArt.ItemSelektieren(mandant.SteuernummerArt.ID);
            // `Nitmodus` is true only when a tax-ID kind is selected and that kind is NIT. A null
            // selection yields false.
            tbUSTID.Nitmodus = LabelUStIDArt.SelektiertesItem != null && (UmsatzsteuerIDArt)LabelUStIDArt.SelektiertesItem == UmsatzsteuerIDArt.NIT;
            // These four controls share one condition on `DefaultLandID`. `Speichern` uses the
            // same test to decide whether `Wirtschaftstätigkeit` is written back.
            buQuellensteuer.Visible = mandant.DefaultLandID == 480;
            buWirtschaftstätigkeit.Visible = mandant.DefaultLandID == 480;
            lWirtschaftstätigkeit.Visible = mandant.DefaultLandID == 480;
            tbWirtschaftstätigkeit.Visible = mandant.DefaultLandID == 480;
            // Only a positive stored value is put into the control. Zero or a negative value
            // leaves the control at its current value.
            if (mandant.DefaultLandID == 480 && mandant.Wirtschaftstätigkeit > 0)
            {
                tbWirtschaftstätigkeit.Value = mandant.Wirtschaftstätigkeit;
            }
            // A non-negative ID selects the entry by its database key. A negative ID falls back to
            // showing the stored text. `Speichern` writes back the JSON of the selected item
            // rather than the ID.
            int tvzjid = mandant.TransportversicherungID;
            if (tvzjid > -1)
            {
                cobTransportversicherung.SetzeSelectedValueDBKey(tvzjid);
            }
            else
            {
                cobTransportversicherung.Text = mandant.Transportversicherung;
            }
            tbGläubigerID.Text = mandant.GläubigerID;
            tbUSTID.Text = mandant.UST_ID;
            tbWirtschaftsID.Text = mandant.Wirtschafts_ID;
            tbEORI.Text = mandant.EORI;
            tbHandelsregister.Text = mandant.Handelsregister;
            tbSteuernummer.Text = mandant.SteuerNr;
            tbFirmenkurzbez.Text = mandant.Firmenkurzbez;
            tbEnergietarif.Value = mandant.EnergieTarif;
            zcbSperre.Checked = mandant.Sperre;
            cbFirmenkurzbezAnzeigen.Checked = mandant.FirmenKurzbezAnzeigen;

            #region Logo

            // Bild anzeigen
            pictureHolder1.ImageData = mandant.ImageData;
            #endregion

            #region E-Mail

            tbSMTP_Server.Text = mandant.SMTP_Server;           
            itbSMPT_Port.Value = mandant.SMTP_Port;

            // Maps the enum to combo indices 0 to 4. `CRAMMD5`, `Digest` and any other value throw
            // `NotSupportedException`. The switch in `Speichern` is the reverse mapping, so both
            // must change together if the combo items change.
            cobSMTP_Auth.SelectedIndex = mandant.SMTP_Auth switch
            {
                SmtpMail.AuthenticationType.Anonymous => 0,
                SmtpMail.AuthenticationType.GSSAPI => 1,
                SmtpMail.AuthenticationType.Kerberos => 2,
                SmtpMail.AuthenticationType.Login => 3,
                SmtpMail.AuthenticationType.PlainText => 4,

                SmtpMail.AuthenticationType.CRAMMD5 => throw new NotSupportedException(),

                SmtpMail.AuthenticationType.Digest => throw new NotSupportedException(),

                _ => throw new NotSupportedException(),
            };

            #endregion

            #region ecoDMS

            ztbDmsAddresse.Text = DmsManager.Instanz.DmsKonfig.Server;
            ztbDmsPort.Value = DmsManager.Instanz.DmsKonfig.Port;
            tbDmsProfilUsername.Text = DmsManager.Instanz.DmsKonfig.ProfilUsername;
            tbDmsProfilPassword.Text = DmsManager.Instanz.DmsKonfig.ProfilPasswort;
            tbDmsUsername.Text = DmsManager.Instanz.DmsKonfig.Username;
            tbDmsPassword.Text = DmsManager.Instanz.DmsKonfig.Passwort;

            // Items are `KeyValuePair<object, string>` entries with `EnumWrapper` keys and are
            // matched by ID. If no ID matches, the combo keeps its previous selection.
            foreach (object item in cobDmsSystem.Items)
            {
                KeyValuePair<object, string> kvp = (KeyValuePair<object, string>)item;
                if (((EnumWrapper)kvp.Key).ID == DmsManager.Instanz.DmsKonfig.DmsSystem.ID)
                {
                    cobDmsSystem.SelectedItem = item;
                    break;
                }
            }

            cbDoppelklick.Checked = DmsManager.Instanz.DmsKonfig.IstDoppelklickSperreAktiv;
            cbAutoCadPreview.Checked = DmsManager.Instanz.DmsKonfig.AutoCadVorschauAktiv;

            // Kein Client-Objekt, da das ecoDMS nicht online erreichbar ist.
            dmsConnectionLED.Activated = DmsManager.Instanz.HatClient && DmsManager.Instanz.DmsKonfig.IstDMSAktiviert;
            // Queries the DMS server for statistics when a client exists and DMS is active, so
            // loading can wait on the network here.
            UpdateApiConnectionCount();

            UpdateDmsButtons();

            #endregion

            #region ShopwareApi

            // Shopware
            tbShopwareUrl.Text = mandant.ShopwareUri;
            tbShopwareClientID.Text = mandant.ShopwareClientID;
            tbShopwareClientSecret.Text = mandant.ShopwareClientSecret;
            tbShopwareBenutzer.Text = mandant.ShopwareBenutzer;
            tbShopwarePasswort.Text = mandant.ShopwarePasswort;
            cbShopwareAktiv.Checked = mandant.ShopwareAktiv;
            tbShopwareImportIntervall.Value = mandant.ShopwareImportIntervallMinuten;
            tbShopwareZeitabweichung.Value = mandant.ShopwareZeitabweichungSekunden;
            // The picker's checkbox stands for "a date is set". Without a stored date it is
            // unchecked and shows today so that it holds a valid value. `Speichern` turns an
            // unchecked picker back into null.
            if (mandant.ShopwareErstelldatumBestellung.HasValue)
            {
                dateShopwareErstelldatum.Checked = true;
                dateShopwareErstelldatum.Value = mandant.ShopwareErstelldatumBestellung.Value;
            }
            else
            {
                dateShopwareErstelldatum.Checked = false;
                dateShopwareErstelldatum.Value = DateTime.Now.Date;
            }
            foreach (object item in cobShopwareVersion.Items)
            {
                KeyValuePair<object, string> kvp = (KeyValuePair<object, string>)item;
                if (((EnumWrapper)kvp.Key).ID == mandant.ShopwareVersion.ID)
                {
                    cobShopwareVersion.SelectedItem = item;
                    break;
                }
            }

            // Shopware-Zugangsdaten im Profil des Nutzers
            tbShopwareClientIDProfil.Text = User.Current.Profile.ShopwareClientID;
            tbShopwareClientSecretProfil.Text = User.Current.Profile.ShopwareClientSecret;
            tbShopwareBenutzerProfil.Text = User.Current.Profile.ShopwareBenutzer;
            tbShopwarePasswortProfil.Text = User.Current.Profile.ShopwarePasswort;

            // Runs after all Shopware fields are filled, because the status shown there is
            // computed from these text boxes.
            UpdateShopwareControls();
            #endregion
        }

        /// <summary>
        /// Hands the current user and the `mandant`'s bank and card collections to the pickers, and
        /// fills the language combo from the `sprache` table using the given ID and text columns.
        /// If constructing the `Finanzamt` throws, the error is swallowed and the picker keeps
        /// whatever tax office it had.
        /// </summary>
        public void SetControlsDB()
        {
            bankverbindungPicker1.user = User;
            bankverbindungPicker1.Bankverbindungen = mandant.Bankverbindungen;
            bankverbindungPicker1.Mandantenverbindung = true;
            kreditkartenPicker1.user = User;
            kreditkartenPicker1.Kreditkarten = mandant.Kreditkarten;
            finanzamtPicker1.User = User;
            try
            {
                finanzamtPicker1.Finanzamt = new Finanzamt(mandant.Finanzamt_ID);
            }
            catch
            {
            }

            ecbSprache.SetzeInhalt("Sprache", User.Datenbankverbindung, "sprache", "glSprachID", "aSprache");
            this.ecbSprache.GesichertInitiert();
        }

        /// <summary>
        /// Turns the two offline-time pickers and `button1` on or off together. `UpdateButtons`
        /// calls this with the current edit mode.
        /// </summary>
        private void SetEnableControlsEx(bool Enabled)
        {
            dateTimePicker1.Enabled = Enabled;
            dateTimePicker2.Enabled = Enabled;
            button1.Enabled = Enabled;
        }

        /// <summary>
        /// Returns false without saving when the user has neither write permission nor the OFML
        /// profile flag. Each failed check switches to the relevant tab or focuses the field and
        /// returns false. Exceptions during validation are reported and also return false. Once
        /// validation passes, there is no further early return: fields, DMS configuration,
        /// `mandant` and, if changed, the profile are all saved.
        /// </summary>
        protected override bool Speichern()
        {
            try
            {
                if (!r_write && !User.Current.Profile.OFML)
                {
                    return false;
                }
                // Moving focus to the next control raises the focused control's
                // `Leave`/`Validating` events, so pending edits are committed before the values
                // are read below.
                SelectNextControl(this, true, true, false, true);

                // GläubigerID
                string gläubigerID = tbGläubigerID.Text;
                // An empty `GläubigerID` is allowed. A non-empty one shorter than 8 characters,
                // for example "ABC1234" with 7 characters, is rejected before the format check
                // runs.
                if (gläubigerID.Length < 8 && !string.IsNullOrEmpty(gläubigerID))
                {
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die GläubigerID muss mindesten 8 Zeichen enthalten."), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tpFaktura;
                    return false;
                }

                // NIT-Nummer prüfen
                if (!Steuerfunktionen.NitPrüfen((UmsatzsteuerIDArt)LabelUStIDArt.SelektiertesItem, anschriftsFeld1.cobLand.SelectedID, tbUSTID.Text))
                {
                    tbUSTID.Focus();
                    return false;
                }

                // Ausländerkarte prüfen
                if (!Steuerfunktionen.AusländerkartePrüfen((UmsatzsteuerIDArt)LabelUStIDArt.SelektiertesItem, anschriftsFeld1.cobLand.SelectedID, tbUSTID.Text))
                {
                    tbUSTID.Focus();
                    return false;
                }

                // The format check runs only for a non-empty ID that has already passed the length
                // check.
                if (!string.IsNullOrEmpty(gläubigerID) && !IsRestrictedPersonIdentifierSEPA(gläubigerID))
                {
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die GläubigerID besitzt das falsche Format."), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tabControl1.SelectedTab = tpFaktura;
                    return false;
                }

                // Beim Wechsel auf das Dateisystem warnen, wenn bereits Dokumente im ecoDMS vorhanden sind.
                if (DmsManager.Instanz.DmsKonfig.DmsSystem != (DmsSystem)cobDmsSystem.SelectedValue && (DmsSystem)cobDmsSystem.SelectedValue == DmsSystem.Dateisystem)
                {
                    List<int> List = DbConn.getSingleColumn_Int32(" SELECT COUNT(*) FROM ecodmsdokumente");
                    if (List != null && List.Count > 0)
                    {
                        int count = Convert.ToInt32(List[0]);
                        if (count > 0)
                        {
                            VerweisManager.SendeNachricht(count == 1 ? Sprachtools.Translate("Es ist bereits ein Dokument im ecoDMS vorhanden.") : Sprachtools.Translate("Es sind bereits {0} Dokumente im ecoDMS vorhanden.", Convert.ToInt32(List[0])), Sprachtools.S_Hinweis, MessageType: Daten.MessageType.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex);
                return false;
            }

            // The address field validates and commits its own changes before the other values are
            // copied into `mandant`.
            anschriftsFeld1.ValidateAndAcceptChanges();

            mandant.UST_ID = tbUSTID.Text;
            mandant.Wirtschafts_ID = tbWirtschaftsID.Text;
            mandant.EORI = tbEORI.Text;
            mandant.SteuerNr = tbSteuernummer.Text;
            mandant.GläubigerID = tbGläubigerID.Text;
            mandant.Handelsregister = tbHandelsregister.Text;
            mandant.WährungID = cobWährung.SelectedID;
            mandant.Finanzamt_ID = finanzamtPicker1.FinanzamtID;
            mandant.UStIDArt = (UmsatzsteuerIDArt)LabelUStIDArt.SelektiertesItem;
            mandant.SteuernummerArt = (SteuerNrArt)LabelSteuerNrArt.SelektiertesItem;
            mandant.Transportversicherung = cobTransportversicherung.SelectedZJsonItem.JSON;
            mandant.Firmenkurzbez = tbFirmenkurzbez.Text;

            mandant.SMTP_Server = tbSMTP_Server.Text;
            mandant.SMTP_Port = itbSMPT_Port.Value;

            mandant.EnergieTarif = tbEnergietarif.Value;
            mandant.Offline_EndTime = dateTimePicker2.Value;
            mandant.Offline_BeginTime = dateTimePicker1.Value;
            mandant.pConBasketEmail = tbBasketEmail.Text;
            mandant.pConBasketPasswort = tbBasketPasswort.Text;
            mandant.pConBasketClientID = tbBasketClientID.Text;
            mandant.pConBasketGatekeeperID = tbBasketGatekeeperID.Text;
            // With no selection, `SelectedIndex` is -1, which is stored as 0.
            mandant.KonfiguratorID = cobPConSystem.SelectedIndex >= 0 ? cobPConSystem.SelectedIndex : 0;
            mandant.BankverbindungenID = bankverbindungPicker1.Bankverbindungen.ID;

            // For any other country, `Wirtschaftstätigkeit` is left as it was on the record.
            if (mandant.DefaultLandID == 480)
            {
                mandant.Wirtschaftstätigkeit = tbWirtschaftstätigkeit.Value;
            }

            // Reverse of the mapping in `MaskenLaden`. Index 0, -1 or any unmapped index is saved
            // as `Anonymous`.
            switch (cobSMTP_Auth.SelectedIndex)
            {
                case 1:
                    mandant.SMTP_Auth = SmtpMail.AuthenticationType.GSSAPI;
                    break;
                case 2:
                    mandant.SMTP_Auth = SmtpMail.AuthenticationType.Kerberos;
                    break;
                case 3:
                    mandant.SMTP_Auth = SmtpMail.AuthenticationType.Login;
                    break;
                case 4:
                    mandant.SMTP_Auth = SmtpMail.AuthenticationType.PlainText;
                    break;

                default: // 0  -  Anonymous
                    mandant.SMTP_Auth = SmtpMail.AuthenticationType.Anonymous;
                    break;
            }

            #region DMS-Daten speichern
            // The DMS settings are stored through `DmsKonfig`'s own save, before `mandant.Save`
            // runs.
            UpdateDmsEngineDaten();
            #endregion

            #region Shopware
            mandant.ShopwareUri = tbShopwareUrl.Text;
            mandant.ShopwareClientID = tbShopwareClientID.Text;
            mandant.ShopwareClientSecret = tbShopwareClientSecret.Text;
            mandant.ShopwareBenutzer = tbShopwareBenutzer.Text;
            mandant.ShopwarePasswort = tbShopwarePasswort.Text;
            mandant.ShopwareVersion = (ShopwareVersion)cobShopwareVersion.SelectedValue;
            mandant.ShopwareAktiv = cbShopwareAktiv.Checked;
            mandant.ShopwareImportIntervallMinuten = tbShopwareImportIntervall.Value;
            mandant.ShopwareZeitabweichungSekunden = tbShopwareZeitabweichung.Value;
            // An unchecked picker clears the stored order creation date.
            mandant.ShopwareErstelldatumBestellung = dateShopwareErstelldatum.Checked ? dateShopwareErstelldatum.Value : null;
            #endregion

            mandant.Save();

            // Re-reads the company language for the user after the record has been written.
            mandant.ReloadMandantSprache(User);

            // Wenn die ShopwareOAuth-Daten des Logins bzw. des Konfigurators verändert werden, dann im Profil des Anwenders speichern.
            if (User.Current.Profile.pConBasketEmail != tbBasketEmailProfil.Text ||
                User.Current.Profile.pConBasketPasswort != tbBasketPasswortProfil.Text ||
                User.Current.Profile.KonfiguratorID != cobAbwKonfig.SelectedIndex ||
                User.Current.Profile.ShopwareClientID != tbShopwareClientIDProfil.Text ||
                User.Current.Profile.ShopwareClientSecret != tbShopwareClientSecretProfil.Text ||
                User.Current.Profile.ShopwareBenutzer != tbShopwareBenutzerProfil.Text ||
                User.Current.Profile.ShopwarePasswort != tbShopwarePasswortProfil.Text)
            {
                User.Current.Profile.QueryEditmode();
                User.Current.Profile.pConBasketEmail = tbBasketEmailProfil.Text;
                User.Current.Profile.pConBasketPasswort = tbBasketPasswortProfil.Text;
                // As for the company, a missing selection (-1) is stored as 0.
                User.Current.Profile.KonfiguratorID = cobAbwKonfig.SelectedIndex >= 0 ? cobAbwKonfig.SelectedIndex : 0;
                User.Current.Profile.ShopwareClientID = tbShopwareClientIDProfil.Text;
                User.Current.Profile.ShopwareClientSecret = tbShopwareClientSecretProfil.Text;
                User.Current.Profile.ShopwareBenutzer = tbShopwareBenutzerProfil.Text;
                User.Current.Profile.ShopwarePasswort = tbShopwarePasswortProfil.Text;
                User.Current.Profile.SetModified();
                User.Current.Profile.Save();
                User.Current.Profile.LeaveEditmode();
            }

            // Recomputes protection and status now that the saved values are in place.
            UpdateShopwareControls();

            return true;
        }

        /// <summary>
        /// Reads the remaining API accesses from the ecoDMS client's statistics when a client
        /// exists and DMS is active. Any exception, or an inactive DMS, shows the no-connection
        /// text instead. The label is set through `InvokeIfRequired_OBSOLETE`, so callers on other
        /// threads reach the UI thread.
        /// </summary>
        protected void UpdateApiConnectionCount()
        {
            String message;
            if (DmsManager.Instanz.HatClient && DmsManager.Instanz.DmsKonfig.IstDMSAktiviert)
            {
                try
                {
                    EcoDmsStatistics stats = DmsManager.Instanz.GetClient<EcoDmsClient>().GetStatistiken();
                    message = string.Format("{0}: {1}", Sprachtools.Translate("API-Aufrufe"), stats.VerbleibeneZugriffe);
                }
                catch
                {
                    message = Sprachtools.Translate("<Keine Verbindung zum Server>");
                }
            }
            else
            {
                message = Sprachtools.Translate("<Keine Verbindung zum Server>");
            }

            WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired_OBSOLETE(this, () => laConnectionCount.Text = message);
        }

        /// <summary>
        /// New and Delete are always hidden and disabled. In edit mode, Save and Discard are
        /// enabled only while `mandant.Modified` is true. Outside edit mode, Edit is enabled with
        /// write permission or the OFML profile flag. Printing depends on read permission in both
        /// modes.
        /// </summary>
        protected override void UpdateButtons()
        {
            tsNeu.Visible = false;
            tsNeu.Enabled = false;
            tsLöschen.Visible = false;
            tsLöschen.Enabled = false;

            if (IsEditiermodus)
            {
                tsBearbeiten.Enabled = false;
                tsSpeichern.Enabled = mandant.Modified;
                tsVerwerfen.Enabled = mandant.Modified;
                tsDrucken.Enabled = r_read;
            }
            else
            {
                tsBearbeiten.Enabled = (r_write || User.Current.Profile.OFML);
                tsSpeichern.Enabled = false;
                tsVerwerfen.Enabled = false;
                tsDrucken.Enabled = r_read;
            }
            buAktivierungDmsSchnittstelle.Enabled = IsEditiermodus;
            SetEnableControlsEx(IsEditiermodus);
        }

        /// <summary>
        /// Safe to call before DMS is set up: a null manager or configuration counts as inactive.
        /// The button's checked state and its caption flip together.
        /// </summary>
        public void UpdateDmsButtons()
        {
            bool active = DmsManager.Instanz != null && DmsManager.Instanz.DmsKonfig != null && DmsManager.Instanz.DmsKonfig.IstDMSAktiviert;
            buAktivierungDmsSchnittstelle.Checked = active;
            buAktivierungDmsSchnittstelle.Text = active ? Sprachtools.Translate("Deaktiviere DMS-Schnittstelle") : Sprachtools.Translate("Aktiviere DMS-Schnittstelle");
        }

        /// <summary>
        /// Übernimmt die Textbox-Daten in die DMS-Konfiguration und speichert diese.
        /// </summary>
        private void UpdateDmsEngineDaten()
        {
            DmsManager.Instanz.DmsKonfig.Username = tbDmsUsername.Text;
            DmsManager.Instanz.DmsKonfig.Passwort = tbDmsPassword.Text;

            DmsManager.Instanz.DmsKonfig.Server = ztbDmsAddresse.Text;
            DmsManager.Instanz.DmsKonfig.Port = ztbDmsPort.Value;

            DmsManager.Instanz.DmsKonfig.ProfilUsername = tbDmsProfilUsername.Text;
            DmsManager.Instanz.DmsKonfig.ProfilPasswort = tbDmsProfilPassword.Text;

            DmsManager.Instanz.DmsKonfig.DmsSystem = (DmsSystem)cobDmsSystem.SelectedValue;
            DmsManager.Instanz.DmsKonfig.IstDoppelklickSperreAktiv = cbDoppelklick.Checked;
            DmsManager.Instanz.DmsKonfig.AutoCadVorschauAktiv = cbAutoCadPreview.Checked;

            DmsManager.Instanz.DmsKonfig.Speichern(true, true, false);

            // After saving, choosing `Dateisystem` sets DMS to inactive and rebuilds the client.
            // For ecoDMS the activation flag is left untouched.
            if (DmsManager.Instanz.DmsKonfig.DmsSystem == DmsSystem.Dateisystem)
            {
                DmsManager.Instanz.DmsKonfig.IstDMSAktiviert = false; // Der DmsKonfig.IstDMSAktiviert soll nicht explizit auf false gesetzt werden, wenn es ecoDMS ist, wo man zwischen mit/ohne DMS umstellen kann.
                DmsManager.Instanz.InitClient();
            }
        }

        /// <summary>
        /// Stellt sicher, dass die Shopware-Controls nur fuer kompatible
        /// Shopware-Versionen aktiv sind und zeigt den Konfigurationsstatus an.
        /// </summary>
        protected void UpdateShopwareControls()
        {
            // Without a webshop licence the method returns at once, so the protection states and
            // the status label keep their current values.
            if (!hatWebshopLizenz)
            {
                return;
            }

            bool editing = IsEditiermodus;
            // Unboxes the selected item's `EnumWrapper` key, so an item must be selected when this
            // runs. Fields are editable only in edit mode with Shopware 6 selected.
            bool shopware6Selected = ((EnumWrapper)((KeyValuePair<object, string>)cobShopwareVersion.SelectedItem).Key).ID == ShopwareVersion.Shopware6.ID;
            bool enabled = editing && shopware6Selected;

            tbShopwareUrl.Protected = !enabled;
            tbShopwareClientID.Protected = !enabled;
            tbShopwareClientSecret.Protected = !enabled;
            tbShopwareBenutzer.Protected = !enabled;
            tbShopwarePasswort.Protected = !enabled;
            cbShopwareAktiv.Protected = !enabled;
            tbShopwareImportIntervall.Protected = !enabled;
            tbShopwareZeitabweichung.Protected = !enabled;
            dateShopwareErstelldatum.Enabled = enabled;
            tbShopwareClientIDProfil.Protected = !enabled;
            tbShopwareClientSecretProfil.Protected = !enabled;
            tbShopwareBenutzerProfil.Protected = !enabled;
            tbShopwarePasswortProfil.Protected = !enabled;
            // The connection test depends on the version and a non-blank URL, not on edit mode, so
            // it remains available outside editing.
            buShopwareVerbindungstest.Enabled = shopware6Selected && !string.IsNullOrWhiteSpace(tbShopwareUrl.Text);

            UpdateShopwareStatus();
        }

        /// <summary>
        /// Zeigt an, ob fuer die aktuelle Shopware-Konfiguration grundsaetzlich
        /// alle Pflichtangaben vorhanden sind.
        /// </summary>
        protected void UpdateShopwareStatus()
        {
            // A URL from the form takes precedence, otherwise the stored URI is used. Non-blank
            // profile credentials override the company ones. For example, an empty profile client
            // ID and a company client ID "abc" give "abc".
            string uri = !string.IsNullOrWhiteSpace(tbShopwareUrl.Text) ? tbShopwareUrl.Text : mandant.ShopwareUri;
            string clientId = !string.IsNullOrWhiteSpace(tbShopwareClientIDProfil.Text) ? tbShopwareClientIDProfil.Text : tbShopwareClientID.Text;
            string clientSecret = !string.IsNullOrWhiteSpace(tbShopwareClientSecretProfil.Text) ? tbShopwareClientSecretProfil.Text : tbShopwareClientSecret.Text;
            bool aktiv = cbShopwareAktiv.Checked;
            bool hatUrl = !string.IsNullOrWhiteSpace(uri);
            bool hatZugangsdaten = !string.IsNullOrWhiteSpace(clientId) && !string.IsNullOrWhiteSpace(clientSecret);
            bool konfiguriert = hatUrl && hatZugangsdaten;

            // Checks run in the order active, URL, credentials, and the first one that fails sets
            // the message. The LED is on only when the connection is active and both URL and
            // credentials are present.
            WindowsControlLibrary.Base.Helper.InvokeHelper.InvokeIfRequired_OBSOLETE(this, () =>
            {
                shopwareLED.Activated = aktiv && konfiguriert;

                if (!aktiv)
                {
                    laShopwareStatus.Text = Sprachtools.Translate("Shopware-Anbindung ist deaktiviert");
                    return;
                }

                if (!hatUrl)
                {
                    laShopwareStatus.Text = Sprachtools.Translate("Keine Shopware-URL konfiguriert");
                    return;
                }

                if (!hatZugangsdaten)
                {
                    laShopwareStatus.Text = Sprachtools.Translate("Shopware-Zugangsdaten unvollständig");
                    return;
                }

                laShopwareStatus.Text = Sprachtools.Translate("Shopware-Verbindung konfiguriert");
            });
        }

        /// <summary>
        /// With a blank profile username, both the username and the password are required. With a
        /// profile username, only the profile password is required. In both cases the address must
        /// be non-empty and the port greater than 0. For example, a profile user with an empty
        /// profile password fails even if the regular credentials are filled.
        /// </summary>
        public bool ValidateDmsDaten()
        {
            return (string.IsNullOrWhiteSpace(tbDmsProfilUsername.Text)
                ? !string.IsNullOrEmpty(tbDmsUsername.Text) && !string.IsNullOrEmpty(tbDmsPassword.Text)
                : !string.IsNullOrEmpty(tbDmsProfilPassword.Text))
                && !string.IsNullOrEmpty(ztbDmsAddresse.Text) && ztbDmsPort.Value > 0;
        }

        /// <summary>
        /// Drops pending changes on `mandant`, leaves edit mode, reloads every control from the
        /// stored values and then refreshes the toolbar. This order makes `UpdateButtons` see the
        /// non-edit state.
        /// </summary>
        protected override void Verwerfen()
        {
            mandant.Discard();
            Editiermodus(false);
            MaskenLaden();
            UpdateButtons();
        }

        #region Basket-Containerlevel Verbindung überprüfen
        /// <summary>
        /// Awaits the reachability check of the main window's panel, sets the LED from the result
        /// and returns the LED's new state.
        /// </summary>
        private async Task<bool> VerbindungstestBasket()
        {
            if (await Forms.MainWindowHelper.mainFensterlistePanel.CheckObBasketErreichbarAsync())
            {
                pConBasketLED.Activated = true;
            }
            else
            {
                pConBasketLED.Activated = false;
            }
            return pConBasketLED.Activated;

        }


        #endregion

        #endregion

        #region Ereignishandler
        /// <summary>
        /// In edit mode and not while loading, a change of bank selection saves `mandant`
        /// immediately and marks the record as changed. Only `ApplicationException` is caught and
        /// reported; other exceptions propagate.
        /// </summary>
        private void bankverbindungPicker1_AuswahlGeändert(object sender, EventArgs e)
        {
            try
            {
                if (IsLoading == false && mandant != null)
                {
                    if (IsEditiermodus)
                    {
                        mandant.Save();
                        DatensatzWurdeVerändert();
                    }
                }
            }
            catch (ApplicationException ex)
            {
                VerweisManager.SendeAusnahme(ex);
            }
        }
        #endregion

    }
}
