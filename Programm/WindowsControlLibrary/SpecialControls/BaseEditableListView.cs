/*
 * Provides event arguments that carry the name of a new entry, and a list view that keeps a "new"
 * row at index 0 and offers new, edit, delete, duplicate and apply-to-all commands. Context menu
 * clicks, shortcut keys and item activation all go through the public command methods. Each method
 * checks CanExecuteCommand and then raises the matching ListViewEditEventHandler event. Whenever
 * AllowNew, Protected, the add handlers or the list contents change, InitialisiereNeuItem
 * re-evaluates whether the new row belongs in the list, so the row is present exactly while the
 * Neu command is executable. Sorting takes the row out and puts it back at the top.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>
    /// Stellt die Argumente für den Event OnAdd bereit
    /// </summary>
    public class NeuerEintragEventArgs : EventArgs
    {
        /// <summary>
        /// Die Id des Neuen Eintrages
        /// </summary>
        public int ID;
        /// <summary>
        /// Der Name des neuenEintrages
        /// </summary>
        public String Name;
        /// <summary>
        /// Erstellt eine neue Kopie der Argumente
        /// </summary>
        /// <param name="Name">Der Name des neuen Eintrags</param>
        public NeuerEintragEventArgs(String Name)
        {
            // Only Name is set here; ID keeps its default of 0 until a caller assigns it.
            this.Name = Name;
        }
    }

    /// <summary>
    /// Erweiterte ListView die anzeigen einer NEU-Zeile zur Verfügung
    /// </summary>
    [ToolboxItem(false)]
    public class BaseEditableListView : WindowsControlLibrary.BaseControls.ListViewControl.BaseListView, WindowsControlLibrary.BaseControls.ICommandableControl
    {
        /// <summary>
        /// Backing delegate for the ItemHinzufügen event; its custom accessors write here so that
        /// every add or remove can re-check the new row.
        /// </summary>
        protected ListViewEditEventHandler itemHinzufügen;
        /// <summary>
        /// Created lazily by UpdateCheckBoxVerdecker to cover the check box area of the new row
        /// while check boxes are shown.
        /// </summary>
        private Panel checkBoxVerdecker;
        private System.ComponentModel.IContainer components = null;
        private bool allowNew = true;

        /// <summary>
        /// Flags value: Doppelklick lets item activation start editing, and Protected lets editing
        /// run even while the control is protected.
        /// </summary>
        [DefaultValue(ItemBearbeitenAktion.Doppelklick)]
        public ItemBearbeitenAktion ItemBearbeitenAktion { get; set; } = ItemBearbeitenAktion.Doppelklick;

        /// <summary>
        /// Löschen sets this to false after the first deleted item and back to true at the end, so
        /// handlers can read it to decide whether to ask before deleting.
        /// </summary>
        [DefaultValue(true)]
        public bool Löschabfrage { get; set; } = true;

        /// <summary>
        /// Initialisiert die GUI
        /// </summary>
        public BaseEditableListView()
        {
            //Initialisiert die Oberfläche
            InitializeComponent();

            //In Designmode
            if (Benutzerverwaltung.User.Current == null)
                return;

            // Reached only at runtime: in design mode (no current user) the constructor returns
            // above, so the menu item properties stay null. Each caption shows its shortcut after
            // a tab.
            MiNeu = new MenuItem(Globalization.Sprachtools.Translate("Neu\tF7"), 
                delegate(object sender, EventArgs e)
                {
                    Neu();
                });
            MiLöschen = new MenuItem(Globalization.Sprachtools.Translate("Löschen\tEntf"), 
                delegate(object sender, EventArgs e)
                {
                    Löschen();
                });
            MiBearbeiten = new MenuItem(Globalization.Sprachtools.Translate("Bearbeiten\tF4"), 
                delegate(object sender, EventArgs e)
                {
                    Bearbeiten();
                });
            MiDuplizieren = new MenuItem(Globalization.Sprachtools.Translate("Kopieren\tUmschalttaste+F5"), 
                delegate(object sender, EventArgs e)
                {
                    Duplizieren();
                });
            MiFürAlleÜbernehmen = new MenuItem(Globalization.Sprachtools.Translate("Für alle übernehmen\tUmschalttaste+F6"), 
                delegate(object sender, EventArgs e)
                {
                    FürAlleÜbernehmen();
                });

            // Kept hidden unless at least one command item is visible, so an empty menu has no
            // stray separator.
            MenuItem separator = new MenuItem("-");

            // Inserted at positions 0 to 5 so the command items come before any entries already in
            // contextMenu.
            contextMenu.MenuItems.Add(0, MiNeu);
            contextMenu.MenuItems.Add(1, MiBearbeiten);
            contextMenu.MenuItems.Add(2, MiDuplizieren);
            contextMenu.MenuItems.Add(3, MiLöschen);
            contextMenu.MenuItems.Add(4, MiFürAlleÜbernehmen);
            contextMenu.MenuItems.Add(5, separator);

            // Hidden at first; the Popup handler below decides visibility each time the menu
            // opens.
            MiNeu.Visible = false;
            MiLöschen.Visible = false;
            MiBearbeiten.Visible = false;
            MiDuplizieren.Visible = false;
            MiFürAlleÜbernehmen.Visible = false;
            separator.Visible = false;

            // Uses the own menu if none is assigned; otherwise merges it into the assigned menu
            // unless both are the same instance, so the existing entries are kept.
            if (ContextMenu == null)
            {
                ContextMenu = contextMenu;
            }
            else if (!ContextMenu.Equals(contextMenu))
            {
                ContextMenu.MergeMenu(contextMenu);
            }
            
            // Visibility is computed at popup time so it reflects the current selection, Protected
            // state and attached handlers.
            ContextMenu.Popup += delegate(Object sender, EventArgs e)
            {
                MiNeu.Visible = CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Neu);
                MiLöschen.Visible = CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Löschen);
                MiBearbeiten.Visible = CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Bearbeiten);
                MiDuplizieren.Visible = CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Duplizieren);
                MiFürAlleÜbernehmen.Visible = CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.FürAlleÜbernehmen);

                separator.Visible = MiNeu.Visible || MiLöschen.Visible || MiBearbeiten.Visible || MiDuplizieren.Visible || MiFürAlleÜbernehmen.Visible;
            };

            //Setzt defaultWerte
            ItemBearbeitenAktion = ItemBearbeitenAktion.Doppelklick;
            // Only Neu, Bearbeiten, Löschen and FürAlleÜbernehmen set this to true; nothing in
            // this class sets it back to false.
            IsChangedByUser = false;
        }

        /// <summary>
        /// Get-only properties, assigned once in the constructor and null in design mode.
        /// </summary>
        public MenuItem MiBearbeiten { get; }

        public MenuItem MiLöschen { get; }

        public MenuItem MiNeu { get; }

        public MenuItem MiFürAlleÜbernehmen { get; }

        private MenuItem MiDuplizieren { get; }

        #region Properties
        [DefaultValue(true)]
        public bool AllowNew
        {
            get { return allowNew; }
            // Each change re-syncs the new row: setting false removes it from index 0 if present,
            // and setting true inserts it again when Neu is executable.
            set { allowNew = value; InitialisiereNeuItem(); }
        }

        /// <summary>
        /// Duplicating also needs an ItemBearbeiten handler, because duplication is raised through
        /// that event.
        /// </summary>
        [DefaultValue(false)]
        public bool AllowDuplizieren { get; set; }



        /// <summary>
        /// Gibt an ob die Liste Check-Boxen enthält
        /// </summary>
        public new bool CheckBoxes
        {
            get { return base.CheckBoxes; }
            // Hides the base property so that each change also updates the cover panel over the
            // new row's check box.
            set { base.CheckBoxes = value; UpdateCheckBoxVerdecker(); }
        }



        /// <summary>
        /// Gibt an ob die ListView geschützt ist
        /// </summary>
        [DefaultValue(false)]
        public override bool Protected
        {
            get
            {
                return base.Protected;
            }
            set
            {
                // The base value is stored first, so CanExecuteCommand inside InitialisiereNeuItem
                // already sees the new state.
                base.Protected = value;
                //In Designmode
                if (Benutzerverwaltung.User.Current == null)
                    return;

                // With Protected true, Neu is not executable, so this removes the new row; with
                // false it can come back.
                InitialisiereNeuItem();
            }
        }

        [DefaultValue(false)]
        public bool IsChangedByUser { get; private set; }
        #endregion

        #region ICommandableControl
        /// <summary>
        /// Liefert einen boolean Wert der angibt ob das NeuItem visible ist
        /// </summary>
        public virtual bool HatNeuItem { get { return NeuItem.ListView == this; } }
        /// <summary>
        /// True as soon as any of the four events has a handler; the add handler is checked through
        /// its backing field. If none is attached, every command is refused and key handling is
        /// skipped.
        /// </summary>
        public bool IsEditable { get { return (itemHinzufügen != null || ItemBearbeiten != null || ItemLöschen != null || ItemFürAlleÜbernehmen != null); } }
        /// <summary>
        /// Central gate used by the menu, the command methods, the new row logic and the cover
        /// panel.
        /// </summary>
        public virtual bool CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand Cmd)
        {
            if (!IsEditable)
                return false;

            switch (Cmd)
            {
                case WindowsControlLibrary.BaseControls.ControlCommand.Neu:
                    // Creating needs AllowNew, an unprotected list and an add handler.
                    return AllowNew && !Protected && itemHinzufügen != null;

                case WindowsControlLibrary.BaseControls.ControlCommand.Bearbeiten:
                    // Editing works on a protected list only if ItemBearbeitenAktion contains the
                    // Protected flag. It needs exactly one selected item other than the new row,
                    // and that item needs a Tag, or the subclass named in the check must have a
                    // selected record.
                    if (                        ItemBearbeiten != null && 
                                                (!Protected || ItemBearbeitenAktion.HasFlag(ItemBearbeitenAktion.Protected)) && 
                                                SelectedItems.Count == 1 && 
                                                SelectedItems[0] != NeuItem &&
                                                (
                                                    SelectedItems[0].Tag != null || 
                                                    (
                                                        this is WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView && 
                                                        ((WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView)this).SelektierterDatensatz != null
                                                    )
                                                ))
                        return true;
                    else
                        return false;
                    

                case WindowsControlLibrary.BaseControls.ControlCommand.Löschen:
                    // Deleting accepts several selected items but checks only the first item's
                    // Tag; Löschen itself skips the new row if it is selected.
                    return 
                        ItemLöschen != null && 
                        !Protected && 
                        SelectedItems.Count > 0 &&
                        (
                            SelectedItems[0].Tag != null ||
                            (
                                this is WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView && 
                                ((WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView)this).SelektierterDatensatz != null
                            )
                        );

                case WindowsControlLibrary.BaseControls.ControlCommand.FürAlleÜbernehmen:
                    // Same selection rules as editing, but never allowed while protected, whatever
                    // the ItemBearbeitenAktion flags say.
                    return
                        ItemFürAlleÜbernehmen != null &&
                        !Protected &&
                        SelectedItems.Count == 1 &&
                        SelectedItems[0] != NeuItem &&
                        (
                            SelectedItems[0].Tag != null ||
                            (
                                this is WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView &&
                                ((WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView)this).SelektierterDatensatz != null
                            )
                        );

                case WindowsControlLibrary.BaseControls.ControlCommand.Duplizieren:
                    // Depends on the ItemBearbeiten handler together with AllowDuplizieren.
                    return
                        ItemBearbeiten != null &&
                        !Protected &&
                        AllowDuplizieren &&
                        SelectedItems.Count == 1 &&
                        SelectedItems[0] != NeuItem &&
                        (
                            SelectedItems[0].Tag != null ||
                            (
                                this is WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView &&
                                ((WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView)this).SelektierterDatensatz != null
                                )
                        );
                default:
                    // Any other command is refused.
                    return false;
            }
        }
        public override void Empty()
        {
            base.Empty();
            // After the base clears the list the new row is gone, so this inserts it again if Neu
            // is still executable.
            InitialisiereNeuItem();
        }
        /// <summary>
        /// Dispatches without its own check; each target method applies CanExecuteCommand itself.
        /// </summary>
        public void ExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand Cmd)
        {
            switch (Cmd)
            {
                case WindowsControlLibrary.BaseControls.ControlCommand.Neu:
                    Neu();
                    break;
                case WindowsControlLibrary.BaseControls.ControlCommand.Bearbeiten:
                    Bearbeiten();
                    break;
                case WindowsControlLibrary.BaseControls.ControlCommand.Löschen:
                    Löschen();
                    break;
                case WindowsControlLibrary.BaseControls.ControlCommand.Duplizieren:
                    Duplizieren();
                    break;
                case WindowsControlLibrary.BaseControls.ControlCommand.FürAlleÜbernehmen:
                    FürAlleÜbernehmen();
                    break;
            }
        }
        #endregion



        #region Events

        /// <summary>
        /// Raised after every selection change, so listeners can re-query CanExecuteCommand.
        /// </summary>
        public event EventHandler StateChanged;
        /// <summary>
        /// Stellt einen Event dar der ausgelößt wird, wenn die Spalten umsortiert werden
        /// </summary>
        protected override void OnColumnOrderChanged()
        {
            base.OnColumnOrderChanged();
            
            // Pads the new row with empty subitems up to the column count, so indexing by any
            // column index below stays in range.
            while (NeuItem.SubItems.Count < Columns.Count)
                NeuItem.SubItems.Add("");

            // Column indices in display order.
            int[] actIndices = GetColumnOrder();

            // Moves the first non-empty text of the new row into the first visible column in
            // display order. Example: three visible columns, order [2,0,1], text "Neu" in subitem
            // 0: it is copied to subitem 2 and subitem 0 is cleared.
            if (NeuItem != null)
                foreach (ListViewItem.ListViewSubItem subitem in NeuItem.SubItems)
                    if (subitem.Text != "")
                        for (int i = 0; i < Columns.Count; i++)
                            if (GetColumnVisibilities()[actIndices[i]])
                            {
                                // If the text is already in that column, nothing changes.
                                if (NeuItem.SubItems[actIndices[i]] != subitem)
                                {
                                    NeuItem.SubItems[actIndices[i]].Text = subitem.Text;
                                    subitem.Text = "";
                                }
                                // Ends the whole method after the first visible column, so at most
                                // one text is moved.
                                return;
                            }
        }

        protected virtual void OnStateChanged()
        {
            // Does nothing when no listener is attached.
            StateChanged?.Invoke(this, EventArgs.Empty);
        }



        /// <summary>
        /// Handlers get the affected item and a flag; Duplizieren raises ItemBearbeiten with the
        /// flag set to true.
        /// </summary>
        public event ListViewEditEventHandler ItemLöschen;
        public event ListViewEditEventHandler ItemBearbeiten;
        public event ListViewEditEventHandler ItemFürAlleÜbernehmen;
        public event ListViewEditEventHandler ItemHinzufügen
        {
            add
            {
                itemHinzufügen += value;
                // Re-checks the new row, so attaching the first add handler inserts it and
                // removing the last one takes it out.
                InitialisiereNeuItem();
            }
            remove
            {
                itemHinzufügen -= value;
                InitialisiereNeuItem();
            }
        }
        #endregion

        #region Methoden

        protected virtual void InitialisiereNeuItem()
        {
            if (CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Neu))
            {
                if (!HatNeuItem)
                {
                    // Index 0 keeps the new row at the top of the list.
                    Items.Insert(0, NeuItem);
                    UpdateCheckBoxVerdecker();
                }
            }
            else
            {
                if (HatNeuItem)
                {
                    // Check boxes are switched on for the removal and then restored, after which
                    // the cover panel is brought in line with the new state.
                    bool tempCheckBoxes = CheckBoxes;
                    CheckBoxes = true;

                    NeuItem.Remove();

                    CheckBoxes = tempCheckBoxes;
                    UpdateCheckBoxVerdecker();
                }
            }
        }

        /// <summary>
        /// Sortiert die Einträge nach der Spalte Column in der Richtung Direction. Wird true übergeben wird neu sortiert. Sonst ändert sich die Sortierrichtung
        /// =1 aufsteigend, =0 keine Veränderung, =-1 absteigend
        /// </summary>
        /// <param name="Column">Die Spalte nach der sortiert werden soll</param>
        /// <param name="Direction">Der Sortierungsmodus. 1:aufsteigend, -1: absteigend, 0: keine Veränderung</param>
        /// <param name="Neuladen">Gibt an ob Neu geladen werden soll</param>
        public override void SortBy(int Column, sbyte Direction, bool Neuladen)
        {
            // AllowNew is switched off so the new row is out of the list while base sorting runs.
            // Switching it on again reinserts the row at index 0. Afterwards AllowNew has its
            // previous value again.
            bool tempAllowNew = AllowNew;
            // Setting AllowNew to false removes the new row before base sorting, and restoring the
            // old value puts it back at index 0 instead of letting it be sorted in with the data.
            AllowNew = false;
            base.SortBy(Column, Direction, Neuladen);
            AllowNew = tempAllowNew;
        }

        protected virtual void UpdateCheckBoxVerdecker()
        {
            // The panel is shown only while the new row can exist and check boxes are on;
            // otherwise an existing panel is hidden, not disposed.
            if ((!CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Neu)) || (!CheckBoxes))
            {
                if(checkBoxVerdecker != null)
                    checkBoxVerdecker.Hide();
            }
            else
            {
                if (checkBoxVerdecker == null)
                {
                    checkBoxVerdecker = new Panel();
                    // The panel sits one row height plus 2 pixels down and is square. Example:
                    // ItemHeight 17 gives position (0,19) and size 17x17. The background color is
                    // copied once, at creation.
                    checkBoxVerdecker.Location = new System.Drawing.Point(0, ItemHeight + 2);
                    checkBoxVerdecker.Size = new System.Drawing.Size(ItemHeight, ItemHeight);
                    checkBoxVerdecker.BackColor = this.BackColor;
                    // As a child control it is drawn over the list view.
                    this.Controls.Add(checkBoxVerdecker);

                }
                checkBoxVerdecker.Show();
            }
        }

        /// <summary>
        /// If editing is not possible, this tries Neu instead. For example, F4 with nothing
        /// selected starts a new entry when adding is allowed, and otherwise does nothing.
        /// </summary>
        public void Bearbeiten()
        {
            if (CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Bearbeiten))
            {
                ItemBearbeiten(this, new ListViewEditEventArgs(SelectedItems[0], false));
                // Set only after the handler returns; an exception in the handler leaves the flag
                // unchanged.
                IsChangedByUser = true;
            }
            else
            {
                Neu();
            }
        }
        /// <summary>
        /// Needs a handler and a selection. If the command is not executable, for example with
        /// several items selected, it falls back to Neu.
        /// </summary>
        private void FürAlleÜbernehmen()
        {
            if (ItemFürAlleÜbernehmen != null)
            {
                if (SelectedItems.Count == 0)
                    return;

                if (CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.FürAlleÜbernehmen))
                {
                    ItemFürAlleÜbernehmen(this, new ListViewEditEventArgs(SelectedItems[0], false));
                    IsChangedByUser = true;
                }
                else
                {
                    Neu();
                }
            }
        }
        private void Duplizieren()
        {
            // Reuses the edit event with the duplicate flag set to true, for the single selected
            // item.
            if (CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Duplizieren))
                ItemBearbeiten(this, new ListViewEditEventArgs(SelectedItems[0], true));
        }

        public void Löschen()
        {
            if (CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Löschen))
            {
                // The selection is copied first, because handlers may remove items and change
                // SelectedItems during the loop.
                var removed = (from ListViewItem item in SelectedItems
                               select item).ToList();

                foreach (ListViewItem item in removed)
                {
                    // The new row is never passed to the delete handler.
                    if (item != NeuItem)
                    {
                        ListViewEditEventArgs EvArgs = new ListViewEditEventArgs(item, false);
                        // The first item is handled with Löschabfrage as set by the caller; every
                        // later item sees false. A handler that sets Fertig stops the loop.
                        ItemLöschen(this, EvArgs);
                        IsChangedByUser = true;

                        // Kein Löschdialog für nachfolgende Löschvorgänge:
                        Löschabfrage = false;
                        if (EvArgs.Fertig)
                            break;
                    }
                }

                // Reset after the loop, also when it stopped early through Fertig.
                Löschabfrage = true;
            }
        }
        public void Neu()
        {
            if (CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Neu))
            {
                // The arguments carry no item, because the entry does not exist yet.
                itemHinzufügen(this, new ListViewEditEventArgs());
                IsChangedByUser = true;
            }
        }

        #endregion

        #region Überschreibung
        /// <summary>
        /// Stellt einen Event dar der beim ausführen eines ListView-Items eintritt
        /// </summary>
        /// <param name="e">Die Parameter</param>
        protected override void OnItemActivate(EventArgs e)
        {

            // Activation does nothing here on an empty selection or when no handler is attached;
            // the base handler still runs.
            if (SelectedItems.Count != 0 && IsEditable)
            {
                // Starts a new entry when the new row is selected, or when the first selected item
                // has no Tag outside the subclass, or when the subclass has no selected record;
                // otherwise it treats the item as existing data.
                if (SelectedItems[0] == NeuItem || (SelectedItems[0].Tag == null && !(this is WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView) || (this is WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView && ((WindowsControlLibrary.BaseControls.ListViewControl.ZephirFastListView)this).SelektierterDatensatz == null)))
                {
                    Neu();
                    
                }
                else
                {
                    // Existing items are edited on activation only if the Doppelklick flag is set
                    // and editing is executable.
                    if (ItemBearbeitenAktion.HasFlag(ItemBearbeitenAktion.Doppelklick))
                    if (CanExecuteCommand(WindowsControlLibrary.BaseControls.ControlCommand.Bearbeiten))
                        Bearbeiten();
                }
            }

            base.OnItemActivate(e);
        }
        /// <summary>
        /// Stellt ein Event dar der beim drücken einer Taste ausgelößt wird, bekommt jedoch nur Tasten die nicht schon durch die Controls abgefangen wurden
        /// </summary>
        /// <param name="e">Die Parameter</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Runs the base first; if anything there marked the key handled, this control ignores
            // it.
            base.OnKeyDown(e);
            if (e.Handled)
                return;

            // Delete and the keys configured for new, add and edit are handled only while the list
            // is unprotected and editable.
            if (!Protected && IsEditable)
            {
                if (e.KeyData == Keys.Delete)
                {
                    Löschen();
                    e.Handled = true;
                }
                else if (e.KeyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Neu)|| e.KeyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Hinzufügen))
                {
                    Neu();
                    e.Handled = true;
                }
                else if (e.KeyData == Misc.ZephirTastenBelegung.GetKey(Misc.ZephirKeyActions.Bearbeiten))
                {
                    Bearbeiten();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Stellt einen Event dar der aufgerufen wird, wenn die Eigenschaft SelectedIndex oder SelectedIndices geändert wird
        ///	Tritt ein, wenn ein Listviewitem de/selektiert wurde, der erste Selektiert wird, ein anderes selektiert wird, oder das SelectedIndex bzw SelectedIndices verändert wird
        /// </summary>
        /// <param name="e">Die Parameter</param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            OnStateChanged();
        }
        /// <summary>
        /// Stellt einen Event dar, der auftritt wenn die Eigenschaft Visible geändert wird
        /// </summary>
        /// <param name="e">Die Parameter</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // The first time the control becomes visible, the new row is padded to one subitem per
            // column; neuItemLoaded makes this happen only once.
            if (!neuItemLoaded && Visible)
            {
                while (NeuItem.SubItems.Count < Columns.Count)
                    NeuItem.SubItems.Add("");

                neuItemLoaded = true;
            }

            base.OnVisibleChanged(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Runs before key-down handling: F4, Shift+F5, F7 and Delete are consumed here by
            // returning true, even when the command itself is not executable.
            if (IsEditable)
            {
                if (keyData == Keys.F4)
                {
                    Bearbeiten();
                    return true;
                }
                else if (keyData == (Keys.F5 | Keys.Shift))
                {
                    Duplizieren();
                    return true;
                }
                else if (keyData == Keys.F7)
                {
                    Neu();
                    return true;
                }
                else if (keyData == Keys.Delete)
                {
                    Löschen();
                    return true;
                }
            }

            // Keys not handled here, and all keys while not editable, go to the base processing.
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region Funktionsbereich IDisposable
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the components container only on explicit disposal, never from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Only suspends and resumes layout; all setup happens in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        #endregion

    }
}
