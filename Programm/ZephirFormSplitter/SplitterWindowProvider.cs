/*
 * Extends the profile-based window restore so that a form split into a search panel, a splitter
 * and a detail panel also keeps its detail width and a splitter status in the user's profile.
 * OnLoad runs from the base class's Load handler before Laden. It takes the designer widths of the
 * three controls as minimums, widens the form's minimum size to fit them and builds four buttons
 * inside the splitter. Laden applies those minimums and re-applies the stored status through
 * SetSplitterStatus. Window changes and detail-panel resizes write into ProfilWindow with saving
 * suppressed along the way, then call Speichern(true) to save once at the end.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Misc;

namespace ZephirFormSplitter
{
    /// <summary>
    /// Hilft beim Laden und Speichern des Benutzer-spezifischen Look für Forms mit Splitter
    /// </summary>
    public class SplitterWindowProvider : ProfilWindowProvider
    {
        #region Properties

        /// <summary>Der SplitterSupport, der den Splitter und seine Container darstellt, die von diesem Provider verwaltet werden.</summary>
        public ISplitterSupport SplitterSupport { get; }

        /// <summary>Diese Provider bietet schon einmal immer die Ladehilfe zur Verfügung --> dieser Provider ist doch immer da..</summary>
        public override bool Enabled => true;
        #endregion



        #region Construction/Loading/Saving

        /// <summary>Initialisiert einen neuen ProfilWindowProvider für das angegebene Formular.</summary>
        /// <param name="Form">Das Formular, als dessen Hilfe diese Klasse fungieren soll.</param>
        /// <param name="SplitterSupport">Die Verwaltung für den Splitter</param>
        public SplitterWindowProvider (Form Form, ISplitterSupport SplitterSupport) : base(Form)
        {
            // The base constructor only subscribes to Form.Load, so SplitterSupport is already
            // assigned when OnLoad and Laden later read it; a null argument throws.
            this.SplitterSupport = SplitterSupport ?? throw new ArgumentNullException(nameof(SplitterSupport));
		}
        #endregion



        #region GUI Events and Helper-Methods

        /// <summary>Berechnet anhand der aktuellen Form- und Splitter-Parameter, welcher Splitter-Status vorliegt</summary>
        /// <param name="MinMin">Gibt <see langword="true"/> zurück, wenn sich sowohl der Detail-Bereich als auch der Such/Bearbeitungs-Bereich am minimum befinden</param>
        /// <returns>Den genauen Status, wenn die Fenstergröße gleich bleiben würde.</returns>
        private SplitterStatus DetectSplitterStatus (out bool MinMin)
        {
            // MinMin is cleared first so every return path leaves the out value set. patMin means
            // the detail panel is at or below its load-time width. sasMin means the search panel's
            // remaining share is at its minimum: client 800, splitter 5, detail 300 leaves 495,
            // and with a minimum of 500 sasMin is true.
            MinMin = false;
            bool patMin = SplitterSupport.DetailPanel.Width <= detailPanelMinWidth;
            bool sasMin = Form.ClientSize.Width - splitterWidth - SplitterSupport.DetailPanel.Width <= suchPanelMinWidth;

            // Restricted mode on the support object overrides every width-based status.
            if (SplitterSupport.RestrictedModus)
                return SplitterStatus.InRestrictedModus;

            // A hidden detail panel reads as PatInvisible, unless the profile already holds
            // restricted mode, which is then kept.
            if (!SplitterSupport.DetailPanel.Visible)
            {
                if (ProfilWindow.CurrentSplitterStatus != SplitterStatus.InRestrictedModus)
                    return SplitterStatus.PatInvisible;
                else
                    return SplitterStatus.InRestrictedModus;
            }
            // PatMin is tested before SasMin, so when both panels are at their minimum the result
            // is PatMin with MinMin true.
            if (patMin)
            {
                MinMin = patMin & sasMin;
                return SplitterStatus.PatMin;
            }
            if (sasMin)
            {
                MinMin = patMin & sasMin;
                return SplitterStatus.SasMin;
            }
            return SplitterStatus.Normal;
        }

        /// <summary>aktualisiert den label, size und enable/visibility-Status der Buttons im DetailSplitter-Bereich</summary>
        private void UpdateMiniButtons ()
        {
            // Buttons exist only if OnLoad created them, which needs a current user; otherwise
            // there is nothing to update.
            if (buttons[0] == null)
                return;
            SplitterStatus status = DetectSplitterStatus(out bool minmin);
            // The toggle button's arrow points left while the detail panel is hidden and right
            // otherwise.
            buttons[0].Text = status == SplitterStatus.PatInvisible ? pfeilLinks : pfeilRechts;
            buttons[3].Text = status == SplitterStatus.InRestrictedModus ? "T" : "I";
            buttons[0].Visible = !SplitterSupport.RestrictedModus && (status != SplitterStatus.InRestrictedModus);
            // The "minimize detail" button is hidden once the detail panel is already minimal or
            // both panels are; the next line does the same for the search panel.
            buttons[1].Visible = !SplitterSupport.RestrictedModus && (status != SplitterStatus.InRestrictedModus && status != SplitterStatus.PatMin && !minmin);
            buttons[2].Visible = !SplitterSupport.RestrictedModus && (status != SplitterStatus.InRestrictedModus && status != SplitterStatus.SasMin && !minmin);
            // The restricted-mode toggle stays visible in restricted status so that status can be
            // left again.
            buttons[3].Visible = !SplitterSupport.RestrictedModus;
        }

        /// <summary>Stellt den normalen Zustand für dieses Formular her.</summary>
        public override void Laden ()
        {
            // The counter in Layout_Off/Layout_On nests this pair with the one in base.Laden, so
            // layout resumes only at the outer Layout_On(true) below.
            Layout_Off();
			try
			{
                base.Laden();
                if (Enabled && SplitterSupport != null && SplitterSupport.DetailSplitter != null && SplitterSupport.DetailPanel != null && SplitterSupport.SuchPanel != null)
                {
					// Equal minimum and maximum widths fix the splitter at its load-time width.
					// MinExtra and MinSize make the WinForms splitter keep the search and detail
					// panels at their minimums while dragging.
					SplitterSupport.DetailSplitter.MinimumSize = new Size(splitterWidth, 0);
                    SplitterSupport.DetailSplitter.MaximumSize = new Size(splitterWidth, 0);
                    SplitterSupport.DetailSplitter.MinExtra = suchPanelMinWidth;
                    SplitterSupport.DetailSplitter.MinSize = detailPanelMinWidth;
					SplitterSupport.SuchPanel.MinimumSize = new Size(suchPanelMinWidth, 0);
                    SplitterSupport.SuchPanel.MaximumSize = Size.Empty;
					SplitterSupport.DetailPanel.MinimumSize = new Size(detailPanelMinWidth, 0);
                    SplitterSupport.DetailPanel.MaximumSize = Size.Empty;
					UpdateMiniButtons();

                    // By now base.Laden has reset isLoading, so Loaded can be true and the stored
                    // status is actually applied.
                    SetSplitterStatus(ProfilWindow.CurrentSplitterStatus);
                }
            }
            finally
            {
                Layout_On(true);
            }
        }

		/// <summary>setzt den Status für den splitter und baut Controls entsprächend um</summary>
        public void SetSplitterStatus (SplitterStatus Status)
        {
			// Nothing is changed unless the form is visible, not loading, not minimized and has a
			// profile.
			if (!Loaded)
				return;
			// Restricted mode on the support object forces the matching status whatever was
			// requested.
			if (SplitterSupport.RestrictedModus)
				Status = SplitterStatus.InRestrictedModus;
            try
            {
                // With this flag set, onDetailPanelSizeChanged records the new width but does not
                // re-detect the status while this method resizes the panel itself.
                isSettingSplitterStatus = true;
                Layout_Off();
                ProfilWindow.CurrentSplitterStatus = Status;

                // ToolStrip ==> compact / invisible
                SplitterSupport.ToolStrip.Visible = (Status != SplitterStatus.InRestrictedModus);

                // detail-panel ==> visibility
                SplitterSupport.DetailPanel.Visible = Status != SplitterStatus.PatInvisible && Status != SplitterStatus.InRestrictedModus;

                // Only visible-panel statuses get a width. PatMin uses the minimum width, Normal
                // uses the stored width, and SasMin uses whatever leaves the search panel at its
                // minimum.
                if (Status != SplitterStatus.PatInvisible && Status != SplitterStatus.InRestrictedModus)
                {
                    int newDetailWidth =
                        Status == SplitterStatus.PatMin ? detailPanelMinWidth :
                        Status == SplitterStatus.Normal ? ProfilWindow.CurrentParameter.DetailWidth :
                        Status == SplitterStatus.SasMin ? Form.ClientSize.Width - splitterWidth - suchPanelMinWidth : 0;

                    // sicherstellen, dass die Minimumgröße passt
                    int overshot = (Form.ClientSize.Width - splitterWidth - newDetailWidth) - suchPanelMinWidth;
                    // Example: client 800, splitter 5, target 400, search minimum 500 gives
                    // overshot -105, so the detail width drops to 295.
                    if (overshot < 0)
                        newDetailWidth += overshot;  // reduce detailwidth
                    // After that cut, the detail minimum wins over the search minimum on a
                    // too-narrow form; only a width of exactly zero is left unclamped.
                    if (newDetailWidth != 0)
                    {
                        if (newDetailWidth < detailPanelMinWidth)
                            newDetailWidth = detailPanelMinWidth;
                    }

                    // ggf. detailpanel-Breite anpassen
                    if (SplitterSupport.DetailPanel.Width != newDetailWidth)
                        SplitterSupport.DetailPanel.Width = newDetailWidth;
                }

                // Button visibility is updated after the width is applied, so status detection
                // sees the new width.
                UpdateMiniButtons();
            }
            finally
            {
                // Layout resumes before the flag is cleared, so size changes raised while layout
                // resumes are still treated as caused by this method.
                Layout_On();
                isSettingSplitterStatus = false;
            }
        }

		/// <summary>Im OnLoad fügen wir noch unsere Minimum-Buttons ein und stellen den Splitter-Status ein.</summary>
        protected override void OnLoad ()
        {
			// The base call first sets the window state to normal and fills formMinSize and
			// windowBorderSize, which this method then widens.
			base.OnLoad();
            if (SplitterSupport != null && SplitterSupport.DetailSplitter != null && SplitterSupport.DetailPanel != null && SplitterSupport.SuchPanel != null)
            {
                // Whatever widths the controls have at load time become the splitter width and the
                // two panel minimums.
                splitterWidth = SplitterSupport.DetailSplitter.Width;
				suchPanelMinWidth = SplitterSupport.SuchPanel.Width;
				detailPanelMinWidth = SplitterSupport.DetailPanel.Width;
            }
            // Example: search 400 + splitter 5 + detail 200 + border 16 gives a minimum form width
            // of 621, unless the base value is larger.
            if (SplitterSupport != null && SplitterSupport.DetailPanel != null && SplitterSupport.DetailPanel.MinimumSize != null && SplitterSupport.SuchPanel != null && SplitterSupport.SuchPanel.MinimumSize != null)
                formMinSize = new Size(Math.Max(formMinSize.Width, suchPanelMinWidth + splitterWidth + detailPanelMinWidth + windowBorderSize.Width), Math.Max(formMinSize.Height, Math.Max(SplitterSupport.SuchPanel.MinimumSize.Height, SplitterSupport.DetailPanel.MinimumSize.Height) + windowBorderSize.Height));

			// Events verknüpfen
			if (SplitterSupport != null && SplitterSupport.DetailPanel != null)
				SplitterSupport.DetailPanel.SizeChanged += delegate { onDetailPanelSizeChanged(); };

            // im DetailSplitter Panel sollen Buttons angebracht werden
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current != null)
            {
                // Tag holds the index. The first three buttons stack 26 pixels apart from y = 9
                // (9, 35, 61), and button 3 is moved to the bottom.
                for (int i = 0; i < 4; ++i)
                {
                    var newButton = new Button
                    {
                        Tag = i,
                        Size = new Size(21, 23),
                        Cursor = Cursors.Default,
                        Name = string.Format("button{0}", (char)(65 + i)),
                        Location = new Point(0, i * (23 + 3) + 9),
                        BackColor = Color.FromArgb(192, 255, 192),
                        UseVisualStyleBackColor = false
                    };
                    switch (i)
                    {
                        // Showing the panel again returns to the previous status, or to Normal if
                        // the previous status was itself PatInvisible.
                        case 0:
                            newButton.Text = pfeilRechts;
                            newButton.ForeColor = Color.White;
                            newButton.BackColor = Color.FromArgb(192, 192, 255);
                            newButton.Click += delegate
                            {
                                // Status switchen
                                if (ProfilWindow.CurrentParameter.SplitterStatus == SplitterStatus.PatInvisible)
                                    SetSplitterStatus(ProfilWindow.CurrentParameter.PrevSplitterStatus == SplitterStatus.PatInvisible ? SplitterStatus.Normal : ProfilWindow.CurrentParameter.PrevSplitterStatus);
                                else
                                    SetSplitterStatus(SplitterStatus.PatInvisible);
                                // Each button click saves right after changing the status;
                                // Speichern saves only when the form is the active MDI child or
                                // has no MDI parent.
                                Speichern();
                            };
                            break;
                        case 1:
                            newButton.Text = pfeilRechts;
                            newButton.Click += delegate
                            {
                                // patMin ==> SasMin
                                SetSplitterStatus(SplitterStatus.PatMin);
                                Speichern();
                            };
                            break;
                        case 2:
                            newButton.Text = pfeilLinks;
                            newButton.Click += delegate
                            {
                                // sasMin ==> PatMin
                                SetSplitterStatus(SplitterStatus.SasMin);
                                Speichern();
                            };
                            break;
                        // Button 3 switches restricted mode on or back to the previous status.
                        case 3:
                            newButton.Click += delegate
                            {
                                // Status switchen
                                if (ProfilWindow.CurrentParameter.SplitterStatus == SplitterStatus.InRestrictedModus)
                                    SetSplitterStatus(ProfilWindow.CurrentParameter.PrevSplitterStatus);
                                else
                                    SetSplitterStatus(SplitterStatus.InRestrictedModus);
                                Speichern();
                            };
                            newButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                            // Placed 32 pixels above the splitter's bottom and anchored there, so
                            // it stays at the bottom when the form's height changes.
                            newButton.Location = new Point(0, SplitterSupport.DetailSplitter.Height - 32);
                            break;
                    }
                    // The array index matches the button's role, which UpdateMiniButtons and the
                    // tooltips below rely on.
                    buttons[i] = newButton;
                }
            }

			if (SplitterSupport != null && SplitterSupport.DetailSplitter != null && SplitterSupport.DetailSplitter.Controls != null)
                SplitterSupport.DetailSplitter.Controls.AddRange(buttons);
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current != null && SplitterSupport != null && SplitterSupport.FormToolTip != null && buttons != null)
            {
                // Tooltips follow the same index order: 0 toggle, 1 and 2 minimize, 3 restricted
                // mode.
                SplitterSupport.FormToolTip.SetToolTip(buttons[0], "Detailbereich ein-/ausblenden");
                SplitterSupport.FormToolTip.SetToolTip(buttons[1], "Detailbereich minimieren");
                SplitterSupport.FormToolTip.SetToolTip(buttons[2], "Suchbereich minimieren");
                SplitterSupport.FormToolTip.SetToolTip(buttons[3], "Steuerungsleiste ein-/ausblenden");
            }
        }

		/// <summary>Dieses Fenster governt jetzt den Profil-Eintrag, der für dieses Formular relevant ist.</summary>
        protected override void OnWindowChanged (bool OnlyCheckWindowState = false, bool AlsoCheckMdiAnAbgehängt = false)
        {
            // Unloaded windows are ignored, like in the base method.
            if (!Loaded)
                return;

            // Erst einmal keine Meldungen raus
            SuppressSave();

            // The base call stores window state, location and size, and its own Speichern call
            // only clears the suppression without saving.
            base.OnWindowChanged(OnlyCheckWindowState, AlsoCheckMdiAnAbgehängt);
            // After a stored change or while maximized, the splitter status is re-applied so the
            // detail width fits the new client width.
            if (ProfilWindow.Modified || ProfilWindow.CurrentWindowStatus == ProfilWindowStatus.Maximiert)
                SetSplitterStatus(ProfilWindow.CurrentSplitterStatus);

			// Resume forces exactly one save for the whole change, even though saving was
			// suppressed.
			Speichern(true);
		}

        /// <summary>Wird aufgerufen, nachdem die Größe des DetailPanel sich verändert hat -> Parameter im ProfilWindow anpassen etc.</summary>
        private void onDetailPanelSizeChanged ()
        {
			// Events fired before the form is fully loaded must not overwrite the stored width.
			if (!Loaded)
				return;
			// dpSize drops repeated events that report an unchanged size.
			if (dpSize == SplitterSupport.DetailPanel.Size)
				return;

            // Erst einmal keine Meldungen raus
            SuppressSave();

            dpSize = SplitterSupport.DetailPanel.Size;

            // A zero width is not stored, so a collapsed panel keeps its last real width in the
            // profile.
            if (SplitterSupport.DetailPanel.Width > 0 && ProfilWindow.CurrentParameter.DetailWidth != SplitterSupport.DetailPanel.Width)
            {
                ProfilWindow.SetModified();
                ProfilWindow.CurrentParameter.DetailWidth = SplitterSupport.DetailPanel.Width;
                // Only a resize that did not come from SetSplitterStatus, such as the user
                // dragging the splitter, re-detects the status from the new width.
                if (!isSettingSplitterStatus)
                {
                    SplitterStatus status = DetectSplitterStatus(out bool _);
                    if (status != ProfilWindow.CurrentSplitterStatus)
                        ProfilWindow.CurrentSplitterStatus = status;
                    UpdateMiniButtons();
                }
            }
            // Saves once for this resize, overriding the suppression set above.
            Speichern(true);
		}
        #endregion



		/// <summary>Button-Text -- ursprünglicher Char: '\x25C4'</summary>
		private const string pfeilLinks = "◄";
		/// <summary>Button-Text -- ursprünglicher Char: '\x25BA'</summary>
		private const string pfeilRechts = "►";

		/// <summary>Die Breite des Splitters</summary>
		private int splitterWidth;
        /// <summary>die minimale Breite des suchpanels (rechter teil im toolbarform-pattern)</summary>
        int suchPanelMinWidth;
        /// <summary>die minimale Breite des Detailbereichs</summary>
        int detailPanelMinWidth;
		/// <summary>eine referenz zu Bedienelementen der UI um Button-Status festzulegen</summary>
        private readonly Button[] buttons = new Button[4];
        /// <summary>letzter gemeldeter Detail-Panel-Bereich</summary>
        private Size dpSize = Size.Empty;
        /// <summary>Gibt an, dass das Form gerade dabei ist, den SplitterStatus zu setzen</summary>
        private bool isSettingSplitterStatus = false;
    }
}
