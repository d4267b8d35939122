using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Export.Excel;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Interop;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.SpecialControls.TreeListView;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
    [ToolboxItem(false)]
    public class ZephirListView : BaseColorListView, IProtectableControl, IEmptyableControl
    {
        protected const int HDN_FIRST = -300;

        protected const int LVM_FIRST = 4096;

        protected const int NM_FIRST = 0;

        protected const int NM_RCLICK = -5;

        /// <summary>
        /// Prefix of an ascending sort column's header text: an arrow plus a space.
        /// SetSortedColumnImage adds it, and every reader of header text (export, key extraction)
        /// removes exactly these two characters, e.g. "▲ Betrag" is read back as "Betrag".
        /// </summary>
        public const string C1 = "▲ ";

        /// <summary>
        /// Descending counterpart of C1, written for direction 0. It is stripped in the same
        /// places, so a header whose own text starts with either prefix loses its first two
        /// characters wherever header text is read.
        /// </summary>
        public const string C2 = "▼ ";

        /// <summary>
        /// Width value that WinForms treats specially when assigned to ColumnHeader.Width: -1 sizes
        /// a column to its widest item. SetColumnAutoSize uses the same number as a literal.
        /// </summary>
        public const int ColumnAutoSize = -1;

        /// <summary>
        /// -2 sizes a column to its header text, or stretches the last column over the remaining
        /// width; MinColumnWidth raises anything below -2 to this value and uses it as its default.
        /// </summary>
        public const int ColumnAutoSizeUseHeader = -2;

        protected const int HDN_BEGINDRAG = -310;

        protected const int HDN_BEGINTRACKW = -326;

        protected const int HDN_ENDDRAG = -311;

        /// <summary>
        /// Width in pixels of the left strip where row tooltips apply: SetTooltips requests a
        /// tooltip only for x below 34, and OnMouseMove clears the control tooltip once the pointer
        /// is at or to the right of it.
        /// </summary>
        protected const int IconWidth = 34;

        /// <summary>
        /// Message sent by GetColumnOrder to read the display order into an int array with one slot
        /// per column.
        /// </summary>
        protected const int LVM_GETCOLUMNORDERARRAY = 4155;

        /// <summary>
        /// Message sent by the parameterless SetColumnOrder to apply tempCO, the order saved before
        /// Spalten_AutoAnpassen adds and removes its temporary column.
        /// </summary>
        protected const int LVM_SETCOLUMNORDERARRAY = 4154;

        /// <summary>
        /// Fallback for HeaderHeight when neither a top item nor a measurable first item exists.
        /// </summary>
        protected const int DefaultHeaderHeight = 24;

        /// <summary>
        /// Fallback for ItemHeight; with the header fallback of 24 a row index is (y - 24) / 19 for
        /// an unmeasured list, e.g. y = 62 gives row 2.
        /// </summary>
        protected const int DefaultItemHeight = 19;

        /// <summary>
        /// Pixels the sort arrow is taken to need: SortBy widens the sorted column by this amount
        /// and narrows the previously sorted one, and ExcelExport leaves out every column narrower
        /// than it.
        /// </summary>
        protected const int SortIconWidth = 15;

        /// <summary>
        /// Raised by OnDuplizieren with empty arguments. Declared with new, so it hides an
        /// inherited member of the same name, and a subscription made through a base-class
        /// reference goes to that other member instead.
        /// </summary>
        public new event EventHandler OnDatensatzDuplizieren;

        /// <summary>
        /// Raised by OnPrepareExcelExport_Helper as the first step of ExcelExport, before Types,
        /// column widths and Excelmapping are read, so a handler can still change them for this
        /// export.
        /// </summary>
        public event EventHandler OnPrepareExcelExport;

        /// <summary>
        /// Raised by SetListViewColumns after the stored layout has been applied or the current
        /// widths were taken as defaults, at each of the places where it marks the settings as
        /// loaded.
        /// </summary>
        public event EventHandler UserSettingsLoaded;

        /// <summary>
        /// Raised by SetListViewColumns before any database access, but only once a usable list
        /// name exists and the settings are not yet loaded.
        /// </summary>
        public event EventHandler UserSettingsLoading;

        /// <summary>
        /// Raised at the start of SaveListViewColumns, before the change flags and the column
        /// arrays are read, so a handler can still adjust widths or order that are about to be
        /// written.
        /// </summary>
        public event EventHandler UserSettingsSaving;

        /// <summary>
        /// Raised by OnScroll with default arguments, whose scrolled flag is false.
        /// </summary>
        public event ZephirListView.ScrollEventHandler IsScrolled;

        /// <summary>
        /// Raised by OnPrepareAdvancedSuche when advanced search is switched on; its handler
        /// On_PrepareAdvancedSuche hooks the Opening event of cmsAllowAdvSuche.
        /// </summary>
        public event EventHandler OnAdvancedSucheValueChanged;

        /// <summary>
        /// Raised by OnColumnClick after the sort or the arrow update, and only for lists whose
        /// headers are clickable.
        /// </summary>
        public event EventHandler HeaderClicked;

        /// <summary>
        /// When this has a subscriber, OnSetTooltip lets it fill the row's ToolTipText, and
        /// OnMouseMove stops clearing the control's own tooltip.
        /// </summary>
        public event ZephirListView.RequestToolTipEventHandler RequestToolTip;

        /// <summary>
        /// The int[] overload lets the native control read or write the managed array directly;
        /// GetColumnOrder and the parameterless SetColumnOrder pass one slot per column.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, int[] array);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, ref HDITEM hditem);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        /// <summary>
        /// Used by Init to obtain the header child window of the list view.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetDlgItem")]
        private static extern IntPtr GetDlgItem(IntPtr hWnd, int index);

        public ZephirListView()
        {
            this.InitializeComponent();
            // In design mode the constructor stops after InitializeComponent, so no user,
            // connection or menu entries are set up.
            if (this.DesignMode)
            {
                return;
            }
            // Init must run before the next line because it creates columnHeaderContextMenu, whose
            // Popup handler is attached there.
            this.Init();
            this.columnHeaderContextMenu.Popup += this.ColumnHeaderContextMenu_Popup;
            // The check uses is, so subclasses of the virtual list get no search entry either;
            // miSuchen then stays null.
            if (!(this is ZephirVirtualListView))
            {
                // The virtual list gets no search entry.
                this.miSuchen = new MenuItem(Sprachtools.Translate("Suchen\tStrg+F", new object[0]), new EventHandler(this.OnSuchen))
                {
                    MergeOrder = 1
                };
                this.contextMenu.MenuItems.Add(this.miSuchen);
            }
            // The print entry is added for every list, with a label that marks the virtual list's
            // print as restricted; DruckenErmöglichen later only hides, shows or re-adds it.
            this.miDrucken = new MenuItem((this is ZephirVirtualListView) ? Sprachtools.Translate("Eingeschränkter Listendruck\tStrg+D", new object[0]) : Sprachtools.Translate("Listendruck\tStrg+D", new object[0]), new EventHandler(this.OnDrucken));
            this.miExcelExport = new MenuItem(Sprachtools.Translate("Export nach Microsoft® Excel®", new object[0]), new EventHandler(this.OnExcel));
            this.miDrucken.MergeOrder = 1;
            this.contextMenu.MenuItems.Add(this.miDrucken);
            this.contextMenu.MenuItems.Add(this.miExcelExport);
        }

        /// <summary>
        /// Virtual so that subclasses with their own item storage can report their focused item;
        /// this class returns the WinForms value.
        /// </summary>
        public virtual ListViewItem FocusedItem
        {
            get
            {
                return base.FocusedItem;
            }
        }

        /// <summary>
        /// The wrapper is created on first access and reused afterwards, so items gathered with
        /// AddOptimiert stay in the same ListViewItemsBase until ShowAddedListViewItems adds them.
        /// </summary>
        public virtual ListViewItemsBase Items
        {
            get
            {
                ListViewItemsBase listViewItemsBase;
                if ((listViewItemsBase = this.items) == null)
                {
                    listViewItemsBase = (this.items = new ListViewItemsBase(base.Items));
                }
                return listViewItemsBase;
            }
        }

        /// <summary>
        /// Created once around base.SelectedItems and reused; subclasses can override it to supply
        /// their own selection view.
        /// </summary>
        public virtual SelectedItemsBase SelectedItems
        {
            get
            {
                SelectedItemsBase selectedItemsBase;
                if ((selectedItemsBase = this.selectedItems) == null)
                {
                    selectedItemsBase = (this.selectedItems = new SelectedItemsBase(base.SelectedItems));
                }
                return selectedItemsBase;
            }
        }

        /// <summary>
        /// Same lazy wrapper for the selected indices; PageDown, PageUp and the selection helpers
        /// read index 0 from it as the first selected row.
        /// </summary>
        public virtual SelectedIndicesBase SelectedIndices
        {
            get
            {
                SelectedIndicesBase selectedIndicesBase;
                if ((selectedIndicesBase = this.selectedIndices) == null)
                {
                    selectedIndicesBase = (this.selectedIndices = new SelectedIndicesBase(base.SelectedIndices));
                }
                return selectedIndicesBase;
            }
        }

        public override bool AllowDrop
        {
            get
            {
                return base.AllowDrop;
            }
            set
            {
                // If the base setter throws InvalidOperationException, the message is traced and
                // dropping is switched off, so the caller never sees that exception.
                try
                {
                    base.AllowDrop = value;
                }
                catch (InvalidOperationException ex)
                {
                    Trace.WriteLine(ex.Message, "ZephirListView.AllowDrop");
                    base.AllowDrop = false;
                }
            }
        }

        /// <summary>
        /// Sorting is available only while HeaderStyle is Clickable; assignments to this property
        /// take no action, so sorting is switched through HeaderStyle.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllowSorting
        {
            get
            {
                return base.HeaderStyle == ColumnHeaderStyle.Clickable;
            }
            set
            {
            }
        }

        /// <summary>
        /// One switch for both directions: OnVisibleChanged loads and OnHandleDestroyed saves the
        /// user's settings only while it is true.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoSaveUserSettings
        {
            get
            {
                return this.autoSaveUserSettings;
            }
            set
            {
                this.autoSaveUserSettings = value;
            }
        }

        /// <summary>
        /// The setter re-adds the print entry only with a logged-in user and then sets its
        /// visibility, so false hides the entry without removing it from the menu.
        /// </summary>
        [DefaultValue(true)]
        public bool DruckenErmöglichen
        {
            get
            {
                return this.druckenErmöglichen;
            }
            set
            {
                this.druckenErmöglichen = value;
                if (User.Current != null && value && !this.contextMenu.MenuItems.Contains(this.miDrucken))
                {
                    this.contextMenu.MenuItems.Add(this.miDrucken);
                }
                if (this.miDrucken != null) this.miDrucken.Visible = value;
            }
        }

        /// <summary>
        /// The value is kept here as well as in the base. SelectAll reads this copy, so select-all
        /// works only when MultiSelect was set through this property, not through a base-class
        /// reference.
        /// </summary>
        [DefaultValue(false)]
        public bool MultiSelect
        {
            get
            {
                return this.multiselect;
            }
            set
            {
                base.MultiSelect = value;
                this.multiselect = value;
            }
        }

        /// <summary>
        /// Direction 0 means descending; with -1 (unsorted) both this and SortierungAufsteigend
        /// return false.
        /// </summary>
        public bool SortierungAbsteigend
        {
            get
            {
                return this.curr_sortDirection == 0;
            }
        }

        public bool SortierungAufsteigend
        {
            get
            {
                return this.curr_sortDirection == 1;
            }
        }

        /// <summary>
        /// When false, a header click still cycles the direction and moves the arrow, but neither
        /// sorts nor marks the sort order for saving.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SortOnHeaderClick
        {
            get
            {
                return this.sortOnHeaderClick;
            }
            set
            {
                this.sortOnHeaderClick = value;
            }
        }

        /// <summary>
        /// Read by ColumnHeaderContextMenu_Popup to show or hide both column-fitting entries of the
        /// header menu.
        /// </summary>
        public bool SpalteAnpassen
        {
            get
            {
                return this.spaltenAnpassen;
            }
            set
            {
                this.spaltenAnpassen = value;
            }
        }

        /// <summary>
        /// Without a logged-in user the setter returns at once and the field keeps its old value;
        /// otherwise the entry is re-added when missing and then shown or hidden.
        /// </summary>
        [DefaultValue(true)]
        public bool SucheErmöglichen
        {
            get
            {
                return this.sucheErmöglichen;
            }
            set
            {
                if (User.Current == null)
                {
                    return;
                }
                this.sucheErmöglichen = value;
                if (value && this.contextMenu?.MenuItems.Contains(this.miSuchen) == false)
                {
                    this.contextMenu.MenuItems.Add(this.miSuchen);
                }
                MenuItem menuItem = this.miSuchen;
                if (menuItem == null)
                {
                    return;
                }
                menuItem.Visible = value;
            }
        }

        /// <summary>
        /// Setting the flag immediately runs OnPrepareAdvancedSuche, which attaches or detaches the
        /// Opening hook of the advanced search strip.
        /// </summary>
        [DefaultValue(false)]
        public bool AdvSucheErmöglichen
        {
            get
            {
                return this.advancedSuche;
            }
            set
            {
                this.advancedSuche = value;
                this.OnPrepareAdvancedSuche();
            }
        }

        /// <summary>
        /// Two slots, both -1 until backupValues fills them from its first two arguments.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int[] RecoverIndexes
        {
            get
            {
                return this.recoverIndexes;
            }
            set
            {
                this.recoverIndexes = value;
            }
        }

        /// <summary>
        /// Five flags written by backupValues; OnSuchen restores the advanced dialog only when
        /// slots 4 and 2 are both true.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool[] RecoverConditions
        {
            get
            {
                return this.recoverConditions;
            }
            set
            {
                this.recoverConditions = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Color RecoverBackgroundColor
        {
            get
            {
                return this.bkgroundColor;
            }
            set
            {
                this.bkgroundColor = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string RecoverText
        {
            get
            {
                return this.pText;
            }
            set
            {
                this.pText = value;
            }
        }

        /// <summary>
        /// AusgewählteSpalte, SortColumn and SortiereSpalte all read and write curr_sortColumn;
        /// setting any of them neither sorts nor moves the arrow until SortBy runs.
        /// </summary>
        [DefaultValue(0)]
        public int AusgewählteSpalte
        {
            get
            {
                return this.curr_sortColumn;
            }
            set
            {
                this.curr_sortColumn = value;
            }
        }

        /// <summary>
        /// Derived from the top item's position; 24 is used when no item is available.
        /// </summary>
        public int HeaderHeight
        {
            get
            {
                // A visible top row begins directly below the header, so its top edge in client
                // coordinates gives the header height.
                if (this.TopItem != null)
                {
                    return this.TopItem.Bounds.Top;
                }
                // Without a top item the first item is measured instead; an empty list, or a first
                // entry that is null, falls back to 24.
                if (this.Items.Count <= 0 || this.Items[0] == null)
                {
                    return DefaultHeaderHeight;
                }
                int result;
                try
                {
                    result = this.Items[0].Bounds.Top;
                }
                catch (ArgumentOutOfRangeException)
                {
                    result = DefaultHeaderHeight;
                }
                return result;
            }
        }

        /// <summary>
        /// Height of one row taken from the top or the first item; GetItemIndexAt, SetTooltips and
        /// OnMouseMove divide by it when turning a y position into a row index.
        /// </summary>
        public int ItemHeight
        {
            get
            {
                if (this.TopItem != null)
                {
                    return this.TopItem.Bounds.Height;
                }
                if (this.Items.Count <= 0 || this.Items[0] == null)
                {
                    return DefaultItemHeight;
                }
                int result;
                try
                {
                    result = this.Items[0].Bounds.Height;
                }
                catch (ArgumentOutOfRangeException)
                {
                    result = DefaultItemHeight;
                }
                return result;
            }
        }

        /// <summary>
        /// Lower bound for stored and default widths: SetDefaultColumns and SetListViewColumns
        /// raise smaller widths to it. With the default -2 a hidden width of 0 stays 0.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(-2)]
        public int MinColumnWidth
        {
            get
            {
                return this.minColumnWidth;
            }
            set
            {
                // Values below -2 are raised to -2, the auto-size-to-header marker.
                this.minColumnWidth = ((value < -2) ? -2 : value);
                try
                {
                    // Existing columns are widened at once to at least the new value; failures are
                    // logged instead of thrown.
                    foreach (ColumnHeader columnHeader in this.Columns)
                    {
                        columnHeader.Width = Math.Max(columnHeader.Width, value);
                    }
                }
                catch (Exception ex)
                {
                    VerweisManager.SendException(ex, null, null, null, null, null, MessageOutput.Log);
                }
            }
        }

        [DefaultValue(0)]
        public int SortColumn
        {
            get
            {
                return this.curr_sortColumn;
            }
            set
            {
                this.curr_sortColumn = value;
            }
        }

        [DefaultValue(0)]
        public int SortiereSpalte
        {
            get
            {
                return this.curr_sortColumn;
            }
            set
            {
                this.curr_sortColumn = value;
            }
        }

        /// <summary>
        /// Exposes the protected FontHeight so that callers outside the class hierarchy can read
        /// and set it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ZephirFontHeight
        {
            get
            {
                return this.FontHeight;
            }
            set
            {
                this.FontHeight = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int[] SpaltenGeschützt
        {
            // Grows the array to match the column count; new entries are 0.
            get
            {
                // The index is the physical column index; the array grows when columns are added
                // but is not shortened when columns are removed.
                if (this.spaltenGeschützt == null)
                {
                    this.spaltenGeschützt = new int[this.Columns.Count];
                    foreach (ColumnHeader columnHeader in this.Columns)
                    {
                        this.spaltenGeschützt[columnHeader.Index] = 0;
                    }
                }
                else if (this.spaltenGeschützt.Length < this.Columns.Count)
                {
                    int[] erweitert = new int[this.Columns.Count];
                    Array.Copy(this.spaltenGeschützt, erweitert, this.spaltenGeschützt.Length);
                    this.spaltenGeschützt = erweitert;
                }
                return this.spaltenGeschützt;
            }
            set
            {
                this.spaltenGeschützt = value;
            }
        }

        /// <summary>
        /// The title is also the DataTable name and the default file name in ExcelExport; null is
        /// rejected, so both always receive a string.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue("")]
        public string ListenDruckTitel
        {
            get
            {
                return this.listenDruckTitel;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(Sprachtools.Translate("ListenDruckTitel", new object[0]));
                }
                this.listenDruckTitel = value;
            }
        }

        /// <summary>
        /// Declared with new, so it applies only when called through a ZephirListView reference.
        /// Null or empty values are ignored, and a real change clears the cached listViewName so
        /// that ListViewName builds the settings key again.
        /// </summary>
        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (base.Name != value)
                    {
                        this.listViewName = null;
                    }
                    base.Name = value;
                }
            }
        }

        /// <summary>
        /// When set, ListViewName appends it in brackets to the form part of the key, e.g.
        /// "[Links]", so lists sharing a form and name keep separate settings.
        /// </summary>
        [DefaultValue(null)]
        public string ListViewNameSuffix { get; set; }

        /// <summary>
        /// Appends to contextMenu, after the search, print and export entries the constructor
        /// added.
        /// </summary>
        public void AddContextMenuEntry(MenuItem MI)
        {
            this.contextMenu.MenuItems.Add(MI);
        }

        /// <summary>
        /// Fills fixed slots: indexes[0..1] and conditions[0..4]. The search dialog reads
        /// conditions[2] and [4] to decide whether to restore its state.
        /// </summary>
        public void backupValues(int SInd, int PInd, bool ChangeDir, bool WortGef, bool ReIni, bool Bypas, bool FensterWasClo, string PTex, Color BckgColor)
        {
            this.recoverIndexes[0] = SInd;
            this.recoverIndexes[1] = PInd;
            this.recoverConditions[0] = ChangeDir;
            this.recoverConditions[1] = WortGef;
            this.recoverConditions[2] = ReIni;
            this.recoverConditions[3] = Bypas;
            this.recoverConditions[4] = FensterWasClo;
            this.pText = PTex;
            this.RecoverBackgroundColor = BckgColor;
        }

        /// <summary>
        /// The text array has one slot per column so that SetSubItem can address any column index;
        /// unlike InsertNewItem, selection, focus and scroll position stay unchanged.
        /// </summary>
        public ListViewItem CreateNewItem(object Tag)
        {
            ListViewItem listViewItem = new ListViewItem(new string[this.Columns.Count])
            {
                Tag = Tag
            };
            this.Items.Add(listViewItem);
            return listViewItem;
        }

        /// <summary>
        /// After removing, selects the item that moved into the freed index, or the new last item
        /// if the removed one was last.
        /// </summary>
        public virtual void DeleteItem(ListViewItem LVI)
        {
            // The index is read before Remove, because a removed item reports -1; an item that was
            // not in the list also has -1, and then nothing gets selected.
            int index = LVI.Index;
            this.Items.Remove(LVI);
            if (index == -1)
            {
                return;
            }
            // Example with five items: removing index 2 selects the item that moved up to index 2;
            // removing index 4 leaves four items, so index 3, the new last one, is selected.
            if (index < this.Items.Count)
            {
                this.Items[index].Selected = true;
                this.Items[index].EnsureVisible();
                return;
            }
            if (this.Items.Count == 0)
            {
                return;
            }
            this.Items[index - 1].Selected = true;
            this.Items[index - 1].EnsureVisible();
        }

        /// <summary>
        /// When no item has the tag, a virtual list with DeleteItemNachIndex removes the first row
        /// beyond its internal list instead.
        /// </summary>
        public virtual bool DeleteItem(object Tag)
        {
            ListViewItem listViewItem = this.FindByTag(Tag);
            if (listViewItem == null)
            {
                ZephirVirtualListView zephirVirtualListView = this as ZephirVirtualListView;
                if (this.DeleteItemNachIndex && zephirVirtualListView != null && zephirVirtualListView.Items.Count > zephirVirtualListView.Items.InternalListCount)
                {
                    this.DeleteItemIndex(zephirVirtualListView.Items.InternalListCount);
                    return true;
                }
                return false;
            }
            else
            {
                this.DeleteItem(listViewItem);
                return true;
            }
        }

        /// <summary>
        /// Same removal as DeleteItem(ListViewItem), but the neighbour only receives focus, not
        /// selection, and only when Selektion is true; it is also not scrolled into view.
        /// </summary>
        public virtual void DeleteItem(ListViewItem LVI, bool Selektion)
        {
            int index = LVI.Index;
            this.Items.Remove(LVI);
            if (index == -1 || !Selektion)
            {
                return;
            }
            if (index < this.Items.Count)
            {
                this.Items[index].Focused = true;
                return;
            }
            if (this.Items.Count == 0)
            {
                return;
            }
            this.Items[index - 1].Focused = true;
        }

        /// <summary>
        /// Tag-based variant of DeleteItem(ListViewItem, bool) with the same index-based fallback
        /// for virtual lists as DeleteItem(object).
        /// </summary>
        public virtual bool DeleteItem(object Tag, bool Selektion)
        {
            ListViewItem listViewItem = this.FindByTag(Tag);
            if (listViewItem == null)
            {
                if (this.DeleteItemNachIndex && this is ZephirVirtualListView && (this as ZephirVirtualListView).Items.Count > (this as ZephirVirtualListView).Items.InternalListCount)
                {
                    this.DeleteItemIndex((this as ZephirVirtualListView).Items.InternalListCount);
                    return true;
                }
                return false;
            }
            else
            {
                this.DeleteItem(listViewItem, Selektion);
                return true;
            }
        }

        /// <summary>
        /// Removes through the item's own Remove and then focuses the item now at that index, or
        /// the new last item when the removed one was last.
        /// </summary>
        public virtual void DeleteItemIndex(int LVIindex)
        {
            int index = LVIindex;
            this.Items[index].Remove();
            if (index == -1)
            {
                return;
            }
            if (index < this.Items.Count)
            {
                this.Items[index].Focused = true;
                return;
            }
            if (this.Items.Count == 0)
            {
                return;
            }
            this.Items[index - 1].Focused = true;
        }

        /// <summary>
        /// Detaches the handler InitAdvSucheHandler attached; removing a handler that is not
        /// attached has no effect, so repeated calls change nothing further.
        /// </summary>
        public void DisableContextMenuStripAdvSuche()
        {
            this.OnAdvancedSucheValueChanged -= this.On_PrepareAdvancedSuche;
        }

        /// <summary>
        /// Clears the displayed items only; entries gathered with AddOptimiert remain, unlike with
        /// Items.ClearALL.
        /// </summary>
        public virtual void Empty()
        {
            this.Items.Clear();
        }

        /// <summary>
        /// With rows present but none selected, the focused row or else the first row gets focus,
        /// not selection; in every case the list then takes keyboard focus and becomes its form's
        /// active control.
        /// </summary>
        public virtual void EnsureSelected()
        {
            if (this.Items.Count != 0 && this.SelectedItems.Count == 0)
            {
                if (this.FocusedItem != null)
                {
                    this.FocusedItem.Focused = true;
                }
                else
                {
                    this.Items[0].Focused = true;
                }
            }
            base.Focus();
            if (base.FindForm() != null)
            {
                base.FindForm().ActiveControl = this;
            }
        }

        /// <summary>
        /// Negative indices, such as the -1 of a removed item, are ignored instead of being passed
        /// to the base.
        /// </summary>
        public virtual void EnsureVisible(int Index)
        {
            if (Index > -1)
            {
                base.EnsureVisible(Index);
            }
        }

        /// <summary>
        /// Builds a typed DataSet in visible column order, writes it as XML and, for .xlsx/.xls,
        /// lets Excel convert it. Columns narrower than the sort-arrow width are treated as hidden
        /// and left out.
        /// </summary>
        public virtual void ExcelExport()
        {
            bool fehler = false;
            // Runs first so that handlers can still set Types, column widths or Excelmapping for
            // this export.
            this.OnPrepareExcelExport_Helper();
            int minBreite = SortIconWidth;
            DataSet dataSet = new DataSet("ExcelExport");
            DataTable dataTable = new DataTable(this.ListenDruckTitel);
            dataSet.Tables.Add(dataTable);
            // Display position i holds physical column columnOrder[i], so exported columns follow
            // what the user sees, e.g. order {2, 0, 1} exports column 2 first.
            int[] columnOrder = this.GetColumnOrder();
            Dictionary<int, string> spaltenNamen = new Dictionary<int, string>();
            for (int i = 0; i < this.Columns.Count; i++)
            {
                int spalte = columnOrder[i];
                ColumnHeader columnHeader = this.Columns[spalte];
                // Columns narrower than 15 pixels, including hidden ones with width 0, get no
                // DataColumn and no entry in spaltenNamen, so the row loop skips them too.
                if (columnHeader.Width >= minBreite)
                {
                    // The arrow prefix is removed so the sort state never reaches the exported
                    // header.
                    string text = columnHeader.Text.Replace(C1, "").Replace(C2, "");
                    int zähler = 0;
                    string eindeutigerName;
                    // Duplicate header texts get "_1", "_2" and so on, because DataTable column
                    // names must be unique.
                    for (eindeutigerName = text; dataTable.Columns.Contains(eindeutigerName); eindeutigerName = text + "_" + ++zähler)
                    {
                    }
                    text = eindeutigerName;
                    // Maps the physical index to the unique DataTable column name; the row loop
                    // looks up each column's DataColumn through it.
                    spaltenNamen.Add(spalte, text);
                    ZephirColumnTypes columnType;
                    DataColumn dataColumn;
                    // Without Types every column is exported as text and tagged STRING.
                    if (this.Types != null)
                    {
                        columnType = this.Types[this.Columns[spalte]];
                        switch (columnType)
                        {
                            case ZephirColumnTypes.DATE:
                            case ZephirColumnTypes.DATETIME:
                                dataColumn = dataTable.Columns.Add(text, typeof(DateTime));
                                break;
                            case ZephirColumnTypes.TIME:
                                dataColumn = dataTable.Columns.Add(text, typeof(TimeSpan));
                                break;
                            case ZephirColumnTypes.DECIMAL:
                            {
                                // A Decimal column is exported as a number only when its first
                                // real value has no "=" and no "new" marker; otherwise it is
                                // exported as text.
                                bool alsZahl = true;
                                if (this.Items != null && this.Items.Count > 0)
                                {
                                    string ersterWert = "";
                                    // A leading "new" row is skipped when sampling the type.
                                    if (this.Items[0].SubItems[0].Text.IndexOf(Sprachtools.Translate("Neu", new object[0])) != -1 && this.Items.Count > 1)
                                    {
                                        ersterWert = this.Items[1].SubItems[spalte].Text;
                                    }
                                    else
                                    {
                                        ersterWert = this.Items[0].SubItems[spalte].Text;
                                    }
                                    alsZahl = (ersterWert.IndexOf("=") == -1 && ersterWert.IndexOf(Sprachtools.Translate("Neu", new object[0])) == -1);
                                }
                                if (alsZahl)
                                {
                                    dataColumn = dataTable.Columns.Add(text, typeof(decimal));
                                }
                                else
                                {
                                    dataColumn = dataTable.Columns.Add(text, typeof(string));
                                }
                                break;
                            }
                            case ZephirColumnTypes.INT:
                                dataColumn = dataTable.Columns.Add(text, typeof(int));
                                break;
                            case ZephirColumnTypes.BOOLEAN:
                                dataColumn = dataTable.Columns.Add(text, typeof(bool));
                                break;
                            default:
                                dataColumn = dataTable.Columns.Add(text, typeof(string));
                                break;
                        }
                    }
                    else
                    {
                        dataColumn = dataTable.Columns.Add(text, typeof(string));
                        columnType = ZephirColumnTypes.STRING;
                    }
                    // Stores the column type on the DataColumn so that code reading the DataSet
                    // can tell apart types that share a .NET type, such as DATE and DATETIME.
                    dataColumn.ExtendedProperties.Add("SubTyp", columnType);
                }
            }
            // ListViewItemCollection2 is read through its own indexer, and errors while reading it
            // are not shown to the user.
            bool istCollection2 = (object)this.Items is ListViewItemCollection2;
            ListViewItemsBase listItems = this.Items;
            try
            {
                for (int index = 0; index < listItems.Count; index++)
                {
                    ListViewItem listViewItem = istCollection2 ? ((object)listItems as ListViewItemCollection2)[index] : listItems[index];
                    // Null entries, such as virtual items whose ListViewItem has not been built,
                    // are skipped.
                    if (listViewItem == null)
                    {
                        continue;
                    }
                    ZephirEditableListView zephirEditableListView = this as ZephirEditableListView;
                    // Rows with fewer subitems than exported columns are skipped, as is the
                    // editable list's entry row.
                    if ((zephirEditableListView == null || listViewItem != zephirEditableListView.NeuItem) && dataTable.Columns.Count <= listViewItem.SubItems.Count)
                    {
                        DataRow dataRow = dataTable.NewRow();
                        // Only one string cell of a text-position row receives TextToExcel: the
                        // first exported string column in display order; further string columns of
                        // that row take their cell text as usual.
                        bool textGesetzt = false;
                        for (int j = 0; j < this.Columns.Count; j++)
                        {
                            int spalte = columnOrder[j];
                            string text;
                            if (spaltenNamen.TryGetValue(spalte, out text))
                            {
                                DataColumn dataColumn = dataTable.Columns[text];
                                if (dataColumn != null)
                                {
                                    // The tag's ToString result is compared with a fully qualified
                                    // type name; for types that do not override ToString this is
                                    // their full type name.
                                    if (!textGesetzt && listViewItem.Tag != null && listViewItem.Tag.ToString() == "WaWi.Belege.Base.BestellungTextPosition" && dataColumn.DataType == typeof(string))
                                    {
                                        string textToExcel = ((IText)listViewItem.Tag).TextToExcel;
                                        dataRow[dataColumn] = textToExcel;
                                        textGesetzt = true;
                                    }
                                    else
                                    {
                                        string wert;
                                        if (this.Types != null && (this.Types[this.Columns[spalte]] == ZephirColumnTypes.DATE || this.Types[this.Columns[spalte]] == ZephirColumnTypes.DATETIME))
                                        {
                                            // Placeholder minimum dates in the listed formats
                                            // export as empty cells.
                                            wert = ((listViewItem.SubItems[spalte].Text.Replace(C1, "").Replace(C2, "") == "ddMMyyyy" || listViewItem.SubItems[spalte].Text.Replace(C1, "").Replace(C2, "") == "01.01.0001" || listViewItem.SubItems[spalte].Text.Replace(C1, "").Replace(C2, "") == "0001/01/01" || listViewItem.SubItems[spalte].Text.Replace(C1, "").Replace(C2, "") == "0001-01-01" || listViewItem.SubItems[spalte].Text.Replace(C1, "").Replace(C2, "") == "01.01.0001 00:00:00" || listViewItem.SubItems[spalte].Text.Replace(C1, "").Replace(C2, "") == "01.01.0001 00:00: 00" || listViewItem.SubItems[spalte].Text.Replace(C1, "").Replace(C2, "") == "0001/01/01 00:00:00" || listViewItem.SubItems[spalte].Text.Replace(C1, "").Replace(C2, "") == "0001-01-01 00:00:00") ? "" : listViewItem.SubItems[spalte].Text.Replace(C1, "").Replace(C2, ""));
                                            if (wert == "-")
                                            {
                                                wert = "";
                                            }
                                        }
                                        else
                                        {
                                            wert = listViewItem.SubItems[spalte].Text;
                                        }
                                        // An empty cell, or a placeholder date that was emptied
                                        // above, is written as DBNull, whatever the column type.
                                        if (wert == "")
                                        {
                                            dataRow[dataColumn] = DBNull.Value;
                                        }
                                        else if (dataColumn.DataType == typeof(bool))
                                        {
                                            // Any text other than "0" counts as true, e.g. "1" or
                                            // "Ja".
                                            dataRow[dataColumn] = (listViewItem.SubItems[spalte].Text != "0");
                                        }
                                        else if (dataColumn.DataType == typeof(TimeSpan))
                                        {
                                            try
                                            {
                                                string[] teile = wert.Split(new char[]
                                                {
                                                    ' '
                                                });
                                                // A date-time text such as "01.02.2024 13:45" keeps
                                                // only the time part "13:45".
                                                dataRow[dataColumn] = ((teile.Length == 1) ? teile[0] : teile[1]);
                                            }
                                            catch
                                            {
                                                // If splitting or storing the time part fails, the
                                                // cell is left empty instead of ending the export.
                                                dataRow[dataColumn] = DBNull.Value;
                                            }
                                        }
                                        else if (dataColumn.DataType == typeof(decimal))
                                        {
                                            // Three dots, or the ellipsis character, stand for a
                                            // value that is not shown and are exported as 0.
                                            if (wert == "..." || wert == "…")
                                            {
                                                dataRow[dataColumn] = 0;
                                            }
                                            else
                                            {
                                                wert = wert.Replace("%", "");
                                                // Removes percent signs, the thousands dots and the
                                                // currency symbol before conversion, e.g. "1.234,50
                                                // EUR" becomes "1234,50".
                                                wert = wert.Replace(".", "");
                                                wert = ((Mandant.Current.Währung.WKZ == "") ? wert.Replace(Mandant.Current.Währung.Kurzbez, "") : wert.Replace(Mandant.Current.Währung.WKZ, ""));
                                                // Convert.ToDecimal parses with the current culture,
                                                // so the remaining comma is read as the decimal
                                                // separator only in a culture that uses one.
                                                dataRow[dataColumn] = Convert.ToDecimal(wert);
                                            }
                                        }
                                        else if (dataColumn.DataType == typeof(DateTime))
                                        {
                                            DateTime datum = DateTime.MinValue;
                                            if (!string.IsNullOrEmpty(wert))
                                            {
                                                // DateTime.Parse throws on text it cannot read; that
                                                // exception reaches the outer catch, which ends the
                                                // export for all rows.
                                                datum = DateTime.Parse(wert);
                                            }
                                            dataRow[dataColumn] = datum;
                                        }
                                        else if (this.Excelmapping.Count > 0 && this.Excelmapping.ContainsKey(spalte))
                                        {
                                            bool gefunden = false;
                                            foreach (Wertpaar wertpaar in this.Excelmapping[spalte])
                                            {
                                                // Raw numeric cell texts are replaced by the mapped
                                                // readable text. Unmapped values stay as they are.
                                                if (wertpaar.Zahl.ToString() == wert)
                                                {
                                                    dataRow[dataColumn] = wertpaar.Wert;
                                                    gefunden = true;
                                                    break;
                                                }
                                            }
                                            if (!gefunden)
                                            {
                                                dataRow[dataColumn] = wert;
                                            }
                                        }
                                        else
                                        {
                                            dataRow[dataColumn] = wert;
                                        }
                                        TreeListViewItem treeListViewItem = listViewItem as TreeListViewItem;
                                        // Tree items are indented with one dash per level in the
                                        // first exported cell.
                                        if (treeListViewItem != null && j == 0)
                                        {
                                            // For tree items the cell at display position 0 gets
                                            // one dash per level before its value, e.g. level 2
                                            // and "Lager" give "--| Lager".
                                            dataRow[0] = new string('-', treeListViewItem.Level) + "| " + dataRow[dataColumn]?.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        dataTable.Rows.Add(dataRow);
                    }
                }
            }
            catch (Exception ex)
            {
                // For ListViewItemCollection2 the error is not shown; in both cases fehler skips
                // the save dialog.
                if (!istCollection2)
                {
                    VerweisManager.SendException(ex, Sprachtools.Translate("Fehler beim Exportieren der Listendaten nach Microsoft® Office Excel®.\r\n\r\nUrsache: {0}\r\n({1})", new object[]
                    {
                        ex.GetType().ToString(),
                        ex.Message
                    }), null, null, null, null, MessageOutput.Graphical);
                }
                fehler = true;
            }
            if (!fehler)
            {
                bool schützen = false;
                using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                {
                    // FilterIndex is 1-based: 1 is .xlsx, 2 is .xls and 3 is plain XML.
                    saveFileDialog.Filter = "Microsoft® Excel® (*.xlsx)|*.xlsx|Microsoft® Excel® (*.xls)|*.xls|Microsoft® Excel® XML (*.xml)|*.xml";
                    saveFileDialog.DefaultExt = "xlsx";
                    saveFileDialog.FileName = this.ListenDruckTitel;
                    if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        ExcelConnection excelConnection = null;
                        try
                        {
                            string dateiName = saveFileDialog.FileName;
                            // The XML file is always written; for the XML filter it is the result,
                            // otherwise it is a temporary file that is deleted after conversion.
                            string xmlDatei = dateiName + (dateiName.EndsWith(".xml") ? "" : ".xml");
                            ExcelExportXml.DatenexportExcelXML(dataSet, xmlDatei, schützen);
                            // For the XML filter the written file is the result, and the method
                            // ends without a success message.
                            if (saveFileDialog.FilterIndex != 3)
                            {
                                // The workbook is opened from the XML and saved again in the
                                // chosen format; the second argument of SaveWorkBook repeats the
                                // filter index.
                                excelConnection = new ExcelConnection(xmlDatei, false);
                                if (schützen)
                                {
                                    excelConnection.SheetsSchützen();
                                    excelConnection.SheetsObersteZeileEinfrieren();
                                }
                                if (saveFileDialog.FilterIndex == 1)
                                {
                                    excelConnection.SaveWorkBook(dateiName, 1);
                                }
                                else if (saveFileDialog.FilterIndex == 2)
                                {
                                    excelConnection.SaveWorkBook(dateiName, 2);
                                }
                                // The connection is closed and the variable cleared before the XML
                                // is deleted, so the finally block does not close it a second
                                // time.
                                excelConnection.Close();
                                excelConnection = null;
                                File.Delete(xmlDatei);
                                VerweisManager.SendMessage(Sprachtools.Translate("Die Liste wurde erfolgreich nach Excel exportiert.", new object[0]), Sprachtools.S_Hinweis, null, null, null, MessageOutput.Graphical);
                            }
                        }
                        catch (COMException ex2)
                        {
                            VerweisManager.SendException(ex2, Sprachtools.Translate("Es konnte keine Verbindung mit Microsoft® Office Excel® hergestellt werden.\r\rUrsache: COM-Exception\r({0})", new object[]
                            {
                                ex2.Message
                            }), null, null, null, null, MessageOutput.Graphical);
                        }
                        catch (Exception ex3)
                        {
                            VerweisManager.SendException(ex3, ex3.Message, null, null, null, null, MessageOutput.Graphical);
                        }
                        finally
                        {
                            // Closes a connection left open by a failure between opening and
                            // saving.
                            if (excelConnection != null)
                            {
                                excelConnection.Close();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects column headers from fields of this list's own type, keyed by field name. Only
        /// headers that are actually in Columns count.
        /// </summary>
        protected ZDictionary<string, ColumnHeader> ExtractColumnNames()
        {
            ZDictionary<string, ColumnHeader> zdictionary = new ZDictionary<string, ColumnHeader>();
            try
            {
                // GetFields on the runtime type returns that type's own private fields but not
                // private fields declared in base classes; the second pass below looks at
                // BaseType's fields.
                foreach (FieldInfo fieldInfo in base.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (fieldInfo.FieldType.Equals(ZephirListView.typColumnHeader))
                    {
                        ColumnHeader columnHeader = (ColumnHeader)fieldInfo.GetValue(this);
                        // Only headers currently in Columns count, so fields holding removed
                        // headers are ignored.
                        if (this.Columns.IndexOf(columnHeader) > -1)
                        {
                            zdictionary.Add(fieldInfo.Name, columnHeader);
                        }
                    }
                    else if (fieldInfo.FieldType.Equals(ZephirListView.typListColumnHeader))
                    {
                        // For a List<ColumnHeader> field the key is each header's Name, not the
                        // field name, and the scan stops after the first such list field.
                        foreach (ColumnHeader columnHeader2 in (List<ColumnHeader>)fieldInfo.GetValue(this))
                        {
                            if (this.Columns.IndexOf(columnHeader2) > -1)
                            {
                                zdictionary.Add(columnHeader2.Name, columnHeader2);
                            }
                        }
                        break;
                    }
                }
                // A partial match means the subclass declares only some of the headers, so the
                // search is repeated on the base type's fields.
                if (zdictionary.Count > 0 && zdictionary.Count < this.Columns.Count)
                {
                    zdictionary.Clear();
                    // BaseType is only one level up; fields declared further up the chain are not
                    // searched.
                    foreach (FieldInfo fieldInfo2 in base.GetType().BaseType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (fieldInfo2.FieldType.Equals(ZephirListView.typColumnHeader))
                        {
                            ColumnHeader columnHeader3 = (ColumnHeader)fieldInfo2.GetValue(this);
                            if (this.Columns.IndexOf(columnHeader3) > -1)
                            {
                                zdictionary.Add(fieldInfo2.Name, columnHeader3);
                            }
                        }
                        else if (fieldInfo2.FieldType.Equals(ZephirListView.typListColumnHeader))
                        {
                            foreach (ColumnHeader columnHeader4 in (List<ColumnHeader>)fieldInfo2.GetValue(this))
                            {
                                if (this.Columns.IndexOf(columnHeader4) > -1)
                                {
                                    zdictionary.Add(columnHeader4.Name, columnHeader4);
                                }
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "ZephirListView.ExtractColumnNames");
            }
            return zdictionary;
        }

        /// <summary>
        /// Finds column headers declared as fields on a parent control that holds this list in a
        /// field of the same name. The search walks up the parent chain and stops at the first
        /// parent that yields columns.
        /// </summary>
        private ZDictionary<string, ColumnHeader> ExtractColumnNamesEx()
        {
            string name = this.Name;
            bool umbenannt = false;
            // Both receipt lists are looked up under one shared field name on the parent, so the
            // name is changed for the search and put back afterwards.
            if (this.Name == "lvBelegeVK" || this.Name == "lvBelegeEK")
            {
                name = this.Name;
                this.Name = "lvBelege";
                umbenannt = true;
            }
            ZDictionary<string, ColumnHeader> zdictionary = new ZDictionary<string, ColumnHeader>();
            try
            {
                Type typeFromHandle = typeof(ColumnHeader);
                Control parent = this.Parent;
                do
                {
                    // The parent must have a field named like this list that holds this very
                    // instance; otherwise the next parent up is tried.
                    FieldInfo field = parent.GetType().GetField(this.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (field != null && field.GetValue(parent).Equals(this))
                    {
                        // Every ColumnHeader field of that parent is taken, keyed by field name,
                        // if its header belongs to this list.
                        foreach (FieldInfo fieldInfo in parent.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            if (fieldInfo.FieldType.Equals(typeFromHandle))
                            {
                                ColumnHeader columnHeader = (ColumnHeader)fieldInfo.GetValue(parent);
                                if (this.Columns.IndexOf(columnHeader) > -1)
                                {
                                    zdictionary.Add(fieldInfo.Name, columnHeader);
                                }
                            }
                        }
                    }
                    if (zdictionary.Count > 0)
                    {
                        break;
                    }
                    parent = parent.Parent;
                }
                while (parent != null);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "ZephirListView.ExtractColumnNames2");
            }
            // The original name is restored even after an exception, because the catch above only
            // traces it.
            if (umbenannt)
            {
                this.Name = name;
                umbenannt = false;
            }
            return zdictionary;
        }

        /// <summary>
        /// Linear search with the item tag's Equals; a null Tag matches the first item whose Tag is
        /// also null.
        /// </summary>
        public virtual ListViewItem FindByTag(object Tag)
        {
            foreach (object obj in this.Items)
            {
                ListViewItem listViewItem = (ListViewItem)obj;
                if ((Tag == null && listViewItem.Tag == null) || (listViewItem.Tag != null && listViewItem.Tag.Equals(Tag)))
                {
                    return listViewItem;
                }
            }
            return null;
        }

        /// <summary>
        /// The point is in client coordinates; the native hit test fills the structure, and its
        /// iSubItem field is returned as the column index.
        /// </summary>
        public int GetColumnHeaderIndexAt(Point PointOfClient)
        {
            APIs.APIsStructs.LVHITTESTINFO lvhittestinfo = default(APIs.APIsStructs.LVHITTESTINFO);
            lvhittestinfo.pt = new APIs.APIsStructs.POINTAPI(PointOfClient);
            APIsUser32.SendMessage(base.Handle, 4153, 0, ref lvhittestinfo);
            int iSubItem = lvhittestinfo.iSubItem;
            return iSubItem;
        }

        /// <summary>
        /// Counts rows from the scroll position; assumes all rows share the height of the first or
        /// top item.
        /// </summary>
        public int GetItemIndexAt(Point P)
        {
            // Example: scroll position 10, header 24, row height 19 and y = 100 give 10 + (100 -
            // 24) / 19 = 10 + 4 = 14.
            return this.ScrollBarOffsetY() + (P.Y - this.HeaderHeight) / this.ItemHeight;
        }

        /// <summary>
        /// Asks the native control for the display order: element i is the physical column shown at
        /// position i.
        /// </summary>
        public int[] GetColumnOrder()
        {
            int[] array = new int[this.Columns.Count];
            // The native call writes directly into the array passed as lParam; e.g. {2, 0, 1}
            // means column 2 is shown first.
            SendMessage(base.Handle, LVM_GETCOLUMNORDERARRAY, this.Columns.Count, array);
            return array;
        }

        /// <summary>
        /// Keys come from ExtractColumnNamesOrText; true returns each name's DisplayIndex, false
        /// its physical Index. SaveListViewColumns calls it once each way.
        /// </summary>
        public Dictionary<string, int> GetColumnIndexByName(bool virtualindex)
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            ZDictionary<string, ColumnHeader> zdictionary = this.ExtractColumnNamesOrText();
            int position = 0;
            string key = "";
            foreach (ColumnHeader columnHeader in this.Columns)
            {
                foreach (string text in zdictionary.Keys)
                {
                    if (zdictionary[text].Index == columnHeader.Index)
                    {
                        key = text;
                    }
                }
                if (virtualindex)
                {
                    dictionary.Add(key, this.Columns[position].DisplayIndex);
                }
                else
                {
                    dictionary.Add(key, this.Columns[position].Index);
                }
                position++;
            }
            return dictionary;
        }

        /// <summary>
        /// Hidden columns (width 0) keep their last known width, so that showing them again
        /// restores the old size.
        /// </summary>
        public int[] GetColumnWidths()
        {
            // The array is recreated when the column count changed, which drops all remembered
            // widths.
            if (this.columnWidths.Length != this.Columns.Count)
            {
                this.columnWidths = new int[this.Columns.Count];
            }
            // Example: current widths 80, 0, 60 with a remembered 45 for column 1 return 80, 45,
            // 60.
            for (int i = 0; i < this.Columns.Count; i++)
            {
                if (this.Columns[i].Width != 0)
                {
                    this.columnWidths[i] = this.Columns[i].Width;
                }
            }
            return this.columnWidths;
        }

        /// <summary>
        /// Visibility is derived purely from width: a width of 0 means hidden.
        /// </summary>
        public bool[] GetColumnVisibilities()
        {
            bool[] array = new bool[this.Columns.Count];
            for (int i = 0; i < this.Columns.Count; i++)
            {
                array[i] = (this.Columns[i].Width != 0);
            }
            return array;
        }

        public string[] GetColumnName()
        {
            // Slot i holds the key of physical column i; a column without a key stays null.
            string[] array = new string[this.Columns.Count];
            ZDictionary<string, ColumnHeader> zdictionary = this.ExtractColumnNamesOrText();
            foreach (string key in zdictionary.Keys)
            {
                array[zdictionary[key].Index] = key;
            }
            return array;
        }

        /// <summary>
        /// Column keys are taken from field names first, then from parent fields, and only as a
        /// last resort from the header text with any sort arrow removed.
        /// </summary>
        private ZDictionary<string, ColumnHeader> ExtractColumnNamesOrText()
        {
            ZDictionary<string, ColumnHeader> zdictionary = this.ExtractColumnNames();
            if (zdictionary.Count == 0)
            {
                zdictionary = this.ExtractColumnNamesEx();
            }
            if (zdictionary.Count == 0)
            {
                foreach (ColumnHeader columnHeader in this.Columns)
                {
                    if (columnHeader.Text.StartsWith(C1) || columnHeader.Text.StartsWith(C2))
                    {
                        zdictionary.Add(columnHeader.Text.Substring(2), columnHeader);
                    }
                    else
                    {
                        zdictionary.Add(columnHeader.Text, columnHeader);
                    }
                }
            }
            return zdictionary;
        }

        public void HideColumns(params ColumnHeader[] CD)
        {
            foreach (ColumnHeader columnHeader in CD)
            {
                this.HideColumn(columnHeader, false);
            }
        }

        public void HideColumn(ColumnHeader CD)
        {
            this.HideColumn(CD, false);
        }

        /// <summary>
        /// Unless Silent, saved settings are loaded first; otherwise a later load would show the
        /// hidden column again.
        /// </summary>
        public void HideColumn(ColumnHeader CD, bool Silent)
        {
            if (!Silent && !this.userSettingsLoaded)
            {
                this.SetListViewColumns();
            }
            int index = CD.Index;
            // Hiding is only a width of 0; GetColumnWidths keeps the last nonzero width for
            // ShowColumn. Hiding does not itself set bColumnWasChanged.
            this.Columns[index].Width = 0;
            // This only changes a fresh array; the visibility is really kept by the width of 0.
            this.GetColumnVisibilities()[index] = false;
            // Hook for subclasses after the visible columns changed; this class does nothing in
            // it.
            this.OnColumnOrderChanged();
        }

        /// <summary>
        /// Sums widths in physical order and returns the first column whose cumulative right edge
        /// reaches x; e.g. widths 100 and 50 put x = 120 in column 1, and x beyond all columns
        /// yields Columns.Count.
        /// </summary>
        private int Hittest(Point P)
        {
            int index = 0;
            int rechterRand = 0;
            foreach (ColumnHeader columnHeader in this.Columns)
            {
                rechterRand += columnHeader.Width;
                if (P.X <= rechterRand)
                {
                    break;
                }
                index++;
            }
            return index;
        }

        private void Init()
        {
            // Details view is needed for columns and a header to exist.
            this.View = View.Details;
            // The header is the list view's child window with ID 0.
            this.HeaderHandle = ZephirListView.GetDlgItem(base.Handle, 0);
            this.columnHeaderContextMenu = new ContextMenu();
            this.sortAsc = new MenuItem(Sprachtools.Translate("Aufsteigend sortieren", new object[0]), new EventHandler(this.Sort_Ascending));
            this.sortDesc = new MenuItem(Sprachtools.Translate("Absteigend sortieren", new object[0]), new EventHandler(this.Sort_Descending));
            this.sortRemove = new MenuItem(Sprachtools.Translate("Sortierung abschalten", new object[0]), new EventHandler(this.Sort_Remove));
            this.spaltAnpassen = new MenuItem(Sprachtools.Translate("Spalten anpassen..", new object[0]), new EventHandler(this.Spalten_Anpassen));
            this.spaltAutoApassen = new MenuItem(Sprachtools.Translate("Spalten automatisch anpassen", new object[0]), new EventHandler(this.Spalten_AutoAnpassen));
            this.separatorSortFit = new MenuItem("-");
            this.columnHeaderContextMenu.MenuItems.Add(this.sortAsc);
            this.columnHeaderContextMenu.MenuItems.Add(this.sortDesc);
            this.columnHeaderContextMenu.MenuItems.Add(this.sortRemove);
            this.columnHeaderContextMenu.MenuItems.Add(this.separatorSortFit);
            // The column editor entry is offered only with a logged-in user.
            if (User.Current != null)
            {
                this.columnHeaderContextMenu.MenuItems.Add(this.spaltAnpassen);
            }
            this.columnHeaderContextMenu.MenuItems.Add(this.spaltAutoApassen);
            // User and connection are captured once here; SetListViewColumns later takes the
            // connection from User.Current only if none was captured.
            this.user = User.Current;
            if (this.user != null)
            {
                this.dbConn = this.user.Datenbankverbindung;
            }
        }

        public void InitAdvSucheHandler()
        {
            this.OnAdvancedSucheValueChanged += this.On_PrepareAdvancedSuche;
        }

        /// <summary>
        /// Rebuilds the export entry and appends it at the end of ContextMenu, after any entries
        /// added since construction.
        /// </summary>
        public void InitMenuItemExcelExport()
        {
            if (this.miExcelExport == null)
            {
                return;
            }
            if (this.ContextMenu.MenuItems.Contains(this.miExcelExport))
            {
                this.ContextMenu.MenuItems.Remove(this.miExcelExport);
            }
            this.miExcelExport = new MenuItem(Sprachtools.Translate("Export nach Microsoft® Excel®", new object[0]), new EventHandler(this.OnExcel));
            this.ContextMenu.MenuItems.Add(this.miExcelExport);
        }

        public virtual ListViewItem InsertNewItem(object Tag)
        {
            // Clears selection and focus first so that the new row ends up as the only selected
            // and focused one.
            this.UnselectAll();
            ListViewItem listViewItem = new ListViewItem(new string[this.Columns.Count])
            {
                Tag = Tag
            };
            this.Items.Add(listViewItem);
            listViewItem.Selected = true;
            listViewItem.Focused = true;
            this.EnsureVisible(listViewItem.Index);
            return listViewItem;
        }

        public virtual void ListenDruck()
        {
            // The print module is called by reflection with this list as its only argument, so
            // printing depends on that static method's name and signature.
            ObjectSupport.InvokeStaticMethod(Dlls.Forms_Basis_Formulare, "FormularModul.ListViewDruck", "ListViewDrucken", new object[]
            {
                this
            });
        }

        /// <summary>
        /// Builds the key under which this list's layout and sort order are stored: form type (or
        /// constructor and parent path) plus "." and the control name, or "$" and the type name
        /// when the control has no name. The result is cached until Name changes.
        /// </summary>
        public string ListViewName(ListView LV)
        {
            // A cached name shorter than 4 characters is treated as unusable and rebuilt.
            if (this.listViewName == null || this.listViewName.Length < 4)
            {
                string name;
                // Unnamed lists use "$" and their full type name, so all unnamed lists of one type
                // on the same form share one key.
                if (string.IsNullOrEmpty(LV.Name))
                {
                    Type type = LV.GetType();
                    name = "$" + ((type != null) ? type.FullName : null);
                }
                else
                {
                    name = "." + LV.Name;
                }
                string formName = "";
                try
                {
                    // With a form, its full type name is the form part, e.g. form type
                    // "Ns.KundenForm" and list "lvListe" give "Ns.KundenForm.lvListe".
                    Form form = LV.FindForm();
                    if (form != null)
                    {
                        formName = form.GetType().FullName;
                    }
                    else
                    {
                        // Without a form, as when the list is not yet placed, the call stack is
                        // searched for a constructor of a type that derives from ZeBaFo or
                        // SyWiFoFo.
                        string konstruktorPfad = "";
                        string parentPfad = "";
                        StackTrace stackTrace = new StackTrace();
                        bool gefunden = false;
                        foreach (StackFrame stackFrame in stackTrace.GetFrames())
                        {
                            konstruktorPfad = "";
                            MethodBase method = stackFrame.GetMethod();
                            // For each constructor its declaring type's base chain is climbed and
                            // type names below the form base are collected, e.g. a constructor of
                            // C where C : B and B : ZeBaFo yields "Ns.C:C:".
                            if (method.IsConstructor)
                            {
                                for (Type type = method.DeclaringType; type != null; type = type.BaseType)
                                {
                                    if (type.Equals(ZephirListView.ZeBaFo) || type.Equals(ZephirListView.SyWiFoFo))
                                    {
                                        gefunden = true;
                                        break;
                                    }
                                    Type baseType = type.BaseType;
                                    if (baseType != null && (baseType.Equals(ZephirListView.ZeBaFo) || baseType.Equals(ZephirListView.SyWiFoFo)))
                                    {
                                        konstruktorPfad = method.ReflectedType.FullName + ":" + konstruktorPfad;
                                        gefunden = true;
                                        break;
                                    }
                                    konstruktorPfad = type.Name + ":" + konstruktorPfad;
                                }
                            }
                            if (gefunden)
                            {
                                parentPfad = "";
                                // Parent names are collected outermost first, e.g. a list inside
                                // "pnl" inside "frm" gives "frm:pnl" after the final colon is
                                // trimmed.
                                for (Control parent = LV.Parent; parent != null; parent = parent.Parent)
                                {
                                    parentPfad = parent.Name + ":" + parentPfad;
                                }
                                formName = konstruktorPfad + parentPfad.TrimEnd(new char[]
                                {
                                    ':'
                                });
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    // On any failure the form part stays as far as it was built, possibly empty,
                    // and only a trace line is written.
                    Trace.WriteLine(string.Concat(new string[]
                    {
                        "Kein Form für '",
                        name,
                        " / ",
                        LV.GetType().ToString(),
                        "' gefunden!"
                    }), "ZLV$");
                }
                // The suffix lets several lists on the same form keep separate settings.
                if (this.ListViewNameSuffix != null)
                {
                    formName = formName + "[" + this.ListViewNameSuffix + "]";
                }
                // Names longer than 100 characters are shortened so that the key stored in
                // listviews.aName stays bounded.
                if ((formName + name).Length > 100)
                {
                    try
                    {
                        MemoryStream memoryStream = new MemoryStream();
                        // BinaryWriter.Write(string) writes a length prefix before the characters,
                        // so the hash covers both.
                        BinaryWriter binaryWriter = new BinaryWriter(memoryStream, Encoding.Default);
                        binaryWriter.Write(formName);
                        binaryWriter.Flush();
                        ZephirListView.ripemd160.Initialize();
                        // The hash prefix keeps names that differ only past the cut
                        // distinguishable; the result is then cut so that form part plus control
                        // part stays within 100 characters, e.g. a 30-character control part
                        // leaves 70 characters for "=" + hash + form name.
                        formName = "=" + Convert.ToBase64String(ZephirListView.ripemd160.ComputeHash(memoryStream.ToArray())) + formName;
                        binaryWriter.Close();
                    }
                    catch
                    {
                    }
                    // Example: a control part ".lvListe" of 8 characters leaves at most 92
                    // characters for the form part.
                    formName = formName.Substring(0, Math.Min(formName.Length, Math.Max(0, 100 - name.Length)));
                }
                this.listViewName = formName + name;
            }
            return this.listViewName;
        }

        /// <summary>
        /// Loads without sorting: when a stored order exists only the column arrow is set.
        /// </summary>
        public bool Load_CustomSortColumn(DbConnection DBC)
        {
            return this.Load_CustomSortColumn(DBC, false);
        }

        /// <summary>
        /// The sort order is read at most once. Returns true only when a stored sort row was
        /// applied.
        /// </summary>
        public bool Load_CustomSortColumn(DbConnection DBC, bool Sortieren)
        {
            // Once loaded, nothing is read again; with Sortieren the list is re-sorted by the
            // current state and false is still returned.
            if (this.bColSort_Loaded)
            {
                if (Sortieren)
                {
                    this.SortBy();
                }
                return false;
            }
            bool result = false;
            try
            {
                string name = this.ListViewName(this);
                if (DBC != null && this.user != null && name != null)
                {
                    // Remembers whether exceptions were enabled on the connection; the finally
                    // block turns them back on only in that case.
                    result = DBC.ExceptionsEnabled;
                    using (DataReaderEx resultReaderEx = DBC.getResultReaderEx("SELECT s.SortColumnIdx,s.bAsc FROM listviews l,listviewcolumnsort s WHERE l.aName=" + DbTools.ValueToDBValue(name) + string.Format(" AND l.ListViewID=s.ListViewID AND s.ProfileID={0}", this.user.ProfileID), new Parameter[0]))
                    {
                        // Set before reading; when no row is found it is reset below, so a later
                        // call reads again.
                        this.bColSort_Loaded = true;
                        if (resultReaderEx.Read())
                        {
                            this.curr_sortColumn = resultReaderEx.GetInt32(0);
                            // The stored direction uses the same coding as curr_sortDirection: 1
                            // ascending, 0 descending, -1 unsorted.
                            this.curr_sortDirection = resultReaderEx.GetSByte(1);
                            if (Sortieren)
                            {
                                this.SortBy();
                            }
                            else
                            {
                                this.SetSortedColumnImage(this.curr_sortColumn, this.curr_sortDirection, false);
                            }
                            return true;
                        }
                    }
                }
                // Also reached when no connection, no user or no name is available.
                this.bColSort_Loaded = false;
                return false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "ZLV");
                return false;
            }
            finally
            {
                // Exceptions are turned back on only if they were on before this call.
                if (result)
                {
                    DBC.EnableExceptions();
                }
            }
        }

        /// <summary>
        /// Reconciles the stored per-profile column rows with the current columns and writes them
        /// back. New columns are appended after the known ones, and virtual indices are renumbered
        /// to 0..n-1. Returns null on failure; the result is also returned when the list was
        /// already reconciled in this session and Force is false.
        /// </summary>
        private DatabaseLibrary.ZephirDataTable Load_ListViewDataTable(string SListViewID, bool Force)
        {
            DatabaseLibrary.ZephirDataTable spaltenTabelle = null;
            // ListViews_HT is the user's record of keys already reconciled; with Force the work is
            // repeated anyway.
            if (Force || !this.user.ListViews_HT.ContainsKey(this.ListViewName(this)))
            {
                try
                {
                    Parameter parameter = new Parameter("aName", this.ListViewName(this));
                    if (string.IsNullOrEmpty(SListViewID))
                    {
                        // Without a given id, it is looked up by key.
                        object scalar = this.dbConn.getScalar("SELECT ListViewID FROM listviews WHERE aName=?", new Parameter[]
                        {
                            parameter
                        });
                        if (scalar != null)
                        {
                            SListViewID = scalar.ToString();
                        }
                    }
                    int listViewId;
                    if (string.IsNullOrEmpty(SListViewID))
                    {
                        // Exceptions are turned on so that a duplicate key during the insert
                        // throws ZephirDuplicateEntryException, after which the existing id is
                        // read by key.
                        this.dbConn.EnableExceptions();
                        try
                        {
                            listViewId = this.dbConn.InsertValues_ID("listviews", new Parameter[]
                            {
                                parameter
                            });
                            SListViewID = listViewId.ToString();
                        }
                        catch (ZephirDuplicateEntryException)
                        {
                            SListViewID = this.dbConn.gettext("SELECT ListViewID FROM listviews WHERE aName=?", new Parameter[]
                            {
                                parameter
                            });
                            listViewId = Convert.ToInt32(SListViewID);
                        }
                    }
                    else
                    {
                        listViewId = Convert.ToInt32(SListViewID);
                    }
                    // Without an id even after insert and lookup there is nothing to reconcile.
                    if (string.IsNullOrEmpty(SListViewID))
                    {
                        return null;
                    }
                    ZDictionary<string, ColumnHeader> spalten;
                    // The exact virtual list type looks at parent fields first; every other type,
                    // subclasses included, prefers its own fields.
                    if (base.GetType().Equals(typeof(ZephirVirtualListView)))
                    {
                        spalten = this.ExtractColumnNamesEx();
                        if (spalten.Count == 0)
                        {
                            spalten = this.ExtractColumnNames();
                        }
                    }
                    else
                    {
                        spalten = this.ExtractColumnNames();
                        if (spalten.Count == 0)
                        {
                            spalten = this.ExtractColumnNamesEx();
                        }
                    }
                    if (spalten.Count == 0)
                    {
                        Trace.WriteLine("<KEINE Spaltennamen!!!>");
                    }
                    if (spalten.Count > 0)
                    {
                        // Stored rows for this list and profile, with an added column oldVIndex.
                        DatabaseLibrary.ZephirDataTable gespeichert = new DatabaseLibrary.ZephirDataTable(this.dbConn, "listviewcolumnindices", string.Format("SELECT * FROM listviewcolumnindices WHERE ListViewID={0} AND ProfileID={1}", SListViewID, this.user.ProfileID), new ColumnDescriptor[]
                        {
                            new ColumnDescriptor("oldVIndex", "int")
                        }, new string[]
                        {
                            "ListViewID",
                            "PhysicalIndex"
                        });
                        int ordProfileID = gespeichert.GetOrdinal("ProfileID");
                        int ordListViewID = gespeichert.GetOrdinal("ListViewID");
                        int ordPhysicalIndex = gespeichert.GetOrdinal("PhysicalIndex");
                        int ordVirtualIndex = gespeichert.GetOrdinal("VirtualIndex");
                        int ordVisible = gespeichert.GetOrdinal("bVisible");
                        int ordWidth = gespeichert.GetOrdinal("Width");
                        int ordName = gespeichert.GetOrdinal("aName");
                        // A row count equal to the column count means the stored layout still
                        // fits; otherwise stored physical indices are replaced by the current
                        // ones.
                        bool vollständig = gespeichert.RowCount == this.Columns.Count;
                        // An empty table with the same layout collects the rows that are written
                        // back.
                        spaltenTabelle = gespeichert.CreateTemplate(this.dbConn);
                        Dictionary<string, int> unsortedList = new Dictionary<string, int>();
                        if (!vollständig)
                        {
                            int nächsterIndex = 0;
                            DatabaseLibrary.ZephirDataTable neueSpalten = gespeichert.CreateTemplate(this.dbConn);
                            foreach (string spaltenName in spalten.Keys)
                            {
                                ColumnHeader columnHeader = spalten[spaltenName];
                                // On a match the following reads take the located row's values;
                                // names without a stored row go to neueSpalten.
                                if (gespeichert.LocateEx("aName", spaltenName))
                                {
                                    spaltenTabelle.AddRow();
                                    spaltenTabelle[ordListViewID] = listViewId;
                                    spaltenTabelle[ordPhysicalIndex] = columnHeader.Index;
                                    spaltenTabelle[ordName] = spaltenName;
                                    spaltenTabelle[ordProfileID] = this.user.ProfileID;
                                    spaltenTabelle[ordVirtualIndex] = gespeichert.GetInt32(ordVirtualIndex);
                                    spaltenTabelle[ordVisible] = gespeichert.GetInt32(ordVisible);
                                    spaltenTabelle[ordWidth] = gespeichert.GetInt32(ordWidth);
                                    unsortedList.Add(spaltenName, gespeichert.GetInt32(ordVirtualIndex));
                                    nächsterIndex++;
                                }
                                else
                                {
                                    neueSpalten.AddRow();
                                    neueSpalten[ordName] = spaltenName;
                                    // New columns start visible with their current width.
                                    neueSpalten[ordVisible] = 1;
                                    neueSpalten[ordWidth] = columnHeader.Width;
                                }
                            }
                            foreach (ZephirDataRow zeile in neueSpalten)
                            {
                                spaltenTabelle.AddRow();
                                spaltenTabelle[ordListViewID] = listViewId;
                                spaltenTabelle[ordPhysicalIndex] = spalten[zeile.GetString(ordName)].Index;
                                spaltenTabelle[ordName] = zeile.GetString(ordName);
                                spaltenTabelle[ordProfileID] = this.user.ProfileID;
                                // Example: three matched columns with stored orders 0, 1 and 2 and
                                // one new column give the new column order 3.
                                spaltenTabelle[ordVirtualIndex] = nächsterIndex;
                                spaltenTabelle[ordVisible] = zeile.GetInt32(ordVisible);
                                spaltenTabelle[ordWidth] = zeile.GetInt32(ordWidth);
                                unsortedList.Add(zeile.GetString(ordName), nächsterIndex);
                                nächsterIndex++;
                            }
                        }
                        else
                        {
                            // A complete layout keeps its stored physical indices; only names
                            // found among the stored rows are written back.
                            foreach (string spaltenName in spalten.Keys)
                            {
                                if (gespeichert.LocateEx("aName", spaltenName))
                                {
                                    spaltenTabelle.AddRow();
                                    spaltenTabelle[ordListViewID] = listViewId;
                                    spaltenTabelle[ordPhysicalIndex] = gespeichert.GetInt32(ordPhysicalIndex);
                                    spaltenTabelle[ordName] = spaltenName;
                                    spaltenTabelle[ordProfileID] = this.user.ProfileID;
                                    spaltenTabelle[ordVirtualIndex] = gespeichert.GetInt32(ordVirtualIndex);
                                    spaltenTabelle["oldVIndex"] = -1;
                                    spaltenTabelle[ordVisible] = gespeichert.GetInt32(ordVisible);
                                    spaltenTabelle[ordWidth] = gespeichert.GetInt32(ordWidth);
                                    unsortedList.Add(spaltenName, gespeichert.GetInt32(ordVirtualIndex));
                                }
                            }
                        }
                        // Sorting by stored order and renumbering closes gaps, e.g. stored orders
                        // 0, 3, 5 become 0, 1, 2.
                        unsortedList = (from kvp in unsortedList
                        orderby kvp.Value
                        select kvp).ToDictionary((KeyValuePair<string, int> k) => k.Key, (KeyValuePair<string, int> k) => k.Value);
                        int virtualIndex = 0;
                        foreach (KeyValuePair<string, int> eintrag in unsortedList)
                        {
                            foreach (ZephirDataRow zeile in spaltenTabelle)
                            {
                                // Rows are matched by name, so column keys must be unique within a
                                // list.
                                if (zeile[ordName].ToString() == eintrag.Key)
                                {
                                    zeile[ordVirtualIndex] = virtualIndex;
                                    break;
                                }
                            }
                            virtualIndex++;
                        }
                        // Rows are deleted and rewritten together so that a failure rolls back to
                        // the previous layout.
                        this.dbConn.BeginTransaction_OBSOLETE();
                        this.dbConn.DeleteMultipleRows("listviewcolumnindices", string.Format("ListViewID={0} AND ProfileID={1}", SListViewID, this.user.ProfileID));
                        spaltenTabelle.Update(TransMode.None);
                        this.dbConn.Commit_OBSOLETE();
                        // Records that this list was reconciled so later loads skip the database
                        // round trip.
                        if (!this.user.ListViews_HT.ContainsKey(this.ListViewName(this)))
                        {
                            // Only the key matters; the null value is not read here.
                            this.user.ListViews_HT.Add(this.ListViewName(this), null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ZephirListView.SetListViewColumns");
                    // Any failure rolls back and returns null, after which SetListViewColumns
                    // reads the stored rows directly instead.
                    this.dbConn.Rollback_OBSOLETE();
                    spaltenTabelle = null;
                }
            }
            return spaltenTabelle;
        }

        /// <summary>
        /// Each mapping pairs a cell text's number with the text written to Excel for column Index.
        /// Adding the same column twice throws.
        /// </summary>
        public void MappingerstellenAllgemein(int Index, int[] Zahlen, string[] Werte)
        {
            // Zahlen and Werte pair up by position, so Werte needs at least as many entries as
            // Zahlen.
            List<Wertpaar> list = new List<Wertpaar>();
            for (int i = 0; i < Zahlen.Length; i++)
            {
                Wertpaar item = new Wertpaar(Zahlen[i], Werte[i]);
                list.Add(item);
            }
            this.Excelmapping.Add(Index, list);
        }

        public void MappingerstellenBelegtypen(int Index, EnumWrapper[] Enumeration)
        {
            List<Wertpaar> list = new List<Wertpaar>();
            for (int i = 0; i < Enumeration.Length; i++)
            {
                // ID 0 becomes "Unbekannt"; any other ID is written as the text
                // BelegeToolkit.BelegTypKurzzeichen returns for it.
                Wertpaar item = new Wertpaar((int)Enumeration[i].ID, (Enumeration[i].ID == 0) ? "Unbekannt" : BelegeToolkit.BelegTypKurzzeichen((BelegTyp)Enumeration[i].ID));
                list.Add(item);
            }
            this.Excelmapping.Add(Index, list);
        }

        /// <summary>
        /// Enum values are numbered by their order in the array, starting at 0, not by their
        /// underlying values.
        /// </summary>
        public void MappingerstellenEnum(int Index, Array Enum)
        {
            List<Wertpaar> list = new List<Wertpaar>();
            int zahl = 0;
            foreach (object obj in Enum)
            {
                // Example: an enum array {Offen, Erledigt} maps the cell text "0" to "Offen" and
                // "1" to "Erledigt".
                Wertpaar item = new Wertpaar(zahl, obj.ToString());
                list.Add(item);
                zahl++;
            }
            this.Excelmapping.Add(Index, list);
        }

        public void MappingerstellenEnumwrapper(int Index, EnumWrapper[] Enumeration)
        {
            List<Wertpaar> list = new List<Wertpaar>();
            for (int i = 0; i < Enumeration.Length; i++)
            {
                // Each wrapper's ID is the number and its Bezeichnung the text.
                Wertpaar item = new Wertpaar(Enumeration[i].ID, Enumeration[i].Bezeichnung);
                list.Add(item);
            }
            this.Excelmapping.Add(Index, list);
        }

        public void MappingerstellenPositionstypen(int Index, Array Enum)
        {
            List<Wertpaar> list = new List<Wertpaar>();
            for (int i = 0; i < Enum.Length; i++)
            {
                // Position types are mapped at steps of ten, e.g. array index 3 maps the cell text
                // "30".
                Wertpaar item = new Wertpaar(i * 10, (i == 0) ? "Unbekannt" : BelegeToolkit.PositionsTypKürzel(((PositionsTyp[])Enum)[i]));
                list.Add(item);
            }
            this.Excelmapping.Add(Index, list);
        }

        public void MoveFromTo(int LVIIndexFrom, int LVIIndexTo)
        {
            // Out-of-range indices are clamped to the last item. Negative or equal indices do
            // nothing.
            if (LVIIndexFrom >= this.Items.Count || LVIIndexTo >= this.Items.Count)
            {
                LVIIndexFrom = Math.Min(LVIIndexFrom, this.Items.Count - 1);
                LVIIndexTo = Math.Min(LVIIndexTo, this.Items.Count - 1);
            }
            // Example: with three items, moving 5 to 0 becomes moving 2 to 0, so the last item
            // goes to the top.
            if (LVIIndexFrom >= 0 && LVIIndexTo >= 0 && LVIIndexFrom != LVIIndexTo)
            {
                ListViewItem item = this.Items[LVIIndexFrom];
                this.Items.RemoveAt(LVIIndexFrom);
                // The target index is used after the removal, so moving 0 to 2 in a list of three
                // puts the item last.
                this.Items.Insert(LVIIndexTo, item);
            }
        }

        protected virtual void OnColumnOrderChanged()
        {
        }

        protected virtual void OnHeaderEndDrag()
        {
            // Marks the layout as changed so that OnHandleDestroyed saves it.
            this.bColumnWasChanged = true;
        }

        protected virtual void OnHeaderTracking()
        {
            // Marks the layout as changed in the same way during header tracking.
            this.bColumnWasChanged = true;
        }

        /// <summary>
        /// Each call with the flag set attaches On_PrepareAdvancedSuche and raises the event at
        /// once; with the flag cleared the handler is detached.
        /// </summary>
        protected virtual void OnPrepareAdvancedSuche()
        {
            if (this.advancedSuche)
            {
                this.InitAdvSucheHandler();
                EventHandler onAdvancedSucheValueChanged = this.OnAdvancedSucheValueChanged;
                if (onAdvancedSucheValueChanged != null)
                {
                    onAdvancedSucheValueChanged(this, EventArgs.Empty);
                }
            }
            else
            {
                this.DisableContextMenuStripAdvSuche();
            }
        }

        protected void OnPrepareExcelExport_Helper()
        {
            EventHandler onPrepareExcelExport = this.OnPrepareExcelExport;
            if (onPrepareExcelExport == null)
            {
                return;
            }
            // Raised with null arguments, not EventArgs.Empty.
            onPrepareExcelExport(this, null);
        }

        /// <summary>
        /// With Display and a subscriber, the subscriber may set the row's ToolTipText; if none
        /// does, it is set to empty. Otherwise the control-wide tooltip is cleared.
        /// </summary>
        protected void OnSetTooltip(bool Display, ListViewItem LVI)
        {
            if (Display && this.RequestToolTip != null)
            {
                RequestToolTipEventArgs requestToolTipEventArgs = new RequestToolTipEventArgs(LVI);
                this.RequestToolTip(this, requestToolTipEventArgs);
                if (!requestToolTipEventArgs.ToolTipIsSet)
                {
                    requestToolTipEventArgs.SetToolTip(null);
                    return;
                }
            }
            else
            {
                this.toolTip.SetToolTip(this, null);
            }
        }

        protected virtual void OnSuchen()
        {
            // Virtual lists, and lists with search disabled, open no dialog.
            if (this is ZephirVirtualListView)
            {
                return;
            }
            if (!this.sucheErmöglichen)
            {
                return;
            }
            if (this.advancedSuche)
            {
                // Only one advanced dialog may be open: an open form with that name, from any
                // list, blocks a new one.
                foreach (object obj in Application.OpenForms)
                {
                    Form form = (Form)obj;
                    if (form.Name == "SucheInListViewAdvanced")
                    {
                        return;
                    }
                }
                this.dlgAdv = new SucheInListViewAdvanced(this);
                base.FindForm().AddOwnedForm(this.dlgAdv);
                // Placed at the list's screen position, then moved up by its own height, but not
                // above y = 0.
                this.dlgAdv.Location = base.PointToScreen(this.Location);
                this.dlgAdv.Location = new Point(this.dlgAdv.Location.X, Math.Max(0, this.dlgAdv.Location.Y - this.dlgAdv.Height));
                this.dlgAdv.AdvWeitersuchen += this.dlg_AdvWeitersuchen;
                if (this.recoverConditions[4] && this.recoverConditions[2])
                {
                    this.dlgAdv.RecoverAllValues();
                }
                else
                {
                    this.dlgAdv.FensterWasClosed = false;
                    this.dlgAdv.restartSearch = false;
                }
                this.dlgAdv.Show();
            }
            else
            {
                // A new simple dialog is created on every call; its searches run through
                // dlg_Weitersuchen.
                this.dlg = new SucheInListViewDlg();
                base.FindForm().AddOwnedForm(this.dlg);
                this.dlg.Location = base.PointToScreen(this.Location);
                this.dlg.Location = new Point(this.dlg.Location.X, Math.Max(0, this.dlg.Location.Y - this.dlg.Height));
                this.dlg.Weitersuchen += this.dlg_Weitersuchen;
                this.dlg.Show();
            }
            // Without a focused row dlg_Weitersuchen starts at row 0, so the first search covers
            // the whole list.
            if (this.FocusedItem != null)
            {
                this.FocusedItem.Focused = false;
            }
        }

        public virtual void PageDown()
        {
            if (this.Items.Count == 0)
            {
                return;
            }
            // With nothing selected the first row is selected and nothing else happens.
            if (this.SelectedIndices.Count == 0)
            {
                this.Items[0].Selected = true;
                return;
            }
            int ersterIndex = this.SelectedIndices[0];
            // Walking backwards keeps the remaining indices valid while each deselection shrinks
            // SelectedItems.
            for (int i = this.SelectedItems.Count - 1; i >= 0; i--)
            {
                this.SelectedItems[i].Selected = false;
            }
            // A page is the client height divided by the height of one row.
            int seitenGröße = this.ClientSize.Height / this.Items[0].Bounds.Height;
            // Example: client height 190 and row height 19 give 10 rows; from row 5 the target is
            // 15, clamped to the last row when the list is shorter.
            int ziel = ersterIndex + seitenGröße;
            if (ziel >= this.Items.Count)
            {
                ziel = this.Items.Count - 1;
            }
            this.Items[ziel].Selected = true;
            this.Items[ziel].Focused = true;
            this.EnsureVisible(ziel);
        }

        public virtual void PageUp()
        {
            if (this.Items.Count == 0)
            {
                return;
            }
            if (this.SelectedIndices.Count == 0)
            {
                this.Items[0].Selected = true;
                return;
            }
            int ersterIndex = this.SelectedIndices[0];
            for (int i = this.SelectedItems.Count - 1; i >= 0; i--)
            {
                this.SelectedItems[i].Selected = false;
            }
            int seitenGröße = this.ClientSize.Height / this.Items[0].Bounds.Height;
            // Example: with 10 rows per page, row 4 moves to 0 and row 25 to 15.
            int ziel = ersterIndex - seitenGröße;
            if (ziel < 0)
            {
                ziel = 0;
            }
            this.Items[ziel].Selected = true;
            this.Items[ziel].Focused = true;
            this.EnsureVisible(ziel);
        }

        public void ReplaceMenuItemExcelExport(MenuItem ReplacementMenuItemExcelexport)
        {
            if (ReplacementMenuItemExcelexport == null)
            {
                return;
            }
            // Without an existing export entry the replacement goes to position 1.
            int position = 1;
            if (this.miExcelExport != null)
            {
                position = this.miExcelExport.Index;
                this.ContextMenu.MenuItems.Remove(this.miExcelExport);
            }
            // The replacement takes the removed entry's index.
            this.ContextMenu.MenuItems.Add(position, ReplacementMenuItemExcelexport);
        }

        public void ResetUserSettingsLoaded()
        {
            // Lets SetListViewColumns load the stored layout again on its next call.
            this.userSettingsLoaded = false;
        }

        /// <summary>
        /// Writes the sort order and column layout for the current profile. The sort row is
        /// inserted or updated; column rows are bulk-updated through a temporary table when their
        /// count matches, and otherwise deleted and re-inserted.
        /// </summary>
        public void SaveListViewColumns()
        {
            EventHandler userSettingsSaving = this.UserSettingsSaving;
            if (userSettingsSaving != null)
            {
                userSettingsSaving(this, EventArgs.Empty);
            }
            // A changed layout for a list not yet reconciled this session is reconciled first, so
            // the stored rows carry the current column names.
            if (this.bColumnWasChanged && !this.user.ListViews_HT.ContainsKey(this.ListViewName(this)))
            {
                this.Load_ListViewDataTable(null, false);
            }
            if (string.IsNullOrEmpty(this.listViewName))
            {
                this.ListViewName(this);
            }
            // The list's id is read by key, or a new listviews row is inserted for it.
            object scalar = this.dbConn.getScalar("SELECT ListViewID FROM listviews WHERE aName=? LIMIT 1", new Parameter[]
            {
                new Parameter("aName", this.listViewName)
            });
            int listViewId;
            if (scalar == null)
            {
                listViewId = this.dbConn.InsertValues_ID("listviews", new Parameter[]
                {
                    new Parameter("aName", this.listViewName)
                });
            }
            else
            {
                listViewId = Convert.ToInt32(scalar);
            }
            // The sort row is written only after a sorting header click changed it.
            if (this.bSortingWasChanged)
            {
                scalar = this.dbConn.getScalar(string.Format("SELECT COUNT(*) FROM listviewcolumnsort WHERE ListViewID={0} AND ProfileID={1}", listViewId, this.user.ProfileID), new Parameter[0]);
                if (Convert.ToInt32(scalar) == 0)
                {
                    this.dbConn.InsertValues("listviewcolumnsort", new Parameter[]
                    {
                        new Parameter("ListViewID", listViewId),
                        new Parameter("ProfileID", this.user.ProfileID),
                        new Parameter("SortColumnIdx", this.curr_sortColumn),
                        new Parameter("bAsc", this.curr_sortDirection)
                    });
                }
                else
                {
                    this.dbConn.UpdateValues("listviewcolumnsort", string.Format("ListViewID={0} AND ProfileID={1}", listViewId, this.user.ProfileID), new Parameter[]
                    {
                        new Parameter("SortColumnIdx", this.curr_sortColumn),
                        new Parameter("bAsc", this.curr_sortDirection)
                    });
                }
                this.bSortingWasChanged = false;
            }
            bool neuAnlegen = false;
            if (this.bColumnWasChanged)
            {
                // All five collections are indexed or keyed by physical column, so entry i of each
                // describes Columns[i].
                int[] columnWidths = this.GetColumnWidths();
                bool[] columnVisibilities = this.GetColumnVisibilities();
                string[] columnName = this.GetColumnName();
                Dictionary<string, int> virtualIndices = this.GetColumnIndexByName(true);
                Dictionary<string, int> physicalIndices = this.GetColumnIndexByName(false);
                scalar = this.dbConn.getScalar(string.Format("SELECT COUNT(*) FROM listviewcolumnindices WHERE ListViewID={0} AND ProfileID={1}", listViewId, this.user.ProfileID), new Parameter[0]);
                // With exactly one stored row per column the rows are updated in place; any other
                // count leads to delete and insert.
                if (Convert.ToInt32(scalar) == this.Columns.Count)
                {
                    // The temporary table copies the column layout of listviewcolumnindices, so
                    // the joined UPDATE can set every row in a single statement.
                    this.dbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_lci", new Parameter[0]);
                    this.dbConn.nonquery("CREATE TEMPORARY TABLE tmp_lci SELECT PhysicalIndex,VirtualIndex,bVisible,Width,aName FROM listviewcolumnindices WHERE FALSE", new Parameter[0]);
                    bool hatWerte = false;
                    StringBuilder stringBuilder = new StringBuilder("INSERT INTO tmp_lci (PhysicalIndex,VirtualIndex,bVisible,Width,aName) VALUES");
                    for (int i = 0; i < this.Columns.Count; i++)
                    {
                        // Each tuple holds physical index, display position, visibility, width and
                        // escaped name for column i.
                        stringBuilder.Append(string.Format("({0},{1},{2},{3},\"{4}\"),", new object[]
                        {
                            physicalIndices[columnName[i]],
                            virtualIndices[columnName[i]],
                            columnVisibilities[i],
                            columnWidths[i],
                            ZephirListView.EscapeSqlText(columnName[i])
                        }));
                        hatWerte = true;
                    }
                    // Drops the trailing comma after the last VALUES tuple.
                    stringBuilder.Length--;
                    if (hatWerte)
                    {
                        this.dbConn.nonquery(stringBuilder.ToString(), new Parameter[0]);
                    }
                    try
                    {
                        this.dbConn.nonquery("UPDATE listviewcolumnindices i,tmp_lci t\nSET i.VirtualIndex=t.VirtualIndex,i.bVisible=t.bVisible,i.Width=t.Width,i.PhysicalIndex=t.PhysicalIndex\n" + string.Format("WHERE i.ProfileID={0} AND i.ListViewID={1} AND i.aName=t.aName", this.user.ProfileID, listViewId), new Parameter[0]);
                    }
                    catch (Exception)
                    {
                        // If the joined update fails, the rows are rewritten from scratch below.
                        neuAnlegen = true;
                    }
                }
                else
                {
                    neuAnlegen = true;
                }
                if (neuAnlegen)
                {
                    // Replaces all rows of this list and profile with one row per current column.
                    this.dbConn.nonquery(string.Format("DELETE FROM `listviewcolumnindices` WHERE listviewid ={0} AND profileid ={1}", listViewId, this.user.ProfileID), new Parameter[0]);
                    bool hatWerte = false;
                    StringBuilder stringBuilder2 = new StringBuilder("INSERT INTO listviewcolumnindices (ListViewID,ProfileID,PhysicalIndex,Virtualindex,bVisible,Width,aName) VALUES");
                    for (int i = 0; i < this.Columns.Count; i++)
                    {
                        stringBuilder2.Append(string.Format("({0},{1},{2},{3},{4},{5},\"{6}\"),", new object[]
                        {
                            listViewId,
                            this.user.ProfileID,
                            physicalIndices[columnName[i]],
                            virtualIndices[columnName[i]],
                            columnVisibilities[i],
                            columnWidths[i],
                            ZephirListView.EscapeSqlText(columnName[i])
                        }));
                        hatWerte = true;
                    }
                    stringBuilder2.Length--;
                    if (hatWerte)
                    {
                        this.dbConn.nonquery(stringBuilder2.ToString(), new Parameter[0]);
                    }
                }
                // Cleared so that the columns are written again only after another change.
                this.bColumnWasChanged = false;
            }
        }

        /// <summary>
        /// Escapes backslash and quotes because column names are spliced into double-quoted SQL
        /// literals.
        /// </summary>
        private static string EscapeSqlText(string Text)
        {
            // Example: a column name a"b is written as a\"b.
            return Text?.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'");
        }

        public int ScrollBarOffsetX()
        {
            // A disposed control has no window to ask, so 0 is returned; the Y variant behaves
            // alike.
            if (!base.IsDisposed)
            {
                return Win32.GetScrollPos(base.Handle, 0);
            }
            return 0;
        }

        public int ScrollBarOffsetY()
        {
            if (!base.IsDisposed)
            {
                return Win32.GetScrollPos(base.Handle, 1);
            }
            return 0;
        }

        private void SelectItem(int Index)
        {
            if (Index <= this.items.Count)
            {
                // Used by the simple search: the match gets focus and selection and is scrolled
                // into view.
                this.Items[Index].Focused = true;
                this.Items[Index].Selected = true;
                this.EnsureVisible(Index);
            }
        }

        public virtual bool SelectNextItem()
        {
            if (this.Items.Count == 0)
            {
                return false;
            }
            // With nothing selected the first row is selected and focused, and true is returned.
            if (this.SelectedIndices.Count == 0)
            {
                this.Items[0].Selected = true;
                this.Items[0].Focused = true;
                return true;
            }
            int next = this.SelectedIndices[0] + 1;
            // At the last row nothing changes and false is returned.
            if (next < this.Items.Count)
            {
                this.UnselectAll();
                this.Items[next].Selected = true;
                this.Items[next].Focused = true;
                this.EnsureVisible(next);
                return true;
            }
            return false;
        }

        public virtual void SelectPrevItem()
        {
            if (this.Items.Count == 0)
            {
                return;
            }
            if (this.SelectedIndices.Count == 0)
            {
                this.Items[0].Selected = true;
                this.Items[0].Focused = true;
                return;
            }
            int previous = this.SelectedIndices[0] - 1;
            // At the first row nothing changes; unlike SelectNextItem there is no return value.
            if (previous >= 0)
            {
                this.UnselectAll();
                this.Items[previous].Selected = true;
                this.Items[previous].Focused = true;
                this.EnsureVisible(previous);
            }
        }

        /// <summary>
        /// Sets each width to the larger of the header-fit width (-2) and the content-fit width
        /// (-1).
        /// </summary>
        public void SetColumnAutoSize()
        {
            this.BeginUpdate();
            foreach (ColumnHeader columnHeader in this.Columns)
            {
                // Reading Width back after assigning -2 yields the pixel width the control
                // computed.
                columnHeader.Width = -2;
                int width = columnHeader.Width;
                columnHeader.Width = -1;
                // Example: header fit 80 and content fit 120 keep 120; header fit 90 and content
                // fit 40 restore 90.
                if (width > columnHeader.Width)
                {
                    columnHeader.Width = width;
                }
            }
            this.EndUpdate();
        }

        protected void SetColumnOrder()
        {
            // Applies tempCO, saved by Spalten_AutoAnpassen before it adds and removes its
            // temporary column.
            ZephirListView.SendMessage(base.Handle, LVM_SETCOLUMNORDERARRAY, this.tempCO.Length, this.tempCO);
        }

        /// <summary>
        /// ColumnOrder[i] is the display position of column i. Positions are assigned in ascending
        /// order so that each DisplayIndex assignment shifts the others as little as possible.
        /// Visible columns get at least 3 pixels; hidden ones get width 0.
        /// </summary>
        protected void SetColumnOrder(int[] ColumnWidths, int[] ColumnOrder, bool[] ColumnVisibilities)
        {
            try
            {
                Dictionary<int, int> dictionary = new Dictionary<int, int>();
                for (int i = 0; i < this.Columns.Count; i++)
                {
                    dictionary.Add(i, ColumnOrder[i]);
                }
                // Example: ColumnOrder {2, 0, 1} is applied as column 1 to position 0, column 2 to
                // position 1 and column 0 to position 2.
                dictionary = (from kvp in dictionary
                orderby kvp.Value
                select kvp).ToDictionary((KeyValuePair<int, int> k) => k.Key, (KeyValuePair<int, int> k) => k.Value);
                foreach (KeyValuePair<int, int> keyValuePair in dictionary)
                {
                    this.Columns[keyValuePair.Key].DisplayIndex = keyValuePair.Value;
                }
            }
            catch (Exception)
            {
                this.SetDefaultColumns();
            }
            // The array is taken over by reference, so later calls to GetColumnWidths write into
            // the caller's array.
            this.columnWidths = ColumnWidths;
            for (int j = 0; j < this.Columns.Count; j++)
            {
                if (ColumnVisibilities[j])
                {
                    // Example: a visible column stored with width 1 is shown 3 pixels wide.
                    if (this.columnWidths[j] < 3)
                    {
                        this.columnWidths[j] = 3;
                    }
                    this.Columns[j].Width = this.columnWidths[j];
                }
                else
                {
                    this.Columns[j].Width = 0;
                }
            }
            this.OnColumnOrderChanged();
            base.Refresh();
        }

        public virtual void SetColumnTypes(ZephirColumnTypes[] TypeArray)
        {
            int count = this.Columns.Count;
            // The array must have exactly one type per column.
            if (TypeArray.Length != count)
            {
                throw new ArgumentException(Sprachtools.Translate("The count of types must be equal to the column count.", new object[0]));
            }
            // Types is keyed by the ColumnHeader objects, so columns created later need a new
            // call; SortBy and ExcelExport use typed handling once Types is set.
            this.Types = new ZDictionary<ColumnHeader, ZephirColumnTypes>(count);
            for (int i = 0; i < count; i++)
            {
                this.Types.Add(this.Columns[i], TypeArray[i]);
            }
        }

        public void SetColumnTypes(params ValueTuple<int, ZephirColumnTypes>[] Types)
        {
            ZephirColumnTypes[] array = new ZephirColumnTypes[this.Columns.Count];
            for (int i = 0; i < array.Length; i++)
            {
                // Example: four columns and (2, DATE) give STRING, STRING, DATE, STRING.
                array[i] = ZephirColumnTypes.STRING;
            }
            foreach (ValueTuple<int, ZephirColumnTypes> valueTuple in Types)
            {
                array[valueTuple.Item1] = valueTuple.Item2;
            }
            this.SetColumnTypes(array);
        }

        public void SetDefaultColumns()
        {
            // Widths come from the current columns, raised to MinColumnWidth; GetColumnWidths and
            // ShowColumn later start from this array.
            this.columnWidths = new int[this.Columns.Count];
            for (int i = 0; i < this.columnWidths.Length; i++)
            {
                int width = this.Columns[i].Width;
                this.columnWidths[i] = ((width < this.minColumnWidth) ? this.minColumnWidth : width);
            }
        }

        /// <summary>
        /// Loads the user's saved column order, widths, visibility and sort order once per control
        /// and raises UserSettingsLoading/Loaded around it. With no saved rows the current widths
        /// become the defaults.
        /// </summary>
        public void SetListViewColumns()
        {
            if (User.Current == null || this.userSettingsLoaded)
            {
                return;
            }
            // A key shorter than 4 characters is not usable; returning without marking the
            // settings loaded lets a later call try again.
            if (this.listViewName == null || this.listViewName.Length < 4)
            {
                this.listViewName = this.ListViewName(this);
                if (this.listViewName == null || this.listViewName.Length < 4)
                {
                    return;
                }
            }
            Trace.WriteLine("SetListViewColumns", "ZLV");
            EventHandler userSettingsLoading = this.UserSettingsLoading;
            if (userSettingsLoading != null)
            {
                userSettingsLoading(this, EventArgs.Empty);
            }
            int[] order = new int[this.Columns.Count];
            int[] widths = new int[this.Columns.Count];
            bool[] visibilities = new bool[this.Columns.Count];
            string name = this.ListViewName(this);
            DatabaseLibrary.ZephirDataTable zephirDataTable = null;
            if (this.dbConn == null)
            {
                this.dbConn = User.Current.Datenbankverbindung;
            }
            // Returns an id only if this profile has at least one column row under the key.
            object scalar = this.dbConn.getScalar("SELECT l.ListViewID FROM listviews l JOIN listviewcolumnindices c ON l.ListViewID=c.ListViewID WHERE l.aName=" + DbTools.ValueToDBValue(name) + string.Format(" AND c.ProfileID={0}", this.user.ProfileID) + " LIMIT 1", new Parameter[0]);
            if (scalar != null)
            {
                zephirDataTable = this.Load_ListViewDataTable(scalar.ToString(), false);
            }
            // Rows are sorted by physical index so that array position i matches Columns[i].
            if (zephirDataTable != null && zephirDataTable.RowCount == this.Columns.Count)
            {
                zephirDataTable.Sort((object x, object y) => (int)x - (int)y, zephirDataTable.GetOrdinal("PhysicalIndex"));
                int i = 0;
                int ordWidth = zephirDataTable.GetOrdinal("Width");
                int ordVisible = zephirDataTable.GetOrdinal("bVisible");
                int ordVirtualIndex = zephirDataTable.GetOrdinal("VirtualIndex");
                zephirDataTable.First();
                while (!zephirDataTable.EOF)
                {
                    visibilities[i] = zephirDataTable.GetBoolean(ordVisible);
                    order[i] = zephirDataTable.GetInt32(ordVirtualIndex);
                    int width = zephirDataTable.GetInt32(ordWidth);
                    widths[i] = ((width < this.minColumnWidth) ? this.minColumnWidth : width);
                    zephirDataTable.Next();
                    i++;
                }
            }
            else
            {
                // With no rows for this profile the current widths become the defaults and the
                // settings count as loaded.
                if (scalar == null)
                {
                    this.SetDefaultColumns();
                    this.userSettingsLoaded = true;
                    EventHandler userSettingsLoaded = this.UserSettingsLoaded;
                    if (userSettingsLoaded != null)
                    {
                        userSettingsLoaded(this, EventArgs.Empty);
                    }
                    return;
                }
                // Rows are read in the order the database returns them and assigned to columns by
                // position, since this query has no ordering.
                using (DataReaderEx resultReaderEx = this.dbConn.getResultReaderEx("SELECT bVisible,VirtualIndex,Width FROM listviewcolumnindices" + string.Format(" WHERE ListViewID={0} AND ProfileID={1}", scalar, this.user.ProfileID), new Parameter[0]))
                {
                    // Fewer stored rows than columns means the layout cannot be applied, so
                    // defaults are used.
                    for (int i = 0; i < this.Columns.Count; i++)
                    {
                        if (!resultReaderEx.Read())
                        {
                            this.SetDefaultColumns();
                            this.userSettingsLoaded = true;
                            EventHandler userSettingsLoaded2 = this.UserSettingsLoaded;
                            if (userSettingsLoaded2 != null)
                            {
                                userSettingsLoaded2(this, EventArgs.Empty);
                            }
                            return;
                        }
                        int width = resultReaderEx.GetInt32("Width");
                        widths[i] = ((width < this.minColumnWidth) ? this.minColumnWidth : width);
                        visibilities[i] = resultReaderEx.GetBoolean("bVisible");
                        order[i] = resultReaderEx.GetInt32("VirtualIndex");
                    }
                }
            }
            // Order, width and visibility are applied together; this also runs
            // OnColumnOrderChanged.
            this.SetColumnOrder(widths, order, visibilities);
            // Sort order from the database is applied only to sortable, non-virtual lists.
            if (this.SortierreihenfolgeAusDB && this.AllowSorting && !(this is ZephirVirtualListView) && this != null)
            {
                using (DataReaderEx resultReaderEx2 = this.dbConn.getResultReaderEx("SELECT s.SortColumnIdx,s.bAsc FROM listviews l,listviewcolumnsort s WHERE l.aName=" + DbTools.ValueToDBValue(this.ListViewName(this)) + string.Format(" AND l.ListViewID=s.ListViewID AND s.ProfileID={0}", this.user.ProfileID), new Parameter[0]))
                {
                    if (resultReaderEx2.Read())
                    {
                        this.curr_sortColumn = resultReaderEx2.GetInt32(0);
                        this.curr_sortDirection = resultReaderEx2.GetSByte(1);
                    }
                }
                // The arrow is set first without width change; SortBy then sorts with the stored
                // column and direction.
                this.SetSortedColumnImage(this.curr_sortColumn, this.curr_sortDirection, false);
                this.SortBy(this.curr_sortColumn, this.curr_sortDirection);
            }
            this.userSettingsLoaded = true;
            EventHandler userSettingsLoaded3 = this.UserSettingsLoaded;
            if (userSettingsLoaded3 == null)
            {
                return;
            }
            userSettingsLoaded3(this, EventArgs.Empty);
        }

        /// <summary>
        /// Strips the "▲ "/"▼ " prefix from every header and adds it to the sorted column: ▲ for
        /// direction 1, ▼ for 0. With ChangeSortColumnWidth the width is adjusted by the arrow
        /// width of 15 pixels.
        /// </summary>
        protected void SetSortedColumnImage(int Column, sbyte Direction, bool ChangeSortColumnWidth)
        {
            // -1 is accepted and clears every arrow; values below it or at or beyond the column
            // count are traced and ignored.
            if (Column < -1 || Column >= this.Columns.Count)
            {
                Trace.WriteLine("FAIL: " + Column.ToString() + " / " + this.Columns.Count.ToString(), "ZLV");
                return;
            }
            this.BeginUpdate();
            for (int i = 0; i < this.Columns.Count; i++)
            {
                bool geändert = false;
                string text = this.Columns[i].Text;
                int width = this.Columns[i].Width;
                if (text.StartsWith(C1) || text.StartsWith(C2))
                {
                    text = text.Remove(0, 2);
                    if (ChangeSortColumnWidth)
                    {
                        width -= SortIconWidth;
                    }
                    geändert = true;
                }
                // Direction -1 (unsorted) adds no arrow.
                if (i == Column && Column >= 0 && Direction > -1)
                {
                    // Example: "Name" at width 100 sorted ascending with width change becomes "▲
                    // Name" at 115, and returns to "Name" at 100 when another column is sorted.
                    text = ((Direction == 1) ? C1 : C2) + text;
                    if (ChangeSortColumnWidth)
                    {
                        width += SortIconWidth;
                    }
                    geändert = true;
                }
                if (geändert)
                {
                    this.Columns[i].Text = text;
                    // Hidden columns (width 0) stay hidden, even after the width adjustment.
                    if (width > 0)
                    {
                        this.Columns[i].Width = width;
                    }
                }
            }
            this.EndUpdate();
        }

        public void SetSubItem(ListViewItem LVI, ColumnHeader CH, string Text)
        {
            int index = CH.Index;
            // A header removed from the list has index -1, and then nothing is written.
            if (index != -1)
            {
                LVI.SubItems[index].Text = Text;
            }
        }

        protected virtual void SetTooltips(Point P)
        {
            // Same row formula as GetItemIndexAt; a tooltip is requested only over the icon strip
            // of an existing row.
            int index = this.ScrollBarOffsetY() + (P.Y - this.HeaderHeight) / this.ItemHeight;
            if (index >= 0 && index < this.Items.Count && P.X < IconWidth)
            {
                this.OnSetTooltip(true, this.Items[index]);
                return;
            }
            this.OnSetTooltip(false, null);
        }

        public void ShowColumn(ColumnHeader CD)
        {
            this.ShowColumn(CD, false);
        }

        /// <summary>
        /// Restores the width remembered by GetColumnWidths.
        /// </summary>
        public void ShowColumn(ColumnHeader CD, bool Silent)
        {
            if (!Silent && !this.userSettingsLoaded)
            {
                this.SetListViewColumns();
            }
            int index = CD.Index;
            // Only a hidden column (width 0) is changed; its width comes back from
            // GetColumnWidths.
            if (!this.GetColumnVisibilities()[index])
            {
                this.Columns[index].Width = this.GetColumnWidths()[index];
                this.GetColumnVisibilities()[index] = true;
            }
            this.OnColumnOrderChanged();
        }

        public virtual void SortBy()
        {
            // Re-sorts with the stored column and direction, e.g. after items were added.
            this.SortBy(this.curr_sortColumn, this.curr_sortDirection);
        }

        public virtual void SortBy(ColumnHeader CH, bool Ascend)
        {
            // true maps to direction 1 and false to 0; -1 cannot be passed through this overload.
            this.SortBy(CH.Index, (sbyte)(Ascend ? 1 : 0));
        }

        public virtual void SortBy(ColumnHeader CH, sbyte Direction)
        {
            this.SortBy(CH.Index, Direction);
        }

        public virtual void SortBy(int Column, bool Ascend)
        {
            this.SortBy(Column, (sbyte)(Ascend ? 1 : 0));
        }

        /// <summary>
        /// Column -1 only clears the arrows. Direction -1 keeps the column but applies no comparer,
        /// so Sort runs with the default or the previous order.
        /// </summary>
        public virtual void SortBy(int Column, sbyte Direction)
        {
            if (Column < -1 || Column >= this.Columns.Count)
            {
                Trace.WriteLine("FAIL: " + Column.ToString() + " / " + this.Columns.Count.ToString(), "ZLV");
                return;
            }
            // Arrows are updated before the column check below, so -1 clears them and returns
            // without sorting.
            this.SetSortedColumnImage(Column, Direction, true);
            if (Column == -1)
            {
                return;
            }
            this.curr_sortColumn = Column;
            this.curr_sortDirection = Direction;
            if (Direction > -1)
            {
                bool ascend = Direction == 1;
                // Without Types every column sorts as text.
                if (this.Types == null)
                {
                    this.ListViewItemSorter = new ZephirListView.StringComparer(Column, ascend);
                }
                else
                {
                    try
                    {
                        ZephirColumnTypes columnType = this.Types[this.Columns[Column]];
                        IComparer itemSorter;
                        switch (columnType)
                        {
                            case ZephirColumnTypes.Nummer:
                                itemSorter = new ZephirListView.NummerComparer(Column, ascend);
                                break;
                            case ZephirColumnTypes.INT:
                                itemSorter = new ZephirListView.IntComparer(Column, ascend);
                                break;
                            case ZephirColumnTypes.STRING:
                                itemSorter = new ZephirListView.StringComparer(Column, ascend);
                                break;
                            case ZephirColumnTypes.DATE:
                                itemSorter = new ZephirListView.DateComparer(Column, ascend);
                                break;
                            case ZephirColumnTypes.DATETIME:
                                itemSorter = new ZephirListView.DateComparer(Column, ascend);
                                break;
                            case ZephirColumnTypes.DECIMAL:
                                itemSorter = new ZephirListView.DecimalComparer(Column, ascend);
                                break;
                            case ZephirColumnTypes.EINHEIT:
                                itemSorter = new ZephirListView.EinheitenComparer(Column, ascend);
                                break;
                            case ZephirColumnTypes.TAG:
                                itemSorter = new ZephirListView.TagComparer(Column, ascend);
                                break;
                            case ZephirColumnTypes.MonatJahr:
                                itemSorter = new ZephirListView.MonatJahrComparer(Column, ascend);
                                break;
                            case ZephirColumnTypes.SachkontoNummer:
                                itemSorter = new ZephirListView.SachkontoNrComparer(Column, ascend);
                                break;
                            case ZephirColumnTypes.TypNummer:
                                itemSorter = new ZephirListView.TypNummerComparer(Column, ascend);
                                break;
                            default:
                                // Types without a case here, such as BOOLEAN, get no comparer, and
                                // Sort runs without one.
                                itemSorter = null;
                                break;
                        }
                        TreeListView treeListView = this as TreeListView;
                        if (treeListView != null)
                        {
                            // Tree lists sort through their own sorter, which requires a
                            // BaseComparer.
                            treeListView.TreeViewItemSorter = ((itemSorter == null) ? null : ((ZephirListView.BaseComparer)itemSorter));
                        }
                        else
                        {
                            this.ListViewItemSorter = itemSorter;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            TreeListView treeListView2 = this as TreeListView;
            if (treeListView2 != null)
            {
                treeListView2.Sort();
            }
            else
            {
                this.Sort();
            }
            // The sorter is removed after sorting so that items added later are not sorted
            // automatically.
            this.ListViewItemSorter = null;
            // Keeps the first selected row in view after the order changed.
            if (this.SelectedItems.Count != 0)
            {
                this.EnsureVisible(this.SelectedItems[0].Index);
            }
        }

        public bool Spaltendatensatzexistiert(string Listviewname, string Spaltenname)
        {
            // LIKE lets the list key act as a pattern, e.g. "%lvListe" matches every key ending in
            // that name; true means this profile has a stored row for that column name.
            return this.dbConn.getScalar("SELECT l.ListViewID FROM listviews l,listviewcolumnindices c WHERE l.aName LIKE " + DbTools.ValueToDBValue(Listviewname) + " AND l.ListViewID=c.ListViewID  AND c.aName=" + DbTools.ValueToDBValue(Spaltenname) + string.Format(" AND c.ProfileID={0}", this.user.ProfileID) + " LIMIT 1", new Parameter[0]) != null;
        }

        protected virtual void UnselectAll()
        {
            // Both selection and focus are cleared.
            foreach (ListViewItem listViewItem in this.SelectedItems)
            {
                listViewItem.Selected = false;
                listViewItem.Focused = false;
            }
        }

        protected virtual void SelectAll()
        {
            // Works only when MultiSelect was set through this class's property.
            if (!this.MultiSelect)
            {
                return;
            }
            this.UnselectAll();
            foreach (object obj in this.Items)
            {
                ((ListViewItem)obj).Selected = true;
            }
        }

        private void cmsAllowAdvSuche_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string anzeigeText = e.ClickedItem.Text;
            // The clicked item is recognised by its translated text.
            if (anzeigeText == Sprachtools.Translate("Positionssuche", new object[0]))
            {
                this.OnSuchen();
            }
        }

        private void cmsAllowAdvSuche_Opening(object sender, CancelEventArgs e)
        {
            // An empty list cancels the strip; otherwise it is rebuilt with the single search
            // entry.
            if (this.Items.Count == 0)
            {
                e.Cancel = true;
                return;
            }
            Control sourceControl = this.cmsAllowAdvSuche.SourceControl;
            this.cmsAllowAdvSuche.Items.Clear();
            string text = Sprachtools.Translate("Positionssuche", new object[0]);
            this.cmsAllowAdvSuche.Items.Add(text);
            // The handler is added on every opening, so each further opening adds another click
            // handler.
            this.cmsAllowAdvSuche.ItemClicked += this.cmsAllowAdvSuche_ItemClicked;
            e.Cancel = false;
        }

        protected void ColumnHeaderContextMenu_Popup(object sender, EventArgs e)
        {
            // The sort entries and their separator follow AllowSorting; both fit entries follow
            // SpalteAnpassen.
            bool allowSorting = this.AllowSorting;
            this.sortAsc.Visible = allowSorting;
            this.sortDesc.Visible = allowSorting;
            this.sortRemove.Visible = allowSorting;
            this.separatorSortFit.Visible = allowSorting;
            bool spalteAnpassen = this.SpalteAnpassen;
            this.spaltAnpassen.Visible = spalteAnpassen;
            this.spaltAutoApassen.Visible = spalteAnpassen;
        }

        private void dlg_Weitersuchen(object sender, EventArgs e)
        {
            // The search starts after the focused row, e.g. focus on row 3 starts at row 4, and
            // does not wrap around.
            int index = (this.FocusedItem == null) ? 0 : (this.FocusedItem.Index + 1);
            // Case is ignored by lowering both sides, and both are trimmed; a row matches when any
            // subitem contains the text.
            string searchText = this.dlg.SuchText.ToLower().Trim();
            for (int i = index; i < this.Items.Count; i++)
            {
                ListViewItem listViewItem = this.Items[i];
                for (int j = 0; j < listViewItem.SubItems.Count; j++)
                {
                    if (listViewItem.SubItems[j].Text.ToLower().Trim().IndexOf(searchText) != -1)
                    {
                        this.SelectItem(i);
                        return;
                    }
                }
            }
            // Reached only when no later row matches.
            VerweisManager.SendMessage(Sprachtools.Translate("Keine weiteren Übereinstimmungen gefunden.", new object[0]), null, null, null, null, MessageOutput.Graphical);
        }

        private void dlg_AdvWeitersuchen(object sender, EventArgs e)
        {
            // The search runs over the dialog's connected list, and the result goes back into the
            // dialog's fields instead of selecting a row here.
            ZephirListView getConnectedListView = this.dlgAdv.getConnectedListView;
            string searchText = this.dlgAdv.SuchText.ToLower().Trim();
            // changeSuchRichtung selects the backward search.
            if (this.dlgAdv.changeSuchRichtung)
            {
                this.dlgAdv.restartSearch = false;
                int index = this.dlgAdv.suchIndex;
                // Starting at 0 with no previous index begins at the last row.
                if (index == 0 && this.dlgAdv.previousIndex == -1)
                {
                    index = getConnectedListView.Items.Count - 1;
                }
                while (index >= 0 && index < getConnectedListView.Items.Count)
                {
                    ListViewItem listViewItem = getConnectedListView.Items[index];
                    for (int i = 0; i < listViewItem.SubItems.Count; i++)
                    {
                        if (listViewItem.SubItems[i].Text.ToLower().Trim().IndexOf(searchText) != -1)
                        {
                            this.dlgAdv.suchIndex = index;
                            this.dlgAdv.wortIsGefunden = true;
                            if (index == 0)
                            {
                                this.dlgAdv.restartSearch = true;
                            }
                            return;
                        }
                    }
                    index--;
                }
                // Without a previous index nothing is left to scan; restartSearch tells the dialog
                // the search ran through.
                if (this.dlgAdv.previousIndex == -1)
                {
                    this.dlgAdv.restartSearch = true;
                    return;
                }
                // Second backward pass, from the last row down to the previous index.
                for (int j = getConnectedListView.Items.Count - 1; j >= this.dlgAdv.previousIndex; j--)
                {
                    ListViewItem listViewItem2 = getConnectedListView.Items[j];
                    for (int k = 0; k < listViewItem2.SubItems.Count; k++)
                    {
                        if (listViewItem2.SubItems[k].Text.ToLower().Trim().IndexOf(searchText) != -1)
                        {
                            this.dlgAdv.suchIndex = j;
                            this.dlgAdv.wortIsGefunden = true;
                            if (j == 0)
                            {
                                this.dlgAdv.restartSearch = true;
                            }
                            return;
                        }
                    }
                }
            }
            else
            {
                this.dlgAdv.restartSearch = false;
                // Forward pass from suchIndex, inclusive, to the end.
                for (int l = this.dlgAdv.suchIndex; l < getConnectedListView.Items.Count; l++)
                {
                    ListViewItem listViewItem3 = getConnectedListView.Items[l];
                    for (int m = 0; m < listViewItem3.SubItems.Count; m++)
                    {
                        if (listViewItem3.SubItems[m].Text.ToLower().Trim().IndexOf(searchText) != -1)
                        {
                            this.dlgAdv.suchIndex = l;
                            this.dlgAdv.wortIsGefunden = true;
                            if (l == getConnectedListView.Items.Count)
                            {
                                this.dlgAdv.restartSearch = true;
                            }
                            return;
                        }
                    }
                }
                // Wrap-around pass from row 0 up to and including the previous index.
                for (int n = 0; n < this.dlgAdv.previousIndex + 1; n++)
                {
                    ListViewItem listViewItem4 = getConnectedListView.Items[n];
                    for (int o = 0; o < listViewItem4.SubItems.Count; o++)
                    {
                        if (listViewItem4.SubItems[o].Text.ToLower().Trim().IndexOf(searchText) != -1)
                        {
                            this.dlgAdv.suchIndex = n;
                            this.dlgAdv.wortIsGefunden = true;
                            if (n == getConnectedListView.Items.Count)
                            {
                                this.dlgAdv.restartSearch = true;
                            }
                            return;
                        }
                    }
                }
            }
            // No match anywhere: the dialog is told to restart.
            this.dlgAdv.restartSearch = true;
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            if (this.AllowSorting)
            {
                // A click on a new column starts ascending (1). Repeated clicks on the same column
                // step 1 → 0 (descending) → -1 (unsorted) → 1.
                this.curr_sortDirection = (sbyte)((this.curr_sortColumn != e.Column) ? 1 : ((this.curr_sortDirection != -1) ? ((int)(this.curr_sortDirection -= 1)) : 1));
                this.curr_sortColumn = e.Column;
                if (this.sortOnHeaderClick)
                {
                    // Marks the sort order for saving when the handle is destroyed.
                    this.bSortingWasChanged = true;
                    this.SortBy(e.Column, this.curr_sortDirection);
                }
                else
                {
                    this.SetSortedColumnImage(this.curr_sortColumn, this.curr_sortDirection, true);
                }
                EventHandler headerClicked = this.HeaderClicked;
                if (headerClicked != null)
                {
                    headerClicked(this, new EventArgs());
                }
            }
        }

        private void OnDrucken(object sender, EventArgs e)
        {
            this.ListenDruck();
        }

        private void OnDuplizieren(object sender, EventArgs e)
        {
            EventHandler onDatensatzDuplizieren = this.OnDatensatzDuplizieren;
            if (onDatensatzDuplizieren != null)
            {
                onDatensatzDuplizieren(this, EventArgs.Empty);
            }
        }

        private void OnExcel(object sender, EventArgs e)
        {
            try
            {
                // Errors from the export are shown to the user instead of leaving the menu
                // handler.
                this.ExcelExport();
            }
            catch (Exception ex)
            {
                VerweisManager.SendException(ex, null, null, null, null, null, MessageOutput.Graphical);
            }
        }

        /// <summary>
        /// Settings are saved when the window handle goes away, but only if they were loaded and
        /// something changed, so the saved layout is never overwritten with designer defaults.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            if (this.autoSaveUserSettings && User.Current != null && this.userSettingsLoaded && (this.bColumnWasChanged || this.bSortingWasChanged))
            {
                this.SaveListViewColumns();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Nothing happens for an empty list.
            if (this.Items.Count == 0)
            {
                return;
            }
            if (this.RequestToolTip == null)
            {
                // Without a tooltip subscriber the control tooltip is cleared outside the icon
                // strip or the rows; it is not set here.
                int index = this.ScrollBarOffsetY() + (e.Y - this.HeaderHeight) / this.ItemHeight;
                if (index < 0 || index >= this.Items.Count || e.X >= IconWidth)
                {
                    this.toolTip.SetToolTip(this, "");
                }
            }
        }

        public void On_PrepareAdvancedSuche(object sender, EventArgs e)
        {
            // Each raise of OnAdvancedSucheValueChanged adds this Opening handler once more.
            this.cmsAllowAdvSuche.Opening += this.cmsAllowAdvSuche_Opening;
        }

        private void OnScroll(object sender, EventArgs e)
        {
            ZephirListView.ScrollEventHandler isScrolled = this.IsScrolled;
            if (isScrolled == null)
            {
                return;
            }
            isScrolled(this, new ZephirListView.ScrollEventArgs());
        }

        private void OnSuchen(object sender, EventArgs e)
        {
            this.OnSuchen();
        }

        /// <summary>
        /// Settings are loaded when the list first becomes visible on a form, because the name key
        /// needs the form.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.autoSaveUserSettings && User.Current != null && this.Visible && base.FindForm() != null)
            {
                this.SetListViewColumns();
            }
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// With nothing selected, Enter and Shift+Enter move focus to the next or previous control
        /// instead.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (this.SelectedIndices.Count == 0)
            {
                if (keyData == Keys.Return)
                {
                    GuiTools.Next(this);
                    return true;
                }
                if (keyData == (Keys.Return | Keys.Shift))
                {
                    GuiTools.Prev(this);
                    return true;
                }
            }
            // Search, select-all and page keys come from ZephirTastenBelegung; Ctrl+D is fixed to
            // printing.
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Suche))
            {
                this.OnSuchen();
                return true;
            }
            if (keyData == (Keys.D | Keys.Control))
            {
                this.ListenDruck();
                return true;
            }
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.ItemsAuswählenAll))
            {
                this.SelectAll();
                return true;
            }
            // Page keys are handled here only for non-virtual lists; any key not handled goes to
            // the base.
            if (!(this is ZephirVirtualListView))
            {
                if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.PageDown))
                {
                    this.PageDown();
                    return true;
                }
                if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.PageUp))
                {
                    this.PageUp();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected void Sort_Ascending(object sender, EventArgs e)
        {
            if (!this.AllowSorting)
            {
                return;
            }
            // The column is found through Hittest from contextMenuPos, the point where the header
            // menu was opened.
            int column = this.Hittest(this.contextMenuPos);
            this.SortBy(column, (sbyte)1);
        }

        protected void Sort_Descending(object sender, EventArgs e)
        {
            if (!this.AllowSorting)
            {
                return;
            }
            int column = this.Hittest(this.contextMenuPos);
            this.SortBy(column, (sbyte)0);
        }

        protected void Sort_Remove(object sender, EventArgs e)
        {
            if (!this.AllowSorting)
            {
                return;
            }
            // Resets to column 0 with direction -1: the arrows are removed and Sort runs without a
            // comparer.
            this.SortBy(0, (sbyte)(-1));
        }

        protected virtual void Spalten_Anpassen(object sender, EventArgs e)
        {
            // Called first so that hidden columns' last widths are in columnWidths, which is then
            // passed back with the editor's order and visibility.
            this.GetColumnWidths();
            using (ListViewColumnEditor listViewColumnEditor = new ListViewColumnEditor(this))
            {
                if (DialogResult.OK == listViewColumnEditor.ShowDialog(this))
                {
                    this.SetColumnOrder(this.columnWidths, listViewColumnEditor.ColumnOrderArray, listViewColumnEditor.ColumnVisibilityArray);
                    this.bColumnWasChanged = true;
                    this.OnColumnOrderChanged();
                }
            }
        }

        protected void Spalten_AutoAnpassen(object sender, EventArgs e)
        {
            this.tempCO = this.GetColumnOrder();
            // A temporary extra column makes -2 fit the real last column to its content instead of
            // stretching it over the remaining space. The column order is saved before and
            // restored after, because adding and removing a column resets it.
            int index = this.Columns.Add(new ColumnHeader());
            for (int i = 0; i < this.Columns.Count; i++)
            {
                // Hidden columns (width 0) stay hidden.
                if (this.Columns[i].Width != 0)
                {
                    this.Columns[i].Width = -2;
                    if (i == 0 && (this.CheckBoxes || this.StateImageList != null || this.SmallImageList != null || this.LargeImageList != null))
                    {
                        // Adds 8 pixels in the first column to make room for check boxes or
                        // images.
                        this.Columns[i].Width += 8;
                    }
                }
            }
            // The helper column is removed before the saved order is restored.
            this.Columns.RemoveAt(index);
            this.SetColumnOrder();
            this.bColumnWasChanged = true;
            this.OnColumnOrderChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IContainer container = this.components;
                if (container != null)
                {
                    container.Dispose();
                }
                if (this.toolTip != null)
                {
                    this.toolTip.Dispose();
                    // The field is cleared after disposal.
                    this.toolTip = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the menus, tooltip and strip, and turns on column reordering, full-row selection
        /// and grid lines; MultiSelect starts false in the base as well as in the field.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.cmsAllowAdvSuche = new ContextMenuStrip(this.components);
            this.toolTip = new ToolTip(this.components);
            base.SuspendLayout();
            this.cmsAllowAdvSuche.Name = "cmsAllowAdvSuche";
            this.cmsAllowAdvSuche.Size = new Size(61, 4);
            base.AllowColumnReorder = true;
            this.ContextMenu = this.contextMenu;
            base.FullRowSelect = true;
            base.GridLines = true;
            base.MultiSelect = false;
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Compared with constructor types and their bases in ListViewName.
        /// </summary>
        protected static readonly Type SyWiFoFo = typeof(Form);

        /// <summary>
        /// Field type ExtractColumnNames looks for when collecting single headers.
        /// </summary>
        protected static readonly Type typColumnHeader = typeof(ColumnHeader);

        /// <summary>
        /// Field type ExtractColumnNames looks for when collecting lists of headers.
        /// </summary>
        protected static readonly Type typListColumnHeader = typeof(List<ColumnHeader>);

        /// <summary>
        /// Filled by backupValues; -1 means no index stored.
        /// </summary>
        private int[] recoverIndexes = new int[]
        {
            -1,
            -1
        };

        /// <summary>
        /// Filled by backupValues; slots 2 and 4 decide whether OnSuchen restores the advanced
        /// dialog.
        /// </summary>
        private bool[] recoverConditions = new bool[5];

        private Color bkgroundColor;

        private IContainer components;

        protected ContextMenu columnHeaderContextMenu;

        /// <summary>
        /// The other base type that ends the constructor search in ListViewName.
        /// </summary>
        protected static readonly Type ZeBaFo = typeof(MdiToolbarForm);

        /// <summary>
        /// One hasher shared by all lists; ListViewName initialises it before each use.
        /// </summary>
        protected static readonly RIPEMD160Managed ripemd160 = new RIPEMD160Managed();

        /// <summary>
        /// Header child window found in Init.
        /// </summary>
        protected IntPtr HeaderHandle;

        /// <summary>
        /// Position where the header menu was opened; Sort_Ascending and Sort_Descending pass it to
        /// Hittest.
        /// </summary>
        protected Point contextMenuPos;

        /// <summary>
        /// User captured in Init; its ProfileID is part of every stored layout and sort row.
        /// </summary>
        protected User user;

        protected DbConnection dbConn;

        protected SucheInListViewDlg dlg;

        protected SucheInListViewAdvanced dlgAdv;

        /// <summary>
        /// Created lazily by the Items property.
        /// </summary>
        protected ListViewItemsBase items;

        protected SelectedItemsBase selectedItems;

        protected SelectedIndicesBase selectedIndices;

        protected MenuItem miDrucken;

        protected MenuItem miExcelExport;

        protected MenuItem miSuchen;

        protected MenuItem separatorSortFit;

        protected MenuItem sortAsc;

        protected MenuItem sortDesc;

        protected MenuItem sortRemove;

        protected MenuItem spaltAnpassen;

        protected MenuItem spaltAutoApassen;

        protected bool advancedSuche;

        protected bool autoSaveUserSettings = true;

        /// <summary>
        /// True once Load_CustomSortColumn found a stored sort row.
        /// </summary>
        protected bool bColSort_Loaded;

        /// <summary>
        /// Set by OnHeaderEndDrag, OnHeaderTracking, the column editor and auto-fit; cleared after
        /// SaveListViewColumns wrote the columns.
        /// </summary>
        protected bool bColumnWasChanged;

        /// <summary>
        /// Set by sorting header clicks; cleared after the sort row is written.
        /// </summary>
        protected bool bSortingWasChanged;

        protected bool druckenErmöglichen = true;

        private bool multiselect;

        protected bool sortOnHeaderClick = true;

        protected bool spaltenAnpassen = true;

        protected bool sucheErmöglichen = true;

        /// <summary>
        /// Public field; false keeps SetListViewColumns from reading and applying the stored sort
        /// order.
        /// </summary>
        public bool SortierreihenfolgeAusDB = true;

        /// <summary>
        /// Guards SetListViewColumns so the stored layout is applied once, and gates saving in
        /// OnHandleDestroyed.
        /// </summary>
        protected bool userSettingsLoaded;

        public ContextMenuStrip cmsAllowAdvSuche;

        public ToolTip toolTip;

        public ContextMenu contextMenu;

        /// <summary>
        /// Remembered widths by physical index, kept for hidden columns by GetColumnWidths.
        /// </summary>
        protected int[] columnWidths;

        protected int[] spaltenGeschützt;

        /// <summary>
        /// Column order saved by Spalten_AutoAnpassen for the parameterless SetColumnOrder.
        /// </summary>
        protected int[] tempCO = new int[0];

        protected int curr_sortColumn;

        /// <summary>
        /// 1 ascending, 0 descending, -1 unsorted; a new list starts ascending.
        /// </summary>
        protected sbyte curr_sortDirection = 1;

        /// <summary>
        /// Cached settings key; cleared when Name changes.
        /// </summary>
        protected string listViewName;

        private int minColumnWidth = -2;

        private string pText = "";

        private string listenDruckTitel = "";

        /// <summary>
        /// Null means text sorting and text export for every column; set by SetColumnTypes.
        /// </summary>
        public ZDictionary<ColumnHeader, ZephirColumnTypes> Types;

        /// <summary>
        /// Enables the index-based fallback of DeleteItem(object) for virtual lists.
        /// </summary>
        public bool DeleteItemNachIndex;

        /// <summary>
        /// Export mappings keyed by physical column index, one key per Mappingerstellen call.
        /// </summary>
        protected Dictionary<int, List<Wertpaar>> Excelmapping = new Dictionary<int, List<Wertpaar>>();

        /// <summary>
        /// Base class for item comparers. Direction is passed in; ItemsValid reports whether both
        /// items have the sort column.
        /// </summary>
        public abstract class BaseComparer : IComparer
        {
            public BaseComparer(int SortColumn, bool Ascend)
            {
                this.sortColumn = SortColumn;
                this.ascend = Ascend;
            }

            /// <summary>
            /// The base result 0 treats all items as equal.
            /// </summary>
            public virtual int Compare(object Item1, object Item2)
            {
                return 0;
            }

            public bool ItemsValid(object Item1, object Item2)
            {
                // Null items count as invalid, and so does an item lacking the sort column; an
                // argument that is not a ListViewItem throws from the cast.
                if (Item1 == null || Item2 == null)
                {
                    return false;
                }
                ListViewItem listViewItem = (ListViewItem)Item1;
                ListViewItem listViewItem2 = (ListViewItem)Item2;
                bool result;
                try
                {
                    // Both subitems are read only to provoke ArgumentOutOfRangeException for a
                    // missing column.
                    ListViewItem.ListViewSubItem listViewSubItem = listViewItem.SubItems[this.sortColumn];
                    listViewSubItem = listViewItem2.SubItems[this.sortColumn];
                    result = true;
                }
                catch (ArgumentOutOfRangeException)
                {
                    result = false;
                }
                return result;
            }

            /// <summary>
            /// Read by every derived comparer, including DateigrößenComparer.
            /// </summary>
            internal bool ascend;

            internal int sortColumn;
        }

        internal class DateComparer : ZephirListView.BaseComparer
        {
            public DateComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object Item1, object Item2)
            {
                if (!this.ItemsValid(Item1, Item2))
                {
                    return 0;
                }
                int result = 0;
                ListViewItem listViewItem = (ListViewItem)Item1;
                ListViewItem listViewItem2 = (ListViewItem)Item2;
                string leftText = listViewItem.SubItems[this.sortColumn].Text;
                string rightText = listViewItem2.SubItems[this.sortColumn].Text;
                bool ungültig = false;
                DateTime left = DateTime.MinValue;
                DateTime right = DateTime.MinValue;
                // An empty or blank text keeps DateTime.MinValue and sorts first ascending; a
                // non-empty text without digits or separators becomes today through TryParse, e.g.
                // "offen".
                if (leftText != null && leftText.Trim() != "")
                {
                    ungültig = !this.TryParse(leftText, out left);
                }
                // If the left text cannot be read, the two raw texts are compared as strings.
                if (ungültig)
                {
                    result = string.Compare(leftText, rightText);
                }
                else
                {
                    if (rightText != null && rightText.Trim() != "")
                    {
                        ungültig = !this.TryParse(rightText, out right);
                    }
                    result = (ungültig ? string.Compare(leftText, rightText) : DateTime.Compare(left, right));
                }
                if (!this.ascend)
                {
                    return -result;
                }
                return result;
            }

            /// <summary>
            /// Keeps only digits and date separators. An empty result is treated as today. As a
            /// fallback, month/year text is read, e.g. "3/07" becomes March 2007 and "3/85" becomes
            /// March 1985; months are clamped to 1–12.
            /// </summary>
            private bool TryParse(string Str, out DateTime Result)
            {
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < Str.Length; i++)
                {
                    char c = Str[i];
                    if ((c < '0' || c > '9') && c != ' ' && c != '.' && c != ':' && c != '-' && c != '/')
                    {
                        continue;
                    }
                    stringBuilder.Append(c);
                }
                string text = stringBuilder.ToString().Trim();
                if (text == "")
                {
                    Result = DateTime.Today;
                    return true;
                }
                // Parsed with the current culture.
                if (DateTime.TryParse(text.Trim(), out Result))
                {
                    return true;
                }
                // The month/year fallback reads the unfiltered text.
                int slash = Str.IndexOf('/');
                int month;
                int year;
                if (slash == -1 || !int.TryParse(Str.Substring(0, slash).Trim(), out month) || !int.TryParse(Str.Substring(slash + 1, Str.Length - slash - 1).Trim(), out year))
                {
                    return false;
                }
                if (year < 50)
                {
                    year = 2000 + Math.Max(0, year);
                }
                if (year < 100)
                {
                    year += 1900;
                }
                Result = new DateTime(year, Math.Max(1, Math.Min(12, month)), 1);
                return true;
            }
        }

        /// <summary>
        /// Expects "MM/YYYY" (7 characters) or "M/YYYY"; empty texts sort first when ascending.
        /// </summary>
        internal class MonatJahrComparer : ZephirListView.BaseComparer
        {
            public MonatJahrComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object Item1, object Item2)
            {
                if (!this.ItemsValid(Item1, Item2))
                {
                    return 0;
                }
                ListViewItem listViewItem = (ListViewItem)Item1;
                ListViewItem listViewItem2 = (ListViewItem)Item2;
                if (listViewItem.SubItems[this.sortColumn].Text.Length == 0)
                {
                    if (!this.ascend)
                    {
                        return 1;
                    }
                    return -1;
                }
                else if (listViewItem2.SubItems[this.sortColumn].Text.Length == 0)
                {
                    if (!this.ascend)
                    {
                        return -1;
                    }
                    return 1;
                }
                else
                {
                    int jahr1 = 0;
                    int jahr2 = 0;
                    int monat1 = 0;
                    int monat2 = 0;
                    // A 7-character text takes the month from positions 0–1 and the year from 3–6;
                    // any other length takes the month from position 0 and the year from 2–5.
                    if (listViewItem.SubItems[this.sortColumn].Text.Length == 7)
                    {
                        jahr1 = int.Parse(listViewItem.SubItems[this.sortColumn].Text.Substring(3, 4));
                        monat1 = int.Parse(listViewItem.SubItems[this.sortColumn].Text.Substring(0, 2));
                    }
                    else
                    {
                        jahr1 = int.Parse(listViewItem.SubItems[this.sortColumn].Text.Substring(2, 4));
                        monat1 = int.Parse(listViewItem.SubItems[this.sortColumn].Text.Substring(0, 1));
                    }
                    if (listViewItem2.SubItems[this.sortColumn].Text.Length == 7)
                    {
                        jahr2 = int.Parse(listViewItem2.SubItems[this.sortColumn].Text.Substring(3, 4));
                        monat2 = int.Parse(listViewItem2.SubItems[this.sortColumn].Text.Substring(0, 2));
                    }
                    else
                    {
                        jahr2 = int.Parse(listViewItem2.SubItems[this.sortColumn].Text.Substring(2, 4));
                        monat2 = int.Parse(listViewItem2.SubItems[this.sortColumn].Text.Substring(0, 1));
                    }
                    // The year decides first, the month only between equal years.
                    if (jahr1 < jahr2)
                    {
                        if (!this.ascend)
                        {
                            return 1;
                        }
                        return -1;
                    }
                    else if (jahr1 > jahr2)
                    {
                        if (!this.ascend)
                        {
                            return -1;
                        }
                        return 1;
                    }
                    else if (monat1 < monat2)
                    {
                        if (!this.ascend)
                        {
                            return 1;
                        }
                        return -1;
                    }
                    else if (monat1 > monat2)
                    {
                        if (!this.ascend)
                        {
                            return -1;
                        }
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        internal class SachkontoNrComparer : ZephirListView.BaseComparer
        {
            /// <summary>
            /// Reads the chart-of-accounts setting once per process, which requires a logged-in
            /// user with a connection.
            /// </summary>
            static SachkontoNrComparer()
            {
                int skr = Convert.ToInt32(User.Current.Datenbankverbindung.getScalar("SELECT eSKR FROM fibuparameter WHERE FiBuParameterID=1", new Parameter[0]));
                // Padding applies only when the stored setting is 97 or 98.
                ZephirListView.SachkontoNrComparer.mitSubKonten = (skr == 98 || skr == 97);
            }

            public SachkontoNrComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object Item1, object Item2)
            {
                if (!this.ItemsValid(Item1, Item2))
                {
                    return 0;
                }
                ListViewItem listViewItem = (ListViewItem)Item1;
                ListViewItem listViewItem2 = (ListViewItem)Item2;
                string left = listViewItem.SubItems[this.sortColumn].Text;
                string right = listViewItem2.SubItems[this.sortColumn].Text;
                if (left.Length == 0)
                {
                    if (!this.ascend)
                    {
                        return 1;
                    }
                    return -1;
                }
                else if (right.Length == 0)
                {
                    if (!this.ascend)
                    {
                        return -1;
                    }
                    return 1;
                }
                else
                {
                    // int.MinValue marks that no padded comparison was made.
                    int result = int.MinValue;
                    if (ZephirListView.SachkontoNrComparer.mitSubKonten && left.Length != right.Length)
                    {
                        // With sub-accounts a number two digits shorter is padded with "00", e.g.
                        // "1200" vs "120010" compares 120000 with 120010.
                        if (left.Length == right.Length + 2)
                        {
                            result = Convert.ToInt32(left).CompareTo(Convert.ToInt32(right + "00"));
                        }
                        else if (left.Length + 2 == right.Length)
                        {
                            result = Convert.ToInt32(left + "00").CompareTo(Convert.ToInt32(right));
                        }
                    }
                    // Lengths differing by other than two digits, or no sub-accounts, compare the
                    // plain numbers.
                    if (result == int.MinValue)
                    {
                        result = Convert.ToInt32(left).CompareTo(Convert.ToInt32(right));
                    }
                    if (!this.ascend)
                    {
                        return -result;
                    }
                    return result;
                }
            }

            private static bool mitSubKonten;
        }

        public class TypNummerComparer : ZephirListView.BaseComparer
        {
            public TypNummerComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object Item1, object Item2)
            {
                if (!this.ItemsValid(Item1, Item2))
                {
                    return 0;
                }
                ListViewItem listViewItem = (ListViewItem)Item1;
                ListViewItem listViewItem2 = (ListViewItem)Item2;
                string input = listViewItem.SubItems[this.sortColumn].Text;
                string input2 = listViewItem2.SubItems[this.sortColumn].Text;
                int value;
                // Letters are stripped before parsing; texts that still do not parse sort last, as
                // int.MaxValue.
                int left = int.TryParse(ZephirListView.TypNummerComparer.removeLetters.Replace(input, ""), out value) ? value : int.MaxValue;
                int value2;
                int right = int.TryParse(ZephirListView.TypNummerComparer.removeLetters.Replace(input2, ""), out value2) ? value2 : int.MaxValue;
                if (!this.ascend)
                {
                    return right.CompareTo(left);
                }
                return left.CompareTo(right);
            }

            /// <summary>
            /// Keeps digits and dots, e.g. "AB-100" gives "100", while "A12.5" gives "12.5", which
            /// int.TryParse rejects, so it sorts last.
            /// </summary>
            private static Regex removeLetters = new Regex("[^0-9.]");
        }

        internal class StringComparer : ZephirListView.BaseComparer
        {
            public StringComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object Item1, object Item2)
            {
                if (!this.ItemsValid(Item1, Item2))
                {
                    return 0;
                }
                ListViewItem listViewItem = (ListViewItem)Item1;
                ListViewItem listViewItem2 = (ListViewItem)Item2;
                int result = 0;
                // string.Compare compares culture-sensitively with the current culture.
                if (listViewItem.SubItems.Count > this.sortColumn && listViewItem2.SubItems.Count > this.sortColumn)
                {
                    result = string.Compare(listViewItem.SubItems[this.sortColumn].Text, listViewItem2.SubItems[this.sortColumn].Text);
                }
                if (!this.ascend)
                {
                    return -result;
                }
                return result;
            }
        }

        internal class NummerComparer : ZephirListView.BaseComparer
        {
            public NummerComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object Item1, object Item2)
            {
                if (!this.ItemsValid(Item1, Item2))
                {
                    return 0;
                }
                ListViewItem listViewItem = (ListViewItem)Item1;
                ListViewItem listViewItem2 = (ListViewItem)Item2;
                string s = listViewItem.SubItems[this.sortColumn].Text;
                string s2 = listViewItem2.SubItems[this.sortColumn].Text;
                bool leftValid;
                bool rightValid;
                int left = this.Parse(s, out leftValid);
                int right = this.Parse(s2, out rightValid);
                int result;
                // Math.Sign keeps the result at -1, 0 or 1.
                if (leftValid & rightValid)
                {
                    result = Math.Sign(left - right);
                }
                else if (leftValid)
                {
                    result = -1;
                }
                else if (rightValid)
                {
                    result = 1;
                }
                else
                {
                    // Two invalid texts compare as strings; e.g. "0042" reads as 42, "-5" is
                    // invalid, and an empty text counts as a valid 0.
                    result = string.Compare(s, s2);
                }
                if (!this.ascend)
                {
                    return -result;
                }
                return result;
            }

            /// <summary>
            /// Accepts only digits; any other character (including a sign) makes the value invalid.
            /// Invalid values sort after valid ones.
            /// </summary>
            private int Parse(string S, out bool IsValid)
            {
                // Digits are read from the right, each multiplied by a growing power of ten, e.g.
                // "307" is 7 + 0·10 + 3·100.
                int result = 0;
                int faktor = 1;
                for (int i = S.Length - 1; i >= 0; i--)
                {
                    char c = S[i];
                    if (c > '9' || c < '0')
                    {
                        IsValid = false;
                        return 0;
                    }
                    result += (c - '0') * faktor;
                    faktor *= 10;
                }
                IsValid = true;
                return result;
            }
        }

        internal class IntComparer : ZephirListView.BaseComparer
        {
            public IntComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object Item1, object Item2)
            {
                if (!this.ItemsValid(Item1, Item2))
                {
                    return 0;
                }
                ListViewItem listViewItem = (ListViewItem)Item1;
                ListViewItem listViewItem2 = (ListViewItem)Item2;
                string s = listViewItem.SubItems[this.sortColumn].Text;
                string s2 = listViewItem2.SubItems[this.sortColumn].Text;
                int left = 0;
                int right = 0;
                int result = 0;
                bool leftValid = false;
                bool rightValid = false;
                // Empty texts sort first when ascending and last when descending.
                if (s.Length == 0)
                {
                    if (!this.ascend)
                    {
                        return 1;
                    }
                    return -1;
                }
                else if (s2.Length == 0)
                {
                    if (!this.ascend)
                    {
                        return -1;
                    }
                    return 1;
                }
                else
                {
                    // A numeric value sorts before a non-numeric one when ascending.
                    if (!(leftValid = int.TryParse(s, out left)) || !(rightValid = int.TryParse(s2, out right)))
                    {
                        if (leftValid != rightValid)
                        {
                            if (this.ascend == leftValid)
                            {
                                return -1;
                            }
                            return 1;
                        }
                        else
                        {
                            // Two non-numeric texts compare as strings.
                            result = string.Compare(s, s2);
                        }
                    }
                    else if (left < right)
                    {
                        if (!this.ascend)
                        {
                            return 1;
                        }
                        return -1;
                    }
                    else if (left > right)
                    {
                        if (!this.ascend)
                        {
                            return -1;
                        }
                        return 1;
                    }
                    // Equal numbers leave the result at 0.
                    if (!this.ascend)
                    {
                        return -result;
                    }
                    return result;
                }
            }
        }

        internal class DecimalComparer : ZephirListView.BaseComparer
        {
            public DecimalComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object Item1, object Item2)
            {
                if (!this.ItemsValid(Item1, Item2))
                {
                    return 0;
                }
                // Comparison signs and spaces are trimmed from both ends, e.g. ">= 12,5" becomes
                // "12,5".
                string s = ((ListViewItem)Item1).SubItems[this.sortColumn].Text.Trim(ZephirListView.DecimalComparer.trimchars);
                string s2 = ((ListViewItem)Item2).SubItems[this.sortColumn].Text.Trim(ZephirListView.DecimalComparer.trimchars);
                // Starts at the smallest decimal, but TryParse overwrites these values in every
                // case.
                decimal left = new decimal(-1, -1, -1, true, 0);
                decimal right = new decimal(-1, -1, -1, true, 0);
                int result = 0;
                bool leftValid = false;
                bool rightValid = false;
                if (s.Length == 0)
                {
                    if (!this.ascend)
                    {
                        return 1;
                    }
                    return -1;
                }
                else if (s2.Length == 0)
                {
                    if (!this.ascend)
                    {
                        return -1;
                    }
                    return 1;
                }
                else
                {
                    // decimal.TryParse uses the current culture.
                    if (!(leftValid = decimal.TryParse(s, out left)) || !(rightValid = decimal.TryParse(s2, out right)))
                    {
                        if (leftValid != rightValid)
                        {
                            if (this.ascend == leftValid)
                            {
                                return -1;
                            }
                            return 1;
                        }
                        else
                        {
                            result = string.Compare(s, s2);
                        }
                    }
                    else if (left < right)
                    {
                        if (!this.ascend)
                        {
                            return 1;
                        }
                        return -1;
                    }
                    else if (left > right)
                    {
                        if (!this.ascend)
                        {
                            return -1;
                        }
                        return 1;
                    }
                    if (!this.ascend)
                    {
                        return -result;
                    }
                    return result;
                }
            }

            private static char[] trimchars = new char[]
            {
                '<',
                '>',
                '=',
                ' '
            };
        }

        internal class EinheitenComparer : ZephirListView.BaseComparer
        {
            public EinheitenComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object X, object Y)
            {
                if (!this.ItemsValid(X, Y))
                {
                    return 0;
                }
                ListViewItem listViewItem = X as ListViewItem;
                ListViewItem listViewItem2 = Y as ListViewItem;
                string leftUnit;
                decimal left = this.Parse(listViewItem.SubItems[this.sortColumn].Text, out leftUnit);
                string rightUnit;
                decimal right = this.Parse(listViewItem2.SubItems[this.sortColumn].Text, out rightUnit);
                int result;
                if (leftUnit == rightUnit)
                {
                    result = decimal.Compare(left, right);
                }
                else
                {
                    // Different units order by unit text alone, so "5 m" sorts after "2 kg"
                    // because "kg" comes before "m".
                    result = string.Compare(leftUnit, rightUnit);
                }
                if (!this.ascend)
                {
                    return -result;
                }
                return result;
            }

            /// <summary>
            /// Splits a leading number from a trailing unit, e.g. "12,5 kg" gives 12.5 and "kg".
            /// Values with different units are ordered by unit text.
            /// </summary>
            private decimal Parse(string Text, out string Einheit)
            {
                if (Text.Length == 0)
                {
                    Einheit = "";
                    return decimal.Zero;
                }
                int index = -1;
                char c;
                do
                {
                    // The scan stops at the first character that is not a digit, a culture
                    // separator or a sign, or at the last character; e.g. "12,5 kg" stops at the
                    // space, index 4, giving 12,5 and "kg" in a culture with comma decimals.
                    c = Text[++index];
                }
                while (index < Text.Length - 1 && (char.IsDigit(c) || c == ZephirListView.EinheitenComparer.separator1 || c == ZephirListView.EinheitenComparer.separator2 || c == '+' || c == '-'));
                if (index == 0)
                {
                    // A text that does not start with a number is all unit, with value 0.
                    Einheit = Text.Trim();
                    return decimal.Zero;
                }
                if (index == Text.Length)
                {
                    Einheit = "";
                    return decimal.Parse(Text);
                }
                Einheit = Text.Substring(index).Trim();
                return decimal.Parse(Text.Substring(0, index));
            }

            /// <summary>
            /// Read once when the class is first used, so later culture changes are not seen.
            /// </summary>
            private static char separator1 = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

            private static char separator2 = CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator[0];
        }

        internal class TagComparer : ZephirListView.BaseComparer
        {
            public TagComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            {
            }

            /// <summary>
            /// Compares subitem tags of matching types. Null tags sort last when ascending;
            /// mismatched types count as equal.
            /// </summary>
            public override int Compare(object X, object Y)
            {
                if (!this.ItemsValid(X, Y))
                {
                    return 0;
                }
                ListViewItem listViewItem = X as ListViewItem;
                ListViewItem listViewItem2 = Y as ListViewItem;
                // Compares the sort column's subitem tags, not their texts.
                object tag = listViewItem.SubItems[this.sortColumn].Tag;
                object tag2 = listViewItem2.SubItems[this.sortColumn].Tag;
                if (tag == null)
                {
                    if (tag2 == null)
                    {
                        return 0;
                    }
                    if (!this.ascend)
                    {
                        return -1;
                    }
                    return 1;
                }
                else
                {
                    if (tag2 == null)
                    {
                        if (!this.ascend)
                        {
                            return 1;
                        }
                        return -1;
                    }
                    else
                    {
                        if (tag is int && tag2 is int)
                        {
                            int left = (int)tag;
                            int right = (int)tag2;
                            if (left == right)
                            {
                                return 0;
                            }
                            // Example: ascending, tags 5 and 3 give 5 >= 3 == true, so 1.
                            if (left >= right == this.ascend)
                            {
                                return 1;
                            }
                            return -1;
                        }
                        else
                        {
                            if (tag is decimal && tag2 is decimal)
                            {
                                decimal left = (decimal)tag;
                                decimal right = (decimal)tag2;
                                if (left == right)
                                {
                                    return 0;
                                }
                                if (left >= right == this.ascend)
                                {
                                    return 1;
                                }
                                return -1;
                            }
                            else if (tag is double && tag2 is double)
                            {
                                double left = (double)tag;
                                double right = (double)tag2;
                                if (left == right)
                                {
                                    return 0;
                                }
                                if (left >= right == this.ascend)
                                {
                                    return 1;
                                }
                                return -1;
                            }
                            else
                            {
                                if (tag is WertEinheit && tag2 is WertEinheit)
                                {
                                    WertEinheit wertEinheit = new WertEinheit(tag as WertEinheit);
                                    WertEinheit wertEinheit2 = new WertEinheit(tag2 as WertEinheit);
                                    if (wertEinheit.AktEinheit == null || wertEinheit2.AktEinheit == null)
                                    {
                                        if (wertEinheit == wertEinheit2)
                                        {
                                            return 0;
                                        }
                                        if (wertEinheit.Wert >= wertEinheit2.Wert == this.ascend)
                                        {
                                            return 1;
                                        }
                                        return -1;
                                    }
                                    else
                                    {
                                        // Units of different categories cannot be converted and
                                        // count as equal.
                                        if (wertEinheit.AktEinheit.Kategorie != wertEinheit2.AktEinheit.Kategorie)
                                        {
                                            return 0;
                                        }
                                        // The left value is converted into the right one's unit
                                        // before comparing.
                                        wertEinheit.ConvertTo(wertEinheit2.AktEinheit);
                                        if (wertEinheit == wertEinheit2)
                                        {
                                            return 0;
                                        }
                                        if (wertEinheit.Wert >= wertEinheit2.Wert == this.ascend)
                                        {
                                            return 1;
                                        }
                                        return -1;
                                    }
                                }
                                else if (tag is DateTime && tag2 is DateTime)
                                {
                                    DateTime t = (DateTime)tag;
                                    DateTime t2 = (DateTime)tag2;
                                    if (t == t2)
                                    {
                                        return 0;
                                    }
                                    if (t >= t2 == this.ascend)
                                    {
                                        return 1;
                                    }
                                    return -1;
                                }
                                else if (tag is char && tag2 is char)
                                {
                                    char c = (char)tag;
                                    char c2 = (char)tag2;
                                    if (c == c2)
                                    {
                                        return 0;
                                    }
                                    if (c >= c2 == this.ascend)
                                    {
                                        return 1;
                                    }
                                    return -1;
                                }
                                else
                                {
                                    if (tag is string && tag2 is string)
                                    {
                                        // Strings compare with string.Compare; descending swaps
                                        // the arguments.
                                        if (this.ascend)
                                        {
                                            return string.Compare(tag as string, tag2 as string);
                                        }
                                        return string.Compare(tag2 as string, tag as string);
                                    }
                                    // Any other pair of types counts as equal.
                                    return 0;
                                }
                            }
                        }
                    }
                }
            }
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs()
            {
                // Parameterless constructor used by OnScroll, with scrolled false.
                this.scrolled = false;
            }

            public ScrollEventArgs(bool isscrolled)
            {
                this.scrolled = isscrolled;
            }

            public bool scrolled;
        }

        /// <summary>
        /// Handler type of RequestToolTip.
        /// </summary>
        public delegate void RequestToolTipEventHandler(object sender, RequestToolTipEventArgs e);

        /// <summary>
        /// Handler type of IsScrolled.
        /// </summary>
        public delegate void ScrollEventHandler(object sender, ZephirListView.ScrollEventArgs e);
    }
}
