/*
 * Edits the display settings of one row dimension of a planning board and applies every change to
 * the board at once. The constructor fills the dimension combo boxes from the context and then
 * loads the settings of the context's current row dimension into the controls. Every control
 * except the main row-dimension box is wired to ValueChanged, which writes all control values into
 * the current settings object through Übernehmen and then makes the PlantafelControl rebuild and
 * repaint. Switching the main row dimension first saves the controls into the old settings object,
 * switches the context and loads the new settings into the controls. A shared flag, mutex, mutes
 * both handlers while the code sets control values itself.
 */
namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Globalization;

    public partial class DimensionEinstellungenDialog : ZephirDialog
    {
        /// <summary>
        /// Supplies the dimension list, the description lists per dimension and the settings
        /// object; that object is read from it only after its ZeilenDimension has been set.
        /// </summary>
        private PlantafelKontext kontext;
        /// <summary>
        /// Settings object the controls edit. It is null until
        /// cobZeilenDimensionMain_SelectedIndexChanged first runs, so the Übernehmen call made
        /// before that first load writes nothing.
        /// </summary>
        private PlantafelDimensionEinstellungen currentZeilenDimension;
        private PlantafelControl plantafelControl;
        /// <summary>
        /// Plain re-entry guard, not a thread lock: it is true while code is setting control values
        /// itself, so the SelectedIndexChanged, ValueChanged and CheckedChanged events raised by
        /// those assignments return at once.
        /// </summary>
        private bool mutex;

        public DimensionEinstellungenDialog(PlantafelKontext Kontext, PlantafelControl PlantafelControl)
        {
            this.InitializeComponent();
            this.buOK.Text = Sprachtools.Translate("Schließen");
            this.kontext = Kontext;
            this.plantafelControl = PlantafelControl;
            try
            {
                // Raised before the boxes are filled, so that setting
                // cobZeilenDimensionMain.SelectedValue does not start a full load while the other
                // three dimension boxes are still empty.
                this.mutex = true;
                this.cobZeilenDimensionMain.InitItems(Kontext.PlantafelDimensionen, false);
                this.cobZeilenDimension.InitItems(Kontext.PlantafelDimensionen, false);
                this.cobLevelDimension.InitItems(Kontext.PlantafelDimensionen, false);
                this.cobColorDimension.InitItems(Kontext.PlantafelDimensionen, false);
                this.cobZeilenDimensionMain.SelectedValue = Kontext.ZeilenDimension;
            }
            finally
            {
                this.mutex = false;
            }

            // Runs the load by hand once mutex is false again. With a null sender, the
            // ValueChanged call at its end matches neither dimension branch, so it only applies
            // the settings and refreshes the board.
            this.cobZeilenDimensionMain_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Shared handler for the other controls. It stores all of them, not just the sender,
        /// because Übernehmen always copies the full state.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            if (this.mutex) return;
            try
            {
                this.mutex = true;
                // The sorting choices depend on the level dimension, so its list is rebuilt. The
                // old sort key is kept only if the new list contains it; otherwise the box is set
                // to its empty entry.
                if (sender == this.cobLevelDimension)
                {
                    EnumWrapper v = this.cobLevelSortierung.SelectedValue as EnumWrapper;
                    PlantafelDimension d = (PlantafelDimension)this.cobLevelDimension.SelectedValue;
                    this.cobLevelSortierung.InitItems(this.kontext.LadeDimensionBeschreibungen(d), true);
                    this.cobLevelSortierung.SelectedValue = this.kontext.LadeDimensionBeschreibungen(d).Contains(v) ? v : ZephirComboBox.EmptyValue;
                }

                // The three bar label boxes list descriptions of the colour dimension. All three
                // are refilled, but only box A gets its previous selection carried over by the
                // same contains test.
                if (sender == this.cobColorDimension)
                {
                    EnumWrapper v = this.cobBalkenBezeichnungA.SelectedValue as EnumWrapper;
                    PlantafelDimension d = (PlantafelDimension)this.cobColorDimension.SelectedValue;
                    this.cobBalkenBezeichnungA.InitItems(this.kontext.LadeDimensionBeschreibungen(d), true);
                    this.cobBalkenBezeichnungB.InitItems(this.kontext.LadeDimensionBeschreibungen(d), true);
                    this.cobBalkenBezeichnungC.InitItems(this.kontext.LadeDimensionBeschreibungen(d), true);
                    this.cobBalkenBezeichnungA.SelectedValue = this.kontext.LadeDimensionBeschreibungen(d).Contains(v) ? v : ZephirComboBox.EmptyValue;
                }

                // Übernehmen has to run before SetDimensionElemente, so the settings object
                // already holds the new control values when the board is told to rebuild its
                // dimension elements and repaint.
                this.Übernehmen();
                this.plantafelControl.SetDimensionElemente(true);
                this.plantafelControl.Refresh();
            }
            finally
            {
                // The flag is cleared in finally. If it were not, an exception from the board
                // update would leave every handler muted for the rest of the dialog's life.
                this.mutex = false;
            }
        }

        /// <summary>
        /// Handler for the main row dimension, and the only place where controls are loaded from a
        /// settings object.
        /// </summary>
        private void cobZeilenDimensionMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.mutex) return;
            try
            {
                this.mutex = true;
                // Saves the controls into the settings object of the dimension being left. Without
                // this step, edits to it would be lost when currentZeilenDimension is replaced a
                // few lines further down.
                this.Übernehmen();
                // The cast expects a PlantafelDimension to be selected in the main box.
                this.kontext.ZeilenDimension = (PlantafelDimension)this.cobZeilenDimensionMain.SelectedValue;
                this.currentZeilenDimension = this.kontext.PlantafelDimensionEinstellungen;

                // The grouping, Oben, Unten, Zeile and row sort boxes list the descriptions of the
                // row dimension. The bar label boxes use the colour dimension, and the level sort
                // box uses the level dimension.
                this.cobBeschreibungGruppe1.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);
                this.cobBeschreibungGruppe2.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);
                this.cobBeschreibungGruppe3.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);

                this.cobBeschreibungOben1.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);
                this.cobBeschreibungOben2.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);
                this.cobBeschreibungOben3.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);

                this.cobBeschreibungUnten1.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);
                this.cobBeschreibungUnten2.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);
                this.cobBeschreibungUnten3.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);

                this.cobBeschreibungZeile1.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);
                this.cobBeschreibungZeile2.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);
                this.cobBeschreibungZeile3.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);

                this.cobBalkenBezeichnungA.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ColorDimension), true);
                this.cobBalkenBezeichnungB.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ColorDimension), true);
                this.cobBalkenBezeichnungC.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ColorDimension), true);

                this.cobZeilenSortierung.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.ZeilenDimension), true);
                this.cobLevelSortierung.InitItems(this.kontext.LadeDimensionBeschreibungen(this.currentZeilenDimension.LevelDimension), true);

                // cobZeilenDimension is disabled in the designer and only shows the row dimension
                // that is being edited.
                this.cobZeilenDimension.SelectedValue = this.currentZeilenDimension.ZeilenDimension;
                this.cobLevelDimension.SelectedValue = this.currentZeilenDimension.LevelDimension;
                this.cobColorDimension.SelectedValue = this.currentZeilenDimension.ColorDimension;

                // An unset tuple item is null and is shown as the combo's empty entry. Übernehmen
                // later maps any value that is not an IDimensionBeschreibung back to null.
                this.cobBeschreibungGruppe1.SelectedValue = this.currentZeilenDimension.ZeilenGruppierung.Item1 ?? ZephirComboBox.EmptyValue;
                this.cobBeschreibungGruppe2.SelectedValue = this.currentZeilenDimension.ZeilenGruppierung.Item2 ?? ZephirComboBox.EmptyValue;
                this.cobBeschreibungGruppe3.SelectedValue = this.currentZeilenDimension.ZeilenGruppierung.Item3 ?? ZephirComboBox.EmptyValue;

                // The Oben boxes hold ZeilenBezeichnung2 and the Unten boxes hold
                // ZeilenBezeichnung3, matching the labels "Bezeichnung 2" and "Bezeichnung 3". The
                // Zeile boxes hold ZeilenBezeichnung1.
                this.cobBeschreibungOben1.SelectedValue = this.currentZeilenDimension.ZeilenBezeichnung2.Item1 ?? ZephirComboBox.EmptyValue;
                this.cobBeschreibungOben2.SelectedValue = this.currentZeilenDimension.ZeilenBezeichnung2.Item2 ?? ZephirComboBox.EmptyValue;
                this.cobBeschreibungOben3.SelectedValue = this.currentZeilenDimension.ZeilenBezeichnung2.Item3 ?? ZephirComboBox.EmptyValue;

                this.cobBeschreibungUnten1.SelectedValue = this.currentZeilenDimension.ZeilenBezeichnung3.Item1 ?? ZephirComboBox.EmptyValue;
                this.cobBeschreibungUnten2.SelectedValue = this.currentZeilenDimension.ZeilenBezeichnung3.Item2 ?? ZephirComboBox.EmptyValue;
                this.cobBeschreibungUnten3.SelectedValue = this.currentZeilenDimension.ZeilenBezeichnung3.Item3 ?? ZephirComboBox.EmptyValue;

                this.cobBeschreibungZeile1.SelectedValue = this.currentZeilenDimension.ZeilenBezeichnung1.Item1 ?? ZephirComboBox.EmptyValue;
                this.cobBeschreibungZeile2.SelectedValue = this.currentZeilenDimension.ZeilenBezeichnung1.Item2 ?? ZephirComboBox.EmptyValue;
                this.cobBeschreibungZeile3.SelectedValue = this.currentZeilenDimension.ZeilenBezeichnung1.Item3 ?? ZephirComboBox.EmptyValue;

                this.cobBalkenBezeichnungA.SelectedValue = this.currentZeilenDimension.BalkenBezeichnung1.Item1 ?? ZephirComboBox.EmptyValue;
                this.cobBalkenBezeichnungB.SelectedValue = this.currentZeilenDimension.BalkenBezeichnung1.Item2 ?? ZephirComboBox.EmptyValue;
                this.cobBalkenBezeichnungC.SelectedValue = this.currentZeilenDimension.BalkenBezeichnung1.Item3 ?? ZephirComboBox.EmptyValue;

                this.cobZeilenSortierung.SelectedValue = this.currentZeilenDimension.ZeilenSortierung ?? ZephirComboBox.EmptyValue;
                this.cobLevelSortierung.SelectedValue = this.currentZeilenDimension.LevelSortierung ?? ZephirComboBox.EmptyValue;

                // The designer limits are 4 to 50 for row height, 0 to 20 for level offset (the
                // default minimum) and 1 to 20 for collision offset.
                this.nudZeilenHöhe.SetValueSafe(this.currentZeilenDimension.ZeilenHöhe);
                this.nudLevelVersatz.SetValueSafe(this.currentZeilenDimension.LevelVersatz);
                this.nudKollisionVersatz.SetValueSafe(this.currentZeilenDimension.KollisionVersatz);

                this.cbAnsichtmodusVerfügbar.Checked = this.currentZeilenDimension.AnsichtmodusVerfügbar;
                this.cbShowAusgeblendeteZeilen.Checked = this.currentZeilenDimension.ShowAusgeblendeteZeilen;
                this.cbShowLeereZeilen.Checked = this.currentZeilenDimension.ShowLeereZeilen;
                this.cbZeilenSortierungAbwärts.Checked = this.currentZeilenDimension.ZeilenSortierungAbwärts;
                this.cbLevelSortierungAbwärts.Checked = this.currentZeilenDimension.LevelSortierungAbwärts;
            }
            finally
            {
                this.mutex = false;
            }

            // Called after the flag is released, so that one apply-and-repaint pass happens. When
            // sender is cobZeilenDimensionMain, neither dimension branch in ValueChanged matches.
            this.ValueChanged(sender, e);
        }

        /// <summary>
        /// Copies every control into currentZeilenDimension, the reverse of the load block in
        /// cobZeilenDimensionMain_SelectedIndexChanged. A field added to one side must be added to
        /// the other, or it will not survive a switch of dimension.
        /// </summary>
        private void Übernehmen()
        {
            if (this.currentZeilenDimension != null)
            {
                this.currentZeilenDimension.LevelDimension = (PlantafelDimension)this.cobLevelDimension.SelectedValue;
                this.currentZeilenDimension.ColorDimension = (PlantafelDimension)this.cobColorDimension.SelectedValue;

                // Each tuple is rebuilt from three boxes. The as conversion stores null for any
                // selection that is not an IDimensionBeschreibung, such as the empty entry.
                this.currentZeilenDimension.ZeilenGruppierung = (this.cobBeschreibungGruppe1.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung, this.cobBeschreibungGruppe2.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung, this.cobBeschreibungGruppe3.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung);
                this.currentZeilenDimension.ZeilenBezeichnung2 = (this.cobBeschreibungOben1.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung, this.cobBeschreibungOben2.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung, this.cobBeschreibungOben3.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung);
                this.currentZeilenDimension.ZeilenBezeichnung3 = (this.cobBeschreibungUnten1.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung, this.cobBeschreibungUnten2.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung, this.cobBeschreibungUnten3.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung);
                this.currentZeilenDimension.ZeilenBezeichnung1 = (this.cobBeschreibungZeile1.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung, this.cobBeschreibungZeile2.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung, this.cobBeschreibungZeile3.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung);
                this.currentZeilenDimension.BalkenBezeichnung1 = (this.cobBalkenBezeichnungA.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung, this.cobBalkenBezeichnungB.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung, this.cobBalkenBezeichnungC.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung);

                this.currentZeilenDimension.ZeilenSortierung = this.cobZeilenSortierung.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung;
                this.currentZeilenDimension.LevelSortierung = this.cobLevelSortierung.SelectedValue as PlantafelDimensionEinstellungen.IDimensionBeschreibung;

                // The decimal to int cast drops any fraction. For example, 10.7 would be stored as
                // 10.
                this.currentZeilenDimension.ZeilenHöhe = (int)this.nudZeilenHöhe.Value;
                this.currentZeilenDimension.LevelVersatz = (int)this.nudLevelVersatz.Value;
                this.currentZeilenDimension.KollisionVersatz = (int)this.nudKollisionVersatz.Value;

                this.currentZeilenDimension.ShowAusgeblendeteZeilen = this.cbShowAusgeblendeteZeilen.Checked;
                this.currentZeilenDimension.AnsichtmodusVerfügbar = this.cbAnsichtmodusVerfügbar.Checked;
                this.currentZeilenDimension.ShowLeereZeilen = this.cbShowLeereZeilen.Checked;
                this.currentZeilenDimension.ZeilenSortierungAbwärts = this.cbZeilenSortierungAbwärts.Checked;
                this.currentZeilenDimension.LevelSortierungAbwärts = this.cbLevelSortierungAbwärts.Checked;
            }
        }
    }
}
