/*
 * A composite bank-account editor that shows one account from a Bankverbindungen collection as
 * IBAN, SWIFT, account number, bank code and account holder, and lets the user pick, generate,
 * confirm and save one. Setting Bankverbindung or BankverbindungID fills every field, while the
 * child IBAN picker and bank picker raise selection events that copy their choice back into the
 * boxes. On validation the typed IBAN and SWIFT are matched against the collection: a match is
 * reloaded by id, otherwise a new entry is built after Speichern has checked the input. The
 * confirm button's enabled state stands for "not yet verified" and is written back into
 * IBANverifiziertOP, and Standard flags are cleared across the collection before one entry becomes
 * standard.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.BankenControls;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.SpecialControls;
using System.Data;

namespace WindowsControlLibrary.BankenControls.KontenControls
{
    /// <summary>
    /// Builds on BasePicker: the base's tbNummer, buSuchen and tbBezeichnung are hidden in the
    /// layout, and validation runs through the overridden PickerValidating.
    /// </summary>
    public class BankverbindungPicker1 : Base.BasePicker
    {
        //references fields//
        private Bankverbindungen _Bankverbindungen;
        /// <summary>
        /// The account currently shown; null means the fields are blank. Several handlers assign
        /// this field directly, which skips the property setter and its refresh of the boxes.
        /// </summary>
        private Bankverbindung _Bankverbindung;
        /// <summary>
        /// Panel images: Ok marks a verified IBAN and NotOk an unverified one. Both stay null when
        /// the constructor returns early.
        /// </summary>
        private System.Drawing.Image Ok;
        private System.Drawing.Image NotOk;

        //fields//
        private bool IsProtected;
        /// <summary>
        /// Once true, the Protected setter can no longer change IsProtected. Setting
        /// KomplettProtected back to false leaves IsProtected as it was.
        /// </summary>
        private bool komplettProtected;

        /// <summary>
        /// When true, Pflichtfeldernichtleer demands a SWIFT code for every IBAN, not only for the
        /// listed country codes.
        /// </summary>
        public bool Mandantenverbindung;
        /// <summary>
        /// Decides whether a saved or matched account becomes the standard one and which wording
        /// the save prompt uses; the constructor sets it to true.
        /// </summary>
        public bool standardverbindungenanzeigen;

        //controls//
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Account number; zbIBANBIC_Click pads it to ten characters before generating an IBAN.
        /// </summary>
        private DecimalTextBox tbKontoNr;
        private ZephirTextBox tbSWIFT;
        private ZephirLabel lSWIFT;
        /// <summary>
        /// Masked IBAN input. It becomes read-only once Protectedsetzen runs or once the required
        /// fields are filled.
        /// </summary>
        public System.Windows.Forms.MaskedTextBox tbIBAN;
        private ZephirButton zbIBANBIC;
        /// <summary>
        /// While enabled, the shown IBAN counts as unconfirmed; PickerValidating reads the disabled
        /// state back as "verified".
        /// </summary>
        private ZephirButton zbBestätigen;
        /// <summary>
        /// Shows Ok or NotOk, or no image when no account is shown.
        /// </summary>
        private System.Windows.Forms.Panel pbestätigt;
        /// <summary>
        /// Picker for choosing an existing account; its AuswahlGeändert event drives
        /// ucIBAN_AuswahlGeändert.
        /// </summary>
        private BankverbindungIBANPicker ucIBAN;
        private BankPicker ucBLZ;
        private ZephirLabel lBLZ;
        public ZephirTextBox tbKontoinhaber;

        //constructor//
        public BankverbindungPicker1()
        {
            InitializeComponent();
            // Without a logged-in user the control is only laid out: no change handlers, images or
            // empty-value settings are applied.
            if (User.Current == null) { return; }
            //events der Standardbankverbindung//
            this.standardverbindungenanzeigen = true;
            // Each edit notifies OnContentChanged, and so does a click on the confirm button.
            ucBLZ.TextChanged += OnContentChanged;
            ucIBAN.TextChanged += OnContentChanged;
            tbKontoNr.TextChanged += OnContentChanged;
            tbIBAN.TextChanged += OnContentChanged;
            tbSWIFT.TextChanged += OnContentChanged;
            zbBestätigen.Click += OnContentChanged;

            //events der übrigen Bankverbindungen//
            ucBLZ.TextChanged += OnContentChangedNew;
            ucIBAN.TextChanged += OnContentChangedNew;
            tbKontoNr.TextChanged += OnContentChangedNew;
            tbIBAN.TextChanged += OnContentChangedNew;
            tbSWIFT.TextChanged += OnContentChangedNew;
            this.Ok = Forms.Properties.Resources.ok;
            this.NotOk = Forms.Properties.Resources.Löschen2;
            // Lets the account number box stay empty, so an account can be entered by IBAN alone.
            tbKontoNr.AllowEmpty = true;
            tbKontoNr.leererValue = true;
            ucIBAN.Meldungausgeben = false;
        }

        ////properties////
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public Bankverbindungen Bankverbindungen
        {
            //find Bankverbindungen//
            get { return _Bankverbindungen; }
            //set Bankverbindungen//
            set
            {
                // The collection is passed on to the IBAN picker. If no account is shown yet, the
                // collection's DefaultKonto is shown. The Bankverbindung setter assigns this
                // property back, but by then Bankverbindung is non-null, so the default is not
                // applied again and the two setters do not loop.
                _Bankverbindungen = value;
                ucIBAN.Bankverbindungen = value;
                if (_Bankverbindungen != null && Bankverbindungen.DefaultKonto != null && Bankverbindung == null)
                {
                    Bankverbindung = Bankverbindungen.DefaultKonto;
                }
            }
        }

        //find-set Bankverbindung//
        public Bankverbindung Bankverbindung
        {
            get { return _Bankverbindung; }
            set
            {
                // Without a logged-in user the assignment is ignored and the old value stays.
                if (User.Current == null) { return; }
                _Bankverbindung = value;

                // The change event fires before the boxes are refreshed, so handlers see the new
                // Bankverbindung but still find the old text in the fields.
                this.OnAuswahlGeändert();

                if (_Bankverbindung != null)
                {
                    // Copies every part of the account into the fields. The confirm button is
                    // enabled only for an unverified account on an unprotected control.
                    ucIBAN.Bankverbindung = _Bankverbindung;
                    Bankverbindungen = _Bankverbindung.Bankverbindungen;
                    tbKontoNr.Text = _Bankverbindung.Kontonummer;
                    tbKontoinhaber.Text = _Bankverbindung.Bankverbindungen.KontoInhaber;
                    ucIBAN.Bankverbindungen = _Bankverbindung.Bankverbindungen;
                    ucBLZ.Bank = _Bankverbindung.Bank;
                    tbIBAN.Text = _Bankverbindung.IBAN;
                    tbIBAN.SelectionStart = 0;
                    tbSWIFT.Text = _Bankverbindung.SWIFT;
                    zbBestätigen.Enabled = !_Bankverbindung.IBANverifiziertOP && !IsProtected;
                    pbestätigt.BackgroundImage = _Bankverbindung.IBANverifiziertOP ? Ok : NotOk;
                }
                else
                {
                    // Clearing gives the IBAN picker a new empty collection with id -1, and that
                    // collection also becomes this control's Bankverbindungen, so later searches
                    // in PickerValidating run against it.
                    ucIBAN.Bankverbindungen = new Bankverbindungen(User.Current, -1, "");
                    ucIBAN.Bankverbindung = null;
                    _Bankverbindung = null;
                    Bankverbindungen = ucIBAN.Bankverbindungen;
                    ucBLZ.Bank = null;
                    tbIBAN.Text = "";
                    tbSWIFT.Text = "";
                    tbKontoNr.Text = "";
                    tbKontoinhaber.Text = "";
                    zbBestätigen.Enabled = false;
                    pbestätigt.BackgroundImage = null;
                }
            }
        }

        //KomPlett Protected//
        public bool KomplettProtected
        {
            get { return komplettProtected; }
            set
            {
                komplettProtected = value;
                // Switching it on forces protection. Switching it off does not unprotect;
                // Protected has to be set afterwards for that.
                if (komplettProtected)
                {
                    IsProtected = true;
                    this.Protectedsetzen();
                }
            }
        }

        //protected//
        public override bool Protected
        {
            get { return IsProtected; }
            set
            {
                // Ignored while KomplettProtected is on.
                if (!komplettProtected)
                {
                    IsProtected = value;
                    this.Protectedsetzen();
                }
            }
        }

        //find-set BankverbindungID//
        public int BankverbindungID
        {
            get
            {
                // Returns -1 when there is no user or no account, the same value the setter takes
                // to clear the selection.
                if (User.Current == null) { return -1; }
                if (_Bankverbindung != null) { return _Bankverbindung.BankverbindungID; }
                return -1;
            }
            set
            {
                if (User.Current == null) { return; }
                Bankverbindung Bankverbindung = null;
                // Any other id loads the account from that id and shows it through the
                // Bankverbindung setter.
                if (value != -1) Bankverbindung = new Bankverbindung(value);
                this.Bankverbindung = Bankverbindung;
            }
        }

        ////private methods//
        private bool Messageausgeben(string Nachricht)
        {
            // Shows an information box and always returns false.
            Daten.VerweisManager.SendeNachricht_OBSOLETE(Nachricht, Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }
        private bool MessageSpeichern(string Nachricht)
        {
            // Adds a question whether to save anyway, and returns true only when the user answers
            // Yes.
            return DialogResult.Yes == Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("{0}\nMöchten sie dennoch die Bankverbindung speichern?", Nachricht), Sprachtools.S_Warnung, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
        }

        /// <summary>
        /// True when an IBAN is entered and either a SWIFT is entered or none is needed. A SWIFT is
        /// needed when the IBAN text contains AD, MC, SM, CH or VA anywhere, or when
        /// Mandantenverbindung is set. For example, with an IBAN holding none of these codes and an
        /// empty SWIFT, the result is true when Mandantenverbindung is false and false when it is
        /// true.
        /// </summary>
        private bool Pflichtfeldernichtleer()
        {
            return (!string.IsNullOrEmpty(tbIBAN.Text))
                && ((!string.IsNullOrEmpty(tbSWIFT.Text))
                || (tbIBAN.Text.IndexOf("AD") == -1
                && tbIBAN.Text.IndexOf("MC") == -1
                && tbIBAN.Text.IndexOf("SM") == -1
                && tbIBAN.Text.IndexOf("CH") == -1
                && tbIBAN.Text.IndexOf("VA") == -1
                && !this.Mandantenverbindung));
        }


        /// <summary>
        /// Applies IsProtected to the child controls. The IBAN box and the account-holder box
        /// become read-only on every call, even when protection is being switched off. The confirm
        /// button stays usable only for an unverified account.
        /// </summary>
        private void Protectedsetzen()
        {
            ucIBAN.Protected = IsProtected;
            ucBLZ.Protected = IsProtected;
            tbKontoNr.Protected = IsProtected;
            tbIBAN.TabStop = false;
            tbIBAN.ReadOnly = true;
            tbIBAN.ForeColor = ZephirColors.ProtectedFontColor;
            tbIBAN.BackColor = ZephirColors.ProtectedBackColor;
            tbKontoinhaber.Protected = true;
            tbSWIFT.Protected = IsProtected;
            zbBestätigen.Protected = IsProtected;
            zbIBANBIC.Protected = IsProtected;
            zbBestätigen.Enabled = (!IsProtected && _Bankverbindung != null && !_Bankverbindung.IBANverifiziertOP);
        }
        /// <summary>
        /// Checks input before an account is stored and saves nothing itself. The order is required
        /// fields, then SWIFT length, then the IBAN check in IBANFunktionen. A failed IBAN check
        /// does not block on its own: the user's answer to the save-anyway question is returned. An
        /// ApplicationException is shown to the user and yields false.
        /// </summary>
        private bool Speichern()
        {
            try
            {
                if (Pflichtfeldernichtleer())
                {
                    if (!string.IsNullOrEmpty(this.tbSWIFT.Text))
                    {
                        // Only 8 or 11 characters pass. Case 0 is never reached, because an empty
                        // SWIFT skips the switch. For example, an 8-character code passes, while a
                        // 9-character one shows the message and returns false.
                        switch (this.tbSWIFT.Text.Length)
                        {
                            case (0):
                            case (8):
                            case (11):
                                break;
                            default:
                                Messageausgeben(Sprachtools.Translate("Das SWIFT-BIC-Feld muß 8 bzw. 11 Zeichen besitzen."));
                                return false;
                        }
                    }
                    if (!string.IsNullOrEmpty(tbIBAN.Text))
                    {
                        IBANFunktionen IBanFu = new IBANFunktionen(tbIBAN.Text);
                        if (!IBanFu.ISIBAN())
                        {
                           return MessageSpeichern(IBanFu.Fehler);
                        }
                    }
                    return true;
                }
                // Reached only when required fields are missing; the focus goes to the account
                // number box.
                Messageausgeben(Sprachtools.Translate("Nicht alle Bankverbindungsfelder sind ausgefüllt."));
                tbKontoNr.Focus();
            }
            catch (ApplicationException Ex)
            {
                Messageausgeben(Ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Clears the Standard flag on every account in the collection so that one account can then
        /// become the only standard one. It needs _Bankverbindungen to be set.
        /// </summary>
        private void Standardbankverbindungenentfernen()
        {
            foreach (Bankverbindung Bankverbindung in _Bankverbindungen)
            {
                Bankverbindung.Standard = false;
            }
        }
        //public//
        public bool ValidierungBLZKontonummer()
        {
            // True means ucBLZ.Bank is usable for generating an IBAN. An empty account number
            // gives a message, focus and false. With no bank chosen, the user picks one in
            // BankenFormular, and cancelling gives false.
            if (tbKontoNr.Text != "")
            {
                if (ucBLZ.Bank == null)
                {
                    Messageausgeben(Sprachtools.Translate("Die Bankleitzahl war leer.\n Bitte wählen Sie eine Bank aus."));
                    using (BankenFormular BF = new BankenFormular(true, "", ""))
                    {
                        if (BF.ShowDialog(this) == DialogResult.OK && BF.GewählteBank != null)
                        {
                            ucBLZ.Bank = BF.GewählteBank;
                            return true;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(ucBLZ.Bank.BLZ))
                {
                    // Looks up all banks with the entered BLZ through a parameterised query. One
                    // hit replaces the bank with a fresh load of that id, since BankID then holds
                    // the only id read. Several hits ask the user to pick from a list filtered by
                    // that BLZ. No hit lets the user pick from the full list. For example, two
                    // rows for one BLZ open the filtered dialog, and cancelling there returns
                    // false.
                    int BankID = 0;
                    List<int> BankenIDs = new List<int>();
                    using (IDataReaderEx IDR = DbConnection.Current.getResultReaderEx("SELECT BankID FROM bank WHERE aBLZ = @BLZ", new Parameter("@BLZ", ucBLZ.Bank.BLZ)))
                    {
                        while (IDR.Read())
                        {
                            BankID = IDR.GetInt32("BankID");
                            BankenIDs.Add(BankID);
                        }
                    }
                    if (BankenIDs.Count > 0)
                    {
                        if (BankenIDs.Count == 1)
                        {
                            ucBLZ.Bank = new Bank(BankID);
                        }
                        else
                        {
                            if (DialogResult.OK == Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das BLZ-Feld konnte mehreren Banken zugeordnet werden.\n Bitte wählen sie eine Bank aus."), Sprachtools.S_Hinweis, MessageBoxButtons.OKCancel, MessageBoxIcon.Information))
                            {

                                using (BankenFormular BF = new BankenFormular(true, ucBLZ.Bank.BLZ, "BLZ"))
                                {
                                    if (BF.ShowDialog(this) == DialogResult.OK && BF.GewählteBank != null)
                                    {
                                        ucBLZ.Bank = BF.GewählteBank;
                                        return true;
                                    }
                                }
                            }
                            return false;
                        }
                        return true;
                    }

                    Messageausgeben(Sprachtools.Translate("Die Bankleitzahl konnte nicht gefunden werden. Bitte wählen Sie eine Bank aus."));
                    using (BankenFormular BF = new BankenFormular(true, "", ""))
                    {
                        if (BF.ShowDialog(this) == DialogResult.OK && BF.GewählteBank != null)
                        {
                            ucBLZ.Bank = BF.GewählteBank;
                            return true;
                        }
                    }
                }
                else
                {
                    // A bank without a BLZ is accepted as it is; zbIBANBIC_Click then stops at its
                    // 8-character check.
                    return true;
                }
            }
            else
            {
                Messageausgeben(Sprachtools.Translate("Die Kontonummer muss ausgefüllt sein."));
                tbKontoNr.Focus();
                return false;
            }
            return false;
        }
        //private events//
        private void ucIBAN_AuswahlGeändert(object sender, EventArgs e)
        {
            // Runs when the IBAN picker's selection changes. Without a collection, the IBAN, SWIFT
            // and holder boxes are cleared.
            if (ucIBAN.Bankverbindungen == null)
            {
                tbSWIFT.Text = "";
                tbIBAN.Text = "";
                tbKontoinhaber.Text = "";
            }
            else
            {
                bool änderung = false;
                bool isVerifiziert = false;
                if (ucIBAN.Bankverbindung != null)
                {
                    // Takes the picked account straight into the field, skipping the
                    // Bankverbindung setter. Its collection is adopted only when none is set or
                    // the current one has an id below 1, such as the empty -1 collection made when
                    // clearing.
                    _Bankverbindung = ucIBAN.Bankverbindung;
                    tbKontoinhaber.Text = ucIBAN.Bankverbindungen.KontoInhaber;
                    if (Bankverbindungen == null || Bankverbindungen.BankverbindungenID < 1) { Bankverbindungen = _Bankverbindung.Bankverbindungen; }
                    isVerifiziert = ucIBAN.Bankverbindung.IBANverifiziertOP;
                    if (tbSWIFT.Text != ucIBAN.Bankverbindung.SWIFT || tbIBAN.Text != ucIBAN.Bankverbindung.IBAN)
                    {
                        tbSWIFT.Text = ucIBAN.Bankverbindung.SWIFT;
                        tbIBAN.Text = ucIBAN.Bankverbindung.IBAN;
                    }
                    ucBLZ.Bank = ucIBAN.Bankverbindung.Bank;
                    tbKontoNr.Text = ucIBAN.Bankverbindung.Kontonummer;
                    änderung = true;
                }
                // The non-short-circuit & always evaluates Pflichtfeldernichtleer. The
                // verification display is refreshed only when an account was picked and the
                // required fields are filled, and it uses the picked account's own verified state.
                if (Pflichtfeldernichtleer() & änderung)
                {
                    _Bankverbindung.IBANverifiziertOP = isVerifiziert;
                    zbBestätigen.Enabled = !isVerifiziert;
                    pbestätigt.BackgroundImage = isVerifiziert ? Ok : NotOk;
                }
            }
            OnAuswahlGeändert();
        }
        private void OnContentChangedNew(object sender, EventArgs e)
        {
            // On every content change, the IBAN box is locked as soon as the required fields are
            // filled.
            if (Pflichtfeldernichtleer())
            {
                this.tbIBAN.ReadOnly = true;
            }
        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F3 opens the base picker's search instead of reaching the child controls.
            if (keyData == Keys.F3)
            {
                this.Suchen();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        protected override void PickerValidating()
        {
            // Input counts when an account number with a bank, or an IBAN, is present; otherwise
            // the selection is cleared.
            if ((tbKontoNr.Text != "" && ucBLZ.Bank != null) || tbIBAN.Text != "")
            {
                bool gefunden = false;
                int bankverbindungID = 0;
                // Looks for an account with the same SWIFT and the same IBAN once spaces are
                // removed, and the first match wins. This needs _Bankverbindungen to be set.
                foreach (Bankverbindung VB in _Bankverbindungen)
                {
                    if (VB.SWIFT == tbSWIFT.Text && VB.IBAN == tbIBAN.Text.Replace(" ", ""))
                    {
                        bankverbindungID = VB.BankverbindungID;
                        gefunden = true;
                        break;
                    }
                }
                if (!gefunden)
                {
                    // When nothing matches, the user is asked whether to save a new account,
                    // worded as a standard account when standardverbindungenanzeigen is true.
                    if (DialogResult.Yes == Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Bankverbindung konnte nicht gefunden werden.\nMöchten Sie die neue {0} speichern?", standardverbindungenanzeigen ? Sprachtools.Translate("Standardbankverbindung") : Sprachtools.Translate("Bankverbindung")), Sprachtools.S_Hinweis, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        if (Speichern())
                        {
                            if (standardverbindungenanzeigen)
                                Standardbankverbindungenentfernen();
                            // The new account is built for the collection from the current fields.
                            // Its verified flag comes from the confirm button, where disabled
                            // means verified, and the IBAN is stored without spaces.
                            _Bankverbindung = null;
                            _Bankverbindung = new Bankverbindung(_Bankverbindungen);
                            _Bankverbindung.IBANgeprueft = true;
                            _Bankverbindung.IBANverifiziertOP = !zbBestätigen.Enabled;
                            _Bankverbindung.Kontonummer = tbKontoNr.Text;
                            _Bankverbindung.Bank = ucBLZ.Bank;
                            _Bankverbindung.IBAN = tbIBAN.Text.Replace(" ", "");
                            _Bankverbindung.SWIFT = tbSWIFT.Text;
                            _Bankverbindung.Standard = standardverbindungenanzeigen;
                            OnAuswahlGeändert();
                        }
                        else
                        {
                            // A rejected save raises an exception with a translated message.
                            // Answering No leaves _Bankverbindung unchanged.
                            throw new Exception(Sprachtools.Translate("Speichern nicht möglich."));
                        }
                    }
                }
                else
                {
                    bool Änderung = false;
                    // The button state must be read before the reload on the next line, because
                    // the Bankverbindung setter resets the button from the stored account and
                    // would lose the user's confirmation.
                    Boolean spverifiziert = !zbBestätigen.Enabled;
                    this.Bankverbindung = new Bankverbindung(bankverbindungID);
                    // An account that was never checked goes through Speichern once, and it is
                    // marked as checked when it passes.
                    if (!this.Bankverbindung.IBANgeprueft)
                    {
                        if (Speichern())
                        {
                            _Bankverbindung.IBANgeprueft = true;
                            Änderung = true;
                        }
                    }
                    if (_Bankverbindung.IBANverifiziertOP != spverifiziert)
                    {
                        Änderung = true;
                    }
                    // With standardverbindungenanzeigen on, a matched account that is not yet
                    // standard becomes the only standard one.
                    if (!_Bankverbindung.Standard && standardverbindungenanzeigen)
                    {
                        Standardbankverbindungenentfernen();
                        _Bankverbindung.Standard = true;
                        Änderung = true;
                    }
                    _Bankverbindung.IBANverifiziertOP = spverifiziert;
                    zbBestätigen.Enabled = !_Bankverbindung.IBANverifiziertOP;
                    pbestätigt.BackgroundImage = _Bankverbindung.IBANverifiziertOP ? Ok : NotOk;
                    // The change event fires again only if the checked, verified or standard state
                    // changed, since the reload above already raised it once.
                    if (Änderung) this.OnAuswahlGeändert();
                }
            }
            else
            {
                this.Bankverbindung = null;
            }
        }
        private void ucBLZ_AuswahlGeändert(object sender, EventArgs e)
        {
            // A bank change fills SWIFT from the bank, and clearing the bank clears SWIFT. If the
            // required fields are then filled, the IBAN counts as unconfirmed again and the
            // confirm button is enabled.
            if (ucBLZ.Bank == null)
            {
                if (!string.IsNullOrEmpty(tbSWIFT.Text))
                {
                    tbSWIFT.Text = "";
                }
            }
            else
            {
                tbSWIFT.Text = ucBLZ.Bank.Swift;
                if (Pflichtfeldernichtleer())
                {
                    zbBestätigen.Enabled = true;
                    pbestätigt.BackgroundImage = NotOk;
                }
            }
        }
        private void zbBestätigen_Click(object sender, EventArgs e)
        {
            // Confirmation needs an unprotected control and filled required fields. It marks the
            // shown account as verified and disables the button until another account or bank is
            // chosen.
            if (!IsProtected && Pflichtfeldernichtleer())
            {
                if (_Bankverbindung != null) _Bankverbindung.IBANverifiziertOP = true;
                zbBestätigen.Enabled = false;
                pbestätigt.BackgroundImage = Ok;
            }
        }

        private void zbIBANBIC_Click(object sender, EventArgs e)
        {
            // Generates a suggested IBAN and SWIFT from bank code and account number, but only for
            // German banks with an 8-character BLZ and account numbers of at most 10 characters.
            if (ValidierungBLZKontonummer())
            {
                if (ucBLZ.Bank != null && ucBLZ.Bank.Anschrift.LändercodeIntrastat != "DE")
                {
                    Messageausgeben(Sprachtools.Translate("Im Moment können nur deutsche IBANs generiert werden."));
                    return;
                }
                if (ucBLZ.Bank != null && ucBLZ.Bank.BLZ.Length != 8)
                {
                    Messageausgeben(Sprachtools.Translate("Die Bankleitzahl muss genau 8 Zeichen enthalten."));
                    return;
                }
                string tempKto = tbKontoNr.Text;
                if (tempKto.Length > 10)
                {
                    Messageausgeben(Sprachtools.Translate("Die Kontonummer darf maximal 10 Zeichen enthalten."));
                    return;
                }
                // Shorter account numbers are padded with leading zeros to 10 characters; for
                // example, 12345 becomes 0000012345.
                if (tempKto.Length < 10)
                {
                    for (int i = 10 - tempKto.Length; i > 0; i--)
                    {
                        tempKto = "0" + tempKto;
                    }
                }
                // The IBAN is computed from the BLZ, the padded number and the country code. The
                // SWIFT is copied from the bank and overwrites any typed value.
                IBANFunktionen _IBANFunktionen = new IBANFunktionen(ucBLZ.Bank.BLZ, tempKto, ucBLZ.Bank.Anschrift.LändercodeIntrastat);
                tbIBAN.Text = _IBANFunktionen.IBAN;
                tbIBAN.SelectionStart = 0;
                tbSWIFT.Text = ucBLZ.Bank.Swift;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container before the base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the base's number box, search button and description box are shrunk and
        /// hidden. The IBAN box gets a mask of letters and digits in groups of four. The selection
        /// events of ucIBAN and ucBLZ and both button clicks are wired here rather than in the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbIBAN = new System.Windows.Forms.MaskedTextBox();
            this.tbKontoNr = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.tbSWIFT = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.lSWIFT = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zbIBANBIC = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.zbBestätigen = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.pbestätigt = new System.Windows.Forms.Panel();
            this.ucIBAN = new BankverbindungIBANPicker();
            this.ucBLZ = new WindowsControlLibrary.BankenControls.BankPicker();
            this.lBLZ = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tbKontoinhaber = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.error)).BeginInit();
            this.SuspendLayout();
            // 
            // tbNummer
            // 
            this.tbNummer.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tbNummer.Dock = System.Windows.Forms.DockStyle.None;
            this.tbNummer.Location = new System.Drawing.Point(386, 17);
            this.tbNummer.Size = new System.Drawing.Size(10, 21);
            this.tbNummer.TabIndex = 100;
            this.tbNummer.Visible = false;
            // 
            // buSuchen
            // 
            this.buSuchen.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buSuchen.Dock = System.Windows.Forms.DockStyle.None;
            this.buSuchen.Location = new System.Drawing.Point(414, 18);
            this.buSuchen.Size = new System.Drawing.Size(10, 21);
            this.buSuchen.TabIndex = 99;
            this.toolTip.SetToolTip(this.buSuchen, "Suchen - F3");
            this.buSuchen.Visible = false;
            // 
            // tbBezeichnung
            // 
            this.tbBezeichnung.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tbBezeichnung.Dock = System.Windows.Forms.DockStyle.None;
            this.tbBezeichnung.Location = new System.Drawing.Point(401, 17);
            this.tbBezeichnung.Size = new System.Drawing.Size(12, 21);
            this.tbBezeichnung.Visible = false;
            // 
            // tbIBAN
            // 
            this.tbIBAN.BackColor = System.Drawing.SystemColors.Window;
            this.tbIBAN.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbIBAN.Location = new System.Drawing.Point(0, 29);
            this.tbIBAN.Mask = "AA00 AAAA AAAA AAAA AAAA AAAA AAAA AAAA";
            this.tbIBAN.Name = "tbIBAN";
            this.tbIBAN.Size = new System.Drawing.Size(254, 21);
            this.tbIBAN.TabIndex = 121;
            // 
            // tbKontoNr
            // 
            this.tbKontoNr.BackColor = System.Drawing.SystemColors.Window;
            this.tbKontoNr.ContextMenuReadOnly = false;
            this.tbKontoNr.EnableProcessCmdKey = true;
            this.tbKontoNr.FireDirtyOn = true;
            this.tbKontoNr.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbKontoNr.Format = "F0";
            this.tbKontoNr.Location = new System.Drawing.Point(0, 89);
            this.tbKontoNr.MaxValue = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            this.tbKontoNr.MinValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.tbKontoNr.Name = "tbKontoNr";
            this.tbKontoNr.Size = new System.Drawing.Size(137, 21);
            this.tbKontoNr.TabIndex = 0;
            this.tbKontoNr.Value = new decimal(new int[] {
            123,
            0,
            0,
            0});
            // 
            // tbSWIFT
            // 
            this.tbSWIFT.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSWIFT.BackColor = System.Drawing.SystemColors.Window;
            this.tbSWIFT.ContextMenuReadOnly = false;
            this.tbSWIFT.EnableProcessCmdKey = true;
            this.tbSWIFT.FireDirtyOn = true;
            this.tbSWIFT.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbSWIFT.Location = new System.Drawing.Point(302, 27);
            this.tbSWIFT.MaxLength = 32767;
            this.tbSWIFT.Name = "tbSWIFT";
            this.tbSWIFT.Size = new System.Drawing.Size(117, 21);
            this.tbSWIFT.TabIndex = 122;
            // 
            // lSWIFT
            // 
            this.lSWIFT.Location = new System.Drawing.Point(258, 29);
            this.lSWIFT.Name = "lSWIFT";
            this.lSWIFT.Size = new System.Drawing.Size(44, 21);
            this.lSWIFT.TabIndex = 123;
            this.lSWIFT.Text = "SWIFT";
            this.lSWIFT.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // zbIBANBIC
            // 
            this.zbIBANBIC.Location = new System.Drawing.Point(139, 89);
            this.zbIBANBIC.Name = "zbIBANBIC";
            this.zbIBANBIC.Size = new System.Drawing.Size(170, 23);
            this.zbIBANBIC.TabIndex = 124;
            this.zbIBANBIC.Text = "IBAN/SWIFT generieren";
            this.toolTip.SetToolTip(this.zbIBANBIC, "Erzeugt nur einen Vorschlag zur IBAN und SWIFT/BIC anhand der Kontonummer und BLZ.");
            this.zbIBANBIC.UseVisualStyleBackColor = true;
            this.zbIBANBIC.Click += new System.EventHandler(this.zbIBANBIC_Click);
            // 
            // zbBestätigen
            // 
            this.zbBestätigen.Location = new System.Drawing.Point(310, 89);
            this.zbBestätigen.Name = "zbBestätigen";
            this.zbBestätigen.Size = new System.Drawing.Size(91, 23);
            this.zbBestätigen.TabIndex = 125;
            this.zbBestätigen.Text = "Bestätigen";
            this.zbBestätigen.UseVisualStyleBackColor = true;
            this.zbBestätigen.Click += new System.EventHandler(this.zbBestätigen_Click);
            // 
            // pbestätigt
            // 
            this.pbestätigt.Location = new System.Drawing.Point(403, 92);
            this.pbestätigt.Name = "pbestätigt";
            this.pbestätigt.Size = new System.Drawing.Size(17, 17);
            this.pbestätigt.TabIndex = 126;
            // 
            // ucIBAN
            // 
            this.ucIBAN.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucIBAN.Bankverbindung = null;
            this.ucIBAN.BankverbindungenID = 0;
            this.ucIBAN.CausesValidation = false;
            this.ucIBAN.GeschäftspartnerHistory = null;
            this.ucIBAN.Location = new System.Drawing.Point(0, 0);
            this.ucIBAN.Name = "ucIBAN";
            this.ucIBAN.Protected = false;
            this.ucIBAN.Size = new System.Drawing.Size(422, 21);
            this.ucIBAN.TabIndex = 127;
            this.ucIBAN.AuswahlGeändert += new System.EventHandler(this.ucIBAN_AuswahlGeändert);
            // 
            // ucBLZ
            // 
            this.ucBLZ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucBLZ.BackColor = System.Drawing.SystemColors.Window;
            this.ucBLZ.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ucBLZ.Location = new System.Drawing.Point(241, 60);
            this.ucBLZ.Name = "ucBLZ";
            this.ucBLZ.Size = new System.Drawing.Size(181, 21);
            this.ucBLZ.TabIndex = 128;
            this.ucBLZ.AuswahlGeändert += new System.EventHandler(this.ucBLZ_AuswahlGeändert);
            // 
            // lBLZ
            // 
            this.lBLZ.Location = new System.Drawing.Point(198, 60);
            this.lBLZ.Name = "lBLZ";
            this.lBLZ.Size = new System.Drawing.Size(40, 21);
            this.lBLZ.TabIndex = 129;
            this.lBLZ.Text = "BLZ";
            this.lBLZ.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbKontoinhaber
            // 
            this.tbKontoinhaber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbKontoinhaber.BackColor = System.Drawing.SystemColors.Window;
            this.tbKontoinhaber.ContextMenuReadOnly = false;
            this.tbKontoinhaber.EnableProcessCmdKey = true;
            this.tbKontoinhaber.FireDirtyOn = true;
            this.tbKontoinhaber.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbKontoinhaber.Location = new System.Drawing.Point(0, 60);
            this.tbKontoinhaber.MaxLength = 32767;
            this.tbKontoinhaber.Name = "tbKontoinhaber";
            this.tbKontoinhaber.Size = new System.Drawing.Size(194, 21);
            this.tbKontoinhaber.TabIndex = 130;
            // 
            // BankverbindungPicker1
            // 
            this.Controls.Add(this.tbKontoinhaber);
            this.Controls.Add(this.ucBLZ);
            this.Controls.Add(this.lBLZ);
            this.Controls.Add(this.ucIBAN);
            this.Controls.Add(this.pbestätigt);
            this.Controls.Add(this.zbBestätigen);
            this.Controls.Add(this.zbIBANBIC);
            this.Controls.Add(this.tbSWIFT);
            this.Controls.Add(this.lSWIFT);
            this.Controls.Add(this.tbIBAN);
            this.Controls.Add(this.tbKontoNr);
            this.Name = "BankverbindungPicker1";
            this.Size = new System.Drawing.Size(422, 112);
            this.toolTip.SetToolTip(this, "Nur bestätigte Bankverbindungen können exportiert werden.");
            this.Controls.SetChildIndex(this.tbKontoNr, 0);
            this.Controls.SetChildIndex(this.tbNummer, 0);
            this.Controls.SetChildIndex(this.buSuchen, 0);
            this.Controls.SetChildIndex(this.tbBezeichnung, 0);
            this.Controls.SetChildIndex(this.tbIBAN, 0);
            this.Controls.SetChildIndex(this.lSWIFT, 0);
            this.Controls.SetChildIndex(this.tbSWIFT, 0);
            this.Controls.SetChildIndex(this.zbIBANBIC, 0);
            this.Controls.SetChildIndex(this.zbBestätigen, 0);
            this.Controls.SetChildIndex(this.pbestätigt, 0);
            this.Controls.SetChildIndex(this.ucIBAN, 0);
            this.Controls.SetChildIndex(this.lBLZ, 0);
            this.Controls.SetChildIndex(this.ucBLZ, 0);
            this.Controls.SetChildIndex(this.tbKontoinhaber, 0);
            ((System.ComponentModel.ISupportInitialize)(this.error)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
