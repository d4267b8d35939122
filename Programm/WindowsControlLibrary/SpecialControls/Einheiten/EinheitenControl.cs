/*
 * Combines a decimal text box with a drop-down of the units of one category, plus a calculate
 * button that is used only for area and volume. Setting EinheitKategorie loads that category's
 * units from EinheitenTabelle, fills the combo, selects the standard unit, and rebuilds the button
 * layout and the "convert to" context menu. With EinheitenUmrechnen on, Tag caches the current
 * value expressed in the standard unit. Text edits and WertEinheit assignments refresh that cache,
 * and a unit change in the combo reads it back to rescale the number. Wert writes only take effect
 * once aktWertEinheit exists, so WertEinheit must be set or read with a unit selected first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary.Globalization;
using Daten;

namespace WindowsControlLibrary.SpecialControls.Einheiten
{
    /// <summary>
    /// Protected, validation and ContentChanged follow the interfaces this control implements;
    /// Protected also locks the child text box, combo and button together.
    /// </summary>
    public class EinheitenControl : ZephirUserControl, IProtectableControl, IValidatableControl, IContentChangeableControl
    {
        /// <summary>
        /// Parameterless signature of the tbWertleave event, raised when the text box loses focus.
        /// </summary>
        public delegate void tbWertLeaveEvent();

        #region Felder
        /// <summary>
        /// Liefert den Errorprovider für den Clienten
        /// </summary>
        protected ErrorProvider errorProvider;

        IList einheitenListe;
        User user;

        /// <summary>
        /// die Code-Standard-Einheit für die gewählte Kategorie.
        /// </summary>
        protected Einheit standardEinheit;

        /// <summary>
        /// Repräsentiert die ausgewählte Einheit und kann diese ändern.
        /// </summary>
        protected WertEinheit aktWertEinheit;

        /// <summary>
        /// Einheit des Maximalwerts.
        /// </summary>
        private WertEinheit maxWertEinheit;

        /// <summary>
        /// Einheit des Minimalwerts.
        /// </summary>
        private WertEinheit minWertEinheit;

        /// <summary>
        /// Null means no category is chosen; StandardEinheit then returns null and the conversion
        /// context menu stays empty.
        /// </summary>
        private EinheitKategorie kategorie;
        /// <summary>
        /// Gates both the Tag cache in SetzeUmrechnungsTag and the rescaling in OnEinheitGeändert.
        /// </summary>
        private bool bEinheitenUmrechnen;

        /// <summary>
        /// falls der Combobox-SelectedIndex bei der Initialisierung automatisch gesetzt wird.
        /// </summary>
        bool isLoading;

        /// <summary>
        /// Status, ob das Control für Benutzereingaben gesperrt ist
        /// </summary>
        bool isprotected;

        private Int32 ausschussgrundID;

        private System.ComponentModel.IContainer components;
        public WindowsControlLibrary.SpecialControls.DecimalTextBox tbWert;
        public WindowsControlLibrary.BaseControls.ZephirComboBox cobEinheit;
        protected System.Windows.Forms.ContextMenu contextMenu1;
        private WindowsControlLibrary.BaseControls.ZephirButton buBerechnen;
        private System.Windows.Forms.MenuItem miUmrechnen;
        #endregion

        #region Properties
        /// <summary>
        /// Die einzelnen Einheiten der in der Combobox momentan zur Verfügung stehenden Kategorie.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Einheit> AktEinheiten;

        /// <summary>
        /// Repräsentiert die kategorie.
        /// </summary>
        /// <value>Die gewählte Kategorie.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EinheitKategorie EinheitKategorie
        {
            get
            {
                return kategorie;
            }
            set
            {
                // Reassigning the same category returns early, so the combo items and current
                // selection are not reloaded.
                if (kategorie == value)
                    return;

                kategorie = value;
                // Clears the cached standard unit so the StandardEinheit getter loads it again for
                // the new category.
                standardEinheit = null;
                AktEinheiten = EinheitenTabelle.LadeEinheitenDurchKategorie(kategorie);
                this.cobEinheit.Items.Clear();
                // Categories listed in LeereEinheitZulässig get an empty-string entry first,
                // letting the user pick no unit; the Einheit getter maps that entry to null.
                if (EinheitKategorie.LeereEinheitZulässig.Contains(kategorie))
                    this.cobEinheit.Items.Add("");
                foreach (Einheit EinheitTemp in AktEinheiten)
                    this.cobEinheit.Items.Add(EinheitTemp);

                // Lade die Standardeinheit
                this.cobEinheit.SelectedItem = EinheitenTabelle.LadeStandardEinheit(kategorie);

                // Both the button layout and the context menu depend on the category, so they are
                // rebuilt after every category change.
                BerechnenButtonAnpassen();                
                UmrechnenContextMenuAnpassen();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public User User
        {
            get
            {
                return user;
            }
            set
            {
                user = value;
            }
        }
        /// <Summary>
        /// Holt oder setzt die Farbe des Textbox-Text-Inhalts
        /// </Summary>
        public Color TbWertForeColor
        {
            get
            {
                return this.tbWert.ForeColor;
            }
            set
            {
                this.tbWert.ForeColor = value;
            }
        }

        public IList EinheitenListe
        {
            get
            {
                return einheitenListe;
            }
            set
            {
                einheitenListe = value;
            }
        }

        /// <Summary>
        /// Ausgewählte Einheit
        /// </Summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Einheit Einheit
        {
            get
            {
                // A null selection or the empty-string entry yields null instead of a failed cast.
                if (this.cobEinheit.SelectedItem != null && this.cobEinheit.SelectedItem.ToString() != "")
                    return (Einheit)this.cobEinheit.SelectedItem;
                return null;
            }
            set
            {
                if (value != null)
                {
                    // The category is set first so the combo holds the matching units. Selection
                    // then goes through the displayed text, so it depends on an item showing the
                    // same text as Einheitenzeichen.
                    this.EinheitKategorie = value.Kategorie;
                    this.cobEinheit.Text = value.Einheitenzeichen;
                }
                else
                    this.cobEinheit.SelectedIndex = -1;

                // Keeps the cached value-and-unit pair in step with the combo, so later Wert
                // writes use the new unit.
                if (aktWertEinheit != null)
                    aktWertEinheit.AktEinheit = value;
            }
        }

        /// <Summary>
        /// Ausgewählte Einheit (kein Validating)
        /// </Summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Einheit EinheitWithoutValidating
        {
            get
            {
                // The type test skips the empty-string entry, which then returns null.
                if (this.cobEinheit.SelectedItem is Einheit)
                    try
                    {
                        return (Einheit)this.cobEinheit.SelectedItem;
                    }
                    catch (Exception)
                    {
                    }
                return null;
            }
        }

        public Einheit StandardEinheit
        {
            get
            {
                // Loaded lazily and cached until the category changes, which resets the cache.
                if (this.kategorie == null)
                    return null;

                if (this.standardEinheit == null)
                {
                    this.standardEinheit = EinheitenTabelle.LadeStandardEinheit(kategorie);
                }
                return standardEinheit;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WertEinheit MaxWertEinheit
        {
            get
            {
                return maxWertEinheit;
            }
            set
            {
                maxWertEinheit = value;
                // Re-runs the selection handler with null event args even though the selection has
                // not changed, which triggers rescaling and ContentChanged.
                cobEinheit_SelectedIndexChanged(this, null);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WertEinheit MinWertEinheit
        {
            get
            {
                return minWertEinheit;
            }
            set
            {
                minWertEinheit = value;
                // Same re-run of the selection handler as for MaxWertEinheit.
                cobEinheit_SelectedIndexChanged(this, null);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WertEinheit WertEinheit
        {
            get
            {
                // Each read builds a fresh pair from the text box value and the unit reloaded by
                // ID, and stores it in aktWertEinheit as a side effect. With no unit or unit ID 0
                // it returns null and leaves aktWertEinheit as it was.
                if (Einheit != null && Einheit.ID != 0)
                    return this.aktWertEinheit = new WertEinheit(Wert, EinheitenTabelle.LadeEinheitDurchID(Einheit.ID));
                return null;
            }
            set
            {
                aktWertEinheit = value;
                if (aktWertEinheit != null)
                {
                    // The field is assigned before this line because the Wert setter writes only
                    // through a non-null aktWertEinheit.
                    Wert = value.Wert;
                    Einheit = value.AktEinheit;
                }
                else
                {
                    // A null pair clears both the text and the combo selection.
                    this.tbWert.Text = "";
                    this.Einheit = null;
                }
                // Notifies listeners first, then refreshes the standard-unit cache in Tag from the
                // new value.
                OnAuswahlGeändert();
                SetzeUmrechnungsTag();
            }
        }
        /// <Summary>
        /// Setzt die Combobox.Protected-Eigenschaft des Controls auf dieses Element
        /// </Summary>
        public bool ComboboxProtected
        {
            get { return this.cobEinheit.Protected; }
            set
            {
                this.cobEinheit.Protected = value;
            }
        }

        /// <Summary>
        /// Sollen die Einheiten automatisch umgerechnet werden
        /// </Summary>
        [DefaultValue(false)]
        public bool EinheitenUmrechnen
        {
            get { return bEinheitenUmrechnen; }
            set { bEinheitenUmrechnen = value; }
        }

        public bool Protected
        {
            get { return this.isprotected; }
            set
            {
                this.isprotected = value;
                // The text box stays locked while its ProtectedSperre is set, even when the
                // control itself is unprotected, because the two flags are ORed.
                this.tbWert.Protected = tbWert.ProtectedSperre | this.isprotected;
                this.cobEinheit.Protected = this.isprotected;
                this.buBerechnen.Protected = this.isprotected;
            }
        }

        private bool showBerechnenButton = true;
        [DefaultValue(true)]
        public bool ShowBerechnenButton
        {
            get
            {
                return showBerechnenButton;
            }
            set
            {
                showBerechnenButton = value;
                BerechnenButtonAnpassen();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(true)]
        public bool ShowCombobox
        {
            get { return this.cobEinheit.Visible; }
            set
            {
                this.cobEinheit.Visible = value;
                // With the Right anchor present, as InitializeComponent sets it, the XOR clears it
                // so the width change below does not stretch the text box; the line after the
                // width change sets it again.
                this.tbWert.Anchor = this.tbWert.Anchor ^ AnchorStyles.Right;
                // With the designer widths of 88, 58 and 22, a visible combo gives a width of 168,
                // and a hidden combo gives 88.
                this.Width = value ? tbWert.Width + cobEinheit.Width + buBerechnen.Width : tbWert.Width;
                tbWert.Anchor = tbWert.Anchor | AnchorStyles.Right;
            }
        }
        /// <Summary>
        /// Setzt die Textbox.Protected-Eigenschaft des Controls auf dieses Element
        /// </Summary>
        public bool TextboxProtected
        {
            get { return this.tbWert.Protected; }
            set
            {
                this.tbWert.Protected = value;
            }
        }

        /// <Summary>
        /// Setzt die Textbox.ProtectedSperre-Eigenschaft des Controls auf dieses Element
        /// </Summary>
        public bool TextboxProtectedSperre
        {
            get { return tbWert.ProtectedSperre; }
            set
            {
                tbWert.ProtectedSperre = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal MaxValue
        {
            set { this.tbWert.MaxValue = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal MinValue
        {
            set { this.tbWert.MinValue = value; }
        }

        /// <Summary>
        /// Wert der Textbox. (Kein Validating) .
        /// </Summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal ValueWithoutValidating
        {
            get
            {
                // Empty text or text that Convert.ToDecimal cannot parse under the current culture
                // gives 0 instead of throwing.
                if (this.tbWert.Text != "")
                    try
                    {
                        return Convert.ToDecimal(this.tbWert.Text);
                    }
                    catch (Exception)
                    {
                    }
                return 0;
            }
        }


        /// <Summary>
        /// Liefert den aktuellen Wert der Textbox oder Setzt den Wert der Textbox.
        /// </Summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal Wert
        {
            get { return this.tbWert.Value; }
            set
            {
                // Before aktWertEinheit exists, assignments are ignored entirely, so neither the
                // text nor the cache changes.
                if (this.aktWertEinheit != null)
                {
                    this.aktWertEinheit.Wert = value;
                    // Without a unit the stored number is updated but the text box is shown empty.
                    if (aktWertEinheit.AktEinheit == null)
                        this.tbWert.Text = "";
                    else
                        this.tbWert.Value = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Int32 AusschussgrundID
        {
            get { return ausschussgrundID; }
            set { ausschussgrundID = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MaxLength
        {
            set
            {
                // Negative lengths are ignored, so the previous limit stays.
                if (value >= 0) this.tbWert.MaxLength = value;
            }
        }

        /// <Summary>
        /// Liefert bzw. setzt die maximale Anzahl an nachkommastellen.
        /// </Summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MaxNachkommaStellen
        {
            get
            {
                // Reads the decimal places back from a format such as "n3" by trimming the 'n',
                // which gives 3.
                return int.Parse(tbWert.Format.Trim('n'));
            }
            set
            {
                // Only 0 to 9 are accepted, so the format stays "n" plus one digit; other values
                // leave the format unchanged.
                if (value < 10 && value >= 0)
                    tbWert.Format = "n" + value.ToString();
            }
        }

        #endregion Properties

        #region Events
        public event EventHandler AuswahlGeändert;

        public event EventHandler ContentChanged;

        public event tbWertLeaveEvent tbWertleave;
        #endregion Events

        #region Methoden

        #region Eigene Funktionen
        /// <summary>
        /// Appends the category's units to the combo without clearing it or adding an empty entry,
        /// and replaces AktEinheiten.
        /// </summary>
        void AddEinheitenVonKategorie(EinheitKategorie EinheitKategorie)
        {
            this.AktEinheiten = EinheitenTabelle.LadeEinheitenDurchKategorie(EinheitKategorie);
            foreach (Einheit Einheit in this.AktEinheiten)
                this.cobEinheit.Items.Add(Einheit);
        }


        /// <summary>
        /// Removes the unit from both the combo and AktEinheiten so the two stay aligned.
        /// </summary>
        public void RemoveEinheit(Einheit Einheit)
        {
            this.cobEinheit.Items.Remove(Einheit);
            this.AktEinheiten.Remove(Einheit);
        }

        /// <summary>
        /// The button shows only for Fläche or Volumen while ShowBerechnenButton is true. Showing
        /// it moves the combo left and shrinks the text box by the button width, and hiding it
        /// reverses this. For example, with the 22-pixel button, a combo at X 88 moves to 66 and an
        /// 88-wide text box becomes 66. The early returns on the current visibility keep repeated
        /// calls from shifting the layout again.
        /// </summary>
        void BerechnenButtonAnpassen()
        {
            int strategyX = 0;
            int strategyW = 0;

            if ((this.kategorie == EinheitKategorie.Fläche || this.kategorie == EinheitKategorie.Volumen) && showBerechnenButton)
            {
                if (buBerechnen.Visible) return;
                buBerechnen.Visible = true;
                strategyX = cobEinheit.Location.X - buBerechnen.Width;
                strategyW = tbWert.Width - buBerechnen.Width;

                this.cobEinheit.Location = new Point(strategyX, this.cobEinheit.Location.Y);
                this.tbWert.Width = strategyW;
            }
            else
            {
                if (!buBerechnen.Visible) return;
                buBerechnen.Visible = false;
                strategyX = cobEinheit.Location.X + buBerechnen.Width;
                strategyW = tbWert.Width + buBerechnen.Width;

                this.cobEinheit.Location = new Point(strategyX, this.cobEinheit.Location.Y);
                this.tbWert.Width = strategyW;
            }
        }

        /// <summary>
        /// Raises AuswahlGeändert only when a handler is attached.
        /// </summary>
        void OnAuswahlGeändert()
        {
            if (AuswahlGeändert != null)
                AuswahlGeändert(this, EventArgs.Empty);
        }

        void OnEinheitGeändert()
        {
            // No rescaling happens when conversion is off or the control is protected.
            if (!EinheitenUmrechnen || Protected) return;

            // Tag holds the last value converted into the standard unit as a decimal. That
            // value is converted into the newly chosen unit, so switching units rescales the
            // number instead of keeping it.
            if (this.Tag == null) return;
            var tempEinheit = new WertEinheit((decimal)this.Tag, StandardEinheit);
            // The result goes through the Wert setter, so it is dropped when aktWertEinheit is
            // null.
            this.Wert = tempEinheit.Convert(Einheit).Wert;
        }

        public void SetErrorprovider(string Message)
        {
            // The error icon is attached to the whole control, not to the text box or combo.
            this.errorProvider.SetError(this, Message);
        }

        private void SetzeUmrechnungsTag()
        {
            // Each read of WertEinheit here rebuilds aktWertEinheit from the text box and selected
            // unit.
            if (!EinheitenUmrechnen || this.StandardEinheit == null || this.WertEinheit == null) return;

            // Stores the current value expressed in the standard unit as a decimal. OnEinheitGeändert
            // later reads it back through a direct cast to decimal.
            if (this.Tag == null)
                this.Tag = this.WertEinheit.Convert(StandardEinheit).Wert;
            else
            {
                var faktorvergleich = this.WertEinheit.Convert(StandardEinheit).Wert;

                // Tag is rewritten only when the standard-unit value has actually changed.
                if (faktorvergleich != ((decimal)Tag))
                    this.Tag = faktorvergleich;
            }
        }

        /// <summary>
        /// Fügt dem Contextmenü je Einheit der Kategorie einen Eintrag hinzu.
        /// </summary>
        private void UmrechnenContextMenuAnpassen()
        {
            // Clears the old entries first so that repeated category changes do not accumulate
            // menu items.
            this.miUmrechnen.MenuItems.Clear();
            if (this.kategorie == null) return;

            foreach (Einheit einheit in EinheitenTabelle.LadeEinheitenDurchKategorie(this.kategorie))
            {
                var miEinheit = new ZephirMenuItem(einheit.Bezeichnung);
                // Stores the unit ID as a boxed int; miTemp_Click unboxes it with an int cast to
                // reload the unit.
                miEinheit.Tag = einheit.ID;
                miEinheit.Click += new EventHandler(miTemp_Click);
                this.miUmrechnen.MenuItems.Add(miEinheit);
            }
        }
        #endregion

        #region Events

        // Löst das Ereignis Validating aus und liefert true,
        // falls dieses Ereignis nicht abgebrochen wurde.
        public bool ValidateAndAcceptChanges()
        {
            // Runs all Validating handlers, including EinheitenControl_Validating, and reports
            // true unless one of them cancelled.
            CancelEventArgs ev = new CancelEventArgs();
            this.OnValidating(ev);
            return !ev.Cancel;
        }


        private void buBerechnen_Click(object sender, EventArgs e)
        {
            // Builds the pair first so the Wert assignment below is not ignored; with no unit
            // selected it stays null and the dialog result is dropped.
            if (this.aktWertEinheit == null)
                this.aktWertEinheit = this.WertEinheit;
            if (kategorie == EinheitKategorie.Fläche)
                using (var blg = new FlaechenDimensionenEingabeDialog())
                {
                    // The dialog is owned by the form hosting this control, and only an OK result
                    // writes the computed area.
                    if (blg.ShowDialog(FindForm()) == DialogResult.OK)
                        this.Wert = blg.Fläche;
                }
            else if (kategorie == EinheitKategorie.Volumen)
                using (var blg = new VolumenDimensionenEingabeDialog())
                {
                    if (blg.ShowDialog(FindForm()) == DialogResult.OK)
                        this.Wert = blg.Volumen;
                }

        }

        /// <summary>
        /// Runs on user selection and also directly from the MaxWertEinheit and MinWertEinheit
        /// setters.
        /// </summary>
        private void cobEinheit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set while this handler writes the value, so tbWert_TextChanged does not refresh Tag
            // from the rescaled text.
            this.isLoading = true;
            OnEinheitGeändert();
            // An empty text box is filled with 0 after a unit change.
            if (this.tbWert.Text == "")
                this.tbWert.Value = 0;
            if (ContentChanged != null)
            {
                ContentChanged( this, EventArgs.Empty );
            }
            this.isLoading = false;
        }

        private void EinheitenControl_SizeChanged(object sender, System.EventArgs e)
        {
            // Keeps the control at least 24 pixels high, which is the height of the button and the
            // combo.
            if (this.Height < 24)
                this.Size = new System.Drawing.Size(this.Width, 24);
        }

        private void EinheitenControl_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A protected control is never validated and never cancels focus changes.
            if (Protected) return;

            // Validate
            try
            {
                // A non-empty, nonzero value needs a unit. A unit without a category throws, and
                // the catch block reports it as a request to pick another unit.
                if (this.tbWert.Text != "" && this.tbWert.Value != 0)// Wert eingegeben ?
                {
                    if (this.Einheit == null)
                    {
                        this.errorProvider.SetError(this, Sprachtools.Translate("Bitte wählen Sie eine Einheit aus der Liste aus."));
                        e.Cancel = true;
                    }
                    else
                    {
                        if (this.Einheit.Kategorie == null)
                            throw new ApplicationException();
                        else
                            this.errorProvider.SetError(this, "");
                    }
                }
                else
                {
                    // Empty or zero input: empty text with no unit is valid, empty text with a
                    // unit asks for a value, and a zero value is accepted.
                    if (this.Einheit != null && this.Einheit.Kategorie == null) throw new ApplicationException();

                    if (this.Einheit == null && this.tbWert.Text == "")
                        this.errorProvider.SetError(this, "");
                    else
                        if (this.tbWert.Text == "")
                        {
                            e.Cancel = true;
                            this.errorProvider.SetError(this, Sprachtools.Translate("Bitte geben Sie einen gültigen Wert ein."));
                        }
                        else
                            this.errorProvider.SetError(this, "");
                }
            }
            catch (Exception)
            {
                // Any exception, including one from reading the text box value, is shown as a
                // request to pick another unit and cancels the focus change.
                this.errorProvider.SetError(this, Sprachtools.Translate("Bitte wählen Sie eine andere Einheit aus der Liste aus."));
                e.Cancel = true;
            }
        }



        private void miTemp_Click(object sender, EventArgs e)
        {
            // Needs a selected unit; the clicked item's Tag gives the target unit ID, and the
            // converted pair goes through the WertEinheit setter, which updates the text, combo
            // and Tag.
            if (this.WertEinheit == null) return;
            this.WertEinheit = this.WertEinheit.Convert(EinheitenTabelle.LadeEinheitDurchID((int)((ZephirMenuItem)sender).Tag));
        }

        public void OnBearbeiten(object sender, EventArgs e)
        {
            // Only an existing selection can be edited; on OK the edited unit is reassigned, which
            // also reloads its category.
            if (this.Einheit != null)
                using (var EinheitenEditDialog = new EinheitenEditDialog(this.Einheit, false))
                {
                    if (EinheitenEditDialog.ShowDialog(FindForm()) == DialogResult.OK)
                        this.Einheit = EinheitenEditDialog.AktuelleEinheit;
                }
        }

        private void OnHinzufügen(object sender, EventArgs e)
        {
            // The dialog result is not used, and the combo is not reloaded here.
            using (var EinheitenEditDialog = new EinheitenEditDialog(false))
                EinheitenEditDialog.ShowDialog(FindForm());
        }

        /// <summary>
        /// Converts to the next larger unit of the same category, meaning the unit with the
        /// smallest factor that is still above the current one. The value is divided by the ratio
        /// of the two factors. For example, with factors 1, 1000 and 1000000 and a current factor
        /// of 1, the unit with factor 1000 is picked, and 2500 becomes 2500 / (1000 / 1) = 2.5.
        /// </summary>
        private void OnUpUmrechnen(object sender, EventArgs e)
        {
            if (Einheit != null)
            {
                //Hochrechnen
                var eO = Einheit;
                Einheit eN = null;
                var l = EinheitenTabelle.LadeEinheitenDurchKategorie( eO.Kategorie );
                // Reading WertEinheit also refreshes aktWertEinheit from the current text.
                var wert = WertEinheit.Wert;
                var kategorieFaktor = EinheitenTabelle.LadeStandardEinheit( eO.Kategorie );
                // Stays 0, so the check below requires the category to hold at least two units.
                var einheitenindex = 0;
                //vorbedingungen
                if (l.Count > einheitenindex + 1)
                {

                    //Umrechnungstabelle
                    for (int i = 0; i < l.Count; i++)
                    {
                        //größerer Faktor kann umegerechnet werden
                        if (l[i].Faktor > eO.Faktor)
                        {
                            // The first larger factor seeds the candidate, and any later larger
                            // factor that is smaller than the candidate replaces it.
                            if (eN == null) eN = l[i];
                            //kleinerer Faktor wird umgerechnet
                            if (l[i].Faktor < eN.Faktor) eN = l[i];
                        }
                    }
                    //Umrechnung gefunden
                    if (eN != null)
                    {
                        decimal umrechnungswert;
                        //wenn größer als die Kategorieeinheit
                        if (eO.Faktor >= kategorieFaktor.Faktor)
                        {
                            // Above or at the standard unit, the ratio of the new factor to the
                            // old one divides the value.
                            umrechnungswert = eN.Faktor / eO.Faktor;
                            wert = wert / umrechnungswert;


                        }
                        else
                        {
                            // Below the standard unit, the value is divided by the ratio of the
                            // two factors as well.
                            umrechnungswert = eN.Faktor / eO.Faktor;
                            wert = wert / umrechnungswert;

                        }
                        // The setter updates the text, combo and Tag, and raises AuswahlGeändert.
                        WertEinheit = new WertEinheit(wert, eN);
                    }
                    //keine Umrechnungsmöglichkeit gefunden
                    else
                        VerweisManager.SendeNachricht(Sprachtools.Translate("In eine weitere Einheit kann nicht umgerechnet werden."));

                }
            }
        }
        #endregion Events
        #endregion Methoden

        public EinheitenControl()
        {
            InitializeComponent();
            // Without a current user the constructor stops after the layout, so no decimal places
            // are set, no context menu entries are added, miUmrechnen and errorProvider stay
            // unassigned, and the text keeps its designer alignment.
            if (User.Current == null) return;

            // The decimal places come from the installation settings for quantities.
            this.MaxNachkommaStellen = ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS;

            if (User.Current != null)
            {
                this.user = User.Current;

                #region ContextMenü

                this.contextMenu1.MenuItems.Add(new MenuItem(Sprachtools.Translate("Bearbeiten"), OnBearbeiten));
                this.contextMenu1.MenuItems.Add(new MenuItem(Sprachtools.Translate("Hinzufügen"), OnHinzufügen));

                // Created empty; UmrechnenContextMenuAnpassen fills it with one item per unit
                // whenever the category changes.
                this.miUmrechnen = new MenuItem(Sprachtools.Translate("Umrechnen in .."));
                this.contextMenu1.MenuItems.Add(this.miUmrechnen);
                #endregion

                this.errorProvider = new ErrorProvider();

                this.tbWert.TextAlign = HorizontalAlignment.Right;

                // No category is set yet, so this hides the button and widens the text box
                // accordingly.
                BerechnenButtonAnpassen();
            }
        }

        /// <summary>
        /// handles the F3-Event
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            // F3 in the text box opens the dimension dialog for area or volume unless the control
            // is protected; the key is still passed to the base class.
            if (keyData == Keys.F3 && tbWert.Focused)
            {
                if (kategorie == EinheitKategorie.Fläche || kategorie == EinheitKategorie.Volumen)
                {
                    if (!this.Protected)
                        buBerechnen_Click(null, EventArgs.Empty);
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        

        private void tbWert_Leave(object sender, EventArgs e)
        {
            // Notifies tbWertleave subscribers, if any, that the text box lost focus.
            if (this.tbWertleave != null) this.tbWertleave();
        }

        private void tbWert_TextChanged(object sender, EventArgs e)
        {
            // ContentChanged is raised for every text change, including those made by the unit
            // handler.
            if (ContentChanged != null)
                ContentChanged(this, EventArgs.Empty);
            // The Tag refresh is skipped while the combo handler rewrites the value.
            if(!isLoading) 
                SetzeUmrechnungsTag();
        }

        protected override void Dispose(bool disposing)
        {
              // Disposes the designer container when disposing, then lets the base class release
              // the child controls.
              if (disposing && (components != null))
              {
                components.Dispose();
              }
              base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the text box at X 0 with width 88, the drop-down-list combo at X 88 with width
        /// 58, and the button at X 146 with width 22, for a total size of 168 by 24, and wires the
        /// text, selection, size and validation handlers.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EinheitenControl));
            this.tbWert = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.cobEinheit = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.buBerechnen = new WindowsControlLibrary.BaseControls.ZephirButton();
            this.SuspendLayout();
            //
            // tbWert
            //
            this.tbWert.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.tbWert.BackColor = System.Drawing.SystemColors.Window;
            this.tbWert.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbWert.Location = new System.Drawing.Point(0, 1);
            this.tbWert.MaxValue = new decimal(new int[] {
                        1316134902,
                        2328,
                        0,
                        65536});
            this.tbWert.MinValue = new decimal(new int[] {
                        1316134902,
                        2328,
                        0,
                        -2147418112});
            this.tbWert.Name = "tbWert";
            this.tbWert.Size = new System.Drawing.Size(88, 21);
            this.tbWert.TabIndex = 3;
            this.tbWert.Value = new decimal(new int[] {
                        0,
                        0,
                        0,
                        131072});
            this.tbWert.TextChanged += new System.EventHandler(this.tbWert_TextChanged);
            this.tbWert.Leave += new System.EventHandler(this.tbWert_Leave);
            //
            // cobEinheit
            //
            this.cobEinheit.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.cobEinheit.BackColor = System.Drawing.SystemColors.Window;
            this.cobEinheit.ContextMenu = this.contextMenu1;
            this.cobEinheit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobEinheit.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cobEinheit.Location = new System.Drawing.Point(88, 0);
            this.cobEinheit.Name = "cobEinheit";
            this.cobEinheit.SelectedID = 0;
            this.cobEinheit.Size = new System.Drawing.Size(58, 23);
            this.cobEinheit.TabIndex = 4;
            this.cobEinheit.SelectedIndexChanged += new System.EventHandler(this.cobEinheit_SelectedIndexChanged);
            //
            // buBerechnen
            //
            this.buBerechnen.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.buBerechnen.Image = ((System.Drawing.Image)(resources.GetObject("buBerechnen.Image")));
            this.buBerechnen.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buBerechnen.Location = new System.Drawing.Point(146, 0);
            this.buBerechnen.Name = "buBerechnen";
            this.buBerechnen.Size = new System.Drawing.Size(22, 24);
            this.buBerechnen.TabIndex = 5;
            this.buBerechnen.Click += new System.EventHandler(this.buBerechnen_Click);
            //
            // EinheitenControl
            //
            this.Controls.Add(this.buBerechnen);
            this.Controls.Add(this.tbWert);
            this.Controls.Add(this.cobEinheit);
            this.Name = "EinheitenControl";
            this.Size = new System.Drawing.Size(168, 24);
            this.SizeChanged += new System.EventHandler(this.EinheitenControl_SizeChanged);
            this.Validating += new System.ComponentModel.CancelEventHandler(this.EinheitenControl_Validating);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
