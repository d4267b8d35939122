/*
 * Shows the Plantafel's messages (Meldung objects) in a list, with a left strip of priority
 * checkboxes and a type checklist that act as filters. Init must run before InitData,
 * PlantafelEinstellungenLaden or InitPlantafelSync, because those read the Konfiguration and
 * PlantafelControl it stores. InitData fills the list from the filtered messages, narrowed to the
 * current focus element, and then selects the related rows. A filter change writes priority and
 * type bitfields into the settings and asks the Plantafel to rebuild, while activating a row moves
 * the Plantafel focus to that message's position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary.Tools;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;



namespace WindowsControlLibrary.BaseControls.PlantafelControl
{
    public partial class MeldungenListView : ZephirUserControl
    {
        #region Felder
        /// <summary>
        /// Set only while PlantafelEinstellungenLaden ticks the boxes, so cbMeldungen_Changed
        /// ignores those changes instead of writing the half-loaded state back and rebuilding once
        /// per box.
        /// </summary>
        bool isLoading;
        #endregion

        #region Konstruktoren
        public MeldungenListView()
        {
            this.InitializeComponent();

            // The priority column shows no text; it sorts by priority ID and keeps that ID in the
            // subitem Tag, while the visible icon comes from the action below.
            this.lvMeldungen
                .InitSpalteDurchPfad<Meldung>(chPriorität, m => default(string), m => m.Priorität.ID, (item, lvsi, v) =>
                {
                    lvsi.Tag = item.Datensatz.Priorität.ID;
                });

            // Looks the type name up by ID; the null-conditionals give an empty cell before Init
            // has supplied MeldungTypen or for an unknown type ID.
            this.lvMeldungen
                .InitSpalte(chTyp, ColumnType.String, (Meldung m) => this.MeldungTypen?.Where(w => w.ID == m.Typ)?.FirstOrDefault()?.Bezeichnung);

            this.lvMeldungen
                .InitSpalte(chBeschreibung, ColumnType.String, (Meldung m) => m.Beschreibung);

            this.lvMeldungen
                .InitSpalte(chDimensionElement, ColumnType.String, (Meldung m) => m.DimensionElement.GetBezeichnung(this.Konfiguration, false));

            this.lvMeldungen
                .InitSpalte(chFokusElement, ColumnType.String, (Meldung m) => m.BetroffenesFokusElement.GetBezeichnung(this.Konfiguration, false));

            // The icon index is the priority ID itself, so imageListPriorität must hold its images
            // in priority-ID order; the legend panels below rely on the same order.
            this.lvMeldungen.InitAktion<Meldung>((item) => item.Lvi.ImageIndex = item.Datensatz.Priorität.ID);

            panelInfoOfMeldungen.BackgroundImage = imageListPriorität.Images[MeldungPriorität.Info.ID];
            panelWarnungOfMeldungen.BackgroundImage = imageListPriorität.Images[MeldungPriorität.Warnung.ID];
            panelKritischOfMeldungen.BackgroundImage = imageListPriorität.Images[MeldungPriorität.Kritisch.ID];
        }
        #endregion
        #region Properties
        protected PlantafelKontext Konfiguration { get; private set; }
        protected PlantafelControl PlantafelControl { get; private set; }

        protected List<EnumWrapper> MeldungTypen { get; private set; }
        #endregion

        #region Initialisierung
        public void Init(PlantafelKontext Konfiguration, PlantafelControl PlantafelControl, List<EnumWrapper> MeldungTypen)
        {
            this.Konfiguration = Konfiguration;
            this.PlantafelControl = PlantafelControl;
            this.MeldungTypen = MeldungTypen;

            this.clbMeldungTypFilterung.InitItems(MeldungTypen);
            // Acts only when data is loaded and exactly one row is selected, re-initialises the
            // focus only if it differs, then jumps there and redraws; exceptions are passed to
            // VerweisManager instead of escaping the UI event.
            this.lvMeldungen.ItemActivate += (sender, e) => 
            {
                try
                {
                    if (this.Konfiguration.DatenGeladen && this.lvMeldungen.SelectedIndices.Count == 1 && this.lvMeldungen.SelektierterDatensatz is Meldung m)
                    {
                        if (Konfiguration.PlantafelFokus.FokusElement != m.BetroffenesFokusElement)
                        {
                            Konfiguration.PlantafelFokus.Init(m.BetroffenesFokusElement);
                        }
                        var message = PlantafelControl.GotoFokusElement(this.Konfiguration.PlantafelFokus.FokusElement);
                        if (message != null) VerweisManager.SendeNachricht(message);
                        PlantafelControl.Refresh();
                    }
                }
                catch (Exception ex)
                {
                    VerweisManager.SendeAusnahme(ex);
                }
            };
        }

        public void InitData()
        {
            using (Measure.UsingSpan("MeldungenListView.InitData"))
            {
                // Reset empties and hides the list, which is shown again before refilling.
                Reset();

                this.lvMeldungen.Visible = true;

                // With a focus element, the join keeps messages whose DimensionElement is among
                // that element's dimension elements; Distinct is needed because a message matching
                // an element listed twice would otherwise appear twice. Without focus, every
                // filtered message is shown.
                this.lvMeldungen.InitDatensätze(
                    this.Konfiguration.PlantafelFokus.FokusElement != null ?
                    (from m in this.Konfiguration.MeldungenGefiltert
                     join d in this.Konfiguration.PlantafelFokus.FokusElement.GetDimensionElemente(this.Konfiguration) on m.DimensionElement equals d
                     select m).Distinct() :
                    this.Konfiguration.MeldungenGefiltert
                    );

                this.Select(this.Konfiguration.PlantafelFokus.FokusElement);
            }
        }



        /// <summary>
        /// A null argument leaves that part unchanged, so SetÜberschrift(ShowImage: true) only
        /// shows the icon.
        /// </summary>
        public void SetÜberschrift(string Überschrift = null, Image Image = null, bool? ShowImage = null, bool? ShowÜberschrift = null)
        {
            if (ShowÜberschrift != null) this.flowLayoutPanelÜberschrift.Visible = (bool)ShowÜberschrift;
            if (Überschrift != null) this.labelÜberschrift.Text = Überschrift;
            if (ShowImage != null) this.pictureBoxÜberschrift.Visible = (bool)ShowImage;
            if (Image != null) this.pictureBoxÜberschrift.Image = Image;

        }

        /// <summary>
        /// Clears the selection, then selects each row whose affected focus element IsVerwandt
        /// reports as related to the given one; null leaves nothing selected.
        /// </summary>
        public void Select(IFokusElement FokusElement)
        {
            this.lvMeldungen.UnselectAll();
            if (FokusElement != null)
            {
                foreach (IVirtualItem item in this.lvMeldungen.VirtuelleItems)
                {
                    if (PlantafelTools.IsVerwandt(((Meldung)item.Datensatz).BetroffenesFokusElement, this.Konfiguration, FokusElement))
                        item.Selektieren(false);
                }
            }
        }

        /// <summary>
        /// Call once: each call subscribes another handler, so InitData would run several times per
        /// focus change.
        /// </summary>
        public void InitPlantafelSync()
        {
            this.Konfiguration.PlantafelFokus.FokusChanged += (sender, e) => this.InitData();
        }

        public void Reset()
        {
            lvMeldungen.Empty();
            lvMeldungen.Visible = false;
        }

        public void PlantafelEinstellungenLaden()
        {
            this.isLoading = true;

            // A box is ticked when its bit is set in the stored mask; a mask holding only
            // Kritisch.Bit ticks only the critical box.
            this.cbKritischOfMeldungen.Checked = (this.Konfiguration.PlantafelEinstellungen.MeldungPrioritätFilterung & MeldungPriorität.Kritisch.Bit) == MeldungPriorität.Kritisch.Bit;
            this.cbWarnungOfMeldungen.Checked = (this.Konfiguration.PlantafelEinstellungen.MeldungPrioritätFilterung & MeldungPriorität.Warnung.Bit) == MeldungPriorität.Warnung.Bit;
            this.cbInformationOfMeldungen.Checked = (this.Konfiguration.PlantafelEinstellungen.MeldungPrioritätFilterung & MeldungPriorität.Info.Bit) == MeldungPriorität.Info.Bit;
            this.clbMeldungTypFilterung.SetCheckedItemsBitfeld(this.Konfiguration.PlantafelEinstellungen.MeldungTypFilterung);

            this.isLoading = false;
        }

        #endregion

        #region Events
        private void cbMeldungen_Changed(object sender, EventArgs e)
        {
            if (this.isLoading) return;

            // Rebuilds the mask by OR-ing the bits of ticked boxes, giving 0 when none is ticked;
            // both bitfields are rewritten whichever control changed.
            this.Konfiguration.PlantafelEinstellungen.MeldungPrioritätFilterung = (this.cbKritischOfMeldungen.Checked ? MeldungPriorität.Kritisch.Bit : 0) | (this.cbWarnungOfMeldungen.Checked ? MeldungPriorität.Warnung.Bit : 0) | (this.cbInformationOfMeldungen.Checked ? MeldungPriorität.Info.Bit : 0);
            this.Konfiguration.PlantafelEinstellungen.MeldungTypFilterung = this.clbMeldungTypFilterung.GetCheckedItemsBitfeld();

            // Before data is loaded, only the settings change; the rebuild happens when data
            // arrives.
            if (this.Konfiguration.DatenGeladen)
            {
                this.PlantafelControl.SetDatenElemente();
                this.PlantafelControl.Refresh();
            }
        }
        #endregion
    }
}
