/*
 * Loads every picture from the Images/Sofi folder under the application base directory once, at
 * construction, and keeps them keyed by group and state, plus a separate set for error states. The
 * setter methods only assign these shared instances to a PictureBox; when no image is found they
 * return and the box keeps what it shows. The manager owns all images, and Dispose releases them
 * and empties both tables, after which the setters find nothing to assign.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Forms.Hilfe.BildVerwaltung
{
    public class BildManager : IDisposable
    {
        /// <summary>
        /// Computed once per process from the base directory, not from the working directory.
        /// </summary>
        private static readonly string BildOrdner = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "Sofi");
        /// <summary>
        /// Four groups with five states each; an entry is null when its file was missing.
        /// </summary>
        private readonly Dictionary<BildGruppe, Dictionary<BildZustand, Image>> bilder;
        /// <summary>
        /// Only Systemfehler and Wartung have error images.
        /// </summary>
        private readonly Dictionary<BildZustand, Image> fehlerBilder;
        private bool disposed;

        public BildManager()
        {
            bilder = BilderInitialisieren();
            fehlerBilder = FehlerBilderInitialisieren();
        }

        /// <summary>
        /// Images still shown by a PictureBox are disposed too, so the manager must outlive the
        /// boxes it fills; the disposed flag makes a second call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;

            foreach (var gruppe in bilder.Values)
            {
                foreach (var bild in gruppe.Values)
                    bild?.Dispose();
            }

            foreach (var bild in fehlerBilder.Values)
                bild?.Dispose();

            bilder.Clear();
            fehlerBilder.Clear();
            disposed = true;
        }


        /// <summary>
        /// Returns null instead of throwing when the file is absent; Image.FromFile keeps the file
        /// open until the image is disposed.
        /// </summary>
        private static Image BildLaden(string dateiname)
        {
            var pfad = Path.Combine(BildOrdner, dateiname);
            if (!File.Exists(pfad))
                return null;

            return Image.FromFile(pfad);
        }

        private Dictionary<BildZustand, Image> FehlerBilderInitialisieren()
        {
            return new Dictionary<BildZustand, Image>
            {
                { BildZustand.Systemfehler, BildLaden("Bild1_Sofi_Serverreparatur.jpg") },
                { BildZustand.Wartung, BildLaden("Bild2_Sofi_Postkarte.jpg") }
            };
        }

        private Dictionary<BildGruppe, Dictionary<BildZustand, Image>> BilderInitialisieren()
        {
            return new Dictionary<BildGruppe, Dictionary<BildZustand, Image>>
            {
                {
                    BildGruppe.JeansKleidungen,
                    new Dictionary<BildZustand, Image>
                    {
                        { BildZustand.Standard, BildLaden("Sofi_Jeans-Kleidung_Warten auf Aufgabe.jpg") },
                        { BildZustand.Denkt, BildLaden("Sofi_Jeans-Kleidung_bei der Arbeit.jpg") },
                        { BildZustand.Geantwortet, BildLaden("Sofi_Jeans-Kleidung_Zufrieden.jpg") },
                        { BildZustand.DaumenHoch, BildLaden("Sofi_Jeans-Kleidung_Like_it.jpg") },
                        { BildZustand.DaumenRunter, BildLaden("Sofi_Jeans-Kleidung_Daumen_runter.jpg") }
                    }
                },
                {
                    BildGruppe.Kleid_Rosa,
                    new Dictionary<BildZustand, Image>
                    {
                        { BildZustand.Standard, BildLaden("Sofi_Kleid_rosa_Wartend auf nächste Aufgabe.jpg") },
                        { BildZustand.Denkt, BildLaden("Sofi_Kleid_rosa_bei der Arbeit.jpg") },
                        { BildZustand.Geantwortet, BildLaden("Sofi_Kleid_rosa_Zufrieden.jpg") },
                        { BildZustand.DaumenHoch, BildLaden("Sofi_Kleid_rosa_Like_it.jpg") },
                        { BildZustand.DaumenRunter, BildLaden("Sofi_Kleid_rosa_Dauen runter.jpg") }
                    }
                },
                {
                    BildGruppe.Kleid_Weiss,
                    new Dictionary<BildZustand, Image>
                    {
                        { BildZustand.Standard, BildLaden("Sofi_Kleid_weiss_Warten auf Aufgabe.jpg") },
                        { BildZustand.Denkt, BildLaden("Sofi_Kleid_weiss_bei der Arbeit.jpg") },
                        { BildZustand.Geantwortet, BildLaden("Sofi_Kleid_weiss_Zufrieden.jpg") },
                        { BildZustand.DaumenHoch, BildLaden("Sofi_Kleid_weiss_Like_it.jpg") },
                        { BildZustand.DaumenRunter, BildLaden("Sofi_Kleid_weiss_Dauen runter.jpg") }
                    }
                },
                {
                    BildGruppe.Punktkleid,
                    new Dictionary<BildZustand, Image>
                    {
                        { BildZustand.Standard, BildLaden("Sofi_Punktkleid_Warten auf Aufgabe.jpg") },
                        { BildZustand.Denkt, BildLaden("Sofi_Punktkleid_bei der Arbeit.jpg") },
                        { BildZustand.Geantwortet, BildLaden("Sofi_Punktkleid_Zufrieden.jpg") },
                        { BildZustand.DaumenHoch, BildLaden("Sofi_Punktkleid_Like_it.jpg") },
                        { BildZustand.DaumenRunter, BildLaden("Sofi_Punktkleid_Dauen runter.jpg") }
                    }
                }
            };
        }

        public void BildSetzen(PictureBox pictureBox, BildGruppe gruppe, BildZustand zustand)
        {
            if (pictureBox == null)
                return;

            // An unknown group, an unknown state or a null image all leave the box unchanged.
            if (!bilder.TryGetValue(gruppe, out var stueck))
                return;

            if (!stueck.TryGetValue(zustand, out var bild))
                return;

            if (bild != null)
                pictureBox.Image = bild;
        }


        public void BildSetzenPerTag(PictureBox pictureBox, BildZustand zustand)
        {
            // The group comes from the box's Tag; a null box or a Tag that is not a BildGruppe
            // does nothing.
            if (pictureBox?.Tag is BildGruppe gruppe)
                BildSetzen(pictureBox, gruppe, zustand);
        }

        public void FehlerBildSetzen(PictureBox pictureBox, BildZustand zustand)
        {
            if (pictureBox == null)
                return;

            // Error images win for their two states. Any other state, or a missing error file,
            // falls back to the Tag group: Denkt on a box tagged Punktkleid shows the Punktkleid
            // Denkt picture.
            if (fehlerBilder.TryGetValue(zustand, out var bild) && bild != null)
            {
                pictureBox.Image = bild;
                return;
            }

            BildSetzenPerTag(pictureBox, zustand);
        }
    }
}
