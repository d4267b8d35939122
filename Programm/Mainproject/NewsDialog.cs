/*
 * A dialog that shows one button per document loaded through DokumentationManager and opens that
 * document's PDF when the button is clicked. The constructor with a version loads news into the
 * default flow and highlights the button whose version matches the current main version. The
 * constructor without a version loads manuals into a top-down list and derives the header version
 * from the first document name. Both load inside a progress dialog and throw if the list comes
 * back empty. Each button's Tag carries its document, and OnButtonClick reads it back from there.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using SyneLin;
using Tools;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.BaseControls;
using Daten;
using System.Text.RegularExpressions;

namespace Mainproject
{
    /// <summary>
    /// Zeigt einen Button pro Version und öffnet beim klick das zugehörige PDF-File an
    /// </summary>
    public class NewsDialog : WindowsControlLibrary.Base.ZephirDialog
    {
        static readonly Font buttonFont = new Font("Arial", 12, GraphicsUnit.Pixel);
        static readonly Color currentVersionHighlightColor = Color.LightGreen;
        Version currentHauptversion;
        bool istAdminConsole;

        /// <summary>
        /// Only news buttons use this width; manual buttons get a fixed width of 300.
        /// </summary>
        private const int buttonWidth = 110;
        private const int buttonHeight = 42;
        private System.ComponentModel.IContainer components;
        private ZephirTextBox tbVersion;
        private ZephirLabel laVersion;
        private GroupBox ButtonPanel;
        FlowLayoutPanel flpAddButtons;

        /// <summary>
        /// Konstruktor mit Übergabe der aktuellen Hauptversion und Abfrage welche 
        /// Buttons angezeigt werden sollen.
        /// </summary>
        /// <param name="CurrentHauptversion"></param>
        /// <param name="AllowAbbrechen"></param>
        /// <param name="IstAdminConsole"></param>
        public NewsDialog(Version CurrentHauptversion, bool AllowAbbrechen, bool IstAdminConsole)
        {
            this.InitializeComponent();

            // Placed after InitializeComponent so the designer can still render the layout without
            // loading any documents.
            if (this.DesignMode == true)
                return;

            currentHauptversion = CurrentHauptversion;
            istAdminConsole = IstAdminConsole;
            // The ?. operator yields null when no version is passed in.
            tbVersion.Text = CurrentHauptversion?.Format();


            // Without cancel, OK is hidden and the cancel button is relabeled, so closing is the
            // only way out.
            if (!AllowAbbrechen)
            {
                buOK.Visible = false;
                buAbbrechen.Text = Sprachtools.Translate("Schließen");
            }

            // Loading runs in the constructor, so the exception thrown for an empty list
            // propagates to whoever creates the dialog.
            MaskeLadenNews();

        }

        /// <summary>
        /// Konstruktor mit Abfrage welche Buttons angezeigt werden sollen.
        /// </summary>
        /// <param name="AllowAbbrechen"></param>
        /// <param name="IstAdminConsole"></param>
        public NewsDialog(bool AllowAbbrechen, bool IstAdminConsole)
        {
            this.InitializeComponent();

            if (this.DesignMode == true)
                return;

            // Replaces the designer's default title for the manual mode.
            this.Text = Sprachtools.Translate("Handbücher ecoDMS");
            istAdminConsole = IstAdminConsole;


            if (!AllowAbbrechen)
            {
                buOK.Visible = false;
                buAbbrechen.Text = Sprachtools.Translate("Schließen");
            }

            MaskeLadenEcoDMS();

        }

        /// <summary>
        /// Button für eine Version erstellen
        /// </summary>
        /// <param name="Anzahl"></param>
        /// <param name="Dokument"></param>
        /// <returns></returns>
        private Button CreateNewsVersionButton(int Anzahl, DokumentationManager.Dokument Dokument)
        {
            // Anzahl is the current number of buttons in the panel, so names run bu0, bu1 and so
            // on in the order added. The document goes into Tag for the click handler.
            var button = new Button()
            {
                Name = "bu" + Anzahl.ToString(),
                Text = Dokument.UpdElement.Version.Format(),
                Font = buttonFont,
                Width = buttonWidth,
                Height = buttonHeight,
                TextAlign = ContentAlignment.MiddleRight,
                Image = Forms.Properties.Resources.pdf_30x29,  
                ImageAlign = ContentAlignment.MiddleLeft,
                FlatStyle = FlatStyle.Flat,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Tag = Dokument
            };

            // Only the document whose version equals the converted current main version gets the
            // green background.
            if (Dokument.UpdElement.Version == currentHauptversion.Convert(0))
            {
                button.BackColor = currentVersionHighlightColor;
            }

            return button;
        }

        /// <summary>
        /// Button für ecoDMS-PDF erstellen
        /// </summary>
        /// <param name="Anzahl"></param>
        /// <param name="Dokument"></param>
        /// <returns></returns>
        private Button CreateEcoDMSButton(int Anzahl, DokumentationManager.Dokument Dokument)
        {
            // Uses a wider button with AutoEllipsis so long element names are cut off. The leading
            // spaces keep the text away from the icon.
            var button = new Button()
            {
                Name = "bu" + Anzahl.ToString(),
                Text = "  " + Dokument.UpdElement.ElementName,
                Font = buttonFont,
                Width = 300,
                Height = buttonHeight,
                AutoEllipsis = true,
                TextAlign = ContentAlignment.MiddleRight,
                Image = Forms.Properties.Resources.pdf_30x29,
                ImageAlign = ContentAlignment.MiddleLeft,
                FlatStyle = FlatStyle.Flat,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Tag = Dokument
            };

            return button;
        }

        private void MaskeLadenNews()
        {
            ZephirProgressDialog Dialog = new ZephirProgressDialog(Forms.MainWindowHelper.MainParent, ProgressDialogTyp.Fortschrittsbalken);

            List<DokumentationManager.Dokument> dokumente = null;
            string RequestError = null;

            // The lambda captures the two locals, so the loaded list and any request error text
            // are read here after Run.
            Dialog.Run(() => { dokumente = DokumentationManager.LadeNews(Dialog, out RequestError, istAdminConsole); });

            if (dokumente.Count > 0)
            {
                foreach (var dokument in dokumente)
                {
                    var button = CreateNewsVersionButton(flpAddButtons.Controls.Count, dokument);
                    button.Click += OnButtonClick;
                    flpAddButtons.Controls.Add(button);
                }
            }
            else
            {
                // Appends the request error, if any, to the translated message.
                throw new Exception(Sprachtools.Translate("Es konnten keine News gefunden werden.")
                  + RequestError);
            }
        }
        private void MaskeLadenEcoDMS()
        {
            ZephirProgressDialog Dialog = new ZephirProgressDialog(Forms.MainWindowHelper.MainParent, ProgressDialogTyp.Fortschrittsbalken);

            List<DokumentationManager.Dokument> dokumente = null;
            string RequestError = null;

            // This follows the same loading pattern as the news, but with the manuals source.
            Dialog.Run(() => { dokumente = DokumentationManager.LadeecoDMSHandbücher(Dialog, out RequestError, istAdminConsole); });

            //Damit die Buttons untereinander positioniert werden
            flpAddButtons.FlowDirection = FlowDirection.TopDown;

            if (dokumente.Count > 0)
            {
                //Im Überschriftenfeld wird die Version des aktuell ersten (= neuesten) Handbuches angezeigt
                string version = Regex.Match(dokumente[0].UpdElement.ElementName, @"(\d{4}(?:-\d{2})?)").ToString();
                // The regex matches four digits with an optional "-dd", so the result is empty or
                // 4 or 7 characters long. For example, "2107" becomes "21.07" and "2107-03"
                // becomes "21.07-03". With no match, the empty string falls through to the else
                // branch.
                if (version.Length >= 2)
                {
                    //Nach den ersten beiden Ziffern wird ein Punkt gesetzt
                    tbVersion.Text = version.Substring(0, 2) + ((version.Length == 2) ? "" : ".") + version.Substring(2);
                }
                else
                {
                    tbVersion.Text = version;
                }

                foreach (var dokument in dokumente)
                {
                    // The handler is attached before the button is added. This is the same wiring
                    // as for the news buttons.
                    var button = CreateEcoDMSButton(flpAddButtons.Controls.Count, dokument);
                    button.Click += OnButtonClick;
                    flpAddButtons.Controls.Add(button);

                }
            }
            else
            {
                throw new Exception(Sprachtools.Translate("Es konnten keine Dokumente gefunden werden.")
                + RequestError);
            }
        }
        private void OnButtonClick(object sender, EventArgs e)
        {
            // Opening runs inside a progress dialog, so the UI shows progress while the PDF is
            // fetched.
            ZephirProgressDialog Dialog = new ZephirProgressDialog(Forms.MainWindowHelper.MainParent, ProgressDialogTyp.Fortschrittsbalken);

            Dialog.Run(() => {
                // Exceptions are caught inside the lambda and passed to
                // VerweisManager.SendeAusnahme, so a failed open does not escape the click
                // handler.
                try
                {
                    ((DokumentationManager.Dokument)((Control)sender).Tag).Öffnen(Dialog);
                }
                catch (Exception Ex)
                {
                    Daten.VerweisManager.SendeAusnahme(Ex);
                }
            });
        }

        /// <summary>
        /// Disposes the designer component container before the base dialog's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Puts the version label and read-only text box into the inherited bottom buttonPanel. The
        /// scrolling flow panel fills the area above, where the document buttons are added at
        /// runtime.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbVersion = new WindowsControlLibrary.BaseControls.ZephirTextBox();
            this.laVersion = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.flpAddButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new System.Drawing.Point(532, 8);
            // 
            // buOK
            // 
            this.buOK.Location = new System.Drawing.Point(444, 8);
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.tbVersion);
            this.buttonPanel.Controls.Add(this.laVersion);
            this.buttonPanel.Location = new System.Drawing.Point(0, 278);
            this.buttonPanel.Size = new System.Drawing.Size(618, 40);
            this.buttonPanel.Controls.SetChildIndex(this.laVersion, 0);
            this.buttonPanel.Controls.SetChildIndex(this.tbVersion, 0);
            this.buttonPanel.Controls.SetChildIndex(this.buOK, 0);
            this.buttonPanel.Controls.SetChildIndex(this.buAbbrechen, 0);
            // 
            // tbVersion
            // 
            this.tbVersion.ContextMenuReadOnly = false;
            this.tbVersion.EnableProcessCmdKey = true;
            this.tbVersion.FireDirtyOn = true;
            this.tbVersion.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tbVersion.Location = new System.Drawing.Point(162, 9);
            this.tbVersion.MaxLength = 32767;
            this.tbVersion.Name = "tbVersion";
            this.tbVersion.Protected = true;
            this.tbVersion.ReadOnly = true;
            this.tbVersion.Size = new System.Drawing.Size(76, 21);
            this.tbVersion.TabIndex = 510;
            this.tbVersion.TabStop = false;
            // 
            // laVersion
            // 
            this.laVersion.Location = new System.Drawing.Point(9, 9);
            this.laVersion.Name = "laVersion";
            this.laVersion.Size = new System.Drawing.Size(147, 21);
            this.laVersion.TabIndex = 506;
            this.laVersion.Text = "Aktuelle Version:";
            this.laVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flpAddButtons
            // 
            this.flpAddButtons.AutoScroll = true;
            this.flpAddButtons.Location = new System.Drawing.Point(9, 11);
            this.flpAddButtons.Name = "flpAddButtons";
            this.flpAddButtons.Size = new System.Drawing.Size(600, 254);
            this.flpAddButtons.TabIndex = 515;
            // 
            // NewsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(618, 318);
            this.Controls.Add(this.flpAddButtons);
            this.FormSize = new System.Drawing.Size(634, 357);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "NewsDialog";
            this.Text = "ZEPHIR News";
            this.Controls.SetChildIndex(this.flpAddButtons, 0);
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.buttonPanel.ResumeLayout(false);
            this.buttonPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
