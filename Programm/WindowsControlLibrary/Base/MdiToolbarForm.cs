/*
 * Base form for MDI record windows. A fixed toolbar (new, edit, copy, save, discard, delete,
 * history, print, help, quit), a list-view context menu and configurable keyboard shortcuts are
 * routed into permission-checked On… methods. Those methods call virtual hooks such as Neu,
 * Bearbeiten, Speichern, Löschen and Drucken, which subclasses override. A subclass exposes its
 * record through Datensatz and calls InitForm with its search panel and tab control; edit mode,
 * the save prompt and button states then follow that record. Focus inside the search panel is
 * tracked across toolbar clicks so help and focus restoration know where the user started.
 * Per-user tab-page order is kept in the tabcontrolorder table, and help anchors are built from
 * the form name and the selected tab page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Misc;
using DatabaseLibrary.Tools;
using Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interop;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;
using CallaTia.Basis;
using VerweisManager = Daten.VerweisManager;

namespace WindowsControlLibrary.Base {
    public class MdiToolbarForm : MdiBaseForm
    {
        /// <summary>
        /// Static, so it is shared by every instance. tsBeenden_Click sets it to block repeated
        /// close clicks, and InitForm resets it.
        /// </summary>
        public static bool wirdGeschlossen = false;
        public static readonly ZephirTastenBelegung TastenBelegung = new ZephirTastenBelegung();

        public static bool SchnelldruckVorschauDeaktiv { get; set; } = false;

        /// <summary>
        /// Cleared on the first activation, so OnActivated focuses the search field only once per
        /// form.
        /// </summary>
        private bool ersteAktivierung = true;
        /// <summary>
        /// Control inside the search panel that had focus when a toolbar action began;
        /// WiederherstellenFokus returns focus to it.
        /// </summary>
        private Control _letzteFokuskontrolle;
        /// <summary>
        /// True between a toolbar mouse-down that started inside the search panel and the queued
        /// reset after the click. OnHilfe reads it to decide whether to restore focus.
        /// </summary>
        private bool _lastActionStartedFromSuchPanel;
        /// <summary>
        /// Lazily cached by AktuellerDruckButton; it may hold an invisible placeholder button that
        /// is not on the toolbar.
        /// </summary>
        private ToolStripItem printToolStripItem;
        private ContextMenu tabPageContextMenu;
        /// <summary>
        /// Group box that currently receives Neu, Bearbeiten and Löschen instead of the form; it is
        /// set only while in edit mode, see fgb_ActivatedChanged.
        /// </summary>
        private FocusableGroupBox currentFocusableGroupBox;
        /// <summary>
        /// Set only while the Verwerfen toolbar button is being handled, so Verwerfenabfrage can
        /// skip releasing the edit lock on that path.
        /// </summary>
        private bool tsVerwerfengeclickt;
        public bool aktiv;
        public int StandardButtonsYSpace = 28;

        public bool AutoLeaveEditiermodus { get; set; } = true;

        /// <summary>
        /// Subclasses override this to expose their record. With the default null, the save prompt,
        /// change tracking and edit-lock release do nothing.
        /// </summary>
        protected virtual DatabaseLibrary.Base.IDatensatz Datensatz => null;

        #region Initialization

        /// <summary>
        /// Builds the controls and tracks whether a toolbar click began while focus was in the
        /// search panel. MouseDown records the flag and the focused control. ItemClicked clears the
        /// flag through BeginInvoke, so the reset runs only after the current click has been fully
        /// handled. The lambdas read SuchPanel at click time, so they start working once InitForm
        /// has set it.
        /// </summary>
        public MdiToolbarForm() { 
        {
                InitializeComponent();

                this.toolStripBase.MouseDown += (s, me) =>
                {
                    var focusedControls = SuchPanel?.GetFocusedControl();

                    _lastActionStartedFromSuchPanel = SuchPanel?.ContainsFocus ?? false;
                    
                    _letzteFokuskontrolle = _lastActionStartedFromSuchPanel ? SuchPanel?.GetFocusedControl() : null;

                };

                toolStripBase.ItemClicked += (s,e) =>
                {
                    BeginInvoke(new Action(() =>
                    {
                        _lastActionStartedFromSuchPanel = false;
                    }));
                };
            }  
        }

        /// <summary>
        /// Chains through the array overload, wrapping the single license type in a one-element
        /// array.
        /// </summary>
        public MdiToolbarForm(LizenzTyp LizenzTyp, Rolle Rolle)
            : this(new[] { LizenzTyp }, Rolle) {
            
        }

        public MdiToolbarForm(LizenzTyp[] Lizenztypen, Rolle Rolle)
            : this((User) null, Lizenztypen, Rolle) {
        }
        /// <summary>
        /// Chains through the array overload with a one-element license array and a null user.
        /// </summary>
        public MdiToolbarForm(User a,LizenzTyp LizenzTyp, Rolle Rolle)
           : this((User)null, new[] { LizenzTyp }, Rolle)
        {
        }

        /// <summary>
        /// Main constructor; the others end up here. It sets the professional render mode with
        /// ColorRenderer and wires the quit button directly, because toolStripBase_ItemClicked does
        /// not forward tsBeenden. It does not attach the search-panel tracking of the parameterless
        /// constructor; OnLoad adds equivalent handlers when a SuchPanel exists.
        /// </summary>
        public MdiToolbarForm(User a, LizenzTyp[] Lizenztypen, Rolle Rolle)
            : base(null, Lizenztypen, Rolle)
        {
            InitializeComponent();
            // toolstrip colors
            toolStripBase.RenderMode = ToolStripRenderMode.Professional;
            toolStripBase.Renderer = new ColorRenderer();

            tsBeenden.Click += tsBeenden_Click;
            this.Load += FenvitoBaseForm4_Load;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Name of the selected tab page with '-', '_' and '/' removed, kept current by
        /// SelektierteVirtueleTabAktualisieren. SprungMarkeAuslesen compares it against "Suche" and
        /// the empty string.
        /// </summary>
        public string SelektierteVirtueleTab
        {
            get { return selektierteVirtueleTab; }
            set {selektierteVirtueleTab = value; }
        }

        public TabControl TabControl { get; set; }

        public SuchPanel SuchPanel { get; set; }

        public string MdiTaskleisteText { get; set; }

        /// <summary>
        /// Exposes the subclass record to the base form; it is null unless Datensatz is overridden.
        /// </summary>
        public override IDatenbankZeile DatabaseRow =>Datensatz;

        /// <summary>
        /// Delegates to the search panel and is null without one. Nächster, Voriger, ESC and the
        /// delete key all depend on it.
        /// </summary>
        public virtual BaseListView AktivesListView =>SuchPanel?.AktivesListView;

        public bool IgnoreVerwerfenLeaveEditmode { get; set; }
        private bool editiermodus;
        /// <summary>
        /// Only Editiermodus and LeereMaskeLaden change this flag. DatensatzWurdeVerändert ignores
        /// changes while it is false.
        /// </summary>
        public bool IsEditiermodus
        {
            get { return editiermodus; }
            protected set { editiermodus = value; }
        }

        #endregion
        #region Fenvito Overrides

        public bool IsLoading { get; set; }
        /// <summary>
        /// Static flag read by Drucken implementations to tell a quick print from a normal one. The
        /// print paths set it before calling Drucken and reset it afterwards.
        /// </summary>
        public static bool Schnelldruck { get; set; }

        /// <summary>
        /// Position in contextMenu just after the built-in edit block. BeforeShowContextMenu sets
        /// it before calling OnContextMenuAnpassen, so subclasses can insert their own items there.
        /// </summary>
        protected int BenutzerContextMenüItemIndex { get; set; }
        protected Rolle AktRolle { get; set; }

        public bool SuchDialogModus { get; set; }
        private string selektierteVirtueleTab = "";

        #endregion
        #region Methods

        /// <summary>
        /// Reads the non-public Control.IsLayoutSuspended property through reflection, because the
        /// framework does not expose it publicly.
        /// </summary>
        public bool IsLayoutSuspended =>(bool) typeof(Control).GetProperty("IsLayoutSuspended", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        /// <summary>
        /// True while Nächster or Voriger move the list selection, so the resulting change events
        /// neither mark the record modified nor leave edit mode.
        /// </summary>
        protected bool allowFlag;
        /// <summary>
        /// Remembers a cancelled save prompt, so the next Speicherabfrage(true) returns false
        /// without asking again.
        /// </summary>
        private bool abgebrochen; 
        /// <summary>
        /// True only while Speichern runs from inside the save prompt.
        /// </summary>
        protected bool SpeicherabfrageAktiv;
        /// <summary>
        /// When true, the delete key triggers OnLöschen even if the active list view does not have
        /// focus.
        /// </summary>
        protected bool löschenPassthrough;
        /// <summary>
        /// Set when the tab order was changed or deleted; SaveTabControlOrder writes to the
        /// database only when it is set.
        /// </summary>
        public bool TcOrderWasChanged;
        /// <summary>
        /// True only while OnClosing runs the save prompt.
        /// </summary>
        protected bool isClosing;
        /// <summary>
        /// Blocks a nested save prompt while one is already on screen.
        /// </summary>
        private bool dialoggeöffnet;
        /// <summary>
        /// Marks that this form already took focus from a click; Control_MouseClick clears it on
        /// the other open forms.
        /// </summary>
        public bool focused = false;
       
        

        protected virtual void ÄnderungsHistorie()
        {
            
        }

        protected virtual void ÄnderungsÜbersicht()
        {
            
        }

        /// <summary>
        /// Walks from Type up its base types and opens a ResourceManager for each. The first type
        /// with a "$this.Icon" resource has that icon added as a bitmap, and its image-list index
        /// is returned. Lookup errors are swallowed so the search moves on to the base type. If no
        /// type up to object has an icon, the exception is thrown.
        /// </summary>
        protected int AddImageToImageList(Type Type)
        {
            for (var t = Type; t != null; t = t.BaseType)
            {
                var rm = new ResourceManager(t);
                try
                {
                    var Icon = rm.GetObject("$this.Icon") as Icon;
                    if (Icon != null)
                        return AddImageToImageList(Icon.ToBitmap());
                }
                catch
                {
                    // ignored
                }
            }
            throw new ZephirIllegalOperationException(Sprachtools.Translate("Achtung! Die aufzurufende Formularklasse besitzt kein eigenes Icon."));
        }

        /// <summary>
        /// Returns the index of the new image, which is the last one; for example, with three
        /// images already present the result is 3.
        /// </summary>
        protected int AddImageToImageList(Image Img)
        {
            imageList.Images.Add(Img);
            return imageList.Images.Count - 1;
        }

        /// <summary>
        /// Moving focus to the hidden dummy checkbox makes the current control lose focus, so its
        /// Leave and Validating events push pending input. Focus is then put back on the original
        /// control if it still exists. Toolbar, save, new and print handlers call this before
        /// acting, so they see the latest typed values.
        /// </summary>
        private void AktivesControlValidieren()
        {
            var ctrl = ActiveControl;
            focusdummycontrol.Focus();
            try
            {
                if (ctrl != null && !ctrl.IsDisposed)
                    ActiveControl = ctrl;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// Returns the first toolbar item whose name starts with "tsDrucken" and caches it. If none
        /// exists, it caches a detached button with Available false, so OnSchnelldrucken then does
        /// nothing.
        /// </summary>
        private ToolStripItem AktuellerDruckButton()
        {
            if (printToolStripItem == null)
                foreach (ToolStripItem i in toolStripBase.Items)
                {
                    if (i.Name.StartsWith("tsDrucken"))
                    {
                        printToolStripItem = i;
                        break;
                    }
                }
            if (printToolStripItem == null)
            {
                printToolStripItem = new ToolStripButton();
                printToolStripItem.Available = false;
            }

            return printToolStripItem;
        }

        public virtual void Archivieren() { }

        protected virtual void Bearbeiten() {}

        /// <summary>
        /// Leaves edit mode unless a list navigation is in progress (allowFlag), and then only when
        /// Setprotected is true or a record exists. The record's edit lock is released in every
        /// case before the buttons are refreshed.
        /// </summary>
        protected virtual void BearbeitenVerlassen(bool Setprotected)
        {
            if (!allowFlag)
            {
                if (Setprotected || Datensatz != null)
                {
                    Editiermodus(false);
                }
            }
            (Datensatz as ILockableDatensatz)?.LeaveEditmode();
            UpdateButtons();
        }

        /// <summary>
        /// Rebuilds the shared context menu for the list view and shows it at the cursor. The list
        /// view's own menu is merged in, then detached for the duration so it does not pop up as
        /// well. ContextMenuWiederherstellen is queued to put it back afterwards. Any exception in
        /// this sequence is swallowed.
        /// </summary>
        protected virtual void BeforeShowContextMenu(BaseListView LV)
        {
            Trace.WriteLine("BeforeShowContextMenu");
            try
            {
                // With no selection only "Neu" is offered. BenutzerContextMenüItemIndex becomes 1,
                // the slot right after it.
                if (LV.SelectedIndices.Count == 0)
                {
                    miNeu.Visible = tsNeu.Visible;
                    miNeu.Enabled = tsNeu.Enabled;
                    contextMenu.MenuItems.Clear();
                    BenutzerContextMenüItemIndex = contextMenu.MenuItems.Add(miNeu)+1;
                }
                else
                {
                    miNeu.Visible = tsNeu.Visible;
                    miDrucken.Visible = tsDrucken.Visible;
                    miLöschen.Visible = tsLöschen.Visible;
                    miKopieren.Visible = tsKopieren.Visible;
                    miBearbeiten.Visible = tsBearbeiten.Visible;
                    miNeu.Enabled = tsNeu.Enabled;
                    miDrucken.Enabled = tsDrucken.Enabled;
                    miLöschen.Enabled = tsLöschen.Enabled;
                    miKopieren.Enabled = tsKopieren.Enabled;
                    miBearbeiten.Enabled = tsBearbeiten.Enabled;
                    contextMenu.MenuItems.Clear();
                    contextMenu.MenuItems.Add(miNeu);
                    contextMenu.MenuItems.Add(miSeparator1);
                    contextMenu.MenuItems.Add(miBearbeiten);
                    contextMenu.MenuItems.Add(miSeparator2);
                    BenutzerContextMenüItemIndex = miSeparator2.Index + 1;
                    contextMenu.MenuItems.Add(miKopieren);
                    contextMenu.MenuItems.Add(miDrucken);
                    contextMenu.MenuItems.Add(miSeparator3);
                    contextMenu.MenuItems.Add(miLöschen);

                    // first is true at the start and after each separator, and false once a
                    // visible non-separator item is seen. A separator met while first is true is
                    // hidden. For example, with Neu hidden the separator after it is hidden, and
                    // the same happens when Kopieren and Drucken are hidden between two
                    // separators.
                    var first = true;

                    foreach (MenuItem menu in contextMenu.MenuItems)
                    {
                        // wenn letztes element ein '-', dann ausblenden
                        if (menu.Text == "-" & first) menu.Visible = false;
                        if (menu.Text == "-")
                            first = true;
                        else
                        {
                            if (menu.Visible) first = false;
                        }
                    }
                    
                }

                OnContextMenuAnpassen(LV);

                Console.WriteLine("lv.ContextMenu==null");
                // A list view without a menu gets back the one saved on the previous call, so a
                // menu detached last time is not lost.
                if (LV.ContextMenu == null)
                {
                    LV.ContextMenu = oldMenu;
                }

                contextMenu.MergeMenu(LV.ContextMenu);
                lv = LV;

                oldMenu = lv.ContextMenu;
                
                lv.ContextMenu = null;

                if (lv.Visible)
                {
                    contextMenu.Show(lv, lv.PointToClient(Cursor.Position));
                }

                lv.BeginInvoke(new MethodInvoker(ContextMenuWiederherstellen));
            }
            catch
            {
            }

        }

        /// <summary>
        /// List view whose own menu is currently detached while the shared menu is shown.
        /// </summary>
        private BaseListView lv;
        /// <summary>
        /// The detached menu of lv, restored by ContextMenuWiederherstellen or by the next
        /// BeforeShowContextMenu.
        /// </summary>
        private ContextMenu oldMenu;

        /// <summary>
        /// Tab order is loaded and saved only for the exact type FenvitoTabControl, not for derived
        /// tab controls.
        /// </summary>
        public override void BenutzereinstellungenLaden()
        {
            base.BenutzereinstellungenLaden();

            if (TabControl != null)
                if (TabControl.GetType() == typeof (FenvitoTabControl))
                    LoadTabControlOrder();
        }

        public override void BenutzereinstellungenSpeichern()
        {
            // The base settings are saved first; tab order is saved only for a TabControl whose
            // exact type is FenvitoTabControl.
            base.BenutzereinstellungenSpeichern();

            if (TabControl != null)
                if (TabControl.GetType() == typeof (FenvitoTabControl))
                    SaveTabControlOrder();
        }

        /// <summary>
        /// Removes, from Container and its children, the change handlers that point at
        /// DatensatzWurdeVerändert.
        /// </summary>
        public void ChangedHandlerDeinstallieren(Control Container)
        {
            ZephirDialogHelper.ChangedHandlerDeinstallieren(Container, DatensatzWurdeVerändert);
        }

        /// <summary>
        /// Hooks change events in Container and its children to DatensatzWurdeVerändert, so user
        /// edits mark the record as modified.
        /// </summary>
        public void ChangedHandlerInstallieren(Control Container)
        {
            ZephirDialogHelper.ChangedHandlerInstallieren(Container, DatensatzWurdeVerändert);
        }

        /// <summary>
        /// Recursively attaches Control_MouseClick to Ctrl and every descendant. Handlers are added
        /// without removing first, so call it once per control tree.
        /// </summary>
        public void ClickHandlerInstallieren(Control Ctrl)
        {
            Ctrl.MouseClick += Control_MouseClick;
            foreach (Control C in Ctrl.Controls)
                ClickHandlerInstallieren(C);
        }

        /// <summary>
        /// Runs after the context menu has been handled, queued by BeforeShowContextMenu. If the
        /// list view still has no menu, the saved one is restored; otherwise an Enter keystroke is
        /// sent.
        /// </summary>
        private void ContextMenuWiederherstellen()
        {
            if (lv.ContextMenu == null)
            {
                lv.ContextMenu = oldMenu;
                return;
            }
            SendKeys.Send("{enter}");
        }

        /// <summary>
        /// Marks the record modified only on the first change. It ignores changes made while
        /// loading, outside edit mode, during list navigation or while disposing, so filling the
        /// mask from code does not count as an edit.
        /// </summary>
        protected virtual void DatensatzWurdeVerändert()
        {
            if (Datensatz != null)
            {
                if (!Datensatz.Modified && !IsLoading && IsEditiermodus && !allowFlag && !Disposing)
                {
                    Datensatz.SetModified();
                    UpdateButtons();
                }
            }
        }

        /// <summary>
        /// Removes all stored tab-order rows for this user profile and form type. TcOrderWasChanged
        /// is set first, so SaveTabControlOrder writes a fresh order later. A database error is
        /// reported and the connection rolled back.
        /// </summary>
        private void DeleteTabControlOrder()
        {
            TcOrderWasChanged = true;
            try
            {
                DbConn.DeleteMultipleRows("tabcontrolorder",
                    "ProfileID=" + User.ProfileID + " AND aTabControlGuid=" + GetType().FullName.ToDBValue());
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex);
                DbConn.Rollback();
            }
        }

        private void DisposeMenuItems()
        {

        }

        protected virtual void Drucken() { }

        /// <summary>
        /// Entering edit mode goes through InitializeSynapse("Bearbeiten"); if it returns false the
        /// form stays in read mode. When leaving edit mode with AutoLeaveEditiermodus set, a
        /// lockable record still in edit mode has its lock released. The flag is stored before the
        /// base call and UpdateButtons, so both see the new state.
        /// </summary>
        protected override void Editiermodus(bool Editiermodus)
        {
            if (!IsEditiermodus & Editiermodus)
            {
                Editiermodus = InitializeSynapse("Bearbeiten");
            }

            if (IsEditiermodus && !Editiermodus && AutoLeaveEditiermodus)
            {
                var lockableData = Datensatz as ILockableDatensatz;
                if (lockableData != null && lockableData.Editiermodus)
                {
                    lockableData.LeaveEditmode();
                }
            }

            IsEditiermodus = Editiermodus;
            base.Editiermodus(Editiermodus);
            UpdateButtons();
        }

        public virtual void SwitchDetailPanel(bool? Show = null) { }

        /// <summary>
        /// Recursively attaches EventHandler to GotFocus of Ctrl and all descendants; a repeated
        /// call adds it again.
        /// </summary>
        public void GotFocusHandlerInstallieren(Control Ctrl, EventHandler EventHandler)
        {
            Ctrl.GotFocus += EventHandler;
            foreach (Control C in Ctrl.Controls)
                GotFocusHandlerInstallieren(C, EventHandler);
        }

        /// <summary>
        /// Must be called by subclasses once their controls exist. It stores the search panel and
        /// tab control, attaches their handlers (removing first, so repeated calls do not double
        /// them), and sets the key hints on the toolbar tooltips. It also switches between normal
        /// and search-dialog layout.
        /// </summary>
        protected virtual void InitForm(SuchPanel SuchPanel, TabControl TabControl, bool SuchDialogModus = false)
        {
            this.SuchPanel = SuchPanel;
            this.TabControl = TabControl;

            // Gelegentlich wird unten angemeckert, wenn this.TabControl null ist. Dann machen wir es schonmal nicht.
            if (this.TabControl != null)
            {
                this.TabControl.SelectedIndexChanged -= TabControl_SelectedIndexChanged;
                this.TabControl.SelectedIndexChanged += TabControl_SelectedIndexChanged;
                SelektierteVirtueleTabAktualisieren();
            }

            this.SuchDialogModus = SuchDialogModus;
            var sichern = !SuchDialogModus;
            // In search-dialog mode the base form is told not to save, so sichern is the negation
            // of SuchDialogModus.
            InitForm(null, sichern);

            wirdGeschlossen = false;

            // Starts from the form role; AktRolleFestlegen can later replace it, and
            // PrepareButtons then also checks the replacement role.
            AktRolle = FormRolle;

            // These hints are fixed texts; only the OK button below shows the key actually
            // configured for saving.
            UpdateToolTip(tsNeu, "F7");
            UpdateToolTip(tsHilfe, "F1");
            UpdateToolTip(tsRefresh, "F5");
            UpdateToolTip(tsDrucken, "F9");
            UpdateToolTip(tsSpeichern, "F2");
            UpdateToolTip(tsBearbeiten, "F4");
            UpdateToolTip(tsVerwerfen, "ESC");
            UpdateToolTip(tsKopieren, "Shift+F5");
            UpdateToolTip(tsLöschen, "Entf");
            UpdateToolTip(tsBeenden, "ESC");

            toolTip.SetToolTip(buOK, Sprachtools.Translate("{0} oder Strg+Enter", ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Speichern).ToString()));
            toolTip.SetToolTip(buAbbrechen, Sprachtools.Translate("ESC"));

            if (this.TabControl != null)
                toolTip.SetToolTip(this.TabControl, Sprachtools.Translate("Verwenden Sie Strg+Zifferntaste um einzelne Tabpages auszuwählen."));

            if (this.TabControl != null)
            {
                // The "Karteikarten anordnen" menu is attached only for the exact
                // FenvitoTabControl type, matching where tab order is loaded and saved.
                if (this.TabControl.GetType() == typeof(FenvitoTabControl))
                    TabControl_ContextMenuHinzufügen();
            }

            if (this.SuchPanel != null)
            {
                this.SuchPanel.User = User;
                this.SuchPanel.SuchfeldFokussieren();
                foreach (var lv in this.SuchPanel.ListViews.Where(lv => lv is BaseListView).Cast<BaseListView>())
                {
                    lv.ItemActivate -= lv_ItemActivate;
                    lv.ItemActivate += lv_ItemActivate;
                }
            }

            // In search-dialog mode the form cannot be minimized, and the OK/Cancel panel is shown
            // instead of relying on the toolbar alone.
            MinimizeBox = !this.SuchDialogModus;

            buOK.Visible = SuchDialogModus;
            buAbbrechen.Visible = SuchDialogModus;
            buttonpanel.Visible = SuchDialogModus;
        }

        /// <summary>
        /// Releases the record's edit lock before the base form is freed.
        /// </summary>
        public override void FreeForm()
        {
            OnAutoLeaveEditmode();

            base.FreeForm();
        }

        protected virtual void LeereMaskeLaden(Control Container)
        {
            LeereMaskeLaden(Container, null);
        }

        /// <summary>
        /// Clears the mask unless Container is the excepted control. IsLoading is set and
        /// IsEditiermodus is cleared during the clear, so change events fired by emptying the
        /// fields do not mark the record modified. The previous edit state is restored afterwards.
        /// </summary>
        protected virtual void LeereMaskeLaden(Control Container, string Ausnahme)
        {
            if (Container.Name != Ausnahme)
            {
                IsLoading = true;
                var ie = IsEditiermodus;
                IsEditiermodus = false;
                ZephirDialogHelper.LeereMaskeLaden(Container, Ausnahme);
                IsEditiermodus = ie;

                Customizing?.DatensatzLeeren();
                IsLoading = false;
            }
        }

        protected virtual void Löschen() { }

        /// <summary>
        /// Reads the stored page names ordered by TabIndex. If nothing is stored, the designer
        /// order stays. If the count differs from the current tab count, or a stored name matches
        /// no page, the stored order is deleted and the designer order kept. For example, stored
        /// [a, b, c] against pages a, b, x gives two matches out of three, so the rows are deleted.
        /// Otherwise the pages are rearranged by SetTabPageOrder.
        /// </summary>
        private void LoadTabControlOrder()
        {
            var result = User.Datenbankverbindung.getSingleColumn_Raw(
                "SELECT DISTINCT aTabPage FROM tabcontrolorder WHERE aTabControlGuid=? AND ProfileID=" + User.ProfileID +
                " ORDER BY TabIndex"
                , new Parameter("aTabControlGuid", GetType().FullName)
                );
            if ( result.Count == 0) return;
            // Anzahl nicht korrekt --> Löschen und TCs nicht neu anordnen
            if (result.Count != TabControl.TabCount)
            {
                DeleteTabControlOrder();
                return;
            }

            var i = 0;
            // Counts how many stored names match a page name. Each stored name adds one per
            // matching page, so i reaches result.Count when every name exists.
            foreach (string s in result) foreach (TabPage tp in TabControl.TabPages) if (tp.Name.Equals(s)) i++;

            // Name nicht korrekt --> Löschen und TCs nicht neu anordnen
            if (i < result.Count)
            {
                DeleteTabControlOrder();
                return;
            }
            var orderarray = new string[TabControl.TabCount];
            var j = 0;
            foreach (string s in result)
            {
                orderarray[j] = s;
                j++;
            }
            SetTabPageOrder(orderarray);
        }

        /// <summary>
        /// Recursively attaches EventHandler to LostFocus of Ctrl and all descendants; a repeated
        /// call adds it again.
        /// </summary>
        public void LostFocusHandlerInstallieren(Control Ctrl, EventHandler EventHandler)
        {
            Ctrl.LostFocus += EventHandler;
            foreach (Control C in Ctrl.Controls)
                LostFocusHandlerInstallieren(C, EventHandler);
        }

        protected virtual void Kopieren() { }

        protected virtual void MaskenLaden() {}

        /// <summary>
        /// Reloads the mask through the subclass hook and then refreshes the toolbar state.
        /// </summary>
        public virtual void MaskeNeuladen()
        {
            MaskenLaden();
            UpdateButtons();
        }

        /// <summary>
        /// Moves the active list view to its next item and reports whether the key was handled. It
        /// returns false when there is no list, when the list itself has focus, or when a multiline
        /// text box or rich text box is focused, so the key stays with that control. allowFlag is
        /// set around the move so the selection change is not treated as an edit.
        /// </summary>
        protected virtual bool Nächster()
        {
            var LV = AktivesListView;
            
            if (LV == null || LV.Focused)
                return false;

            if (TextBoxFokussiert())
                return false;

            allowFlag = true;
            LV.SelectNextItem();
            allowFlag = false;

            return true;
        }

        /// <summary>
        /// Default reload simply restarts the search panel's search.
        /// </summary>
        protected virtual void Neuladen()
        {
            SuchPanel?.SucheBeginnen();
        }

        /// <summary>
        /// Creates a button with the same layout as the designer buttons (70x36, image above text,
        /// magenta transparent). The caller must add it to the toolbar. An empty variable name or
        /// text is rejected.
        /// </summary>
        public ToolStripButton NewToolStripButton(string VariablenName, string Buttontext)
        {
            if (string.IsNullOrEmpty(VariablenName))
                throw new ArgumentException(Sprachtools.Translate("Der Parameter 'VariablenName' ist ungültig."));

            if (string.IsNullOrEmpty(Buttontext))
                throw new ArgumentException(Sprachtools.Translate("Der Parameter 'Buttontext' ist ungültig."));

            return new ToolStripButton
            {
                AutoSize = false,
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
                ImageAlign = ContentAlignment.TopCenter,
                ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None,
                ImageTransparentColor = Color.Magenta,
                Name = VariablenName,
                Size = new Size(70, 36),
                Text = Buttontext,
                TextAlign = ContentAlignment.BottomCenter,
                TextImageRelation = TextImageRelation.Overlay
            };
        }

        /// <summary>
        /// Releases the record's lock if it supports locking; subclasses may add more work.
        /// </summary>
        protected virtual void OnAutoLeaveEditmode()
        {
            (Datensatz as ILockableDatensatz)?.LeaveEditmode();
        }
        /// <summary>
        /// Requires write permission and an enabled, visible and available edit button. A focused
        /// group box handles the command itself; otherwise the detail panel is opened and the
        /// subclass Bearbeiten hook runs.
        /// </summary>
        public void OnBearbeiten()
        {
            if (!PermSet.Write)
                return;
            if (!(tsBearbeiten.Enabled && tsBearbeiten.Visible && tsBearbeiten.Available))
                return;

            if (currentFocusableGroupBox != null)
                currentFocusableGroupBox.ExecuteCommand(ControlCommand.Bearbeiten);
            else
            {
                SwitchDetailPanel(true);
                Bearbeiten();
            }
        }

        protected virtual void OnContextMenuAnpassen(BaseListView LV) { }

        /// <summary>
        /// Requires read permission and an enabled print button. The button is disabled during
        /// printing so repeated clicks or keys are ignored, and it is re-enabled in the finally
        /// block.
        /// </summary>
        public void OnDrucken()
        {
            if (!PermSet.Read) return;

            if (tsDrucken.Enabled)
            {
                try
                {
                    tsDrucken.Enabled = false;
                    // When GetKeyState reports key 0x11 as down (bit 0x8000), the quick-print path
                    // runs instead. If Schnelldrucken is not implemented, the
                    // NotImplementedException falls back to Drucken with Schnelldruck set, so
                    // Drucken can print without a preview. The flag is cleared afterwards whatever
                    // happens.
                    if ((Win32.GetKeyState(0x11) & 0x8000) == 0x8000)
                    {
                        try
                        {
                            Schnelldrucken();
                        }
                        catch (NotImplementedException)
                        {
                            Schnelldruck = true;
                            Drucken();
                        }
                        finally
                        {
                            Schnelldruck = false;
                        }
                    }
                    else
                    {
                        Schnelldruck = false;
                        Drucken();
                    }
                }
                finally
                {
                    tsDrucken.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Refreshes the selected-tab name before Hilfe so the help target matches the current
        /// page; a failure there is ignored. If the help button was clicked while focus was in the
        /// search panel, focus is sent back there afterwards.
        /// </summary>
        protected virtual void OnHilfe()
        {
            try
            {
                if (tsHilfe.Enabled && tsHilfe.Visible && tsHilfe.Available)
                {
                    try
                    {
                        SelektierteVirtueleTabAktualisieren();
                    }
                    catch
                    {
                        // ignored
                    }
                    Hilfe();
                }
            }
            finally
            {
                if (_lastActionStartedFromSuchPanel)
                { 
                      WiederherstellenFokus();
                }
                _lastActionStartedFromSuchPanel = false;
      
            }          
        }

        /// <summary>
        /// Returns "searchmode/" in search-dialog mode and an empty string otherwise, so callers
        /// can keep separate keys for the two modes.
        /// </summary>
        protected virtual string KeyPrefix()
        {
            return SuchDialogModus ? "searchmode/" : "";
        }

        /// <summary>
        /// Needs create permission, because copying makes a new record, plus an enabled, visible
        /// and available copy button.
        /// </summary>
        private void OnKopieren()
        {
            if (!PermSet.Create)
                return;
            if (!(tsKopieren.Enabled && tsKopieren.Visible && tsKopieren.Available))
                return;

            Kopieren();
        }

        protected virtual void Neu() { }

        /// <summary>
        /// Needs delete permission, a usable delete button and a positive
        /// InitializeSynapse("Löschen") before the focused group box or the subclass deletes.
        /// </summary>
        private void OnLöschen()
        {
            if (!PermSet.Delete)
                return;
            if (!(tsLöschen.Enabled && tsLöschen.Visible && tsLöschen.Available))
                return;
            if (!InitializeSynapse("Löschen"))
                return;

            if (currentFocusableGroupBox != null)
                currentFocusableGroupBox.ExecuteCommand(ControlCommand.Löschen);
            else
                Löschen();
        }

        private void OnNeu()
        {
            if (!PermSet.Create)
                return;
            if (!(tsNeu.Enabled && tsNeu.Visible && tsNeu.Available))
                return;
            OnNeuBeide();
        }

        /// <summary>
        /// Shared by the toolbar and subclasses and has no permission check of its own. The focused
        /// group box gets the command only if it can execute Neu and the form is in edit mode;
        /// otherwise the detail panel opens and the subclass Neu hook runs.
        /// </summary>
        protected void OnNeuBeide()
        {
            if (currentFocusableGroupBox != null && currentFocusableGroupBox.CanExecuteCommand(ControlCommand.Neu) && IsEditiermodus)

            {
                currentFocusableGroupBox.ExecuteCommand(ControlCommand.Neu);
            }
            else
            {
                SwitchDetailPanel(true);
               
                Neu();
            }
        }

        /// <summary>
        /// Reloads only when the refresh button is enabled and visible; there is no permission
        /// check.
        /// </summary>
        private void OnNeuladen()
        {
            if (tsRefresh.Enabled && tsRefresh.Visible)
                Neuladen();
        }

        /// <summary>
        /// Always takes the quick-print path, falling back to Drucken with Schnelldruck set when
        /// Schnelldrucken is not implemented. It also requires that AktuellerDruckButton is
        /// available, so forms without a print button ignore the shortcut.
        /// </summary>
        private void OnSchnelldrucken()
        {
            if (!PermSet.Read)
                return;

            if (tsDrucken.Enabled && AktuellerDruckButton().Available)
            {
                try
                {
                    tsDrucken.Enabled = false;
                    try
                    {
                        Schnelldrucken();
                    }
                    catch (NotImplementedException)
                    {
                        Schnelldruck = true;
                        Drucken();
                    }
                    finally
                    {
                        Schnelldruck = false;
                    }
                }
                finally
                {
                    tsDrucken.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Needs write permission and an enabled, visible and available save button before the
        /// subclass Speichern runs.
        /// </summary>
        public void OnSpeichern()
        {
            if (!PermSet.Write)
                return;
            if (!(tsSpeichern.Enabled && tsSpeichern.Visible && tsSpeichern.Available))
                return;
            Speichern();
        }

        /// <summary>
        /// Needs write permission and a usable discard button; the confirmation and the discard
        /// itself happen in Verwerfenabfrage.
        /// </summary>
        private void OnVerwerfen()
        {
            if (!PermSet.Write)
                return;
            if (!(tsVerwerfen.Enabled && tsVerwerfen.Visible && tsVerwerfen.Available))
                return;

            Verwerfenabfrage();
        }

        /// <summary>
        /// Enabled is only combined with &amp;=, so this can disable buttons but never enable them;
        /// the caller sets the base state first. Search-dialog mode checks the Query_* permissions
        /// instead of the normal ones. When a different role has been chosen via AktRolleFestlegen,
        /// the same buttons are also checked against that role.
        /// </summary>
        public virtual void PrepareButtons(bool? SuchDialogModus = null)
        {
            if (PermSet != null)
                if ((SuchDialogModus ?? this.SuchDialogModus))
                {
                    tsNeu.Enabled &= PermSet.Query_Create;
                    tsKopieren.Enabled &= PermSet.Query_Create;
                    tsDrucken.Enabled &= PermSet.Query_Read;
                    tsBearbeiten.Enabled &= PermSet.Query_Write;
                    tsVerwerfen.Enabled &= PermSet.Query_Write;
                    tsLöschen.Enabled &= PermSet.Query_Delete;
                }
                else
                {
                    tsNeu.Enabled &= PermSet.Create;
                    tsKopieren.Enabled &= PermSet.Create;
                    tsDrucken.Enabled &= PermSet.Read;
                    tsBearbeiten.Enabled &= PermSet.Write;
                    tsVerwerfen.Enabled &= PermSet.Write;
                    tsLöschen.Enabled &= PermSet.Delete;
                }

            if (AktRolle != null && AktRolle != FormRolle)
            {
                tsNeu.Enabled &= User.RollePermission(AktRolle, RolleAccess.Create);
                tsKopieren.Enabled &= User.RollePermission(AktRolle, RolleAccess.Create);
                tsDrucken.Enabled &= User.RollePermission(AktRolle, RolleAccess.Read);
                tsBearbeiten.Enabled &= User.RollePermission(AktRolle, RolleAccess.Write);
                tsVerwerfen.Enabled &= User.RollePermission(AktRolle, RolleAccess.Write);
                tsLöschen.Enabled &= User.RollePermission(AktRolle, RolleAccess.Delete);
            }
        }

        /// <summary>
        /// Removes the handlers before adding them, so registering the same list view twice still
        /// fires each handler once.
        /// </summary>
        public void RegisterListView(ListView LV)
        {
            LV.KeyDown -= ActiveListView_KeyDown;
            LV.MouseUp -= ActiveListView_MouseUp;
            LV.DoubleClick -= ActiveListView_DoubleClick;
            LV.KeyDown += ActiveListView_KeyDown;
            LV.MouseUp += ActiveListView_MouseUp;
            LV.DoubleClick += ActiveListView_DoubleClick;
        }

        public override void ReloadSearchPanel() { SuchPanel?.Reload(); }
        #endregion
        #region Protected methods

        /// <summary>
        /// Picks the first non-null role the user may read. For example, with (A without read, B
        /// with read) it picks B. If none qualifies, the first entry is used even when it is null;
        /// an empty array throws.
        /// </summary>
        protected void AktRolleFestlegen(params Rolle[] Rollen)
        {
            foreach (var r in Rollen)
                if (r != null)
                    if (User.RollePermission(r, RolleAccess.Read))
                    {
                        AktRolle = r;
                        return;
                    }
            AktRolle = Rollen[0];
        }

        /// <summary>
        /// Writes only when the order was changed. If fewer rows exist than there are pages, a row
        /// is inserted for every page with its index, as after DeleteTabControlOrder, where the
        /// count is 0. Otherwise the existing row for each TabIndex is updated with the page name
        /// now at that index. For example, with three pages and no rows, rows 0, 1 and 2 are
        /// inserted.
        /// </summary>
        protected virtual void SaveTabControlOrder()
        {
            if (TcOrderWasChanged)
            {
                var tcorder =
                    int.Parse(DbConn.gettext(
                        "SELECT COUNT(*) FROM tabcontrolorder t, profiles p WHERE t.aTabControlGuid=? AND t.ProfileID=p.ProfileID AND p.ProfileID=" +
                        User.ProfileID, new Parameter("aTabControlGuid", GetType().FullName)
                        ));
                if (tcorder < TabControl.TabPages.Count)
                    for (var i = 0; i < TabControl.TabPages.Count; i++)
                        DbConn.InsertValues("tabcontrolorder",
                            new Parameter("aTabControlGuid", GetType().FullName),
                            new Parameter("ProfileID", User.ProfileID),
                            new Parameter("Tabindex", i),
                            new Parameter("aTabPage", TabControl.TabPages[i].Name));
                else
                {
                    var restriction = "ProfileID=" + User.ProfileID +
                                      " AND aTabControlGuid=" + GetType().FullName.ToDBValue() + " AND TabIndex=";
                    for (var i = 0; i < TabControl.TabPages.Count; i++)
                        DbConn.UpdateValues("tabcontrolorder",
                            restriction + i,
                            new Parameter("aTabPage", TabControl.TabPages[i].Name)
                            );
                }
            }
        }
      
        /// <summary>
        /// Default quick print throws NotImplementedException, which OnDrucken and OnSchnelldrucken
        /// treat as the signal to fall back to Drucken.
        /// </summary>
        protected virtual void Schnelldrucken()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sets the empty string when there is no tab control, no page or no selection. Otherwise
        /// it uses the selected page's ToString() text with '-', '_' and '/' removed.
        /// </summary>
        private void SelektierteVirtueleTabAktualisieren()
        {
            if (TabControl == null || TabControl.TabPages.Count == 0)
            {
                SelektierteVirtueleTab = string.Empty;
                return;
            }
            var tabPage = TabControl.SelectedTab;
            if (tabPage == null)
            {

                 SelektierteVirtueleTab = string.Empty;
                return;
            }
            SelektierteVirtueleTab = tabPage.ToString().Replace("-", "").Replace("_", "").Replace("/", "");
        }

        /// <summary>
        /// Orderarray must hold exactly TabCount names. Each slot first gets a new placeholder page
        /// named after the entry and is then replaced by the existing page with that name. The
        /// pages are written back in that order and the previous selection is restored.
        /// </summary>
        private void SetTabPageOrder(string[] Orderarray)
        {
            var SelectedTab = TabControl.SelectedTab;
            var tmparr = new TabPage[TabControl.TabCount];
            for (var i = 0; i < Orderarray.Length; i++) tmparr[i] = new TabPage(Orderarray[i]);
            for (var i = 0; i < TabControl.TabCount; i++)
                foreach (TabPage tb in TabControl.TabPages)
                    if (tb.Name == Orderarray[i]) tmparr[i] = tb;
            for (var i = 0; i < TabControl.TabCount; i++) TabControl.TabPages[i] = tmparr[i];
            TabControl.SelectedTab = SelectedTab;
        }

        protected virtual bool Speicherabfrage()
        {
            return Speicherabfrage(true);
        }

        /// <summary>
        /// Returns whether the caller may go on. A deleted record or an unmodified one passes at
        /// once. Yes saves and passes only if saving succeeds; No discards and passes; Cancel
        /// stops. With NurJedesZweiteMal, a cancel makes the next call return false without a
        /// dialog and clear the flag. For example, Cancel on the first close attempt also blocks
        /// the second attempt silently, and the third attempt asks again. While a prompt is open,
        /// nested calls return false.
        /// </summary>
        protected bool Speicherabfrage(bool NurJedesZweiteMal)
        {
            if ((NurJedesZweiteMal && abgebrochen) || dialoggeöffnet)
            {
                abgebrochen = false;
                return false;
            }

            try
            {
                if ((Datensatz as Datensatz)?.Deleted == true)
                    return true;
                if (Datensatz?.Modified ?? false)
                {
                    dialoggeöffnet = true;
                    switch (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie die vorgenommenen Änderungen speichern?"),
                        Sprachtools.S_Speichern, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1))
                    {
                        case DialogResult.Yes:
                            SpeicherabfrageAktiv = true;
                            abgebrochen = !Speichern();
                            SpeicherabfrageAktiv = false;
                            return !abgebrochen;
                        case DialogResult.No:
                            Verwerfen();
                            return true;
                        case DialogResult.Cancel:
                            abgebrochen = true;
                            return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex);
                return false;
            }
            finally
            {
                // Without NurJedesZweiteMal, a cancel is not remembered past this call.
                if (!NurJedesZweiteMal) abgebrochen = false;
                dialoggeöffnet = false;
            }
        }

        /// <summary>
        /// Save prompt with only OK and Cancel: OK returns the result of Speichern, and Cancel or
        /// any other answer returns false. Nothing is discarded, and an unmodified or missing
        /// record passes at once.
        /// </summary>
        protected bool SpeicherabfrageOhneVerwerfen()
        {
            if (Datensatz == null || !Datensatz.Modified) return true;
            switch (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie die vorgenommenen Änderungen speichern?"),
                Sprachtools.S_Speichern, MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1))
            {
                case DialogResult.OK:
                    return Speichern();
                case DialogResult.Cancel:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Default save reports failure; subclasses return true once the record is stored.
        /// </summary>
        protected virtual bool Speichern()
        {
            return false;
        }

        /// <summary>
        /// Builds the help anchor for the current view. Search-panel focus gives "Suche", or for
        /// the journal form "Suche" plus the selected tab of its inner tab control. A selected page
        /// gives the form name without "formular" followed by the page text, and otherwise the form
        /// name without "formular" is used. The result is passed through
        /// HilfeToolkit.SprungmarkeAufräumen.
        /// </summary>
        protected override string SprungMarkeAuslesen()

        {
            string MarkeSammler;

            // The search branch applies when the panel holds focus, or when it counts as active
            // and either the search text check succeeds or the selected tab name is "Suche" or
            // empty.
            if (SuchPanelHatAktivenFokus() ||
                    (SuchPanelIstAktiv() && (tbSuchTextIstAktiv() || (SelektierteVirtueleTab == "Suche" || SelektierteVirtueleTab == String.Empty))))
            {
                Control ControlOPanelNeu = null;

                try
                {
                    // Fixed child path to the inner tab control of the journal search panel; if
                    // the path does not exist, the lookup fails and null is used.
                    ControlOPanelNeu = this.Controls[0].Controls[0].Controls[0].Controls[17];
                }
                catch {
                    ControlOPanelNeu = null;
                }

                if (this.Name == "BuchungsjournalFormular" && this.Controls[0].Name == "ucSuchPanelJournal" && ControlOPanelNeu != null && ControlOPanelNeu is FenvitoTabControl && ControlOPanelNeu.ContainsFocus  && (ControlOPanelNeu as FenvitoTabControl).SelectedTab != null)
                {
                    MarkeSammler = "Suche" +
                     ((FenvitoTabControl)this.Controls[0].Controls[0].Controls[0].Controls[17]).SelectedTab.Name.Replace("-", "").Replace("_", "");
                
                }
                else
                {
                    MarkeSammler = "Suche";  //auf besonderen Fall prüfen und dann bedingungsabhängig die TabControlausgewählten Karteikarte, wenn fokus bei dem Control ist
                }
             
            }
            else if (TabControl != null && TabControl.TabPages.Count > 0 && TabControl.SelectedTab != null)
            {
                SelektierteVirtueleTabAktualisieren();
                var tabPage = TabControl.SelectedTab;
                // The text stored for the page in dictCtrlText wins over the page text, then the
                // result is lowercased and '-', '_', '/' and '.' are removed.
                var tpName = (dictCtrlText[tabPage] ?? tabPage.Text).ToLower();
                
                tpName = tpName.Replace("-", "").Replace("_", "").Replace("/","").Replace(".","");

                if (Name.ToLower().ToString() == "SprachModul".ToLower())
                {
                    MarkeSammler = Name.ToLower().Replace("formular", "").Replace("-", "").Replace("_", "");
                }
                else
                {
                    // For example, form "KundenFormular" with page "Konditionen" becomes "kunden"
                    // + "konditionen" = "kundenkonditionen", with spaces removed.
                    MarkeSammler = (Name.ToLower().Replace("formular", "") + tpName).Replace(" ", "");

                    // These two combinations are mapped to other anchor names.
                    if (MarkeSammler == "aufgabenprojekt")
                    {
                        MarkeSammler = "projektprojekt";
                    }

                    if (MarkeSammler == "aufgabenaufgabe")
                    {
                        MarkeSammler = "aufgabenaufgaben";
                    }
                }

                // For the customer conditions page, a tab control three levels below the page with
                // its second tab (index 1) selected switches to the mapping-table anchor.
                if (MarkeSammler == "kundenkonditionen" && TabControl.SelectedTab != null && TabControl.SelectedTab.Controls.Count > 0)
                {
                    foreach (Control z in TabControl.SelectedTab.Controls)
                    {
                        foreach (Control a in z.Controls)
                        {
                            foreach (Control b in a.Controls)
                            {
                                var c = b as TabControl;
                                {
                                    if (c != null && c.SelectedIndex == 1)
                                    {
                                        MarkeSammler = "kundenkonditionenkonditionszuordnungstabelle"; ;
                                    }
                                }
                            }
                        }
                    }
                }
                else if(MarkeSammler == "lieferantenkonditionen" && TabControl.SelectedTab != null && TabControl.SelectedTab.Controls.Count > 0)
                {
                    foreach (Control z in TabControl.SelectedTab.Controls)
                    {
                        var c = z as TabControl;
                        {
                            if (c != null && c.SelectedIndex == 1)
                            {
                                MarkeSammler = "lieferantenkonditionenkonditionszuordnungstabelle"; ;
                            }
                        }
                    }
                }  
            }
            else
            {
                MarkeSammler = this.Name.ToLower().Replace("formular", "");
            }


            return HilfeToolkit.SprungmarkeAufräumen(MarkeSammler);
        }

        /// <summary>
        /// True only when the search panel exists, is visible and enabled, and holds focus right
        /// now.
        /// </summary>
        private bool SuchPanelHatAktivenFokus()
        {
            return (SuchPanel != null && SuchPanel.Visible && SuchPanel.Enabled && SuchPanel.ContainsFocus);
        }

        /// <summary>
        /// Kept by the Enter and Leave handlers that OnLoad attaches to the search panel.
        /// </summary>
        private bool _panelWasActive;
        /// <summary>
        /// Visible and enabled are required. After that, the panel counts as active if focus
        /// entered it and has not left, if it holds focus now, or if the current toolbar action
        /// started inside it.
        /// </summary>
        private bool SuchPanelIstAktiv()
        {
            if (SuchPanel == null)
                return false;
            if (!SuchPanel.Visible)
                return false;
            if (!SuchPanel.Enabled)
                return false;
            // Use the persistent flag that's updated on Enter/Leave
            if (_panelWasActive)
                return true;
            return SuchPanel.ContainsFocus || _lastActionStartedFromSuchPanel;
        }

        /// <summary>
        /// Closes the form once while blocking re-entry through the static flag. The pause and
        /// DoEvents let queued clicks arrive and hit the early return, and the flag is cleared in
        /// finally even if Close throws.
        /// </summary>
        public void tsBeenden_Click(object sender, EventArgs e)
        {
            if (wirdGeschlossen)
            {
                return;
            }

            try
            {
                wirdGeschlossen = true;
                // zeitverzögert den Button sperren, damit der xte klick nicht...
                Thread.Sleep(333);
                Application.DoEvents();
                Close();
            }
            finally
            {
                wirdGeschlossen = false;
            }
        }

        /// <summary>
        /// Sets the quick-print flag from the state of key 0x11 when the print item is clicked.
        /// </summary>
        private void toolStrip_ButtonDropDown(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == tsDrucken)
            {
                Schnelldruck = (Win32.GetKeyState(0x11) & 0x8000) == 0x8000;
            }
        }

        /// <summary>
        /// Every click is recorded through Measure.AddInfo. Clicking help with Ctrl held shows the
        /// permission set instead of opening help. The quit button is skipped because
        /// tsBeenden_Click handles it.
        /// </summary>
        private void toolStripBase_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            Measure.AddInfo("ToolStripClick", this, e.ClickedItem);
            
            if (e.ClickedItem == tsHilfe && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                VerweisManager.SendeNachricht_OBSOLETE(PermSet == null ? Sprachtools.Translate("Unbekannt") : PermSet.ToString(),
                    Sprachtools.S_ZEPHIR_Sicherheit, MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }
            else if (e.ClickedItem != tsBeenden)
            {
                OnToolstripItemClick(e);
            }
        }

        #endregion

        /// <summary>
        /// Records a load entry through MainWindowHelper.PerfLogger, marked 'L'.
        /// </summary>
        protected void FenvitoBaseForm4_Load(object sender, EventArgs e)
        {
            MainWindowHelper.PerfLogger(this, 'L');
        }

        private void FenvitoBaseForm4_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Disposes the designer container and then lets the base form clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
                DisposeMenuItems();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes every listed page whose role the user may not read; nothing happens without a
        /// user.
        /// </summary>
        protected void TabPagesAnzeigeAnpassen(FenvitoTabControl TCFormular, params (TabPage, Rolle)[] Tuples)
        {
            if (User == null) return;
            foreach (var tuple in Tuples)
            {
                var tp = tuple.Item1;
                var rolle = tuple.Item2;
                if (!User.RollePermission(rolle, RolleAccess.Read))
                    TCFormular.TabPages.Remove(tp);
            }
        }

        #region Schnick-Shit
        /// <summary>
        /// Returns whatever SuchPanel.tbSuchTextFokussieren reports; it needs a non-null SuchPanel,
        /// which the caller has already checked.
        /// </summary>
        private bool tbSuchTextIstAktiv()
        {
            return SuchPanel.tbSuchTextFokussieren();
        }

        /// <summary>
        /// True for multiline text boxes and rich text boxes, whose navigation keys must stay with
        /// the editor.
        /// </summary>
        private bool TextBoxFokussiert()
        {
            if ((ActiveControl as TextBox)?.Multiline ?? false)
                return true;

            return ActiveControl is RichTextBox;
        }

        
        public virtual void UpdateButtonLocation()
        {
        }

        public void ToolTips_übersetzten()
        {
            SprachtoolsHelper.ToolTips_übersetzten(toolTip);
        }

        protected virtual void UpdateButtons()
        {
        }

        /// <summary>
        /// Lets the focused group box decide Neu, Bearbeiten and Löschen. It is only called while
        /// currentFocusableGroupBox is set.
        /// </summary>
        private void UpdateCommandableControlButtons()
        {
            tsNeu.Enabled = currentFocusableGroupBox.CanExecuteCommand(ControlCommand.Neu);
            tsBearbeiten.Enabled = currentFocusableGroupBox.CanExecuteCommand(ControlCommand.Bearbeiten);
            tsLöschen.Enabled = currentFocusableGroupBox.CanExecuteCommand(ControlCommand.Löschen);
        }

        public void UpdateToolbarButtons()
        {
            UpdateButtons();
        }

        /// <summary>
        /// Prefixes the tooltip with the key hint only if it contains no '-' yet, so repeated
        /// InitForm calls do not stack prefixes. For example, "F7" and "Erstellt einen neuen
        /// Datensatz" give the translated "F7 - " plus the translated text.
        /// </summary>
        protected void UpdateToolTip(ToolStripButton C, string Text)
        {
            if (C.ToolTipText.IndexOf("-") == -1)
                C.ToolTipText = Sprachtools.Translate("{0} - ", Text) + Sprachtools.TranslateVar(C.ToolTipText);
        }

        protected bool ValidateAllControls(Control C)
        {
            return ZephirDialogHelper.ValidateAllControls(C);
        }

        protected virtual void Verwerfen()
        {
        }


        /// <summary>
        /// Asks with "No" as the default button. After a confirmed discard with a record present,
        /// the mask is reloaded and the list focused. The edit lock is released unless
        /// IgnoreVerwerfenLeaveEditmode is set or the discard came from the toolbar button.
        /// </summary>
        protected virtual void Verwerfenabfrage()
        {
            if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie Ihre Änderungen wirklich verwerfen?"),
                Sprachtools.S_Verwerfen, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                Verwerfen();
                if (Datensatz != null)
                {
                    MaskenLaden();
                  
                    AktivesListView?.Focus();
                    if (!IgnoreVerwerfenLeaveEditmode && !tsVerwerfengeclickt)
                        OnAutoLeaveEditmode();
                }
            }
        }

        /// <summary>
        /// Mirror of Nächster: moves to the previous list item under the same focus rules and with
        /// allowFlag set.
        /// </summary>
        protected virtual bool Voriger()
        {
            var LV = AktivesListView;
            if (LV == null || LV.Focused)
                return false;

            if (TextBoxFokussiert())
                return false;

            allowFlag = true;
            LV.SelectPrevItem();
            allowFlag = false;

            return true;
        }

        /// <summary>
        /// Deferred with BeginInvoke so it runs after the current click has finished moving focus.
        /// It prefers the remembered control if it still exists and can take focus, and falls back
        /// to the search field otherwise.
        /// </summary>
        public void WiederherstellenFokus()
        {
            BeginInvoke(new Action(() =>
            {
                if (_letzteFokuskontrolle != null && !_letzteFokuskontrolle.IsDisposed  && _letzteFokuskontrolle.CanFocus)
                {
                    _letzteFokuskontrolle.Focus();
                }
                else
                {
                    SuchPanel?.SuchfeldFokussieren();

                    if (SuchPanelIstAktiv() && _letzteFokuskontrolle != null && _letzteFokuskontrolle.Focused)
                        SelektierteVirtueleTab = string.Empty;
                }
            }));
        }

        /// <summary>
        /// A double-click that leaves no item selected opens the context menu.
        /// </summary>
        private void ActiveListView_DoubleClick(object sender, EventArgs e)
        {
            var LV = sender as BaseListView;
         
            
            if (LV != null && LV.SelectedItems?.Count == 0)
            
            {
                Trace.WriteLine("ActiveListView_DoubleClick");
                BeforeShowContextMenu(LV);
            }
        }

        /// <summary>
        /// The Apps (context menu) key opens the same context menu as a right click.
        /// </summary>
        private void ActiveListView_KeyDown(object sender, KeyEventArgs e)
        {
            var LV = sender as BaseListView;
            if (LV != null && e.KeyData == Keys.Apps)
            {
                Trace.WriteLine("ActiveListView_KeyDown");
                BeforeShowContextMenu(LV);
            }
        }

        /// <summary>
        /// Right mouse release over a registered list view opens the shared context menu.
        /// </summary>
        private void ActiveListView_MouseUp(object sender, MouseEventArgs e)
        {
            var LV = sender as BaseListView;
            if (LV != null && e.Button == MouseButtons.Right)
            {
                Trace.WriteLine("ActiveListView_MouseUp");
                BeforeShowContextMenu(LV);
            }
        }

        /// <summary>
        /// Maps a context-menu item to the matching On… method, so the same permission and button
        /// checks apply as on the toolbar. Any other sender raises NotImplementedException, which
        /// is reported like the ones thrown by the actions. The transaction check runs before and
        /// after in every case.
        /// </summary>
        private void ContextMenuClick(object sender)
        {
            User.Datenbankverbindung.TestTransactionComplete();
            try
            {
                if (sender == miNeu)
                {
                    OnNeu();
                }
                else if (sender == miBearbeiten)
                {
                    OnBearbeiten();
                }
                else if (sender == miLöschen)
                {
                    OnLöschen();
                }
                else if (sender == miDrucken)
                {
                    OnDrucken();
                }
                else if (sender == miKopieren)
                {
                    OnKopieren();
                }

                else
                {
                    throw new NotImplementedException();
                }
            }
            catch (NotImplementedException ex)
            {
                VerweisManager.SendeAusnahme(ex);
            }
            finally
            {
                User.Datenbankverbindung.TestTransactionComplete();
            }
        }

        /// <summary>
        /// The first click on any hooked control brings this form to focus. It also clears focused
        /// on every other open MdiToolbarForm, so a later click there refocuses that form. Further
        /// clicks on this form do nothing until another form clears the flag.
        /// </summary>
        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            if (!focused)
            {
                focused = true;
                this.Focus();

                List<Form> AktOpenFormList = Forms.MainWindowHelper.GetOpenForms(true);
               
                if (AktOpenFormList.Count > 1)
                {
                    foreach (Form form in AktOpenFormList)
                    {
                        if (!(form == this))
                        {
                            if (form is MdiToolbarForm)
                            {
                                ((MdiToolbarForm)form).focused = false;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Keeps the three buttons in step with the focused group box while it stays active.
        /// </summary>
        private void currentFocusableGroupBox_StateChanged(object sender, EventArgs e)
        {
            UpdateCommandableControlButtons();
        }

        /// <summary>
        /// EventHandler-shaped entry for control change events; it forwards to the parameterless
        /// overload.
        /// </summary>
        public void DatensatzWurdeVerändert(object sender, EventArgs e)
        {
            DatensatzWurdeVerändert();
        }

        /// <summary>
        /// sender must be a FocusableGroupBox. The old box is always unsubscribed first. An
        /// activated box takes over the buttons only while the form is in edit mode; otherwise
        /// commands return to the form and the buttons are recalculated.
        /// </summary>
        public void fgb_ActivatedChanged(object sender, EventArgs e)
        {
            var fgb = (FocusableGroupBox) sender;
            if (currentFocusableGroupBox != null)
                currentFocusableGroupBox.StateChanged -= currentFocusableGroupBox_StateChanged;

            if (fgb.Activated && IsEditiermodus)
            {
                currentFocusableGroupBox = fgb;
                currentFocusableGroupBox.StateChanged += currentFocusableGroupBox_StateChanged;
                UpdateCommandableControlButtons();
            }
            else
            {
                currentFocusableGroupBox = null;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Sets the item texts each time the menu opens, so they show the key bindings currently
        /// configured.
        /// </summary>
        private void itemMenu_Popup(object sender, EventArgs e)
        {
            Trace.WriteLine("itemMenu_Popup");
            miNeu.Text = Sprachtools.Translate("Neu\t{0}", ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Neu));
            miBearbeiten.Text = Sprachtools.Translate("Bearbeiten\t{0}", ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Bearbeiten));
            miLöschen.Text = Sprachtools.Translate("Löschen");
            miLöschen.Shortcut = Shortcut.Del;
            miKopieren.Text = Sprachtools.Translate("Kopieren");
            miKopieren.Shortcut = Shortcut.ShiftF5;
            miDrucken.Text = Sprachtools.Translate("Drucken\t{0}", ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Drucken));
        }

        /// <summary>
        /// In search-dialog mode with a maximized splitter, activating an item confirms the dialog
        /// with OK and closes it. In every other case it only opens the detail panel.
        /// </summary>
        protected virtual void lv_ItemActivate(object sender, EventArgs e)
        {
            if (SuchDialogModus && ProfilWindowProvider.ProfilWindow.CurrentParameter.SplitterStatus == ZephirFormSplitter.SplitterStatus.Maximized)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                SwitchDetailPanel(true);
            }
        }

        private void miÄnderungsübersicht_Click(object sender, EventArgs e)
        {
            ÄnderungsÜbersicht();
        }

        private void miBearbeiten_Click(object sender, EventArgs e)
        {
           
            ContextMenuClick(sender);
        }

        private void miDatensatzÄnderungen_Click(object sender, EventArgs e)
        {
            ÄnderungsHistorie();
        }

        private void miDrucken_Click(object sender, EventArgs e)
        {
            ContextMenuClick(sender);
        }

        private void miKopieren_Click(object sender, EventArgs e)
        {
            ContextMenuClick(sender);
        }

        private void miLöschen_Click(object sender, EventArgs e)
        {
            ContextMenuClick(sender);
        }

        protected virtual void miNeu_Click(object sender, EventArgs e)
        {
            ContextMenuClick(sender);
        }

        /// <summary>
        /// The base form handles closing first; then the progress dialog is disposed and the save
        /// prompt decides. A false result cancels the close, and isClosing is true only while the
        /// prompt runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            ProgressDialogAsync_OBSOLETE.DisposeProgressbar();
            isClosing = true;

            if (!Speicherabfrage())
                e.Cancel = true;
            isClosing = false;
        }

        /// <summary>
        /// Without a current user nothing past the base load is set up. With a search panel, Enter
        /// and Leave keep _panelWasActive current, and Enter also remembers the focused control.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (Benutzerverwaltung.User.Current == null)
                return;

            SprachtoolsHelper.ToolTips_übersetzten(toolTip);

            if (this.SuchPanel != null)
            {
                this.SuchPanel.Enter += (s, _) =>
                {
                    _panelWasActive = true;
                    _letzteFokuskontrolle = SuchPanel.GetFocusedControl();
                };
                this.SuchPanel.Leave += (s, _) =>
                {
                    _panelWasActive = false;
                };

                // Copies the panel state into the per-click flag on mouse-down, before ItemClicked
                // runs. The focused control is filled in only if Enter did not already record one.
                this.toolStripBase.MouseDown += (s, me) =>
                {
                    _lastActionStartedFromSuchPanel = _panelWasActive;

                    if (_lastActionStartedFromSuchPanel && _letzteFokuskontrolle == null)
                    { 
                      
                      _letzteFokuskontrolle = SuchPanel?.GetFocusedControl();
                    }
                    
                };

                // The reset is queued so it runs after the click handlers have read the flag.
                toolStripBase.ItemClicked += (s, e2) =>
                {
                    BeginInvoke(new Action(() =>
                    {
                        _lastActionStartedFromSuchPanel = false;
                    }));
                };
            }
            
        }

        /// <summary>
        /// Central toolbar dispatcher. It checks the open transaction and the cache before and
        /// after, and validates the active control except for Verwerfen, so discarding does not
        /// first validate the input being thrown away. It maps the clicked item to an action and
        /// refreshes the buttons only for a recognized item. A NotImplementedException from an
        /// action is reported instead of propagating, and the search-panel flag is always cleared
        /// at the end.
        /// </summary>
        protected virtual void OnToolstripItemClick(ToolStripItemClickedEventArgs e)
        {
            
            User.Datenbankverbindung.TestTransactionComplete();
            Daten.ProtokollCache.TestCacheIsDisabled();

            if (e == null || e.ClickedItem != tsVerwerfen)
            {
                AktivesControlValidieren();
            }

            var recognized = true;
           
           
            
            try
            {
                switch (SelectToolStripItemClickedCase(e.ClickedItem))
                {
                    case ToolbarButtonType.NeuKnopf:
                        OnNeu();
                        break;
                    case ToolbarButtonType.SpeichernKnopf:
                        OnSpeichern();
                        break;
                    case ToolbarButtonType.BearbeitenKnopf:
                        OnBearbeiten();
                        break;
                    case ToolbarButtonType.LöschenKnopf:
                        OnLöschen();
                        break;
                    case ToolbarButtonType.VerwerfenKnopf:
                        // The flag stays set only during OnVerwerfen, so Verwerfenabfrage keeps
                        // the edit lock for a toolbar discard.
                        tsVerwerfengeclickt = true;
                        OnVerwerfen();
                        tsVerwerfengeclickt = false;
                        break;
                    case ToolbarButtonType.KopierenKnopf:
                        OnKopieren();
                        break;
                    case ToolbarButtonType.RefreshKnopf:
                        OnNeuladen();
                        break;
                    case ToolbarButtonType.ÄnderungenKnopf:
                        // Acts only when the button part of the split button was pressed, not its
                        // drop-down arrow. It shows the record history when that menu entry is
                        // enabled and the change overview otherwise.
                        if (tsÄnderungen.ButtonPressed)
                        {
                            if (miDatensatzÄnderungen.Enabled)
                                ÄnderungsHistorie();
                            else ÄnderungsÜbersicht();
                        }
                        break;
                    case ToolbarButtonType.HilfeKnopf:
                        OnHilfe();
                        break;
                    case ToolbarButtonType.DruckenKnopf:
                        OnDrucken();
                        break;

                    default:
                        recognized = false;
                        break;
                }

                if (recognized)
                    UpdateButtons();
            }
            catch (NotImplementedException ex)
            {
                VerweisManager.SendeAusnahme(ex);
            }
            finally
            {
                User.Datenbankverbindung.TestTransactionComplete();
                Daten.ProtokollCache.TestCacheIsDisabled();
                _lastActionStartedFromSuchPanel = false;
            }
        }

        /// <summary>
        /// Unbekannt is -1 and the rest count up from NeuKnopf = 1 to BeendenKnopf = 11.
        /// BeendenKnopf has no case in OnToolstripItemClick and is treated as unrecognized.
        /// </summary>
        private enum ToolbarButtonType
        {
            Unbekannt = -1,
            NeuKnopf = 1,
            SpeichernKnopf,
            BearbeitenKnopf,
            LöschenKnopf,
            VerwerfenKnopf,
            KopierenKnopf,
            RefreshKnopf,
            ÄnderungenKnopf,
            HilfeKnopf,
            DruckenKnopf,
            BeendenKnopf
        }

        /// <summary>
        /// Compares by reference against the designer buttons in a fixed order; any other item
        /// gives Unbekannt.
        /// </summary>
        private ToolbarButtonType SelectToolStripItemClickedCase(
            ToolStripItem IC)
        {
            if (IC == tsNeu)
            {
                return ToolbarButtonType.NeuKnopf;
            }

            if (IC == tsSpeichern)
            {
                return ToolbarButtonType.SpeichernKnopf;
            }

            if (IC == tsBearbeiten)
            {
                return ToolbarButtonType.BearbeitenKnopf;
            }

            if (IC == tsLöschen)
            {
                return ToolbarButtonType.LöschenKnopf;
            }

            if (IC == tsVerwerfen)
            {
                return ToolbarButtonType.VerwerfenKnopf;
            }

            if (IC == tsKopieren)
            {
                return ToolbarButtonType.KopierenKnopf;
            }

            if (IC == tsRefresh)
            {
                return ToolbarButtonType.RefreshKnopf;
            }

            if (IC == tsÄnderungen)
            {
                return ToolbarButtonType.ÄnderungenKnopf;
            }

            if (IC == tsHilfe)
            {
                return ToolbarButtonType.HilfeKnopf;
            }

            if (IC == tsDrucken)
            {
                return ToolbarButtonType.DruckenKnopf;
            }

            if (IC == tsBeenden)
            {
                return ToolbarButtonType.BeendenKnopf;
            }

            return ToolbarButtonType.Unbekannt;
        }

        /// <summary>
        /// Only the first activation puts focus into the search field. It is queued so it runs
        /// after activation has settled focus.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (ersteAktivierung && this.SuchPanel != null)
            {
                ersteAktivierung = false;
                this.BeginInvoke(new Action(() =>
                {
                    this.SuchPanel?.SuchfeldFokussieren();
                }));
            }
        }
        
      

        /// <summary>
        /// Repositions buttons whenever a form with a search panel becomes visible.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);


            if (Visible && SuchPanel != null)
            {
                UpdateButtonLocation();
            }
        }
      

        /// <summary>
        /// Form shortcuts are tried before normal key handling. A handled key refreshes the buttons
        /// unless the handler disposed the form. A NotImplementedException is reported. Unhandled
        /// keys, including those where ProcessFenvitoKeys returns false after acting, go on to the
        /// base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            Daten.ProtokollCache.TestCacheIsDisabled();
            var processed = false;
            try
            {

                processed = ProcessFenvitoKeys(keyData);

                if (processed && !IsDisposed)
                    UpdateButtons();
            }
            catch (NotImplementedException ex)
            {
                VerweisManager.SendeAusnahme(ex); 
            }
            finally
            {
                Daten.ProtokollCache.TestCacheIsDisabled();
            }

            if (!processed)
                processed = base.ProcessCmdKey(ref msg, keyData);
            return processed;
        }

        /// <summary>
        /// When Tab is pressed while a list view with items but no selection is active, its first
        /// item is selected and focused. Tab is still passed on, so focus moves as usual.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Tab)
            {
                ListView lv = ActiveControl as ListView;
                if (lv != null && lv.Items.Count > 0)
                {
                    if (lv.SelectedItems.Count == 0)
                    {
                        lv.Items[0].Selected = true;
                        lv.Items[0].Focused = true;
                    }
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        

        /// <summary>
        /// Checks keys in a fixed order and the first match wins, so an earlier action hides a
        /// later one bound to the same key. Returning true consumes the key. Some branches act and
        /// still return false so normal processing continues.
        /// </summary>
        private bool ProcessFenvitoKeys(Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.Q))
            {
                HilfeToolkit.SprungMarkenTest(Name, SprungMarkeAuslesen());
                return true;
            }
            
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Hilfe))
            {
                OnHilfe();
                
                return true;
            }
            // The help key combined with 0x20000, the value of Keys.Control, shows the permission
            // set instead of opening help.
            if ((int)keyData == ((int)ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Hilfe) | 0x20000))
            {
                VerweisManager.SendeNachricht_OBSOLETE(PermSet.ToString(), Sprachtools.S_ZEPHIR_Sicherheit, MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                
                return true;
            }

            // Cancels and closes the form but returns false, so the key also reaches normal
            // processing.
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Abbrechen))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                
                return false;
            }

            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Speichern))
             {
                
                // In search-dialog mode, the save key confirms the dialog with OK when
                // RestrictedModus is set or the edit button is enabled. Otherwise pending input is
                // validated and the record saved.
                if (SuchDialogModus &&
                    (RestrictedModus || (!RestrictedModus && tsBearbeiten.Enabled)))
                {
                    DialogResult = DialogResult.OK;
                    Close();

                    return false;
                }

                AktivesControlValidieren();
                OnSpeichern();

                return true;
            }

            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Suchen))
            {
                
                if (SuchPanel == null)
                    return false;

                SuchPanel.SuchfeldFokussieren();

                return true;
            }
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Bearbeiten))
            {
                OnBearbeiten();

                return true;
            }

            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Kopieren))
            {
                OnKopieren();

                return true;
            }
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Neu) || keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Neu2))
            {
                AktivesControlValidieren();
                OnNeu();

                return true;
            }
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Listenwechsel))
            {
                if (SuchPanel == null)
                    return false;

                SuchPanel.Listenwechsel();

                return true;
            }
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Drucken))
            {
                AktivesControlValidieren();
                OnDrucken();

                return true;
            }
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Schnelldruck))
            {
                OnSchnelldrucken();

                return true;
            }
            // In edit mode with a record, ESC runs the save prompt and leaves edit mode only if it
            // passes; the key is consumed either way. Outside edit mode ESC closes the form.
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_ESC))
            {
                if (Datensatz != null && IsEditiermodus)
                {
                    if (Speicherabfrage())
                    {
                        BearbeitenVerlassen(true);
                        AktivesListView?.Focus();
                    }

                    return true;
                }

                Close();

                return true;
            }
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Naechster))
            {
                return Nächster();
            }
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Voriger))
            {
                return Voriger();
            }
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Loeschen))
            {
                // Because && binds tighter than ||, this deletes when the active list view has
                // focus, or whenever löschenPassthrough is set. Otherwise the key is left to the
                // focused control.
                if (AktivesListView != null && AktivesListView.Focused || löschenPassthrough)
                {
                    OnLöschen();

                    return true;
                }

                return false;
            }
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Vollbild))
            {
                SwitchDetailPanel(null);

                return true;
            }

            // Refresh reloads but returns false, so the key still goes on to normal processing.
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Allgemein_Refresh))
            {
                Neuladen();
            }
            else
            {
                // For any other key, GetTabPageSelection returns -1 for no tab shortcut; otherwise
                // the page with that number is selected.
                var showTabPage = ZephirTastenBelegung.GetTabPageSelection(keyData);
                if (showTabPage != -1)
                {
                    ZephirDialogHelper.SelectTabPage(this, showTabPage);
                }
            }

            return false;
        }

        /// <summary>
        /// Opens the tab-order editor. Only OK applies the new order and marks it for saving.
        /// </summary>
        private void TabControl_Anpassen(object sender, EventArgs e)
        {
            using (var TabControlEditor = new TabControlEditor(TabControl))
            {
                if (TabControlEditor.ShowDialog(this) == DialogResult.OK)
                {
                    SetTabPageOrder(TabControlEditor.PageOrderArray);
                    TcOrderWasChanged = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the single menu entry when a tab header was hit; the entry is enabled only with
        /// more than one page. The menu is shown on any right-button release over the control,
        /// keeping its previous items when no header was hit.
        /// </summary>
        private void TabControl_MouseUp(object sender, MouseEventArgs e)
        {
            TabPage tabPage = null;
            for (var index = 0; index < TabControl.TabCount; index++)
                if (TabControl.GetTabRect(index).Contains(e.Location))
                {
                    tabPage = (TabPage) TabControl.GetControl(index);
                    break;
                }

            if (tabPage != null)
            {
                tabPageContextMenu.MenuItems.Clear();
                if (TabControl.TabCount > 1)
                    tabPageContextMenu.MenuItems.Add(Sprachtools.Translate("Karteikarten anordnen"),
                        TabControl_Anpassen);
                else
                {
                    var tmpMI = new MenuItem(Sprachtools.Translate("Karteikarten anordnen"));
                    tmpMI.Enabled = false;
                    tabPageContextMenu.MenuItems.Add(tmpMI);
                }
            }

            if (e.Button == MouseButtons.Right)
                tabPageContextMenu.Show(TabControl, new Point(e.X, e.Y));
        }

        /// <summary>
        /// Keeps the stored selected-tab name current when the page changes.
        /// </summary>
        private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelektierteVirtueleTabAktualisieren();
        }

        /// <summary>
        /// Attaches the right-click handler once, by removing it before adding. It builds the tab
        /// menu with "Karteikarten anordnen", which is disabled when there is only one page.
        /// </summary>
        protected void TabControl_ContextMenuHinzufügen()
        {
            TabControl.MouseUp -= TabControl_MouseUp;
            TabControl.MouseUp += TabControl_MouseUp;

            tabPageContextMenu = new ContextMenu();
           
            if (TabControl.TabCount > 1)
                tabPageContextMenu.MenuItems.Add(Sprachtools.Translate("Karteikarten anordnen"), TabControl_Anpassen);
            else
            {
                var tmpMI = new MenuItem(Sprachtools.Translate("Karteikarten anordnen"));
                tmpMI.Enabled = false;
                tabPageContextMenu.MenuItems.Add(tmpMI);
            }
        }

        #endregion

        #region Designer

        private IContainer components;
        /// <summary>
        /// Hidden checkbox that AktivesControlValidieren moves focus to, so the previously focused
        /// control validates.
        /// </summary>
        private CheckBox focusdummycontrol;
        public Button buAbbrechen;
        protected ContextMenu contextMenu;
        protected ImageList imageList;
        protected MenuItem miBearbeiten;
        protected MenuItem miDrucken;
        protected MenuItem miKopieren;
        protected MenuItem miLöschen;
        protected MenuItem miNeu;
        protected MenuItem miSeparator1;
        protected MenuItem miSeparator2;
        protected MenuItem miSeparator3;
        public Button buOK;
        protected ToolStrip toolStripBase;
        protected ToolStripButton tsNeu;
        protected ToolStripButton tsBearbeiten;
        protected ToolStripButton tsSpeichern;
        protected ToolStripButton tsLöschen;
        protected ToolStripButton tsHilfe;
        protected ToolStripButton tsBeenden;
        protected ToolStripButton tsRefresh;
        protected ToolStripButton tsKopieren;
        protected ToolStripButton tsDrucken;
        protected ToolStripButton tsVerwerfen;
        protected ToolStripSplitButton tsÄnderungen;
        protected ToolStripMenuItem miDatensatzÄnderungen;
        protected ToolStripMenuItem miÄnderungsübersicht;
        protected Panel buttonpanel;

        /// <summary>
        /// Creates the toolbar with its fixed button order, the list context menu with its
        /// handlers, and the OK/Cancel panel for search-dialog mode. Print, copy, refresh and
        /// history start hidden, and Cancel does not cause validation.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.imageList = new ImageList(this.components);
            this.buAbbrechen = new Button();
            this.buOK = new Button();
            this.contextMenu = new ContextMenu();
            this.miNeu = new MenuItem();
            this.miBearbeiten = new MenuItem();
            this.miKopieren = new MenuItem();
            this.miDrucken = new MenuItem();
            this.miLöschen = new MenuItem();
            this.miSeparator1 = new MenuItem();
            this.miSeparator2 = new MenuItem();
            this.miSeparator3 = new MenuItem();
            this.focusdummycontrol = new CheckBox();
            this.toolStripBase = new ToolStrip();
            this.tsRefresh = new ToolStripButton();
            this.tsNeu = new ToolStripButton();
            this.tsBearbeiten = new ToolStripButton();
            this.tsKopieren = new ToolStripButton();
            this.tsSpeichern = new ToolStripButton();
            this.tsVerwerfen = new ToolStripButton();
            this.tsLöschen = new ToolStripButton();
            this.tsÄnderungen = new ToolStripSplitButton();
            this.miDatensatzÄnderungen = new ToolStripMenuItem();
            this.miÄnderungsübersicht = new ToolStripMenuItem();
            this.tsDrucken = new ToolStripButton();
            this.tsHilfe = new ToolStripButton();
            this.tsBeenden = new ToolStripButton();
            this.buttonpanel = new Panel();
            this.toolStripBase.SuspendLayout();
            this.buttonpanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ColorDepth = ColorDepth.Depth8Bit;
            this.imageList.ImageSize = new Size(16, 16);
            this.imageList.TransparentColor = Color.Transparent;
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.CausesValidation = false;
            this.buAbbrechen.DialogResult = DialogResult.Cancel;
            this.buAbbrechen.Location = new Point(182, 6);
            this.buAbbrechen.Name = "buAbbrechen";
            this.buAbbrechen.Size = new Size(75, 23);
            this.buAbbrechen.TabIndex = 45;
            this.buAbbrechen.Text = "Abbrechen";
            // 
            // buOK
            // 
            this.buOK.DialogResult = DialogResult.OK;
            this.buOK.Location = new Point(104, 6);
            this.buOK.Name = "buOK";
            this.buOK.Size = new Size(72, 23);
            this.buOK.TabIndex = 43;
            this.buOK.Text = "OK";
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new MenuItem[] {
                this.miNeu,
                this.miBearbeiten,
                this.miKopieren,
                this.miDrucken,
                this.miLöschen});
            this.contextMenu.Popup += new EventHandler(this.itemMenu_Popup);
            // 
            // miNeu
            // 
            this.miNeu.Index = 0;
            this.miNeu.Text = "<Neu>";
            this.miNeu.Click += new EventHandler(this.miNeu_Click);
            // 
            // miBearbeiten
            // 
            this.miBearbeiten.Index = 1;
            this.miBearbeiten.Text = "<Bearbeiten>";
            this.miBearbeiten.Click += new EventHandler(this.miBearbeiten_Click);
            // 
            // miKopieren
            // 
            this.miKopieren.Index = 2;
            this.miKopieren.Text = "<Kopieren>";
            this.miKopieren.Click += new EventHandler(this.miKopieren_Click);
            // 
            // miDrucken
            // 
            this.miDrucken.Index = 3;
            this.miDrucken.Text = "<Drucken>";
            this.miDrucken.Click += new EventHandler(this.miDrucken_Click);
            // 
            // miLöschen
            // 
            this.miLöschen.Index = 4;
            this.miLöschen.Text = "<Löschen>";
            this.miLöschen.Click += new EventHandler(this.miLöschen_Click);
            // 
            // miSeparator1
            // 
            this.miSeparator1.Index = -1;
            this.miSeparator1.Text = "-";
            // 
            // miSeparator2
            // 
            this.miSeparator2.Index = -1;
            this.miSeparator2.Text = "-";
            // 
            // miSeparator3
            // 
            this.miSeparator3.Index = -1;
            this.miSeparator3.Text = "-";
            // 
            // focusdummycontrol
            // 
            this.focusdummycontrol.Location = new Point(24, 8);
            this.focusdummycontrol.Name = "focusdummycontrol";
            this.focusdummycontrol.Size = new Size(176, 24);
            this.focusdummycontrol.TabIndex = 46;
            this.focusdummycontrol.Text = "<bitte nicht verwenden!>";
            // 
            // toolStripBase
            // 
            this.toolStripBase.AutoSize = false;
            this.toolStripBase.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
            this.toolStripBase.Items.AddRange(new ToolStripItem[] {
                this.tsRefresh,
                this.tsNeu,
                this.tsBearbeiten,
                this.tsKopieren,
                this.tsSpeichern,
                this.tsVerwerfen,
                this.tsLöschen,
                this.tsÄnderungen,
                this.tsDrucken,
                this.tsHilfe,
                this.tsBeenden});
            this.toolStripBase.LayoutStyle = ToolStripLayoutStyle.Flow;
            this.toolStripBase.Location = new Point(0, 0);
            this.toolStripBase.Name = "toolStripBase";
            this.toolStripBase.Size = new Size(808, 45);
            this.toolStripBase.TabIndex = 47;
            this.toolStripBase.Text = "toolStripBase";
            this.toolStripBase.ItemClicked += new ToolStripItemClickedEventHandler(this.toolStripBase_ItemClicked);
            // 
            // tsRefresh
            // 
            this.tsRefresh.AutoSize = false;
            this.tsRefresh.Image = Forms.Properties.Resources.Fernglas;
            this.tsRefresh.ImageAlign = ContentAlignment.TopCenter;
            this.tsRefresh.ImageScaling = ToolStripItemImageScaling.None;
            this.tsRefresh.ImageTransparentColor = Color.Magenta;
            this.tsRefresh.Name = "tsRefresh";
            this.tsRefresh.Size = new Size(70, 36);
            this.tsRefresh.Text = "Auswerten";
            this.tsRefresh.TextAlign = ContentAlignment.BottomCenter;
            this.tsRefresh.TextImageRelation = TextImageRelation.Overlay;
            this.tsRefresh.ToolTipText = "Wertet die Daten aus";
            this.tsRefresh.Visible = false;
            // 
            // tsNeu
            // 
            this.tsNeu.AutoSize = false;
            this.tsNeu.Image = Forms.Properties.Resources.neu2;
            this.tsNeu.ImageAlign = ContentAlignment.TopCenter;
            this.tsNeu.ImageScaling = ToolStripItemImageScaling.None;
            this.tsNeu.ImageTransparentColor = Color.Magenta;
            this.tsNeu.Name = "tsNeu";
            this.tsNeu.Size = new Size(70, 36);
            this.tsNeu.Text = "Neu";
            this.tsNeu.TextAlign = ContentAlignment.BottomCenter;
            this.tsNeu.TextImageRelation = TextImageRelation.Overlay;
            this.tsNeu.ToolTipText = "Erstellt einen neuen Datensatz";
            // 
            // tsBearbeiten
            // 
            this.tsBearbeiten.AutoSize = false;
            this.tsBearbeiten.Image = Forms.Properties.Resources.bearbeiten1;
            this.tsBearbeiten.ImageAlign = ContentAlignment.TopCenter;
            this.tsBearbeiten.ImageScaling = ToolStripItemImageScaling.None;
            this.tsBearbeiten.ImageTransparentColor = Color.Magenta;
            this.tsBearbeiten.Name = "tsBearbeiten";
            this.tsBearbeiten.Size = new Size(70, 36);
            this.tsBearbeiten.Text = "Bearbeiten";
            this.tsBearbeiten.TextAlign = ContentAlignment.BottomCenter;
            this.tsBearbeiten.TextImageRelation = TextImageRelation.Overlay;
            this.tsBearbeiten.ToolTipText = "Den ausgewählten Datensatz bearbeiten";
            // 
            // tsKopieren
            // 
            this.tsKopieren.AutoSize = false;
            this.tsKopieren.Image = Forms.Properties.Resources.kopieren2;
            this.tsKopieren.ImageAlign = ContentAlignment.TopCenter;
            this.tsKopieren.ImageScaling = ToolStripItemImageScaling.None;
            this.tsKopieren.ImageTransparentColor = Color.Magenta;
            this.tsKopieren.Name = "tsKopieren";
            this.tsKopieren.Size = new Size(70, 36);
            this.tsKopieren.Text = "Kopieren";
            this.tsKopieren.TextAlign = ContentAlignment.BottomCenter;
            this.tsKopieren.TextImageRelation = TextImageRelation.Overlay;
            this.tsKopieren.ToolTipText = "Erstellt eine Kopie des ausgewählten Datensatzes";
            this.tsKopieren.Visible = false;
            // 
            // tsSpeichern
            // 
            this.tsSpeichern.AutoSize = false;
            this.tsSpeichern.Image = Forms.Properties.Resources.Diskette_grau;
            this.tsSpeichern.ImageAlign = ContentAlignment.TopCenter;
            this.tsSpeichern.ImageScaling = ToolStripItemImageScaling.None;
            this.tsSpeichern.ImageTransparentColor = Color.Magenta;
            this.tsSpeichern.Name = "tsSpeichern";
            this.tsSpeichern.Size = new Size(70, 36);
            this.tsSpeichern.Text = "Speichern";
            this.tsSpeichern.TextAlign = ContentAlignment.BottomCenter;
            this.tsSpeichern.TextImageRelation = TextImageRelation.Overlay;
            this.tsSpeichern.ToolTipText = "Den ausgewählten Datensatz speichern";
            // 
            // tsVerwerfen
            // 
            this.tsVerwerfen.AutoSize = false;
            this.tsVerwerfen.Image = Forms.Properties.Resources.abbrechen;
            this.tsVerwerfen.ImageAlign = ContentAlignment.TopCenter;
            this.tsVerwerfen.ImageScaling = ToolStripItemImageScaling.None;
            this.tsVerwerfen.ImageTransparentColor = Color.Magenta;
            this.tsVerwerfen.Name = "tsVerwerfen";
            this.tsVerwerfen.Size = new Size(70, 36);
            this.tsVerwerfen.Text = "Verwerfen";
            this.tsVerwerfen.TextAlign = ContentAlignment.BottomCenter;
            this.tsVerwerfen.TextImageRelation = TextImageRelation.Overlay;
            this.tsVerwerfen.ToolTipText = "Verwirft alle Änderungen seit dem letzten Speichern";
            // 
            // tsLöschen
            // 
            this.tsLöschen.AutoSize = false;
            this.tsLöschen.Image = Forms.Properties.Resources.Löschen2;
            this.tsLöschen.ImageAlign = ContentAlignment.TopCenter;
            this.tsLöschen.ImageScaling = ToolStripItemImageScaling.None;
            this.tsLöschen.ImageTransparentColor = Color.Magenta;
            this.tsLöschen.Name = "tsLöschen";
            this.tsLöschen.Size = new Size(70, 36);
            this.tsLöschen.Text = "Löschen";
            this.tsLöschen.TextAlign = ContentAlignment.BottomCenter;
            this.tsLöschen.TextImageRelation = TextImageRelation.Overlay;
            this.tsLöschen.ToolTipText = "Den ausgewählten Datensatz löschen";
            // 
            // tsÄnderungen
            // 
            this.tsÄnderungen.AutoSize = false;
            this.tsÄnderungen.DropDownItems.AddRange(new ToolStripItem[] {
                this.miDatensatzÄnderungen,
                this.miÄnderungsübersicht});
            this.tsÄnderungen.Image = Forms.Properties.Resources.Historie;
            this.tsÄnderungen.ImageAlign = ContentAlignment.TopCenter;
            this.tsÄnderungen.ImageScaling = ToolStripItemImageScaling.None;
            this.tsÄnderungen.ImageTransparentColor = Color.Magenta;
            this.tsÄnderungen.Name = "tsÄnderungen";
            this.tsÄnderungen.Size = new Size(81, 36);
            this.tsÄnderungen.Text = "Historie";
            this.tsÄnderungen.TextAlign = ContentAlignment.BottomCenter;
            this.tsÄnderungen.TextImageRelation = TextImageRelation.Overlay;
            this.tsÄnderungen.ToolTipText = "Zeigt alle Änderungen dieses Datensatzes an";
            this.tsÄnderungen.Visible = false;
            // 
            // miDatensatzÄnderungen
            // 
            this.miDatensatzÄnderungen.BackColor = SystemColors.Control;
            this.miDatensatzÄnderungen.Enabled = false;
            this.miDatensatzÄnderungen.Name = "miDatensatzÄnderungen";
            this.miDatensatzÄnderungen.Size = new Size(221, 22);
            this.miDatensatzÄnderungen.Text = "Änderungen akt. Datensatz";
            this.miDatensatzÄnderungen.Click += new EventHandler(this.miDatensatzÄnderungen_Click);
            // 
            // miÄnderungsübersicht
            // 
            this.miÄnderungsübersicht.BackColor = SystemColors.Control;
            this.miÄnderungsübersicht.Name = "miÄnderungsübersicht";
            this.miÄnderungsübersicht.Size = new Size(221, 22);
            this.miÄnderungsübersicht.Text = "Änderungsübersicht";
            this.miÄnderungsübersicht.Click += new EventHandler(this.miÄnderungsübersicht_Click);
            // 
            // tsDrucken
            // 
            this.tsDrucken.AutoSize = false;
            this.tsDrucken.Image = Forms.Properties.Resources.drucker;
            this.tsDrucken.ImageAlign = ContentAlignment.TopCenter;
            this.tsDrucken.ImageScaling = ToolStripItemImageScaling.None;
            this.tsDrucken.ImageTransparentColor = Color.Magenta;
            this.tsDrucken.Name = "tsDrucken";
            this.tsDrucken.Size = new Size(70, 36);
            this.tsDrucken.Text = "Drucken";
            this.tsDrucken.TextAlign = ContentAlignment.BottomCenter;
            this.tsDrucken.TextImageRelation = TextImageRelation.Overlay;
            this.tsDrucken.ToolTipText = "Den ausgewählten Datensatz ausdrucken";
            this.tsDrucken.Visible = false;
            // 
            // tsHilfe
            // 
            this.tsHilfe.AutoSize = false;
            this.tsHilfe.Image = Forms.Properties.Resources.help;
            this.tsHilfe.ImageAlign = ContentAlignment.TopCenter;
            this.tsHilfe.ImageScaling = ToolStripItemImageScaling.None;
            this.tsHilfe.ImageTransparentColor = Color.Magenta;
            this.tsHilfe.Name = "tsHilfe";
            this.tsHilfe.Size = new Size(70, 36);
            this.tsHilfe.Text = "Hilfe";
            this.tsHilfe.TextAlign = ContentAlignment.BottomCenter;
            this.tsHilfe.TextImageRelation = TextImageRelation.Overlay;
            this.tsHilfe.ToolTipText = "Ruft die Hilfe zu diesem Modul auf";
            // 
            // tsBeenden
            // 
            this.tsBeenden.AutoSize = false;
            this.tsBeenden.Image = Forms.Properties.Resources.exit;
            this.tsBeenden.ImageAlign = ContentAlignment.TopCenter;
            this.tsBeenden.ImageScaling = ToolStripItemImageScaling.None;
            this.tsBeenden.ImageTransparentColor = Color.Magenta;
            this.tsBeenden.Name = "tsBeenden";
            this.tsBeenden.Size = new Size(70, 36);
            this.tsBeenden.Text = "Beenden";
            this.tsBeenden.TextAlign = ContentAlignment.BottomCenter;
            this.tsBeenden.TextImageRelation = TextImageRelation.Overlay;
            this.tsBeenden.ToolTipText = "Beendet dieses Modul";
            // 
            // buttonpanel
            // 
            this.buttonpanel.Controls.Add(this.buOK);
            this.buttonpanel.Controls.Add(this.buAbbrechen);
            this.buttonpanel.Dock = DockStyle.Bottom;
            this.buttonpanel.Location = new Point(0, 345);
            this.buttonpanel.Name = "buttonpanel";
            this.buttonpanel.Size = new Size(808, 36);
            this.buttonpanel.TabIndex = 48;
            // 
            // MdiToolbarForm
            // 
            this.AutoScaleBaseSize = new Size(6, 14);
            this.ClientSize = new Size(808, 381);
            this.Controls.Add(this.buttonpanel);
            this.Controls.Add(this.toolStripBase);
            this.Controls.Add(this.focusdummycontrol);
            this.Name = "MdiToolbarForm";
            this.StartPosition = FormStartPosition.Manual;
            this.Load += new EventHandler(this.FenvitoBaseForm4_Load);
            this.Resize += new EventHandler(this.FenvitoBaseForm4_Resize);
            this.toolStripBase.ResumeLayout(false);
            this.toolStripBase.PerformLayout();
            this.buttonpanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
