/*
 * A picker control made of an entry box for a number or code, a search button and a read-only
 * description box. The constructor keeps only one entry box (text when AllowAlpha is true, integer
 * otherwise) and nulls the other, so members that touch them check which one exists. The button
 * click and the configured search key both go through OnSuchen to the overridable Suchen.
 * OnValidating calls the overridable PickerValidating when the entry is empty and allowed or has
 * been edited, and shows any failure through the ErrorProvider. Derived classes must override
 * Suchen, PickerValidating and the DatensatzID setter, because the base versions throw.
 */
namespace WindowsControlLibrary.Base {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    using WindowsControlLibrary.BaseControls;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Globalization;
    using WindowsControlLibrary.Interfaces;
    using WindowsControlLibrary.Misc;
    using WindowsControlLibrary.SpecialControls;

    public class BasePicker2
        : ZephirUserControl, IBasePicker2, IBasePicker, IProtectedHelperMessageEnabled, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl {
        private User user;
        private bool allowAlpha;
        /// <summary>
        /// Re-entry guard: while a search runs, further search requests from the button or the key
        /// are ignored.
        /// </summary>
        private bool inSuche;
        private bool isProtected;
        /// <summary>
        /// Re-entry guard for ValidateAndAcceptChanges, so a nested call returns true instead of
        /// validating again.
        /// </summary>
        private bool isValidating;
        /// <summary>
        /// Set only when an entry box changes while it has focus and the picker is not protected.
        /// It is cleared only after successful validation, so a failed validation is retried the
        /// next time.
        /// </summary>
        private bool modified;
        private bool ohneNummerneingabe;
        /// <summary>
        /// True only while a user-triggered search runs or while edited input is validated, so
        /// Suchen and PickerValidating overrides can tell user changes from programmatic ones.
        /// </summary>
        private bool vonUserGeändert;

        protected int      datensatzID;

        private IContainer components;

        protected ZephirTextBox tbNummer;
        protected IntegerTextBox tbCode;
        protected ZephirSuchButton buSuchen;
        protected ZephirTextBox tbBezeichnung;

        public event EventHandler AuswahlGeändert;

        public event EventHandler ContentChanged;

        public BasePicker2()
            : this(true) {
        }

        protected ErrorProvider error = new ErrorProvider();
        private bool allowEmpty = true;
        private bool textboxVisible = true;

        private string protectedHelperMessage = "";

        public BasePicker2(bool AllowAlpha) {
            this.InitializeComponent();

            // Without a current user the constructor stops here. Both entry boxes then stay in
            // place and the description box is left unprotected.
            if (User.Current == null)
                return;

            this.SuspendLayout();

            this.tbBezeichnung.Protected = true;

            // Removing and re-adding sets the docking order. WinForms docks the last-added control
            // first, so the entry box ends up at the far left, the button next to it, and the
            // description fills the rest.
            this.Controls.Remove(this.tbBezeichnung);
            this.Controls.Remove(this.buSuchen);
            this.Controls.Remove(this.tbCode);
            this.Controls.Remove(this.tbNummer);

            this.Controls.Add(this.tbBezeichnung);
            this.Controls.Add(this.buSuchen);

            this.allowAlpha = AllowAlpha;
            // Only the chosen entry box is re-added. The other reference is set to null, which
            // members such as Nummer and Empty rely on to decide which box to use.
            if (this.allowAlpha) {
                this.tbCode = null;
                this.Controls.Add(this.tbNummer);
            }
            else {
                this.tbNummer = null;
                this.Controls.Add(this.tbCode);
            }

            this.ResumeLayout(false);
            this.PerformLayout();
            // The tooltip shows the key configured for the picker search, which is the same key
            // that ProcessCmdKey reacts to.
            this.toolTip.SetToolTip(this.buSuchen, Sprachtools.Translate("{0} - Suchen", ZephirTastenBelegung.GetKey(ZephirKeyActions.PickerSuche).ToString()));
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual User User {
            get {
                return User.Current;
            }
            set {
                this.user = value;
            }
        }

        public ErrorProvider ErrorProv {
            get {
                return error;
            }
        }

        public ZephirSuchButton SuchenButton {
            get {
                return this.buSuchen;
            }
        }

        /// <summary>
        /// When false, OnValidating rejects an empty entry box and shows an error.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowEmpty {
            get { return this.allowEmpty; }
            set { this.allowEmpty = value; }
        }


        [DefaultValue(true)]
        public bool BezeichnungVisible {
            get {
                return textboxVisible;
            }

            set {
                this.textboxVisible = value;
                this.tbBezeichnung.Visible = value;
            }
        }

        [DefaultValue(false)]
        public bool OhneNummerneingabe {
            get {
                return ohneNummerneingabe;
            }

            // Setting the value back to false does not undo the docking, visibility or protection
            // changes made by true.
            set {
                ohneNummerneingabe = value;

                if(value) {
                    this.BezeichnungVisible = true;
                    this.buSuchen.Dock = System.Windows.Forms.DockStyle.Right;
                    this.tbBezeichnung.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.tbBezeichnung.Protected = true;
                    // Hides whichever entry box exists; tbNummer is null when the picker was built
                    // with AllowAlpha false.
                    if(this.tbNummer != null) {
                        this.tbNummer.Visible = false;
                    }
                    else {
                        this.tbCode.Visible = false;
                    }
                }
            }
        }

        [DefaultValue(false)]
        public virtual bool Protected {
            get {
                return isProtected;
            }

            set {
                // When ProtectedSperre is set, the picker stays protected whatever value is
                // assigned.
                if(this.ProtectedSperre) {
                    value = true;
                }

                if(value) {
                    this.TabStop = false;
                }
                else {
                    this.TabStop = true;
                }

                this.isProtected = value;
                this.buSuchen.Enabled = (!value);

                // Chooses the box by allowAlpha, matching the one the constructor kept.
                if(allowAlpha) {
                    this.tbNummer.Protected = value;
                }
                else {
                    this.tbCode.Protected = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool VonUserGeändert {
            get {
                return vonUserGeändert;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual int DatensatzID {
            get {
                return datensatzID;
            }
            set {
                throw new NotImplementedException(Sprachtools.Translate("Muß in abgeleiteten Klassen überschrieben werden."));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TextBoxWidth {
            get {
                if(!allowAlpha) {
                    return this.tbCode.Width;
                }
                else {
                    return this.tbNummer.Width;
                }
            }

            // The width is only applied when a current user exists, the same condition under which
            // the constructor discards one entry box.
            set {
                if(User.Current == null) {
                    return;
                }

                if(allowAlpha) {
                    this.tbNummer.Width = value;
                }
                else {
                    this.tbCode.Width = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual string Bezeichnung {
            get {
                return this.tbBezeichnung.Text;
            }
        }

        [DefaultValue("")]
        public virtual string Nummer {
            get {
                if(this.tbNummer != null) {
                    return this.tbNummer.Text;
                }
                else {
                    return this.tbCode.Text;
                }
            }

            // Without a current user the assignment is silently ignored.
            set {
                if(User.Current != null) {
                    if(this.tbNummer != null) {
                        this.tbNummer.Text = value;
                    }
                    else {
                        this.tbCode.Text = value;
                    }
                }
            }
        }

        [DefaultValue("")]
        public string ProtectedHelperMessage {
            get {
                return protectedHelperMessage;
            }

            set {
                protectedHelperMessage = value;
            }
        }

        /// <summary>
        /// Clearing an entry box raises its TextChanged event, so ContentChanged fires. The box is
        /// only marked modified if it currently has focus.
        /// </summary>
        public void Empty() {
            this.datensatzID = 0;

            if(this.tbCode != null) {
                this.tbCode.Text = "";
            }

            if(this.tbNummer != null) {
                this.tbNummer.Text = "";
            }

            if(this.tbBezeichnung != null) {
                this.tbBezeichnung.Text = "";
            }
        }

        protected void OnAuswahlGeändert() {
            if(this.AuswahlGeändert != null) {
                this.AuswahlGeändert(this, new EventArgs());
            }
        }

        /// <summary>
        /// vonUserGeändert is true only for the duration of Suchen, and the error is cleared only
        /// when Suchen returns. Only InvalidOperationException is caught and passed on to
        /// Daten.VerweisManager; other exceptions propagate, but the finally block still resets
        /// both flags. The boolean result of Suchen is not used.
        /// </summary>
        private void OnSuchen() {
            if(this.inSuche) {
                return;
            }

            try {
                this.inSuche = true;
                this.vonUserGeändert = true;
                this.Suchen();
                this.error.SetError(this, "");
            }
            catch(InvalidOperationException e) {
                Daten.VerweisManager.SendeAusnahme(e);
            }
            finally {
                this.vonUserGeändert = false;
                this.inSuche = false;
            }
        }

        /// <summary>
        /// Clicks only when the button is enabled, visible and unprotected. The click goes through
        /// buSuchen_Click like a mouse click.
        /// </summary>
        public void PerformClick() {
            if(this.buSuchen.Enabled && this.buSuchen.Visible && !this.buSuchen.Protected) {
                this.buSuchen.PerformClick();
            }
        }

        protected virtual void PickerValidating() {
            throw new NotImplementedException();
        }

        public virtual void SetTextboxNummerSize(int Width) {
            if(tbNummer != null) {
                this.tbNummer.Size = new System.Drawing.Size(Width, this.tbNummer.Size.Height);
            }
        }

        protected virtual bool Suchen() {
            throw new NotImplementedException();
        }

        public bool ValidateAndAcceptChanges() {
            if(this.isValidating) {
                return true;
            }

            this.isValidating = true;
            System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
            // This picker's own OnValidating override is run, which also raises the Validating
            // event. The result is true unless the validation or a handler sets Cancel.
            this.OnValidating(e);
            this.isValidating = false;
            return !e.Cancel;
        }

        /// <summary>
        /// Switches a static EditableComboBox flag on for the length of the search. The finally
        /// block restores the earlier value even when the search throws.
        /// </summary>
        private void buSuchen_Click(object sender, System.EventArgs e) {
            bool getSelectedValueDBKey = EditableComboBox.CacheDataFromDB_GetSelectedValueDBKey;
            EditableComboBox.CacheDataFromDB_GetSelectedValueDBKey = true;

            try {
                this.OnSuchen();
            }
            finally {
                EditableComboBox.CacheDataFromDB_GetSelectedValueDBKey = getSelectedValueDBKey;
            }
        }

        /// <summary>
        /// Only edits in a focused box count as modifications. Programmatic changes made while
        /// focus is elsewhere, such as Empty or the Nummer setter, raise ContentChanged without
        /// marking the picker modified.
        /// </summary>
        protected void OnContentChanged(object sender, EventArgs e) {
            if(((Control)sender).Focused && !this.isProtected) {
                this.modified = true;
            }

            if(this.ContentChanged != null) {
                this.ContentChanged(this, new EventArgs());
            }
        }

        protected override void OnEnter(EventArgs e) {
            base.OnEnter(e);
            ZephirDialogHelper.ProtectedHelperMessage(this);
        }

        /// <summary>
        /// A protected picker returns without calling base.OnValidating, so the Validating event is
        /// not raised. Example traces: unmodified "42" only raises the event; empty with AllowEmpty
        /// false sets Cancel and the error text; edited "42" runs PickerValidating, clears the
        /// error and resets modified.
        /// </summary>
        protected override void OnValidating(System.ComponentModel.CancelEventArgs e) {
            if(this.isProtected) {
                return;
            }

            try {
                if((this.tbCode != null && this.tbCode.Text != "")
                || (this.tbNummer != null && this.tbNummer.Text != "")
                ) {
                    if(!this.modified) {
                        base.OnValidating(e);
                        return;
                    }
                }
                else if(!this.allowEmpty) {
                    throw new Exception(Sprachtools.Translate("Sie müssen einen Wert eingeben."));
                }

                // An empty entry with AllowEmpty true also reaches PickerValidating, with
                // vonUserGeändert left false unless the user cleared the box.
                if(this.modified) {
                    this.vonUserGeändert = true;
                }

                this.PickerValidating();

                this.error.SetError(this, "");

                this.modified = false;
            }
            catch(Exception ex) {
                e.Cancel = true;
                this.error.SetError(this, ex.Message);
            }
            finally {
                this.vonUserGeändert = false;
            }

            // The Validating event is raised after the picker's own checks, so handlers already
            // see Cancel set by a failure.
            base.OnValidating(e);
        }

        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Returning false after the search means the key is not reported as handled, so normal key
        /// processing continues.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData) {
            if(!this.isProtected && keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.PickerSuche)) {
                this.OnSuchen();
                return false;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates both entry boxes and wires each one's TextChanged to OnContentChanged; the
        /// constructor later discards one of them. The button does not cause validation, so
        /// clicking it does not first validate the focused control.
        /// </summary>
        private void InitializeComponent() {
            this.buSuchen = new WindowsControlLibrary.SpecialControls.ZephirSuchButton();
            this.tbBezeichnung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbNummer = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.tbCode = new WindowsControlLibrary.SpecialControls.IntegerTextBox();
            this.SuspendLayout();
            //
            // buSuchen
            //
            this.buSuchen.CausesValidation = false;
            this.buSuchen.Dock = System.Windows.Forms.DockStyle.Left;
            this.buSuchen.Location = new System.Drawing.Point(100, 0);
            this.buSuchen.Name = "buSuchen";
            this.buSuchen.Size = new System.Drawing.Size(19, 21);
            this.buSuchen.TabIndex = 1;
            this.buSuchen.TabStop = false;
            this.buSuchen.Click += new System.EventHandler(this.buSuchen_Click);
            //
            // tbBezeichnung
            //
            this.tbBezeichnung.BackColor = System.Drawing.Color.Beige;
            this.tbBezeichnung.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbBezeichnung.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbBezeichnung.Location = new System.Drawing.Point(117, 0);
            this.tbBezeichnung.Name = "tbBezeichnung";
            this.tbBezeichnung.ReadOnly = true;
            this.tbBezeichnung.Size = new System.Drawing.Size(115, 21);
            this.tbBezeichnung.TabIndex = 2;
            this.tbBezeichnung.TabStop = false;
            //
            // tbNummer
            //
            this.tbNummer.BackColor = System.Drawing.SystemColors.Window;
            this.tbNummer.Dock = System.Windows.Forms.DockStyle.Left;
            this.tbNummer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbNummer.Location = new System.Drawing.Point(50, 0);
            this.tbNummer.Name = "tbNummer";
            this.tbNummer.Size = new System.Drawing.Size(50, 21);
            this.tbNummer.TabIndex = 0;
            this.tbNummer.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbNummer.TextChanged += new System.EventHandler(this.OnContentChanged);
            //
            // tbCode
            //
            this.tbCode.BackColor = System.Drawing.SystemColors.Window;
            this.tbCode.Dock = System.Windows.Forms.DockStyle.Left;
            this.tbCode.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbCode.Location = new System.Drawing.Point(0, 0);
            this.tbCode.MaxLength = 11;
            this.tbCode.Name = "tbCode";
            this.tbCode.Size = new System.Drawing.Size(50, 21);
            this.tbCode.TabIndex = 0;
            this.tbCode.TextChanged += new System.EventHandler(this.OnContentChanged);
            //
            // BasePicker2
            //
            this.Controls.Add(this.tbBezeichnung);
            this.Controls.Add(this.buSuchen);
            this.Controls.Add(this.tbNummer);
            this.Controls.Add(this.tbCode);
            this.Name = "BasePicker2";
            this.Size = new System.Drawing.Size(232, 21);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
