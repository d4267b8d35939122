/*
 * Shows and edits the settings of the current tenant record in a tabbed MDI form: company data,
 * billing, mail server, document management, basket and webshop. The constructor takes
 * `Mandant.Current` and clears its modified state. It then fills the combo boxes, removes or
 * prepares tabs depending on licenses and loads the record into the controls. The form opens
 * read-only. `Datensatz` hands the same tenant object to the base form, so the base class's edit
 * and save flow works on it. `Bearbeiten` turns on edit mode and unlocks parts of the form
 * according to the user's write right, admin role and profile flag. `Editiermodus` refreshes the
 * DMS, webshop and basket controls whenever the mode changes.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using CallaTia.Basis;
using IntegerTextBox = WindowsControlLibrary.SpecialControls.IntegerTextBox;
using TextBox = System.Windows.Forms.TextBox;

namespace WindowsControlLibrary.Mandanten
{
    public partial class MandantEinrichtungFormular : MdiToolbarForm
    {
        #region private Felder
        /// <summary>
        /// Tenant captured once in the constructor. All loading works on this instance, and
        /// `Datensatz` returns it to the base form.
        /// </summary>
        readonly Mandant mandant;
        /// <summary>
        /// True when the current user has write access to the system-admin role. When false,
        /// `Bearbeiten` keeps the DMS system and its credentials protected.
        /// </summary>
        private readonly bool adminModus;
        /// <summary>
        /// Set only when the constructor was asked to disable the session timer, right before
        /// `TimerThreadManager.DisableTimer` is called.
        /// </summary>
        private readonly bool disableTimer;
        /// <summary>
        /// Read right taken from `this.User.Rechte` after `InitForm`. It stays false when the
        /// constructor returns early because no user is logged in.
        /// </summary>
        private readonly bool r_read;
        /// <summary>
        /// Write right from the same source. `Bearbeiten` uses it to decide whether editing is
        /// allowed and which group boxes become editable.
        /// </summary>
        private readonly bool r_write;
        /// <summary>
        /// Set from the webshop license count. When it is false, the webshop tab page is removed
        /// from `tabControl1` during construction.
        /// </summary>
        private bool hatWebshopLizenz;
        #endregion

        #region Steuerelemente
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds all tab pages; `InitForm` receives it. The webshop page may be removed from it at
        /// runtime, so its page set can differ from the designer's.
        /// </summary>
        private WindowsControlLibrary.BaseControls.FenvitoTabControl tabControl1;
        private System.Windows.Forms.GroupBox groupBox1;
        private WindowsControlLibrary.AnschriftControls.AnschriftControl anschriftsFeld1;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbFirma2;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbFirma1;
        private WindowsControlLibrary.BaseControls.ZephirLabel laSprache;
        private WindowsControlLibrary.BaseControls.ZephirLabel laFirma2;
        private WindowsControlLibrary.BaseControls.ZephirLabel laFirma1;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbFax;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbTelefon;
        private WindowsControlLibrary.BaseControls.ZephirLabel laHome;
        private WindowsControlLibrary.BaseControls.ZephirLabel laFax;
        private WindowsControlLibrary.BaseControls.ZephirLabel laNotitz;
        private WindowsControlLibrary.BaseControls.ZephirLabel laMail;
        private WindowsControlLibrary.BaseControls.ZephirLabel laTelefon;
        private WindowsControlLibrary.SpecialControls.PictureHolder pictureHolder1;
        private System.Windows.Forms.TabPage tpAllgemein;
        private System.Windows.Forms.TabPage tpFaktura;
        private System.Windows.Forms.GroupBox gbZahlung;
        private WindowsControlLibrary.BaseControls.ZephirLabel laKreditk;
        private WindowsControlLibrary.BaseControls.ZephirLabel laBank;
        private WindowsControlLibrary.BankenControls.KontenControls.BankverbindungIBANPicker bankverbindungPicker1;
        private WindowsControlLibrary.BankenControls.KreditkartenControls.KreditkartenPicker kreditkartenPicker1;
        private WindowsControlLibrary.BaseControls.ZephirCheckBox zcbSperre;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbHomepage;
        private WindowsControlLibrary.SpecialControls.EditableComboBox ecbSprache;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbNotizen;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbVorwahl;
        private System.Windows.Forms.GroupBox groupBox5;
        private WindowsControlLibrary.BaseControls.ZephirLabel label1;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbAGB;
        private System.Windows.Forms.GroupBox groupBox4;
        private WindowsControlLibrary.BaseControls.ZephirComboBox cobWährung;
        private WindowsControlLibrary.BaseControls.ZephirLabel laWährung;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbUSTID;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbSteuernummer;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbHandelsregister;
        private WindowsControlLibrary.BaseControls.ZephirLabel label15;
        private WindowsControlLibrary.BaseControls.ZephirLabel label16;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbFirmenkurzbez;
        private WindowsControlLibrary.BaseControls.ZephirLabel label8;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbUnternehmensart;
        private WindowsControlLibrary.BaseControls.ZephirLabel label17;
        private WindowsControlLibrary.SpecialControls.EditableComboBox cobTransportversicherung;
        private System.Windows.Forms.TabPage tpServer;
        private System.Windows.Forms.GroupBox groupBox6;
        private WindowsControlLibrary.BaseControls.ZephirLabel label18;
        private WindowsControlLibrary.BaseControls.ZephirLabel label19;
        private WindowsControlLibrary.SpecialControls.IntegerTextBox itbSMPT_Port;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbSMTP_Server;
        private WindowsControlLibrary.BaseControls.ZephirLabel label20;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private WindowsControlLibrary.BaseControls.ZephirLabel label22;
        private WindowsControlLibrary.BaseControls.ZephirLabel label10;
        private WindowsControlLibrary.BaseControls.ZephirLabel label23;
        private WindowsControlLibrary.SpecialControls.DecimalTextBox tbEnergietarif;
        private WindowsControlLibrary.BaseControls.ZephirLabel zephirLabel1;
        /// <summary>
        /// Its items are added in code, not in the designer: five translated authentication choices
        /// in a fixed order.
        /// </summary>
        private WindowsControlLibrary.BaseControls.ZephirComboBox cobSMTP_Auth;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.DateTimePicker dateTimePicker2;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label28;
        private WindowsControlLibrary.SpecialControls.EMailTextBox tbMail;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbGläubigerID;
        private WindowsControlLibrary.BaseControls.ZephirLabel lGläubigerID;
        private WindowsControlLibrary.BaseControls.ZephirLabel zephirLabel2;
        private WindowsControlLibrary.BaseControls.ZephirListBoxLabel LabelUStIDArt;
        private WindowsControlLibrary.BaseControls.ZephirListBoxLabel LabelSteuerNrArt;
        private WindowsControlLibrary.BaseControls.ZephirButton buQuellensteuer;
        private WindowsControlLibrary.BaseControls.ZephirButton buWirtschaftstätigkeit;
        private WindowsControlLibrary.SpecialControls.IntegerTextBox tbWirtschaftstätigkeit;
        private WindowsControlLibrary.BaseControls.ZephirLabel lWirtschaftstätigkeit;
        private WindowsControlLibrary.FinanzamtControls.FinanzamtPicker finanzamtPicker1;
        private WindowsControlLibrary.BaseControls.ZephirCheckBox cbFirmenkurzbezAnzeigen;
        private System.Windows.Forms.TabPage tpDMS;
        private System.Windows.Forms.GroupBox groupBox17;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbDmsPassword;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbDmsUsername;
        private System.Windows.Forms.Label label3;
        private WindowsControlLibrary.SpecialControls.IntegerTextBox ztbDmsPort;
        private System.Windows.Forms.Label label14;
        private WindowsControlLibrary.BaseControls.ZephirTextBox ztbDmsAddresse;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.GroupBox groupBox20;
        private WindowsControlLibrary.BaseControls.ZephirButton buecoDmsLizenz;
        private WindowsControlLibrary.BaseControls.ZephirCheckBox buAktivierungDmsSchnittstelle;
        private System.Windows.Forms.GroupBox groupBox24;
        private System.Windows.Forms.Label laConnectionCount;
        private System.Windows.Forms.Label label7;
        private WindowsControlLibrary.BaseControls.ZephirButton buEcoDmsVerbindungstest;
        private WindowsControlLibrary.BaseControls.ZephirButton buArchivierungstafel;
        private System.Windows.Forms.GroupBox groupBox2;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbDmsProfilPassword;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label21;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbDmsProfilUsername;
        private System.Windows.Forms.GroupBox groupBoxDmsAllgemein;
        private WindowsControlLibrary.BaseControls.ZephirComboBox cobDmsSystem;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox gbDatenmigration;
        private System.Windows.Forms.Label laZeitGebraucht;
        private System.Windows.Forms.Label laCallsGebraucht;
        private WindowsControlLibrary.BaseControls.ZephirButton buMigration;
        private WindowsControlLibrary.BaseControls.ZephirButton buSchätzen;
        private Forms.Dokumentenverwaltung.Dms.LED dmsConnectionLED;
        private WindowsControlLibrary.BaseControls.ZephirLabel lWirtschaftsID;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbWirtschaftsID;
        private System.Windows.Forms.TabPage tabOFML;
        private WindowsControlLibrary.BaseControls.ZephirLabel lVorstand1;
        private WindowsControlLibrary.BaseControls.ZephirCheckBox cbAutoCadPreview;
        private WindowsControlLibrary.BaseControls.ZephirCheckBox cbDoppelklick;
        private WindowsControlLibrary.BaseControls.ZephirTextBox ztbVorstand;
        private System.Windows.Forms.GroupBox gbVerbindung;
        private System.Windows.Forms.GroupBox gbStatus;
        private Forms.Dokumentenverwaltung.Dms.LED pConBasketLED;
        private System.Windows.Forms.Label laBasketstatus;
        private System.Windows.Forms.Button buStartBasket;
        private System.Windows.Forms.Button buVerbindungstest;
        private System.Windows.Forms.GroupBox gbpConEinstellungen;
        private System.Windows.Forms.GroupBox gbBasketAbweichend;
        private Forms._BaseControls.TextBox.FenvitoPasswortTextbox tbBasketPasswortProfil;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbBasketEmailProfil;
        private System.Windows.Forms.Label laBasketPasswortProfil;
        private System.Windows.Forms.Label laBasketEmailProfil;
        private Forms._BaseControls.TextBox.FenvitoPasswortTextbox tbBasketClientID;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbBasketEmail;
        private Forms._BaseControls.TextBox.FenvitoPasswortTextbox tbBasketGatekeeperID;
        private Forms._BaseControls.TextBox.FenvitoPasswortTextbox tbBasketPasswort;
        private System.Windows.Forms.Label laBasketPasswort;
        private System.Windows.Forms.Label laBasketGatekeeperID;
        private System.Windows.Forms.Label laBasketEmail;
        private System.Windows.Forms.Label laBasketClientID;
        private System.Windows.Forms.GroupBox gbAllgemein;
        private WindowsControlLibrary.BaseControls.ZephirComboBox cobPConSystem;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox gbAbwKonfig;
        private WindowsControlLibrary.BaseControls.ZephirComboBox cobAbwKonfig;
        private System.Windows.Forms.Label laAbwKonfig;
        private System.Windows.Forms.Button buPConClose;
        private System.Windows.Forms.Button buPConEndSession;
        private WindowsControlLibrary.BaseControls.ZephirLabel lEORI;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbEORI;
        private System.Windows.Forms.TabPage tpShopware;
        private System.Windows.Forms.GroupBox gbShopwareVerbindung;
        private System.Windows.Forms.GroupBox gbShopwareEinstellungen;
        private System.Windows.Forms.GroupBox gbShopwareAllgemein;
        private System.Windows.Forms.GroupBox gbShopwareProfilAbweichend;
        private WindowsControlLibrary.BaseControls.ZephirComboBox cobShopwareVersion;
        private System.Windows.Forms.Label laShopwareVersion;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbShopwareUrl;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbShopwareClientID;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbShopwareBenutzer;
        private Forms._BaseControls.TextBox.FenvitoPasswortTextbox tbShopwareClientSecret;
        private Forms._BaseControls.TextBox.FenvitoPasswortTextbox tbShopwarePasswort;
        private System.Windows.Forms.Label laShopwareUrl;
        private System.Windows.Forms.Label laShopwareClientID;
        private System.Windows.Forms.Label laShopwareClientSecret;
        private System.Windows.Forms.Label laShopwareBenutzer;
        private System.Windows.Forms.Label laShopwarePasswort;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbShopwareClientIDProfil;
        private Forms._BaseControls.TextBox.FenvitoPasswortTextbox tbShopwareClientSecretProfil;
        private WindowsControlLibrary.BaseControls.ZephirTextBox tbShopwareBenutzerProfil;
        private Forms._BaseControls.TextBox.FenvitoPasswortTextbox tbShopwarePasswortProfil;
        private System.Windows.Forms.Label laShopwareClientIDProfil;
        private System.Windows.Forms.Label laShopwareClientSecretProfil;
        private System.Windows.Forms.Label laShopwareBenutzerProfil;
        private System.Windows.Forms.Label laShopwarePasswortProfil;
        private WindowsControlLibrary.BaseControls.ZephirButton buShopwareVerbindungstest;
        private Forms.Dokumentenverwaltung.Dms.LED shopwareLED;
        private System.Windows.Forms.Label laShopwareStatus;
        private WindowsControlLibrary.BaseControls.ZephirCheckBox cbShopwareAktiv;
        private WindowsControlLibrary.SpecialControls.DecimalTextBox tbShopwareImportIntervall;
        private System.Windows.Forms.Label laShopwareImportIntervall;
        private WindowsControlLibrary.SpecialControls.DecimalTextBox tbShopwareZeitabweichung;
        private System.Windows.Forms.Label laShopwareZeitabweichung;
        private System.Windows.Forms.DateTimePicker dateShopwareErstelldatum;
        private System.Windows.Forms.Label laShopwareErstelldatum;
        #endregion

        #region Konstruktor

        /// <summary>
        /// Mandanten-Einrichtungsdialog.
        /// </summary>
        /// <param name="User">Benutzer.</param>
        /// <param name="DisableTimer">Disables the PCon session timer</param>
        public MandantEinrichtungFormular(User User, bool DisableTimer = false) : base(User, LizenzTyp.Mandant, Rolle.System_Mandant_Admin)
        {
            // The form edits the shared current tenant object itself, not a copy made here, so
            // edits act on that same instance.
            mandant = Mandant.Current;

            // Clears the modified state before any control is created or loaded. Any later
            // modification then comes from work done in this dialog.
            mandant.SetUnmodified();

            // Must run before anything below touches a control field. Until this call every
            // control field is still null.
            InitializeComponent();

            // Without a logged-in user the form keeps only its designer controls. No lists are
            // filled, no rights are read and no record is loaded, so all rights fields stay false.
            if (User.Current == null)
                return;
            // Adds the display texts in the order none, automatic, CRAM-MD5, LOGIN, PLAIN. Each
            // entry goes through `Sprachtools.Translate` first.
            cobSMTP_Auth.Items.AddRange(new object[]
                                        {
                                            Sprachtools.Translate("Keine"),
                                            Sprachtools.Translate("Automatisch"),
                                            Sprachtools.Translate("CRAM-MD5"),
                                            Sprachtools.Translate("LOGIN"),
                                            Sprachtools.Translate("PLAIN")
                                        });
            // Checked separately from the tenant-admin role passed to the base constructor. This
            // flag is the stricter system-admin write right.
            adminModus = WindowsControlLibrary.Benutzerverwaltung.User.Current
                        .RollePermission(Rolle.System_Admin,RolleAccess.WriteX);
            InitForm(null,tabControl1);
            // Rights are read only after `InitForm`, from the `User` instance held by the base
            // form.
            Rechte rechte = this.User.Rechte;
            r_read = rechte.HasPermission(RechteAccess.ReadAccess);
            r_write = rechte.HasPermission(RechteAccess.WriteAccess);

            // Fills the list box label with the values of the VAT ID type enum, and the next line
            // does the same with the tax number type enum.
            this.LabelUStIDArt.Itemssetzen(typeof(WindowsControlLibrary.Belege.UmsatzsteuerIDArt));
            this.LabelSteuerNrArt.Itemssetzen(typeof(WindowsControlLibrary.Belege.SteuerNrArt));
            // Change handlers are installed before `MaskenLaden` fills the controls.
            ChangedHandlerInstallieren(this);
            // The filter `WaehrungID<>0` keeps the row with ID 0 out of the currency list.
            this.cobWährung.Laden("aKuerzel","WaehrungID","Waehrung","WaehrungID<>0",false,"");
            cobTransportversicherung.SetzeInhalt("Transportversicherung",
                                                 DbConn,"transportversicherung","TransportversicherungID",
                                                 "aTransportversicherung");
            // Shows the currency symbol beside the energy tariff box. If `WKZ` is empty, the short
            // name `Kurzbez` is shown instead, e.g. WKZ "" with Kurzbez "EUR" gives "EUR".
            label23.Text=(Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez );
            // Only when the caller passes true is the timer turned off and the flag recorded. The
            // default false leaves the timer running.
            if (DisableTimer)
            {
                disableTimer = true;
                TimerThreadManager.DisableTimer();
            }

            cobPConSystem.InitItems(EnumWrapper.GetValues<Daten.Basis.PConBasket.PConBasketSystem>()
                .Where(w => CallaTia.Lizenzen.GetLicenseCount(LizenzTyp.PCon) > 0), false);
            cobAbwKonfig.InitItems(EnumWrapper.GetValues<Daten.Basis.PConBasket.PConBasketSystem>()
                .Where(w => CallaTia.Lizenzen.GetLicenseCount(LizenzTyp.PCon) > 0), false);

            // Ending a session is only offered when the main window's basket panel is initialized
            // and the user profile holds a non-empty session ID.
            buPConEndSession.Enabled = Forms.MainWindowHelper.mainFensterlistePanel.pConInitialized && !string.IsNullOrEmpty(User.Current.Profile.pConBasketSessionID);

            // Every DMS system except `EcoDMS` is always listed. `EcoDMS` appears only when at
            // least one DMS integration license exists.
            cobDmsSystem.InitItems(EnumWrapper.GetValues<Daten.Basis.Dms.DmsSystem>()
                .Where(w => CallaTia.Lizenzen.GetLicenseCount(LizenzTyp.DmsIntegration) > 0 || w != Daten.Basis.Dms.DmsSystem.EcoDMS), false);

            // With `readWrite` fixed to true, the migration group is shown and the shared DMS
            // username and password boxes are writable. The profile-specific credential boxes are
            // locked with `ProtectedSperre` regardless.
            bool readWrite = true;
            this.gbDatenmigration.Visible = readWrite;
            this.tbDmsUsername.ReadOnly = !readWrite;
            this.tbDmsPassword.ReadOnly = !readWrite;
            this.tbDmsProfilUsername.ProtectedSperre = true;
            this.tbDmsProfilPassword.ProtectedSperre = true;

            UpdateDmsButtons();
            // Writes the DMS client state to the trace output. If `GetClient` returns null, the
            // `?.` operator adds nothing after the label.
            Trace.WriteLine("Dms-Engine-Status: " + Logik.Basis.Dms.DmsManager.Instanz.GetClient<Logik.Basis.Dms.ecoDMS.EcoDmsClient>()?.ToStringEx());
            // The activation check box is always disabled here.
            this.buAktivierungDmsSchnittstelle.Enabled = false;
            // The license button is enabled only while the selected value is the `EcoDMS` system.
            // The `as` cast gives null when the selected value is not a `DmsSystem`.
            this.buecoDmsLizenz.Enabled = (cobDmsSystem.SelectedValue as Daten.Basis.Dms.DmsSystem == Daten.Basis.Dms.DmsSystem.EcoDMS);

            toolTip.SetToolTip(this.buSchätzen, Sprachtools.Translate("Ermittelt die benötigten Aufrufe und geschätze Übertragungszeit, um alle Dokumente aus der lokalen ZEPHIR-Dokumentenverwaltung zum DMS zu übertragen."));
            toolTip.SetToolTip(this.buMigration, Sprachtools.Translate("Überträgt Dateien und Ordner aus der lokalen ZEPHIR-Dokumentenverwaltung. Orderstruktur- und Hierarchie werden dabei beibehalten."));

            this.hatWebshopLizenz = CallaTia.Lizenzen.GetLicenseCount(LizenzTyp.Webshop) > 0;
            // Without a webshop license the tab page is removed entirely, so none of its controls
            // can be seen or edited.
            if (!this.hatWebshopLizenz)
            {
                this.tabControl1.TabPages.Remove(this.tpShopware);
            }
            else
            {
                // Fills the version combo with every webshop version enum value before the status
                // is refreshed.
                this.cobShopwareVersion.InitItems(EnumWrapper.GetValues<Daten.WebShop.ShopwareVersion>(), false);

                UpdateShopwareStatus();
            }

            // The order matters. The tenant language is reloaded first, then `SetControlsDB` and
            // `MaskenLaden` fill the controls. Only then is edit mode switched off and the buttons
            // updated.
            mandant.ReloadMandantSprache(this.User);
            SetControlsDB();
            MaskenLaden();
            Editiermodus(false);
            UpdateButtons();
            // The basket can only be started while the main window has no basket form open, that
            // is while `pConBasketFormular` is null.
            BasketStartMöglich(Forms.MainWindowHelper.mainFensterlistePanel.pConBasketFormular == null);

        }
        #endregion

        #region Überschriebene Methoden

        /// <summary>
        /// The base form reads and saves through this property, so it always works on the tenant
        /// captured in the constructor.
        /// </summary>
        protected override DatabaseLibrary.Base.IDatensatz Datensatz
        {
            get
            {
                return mandant;
            }
        }
        #endregion

        /// <summary>
        /// Central setter for the start button. The constructor and `Editiermodus` both call it
        /// with the result of the same open-basket-form check.
        /// </summary>
        private void BasketStartMöglich(bool Möglich)
        {
            buStartBasket.Enabled = Möglich;
        }

        /// <summary>
        /// Entry point for switching the form into edit mode. It leaves the form unchanged when
        /// editing is not permitted.
        /// </summary>
        protected override void Bearbeiten()
        {
            // The early return applies only to users whose profile lacks the `OFML` flag. For them
            // it triggers when already editing or without write right. A user with the flag always
            // goes on, even without write right or when the form is already editing.
            if ((IsEditiermodus || !r_write) && !User.Current.Profile.OFML)
                return;
            Editiermodus(true);
            // These three group boxes follow the write right: editable with write access, locked
            // without it.
            ZephirDialogHelper.SetEditable(groupBox4, r_write);
            ZephirDialogHelper.SetEditable(groupBox6, r_write);
            ZephirDialogHelper.SetEditable(groupBox8, r_write);

            // For a flagged user without write right, every control placed directly on each tab
            // page is locked. Then only the two groups for the deviating basket configuration and
            // the deviating basket credentials are reopened. Such a user can change those basket
            // settings and nothing else.
            if (User.Current.Profile.OFML && !r_write)
            {
                foreach (TabPage tabPage in this.tabControl1.TabPages)
                    foreach (Control c in tabPage.Controls)
                        ZephirDialogHelper.SetEditable(c, false);
                ZephirDialogHelper.SetEditable(gbAbwKonfig, true);
                ZephirDialogHelper.SetEditable(gbBasketAbweichend, true);
            }
            // Buttons are refreshed after the editability changes, so they reflect the final
            // state.
            UpdateButtons();

            //Systemeinstellungen

            buWirtschaftstätigkeit.Protected = true;

            // Without system-admin write right, the DMS system choice and the shared DMS
            // credentials stay protected even in edit mode.
            if (!adminModus)
            {
                this.cobDmsSystem.Protected = true;
                this.tbDmsUsername.Protected = true;
                this.tbDmsPassword.Protected = true;
                
            }
        }

        /// <summary>
        /// Called with true by `Bearbeiten` and with false by the constructor and
        /// `LeereMaskeLaden`. It always refreshes the webshop controls and the basket start button.
        /// </summary>
        protected override void Editiermodus(bool Editiermodus)
        {
            // The base class switches the general edit state first. The dependent controls below
            // are adjusted afterwards so their changes are not overwritten.
            base.Editiermodus(Editiermodus);
            // Only on entering edit mode is the DMS selection handler run with null sender and
            // arguments, so the DMS controls are set up for the current selection.
            if (Editiermodus)
                cobDmsSystem_SelectedIndexChanged(null, null);

            UpdateShopwareControls();
            BasketStartMöglich(Forms.MainWindowHelper.mainFensterlistePanel.pConBasketFormular == null);
        }

        /// <summary>
        /// Checks a SEPA identifier: two letters, two digits, three characters from letters, digits
        /// or the listed punctuation, then 1 to 28 more such characters. The group may repeat and
        /// is anchored to the whole string. E.g. "AB12XYZ1" matches, "A112XYZ1" fails on the second
        /// character.
        /// </summary>
        private bool IsRestrictedPersonIdentifierSEPA(string RPI)
        {
            // reg ex based on SEPA doc: Doc ID: SEPA BCS 028 v3.0, chapter 3.2.3 - Basic Common Structure elements
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("^([a-zA-Z]{2,2}[0-9]{2,2}([A-Za-z0-9]|[\\+|\\?|/|\\-|:|\\(|\\)|\\.|,|']){3,3}([A-Za-z0-9]|[\\+|\\?|/|\\-|:|\\(|\\)|\\.|,|']){1,28})+$");
            // `Regex.IsMatch` throws `ArgumentNullException` for a null argument, so callers must
            // pass a string. An empty string simply does not match.
            return r.IsMatch(RPI);
        }

        #region Kopierte Methoden (Sind momentan leer)

        protected override void Kopieren()
        {
        }

        #endregion

        /// <summary>
        /// Resets the form to an empty, read-only mask. It leaves edit mode first, so the blank
        /// mask cannot be edited.
        /// </summary>
        private void LeereMaskeLaden()
        {
            Editiermodus(false);
            // Replaces the picture area's background with the system dark control color while no
            // record is shown.
            pictureHolder1.BackColor = SystemColors.ControlDark;
            // Calls the overload with the form as the root control, which blanks the controls
            // before `SetEnableControlsEx(false)` disables them.
            LeereMaskeLaden(this);
            SetEnableControlsEx(false);
        }
    }
}
