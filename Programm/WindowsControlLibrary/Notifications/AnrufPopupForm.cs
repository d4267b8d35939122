/*
 * Builds an incoming-call popup. The caller number is converted to international form and looked
 * up, and the matches decide the popup text, the preview image and one navigation button per
 * business partner type. Clicking a button opens the matching customer or supplier form as an MDI
 * child. OnPaintBackground draws a telephone picture beneath the child controls.
 */
using Daten.TAPI;
using Forms.Properties;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.TAPI;

namespace WindowsControlLibrary.Notifications {
    public partial class AnrufPopupForm : BasisPopupForm {
        /// <summary>
        /// Matches for the caller, reduced in the constructor to at most one entry per
        /// GeschäftspartnerTyp; index 0 supplies the popup text and the preview image.
        /// </summary>
        private List<TapiGeschäftspartnerData> geschäftspartner = null;

        public AnrufPopupForm(string AnruferNummer, string AngerufeneNummer) {
            InitializeComponent();

            if(this.DesignMode) {
                return;
            }

            this.geschäftspartner = WindowsControlLibrary.TAPI.ZephirTapi.GetAnruferFromDatensatz(ZephirTapi.ConvertNumberToInternational(AnruferNummer));

            // Keeps the first match of each GeschäftspartnerTyp, so a number stored on two
            // customers and one supplier yields two entries and therefore two buttons.
            this.geschäftspartner = this.geschäftspartner
                .GroupBy(g => g.GeschäftspartnerTyp)
                .Select(s => s.First())
                .ToList();


            // With no match the popup shows the raw numbers through the translated "von {0} auf
            // Leitung {1}" pattern. No button is shown, because buGoto stays hidden.
            if (geschäftspartner.Count == 0) {
                PopupText = Sprachtools.Translate("von {0} auf Leitung {1}", AnruferNummer, AngerufeneNummer);
            } else {
                PopupText = geschäftspartner[0].ToString();

                Image image = ZephirTapi.GetVorschaubildFromDatensatz(geschäftspartner[0]);

                // A null image leaves the picture box unchanged.
                if (image != null) {
                    VorschauBild = image;
                }

                foreach (TapiGeschäftspartnerData gePartner in geschäftspartner) {


                    Button button;
                    // The first partner reuses the designer button. Each later one gets a new
                    // ZephirButton that copies its colours, size, alignment and flat border, and
                    // is appended to flowLayoutPanelMain after it.
                    if (geschäftspartner[0] == gePartner) {
                        button = buGoto;
                        buGoto.Visible = true;
                    } else {
                        button = new ZephirButton();
                        button.BackColor = buGoto.BackColor;
                        button.ForeColor = buGoto.ForeColor;
                        button.Size = buGoto.Size;
                        button.TextAlign = buGoto.TextAlign;

                        button.FlatStyle = buGoto.FlatStyle;
                        button.FlatAppearance.BorderColor = buGoto.FlatAppearance.BorderColor;

                        flowLayoutPanelMain.Controls.Add(button);
                    }


                    button.Text = gePartner.GeschäftspartnerTyp == FiBuModul.Base.GeschäftspartnerTyp.Kunde
                        ? Sprachtools.Translate("Zum Kundeneintrag")
                        : Sprachtools.Translate("Zum Lieferanteneintrag");

                    // The lambda captures gePartner, which C# scopes to each foreach iteration, so
                    // each button opens its own partner. Loading failures go to VerweisManager
                    // instead of escaping the click handler.
                    button.Click += (s, e) => {
                        try {

                            Interfaces.IGeschäftspartnerFormular geschäftspartner;
                            if (gePartner.GeschäftspartnerTyp == FiBuModul.Base.GeschäftspartnerTyp.Kunde) {
                                geschäftspartner = (Interfaces.IGeschäftspartnerFormular)Interfaces.ObjectSupport.ObjectLoader(Interfaces.Dlls.Forms_Wawi, "WaWi.Geschäftspartner.KundenFormular", false, gePartner.Nummer, 0, false);
                            } else {
                                geschäftspartner = (Interfaces.IGeschäftspartnerFormular)Interfaces.ObjectSupport.ObjectLoader(Interfaces.Dlls.Forms_Wawi, "WaWi.Geschäftspartner.LieferantenFormular", FiBuModul.Base.LieferantenTyp.Beides, false, gePartner.Nummer, 0);
                            }

                            MdiHelper.AddChild((MdiBaseForm)geschäftspartner);
                        } catch (Exception ex) {
                            Daten.VerweisManager.SendeAusnahme(ex);
                        }
                    };
                }
            }
        }

        public Image VorschauBild {
            get => pbVorschaubild.Image;
            set => pbVorschaubild.Image = value;
        }


        public string PopupText {
            get => laText.Text;
            set => laText.Text = value;
        }

        public string PopupTitel {
            get => laTitel.Text;
            set => laTitel.Text = value;
        }


        /// <summary>
        /// Drawing after the base background, but before the children paint, puts the 150x150 image
        /// at (20, 30) behind the labels and the button.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {
            base.OnPaintBackground(e);

            Bitmap image = Resources.telefone;
            e.Graphics.DrawImage(image, new Rectangle(20, 30, 150, 150));
        }

    }
}
