using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;

namespace ZephirFormSplitter
{
    /// <summary>
    /// Hilft beim Laden und Speichern des Benutzer-spezifischen Look für Forms
    /// </summary>
    public class ProfilWindowProvider : IDisposable
    {
        #region Properties

        /// <summary>Das Formular, welches von diesem ProfilWindowProvider betreut wird.</summary>
        public Form Form { get; }

        /// <summary>Der Benutzer, für den das Formular und das ProfilWindow geladen werden soll.</summary>
        public User User { get; }

        /// <summary>Das ProfilWindow, das diesen Provider konkret steuert.</summary>
        public ProfilWindow ProfilWindow { get; protected set; }

        /// <summary>Der Modus für die zu verwendenden ProfilWindow-Einstellungen</summary>
        public ProfilWindowModus Modus { get; set; }

        /// <summary>Gibt an, dass der Stat-/Zeitpositions-Wiederherstellungs-Mechanismus aktiv ist (für dieses Formular)</summary>
        public virtual bool Enabled => User != null && (Form.FormBorderStyle == FormBorderStyle.Sizable || Form.FormBorderStyle == FormBorderStyle.SizableToolWindow);

        /// <summary>Wird soeben das ProfilWindow geladen bzw gespeichert?</summary>
        protected bool Inited { get; set; }

        /// <summary>Gibt an, ob das Formular derzeit an die MDI gebunden ist.</summary>
        public bool IsMdiAnAbhängen { get; set; }

        /// <summary>Gibt an, dass die aktuelle Window-Einstellung voll anwendbar ist - oder, dass das Fenster gerade am Laden/Umsperren/Minimiert ist</summary>
        public bool Loaded => Enabled && ProfilWindow != null && Form.Visible && !Form.Disposing && !Form.IsDisposed && !isLoading && !IsMdiAnAbhängen
                              && Form.WindowState != FormWindowState.Minimized && (Form.MdiParent == null || Form.MdiParent.WindowState != FormWindowState.Minimized);

        /// <summary>Eine Erweiterung für den Namen dieses Formulars, zb. um verschiedene Tabellen-Modi zu berücksichtigen</summary>
		public string ModulExtension { get; set; }

        /// <summary>Der Name des Moduls im ProfilWindow</summary>
        public string ModulName => Form.GetType().FullName + ModulExtension;
        #endregion



        #region Construction/Loading/Saving

        /// <summary>Initialisiert einen neuen ProfilWindowProvider für das angegebene Formular.</summary>
        /// <param name="Form">Das Formular, als dessen Hilfe diese Klasse fungieren soll.</param>
        public ProfilWindowProvider (Form Form)
        {
            // User is captured once here; a later change of User.Current does not reach this
            // provider, and Enabled stays false while it is null.
            this.Form = Form ?? throw new ArgumentNullException(nameof(Form));
            User = User.Current;
			// OnLoad must run before Laden: it records the incoming window state, the minimum size
			// and the border size that Laden relies on.
			this.Form.Load += (sender, e) => { OnLoad(); Laden(); };
        }

        /// <summary>Entlädt das ProfilWindow</summary>
        public void Dispose ()
        {
            ProfilWindow = null;
        }

        /// <summary>Lädt ein Formular gemäß den Einstellungen im ProfilWindow.</summary>
        public virtual void Laden ()
        {
            // Layout_Off and Layout_On are counted, so this pair nests inside the one in
            // SplitterWindowProvider.Laden and layout resumes only at the outermost Layout_On.
            Layout_Off();
			try
			{
				// While isLoading is set, Loaded is false, so the Layout and SizeChanged events
				// fired by the assignments below do not write intermediate sizes back into the
				// profile.
				isLoading = true;
				LoadProfilWindow(true);

                if (ProfilWindow != null && ProfilWindow.NormalParameter != null && Form != null)
                {
                    Point location = ProfilWindow.NormalParameter.FormLocation;
                    Size clientSize = ProfilWindow.NormalParameter.ClientSize;
                    // The stored position and size are fitted to the MDI parent (or the screen
                    // when it is null) before use, so a profile saved on another monitor layout
                    // still opens in a visible place.
                    ProfilWindow.FitSize(Form.MdiParent, ref location, ref clientSize);
                    ProfilWindow.NormalParameter.FormLocation = location;
                    ProfilWindow.NormalParameter.ClientSize = clientSize;

                    // With only one MDI child the state reported at load time is used as it is;
                    // the correction applies only when several children are open.
                    if (Form.MdiParent != null && Form.MdiParent.MdiChildren.Length > 1)
                    {
                        // Wenn mehrere Child-Forms gleichzeitig geöffnet werden (z.B. beim Programmstart),
                        // merkt sich DCS, dass das Fenster vorher maximiert war, da zum Zeitpunkt der OnLoad noch die
                        // Falschen WindowStates (maximiert!) gemeldet werden.
                        // In diesen Fällen wird daher auf den Vorherigen WindowState zurückgesetzt.
                        if (ProfilWindow.CurrentWindowStatus.ToWindowState() != previousMdiWindowState)
                            ProfilWindow.SetCurrentWindowStatus(previousMdiWindowState.GetValueOrDefault() == FormWindowState.Maximized ? ProfilWindowStatus.Maximiert : ProfilWindowStatus.Normal);
                    }

                    Form.MinimumSize = formMinSize;
                    // The stored client size is raised to at least the minimum form size minus the
                    // border. For example, a 600 px minimum with a 16 px border and a stored width
                    // of 400 gives 584.
                    ProfilWindow.NormalParameter.ClientSize = new Size(Math.Max(ProfilWindow.NormalParameter.ClientSize.Width, formMinSize.Width - windowBorderSize.Width), Math.Max(ProfilWindow.NormalParameter.ClientSize.Height, formMinSize.Height - windowBorderSize.Height));

                    // Location and ClientSize have to be applied in the Normal state, otherwise
                    // they would change the maximised bounds; the stored state is put back
                    // afterwards.
                    if (Form.WindowState != FormWindowState.Normal)
                        Form.WindowState = FormWindowState.Normal;
                    Form.Location = ProfilWindow.NormalParameter.FormLocation;
                    if (!ProfilWindow.NormalParameter.ClientSize.IsEmpty)
                        Form.ClientSize = ProfilWindow.NormalParameter.ClientSize;
                    if (Form.WindowState != ProfilWindow.CurrentWindowStatus.ToWindowState())
                        Form.WindowState = ProfilWindow.CurrentWindowStatus.ToWindowState();
                }
                else
                    ProfilWindow = null;

                // isLoading is reset only on success; if an exception escapes, Loaded stays false
                // and nothing further is saved for this form.
                isLoading = false;
			}
			finally
			{
                Layout_On(true);
			}
        }

        /// <summary>Lädt das ProfilWindow nach</summary>
        /// <param name="OnlyIfChanged">Wenn auf <see langword="true"/>, dann wird das window-profil nur bei anderem ModulName oder Modus neu geladen.</param>
        public void LoadProfilWindow (bool OnlyIfChanged = true)
        {
            if (Enabled)
            {
                // Changing ModulExtension or Modus is enough to make the next call load a
                // different profile record.
                if (!OnlyIfChanged || ProfilWindow == null || ModulName != ProfilWindow.ModulName || Modus != ProfilWindow.Modus)
                {
                    ProfilWindow = new ProfilWindow(User, ModulName, Modus);
                    ProfilWindow.Load();
                }
            }
            else
                ProfilWindow = null;
        }

        #endregion



        #region GUI Events and Helper-Methods

        protected void Layout_Off ()
        {
            // SuspendLayout is called only on the first of several nested Layout_Off calls.
            if (LayoutOffCounter == 0)
            {
                Trace.WriteLine("suspend");
                Form.SuspendLayout();
            }
            ++LayoutOffCounter;
        }

        protected void Layout_On (bool RefreshMdiParent = false)
        {
            --LayoutOffCounter;
            // Extra Layout_On calls are clamped at zero, so an unbalanced call cannot make the
            // counter negative and block a later resume.
            if (LayoutOffCounter < 0)
                LayoutOffCounter = 0;
            if (LayoutOffCounter == 0)
            {
                Trace.WriteLine("resume");
                Form.ResumeLayout(true);
                if (RefreshMdiParent && Form.MdiParent != null)
                    Form.MdiParent.Refresh();
            }
        }

		/// <summary>Unterdrückt das Layout, solange die Größe des Formulars geändert wird</summary>
        protected virtual void OnFormResizeBegin ()
        {
			// Layout is suspended here only when the resize will be recorded; otherwise
			// OnFormResizeEnd has no Layout_On to balance.
			if (!Loaded)
				return;
            formResizeBegan = true;
            Layout_Off();
        }

		/// <summary>Übernimmt nach der Größenänderung die Fensterdaten und schaltet das Layout wieder ein</summary>
        protected virtual void OnFormResizeEnd ()
        {
            if (formResizeBegan)
            {
                try
                {
                    // The argument false makes this pass check position and size, not just the
                    // window state; true allows a detach from or reattach to the MDI parent, which
                    // is considered only once a drag has finished.
                    OnWindowChanged(false, true);
                }
                finally
                {
                    formResizeBegan = false;
                    Layout_On();
                }
            }
        }

		/// <summary>Im OnLoad stellen wir den WindowState auf normal, merken uns die Form-Größe und berechnen die Fensterränder</summary>
        protected virtual void OnLoad ()
        {
			// The state is recorded before it is forced to Normal, so that Laden can fall back to
			// it when the MDI reports a wrong state.
			previousMdiWindowState = Form.WindowState;
			if (Form.WindowState != FormWindowState.Normal)
				Form.WindowState = FormWindowState.Normal;
			// The size the form has at load, taken in the Normal state, is used as its minimum
			// size.
			formMinSize = Form.Size;
            windowBorderSize = new Size(Form.Width - Form.ClientSize.Width, Form.Height - Form.ClientSize.Height);

            // Events verknüpfen
            Form.Layout += delegate { OnWindowChanged(true, false); };
			// These handlers are attached here, not in the constructor, so no profile is written
			// before the first load.
			Form.SizeChanged += delegate { OnWindowChanged(true, false); };
            Form.ResizeBegin += delegate { OnFormResizeBegin(); };
            Form.ResizeEnd += delegate { OnFormResizeEnd(); };

			Form.VisibleChanged += delegate { OnVisibleChanged(); };
			Form.LocationChanged += delegate { OnLocationChanged(); };
        }

        protected virtual void OnLocationChanged()
        {
        }

		/// <summary>Beim Sichtbarwerden wird das Formular geladen, beim Ausblenden wird das ProfilWindow zurückgesetzt</summary>
        protected virtual void OnVisibleChanged()
        {
			if (Form.InvokeRequired)
			{
				// The method runs again on the UI thread because form properties may only be
				// accessed there.
				Form.BeginInvoke(new Action(() => OnVisibleChanged()));
				return;
			}
			// While the form is hidden or shown to move between the MDI parent and standalone, the
			// profile is neither reset nor reloaded.
			if (IsMdiAnAbhängen) return;

			if (Form.Visible)
            {
				if (ProfilWindow == null)
				{
					previousMdiWindowState = Form.WindowState;
                    Laden();
				}
			}
			else
			{
				// Hiding discards the profile and returns Modus to Standard, so the next time the
				// form is shown Laden reads the Standard record again.
				ProfilWindow = null;
                Modus = ProfilWindowModus.Standard;
				Form.WindowState = FormWindowState.Normal;
                if (this is SplitterWindowProvider splitterProvider)
                    splitterProvider.SplitterSupport.ToolStrip.Visible = true;
            }
        }

		/// <summary>Dieses Fenster governt jetzt den Profil-Eintrag, der für dieses Formular und diesen Modus relevant ist.</summary>
        protected virtual void OnWindowChanged (bool OnlyCheckWindowState = false, bool AlsoCheckMdiAnAbgehängt = false)
        {
            if (!Loaded)
                return;

            // Only Maximised and Normal are stored; any other window state is written as Normal.
            if (ProfilWindow.CurrentWindowStatus.ToWindowState() != Form.WindowState)
                ProfilWindow.SetCurrentWindowStatus(Form.WindowState == FormWindowState.Maximized ? ProfilWindowStatus.Maximiert : ProfilWindowStatus.Normal);

            if (!OnlyCheckWindowState)
            {
                // Wenn manches MDI-WIndow nach ausserhalb des Fensterbereichs gezogen wird, dann wird die Verbindung zur MDI gekappt auf unbestimmte Zeit.
                // Das hat positive (Report-Ansichten auf zweitem Bildschirm) und negative (Bildschirmverschiebung) Nebeneffekte.
                if (AlsoCheckMdiAnAbgehängt && Modus == ProfilWindowModus.Sonderstatus && Form is MdiBaseForm && ProfilWindow.CurrentWindowStatus == ProfilWindowStatus.Normal && ProfilWindow.NormalParameter.FormLocation != Form.Location && ProfilWindow.NormalParameter.ClientSize == Form.ClientSize)
                {
                    try
                    {
                        // The mouse position, not the form bounds, decides whether the window was
                        // dragged out of or into the main window.
                        Point mp = Forms.MainWindowHelper.MainWindow.PointToClient(Control.MousePosition);
                        if (Form.MdiParent != null)
                        {
                            // The inner rectangle is shrunk by 3 px on each side and then by
                            // another 20 px in width and 50 px in height, so a drop near the edge
                            // does not yet detach the window.
                            Rectangle rc = Forms.MainWindowHelper.MainWindow.ClientRectangle.Vergrößere(-3, -3);
                            rc.Width -= 20;
                            rc.Height -= 50;
                            if (!rc.Contains(mp))
                            {
                                IsMdiAnAbhängen = true;
                                Layout_Off();
                                // The form is hidden during the move so OnVisibleChanged, which
                                // ignores it while IsMdiAnAbhängen is set, does not reset the
                                // profile.
                                Form.Hide();
                                WindowsControlLibrary.Base.MdiHelper.MdiChildAbhängen((MdiBaseForm)Form);
                                ProfilWindow.SetModified();
                                ProfilWindow.MdiAbgehängt = true;
                            }
                        }
                        else
                        {
                            if (Forms.MainWindowHelper.MainWindow.ClientRectangle.Contains(mp))
                            {
                                IsMdiAnAbhängen = true;
                                Layout_Off();
                                Form.Hide();
                                WindowsControlLibrary.Base.MdiHelper.MdiChildAnhängen((MdiBaseForm)Form);
                                ProfilWindow.SetModified();
                                ProfilWindow.MdiAbgehängt = false;
                            }
                        }
                    }
                    finally
                    {
                        // Runs even if the move threw an exception, so the form becomes visible
                        // again and the Layout_Off above is balanced.
                        if (IsMdiAnAbhängen)
                        {
                            // After a change of parent, the current bounds are fitted to the new
                            // container before the form is shown again.
                            Point loc = Form.Location;
                            Size sz = Form.ClientSize;
                            ProfilWindow.FitSize(Form.MdiParent, ref loc, ref sz);
                            Form.Location = loc;
                            Form.ClientSize = sz;
                            Form.Show();
                            IsMdiAnAbhängen = false;
                            Layout_On();

                            try
                            {
                                (Form as WindowsControlLibrary.Base.MdiToolbarForm)?.SuchPanel?.SucheBeginnen();
                            }
                            catch { }
                        }
                    }
                }

                // Änderungen Dimension im ProfilWindow speichern
                if (ProfilWindow.NormalParameter.FormLocation != Form.Location)
                {
                    if (ProfilWindow.CurrentWindowStatus == ProfilWindowStatus.Normal)
                    {
                        ProfilWindow.SetModified();
                        ProfilWindow.NormalParameter.FormLocation = Form.Location;
                    }
                    else if (Form.MdiParent == null)
                    {
                        Point newLoc = Form.Location;
                        // A form that is not Normal and has no MDI parent stores its position
                        // offset by 30 px. It is written only when the screen's working area at
                        // that point differs from the stored one, so moving to another monitor is
                        // remembered.
                        newLoc.Offset(30, 30);
                        if (Screen.GetWorkingArea(ProfilWindow.NormalParameter.FormLocation) != Screen.GetWorkingArea(newLoc))
                        {
                            ProfilWindow.SetModified();
                            ProfilWindow.NormalParameter.FormLocation = newLoc;
                        }
                    }
                }

                // The size is recorded only in the Normal state, so the maximised size never
                // overwrites the normal size.
                if (ProfilWindow.CurrentWindowStatus == ProfilWindowStatus.Normal && ProfilWindow.NormalParameter.ClientSize != Form.ClientSize)
                {
                    ProfilWindow.SetModified();
                    ProfilWindow.NormalParameter.ClientSize = Form.ClientSize;
                }
            }

            Speichern();
		}

		/// <summary>Sichert die aktuelle Positions-Einstellung im ProfilWindow, sofern das sinnvoll oder relevant ist.</summary>
        protected virtual void Speichern (bool Resume = false)
        {
            // speichern, wenn nicht aktuell gesuspended, oder wenn resume requestet wurde, ob request gesuspended worden war oder nicht
            if (Loaded)
            {
                // suppressSave skips exactly one save, and Resume overrides it; the flag is
                // cleared below whether a save happened or not.
                if (Resume || !suppressSave)
                {
                    // nur wenn das Fenster aktiv ist, soll es sich in das ProfilWindow speichern
                    if (Form.MdiParent == null || Form == Form.MdiParent.ActiveMdiChild)
                        ProfilWindow.Save();
                }
            }
            // The flag is cleared even when Loaded is false, so a suppression does not carry over
            // to a later save.
            suppressSave = false;
        }

        /// <summary>Unterdrückt die nächste Speicher-Aktion.</summary>
        protected void SuppressSave ()
        {
            suppressSave = true;
        }

        #endregion



        /// <summary>Die untere minimale Größe des Formulars (eine Erweiterung des Form.MinimumWidht-Verhaltens)</summary>
        protected Size formMinSize;
        /// <summary>Die ermittelte Größe des Fensterrands des Formulars (für Benutzerdefinierte WindowState-Verwaltung)</summary>
        protected Size windowBorderSize;
        /// <summary>Der vorherige WindowState, wenn sich das Fenster ändert</summary>
        Nullable<FormWindowState> previousMdiWindowState = null;
        /// <summary>Gibt an, dass das Fenster sich gerade in einem Resize befindet</summary>
        private bool formResizeBegan;
        /// <summary>Gibt an, ob der ProfilWindowProvider aktuell sein Formular lädt.</summary>
        private bool isLoading = false;
		const bool LAYOUT_SUSPEND = true;
        /// <summary>Temporarily suppress the next save-action.</summary>
        private bool suppressSave = false;

		/// <summary>
		/// Wenn das Layout abgeschaltet ist, dann ist der Zähler größer als 0 - wenn ein 'On'-Call empfangen wird, dann
		/// wird der Zähler verringert.
		/// </summary>
		protected int LayoutOffCounter = 0;
    }
}
