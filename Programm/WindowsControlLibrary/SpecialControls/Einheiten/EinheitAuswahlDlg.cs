/*
 * Shows all units in a list, filtered by category, preselects one, and lets the user pick how it
 * is written via three radio buttons. The constructor fills the list once and sets the radio
 * buttons. Afterwards Einheit reads the selected row, EinheitModus reads the radio buttons, and
 * EinheitString passes both to WaWiEinheit. OK is enabled only while a row is selected, and
 * activating a row closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls.Einheiten
{
    /// <summary>
    /// Auswahl einer Einheit mit ihrer Schreibweise (EinheitenPicker2 im Lagermodus): alle Einheiten ohne die
    /// ausgeschlossenen Kategorien (sind Kategorien eingeschlossen, nur diese), dazu Einheitenzeichen, Bezeichnung oder
    /// Mehrzahl. Mit NurEinheitzeichen bleibt es beim Einheitenzeichen. Vorgewählt ist die übergebene Einheit, sonst die
    /// Einheit, deren Zeichen oder Bezeichnung im Picker steht.
    /// </summary>
    public class EinheitAuswahlDlg : ZephirDialog
    {
        private IContainer components;
        private BaseListView lvEinheiten;
        private ColumnHeader chZeichen;
        private ColumnHeader chBezeichnung;
        private ColumnHeader chMehrzahl;
        private ColumnHeader chKategorie;
        private Panel panelModus;
        private ZephirRadioButton rbZeichen;
        private ZephirRadioButton rbBezeichnung;
        private ZephirRadioButton rbMehrzahl;

        public EinheitAuswahlDlg(string Nummer, List<EinheitKategorie> ExcludedKats, List<EinheitKategorie> IncludedKats, bool NurEinheitzeichen, WaWiEinheit WaWiEinheit)
        {
            InitializeComponent();
            // Without a current user the constructor stops here, so the captions stay untranslated
            // and the list stays empty.
            if (User.Current == null)
                return;

            Text = Sprachtools.Translate("Einheit auswählen");
            chZeichen.Text = Sprachtools.Translate("Einheitenzeichen");
            chBezeichnung.Text = Sprachtools.Translate("Bezeichnung");
            chMehrzahl.Text = Sprachtools.Translate("Bezeichnung (Mehrzahl)");
            chKategorie.Text = Sprachtools.Translate("Kategorie");
            rbZeichen.Text = chZeichen.Text;
            rbBezeichnung.Text = chBezeichnung.Text;
            rbMehrzahl.Text = chMehrzahl.Text;
            // The unit symbol option always stays available; the two name options are disabled
            // when only symbols are allowed.
            rbBezeichnung.Enabled = rbMehrzahl.Enabled = !NurEinheitzeichen;

            Einheit vorgabe = WaWiEinheit?.Einheit;
            WaWiEinheitModus modus = WaWiEinheit?.Modus ?? WaWiEinheitModus.Einheitenzeichen;
            // Nummer is only used when no unit was passed or the passed one has the ID of the
            // empty unit. If the match-code lookup throws ArgumentException, no row is
            // preselected.
            if ((vorgabe == null || vorgabe.ID == EinheitenTabelle.LeereEinheit?.ID) && !string.IsNullOrEmpty(Nummer))
            {
                try
                {
                    vorgabe = EinheitenTabelle.LadeEinheitDurchMatchCode(Nummer, out modus);
                }
                catch (ArgumentException)
                {
                    vorgabe = null;
                }
            }
            // This comes after the lookup, so a mode the lookup found in Nummer cannot override
            // the symbol-only restriction.
            if (NurEinheitzeichen)
                modus = WaWiEinheitModus.Einheitenzeichen;

            lvEinheiten.BeginUpdate();
            foreach (Einheit E in EinheitenTabelle.LadeEinheiten())
            {
                // Exclusion is checked first, so a category in both lists is left out. An empty
                // IncludedKats counts as no restriction, like null.
                if (ExcludedKats != null && ExcludedKats.Contains(E.Kategorie))
                    continue;
                if (IncludedKats != null && IncludedKats.Count > 0 && !IncludedKats.Contains(E.Kategorie))
                    continue;
                ListViewItem LVI = new ListViewItem(new[] { E.Einheitenzeichen, E.Bezeichnung, E.Bezeichnung_Mehrzahl, E.Kategorie?.ToString() ?? "" }) { Tag = E };
                lvEinheiten.Items.Add(LVI);
                // Matching is by ID, so a different Einheit instance with the same ID is still
                // preselected.
                if (vorgabe != null && E.ID == vorgabe.ID)
                {
                    LVI.Selected = true;
                    LVI.Focused = true;
                }
            }
            lvEinheiten.EndUpdate();
            // This runs after EndUpdate so the list can scroll the preselected row into view.
            if (lvEinheiten.SelectedItems.Count > 0)
                lvEinheiten.SelectedItems[0].EnsureVisible();

            EinheitModus = modus;
            buOK.Enabled = lvEinheiten.SelectedItems.Count > 0;
        }

        /// <summary>Die gewählte Einheit (null ohne Auswahl).</summary>
        public Einheit Einheit => lvEinheiten.SelectedItems.Count > 0 ? (Einheit)lvEinheiten.SelectedItems[0].Tag : null;

        /// <summary>Die gewählte Schreibweise.</summary>
        public WaWiEinheitModus EinheitModus
        {
            // If several buttons are checked, Mehrzahl wins over Bezeichnung. If none is checked,
            // the result is Einheitenzeichen.
            get => rbMehrzahl.Checked ? WaWiEinheitModus.Bezeichnung_MZ : rbBezeichnung.Checked ? WaWiEinheitModus.Bezeichnung : WaWiEinheitModus.Einheitenzeichen;
            set
            {
                // Each button is assigned, so a value checks exactly its own button. The old enum
                // aliases share these values and select the same button.
                rbZeichen.Checked = value == WaWiEinheitModus.Einheitenzeichen;
                rbBezeichnung.Checked = value == WaWiEinheitModus.Bezeichnung;
                rbMehrzahl.Checked = value == WaWiEinheitModus.Bezeichnung_MZ;
            }
        }

        /// <summary>Die gewählte Einheit in ihrer Schreibweise, leer ohne Auswahl.</summary>
        public string EinheitString => Einheit == null ? "" : new WaWiEinheit(Einheit, EinheitModus).Bezeichnung;

        private void lvEinheiten_SelectedIndexChanged(object sender, EventArgs e)
        {
            buOK.Enabled = lvEinheiten.SelectedItems.Count > 0;
        }

        private void lvEinheiten_ItemActivate(object sender, EventArgs e)
        {
            // A double-click or Enter only closes the dialog when a row is actually selected.
            if (Einheit != null)
                DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lvEinheiten = new BaseListView();
            chZeichen = new ColumnHeader();
            chBezeichnung = new ColumnHeader();
            chMehrzahl = new ColumnHeader();
            chKategorie = new ColumnHeader();
            panelModus = new Panel();
            rbZeichen = new ZephirRadioButton();
            rbBezeichnung = new ZephirRadioButton();
            rbMehrzahl = new ZephirRadioButton();
            buttonPanel.SuspendLayout();
            panelModus.SuspendLayout();
            SuspendLayout();
            buAbbrechen.Location = new Point(434, 8);
            buOK.Location = new Point(346, 8);
            buttonPanel.Location = new Point(0, 383);
            buttonPanel.Size = new Size(520, 40);
            chZeichen.Width = 110;
            chBezeichnung.Width = 150;
            chMehrzahl.Width = 150;
            chKategorie.Width = 90;
            lvEinheiten.Columns.AddRange(new[] { chZeichen, chBezeichnung, chMehrzahl, chKategorie });
            lvEinheiten.Dock = DockStyle.Fill;
            lvEinheiten.FullRowSelect = true;
            lvEinheiten.HideSelection = false;
            lvEinheiten.MultiSelect = false;
            lvEinheiten.Name = "lvEinheiten";
            lvEinheiten.TabIndex = 0;
            lvEinheiten.View = View.Details;
            lvEinheiten.SelectedIndexChanged += lvEinheiten_SelectedIndexChanged;
            lvEinheiten.ItemActivate += lvEinheiten_ItemActivate;
            rbZeichen.Location = new Point(4, 6);
            rbZeichen.Name = "rbZeichen";
            rbZeichen.Size = new Size(150, 20);
            rbZeichen.TabIndex = 0;
            rbBezeichnung.Location = new Point(160, 6);
            rbBezeichnung.Name = "rbBezeichnung";
            rbBezeichnung.Size = new Size(150, 20);
            rbBezeichnung.TabIndex = 1;
            rbMehrzahl.Location = new Point(316, 6);
            rbMehrzahl.Name = "rbMehrzahl";
            rbMehrzahl.Size = new Size(190, 20);
            rbMehrzahl.TabIndex = 2;
            panelModus.Controls.Add(rbZeichen);
            panelModus.Controls.Add(rbBezeichnung);
            panelModus.Controls.Add(rbMehrzahl);
            panelModus.Dock = DockStyle.Bottom;
            panelModus.Name = "panelModus";
            panelModus.Size = new Size(520, 32);
            panelModus.TabIndex = 1;
            ClientSize = new Size(520, 423);
            Controls.Add(lvEinheiten);
            Controls.Add(panelModus);
            FormSize = new Size(536, 462);
            Name = "EinheitAuswahlDlg";
            Text = "Einheit";
            Controls.SetChildIndex(buttonPanel, 0);
            Controls.SetChildIndex(panelModus, 0);
            Controls.SetChildIndex(lvEinheiten, 0);
            buttonPanel.ResumeLayout(false);
            panelModus.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
