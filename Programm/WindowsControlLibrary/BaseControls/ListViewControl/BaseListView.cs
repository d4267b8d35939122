/*
 * Turns a details-mode list view into a list with a per-user saved column layout and sort order,
 * type-aware sorting, text search dialogs, list printing and export to Excel files. Column names
 * come from reflecting over ColumnHeader fields of this control's type, of its base type or of a
 * parent control that holds it, and otherwise from the header texts. Together with the key built
 * by ListViewName, these names address rows of the listviews, listviewcolumnindices and
 * listviewcolumnsort tables for the current user's profile. SetListViewColumns reads that layout
 * when the control becomes visible on a form and then sets userSettingsLoaded, so later calls
 * return at once. Column edits and header clicks set bColumnWasChanged or bSortingWasChanged,
 * which OnHandleDestroyed turns into a SaveListViewColumns call, while SortBy and ExcelExport both
 * rely on the per-column entries in Types.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Linq;
using DatabaseLibrary;
using Daten;                                     
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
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
	public partial class BaseListView : BaseColorListView
    , IProtectableControl
    , IEmptyableControl
	{
        /// <summary>
        /// Raised only by the private OnDuplizieren handler, with EventArgs.Empty; no menu entry in
        /// this class is wired to that handler.
        /// </summary>
        public event EventHandler OnDatensatzDuplizieren;
        /// <summary>
        /// Raised with null event arguments as the first step of ExcelExport, before any DataTable
        /// column is built, so subscribers can still register Excelmapping entries through the
        /// Mappingerstellen methods or change Types.
        /// </summary>
        public event EventHandler OnPrepareExcelExport;
        /// <summary>
        /// Raised at the end of SetListViewColumns on each path that has started loading, including
        /// the early exits that fall back to SetDefaultColumns. It is not raised when the method
        /// returns because there is no user, the settings are already loaded or no usable key
        /// exists.
        /// </summary>
        public event EventHandler UserSettingsLoaded;
        /// <summary>
        /// Raised by SetListViewColumns after the list-view key is known and before the database is
        /// read for widths, visibilities and order.
        /// </summary>
        public event EventHandler UserSettingsLoading;
        /// <summary>
        /// Raised as the first step of SaveListViewColumns, before anything is written, so
        /// subscribers can still adjust columns or set the change flags.
        /// </summary>
        public event EventHandler UserSettingsSaving;
        /// <summary>
        /// Uses the nested ScrollEventHandler delegate declared at the end of this class rather
        /// than the Windows Forms delegate of the same name. OnScroll raises it with a
        /// ScrollEventArgs whose scrolled flag is false.
        /// </summary>
        public event ScrollEventHandler IsScrolled;
        /// <summary>
        /// Raised by OnPrepareAdvancedSuche right after InitAdvSucheHandler has subscribed
        /// On_PrepareAdvancedSuche to it. Each raise therefore attaches one more Opening handler to
        /// cmsAllowAdvSuche.
        /// </summary>
        public event EventHandler OnAdvancedSucheValueChanged;
        /// <summary>
        /// Raised at the end of OnColumnClick, only when AllowSorting is true, after the sort or
        /// the heading arrow has been updated.
        /// </summary>
        public event EventHandler HeaderClicked;
        /// <summary>
        /// When at least one handler is attached, OnSetTooltip asks it for the tooltip of the
        /// hovered row. OnMouseMove then skips its own clearing of the tooltip.
        /// </summary>
        public event RequestToolTipEventHandler RequestToolTip;

        /// <summary>
        /// Gates both the automatic load in OnVisibleChanged and the automatic save in
        /// OnHandleDestroyed; with false, callers have to call SetListViewColumns and
        /// SaveListViewColumns themselves.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoSaveUserSettings
        {
            get;
            set;
        } = true;
        
        #region Felder

        protected const int HDN_FIRST = -300;
        /// <summary>
        /// LVM_FIRST is the base of the list-view message ids: GetColumnHeaderIndexAt adds 57 to
        /// it, and the two column-order constants below add 59 and 58.
        /// </summary>
        protected const int LVM_FIRST = 0x1000;
        protected const int NM_FIRST = 0;
        protected const int NM_RCLICK = -5;

        /// <summary>
        /// SyWiFoFo and ZeBaFo hold the two form types at which the stack walk in ListViewName
        /// stops when it climbs the base-type chain of a constructor's declaring type.
        /// </summary>
        protected static readonly Type SyWiFoFo = typeof(Form);
        protected static readonly Type typColumnHeader = typeof(ColumnHeader);
        protected static readonly Type typListColumnHeader = typeof(List<ColumnHeader>);
        protected static readonly Type ZeBaFo = typeof(WindowsControlLibrary.Base.MdiToolbarForm);
        /// <summary>
        /// One hash instance is shared by all list views. ListViewName calls Initialize on it
        /// before each use and hashes the form part of the key only when the full key would exceed
        /// 100 characters.
        /// </summary>
        protected static readonly RIPEMD160Managed ripemd160 = new RIPEMD160Managed();

        /// <summary>
        /// C1 (ascending) and C2 (descending) are prefixed to the heading of the sorted column by
        /// SetSortedColumnImage. Both are two characters long, which is why other code strips them
        /// with Remove(0, 2) or Substring(2).
        /// </summary>
        public const string C1 = "▲ ";
        public const string C2 = "▼ ";
        /// <summary>
        /// The ListView width values -1 (fit to content) and -2 (fit to heading) are used as widths
        /// by SetColumnAutoSize and Spalten_AutoAnpassen. ColumnAutoSize also serves as the lowest
        /// column index that SortBy and SetSortedColumnImage accept, and it is the index SetSubItem
        /// skips.
        /// </summary>
        public const int ColumnAutoSize = -1;
        public const int ColumnAutoSizeUseHeader = -2;
        protected bool sucheErmöglichen = true;
        protected bool druckenErmöglichen = true;
        protected bool sortOnHeaderClick = true;
        private bool spaltenAnpassen = true;

        protected const int HDN_BEGINDRAG = -310;
        protected const int HDN_BEGINTRACKW = -326;
        protected const int HDN_ENDDRAG = -311;
        /// <summary>
        /// Horizontal strip in pixels from the left edge; only mouse positions inside it lead
        /// SetTooltips to request a row tooltip.
        /// </summary>
        protected const int IconWidth = 34;
        /// <summary>
        /// The message ids for reading and writing the column order are declared here, but
        /// GetColumnOrder and SetColumnOrder derive and apply the order through DisplayIndex
        /// instead.
        /// </summary>
        protected const int LVM_GETCOLUMNORDERARRAY = LVM_FIRST + 59;
        protected const int LVM_SETCOLUMNORDERARRAY = LVM_FIRST + 58;

        /// <summary>
        /// Fallback returned by HeaderHeight when no item bounds can be read, for example when the
        /// list is empty.
        /// </summary>
        public const int DefaultHeaderHeight = 24;
        /// <summary>
        /// Fallback returned by ItemHeight under the same conditions as DefaultHeaderHeight.
        /// </summary>
        protected const int DefaultItemHeight = 19;
        /// <summary>
        /// SetSortedColumnImage adds this many pixels to the sorted column and takes them back from
        /// the previous one when it is asked to change widths. ExcelExport uses a local copy of the
        /// same value as the minimum width of an exported column.
        /// </summary>
        protected const int SortIconWidth = 15;

        /// <summary>
        /// Enables the fallback in DeleteItemByTag that deletes by position in the obsolete virtual
        /// list when no item carries the requested tag.
        /// </summary>
        public bool DeleteItemNachIndex = false;
        /// <summary>
        /// When true, and sorting is allowed, SetListViewColumns also reads the stored sort column
        /// and direction and sorts right after restoring the layout.
        /// </summary>
        public bool SortierreihenfolgeAusDB = true;

        /// <summary>
        /// Column order captured by Spalten_AutoAnpassen (display position to physical index) and
        /// written back by the parameterless SetColumnOrder.
        /// </summary>
        protected int[] tempCO = new int[0];
        /// <summary>
        /// Lower bound applied to stored widths on load. Because the default of -2 lies below every
        /// real width, a stored width of 0 (a hidden column) stays 0.
        /// </summary>
        private int minColumnWidth = -2;

        /// <summary>
        /// Current sort direction: 1 ascending, 0 descending, -1 no sorting. OnColumnClick steps it
        /// down on repeated clicks, and the value is stored as bAsc in listviewcolumnsort.
        /// </summary>
        protected sbyte akt_sortierRichtung = 1;
        private string listenDruckTitel = "";

        protected bool advancedSuche = false;
        /// <summary>
        /// Stays true only after Load_CustomSortColumn actually found a stored sort row; later
        /// calls then skip the database and at most re-sort.
        /// </summary>
        protected bool bColSort_Loaded = false;
        /// <summary>
        /// Dirty flag for widths, order and visibility. It is set by the header hooks, the column
        /// editor and the auto-fit, consumed by SaveListViewColumns, and also decides in
        /// OnHandleDestroyed whether a save happens.
        /// </summary>
        protected bool bColumnWasChanged = false;
        /// <summary>
        /// Set only by OnColumnClick when a header click sorts. SaveListViewColumns writes the sort
        /// row only while it is true and clears it afterwards.
        /// </summary>
        protected bool bSortingWasChanged = false;
        private bool multiselect = false;
        /// <summary>
        /// Set once SetListViewColumns has applied stored or default settings. It blocks repeated
        /// loads, lets HideColumn and ShowColumn skip their load, and is required for the automatic
        /// save.
        /// </summary>
        protected bool userSettingsLoaded = false;

        /// <summary>
        /// Width cache owned by GetColumnWidths and SetColumnOrder. Entries of hidden columns keep
        /// their last non-zero width, which is what ShowColumn restores.
        /// </summary>
        protected int[] columnWidths;
        /// <summary>
        /// Per-column values, created lazily and grown by the SpaltenGeschützt getter.
        /// </summary>
        protected int[] spaltenGeschützt;
        /// <summary>
        /// Cached persistence key produced by ListViewName. The Name setter clears it when the name
        /// really changes, and ExtractColumnNamesEx clears it indirectly when it renames the
        /// control temporarily.
        /// </summary>
        protected string listViewName = null;
        /// <summary>
        /// Maps each ColumnHeader object to its ZephirColumnTypes value. SetColumnTypes fills it;
        /// SortBy uses it to pick a comparer and ExcelExport uses it to type and convert columns. A
        /// null value means plain text everywhere.
        /// </summary>
        public ZDictionary<ColumnHeader, ZephirColumnTypes> Types;
        /// <summary>
        /// Keyed by physical column index; each list pairs a number (Zahl) with a display text
        /// (Wert). During export, a cell whose text equals a Zahl is written as the matching Wert.
        /// </summary>
        protected Dictionary<int, List<Wertpaar>> Excelmapping = new Dictionary<int, List<Wertpaar>>();
        /// <summary>
        /// Menu with the sort and column-fit entries, built by Init. ColumnHeaderContextMenu_Popup
        /// sets which of its items are visible.
        /// </summary>
        protected ContextMenu columnHeaderContextMenu;
        /// <summary>
        /// Child window with id 0 of this list view, read once in Init while the native handle is
        /// being created.
        /// </summary>
        protected IntPtr HeaderHandle;
        /// <summary>
        /// Client point read by Sort_Ascending and Sort_Descending, which map it to a column
        /// through Hittest.
        /// </summary>
        protected Point contextMenuPos;
        /// <summary>
        /// user and dbConn are captured once in Init from User.Current, so a later change of the
        /// current user does not reach this instance.
        /// </summary>
        protected User user;
        protected DbConnection dbConn;
        protected SucheInListViewDlg dlg;
        protected SucheInListViewAdvanced dlgAdv;
        /// <summary>
        /// These three wrappers are created on first access by the matching properties and then
        /// reused; they wrap the base collections rather than copying them.
        /// </summary>
        protected ListViewItemsBase items;
        protected SelectedItemsBase selectedItems;
        protected SelectedIndicesBase selectedIndices;

        protected MenuItem
        miDrucken,
        miExcelExport,
        miSuchen,
        separatorSortFit,
        sortAsc,
        sortDesc,
        sortRemove,
        spaltAnpassen,
        spaltAutoApassen;

        private System.ComponentModel.IContainer components;
        public ContextMenu contextMenu;
        public ContextMenuStrip cmsAllowAdvSuche;
        public ToolTip toolTip;
        #endregion

        #region Eigenschaften

        /// <summary>
        /// Order matters: InitializeComponent creates contextMenu, which Init and the following
        /// lines extend, and Init builds columnHeaderContextMenu before its Popup handler is
        /// attached. The search entry is left out for the obsolete virtual list, and that list gets
        /// a different print caption.
        /// </summary>
        public BaseListView()
		{
            InitializeComponent();                               
            if (DesignMode) return;                              
            // Init reads Handle, so the native window is created here, during construction.
            Init();                                 
            columnHeaderContextMenu.Popup += new EventHandler(ColumnHeaderContextMenu_Popup);

            if (!(this is FenvitoVirtualListView_OBSOLETE))
            {
                miSuchen = new MenuItem(Sprachtools.Translate("Suchen\tStrg+F"), OnSuchen) { MergeOrder = 1 };
                contextMenu.MenuItems.Add(miSuchen);
            }

            miDrucken = new MenuItem(this is FenvitoVirtualListView_OBSOLETE ? Sprachtools.Translate("Eingeschränkter Listendruck\tStrg+D") : Sprachtools.Translate("Listendruck\tStrg+D"), OnDrucken);
            miExcelExport = new MenuItem(Sprachtools.Translate("Export nach Microsoft® Excel®"), OnExcel);
            miDrucken.MergeOrder = 1;

            contextMenu.MenuItems.Add(miDrucken);
            contextMenu.MenuItems.Add(miExcelExport);
		}

        /// <summary>
        /// Scratch state of the advanced search dialog, written by backupValues. OnSuchen lets a
        /// new dialog call RecoverAllValues only when RecoverConditions[4] and RecoverConditions[2]
        /// are both true.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int[] RecoverIndexes
        { get; set; } = new int[] { -1, -1 };

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool[] RecoverConditions
        { get; set; } = new bool[5];

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string RecoverText
        { get; set; } = "";

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Color RecoverBackgroundColor
        { get; set; }

        #endregion

        #region Properties
        public new virtual ListViewItem FocusedItem
        {
            get
            {
                return base.FocusedItem;
            }
        }

        /// <summary>
        /// Items, SelectedItems and SelectedIndices wrap the base collections on first access and
        /// return the same wrapper afterwards. Code inside the class that reads the backing fields
        /// directly finds null until the property has been read once.
        /// </summary>
        public virtual ListViewItemsBase Items
        {
            get
            {
                return items == null
                    ? items = new ListViewItemsBase(base.Items)
                    : this.items;
            }
        }

        public virtual SelectedItemsBase SelectedItems
        {
            get
            {
                return selectedItems == null
                    ? selectedItems = new SelectedItemsBase(base.SelectedItems)
                    : this.selectedItems;
            }
        }
                
        public virtual SelectedIndicesBase SelectedIndices
        {
            get
            {
                return selectedIndices == null
                    ? selectedIndices = new SelectedIndicesBase(base.SelectedIndices)
                    : this.selectedIndices;
            }
        }

        /// <summary>
        /// If the base setter throws InvalidOperationException, the message is traced and AllowDrop
        /// is forced to false instead of letting the exception reach the caller.
        /// </summary>
        public override bool AllowDrop
        {
            get
            {
                return base.AllowDrop;
            }

            set
            {
                try
                {
                    base.AllowDrop = value;
                }
                catch (System.InvalidOperationException ex)
                {
                    Trace.WriteLine(ex.Message, "ZephirListView.AllowDrop");
                    base.AllowDrop = false;
                }
            }
        }

        /// <summary>
        /// Derived from HeaderStyle only: sorting counts as allowed exactly when the headers are
        /// clickable. Assigning the property changes nothing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool AllowSorting
        {
            get
            {
                return HeaderStyle == ColumnHeaderStyle.Clickable;
            }

            set
            {
            }
        }

        [DefaultValue(true)]
        public bool DruckenErmöglichen
        {
            get
            {
                return druckenErmöglichen;
            }

            set
            {
                druckenErmöglichen = value;

                // The print entry is added back to the context menu only when a user is logged in
                // and it has been removed before. Visibility is updated in every case, as long as
                // the item exists.
                if (User.Current != null && value && !contextMenu.MenuItems.Contains(miDrucken))
                {
                    contextMenu.MenuItems.Add(miDrucken);
                }

                if (miDrucken != null) miDrucken.Visible = value;
            }
        }

        /// <summary>
        /// Shadows the base property and keeps its own copy, which SelectAll reads. Assignments go
        /// to both the base list and the field, so the two stay equal as long as only this property
        /// is used.
        /// </summary>
        [DefaultValue(false)]
        public bool MultiSelect
        {
            get
            {
                return multiselect;
            }

            set
            {
                base.MultiSelect = value;
                multiselect = value;
            }
        }

        /// <summary>
        /// SortierungAbsteigend and SortierungAufsteigend are both false while akt_sortierRichtung
        /// is -1, that is, while no sort is active.
        /// </summary>
        public bool SortierungAbsteigend
        {
            get
            {
                return akt_sortierRichtung == 0;
            }
        }

        public bool SortierungAufsteigend
        {
            get
            {
                return akt_sortierRichtung == 1;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool SortOnHeaderClick
        {
            get
            {
                return sortOnHeaderClick;
            }

            set
            {
                sortOnHeaderClick = value;
            }
        }

        public bool SpalteAnpassen
        {
            get
            {
                return spaltenAnpassen;
            }

            set
            {
                spaltenAnpassen = value;
            }
        }

        [DefaultValue(true)]
        public bool SucheErmöglichen
        {
            get
            {
                return sucheErmöglichen;
            }

            set
            {
                // Without a logged-in user the assignment is dropped completely, so the field and
                // the menu keep their previous state.
                if (User.Current == null)
                    return;

                sucheErmöglichen = value;

                // The search entry is added back only if a menu exists and the entry is missing.
                // Turning search off merely hides the entry.
                if (value)
                    if (contextMenu?.MenuItems.Contains(miSuchen) == false)
                        contextMenu.MenuItems.Add(miSuchen);

                if (miSuchen != null) miSuchen.Visible = value;
            }
        }

        [DefaultValue(false)]
        public bool AdvSucheErmöglichen
        {
            get
            {
                return advancedSuche;
            }

            set
            {
                // Every assignment runs OnPrepareAdvancedSuche, so assigning true repeatedly
                // attaches the preparation handlers again each time.
                advancedSuche = value;
                OnPrepareAdvancedSuche();
            }
        }

        public int HeaderHeight
        {
            get
            {
                // In details view the top of the first visible row equals the height of the
                // header. Example: if the top item's bounds start at y 24, the result is 24.
                // Without rows, or if Bounds throws ArgumentOutOfRangeException,
                // DefaultHeaderHeight is returned.
                if (TopItem != null)
                    return TopItem.Bounds.Top;
                else if (Items.Count > 0 && Items[0] != null)
                {
                    try
                    {            
                        return Items[0].Bounds.Top;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        return DefaultHeaderHeight;
                    }
                }
                else
                    return DefaultHeaderHeight;
            }
        }

        /// <summary>
        /// Height of a row, read from the top visible item or item 0 and falling back to
        /// DefaultItemHeight. GetItemIndexAt, SetTooltips and OnMouseMove divide by this value.
        /// </summary>
        public int ItemHeight
        {
            get
            {
                if (TopItem != null)
                    return TopItem.Bounds.Height;
                else if (Items.Count > 0 && Items[0] != null)
                {
                    try
                    {                        
                        return Items[0].Bounds.Height;
                    }
                    catch (ArgumentOutOfRangeException)
                    {                        
                        return DefaultItemHeight;
                    }
                }
                else
                    return DefaultItemHeight;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(ColumnAutoSizeUseHeader)]
        public int MinColumnWidth
        {
            get
            {
                return minColumnWidth;
            }

            set
            {
                // The stored minimum is clamped to -2, but the columns are widened with the raw
                // value. Example: assigning 40 raises every narrower column, hidden ones included,
                // to 40, while assigning -5 stores -2 and leaves all widths as they are.
                minColumnWidth = value < ColumnAutoSizeUseHeader ? ColumnAutoSizeUseHeader : value;

                try
                {
                    foreach (ColumnHeader CH in Columns)
                    {
                        CH.Width = Math.Max(CH.Width, value);
                    }
                }
                catch (Exception ex)
                {
                    VerweisManager.SendeAusnahme(ex);
                }
            }
        }

        /// <summary>
        /// Physical index of the sorted column. SortBy and OnColumnClick set it, the stored sort
        /// row loads it, and SaveListViewColumns writes it as SortColumnIdx.
        /// </summary>
        [DefaultValue(0)]
        public int SortierSpalte
        {
            get;
            set;
        }

        /// <summary>
        /// Exposes the protected FontHeight of Control under a public name, hidden from designer
        /// serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ZephirFontHeight
        {
            get { return FontHeight; }
            set { FontHeight = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int[] SpaltenGeschützt
        {
            get
            {
                // The first read creates one zero entry per column.
                if (spaltenGeschützt == null)
                {
                    spaltenGeschützt = new int[Columns.Count];

                    foreach (ColumnHeader CD in Columns)
                    {
                        spaltenGeschützt[CD.Index] = 0;
                    }
                }
                else if (spaltenGeschützt.Length < Columns.Count)
                {
                    // When columns were added after the array was created, it grows to the new
                    // count while keeping the old values, and new columns get 0. It never shrinks
                    // when columns are removed.
                    int[] newSpaltenGeschützt = new int[Columns.Count];
                    Array.Copy(spaltenGeschützt, newSpaltenGeschützt, spaltenGeschützt.Length);
                    spaltenGeschützt = newSpaltenGeschützt;
                }

                return spaltenGeschützt;
            }

            set
            {
                spaltenGeschützt = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue("")]
        public string ListenDruckTitel
        {
            get
            {
                return listenDruckTitel;
            }

            set
            {
                // Null is rejected with an ArgumentNullException, so ExcelExport can use the title
                // both as DataTable name and as the default file name.
                listenDruckTitel = value ?? throw new ArgumentNullException(Sprachtools.Translate("ListenDruckTitel"));
            }
        }

        public new string Name
        {
            get
            {
                return base.Name;
            }

            set
            {
                // Null or empty names are ignored. Only a real change of name clears listViewName,
                // so the next ListViewName call builds a new persistence key.
                if (!string.IsNullOrEmpty(value))
                {
                    if (base.Name != value)
                    {
                        listViewName = null;
                    }

                    base.Name = value;
                }
            }
        }

        /// <summary>
        /// When set, ListViewName appends it in square brackets to the form part of the key, so
        /// otherwise identical list views can keep separate stored layouts.
        /// </summary>
        [DefaultValue(null)]
        public string ListViewNameSuffix
        {
            get;
            set;
        }

        /// <summary>
        /// Maps 1 to 1 and both 0 and -1 to 0, so "descending" and "not sorted" cannot be told
        /// apart here.
        /// </summary>
        public sbyte SortDirection
        {
            get
            {
                return (sbyte)(akt_sortierRichtung == 1 ? 1 : 0);
            }
        }
        #endregion

        #region Von der Zephir-ListView abgeleitete Funktionen

        #region Funktionen zur Kontextmenübelegung
        public void AddContextMenuEntry(MenuItem MI)
        {
            contextMenu.MenuItems.Add(MI);
        }

        /// <summary>
        /// Stores the search state in fixed slots: RecoverIndexes[0] and [1] take the two indices,
        /// and RecoverConditions[0] to [4] take the five flags in parameter order. OnSuchen later
        /// reads slots 2 and 4.
        /// </summary>
        public void backupValues(int SInd, int PInd, bool ChangeDir, bool WortGef, bool ReIni, bool Bypas, bool FensterWasClo, string PTex, Color BckgColor)
        {
            RecoverIndexes[0] = SInd;
            RecoverIndexes[1] = PInd;
            RecoverConditions[0] = ChangeDir;
            RecoverConditions[1] = WortGef;
            RecoverConditions[2] = ReIni;
            RecoverConditions[3] = Bypas;
            RecoverConditions[4] = FensterWasClo;
            RecoverText = PTex;
            RecoverBackgroundColor = BckgColor;
        }

        public virtual void DeleteItem(int LviIndex, bool Select = true)
        {
            // The range check reads the items field, which holds the wrapper created by the Items
            // property.
            if (LviIndex >= 0 && LviIndex < items.Count)
            {
                Items[LviIndex].Remove();
            }

            // After removal the item that moved into the freed slot is selected, or the new last
            // item. Example: with 5 items, deleting index 4 leaves 4 items and selects Math.Min(4,
            // 3) = 3; in an emptied list the index becomes -1 and SelectItem selects nothing.
            if (Select)
                SelectItem(Math.Min(LviIndex, Items.Count - 1), true);
        }

        public virtual void DeleteItem(ListViewItem LVI, bool Select = true)
        {
            DeleteItem(LVI.Index, Select);
        }

        /// <summary>
        /// Looks the item up by tag and deletes it. The result tells whether a row was removed,
        /// either through the tag or through the fallback below.
        /// </summary>
        public virtual bool DeleteItemByTag(object Tag, bool Select = true)
        {
            ListViewItem LVI = FindByTag(Tag);

            if (LVI == null)
            {
                // Fallback for the obsolete virtual list when no item carries the tag: if the list
                // reports more items than its internal list holds, the item at position
                // InternalListCount, the first one past the internal list, is deleted.
                if (Tag != null && DeleteItemNachIndex && this is FenvitoVirtualListView_OBSOLETE temp && ((ListViewItemCollection2)(object)temp.Items).Count > ((ListViewItemCollection2)(object)temp.Items).InternalListCount)
                {
                    DeleteItem(((ListViewItemCollection2)(object)temp.Items).InternalListCount);
                    return true;
                }

                return false;
            }

            DeleteItem(LVI, Select);
            return true;
        }

        /// <summary>
        /// Removes only the subscription of On_PrepareAdvancedSuche. Opening handlers it has
        /// already added to cmsAllowAdvSuche stay attached.
        /// </summary>
        public void DisableContextMenuStripAdvSuche()
        {
            OnAdvancedSucheValueChanged -= new EventHandler(On_PrepareAdvancedSuche);
        }

        public virtual void Empty()
        {
            Items.Clear();
        }

        /// <summary>
        /// Gives a list that has items but no selection a focused item: the current focused item,
        /// or else the first. Nothing gets selected. Then keyboard focus moves to the list and it
        /// becomes the active control of its form.
        /// </summary>
        public virtual void EnsureSelected()
        {
            if (Items.Count > 0 && SelectedItems.Count == 0)
            {
                if (FocusedItem != null)
                    FocusedItem.Focused = true;
                else
                    Items[0].Focused = true;
            }

            Focus();

            if (FindForm() != null)
            {
                FindForm().ActiveControl = this;
            }
        }

        /// <summary>
        /// Negative indices, such as -1 from an empty selection, are ignored instead of being
        /// passed to the base method.
        /// </summary>
        public virtual void EnsureVisible(int Index)
        {
            if (Index > -1)
            {
                base.EnsureVisible(Index);
            }
        }

        /// <summary>
        /// Builds a DataSet with one DataTable whose columns follow the display order and whose
        /// column types follow Types, converts each row's cell texts into those types, and then
        /// asks for a target file. The table is written as XML through ExcelExportXml; for the xlsx
        /// and xls choices the XML is opened through ExcelConnection, saved in the chosen format
        /// and deleted afterwards.
        /// </summary>
        public virtual void ExcelExport()
        {
            bool hadExceptions = false;                     
            // Runs before anything else, so mappings and types registered by subscribers already
            // apply to the columns built below.
            OnPrepareExcelExport_Helper();                  

            // Columns narrower than 15 pixels, including hidden columns with width 0, get no table
            // column and are left out of the export.
            int SortIconWidth = 15;                         
            DataSet insDS = new DataSet("ExcelExport");     
            DataTable insTable = new DataTable(ListenDruckTitel);

            insDS.Tables.Add(insTable);

            bool firstRow = true;
            int ColCount = 0;
            string fixCN = "", fixCN2;
            // curColumnOrder[display position] is the physical index, so walking it adds table
            // columns in on-screen order.
            int[] curColumnOrder = GetColumnOrder();
            // Maps a physical column index to its table column name. Unit columns of EINHEIT types
            // get keys at or above Columns.Count, so the row loop below never looks them up by
            // index.
            Dictionary<int, string> hashCN = new Dictionary<int, string>();
            ZephirColumnTypes nextType;
            DataColumn datacolumn;
            bool isQuantity = false;

            string sValue;

            bool isNullString;

            for (int subItemIx = 0; subItemIx < Columns.Count; subItemIx++)
            {
                int CO_ix = curColumnOrder[subItemIx];
                ColumnHeader COh = Columns[CO_ix];

                if (COh.Width >= SortIconWidth)
                {
                    // The sort arrow is stripped from the heading, and duplicate headings get a
                    // numbered suffix. Example: two visible columns both headed "Preis" become
                    // "Preis" and "Preis_1".
                    fixCN = COh.Text.Replace(C1, "").Replace(C2, "");                      
                    ColCount = 0;                                                          
                    fixCN2 = fixCN;                                                        
                    while (insTable.Columns.Contains(fixCN2))
                        fixCN2 = fixCN + "_" + ++ColCount;
                    fixCN = fixCN2;

                    hashCN.Add(CO_ix, fixCN);                                          

                    // Columns with a type other than EINHEIT get a DataTable column type from
                    // their ZephirColumnTypes value; anything unlisted becomes string.
                    if (Types != null && Types[Columns[CO_ix]] != ZephirColumnTypes.EINHEIT)
                    {
                        nextType = Types[Columns[CO_ix]];

                        switch (nextType)
                        {
                            case ZephirColumnTypes.DATE: datacolumn = insTable.Columns.Add(fixCN, typeof(DateTime)); break;
                            case ZephirColumnTypes.TIME: datacolumn = insTable.Columns.Add(fixCN, typeof(TimeSpan)); break;
                            case ZephirColumnTypes.DECIMAL:

                                bool num = true;

                                if (Items != null && Items.Count > 0)
                                {
                                    // A DECIMAL column is sampled on one row: row 0, or row 1 when
                                    // the first cell of row 0 contains the translated word "Neu"
                                    // and a second row exists. If the sample contains "=" or the
                                    // translated "Neu", the column is exported as text instead of
                                    // decimal.
                                    var temp = Items[0].SubItems[0].Text.IndexOf(Sprachtools.Translate("Neu")) != -1 && Items.Count > 1 ? Items[1].SubItems[CO_ix].Text : Items[0].SubItems[CO_ix].Text;

                                    num = temp.IndexOf("=") == -1 && temp.IndexOf(Sprachtools.Translate("Neu")) == -1;
                                }

                                if (num)

                                    datacolumn = insTable.Columns.Add(fixCN, typeof(decimal));

                                else

                                    datacolumn = insTable.Columns.Add(fixCN, typeof(string));

                                break;
                            
                            case ZephirColumnTypes.INT: datacolumn = insTable.Columns.Add(fixCN, typeof(int)); break;
                            case ZephirColumnTypes.BOOLEAN: datacolumn = insTable.Columns.Add(fixCN, typeof(bool)); break;
                            case ZephirColumnTypes.EINHEIT: datacolumn = insTable.Columns.Add(fixCN, typeof(string)); break;
                            case ZephirColumnTypes.Nummer: datacolumn = insTable.Columns.Add(fixCN, typeof(string)); break;
                            case ZephirColumnTypes.STRING: datacolumn = insTable.Columns.Add(fixCN, typeof(string)); break;
                            default: datacolumn = insTable.Columns.Add(fixCN, typeof(string)); break;
                        }
                    }
                    else if (Types != null && Types[Columns[CO_ix]] == ZephirColumnTypes.EINHEIT)
                    {
                        // An EINHEIT column becomes two table columns: a decimal value and a
                        // string unit column named after the heading without "Menge ". Example:
                        // "Menge Lager" gives "Menge Lager" and "Lager Einheit". isQuantity also
                        // lifts the sub-item count check in the row loop.
                        isQuantity = true;
                        datacolumn = insTable.Columns.Add(fixCN, typeof(decimal));

                        nextType = ZephirColumnTypes.DECIMAL;
                        string NameEinheit = fixCN.Replace("Menge ", "") + " Einheit";
                        datacolumn = insTable.Columns.Add(NameEinheit, typeof(string));

                        nextType = ZephirColumnTypes.STRING;

                        // The first unit column is keyed at Columns.Count, and each further one at
                        // the largest existing key plus one, so unit keys never collide with
                        // physical indices.
                        if (firstRow)
                        {
                            hashCN.Add(curColumnOrder.Length, NameEinheit);
                            firstRow = false;
                        }
                        else
                        {
                            int key = hashCN.Keys.Max();
                            hashCN.Add(key + 1, NameEinheit);
                        }
                    }
                    else
                    {
                        // Without Types every exported column is text.
                        datacolumn = insTable.Columns.Add(fixCN, typeof(string));

                        nextType = ZephirColumnTypes.STRING;
                    }

                    // datacolumn is the last column added, so for an EINHEIT column the "SubTyp"
                    // property lands on the unit column with STRING.
                    datacolumn.ExtendedProperties.Add("SubTyp", nextType);
                }
            }

            string temptxt = string.Empty;

            // isIList records whether the Items wrapper is a ListViewItemCollection2. If so, rows
            // are read through that type's indexer, and failures are not reported to the user.
            bool isIList = Items is ListViewItemCollection2;
            ListViewItemsBase exportItems = Items;

            try
            {
                for (int itemIx = 0; itemIx < exportItems.Count; itemIx++)
                {
                    ListViewItem LVI = isIList ? ((ListViewItemCollection2)(object)exportItems)[itemIx] : exportItems[itemIx];

                    // Empty slots and the new-entry row of an editable list are not exported.
                    if (LVI == null)
                        continue;

                    if (this is BaseEditableListView editableListView && LVI == editableListView.NeuItem)
                        continue;

                    // Without unit columns, an item with fewer sub-items than the table has
                    // columns is skipped. Example: a 4-column table drops an item with 3
                    // sub-items.
                    if (isQuantity || insTable.Columns.Count <= LVI.SubItems.Count)
                    {
                        DataRow insRow = insTable.NewRow();
                        // inscol stays 0: for tree-list items, the cell in display position 0 is
                        // rewritten in table column 0 with one dash per tree level and "| " in
                        // front. Example: level 2 and text "Teil" give "--| Teil".
                        int inscol = 0;
                        bool subitem = false;

                        for (int subItemIx = 0; subItemIx < Columns.Count; subItemIx++)
                        {
                            int CO_ix = curColumnOrder[subItemIx];

                            // Physical columns without a table column, the narrow ones, are
                            // skipped; fixCN now holds the table column name.
                            if (hashCN.TryGetValue(CO_ix, out fixCN))
                            {
                                DataColumn fixCol = insTable.Columns[fixCN];

                                if (fixCol != null)
                                {
                                    nextType = Types != null ? Types[Columns[CO_ix]] : ZephirColumnTypes.STRING;

                                    // For rows whose tag's ToString equals the given type name,
                                    // the first string cell receives the tag's TextToExcel, and
                                    // subitem makes every later cell of the row take the normal
                                    // path.
                                    if (!subitem && LVI.Tag != null && LVI.Tag.ToString() == "WaWi.Belege.Base.BestellungTextPosition" && fixCol.DataType == typeof(string))
                                    {
                                        temptxt = ((IText)LVI.Tag).TextToExcel;
                                        insRow[fixCol] = temptxt;
                                        subitem = true;
                                    }
                                    else
                                    {
                                        if (Types != null && (Types[Columns[CO_ix]] == ZephirColumnTypes.DATE || Types[Columns[CO_ix]] == ZephirColumnTypes.DATE))
                                        {
                                            // Date cells lose the sort arrows. The listed
                                            // spellings of the minimum date, the text "ddMMyyyy"
                                            // and a single "-" all become empty, so they are
                                            // written as DBNull below.
                                            sValue = LVI.SubItems[CO_ix].Text.Replace(C1, "").Replace(C2, "");

                                            switch (sValue)
                                            {
                                                case "0001-01-01":
                                                case "0001/01/01":
                                                case "01.01.0001":
                                                case "0001-01-01 00:00:00":
                                                case "0001/01/01 00:00:00":
                                                case "01.01.0001 00:00:00":
                                                case "ddMMyyyy":
                                                case "01.01.0001 00:00: 00":
                                                    isNullString = true;
                                                    break;
                                                default:
                                                    isNullString = false;
                                                    break;
                                            }

                                            temptxt = isNullString ? "" : LVI.SubItems[CO_ix].Text.Replace(C1, "").Replace(C2, "");

                                            if (temptxt == "-")
                                                temptxt = "";
                                        }
                                        else
                                            temptxt = LVI.SubItems[CO_ix].Text;

                                        // Empty text becomes DBNull whatever the column type.
                                        if (temptxt == "")
                                        {
                                            insRow[fixCol] = DBNull.Value;
                                        }
                                        else if (fixCol.DataType == typeof(bool))
                                        {
                                            // Booleans are read from the raw sub-item text: "0"
                                            // gives false, and any other non-empty text gives
                                            // true.
                                            insRow[fixCol] = LVI.SubItems[CO_ix].Text == "0" ? false : true;
                                        }
                                        else if (fixCol.DataType == typeof(TimeSpan))
                                        {
                                            try
                                            {
                                                // Only the part after the first space is kept when
                                                // there is one. Example: "x 13:45" gives "13:45",
                                                // while a text without spaces is passed on unchanged
                                                // and the DataRow converts it.
                                                string[] ew_zeit = temptxt.Split(' ');
                                                insRow[fixCol] = ew_zeit.Length == 1 ? ew_zeit[0] : ew_zeit[1];
                                            }
                                            catch
                                            {
                                                insRow[fixCol] = DBNull.Value;
                                            }
                                        }
                                        else if (fixCol.DataType == typeof(decimal) && nextType != ZephirColumnTypes.EINHEIT)
                                        {
                                            // "..." and "…" are exported as 0. Other text loses
                                            // "%", every "." and the currency code, or the short
                                            // currency name when no code is set, before
                                            // Convert.ToDecimal parses it with the current
                                            // culture. Example: "1.234,50%" becomes "1234,50".
                                            isNullString = temptxt == "..." || temptxt == "…";

                                            if (isNullString)
                                                insRow[fixCol] = 0;
                                            else
                                            {
                                                temptxt = temptxt.Replace("%", "");
                                                temptxt = temptxt.Replace(".", "");
                                                temptxt = Mandant.Current.Währung.WKZ == "" ? temptxt.Replace(Mandant.Current.Währung.Kurzbez, "") : temptxt.Replace(Mandant.Current.Währung.WKZ, "");

                                                insRow[fixCol] = Convert.ToDecimal(temptxt);
                                            }
                                        }
                                        else if (fixCol.DataType == typeof(decimal) && nextType == ZephirColumnTypes.EINHEIT)
                                        {
                                            isNullString = temptxt == "..." || temptxt == "…";

                                            if (isNullString)
                                                insRow[fixCol] = 0;
                                            else
                                            {
                                                int INx = temptxt.IndexOf(' ');

                                                if (INx != -1)
                                                {
                                                    if (fixCN.Contains("Menge") || fixCN.Contains("Gewicht") || fixCN.Contains("gewicht"))
                                                    {
                                                        string firstpart = temptxt.Substring(0, INx);
                                                        string einheit = temptxt.Substring(INx + 1);
                                                        string ColumnName = fixCN.Replace("Menge ", "") + " Einheit";

                                                        insRow[ColumnName] = einheit;

                                                        temptxt = firstpart;
                                                    }
                                                }

                                                temptxt = temptxt.Replace("%", "");
                                                temptxt = temptxt.Replace(".", "");
                                                temptxt = Mandant.Current.Währung.WKZ == "" ? temptxt.Replace(Mandant.Current.Währung.Kurzbez, "") : temptxt.Replace(Mandant.Current.Währung.WKZ, "");

                                                insRow[fixCol] = Convert.ToDecimal(temptxt);
                                            }
                                        }
                                        else if (fixCol.DataType == typeof(DateTime))
                                        {

                                            DateTime ew_datum = DateTime.MinValue;

                                            if (!string.IsNullOrEmpty(temptxt))
                                            {
                                                // Parsed with DateTime.Parse under the current
                                                // culture. A text that cannot be parsed throws, and
                                                // the catch below then abandons the whole export.
                                                ew_datum = DateTime.Parse(temptxt);
                                            }

                                            insRow[fixCol] = ew_datum;
                                        }
                                        else if (Excelmapping.Count > 0 && Excelmapping.ContainsKey(CO_ix))
                                        {
                                            // The first pair whose number, as text, equals the
                                            // cell text supplies the exported text. Example: a
                                            // mapping pair 2/"Offen" turns the cell text "2" into
                                            // "Offen". Text without a matching pair is exported
                                            // unchanged.
                                            bool hasValue = false;

                                            foreach (var item in Excelmapping[CO_ix])
                                                if (item.Zahl.ToString() == temptxt)
                                                {
                                                    insRow[fixCol] = item.Wert;
                                                    hasValue = true;
                                                    break;
                                                }

                                            if (!hasValue) insRow[fixCol] = temptxt;
                                        }
                                        else
                                        {
                                            insRow[fixCol] = temptxt;
                                        }

                                        ///TreeList hierarchisch darstellen
                                        if (LVI is TreeListViewItem tlvi && subItemIx == 0)
                                            insRow[inscol] = new string('-', tlvi.Level) + "| " + insRow[fixCol].ToString();
                                    }

                                }
                            }
                        }
                        insTable.Rows.Add(insRow);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while building rows stops the export before the save dialog. A
                // message is shown only when the items are not a ListViewItemCollection2.
                if (!isIList)
                    VerweisManager.SendeAusnahme(ex, Sprachtools.Translate("Fehler beim Exportieren der Listendaten nach Microsoft® Office Excel®.\r\n\r\nUrsache: {0}\r\n({1})", ex.GetType().ToString(), ex.Message));

                hadExceptions = true;
            }

            if (!hadExceptions)
            {
                // protect starts as false and nothing here changes it, so the XML is written
                // unprotected and the protection branch below is not entered.
                var protect = false;

                using (SaveFileDialog SFD = new SaveFileDialog()
                {
                    Filter = "Microsoft® Excel® (*.xlsx)|*.xlsx|Microsoft® Excel® (*.xls)|*.xls|Microsoft® Excel® XML (*.xml)|*.xml",
                    DefaultExt = "xlsx",
                    FileName = ListenDruckTitel
                })
                {
                    if (SFD.ShowDialog(this) == DialogResult.OK)
                    {
                        ExcelConnection IEC = null;

                        try
                        {
                            string XLSFilename = SFD.FileName;
                            // The XML is written next to the chosen file: "Liste.xlsx" gives
                            // "Liste.xlsx.xml", while a name already ending in ".xml" is used as
                            // it is.
                            string XMLFilename = XLSFilename + (XLSFilename.EndsWith(".xml") ? "" : ".xml");

                            ExcelExportXml.DatenexportExcelXML(insDS, XMLFilename, protect);

                            // With the XML filter (index 3) the XML itself is the result, and the
                            // method returns without conversion or success message.
                            if (SFD.FilterIndex == 3) return;

                            IEC = new ExcelConnection(XMLFilename, false);

                            if (protect)
                            {
                                IEC.SheetsSchützen();
                                IEC.SheetsObersteZeileEinfrieren();
                            }

                            // Filter index 1 (xlsx) and 2 (xls) are passed on as the format
                            // argument of SaveWorkBook.
                            if (SFD.FilterIndex == 1)
                                IEC.SaveWorkBook(XLSFilename, 1);
                            else if (SFD.FilterIndex == 2)
                                IEC.SaveWorkBook(XLSFilename, 2);

                            // The connection is closed and cleared so the finally block does not
                            // close it again. The temporary XML is deleted only on this success
                            // path.
                            IEC.Close();
                            IEC = null;
                            File.Delete(XMLFilename);

                            VerweisManager.SendeNachricht(Sprachtools.Translate("Die Liste wurde erfolgreich nach Excel exportiert."), Sprachtools.S_Hinweis);

                            return;
                        }
                        catch (COMException COMex)
                        {
                            // COM failures are reported as a failed connection to Excel; other
                            // exceptions are reported with their own message. In both cases the
                            // temporary XML file stays on disk.
                            VerweisManager.SendeAusnahme(COMex, Sprachtools.Translate("Es konnte keine Verbindung mit Microsoft® Office Excel® hergestellt werden.\r\rUrsache: COM-Exception\r({0})", COMex.Message));
                        }
                        catch (Exception ex)
                        {
                            VerweisManager.SendeAusnahme(ex, ex.Message);
                        }
                        finally
                        {
                            IEC?.Close();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Collects name-to-header pairs from instance fields of type ColumnHeader, keyed by field
        /// name, and from the first List&lt;ColumnHeader&gt; field, keyed by each header's Name.
        /// Headers not currently in Columns are ignored. Any exception is traced, and whatever had
        /// been collected until then is returned.
        /// </summary>
        protected ZDictionary<string, ColumnHeader> ExtractColumnNames()
        {
            ZDictionary<string, ColumnHeader> columnNames = new ZDictionary<string, ColumnHeader>();

            try
            {
                // GetFields on the runtime type returns public fields of the whole hierarchy but
                // private fields only of the most derived type, which is why the base type is
                // scanned separately below.
                foreach (FieldInfo FI in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (FI.FieldType.Equals(typColumnHeader))
                    {
                        ColumnHeader CH = (ColumnHeader)FI.GetValue(this);

                        if (Columns.IndexOf(CH) > -1)
                        {
                            columnNames.Add(FI.Name, CH);
                        }
                    }
                    else if (FI.FieldType.Equals(typListColumnHeader))
                    {
                        foreach (ColumnHeader CH in (List<ColumnHeader>)FI.GetValue(this))
                        {
                            if (Columns.IndexOf(CH) > -1)
                            {
                                columnNames.Add(CH.Name, CH);
                            }
                        }

                        // Only the first List<ColumnHeader> field is read; the scan ends there,
                        // even if later fields hold more headers.
                        break;
                    }
                }

                // A partial match, fewer names than columns, is discarded and the direct base type
                // is scanned instead. If that scan finds nothing, the result is empty.
                if (columnNames.Count > 0 && columnNames.Count < Columns.Count)
                {
                    columnNames.Clear();

                    foreach (FieldInfo FI in GetType().BaseType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (FI.FieldType.Equals(typColumnHeader))
                        {
                            ColumnHeader CH = (ColumnHeader)FI.GetValue(this);

                            if (Columns.IndexOf(CH) > -1)
                            {
                                columnNames.Add(FI.Name, CH);
                            }
                        }
                        else if (FI.FieldType.Equals(typListColumnHeader))
                        {
                            foreach (ColumnHeader CH in (List<ColumnHeader>)FI.GetValue(this))
                            {
                                if (Columns.IndexOf(CH) > -1)
                                {
                                    columnNames.Add(CH.Name, CH);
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

            return columnNames;
        }
        /// <summary>
        /// Finds names through the container instead: it climbs from Parent until it finds a
        /// control with a field named like this list that holds this instance, and then takes that
        /// control's ColumnHeader fields as names. Lookup failures, including having no parent, are
        /// traced and yield an empty result.
        /// </summary>
        private ZDictionary<string, ColumnHeader> ExtractColumnNamesEx()
        {
            string _tempname = Name;

            bool longAssignedName = false;
            // For these two names the field is looked up as "lvBelege". The temporary rename goes
            // through the Name setter, which also clears the cached listViewName.
            bool nameattemp = Name == "lvBelegeVK" || Name == "lvBelegeEK";

            if (nameattemp)
            {
                _tempname = Name;
                Name = "lvBelege";
                longAssignedName = true;
            }

            ZDictionary<string, ColumnHeader> columnNames = new ZDictionary<string, ColumnHeader>();

            try
            {
                FieldInfo FI;
                Control CTRL = Parent;
                Type CHType = typeof(ColumnHeader);

                do
                {
                    FI = CTRL.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                    if (FI != null && FI.GetValue(CTRL).Equals(this))
                    {
                        foreach (FieldInfo FI2 in CTRL.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            if (FI2.FieldType.Equals(CHType))
                            {
                                ColumnHeader CH = (ColumnHeader)FI2.GetValue(CTRL);

                                if (Columns.IndexOf(CH) > -1)
                                {
                                    columnNames.Add(FI2.Name, CH);
                                }
                            }
                        }
                    }

                    // The climb stops at the first container that produced names; otherwise it
                    // continues up to the top-level control.
                    if (columnNames.Count > 0)
                        break;

                    CTRL = CTRL.Parent;
                }
                while (CTRL != null);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "ZephirListView.ExtractColumnNames2");
            }

            // The original name is restored even when the search failed, because the catch block
            // does not return.
            if (longAssignedName)
                Name = _tempname;

            return columnNames;
        }

        public virtual ListViewItem FindByTag(object Tag)
        {
            foreach (ListViewItem LVI in Items)
            {
                // A linear search returning the first match. A null tag matches the first item
                // whose Tag is null; otherwise Tag.Equals decides, called on the item's tag.
                if ((Tag == null && LVI.Tag == null) || (LVI.Tag != null && LVI.Tag.Equals(Tag)))
                    return LVI;
            }

            return null;
        }

        /// <summary>
        /// Gibt den Header-Index an den angegebenen Koordinaten zurück. Die Funktion basiert auf einem
        /// Win32-API-Aufruf.
        /// </summary>
        /// <param name="PointOfClient">Die client-abhängigen Koordinaten, für die der Index gesucht wird.
        /// </param>
        /// <returns>Der Header-Index an den angegebenen Koordinaten.</returns>
        /// <seealso cref="APIsStructs.LVHITTESTINFO"/>
        public int GetColumnHeaderIndexAt(Point PointOfClient)
        {
            // Sends the list-view sub-item hit test (LVM_FIRST + 57) with the point filled into
            // LVHITTESTINFO. The native control writes the hit sub-item, a physical column index,
            // into iSubItem.
            const int LVM_SUBITEMHITTEST = LVM_FIRST + 57;

            APIsStructs.LVHITTESTINFO LVH_Info = new APIsStructs.LVHITTESTINFO();
            LVH_Info.pt = new APIsStructs.POINTAPI(PointOfClient);
            APIsUser32.SendMessage(this.Handle, LVM_SUBITEMHITTEST, 0, ref LVH_Info);

            return LVH_Info.iSubItem;
        }

        /// <summary>
        /// Adds the vertical scroll position to the number of whole rows between the header and the
        /// point. Example: scroll position 10, point y 70, header 24 and row height 19 give 10 + 46
        /// / 19 = 12. Points inside the header give the scroll position itself, because integer
        /// division truncates toward zero.
        /// </summary>
        public int GetItemIndexAt(Point P)
        {
            return ScrollBarOffsetY() + (P.Y - HeaderHeight) / ItemHeight;
        }

        /// <summary>
        /// Gibt die Spaltenordnung zurück. Die Funktion basiert auf einem Win32-API-Aufruf.
        /// </summary>
        /// <returns>Ein Array mit den Indizes der Spalten in der entsprechender Ordnung.</returns>
        /// <seealso cref="SendMessage(IntPtr, int, int, int[])"/> <seealso cref="LVM_GETCOLUMNORDERARRAY"/>
        public int[] GetColumnOrder()
        {
            // Inverts DisplayIndex so that the array is indexed by display position and holds
            // physical indices. Example: three columns with DisplayIndex 2, 0, 1 give {1, 2, 0}.
            int[] order = new int[Columns.Count];
            foreach (ColumnHeader CH in Columns) order[CH.DisplayIndex] = CH.Index; // wie LVM_GETCOLUMNORDERARRAY, auch unter Mono
            return order;
        }

        /// <summary>
        /// Returns each column's name with either its display position (virtualindex true) or its
        /// physical index. When several names point to the same column, the last one wins.
        /// </summary>
        public Dictionary<string, int> GetColumnIndexByName(bool virtualindex)
        {
            Dictionary<string, int> retval = new Dictionary<string, int>();
            ZDictionary<string, ColumnHeader> columnNames = ExtractColumnNamesOrText();

            int i = 0;
            var ind = "";

            foreach (ColumnHeader C in Columns)
            {
                foreach (string key in columnNames.Keys)
                {
                    if (columnNames[key].Index == C.Index)
                    {
                        ind = key;
                    }
                }

                // The value comes from Columns[i], which is the same column as C because i counts
                // along the loop.
                if (virtualindex)
                    retval.Add(ind, Columns[i].DisplayIndex);
                else
                    retval.Add(ind, Columns[i].Index);

                i++;
            }

            return retval;
        }

        /// <summary>
        /// Gibt ein Array mit den Breiten der einzelnen Spalten zurück.
        /// </summary>
        /// <returns>Ein Array mit den Spaltenbreiten.</returns>
        public int[] GetColumnWidths()
        {
            // The cache is reallocated only when the column count changes. Zero-width columns keep
            // their previous entry, so a column that was 80 wide and then hidden still reports 80.
            // The shared array itself is returned, not a copy.
            if (columnWidths == null || columnWidths.Length != Columns.Count)
                columnWidths = new int[Columns.Count];

            for (int columnIx = 0; columnIx < Columns.Count; columnIx++)
            {
                if (Columns[columnIx].Width != 0)
                    columnWidths[columnIx] = Columns[columnIx].Width;
            }

            return columnWidths;
        }

        /// <summary>
        /// Returns an array that contains the visibility of each column, derived from the column widths.
        /// </summary>
        /// <returns>An array that contains the visibility of each column.</returns>
        public bool[] GetColumnVisibilities()
        {
            // A column counts as visible exactly when its width is not 0. A new array is built on
            // every call, so writes into the result do not affect anything.
            bool[] visibilities = new bool[Columns.Count];

            for (int i = 0; i < Columns.Count; i++)
            {
                visibilities[i] = Columns[i].Width != 0;
            }

            return visibilities;
        }

        /// <summary>
        /// Returns names indexed by physical column; columns without a name stay null.
        /// </summary>
        public string[] GetColumnName()
        {
            string[] columnnames = new string[Columns.Count];
            ZDictionary<string, ColumnHeader> columnNames = ExtractColumnNamesOrText();

            foreach (string key in columnNames.Keys)
            {
                columnnames[columnNames[key].Index] = key;
            }

            return columnnames;
        }

        /// <summary>
        /// Tries the fields of this control and then the container's fields. If neither yields a
        /// name, each heading text, without a leading arrow, becomes the name of its column.
        /// </summary>
        private ZDictionary<string, ColumnHeader> ExtractColumnNamesOrText()
        {
            ZDictionary<string, ColumnHeader> columnNames = ExtractColumnNames();

            if (columnNames.Count == 0)
                columnNames = ExtractColumnNamesEx();

            if (columnNames.Count == 0)
            {
                foreach (ColumnHeader C in Columns)
                {
                    if (C.Text.StartsWith(C1) || C.Text.StartsWith(C2))
                        columnNames.Add(C.Text.Substring(2), C);
                    else
                        columnNames.Add(C.Text, C);
                }
            }

            return columnNames;
        }

        public void HideColumns(params ColumnHeader[] CD)
        {
            foreach (ColumnHeader CH in CD)
            {
                HideColumn(CH);
            }
        }

        public void HideColumn(ColumnHeader CD)
        {
            HideColumn(CD, false);
        }

        /// <summary>
        /// Ändert die Breite der Spalte in '0' um die Spalte unsichtbar zu machen.
        /// </summary>
        /// <param name="CD">Die Spalte, die versteckt werden soll.</param>
        public void HideColumn(ColumnHeader CD, bool Silent)
        {
            // Loads the stored layout first, unless Silent or already loaded, so a later load
            // cannot undo the hiding. The width before hiding stays in the GetColumnWidths cache
            // for ShowColumn.
            if (!Silent && !userSettingsLoaded)
                SetListViewColumns();

            int i = CD.Index;
            Columns[i].Width = 0;

            bool[] visibilities = GetColumnVisibilities();

            visibilities[i] = false;

            // Only the virtual hook runs here; bColumnWasChanged is not set, so this hiding alone
            // does not trigger a save.
            OnColumnOrderChanged();
        }

        /// <summary>
        /// Adds widths in physical column order, starting at x 0, until the running sum reaches the
        /// point. Example: widths 50 and 80 give 1 for x 60 and 2, the column count, for x 200.
        /// </summary>
        private int Hittest(Point P)
        {
            int columnIndex = 0, x = 0;

            foreach (ColumnHeader CH in Columns)
            {
                x += CH.Width;

                if (P.X <= x)
                    break;

                columnIndex++;
            }

            return columnIndex;
        }

        private void Init()
        {
            // Details view is set before the header handle is fetched, because only this view has
            // column headers.
            View = View.Details;

            HeaderHandle = APIsUser32.GetDlgItem(Handle, 0);
            columnHeaderContextMenu = new ContextMenu();

            sortAsc = new MenuItem(Sprachtools.Translate("Aufsteigend sortieren"), Sort_Ascending);
            sortDesc = new MenuItem(Sprachtools.Translate("Absteigend sortieren"), Sort_Descending);
            sortRemove = new MenuItem(Sprachtools.Translate("Sortierung abschalten"), Sort_Remove);

            spaltAnpassen = new MenuItem(Sprachtools.Translate("Spalten anpassen.."), Spalten_Anpassen);
            spaltAutoApassen = new MenuItem(Sprachtools.Translate("Spalten automatisch anpassen"), Spalten_AutoAnpassen);

            separatorSortFit = new MenuItem("-");

            columnHeaderContextMenu.MenuItems.Add(sortAsc);
            columnHeaderContextMenu.MenuItems.Add(sortDesc);
            columnHeaderContextMenu.MenuItems.Add(sortRemove);
            columnHeaderContextMenu.MenuItems.Add(separatorSortFit);

            // The column editor entry is offered only when a user is logged in; the auto-fit entry
            // is added in every case.
            if (User.Current != null)
            {
                columnHeaderContextMenu.MenuItems.Add(spaltAnpassen);
            }

            columnHeaderContextMenu.MenuItems.Add(spaltAutoApassen);

            user = User.Current;
            // Falls back to the process-wide connection when there is no user or the user has no
            // connection.
            dbConn = user?.Datenbankverbindung ?? DbConnection.Current;
        }

        /// <summary>
        /// Each call adds another subscription, so calling it twice runs On_PrepareAdvancedSuche
        /// twice per raise.
        /// </summary>
        public void InitAdvSucheHandler()
        {
            OnAdvancedSucheValueChanged += new EventHandler(On_PrepareAdvancedSuche);
        }

        /// <summary>
        /// Replaces the export entry with a new instance at the end of the menu set in ContextMenu.
        /// The method does nothing when no export item exists.
        /// </summary>
        public void InitMenuItemExcelExport()
        {
            if (miExcelExport == null)
                return;

            if (ContextMenu.MenuItems.Contains(miExcelExport))
                ContextMenu.MenuItems.Remove(miExcelExport);

            miExcelExport = new MenuItem(Sprachtools.Translate("Export nach Microsoft® Excel®"), OnExcel);

            ContextMenu.MenuItems.Add(miExcelExport);
        }

        /// <summary>
        /// Clears the selection and appends an item with one empty text per column, so every column
        /// already has a sub-item for SetSubItem and the comparers.
        /// </summary>
        public virtual ListViewItem InsertNewItem(object Tag, bool Select = true)
        {
            UnselectAll();

            ListViewItem LVI = new ListViewItem(new string[Columns.Count])
            {
                Tag = Tag
            };

            Items.Add(LVI);

            if (Select)
                SelectItem(LVI.Index);

            return LVI;
        }

        public virtual void ListenDruck()
        {
            // Calls the static method ListViewDrucken of the class FormularModul.ListViewDruck in
            // the forms module by name, passing this list.
            ObjectSupport.InvokeStaticMethod(Dlls.Forms_Basis_Formulare, "FormularModul.ListViewDruck", "ListViewDrucken", new object[] { this });
        }

        /// <summary>
        /// Builds the persistence key: the form part (form type name, or a name derived from the
        /// call stack) followed by "." and the control name, or "$" and the type name for unnamed
        /// controls. Example: list "lvKunden" on form type "App.KundenForm" gives
        /// "App.KundenForm.lvKunden". The result is cached in this instance's field whichever list
        /// is passed.
        /// </summary>
        public string ListViewName(ListView LV)
        {
            // Keys shorter than 4 characters are not reused and are rebuilt on each call.
            if (listViewName == null || listViewName.Length < 4)
            {
                string secondpart = "";
                string firstpart = string.IsNullOrEmpty(LV.Name) ? "$" + LV.GetType().FullName : "." + LV.Name;

                try
                {
                    Form fo = LV.FindForm();

                    if (fo != null)
                    {
                        // A control already placed on a form uses that form's full type name, and
                        // the stack walk is skipped.
                        secondpart = fo.GetType().FullName;
                    }
                    else
                    {
                        string stackname;
                        string vormodulsname = "";

                        // Without a form, the call stack is searched for a constructor of a type
                        // that derives from Form or MdiToolbarForm. This covers controls whose
                        // form is still under construction.
                        StackTrace ST = new StackTrace();
                        bool formfound = false;

                        foreach (StackFrame SF in ST.GetFrames())
                        {
                            stackname = "";
                            MethodBase MB = SF.GetMethod();

                            // Walking up the declaring type's bases, each level's short name is
                            // prepended. Reaching a type whose base is one of the two form types
                            // prepends the reflected type's full name instead and ends the walk.
                            if (MB.IsConstructor)
                            {
                                for (Type FoundType = MB.DeclaringType; FoundType != null; FoundType = FoundType.BaseType)
                                {
                                    if (FoundType.Equals(ZeBaFo) || FoundType.Equals(SyWiFoFo))
                                    {
                                        formfound = true;
                                        break;
                                    }
                                    else if (FoundType.BaseType != null && (FoundType.BaseType.Equals(ZeBaFo) || FoundType.BaseType.Equals(SyWiFoFo)))
                                    {
                                        stackname = MB.ReflectedType.FullName + ":" + stackname;
                                        formfound = true;
                                        break;
                                    }

                                    stackname = FoundType.Name + ":" + stackname;
                                }
                            }

                            if (formfound)
                            {
                                vormodulsname = "";

                                // The names of all parent controls, outermost first, are joined
                                // with ':' and appended after the type part.
                                for (Control tempLinkedCtrl = LV.Parent; tempLinkedCtrl != null; tempLinkedCtrl = tempLinkedCtrl.Parent)
                                {
                                    vormodulsname = tempLinkedCtrl.Name + ":" + vormodulsname;
                                }

                                secondpart = stackname + vormodulsname.TrimEnd(':');
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    // Failures during the search are only traced, and the key is built from
                    // whatever form part was found, possibly empty.
                    Trace.WriteLine("Kein Form für '" + $"{firstpart} / {LV.GetType()}" + "' gefunden!", "ZLV$");
                }

                if (ListViewNameSuffix != null)
                    secondpart = secondpart + "[" + ListViewNameSuffix + "]";

                // Keys longer than 100 characters are shortened: "=" plus a Base64 RIPEMD-160 hash
                // of the form part is put in front, then the text is cut so the whole key is 100
                // characters. Example: with ".lvX" (4 characters) the form part keeps 96
                // characters, namely "=", the 28-character hash and the first 67 original
                // characters.
                if ((secondpart + firstpart).Length > 100)
                {
                    try
                    {
                        MemoryStream MS = new MemoryStream();
                        BinaryWriter BW = new BinaryWriter(MS, Encoding.Default);

                        // BinaryWriter writes the string with a length prefix in the default
                        // encoding, so the hash covers those bytes rather than the bare
                        // characters.
                        BW.Write(secondpart);
                        BW.Flush();

                        ripemd160.Initialize();
                        secondpart = "=" + Convert.ToBase64String(ripemd160.ComputeHash(MS.ToArray())) + secondpart;

                        BW.Close();
                    }
                    catch
                    {
                    }

                    // Math.Max(0, …) keeps the cut length valid when the control-name part alone
                    // already reaches 100 characters.
                    secondpart = secondpart.Substring(0, Math.Min(secondpart.Length, Math.Max(0, 100 - firstpart.Length)));
                }

                listViewName = secondpart + firstpart;
            }

            return listViewName;
        }

        public bool Laden_CustomSortierSpalte(DbConnection DBC)
        {
            return Load_CustomSortColumn(DBC, false);
        }
        /// <summary>
        /// Reads the stored sort column and direction for this key and profile, then either sorts
        /// (Sortieren) or only draws the heading arrow. Returns true only when a stored row was
        /// found. Once a row has been found, later calls skip the database, optionally re-sort and
        /// return false.
        /// </summary>
        public bool Load_CustomSortColumn(DbConnection DBC, bool Sortieren)
        {
            if (bColSort_Loaded)
            {
                if (Sortieren)
                    SortBy();

                return false;
            }

            bool hadExceptions = false;

            try
            {
                string listViewName = ListViewName(this);

                if (DBC!= null && user!=null && listViewName != null)
                {
                    // Remembers whether DBC had exceptions enabled before the query; the finally
                    // block enables them again in that case.
                    hadExceptions = DBC.ExceptionsEnabled;

                    using (DataReaderEx dr = DBC.getResultReaderEx("SELECT s.SortColumnIdx,s.bAsc FROM listviews l,listviewcolumnsort s WHERE l.aName=" + DbTools.ValueToDBValue(listViewName) + $" AND l.ListViewID=s.ListViewID AND s.ProfileID={user.ProfileID}"))
                    {
                        bColSort_Loaded = true;

                        if (dr.Read())
                        {
                            SortierSpalte = dr.GetInt32(0);
                            akt_sortierRichtung = dr.GetSByte(1);

                            if (Sortieren)
                                SortBy();
                            else
                                SetSortedColumnImage(SortierSpalte, akt_sortierRichtung, false);

                            return true;
                        }
                    }
                }

                bColSort_Loaded = false;

                return false;
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.Message, "ZLV");   
                return false;
            }
            finally
            {
                if (hadExceptions)
                    DBC.EnableExceptions();
            }
        }

        /// <summary>
        /// Makes sure the listviews row exists and rebuilds this profile's listviewcolumnindices
        /// rows so that every named column has one with a dense VirtualIndex. Returns the rebuilt
        /// table, or null when the work is skipped or fails. It is skipped unless Force is set or
        /// the key is not yet recorded in user.ListViews_HT.
        /// </summary>
        private ZephirDataTable Load_ListViewDataTable(string SListViewID, bool Force)
        {
            ZephirDataTable zdt = null;

            if (Force || !user.ListViews_HT.ContainsKey(ListViewName(this)))
            {
                try
                {
                    int ListViewID;
                    Parameter p = new Parameter("aName", ListViewName(this));

                    if (string.IsNullOrEmpty(SListViewID))
                    {
                        // Without a given id, the list-view id is looked up by name.
                        object o = dbConn.getScalar("SELECT ListViewID FROM listviews WHERE aName=?", p);

                        if (o != null)
                            SListViewID = o.ToString();
                    }

                    if (string.IsNullOrEmpty(SListViewID))
                    {
                        // Exceptions are enabled before the insert so that a concurrent insert of
                        // the same name surfaces as ZephirDuplicateEntryException; the id is then
                        // read back.
                        dbConn.EnableExceptions();

                        try
                        {
                            ListViewID = dbConn.InsertValues_ID("listviews", p);
                            SListViewID = ListViewID.ToString();
                        }
                        catch (DatabaseLibrary.ZephirDuplicateEntryException)
                        {
                            SListViewID = dbConn.gettext("SELECT ListViewID FROM listviews WHERE aName=?", p);
                            ListViewID = Convert.ToInt32(SListViewID);
                        }
                    }
                    else
                        ListViewID = Convert.ToInt32(SListViewID);

                    if (string.IsNullOrEmpty(SListViewID))
                        return null;

                    ZDictionary<string, ColumnHeader> columnNames;

                    // Only the exact obsolete virtual list type prefers the container's field
                    // names; all other types try their own fields first.
                    if (GetType().Equals(typeof(FenvitoVirtualListView_OBSOLETE)))
                    {
                        columnNames = ExtractColumnNamesEx();

                        if (columnNames.Count == 0)
                            columnNames = ExtractColumnNames();
                    }
                    else
                    {
                        columnNames = ExtractColumnNames();

                        if (columnNames.Count == 0)
                            columnNames = ExtractColumnNamesEx();
                    }

                    if (columnNames.Count == 0)
                        Trace.WriteLine("<KEINE Spaltennamen!!!>");

                    if (columnNames.Count > 0)
                    {
                        ZephirDataTable ldt = new ZephirDataTable(dbConn, "listviewcolumnindices", $"SELECT * FROM listviewcolumnindices WHERE ListViewID={SListViewID} AND ProfileID={user.ProfileID}", new[] { new DatabaseLibrary.ColumnDescriptor("oldVIndex", "int") }, new string[] { "ListViewID", "PhysicalIndex" });

                        int ProfileIDOrdinal = ldt.GetOrdinal("ProfileID");
                        int ListViewIDOrdinal = ldt.GetOrdinal("ListViewID");
                        int PIOrdinal = ldt.GetOrdinal("PhysicalIndex");
                        int VIOrdinal = ldt.GetOrdinal("VirtualIndex");
                        int bVisibleOrdinal = ldt.GetOrdinal("bVisible");
                        int WidthOrdinal = ldt.GetOrdinal("Width");
                        int ListViewNameOrdinal = ldt.GetOrdinal("aName");

                        // When the stored row count equals the column count, the stored rows are
                        // taken over as they are. Otherwise stored names keep their values and
                        // missing names get new rows.
                        bool rowsCompleted = ldt.RowCount == Columns.Count;

                        // zdt starts as an empty copy of the stored table's structure and receives
                        // the rebuilt rows.
                        zdt = ldt.CreateTemplate(dbConn);

                        Dictionary<string, int> hashCN = new Dictionary<string, int>();

                        if (!rowsCompleted)
                        {
                            int colxisexist = 0;

                            ZephirDataTable vdt = ldt.CreateTemplate(dbConn);

                            foreach (string name in columnNames.Keys)
                            {
                                ColumnHeader COh = columnNames[name];

                                // A name that already has a row keeps its stored VirtualIndex,
                                // visibility and width, but gets the column's current physical
                                // index.
                                if (ldt.LocateEx("aName", name))
                                { // Vorhandene Datensätze aktualisieren

                                    zdt.AddRow();
                                    zdt[ListViewIDOrdinal] = ListViewID;
                                    zdt[PIOrdinal] = COh.Index;
                                    zdt[ListViewNameOrdinal] = name;
                                    zdt[ProfileIDOrdinal] = user.ProfileID;
                                    zdt[VIOrdinal] = ldt.GetInt32(VIOrdinal);
                                    zdt[bVisibleOrdinal] = ldt.GetInt32(bVisibleOrdinal);
                                    zdt[WidthOrdinal] = ldt.GetInt32(WidthOrdinal);
                                    hashCN.Add(name, ldt.GetInt32(VIOrdinal));

                                    colxisexist++;
                                }

                                else
                                { // Neue Datensätze in temporäre Tabelle
                                    // Names without a stored row are collected in vdt first as
                                    // visible, with their current width, so they can be numbered
                                    // after all existing names.
                                    vdt.AddRow();
                                    vdt[ListViewNameOrdinal] = name;
                                    vdt[bVisibleOrdinal] = 1;
                                    vdt[WidthOrdinal] = COh.Width;

                                }
                            }

                            foreach (ZephirDataRow row in vdt)
                            {
                                zdt.AddRow();
                                zdt[ListViewIDOrdinal] = ListViewID;
                                zdt[PIOrdinal] = columnNames[row.GetString(ListViewNameOrdinal)].Index;
                                zdt[ListViewNameOrdinal] = row.GetString(ListViewNameOrdinal);
                                zdt[ProfileIDOrdinal] = user.ProfileID;
                                // New columns continue the numbering after the existing rows.
                                // Example: 3 stored names and 2 new columns give the new ones
                                // VirtualIndex 3 and 4.
                                zdt[VIOrdinal] = colxisexist;
                                zdt[bVisibleOrdinal] = row.GetInt32(bVisibleOrdinal);
                                zdt[WidthOrdinal] = row.GetInt32(WidthOrdinal);
                                hashCN.Add(row.GetString(ListViewNameOrdinal), colxisexist);

                                colxisexist++;
                            }
                        }
                        else
                        {
                            foreach (string name in columnNames.Keys)
                            {
                                if (ldt.LocateEx("aName", name))
                                {
                                    zdt.AddRow();
                                    zdt[ListViewIDOrdinal] = ListViewID;
                                    zdt[PIOrdinal] = ldt.GetInt32(PIOrdinal);
                                    zdt[ListViewNameOrdinal] = name;
                                    zdt[ProfileIDOrdinal] = user.ProfileID;
                                    zdt[VIOrdinal] = ldt.GetInt32(VIOrdinal);
                                    // When the rows are complete, oldVIndex is set to -1 and
                                    // PhysicalIndex is copied from the stored row instead of the
                                    // current column.
                                    zdt["oldVIndex"] = -1;
                                    zdt[bVisibleOrdinal] = ldt.GetInt32(bVisibleOrdinal);
                                    zdt[WidthOrdinal] = ldt.GetInt32(WidthOrdinal);

                                    hashCN.Add(name, ldt.GetInt32(VIOrdinal));
                                }
                            }
                        }

                        // Names are ordered by their VirtualIndex and renumbered from 0, closing
                        // gaps. Example: stored values 0, 2, 5 become 0, 1, 2; OrderBy keeps the
                        // input order for equal values.
                        hashCN = hashCN.OrderBy(kvp => kvp.Value).ToDictionary(k => k.Key, k => k.Value);

                        int xx = 0;
                        foreach (var item in hashCN)
                        {
                            foreach (ZephirDataRow row in zdt)
                            {
                                if (row[ListViewNameOrdinal].ToString() == item.Key)
                                {
                                    row[VIOrdinal] = xx;
                                    break;
                                }
                            }
                            xx++;
                        }

                        // Old rows for this list and profile are deleted and the rebuilt rows
                        // written in one transaction, so readers see either the old or the new
                        // set.
                        dbConn.BeginTransaction();
                        dbConn.DeleteMultipleRows("listviewcolumnindices", $"ListViewID={SListViewID} AND ProfileID={user.ProfileID}");
                        zdt.Update();
                        dbConn.Commit();

                        // Recording the key makes later non-forced calls return null without
                        // touching the database.
                        if (!user.ListViews_HT.ContainsKey(ListViewName(this)))
                            user.ListViews_HT.Add(ListViewName(this), null);
                    }
                }

                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ZephirListView.SetListViewColumns");
                    // Any failure rolls back and yields null, which SetListViewColumns treats like
                    // missing data.
                    dbConn.Rollback();
                    zdt = null;
                }
            }

            return zdt;
        }

        /// <summary>
        /// Builds an export mapping from parallel arrays: Zahlen[i] pairs with Werte[i], so Werte
        /// must hold at least as many entries as Zahlen. Dictionary.Add throws when the column
        /// already has a mapping, which holds for all Mappingerstellen methods.
        /// </summary>
        public void MappingerstellenAllgemein(int Index, int[] Zahlen, string[] Werte)
        {
            List<Wertpaar> Enum = new List<Wertpaar>();

            for (int i = 0; i < Zahlen.Length; i++) {
                Wertpaar wp = new Wertpaar(Zahlen[i], Werte[i]);
                Enum.Add(wp);
            }

            Excelmapping.Add(Index, Enum);
        }
        public void MappingerstellenBelegtypen(int Index, EnumWrapper[] Enumeration)
        {
            List<Wertpaar> Enum = new List<Wertpaar>();

            for (int i = 0; i < Enumeration.Length; i++)
            {
                // ID 0 is exported as "Unbekannt"; any other ID is cast to BelegTyp and exported
                // as its short code.
                Wertpaar wp = new Wertpaar(Enumeration[i].ID, Enumeration[i].ID == 0 ? "Unbekannt" : BelegeToolkit.BelegTypKurzzeichen((BelegTyp)Enumeration[i].ID));

                Enum.Add(wp);
            }

            Excelmapping.Add(Index, Enum);
        }
        /// <summary>
        /// Pairs each element's position with its ToString text, not its underlying value. Example:
        /// an enum whose values are 1 and 2 maps 0 and 1 to their names.
        /// </summary>
        public void MappingerstellenEnum(int Index, Array Enum)
        {
            List<Wertpaar> lWP = new List<Wertpaar>();
            int i = 0;
            foreach (object obj in Enum)
            {
                Wertpaar wp = new Wertpaar(i, obj.ToString());
                lWP.Add(wp);
                i++;
            }

            Excelmapping.Add(Index, lWP);
        }
        /// <summary>
        /// Pairs each wrapper's ID with its Bezeichnung.
        /// </summary>
        public void MappingerstellenEnumwrapper(int Index, EnumWrapper[] Enumeration)
        {
            List<Wertpaar> lWP = new List<Wertpaar>();
            for (int i = 0; i < Enumeration.Length; i++)
            {
                Wertpaar wp = new Wertpaar(Enumeration[i].ID, Enumeration[i].Bezeichnung);

                lWP.Add(wp);
            }

            Excelmapping.Add(Index, lWP);
        }
        public void MappingerstellenPositionstypen(int Index, Array Enum)
        {
            List<Wertpaar> lWP = new List<Wertpaar>();
            for (int i = 0; i < Enum.Length; i++)
            {
                // Keys are the position times 10, and position 0 becomes "Unbekannt". Example:
                // position 3 maps the number 30 to the short code of the fourth PositionsTyp. The
                // array must actually be a PositionsTyp[] for the cast to succeed.
                Wertpaar wp = new Wertpaar(i * 10, i == 0 ? "Unbekannt" : BelegeToolkit.PositionsTypKürzel(((PositionsTyp[])Enum)[i]));

                lWP.Add(wp);
            }

            Excelmapping.Add(Index, lWP);
        }

        public void MoveFromTo(int LVIIndexFrom, int LVIIndexTo)
        {
            // Indices past the end are moved to the last item. Example: with 5 items, moving from
            // 7 to 1 moves item 4 to position 1. Negative indices and equal indices leave the list
            // unchanged.
            if (LVIIndexFrom >= Items.Count || LVIIndexTo >= Items.Count)
            {
                LVIIndexFrom = Math.Min(LVIIndexFrom, Items.Count - 1);
                LVIIndexTo = Math.Min(LVIIndexTo, Items.Count - 1);
            }

            if (LVIIndexFrom >= 0 && LVIIndexTo >= 0 && LVIIndexFrom != LVIIndexTo)
            {
                ListViewItem LVI = Items[LVIIndexFrom];
                Items.RemoveAt(LVIIndexFrom);
                Items.Insert(LVIIndexTo, LVI);
            }
        }

        #endregion

        #region Event-Handling

        /// <summary>
        /// Empty hook, called after hiding, showing, reordering or auto-fitting columns.
        /// </summary>
        protected virtual void OnColumnOrderChanged()
        {
        }
        /// <summary>
        /// Moves the first non-empty text of NeuItem, in physical order, into the first visible
        /// column in display order. Example: text in column 3, column 0 hidden and display order
        /// {0, 2, 1, 3} move the text into column 2 and clear column 3. Only one text is moved per
        /// call.
        /// </summary>
        protected void ColumnOrderChanged()
        {
            // NeuItem gets padded with empty sub-items, so every column index used below exists.
            while (NeuItem.SubItems.Count < Columns.Count)
                NeuItem.SubItems.Add("");

            int[] ColumnIndices = GetColumnOrder();

            if (NeuItem != null)
            {
                foreach (ListViewItem.ListViewSubItem lvi in NeuItem.SubItems)
                {
                    if (lvi.Text != "")
                    {
                        for (int i = 0; i < Columns.Count; i++)
                        {
                            bool[] kx = GetColumnVisibilities();

                            if (ColumnIndices[i] >= 0 && ColumnIndices[i] < kx.Length && kx[ColumnIndices[i]])
                            {
                                if (NeuItem.SubItems[ColumnIndices[i]] != lvi)
                                {
                                    NeuItem.SubItems[ColumnIndices[i]].Text = lvi.Text;
                                    lvi.Text = "";
                                }

                                // The method returns at the first visible display position,
                                // whether or not the text had to move.
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// OnHeaderEndDrag and OnHeaderTracking only mark the layout as changed;
        /// SaveListViewColumns writes it later.
        /// </summary>
        protected virtual void OnHeaderEndDrag()
        {
            bColumnWasChanged = true;
        }

        protected virtual void OnHeaderTracking()
        {
            bColumnWasChanged = true;
        }

        /// <summary>
        /// true subscribes and immediately raises OnAdvancedSucheValueChanged, so the Opening
        /// handler is attached at once; false only unsubscribes the preparation handler.
        /// </summary>
        protected virtual void OnPrepareAdvancedSuche()
        {
            if (advancedSuche)
            {
                InitAdvSucheHandler();
                OnAdvancedSucheValueChanged?.Invoke(this, EventArgs.Empty);
            }
            else
                DisableContextMenuStripAdvSuche();
        }

        protected void OnPrepareExcelExport_Helper()
        {
            OnPrepareExcelExport?.Invoke(this, null);
        }

        protected void OnSetTooltip(bool Display, ListViewItem LVI)
        {
            if (Display && RequestToolTip != null)
            {
                RequestToolTipEventArgs e = new RequestToolTipEventArgs(LVI);
                RequestToolTip(this, e);
                // A handler that leaves the tooltip unset causes it to be cleared, so an old
                // tooltip does not stay on a new row.
                if (!e.ToolTipIsSet) e.SetToolTip(null);
            }
            else
            {
                // Outside the icon strip, or without handlers, the control's tooltip is removed.
                toolTip.SetToolTip(this, null);
            }

        }

        protected virtual void OnSuchen()
        {
            // The obsolete virtual list and disabled search open no dialog, even through the
            // keyboard shortcut.
            if (this is FenvitoVirtualListView_OBSOLETE)
                return;

            if (!sucheErmöglichen)
                return;

            // Only one advanced dialog may be open in the whole application. Any open form named
            // "SucheInListViewAdvanced" blocks a new one.
            if (advancedSuche)
            {
                // Wegen Focus-Probleme öffnet sich immer nur ein Dialog
                foreach (Form f in Application.OpenForms)
                    if (f.Name == "SucheInListViewAdvanced")
                        return;

                // The dialog belongs to this list's form and is placed just above the list's
                // location, its top clamped to 0. Its AdvWeitersuchen event runs
                // dlg_AdvWeitersuchen against this list.
                dlgAdv = new SucheInListViewAdvanced(this);
                FindForm().AddOwnedForm(dlgAdv);
                dlgAdv.Location = PointToScreen(this.Location);
                dlgAdv.Location = new Point(dlgAdv.Location.X, Math.Max(0, dlgAdv.Location.Y - dlgAdv.Height));
                dlgAdv.AdvWeitersuchen += new EventHandler(dlg_AdvWeitersuchen);

                // Previous search values come back only when backupValues set both slot 4 and slot
                // 2; otherwise the dialog starts with its close and restart flags cleared.
                if (RecoverConditions[4] && RecoverConditions[2])
                    dlgAdv.RecoverAllValues();
                else
                {
                    dlgAdv.FensterWasClosed = false;
                    dlgAdv.restartSearch = false;
                }

                dlgAdv.Show();
            }
            else
            {
                // The simple dialog is created new on each call, and its Weitersuchen event drives
                // dlg_Weitersuchen.
                dlg = new SucheInListViewDlg();
                FindForm().AddOwnedForm(dlg);
                dlg.Location = PointToScreen(this.Location);
                dlg.Location = new Point(dlg.Location.X, Math.Max(0, dlg.Location.Y - dlg.Height));
                dlg.Weitersuchen += new EventHandler(dlg_Weitersuchen);
                dlg.Show();
            }

            // Dropping the focus makes the next search in dlg_Weitersuchen start at the first
            // item, because the start is taken from the focused item.
            if (FocusedItem != null)
                FocusedItem.Focused = false;
        }

        /// <summary>
        /// Moves the selection down by one page, measured from the first selected item. Without a
        /// selection the first item is selected and nothing else happens.
        /// </summary>
        public virtual void PageDown()
        {
            if (Items.Count == 0)
                return;

            if (SelectedIndices.Count == 0)
            {
                Items[0].Selected = true;
                return;
            }

            int startindex = SelectedIndices[0], seliceh, selpgix;

            // All selected items are cleared backwards, so indices do not shift during the loop.
            for (int i = SelectedItems.Count - 1; i >= 0; i--)
                SelectedItems[i].Selected = false;

            // Rows per page are the client height divided by the row height, header included.
            // Example: height 300 and rows of 19 give 15, so from index 10 the selection moves to
            // 25, or to the last item if fewer exist.
            seliceh = ClientSize.Height / Items[0].Bounds.Height;
            selpgix = startindex + seliceh;

            if (selpgix >= Items.Count)
                selpgix = Items.Count - 1;

            Items[selpgix].Selected = true;
            Items[selpgix].Focused = true;

            EnsureVisible(selpgix);
        }

        public virtual void PageUp()
        {
            if (Items.Count == 0)
                return;

            if (SelectedIndices.Count == 0)
            {
                Items[0].Selected = true;
                return;
            }

            int startindex = SelectedIndices[0], seliceh, selpgix;

            for (int i = SelectedItems.Count - 1; i >= 0; i--)
                SelectedItems[i].Selected = false;

            // Same page size as PageDown, but subtracted and clamped at 0.
            seliceh = ClientSize.Height / Items[0].Bounds.Height;
            selpgix = startindex - seliceh;

            if (selpgix < 0)
                selpgix = 0;

            Items[selpgix].Selected = true;
            Items[selpgix].Focused = true;

            EnsureVisible(selpgix);
        }

        /// <summary>
        /// Inserts the replacement where the current export item stood, or at position 1 when there
        /// is none. A null replacement changes nothing.
        /// </summary>
        public void ReplaceMenuItemExcelExport(MenuItem ReplacementMenuItemExcelexport)
        {
            if (ReplacementMenuItemExcelexport == null)
                return;

            int ix = 1;

            if (miExcelExport != null)
            {
                ix = miExcelExport.Index;
                ContextMenu.MenuItems.Remove(miExcelExport);
            }

            ContextMenu.MenuItems.Add(ix, ReplacementMenuItemExcelexport);
        }

        /// <summary>
        /// Lets the next SetListViewColumns call read the stored layout again.
        /// </summary>
        public void ResetUserSettingsLoaded()
        {
            userSettingsLoaded = false;
        }

        /// <summary>
        /// Writes the sort row when the sort changed and the column rows when the layout changed,
        /// both for the current profile, and clears each flag afterwards. The list-view row is
        /// created when missing.
        /// </summary>
        public void SaveListViewColumns()
        {
            UserSettingsSaving?.Invoke(this, EventArgs.Empty);

            // On the first save of a changed layout, the rows are synced first so each named
            // column has a stored row to update.
            if (bColumnWasChanged && !user.ListViews_HT.ContainsKey(ListViewName(this))) Load_ListViewDataTable(null, false);

            // The cached key may still be unset when nothing has read it yet.
            if (string.IsNullOrEmpty(listViewName))
                ListViewName(this);

            int LVID;
            object obj = dbConn.getScalar("SELECT ListViewID FROM listviews WHERE aName=? LIMIT 1", new Parameter("aName", listViewName));

            if (obj == null)
                LVID = dbConn.InsertValues_ID("listviews", new Parameter("aName", listViewName));
            else
                LVID = Convert.ToInt32(obj);

            if (bSortingWasChanged)
            {
                // Inserts the sort row when none exists for this list and profile; otherwise
                // updates it with the current column and direction.
                obj = dbConn.getScalar($"SELECT COUNT(*) FROM listviewcolumnsort WHERE ListViewID={LVID} AND ProfileID={user.ProfileID}");

                if (Convert.ToInt32(obj) == 0)
                {
                    dbConn.InsertValues("listviewcolumnsort", new Parameter("ListViewID", LVID), new Parameter("ProfileID", user.ProfileID), new Parameter("SortColumnIdx", SortierSpalte), new Parameter("bAsc", akt_sortierRichtung));
                }
                else
                {
                    dbConn.UpdateValues("listviewcolumnsort", $"ListViewID={LVID} AND ProfileID={user.ProfileID}", new Parameter("SortColumnIdx", SortierSpalte), new Parameter("bAsc", akt_sortierRichtung));
                }

                bSortingWasChanged = false;
            }

            bool IndicesLost = false;

            if (bColumnWasChanged)
            {
                // Widths, visibilities and names are indexed by physical column, while the two
                // dictionaries map each name to its display and physical index.
                int[] columnwidths = GetColumnWidths();
                bool[] columnvisibilities = GetColumnVisibilities();
                string[] columnName = GetColumnName();
                Dictionary<string, int> columnNameIndicesVirtual = GetColumnIndexByName(true);
                Dictionary<string, int> columnNameIndicesPhysical = GetColumnIndexByName(false);

                obj = dbConn.getScalar($"SELECT COUNT(*) FROM listviewcolumnindices WHERE ListViewID={LVID} AND ProfileID={user.ProfileID}");

                // With one stored row per column, the new values go into a temporary table and
                // update the stored rows joined by name. Any mismatch in count, or a failed
                // update, falls through to a full rewrite.
                if (Convert.ToInt32(obj) == Columns.Count)
                {
                    dbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_lci");
                    dbConn.nonquery("CREATE TEMPORARY TABLE tmp_lci SELECT PhysicalIndex,VirtualIndex,bVisible,Width,aName FROM listviewcolumnindices WHERE FALSE");

                    bool INS = false;
                    StringBuilder INSERT = new StringBuilder("INSERT INTO tmp_lci (PhysicalIndex,VirtualIndex,bVisible,Width,aName) VALUES");

                    for (int i = 0; i < Columns.Count; i++)
                    {
                        // Example row: a visible column "colPreis" at physical 2, shown first and
                        // 80 wide, adds "(2,0,True,80,'colPreis'),". The bool is written through
                        // its C# ToString.
                        INSERT.Append($"({columnNameIndicesPhysical[columnName[i]]},{columnNameIndicesVirtual[columnName[i]]},{columnvisibilities[i]},{columnwidths[i]},{DbTools.ValueToDBValue(columnName[i])}),");
                        INS = true;
                    }

                    // Removes the trailing comma. With no columns INS stays false, so the cut
                    // statement is never sent.
                    INSERT.Length -= 1;

                    if (INS) dbConn.nonquery(INSERT.ToString());

                    try
                    {
                        dbConn.nonquery("UPDATE listviewcolumnindices i,tmp_lci t\n" +
                                        "SET i.VirtualIndex=t.VirtualIndex,i.bVisible=t.bVisible,i.Width=t.Width,i.PhysicalIndex=t.PhysicalIndex\n" +
                                        $"WHERE i.ProfileID={user.ProfileID} AND i.ListViewID={LVID} AND i.aName=t.aName");
                    }
                    catch (Exception)
                    {
                        IndicesLost = true;
                    }
                }
                else
                    IndicesLost = true;



                // Full rewrite: all rows of this list and profile are deleted and one row per
                // column inserted.
                if (IndicesLost)
                {
                    dbConn.nonquery($"DELETE FROM `listviewcolumnindices` WHERE listviewid ={LVID} AND profileid ={user.ProfileID}");

                    bool INS = false;
                    StringBuilder INSERT = new StringBuilder("INSERT INTO listviewcolumnindices (ListViewID,ProfileID,PhysicalIndex,Virtualindex,bVisible,Width,aName) VALUES");

                    for (int i = 0; i < Columns.Count; i++)
                    {
                        INSERT.Append($"({LVID},{user.ProfileID},{columnNameIndicesPhysical[columnName[i]]},{columnNameIndicesVirtual[columnName[i]]},{columnvisibilities[i]},{columnwidths[i]},{DbTools.ValueToDBValue(columnName[i])}),");
                        INS = true;
                    }

                    INSERT.Length -= 1;

                    if (INS) dbConn.nonquery(INSERT.ToString());
                }

                bColumnWasChanged = false;
            }
        }

        /// <summary>
        /// Gibt den aktuellen Versatz der horizontalen Bildlaufleiste der zugehörigen ListView-Instanz
        /// an.
        /// </summary>
        /// <returns>Der Versatz der horizontalen Bildlaufleiste.</returns>
        public int ScrollBarOffsetX()
        {
            // Returns 0 once the control is disposed, so late callers do not create a new handle.
            return IsDisposed == false ? Win32.GetScrollPos(Handle, (int)Win32.BarFlags.SB_HORZ) : 0;
        }

        /// <summary>
        /// Gibt den aktuellen Versatz der vertikalen Bildlaufleiste der zugehörigen ListView-Instanz an
        /// </summary>
        /// <returns>Der Versatz der vertikalen Bildlaufleiste.</returns>
        public int ScrollBarOffsetY()
        {
            return IsDisposed == false ? Win32.GetScrollPos(Handle, (int)Win32.BarFlags.SB_VERT) : 0;
        }

        /// <summary>
        /// Markiert gezielt ein Item anhand des LVIIndex.
        /// </summary>
        /// <param name="LviIndex">Index des Items, das selektiert werden soll.</param>
        /// <returns>Wahr, falls das Item selektiert wurde.</returns>
        public virtual bool SelectItem(int LviIndex,bool Exkulsiv = true)
        {
            // Alle vorher ausgewählten Einträge wieder freigeben
            if (Exkulsiv)
                UnselectAll();

            // Focus, selection and scrolling are applied only for an index within range. When
            // Exkulsiv is true, the old selection is already gone even if the index turns out to
            // be invalid and false is returned.
            if (LviIndex >= 0 && LviIndex < Items.Count)
            {
                Items[LviIndex].Focused = true;
                Items[LviIndex].Selected = true;
                Items[LviIndex].EnsureVisible();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Selects the item after the first selected one, or the first item when nothing is
        /// selected. Past the last item, SelectItem returns false.
        /// </summary>
        public virtual bool SelectNextItem()
        {
            if (Items.Count == 0)
                return false;
            
            if (SelectedIndices.Count == 0)
            {
                return SelectItem(0);
            }
            
            return SelectItem(SelectedIndices[0] + 1);
        }
        
        /// <summary>
        /// Selects the item before the first selected one. At index 0 it asks for -1, and
        /// SelectItem then returns false.
        /// </summary>
        public virtual bool SelectPrevItem()
        {
            if (Items.Count == 0)
                return false;
            
            if (SelectedIndices.Count == 0)
            {
                return SelectItem(0);
            }
            
            return SelectItem(SelectedIndices[0] - 1);
        }

        /// <summary>
        /// Setzt die breite der Spalten auf automatisch.
        /// </summary>
        public void SetColumnAutoSize()
        {
            // Each column is sized to its heading and to its content in turn, and the larger width
            // is kept. Example: heading width 90 and content width 60 keep 90. Reading Width right
            // after assigning a negative value returns the computed pixel width.
            BeginUpdate();
            int OldWidth;

            foreach (ColumnHeader CH in Columns)
            {
                CH.Width = ColumnAutoSizeUseHeader;
                OldWidth = CH.Width;
                CH.Width = ColumnAutoSize;

                if (OldWidth > CH.Width)
                    CH.Width = OldWidth;
            }

            EndUpdate();
        }

        /// <summary>
        /// tempCO[i] holds the physical column shown at position i, so each column gets back its
        /// old display position.
        /// </summary>
        protected void SetColumnOrder()
        {
            for (int i = 0; i < tempCO.Length; i++) Columns[tempCO[i]].DisplayIndex = i; // wie LVM_SETCOLUMNORDERARRAY, auch unter Mono
        }

        /// <summary>
        /// ColumnOrder[i] is the display position of physical column i, the inverse of
        /// GetColumnOrder. Assigning in ascending target order keeps earlier assignments from being
        /// shifted. Example: {2, 0, 1} assigns column 1 to 0, column 2 to 1 and column 0 to 2.
        /// </summary>
        protected void SetColumnOrder(int[] ColumnWidths, int[] ColumnOrder, bool[] ColumnVisibilities)
        {
            try
            {
                Dictionary<int, int> support = new Dictionary<int, int>();

                for (int i = 0; i < Columns.Count; i++)
                {
                    support.Add(i, ColumnOrder[i]);
                }

                support = support.OrderBy(kvp => kvp.Value).ToDictionary(k => k.Key, k => k.Value);

                foreach (var item in support)
                {
                    Columns[item.Key].DisplayIndex = item.Value;
                }
            }
            catch (Exception)
            {
                SetDefaultColumns();
            }

            // The given width array becomes the width cache and is changed in place: visible
            // widths below 3 are raised to 3, and hidden columns get width 0 while their
            // remembered width stays.
            columnWidths = ColumnWidths;

            for (int Column = 0; Column < Columns.Count; Column++)
            {
                if (ColumnVisibilities[Column])
                {
                    if (columnWidths[Column] < 3)
                        columnWidths[Column] = 3;

                    Columns[Column].Width = columnWidths[Column];
                }
                else
                {
                    Columns[Column].Width = 0;
                }
            }

            OnColumnOrderChanged();
            Refresh();
        }

        /// <summary>
        /// Mit der SetColumnTypes kann die Art des Sortierens angegeben werden.
        /// Im klassischen ListView Control behandelt die Control die Inhalte immer
        /// als Text.
        /// </summary>
        /// <param name="TypeArray">Ein Array aus Typen. Für jede Spalte ist hier ein passender Eintrag zu erstellen.
        /// Die Menge der Spalten wird aus der Eigenschaft Columns.Count ermittelt.</param>
        public virtual void SetColumnTypes(params ZephirColumnTypes[] TypeArray)
        {
            // Types is rebuilt from scratch and keyed by the header objects, so the mapping
            // survives reordering but not replacing a column. The count must match Columns.Count.
            int c = Columns.Count;

            if (TypeArray.Length != c)
            {
                throw new System.ArgumentException(Sprachtools.Translate("The count of types must be equal to the column count."));
            }

            Types = new ZDictionary<ColumnHeader, ZephirColumnTypes>(c);

            for (int i = 0; i < c; i++)
            {
                Types.Add(Columns[i], TypeArray[i]);
            }
        }
        /// <summary>
        /// Every column starts as STRING, and only the listed columns get another type. A column
        /// index outside the range throws IndexOutOfRangeException.
        /// </summary>
        public void SetzeSpaltenTypen(params (int Spalte, ZephirColumnTypes Typ)[] Types)
        {
            ZephirColumnTypes[] ZCTArr = new ZephirColumnTypes[Columns.Count];

            for (int i = 0; i < ZCTArr.Length; i++) {
                ZCTArr[i] = ZephirColumnTypes.STRING;
            }

            foreach ((int Spalte, ZephirColumnTypes Typ) in Types)
            {
                var (spalte, typ) = ((Spalte, Typ));
                ZCTArr[spalte] = typ;
            }

            SetColumnTypes(ZCTArr);

        }

        /// <summary>
        /// Takes the current widths as the cache, raising any below minColumnWidth to it.
        /// </summary>
        public void SetDefaultColumns()
        {
            columnWidths = new int[Columns.Count];

            for (int i = 0; i < columnWidths.Length; i++)
            {
                int width = Columns[i].Width;
                columnWidths[i] = width < minColumnWidth ? minColumnWidth : width;
            }
        }

        public void SetListViewColumns()
        {
            // Returns without loading when nobody is logged in or the settings were already
            // loaded; no event is raised in that case.
            if (User.Current == null || userSettingsLoaded)
                return;

            // A key shorter than 4 characters is treated as unusable, and nothing is loaded.
            if (listViewName == null || listViewName.Length < 4)
            {
                listViewName = ListViewName(this);

                if (listViewName == null || listViewName.Length < 4)
                {
                    return;
                }
            }

            Trace.WriteLine("SetListViewColumns", "ZLV");            

            // The user settings are about to load
            UserSettingsLoading?.Invoke(this, EventArgs.Empty);

            int[] PhysicalIndices = new int[Columns.Count];
            int[] ColumnWidths = new int[Columns.Count];
            bool[] Visibilities = new bool[Columns.Count];

            string temp = ListViewName(this);
            ZephirDataTable zdt = null;

            // Falls back to the current connection when Init found none.
            if (dbConn == null) dbConn = DbConnection.Current;

            // Looks for a list-view id that already has column rows for this profile; o is null
            // when none exists.
            object o = dbConn.getScalar("SELECT l.ListViewID FROM listviews l JOIN listviewcolumnindices c ON l.ListViewID=c.ListViewID WHERE l.aName=" + DbTools.ValueToDBValue(temp) + $" AND c.ProfileID={user.ProfileID} LIMIT 1");

            // On the first call per key this rebuilds and normalizes the stored rows. Later calls
            // get null here and read the rows directly below.
            if (o != null)
                zdt = Load_ListViewDataTable(o.ToString(), false);

            // The normalized rows are sorted by PhysicalIndex and read by position, so row k
            // describes physical column k when the indices run 0 to n-1. The VirtualIndex read
            // goes into the display-position array that SetColumnOrder expects.
            if (zdt != null && zdt.RowCount == Columns.Count)
            { //Bei Zuordnungen Vorsicht walten lassen!
                zdt.Sort(delegate (object x, object y) { return (int)x - (int)y; }, zdt.GetOrdinal("PhysicalIndex"));

                int rowXy = 0;
                int WidthOrdinal = zdt.GetOrdinal("Width");
                int bVisibleOrdinal = zdt.GetOrdinal("bVisible");
                int VirtualIndexOrdinal = zdt.GetOrdinal("VirtualIndex");

                zdt.First();

                while (!zdt.EOF)
                {
                    Visibilities[rowXy] = zdt.GetBoolean(bVisibleOrdinal);
                    PhysicalIndices[rowXy] = zdt.GetInt32(VirtualIndexOrdinal);
                    int width = zdt.GetInt32(WidthOrdinal);
                    // Width 0 of a hidden column passes the lower bound unchanged.
                    ColumnWidths[rowXy] = width < minColumnWidth ? minColumnWidth : width;

                    zdt.Next();
                    rowXy++;
                }
            }
            else if (o == null)
            {
                // Without stored rows the current widths become the defaults, and the settings
                // count as loaded.
                SetDefaultColumns();
                userSettingsLoaded = true;
                UserSettingsLoaded?.Invoke(this, EventArgs.Empty);
                return;
            }
            else using (DataReaderEx dr = dbConn.getResultReaderEx("SELECT bVisible,VirtualIndex,Width FROM listviewcolumnindices" + $" WHERE ListViewID={o} AND ProfileID={user.ProfileID}"))
                {
                    // Rows are read in the order the query returns them; if there are fewer rows
                    // than columns, the defaults are used.
                    for (int i = 0; i < Columns.Count; i++)
                    {
                        if (!dr.Read())
                        {
                            SetDefaultColumns();
                            userSettingsLoaded = true;
                            UserSettingsLoaded?.Invoke(this, EventArgs.Empty);
                            return;
                        }

                        int width = dr.GetInt32("Width");
                        ColumnWidths[i] = width < minColumnWidth ? minColumnWidth : width;
                        Visibilities[i] = dr.GetBoolean("bVisible");
                        PhysicalIndices[i] = dr.GetInt32("VirtualIndex");
                    }
                }

            SetColumnOrder(ColumnWidths, PhysicalIndices, Visibilities);

            // The stored sort is applied only when enabled, sorting is allowed and the list is not
            // the obsolete virtual list. Without a stored row the current SortierSpalte and
            // direction are used.
            if (SortierreihenfolgeAusDB && AllowSorting && !(this is FenvitoVirtualListView_OBSOLETE) && this != null)
            {
                using (DataReaderEx dr = dbConn.getResultReaderEx($"SELECT s.SortColumnIdx,s.bAsc FROM listviews l,listviewcolumnsort s WHERE l.aName=" + DbTools.ValueToDBValue(ListViewName(this)) + $" AND l.ListViewID=s.ListViewID AND s.ProfileID={user.ProfileID}"))
                {
                    if (dr.Read())
                    {
                        SortierSpalte = dr.GetInt32(0);
                        akt_sortierRichtung = dr.GetSByte(1);
                    }
                }

                // Draws the arrow without changing widths, then sorts with the same column and
                // direction.
                SetSortedColumnImage(SortierSpalte, akt_sortierRichtung, false);
                SortBy(SortierSpalte, akt_sortierRichtung, false);
            }

            // Once done, event is fired
            userSettingsLoaded = true;
            UserSettingsLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Setzt das Sortierungssymbol im Header einer Spalte.
        /// </summary>
        /// <param name="Column">Die Spalte, die die Bezeichnung erhalten soll.</param>
        /// <param name="Direction">Die Sortierungsrichtung.</param>
        protected void SetSortedColumnImage(int Column, sbyte Direction, bool ChangeSortColumnWidth)
        {
            // Removes the arrow from every heading and puts C1 (direction 1) or C2 (direction 0)
            // before the requested column. Direction -1 or column -1 only removes arrows. Example:
            // "Preis" ascending becomes "▲ Preis", and with ChangeSortColumnWidth its width goes
            // from 80 to 95.
            try
            {
                if (Column < ColumnAutoSize || Column >= Columns.Count)
                {
                    Trace.WriteLine("FAIL: " + Column + " / " + Columns.Count, "ZLV");
                    return;
                }

                BeginUpdate();
                string CH_Text;
                bool ModHeader;
                int CH_width;

                for (int lv_Column = 0; lv_Column < Columns.Count; lv_Column++)
                {
                    ModHeader = false;
                    CH_Text = Columns[lv_Column].Text;
                    CH_width = Columns[lv_Column].Width;

                    if (CH_Text.StartsWith(C1) || CH_Text.StartsWith(C2))
                    {
                        CH_Text = CH_Text.Remove(0, 2);

                        if (ChangeSortColumnWidth)
                            CH_width -= SortIconWidth;

                        ModHeader = true;
                    }

                    if (lv_Column == Column && Column >= 0 && Direction > -1)
                    {
                        CH_Text = (Direction == 1 ? C1 : C2) + CH_Text;

                        if (ChangeSortColumnWidth)
                            CH_width += SortIconWidth;

                        ModHeader = true;
                    }

                    if (ModHeader)
                    {
                        Columns[lv_Column].Text = CH_Text;

                        // Widths that would drop to 0 or below are not applied. A hidden column
                        // whose arrow is removed therefore stays hidden instead of getting -15.
                        if (CH_width > 0)
                            Columns[lv_Column].Width = CH_width;
                    }
                }
            }
            catch (Exception ValueException)
            {
                // Rethrows with the original stack trace; EndUpdate still runs in the finally
                // block.
                ExceptionDispatchInfo.Capture(ValueException).Throw();
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Setzt den Text eines ListViewSubItems anhand des Header-Objektes.
        /// </summary>
        /// <param name="LVI">Das ListView-Item, das das Sub-Item enthält.</param>
        /// <param name="CH">Der Spalten-Header, an dem sich das Sub-Item befindet.</param>
        /// <param name="Text">Der neue Text.</param>
        public void SetSubItem(ListViewItem LVI, ColumnHeader CH, string Text)
        {
            // A header outside any list view reports index -1, and its text is then ignored.
            int index = CH.Index;

            if (index != ColumnAutoSize) LVI.SubItems[index].Text = Text;
        }

        /// <summary>
        /// Uses the same row formula as GetItemIndexAt and requests a tooltip only for a real row
        /// inside the icon strip; anywhere else the tooltip is cleared.
        /// </summary>
        protected virtual void SetTooltips(Point P)
        {
            int index = ScrollBarOffsetY() + (P.Y - HeaderHeight) / ItemHeight;

            if ((index >= 0 && index < Items.Count) && (P.X < IconWidth))
                OnSetTooltip(true, Items[index]);
            else
                OnSetTooltip(false, null);

        }

        /// <summary>
        /// Stellt die Breite der Spalte wieder her.
        /// </summary>
        /// <param name="CD">Die Spalte.</param>
        public void ShowColumn(ColumnHeader CD)
        {
            // Loads the stored layout first unless Silent or already loaded, then restores a
            // hidden column to the width remembered in the cache. A column that was never shown
            // remembers 0 and stays hidden.
            ShowColumn(CD, false);
        }

        /// <summary>
        /// Stellt die Breite der Spalte wieder her.
        /// </summary>
        /// <param name="CD">Die Spalte.</param>
        public void ShowColumn(ColumnHeader CD, bool Silent)
        {
            if (!Silent && !userSettingsLoaded)
                SetListViewColumns();

            int i = CD.Index;

            if (!GetColumnVisibilities()[i])
            {
                Columns[i].Width = GetColumnWidths()[i];
                GetColumnVisibilities()[i] = true;
            }

            OnColumnOrderChanged();
        }

        #region Sortierfunktionen

        /// <summary>
        /// Sortiert nach der im Member sortColumn gespeicherten Spalte.
        /// </summary>
        public virtual void SortBy()
        {
            // Re-sorts with the stored column and direction, for example after items were added.
            SortBy(SortierSpalte, akt_sortierRichtung, false);
        }

        /// <summary>
        /// Sortiert anhand der angegebenen Spalte.
        /// </summary>
        /// <param name="CH">Die zu sortierende Spalte.</param>
        /// <param name="Ascend">Die Sortierungsrichtung.</param>
        public virtual void SortBy(ColumnHeader CH, bool Ascend)
        {
            // Maps true to direction 1 and false to 0; no overload taking a bool can turn sorting
            // off.
            SortBy(CH.Index, Ascend ? (sbyte)1 : (sbyte)0, false);
        }

        /// <summary>
        /// Sortiert anhand eines angegebenen Index einer Spalte.
        /// </summary>
        /// <param name="CH">Die zu sortierende Spalte.</param>
        /// <param name="Direction">Die Sortierungsrichtung (-1 für keine Sortierung, 0 für absteigende
        /// Sortierung, 1 für aufsteigende Sortierung)</param>
        public virtual void SortBy(ColumnHeader CH, sbyte Direction)
        {
            SortBy(CH.Index, Direction, false);
        }

        /// <summary>
        /// Sortiert anhand eines angegebenen Index einer Spalte.
        /// </summary>
        /// <param name="Column">Der Index der zu sortierenden Spalte.</param>
        /// <param name="Ascend">Die Sortierungsrichtung (true, falls aufsteigende Sortierung gewünscht ist).</param>
        public virtual void SortBy(int Column, bool Ascend)
        {
            SortBy(Column, Ascend ? (sbyte)1 : (sbyte)0, false);
        }

        /// <summary>
        /// Sortiert anhand eines angegebenen Index einer Spalte.
        /// </summary>
        /// <param name="Column">Der Index der zu sortierenden Spalte.</param>
        /// <param name="Direction">Die Sortierungsrichtung (-1 für keine Sortierung, 0 für absteigende
        /// Sortierung, 1 für aufsteigende Sortierung).</param>
        public virtual void SortBy(int Column, sbyte Direction, bool Neuladen)
        {
            // Accepts column -1 to 'count - 1'. Anything else is traced and ignored, and the
            // stored sort state stays as it was.
            if (Column < ColumnAutoSize || Column >= Columns.Count)
            {
                Trace.WriteLine("FAIL: " + Column + " / " + Columns.Count, "ZLV");
                return;
            }

            // The arrow is updated before the column check below, so column -1 still removes every
            // arrow.
            SetSortedColumnImage(Column, Direction, true);

            if (Column == ColumnAutoSize)
                return;

            SortierSpalte = Column;
            akt_sortierRichtung = Direction;

            // Only directions 0 and 1 install a comparer. With -1, Sort runs without one being
            // installed here.
            if (Direction > ColumnAutoSize)
            {
                bool sortInAscendingOrder = Direction == 1;

                // Without Types every column is compared as text.
                if (Types == null)
                {
                    ListViewItemSorter = new StringComparer(Column, sortInAscendingOrder);
                }
                else
                {
                    try
                    {
                        // Select comparator based on column type
                        var comparer = Types[Columns[Column]] switch
                        {
                            ZephirColumnTypes.Nummer => (BaseComparer)new NummerComparer(Column, sortInAscendingOrder),
                            ZephirColumnTypes.INT => new IntComparer(Column, sortInAscendingOrder),
                            ZephirColumnTypes.STRING => new StringComparer(Column, sortInAscendingOrder),
                            ZephirColumnTypes.DATE => new DateComparer(Column, sortInAscendingOrder),
                            ZephirColumnTypes.DECIMAL => new DecimalComparer(Column, sortInAscendingOrder),
                            ZephirColumnTypes.EINHEIT => new EinheitenComparer(Column, sortInAscendingOrder),
                            ZephirColumnTypes.TAG => new TagComparer(Column, sortInAscendingOrder),
                            ZephirColumnTypes.MonatJahr => new MonatJahrComparer(Column, sortInAscendingOrder),
                            ZephirColumnTypes.SachkontoNummer => new SachkontoNrComparer(Column, sortInAscendingOrder),
                            ZephirColumnTypes.TypNummer => new TypNummerComparer(Column, sortInAscendingOrder),
                            ZephirColumnTypes.FileSize => new DateigrößenComparer(Column, sortInAscendingOrder),
                            _ => null
                        };

                        // Tree lists take the comparer through TreeViewItemSorter. Types without a
                        // comparer, such as TIME or BOOLEAN, get null.
                        if (this is TreeListView tlv)
                        {
                            tlv.TreeViewItemSorter = comparer == null ? null : comparer;
                        }
                        else
                        {
                            ListViewItemSorter = comparer == null ? null : comparer;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

            // Perform sorting based on control type
            if (this is TreeListView treeListView)
            {
                treeListView.Sort();
            }
            else
            {
                Sort();
            }
            
            // The sorter is removed after sorting, so later insertions are not sorted
            // automatically.
            ListViewItemSorter = null;

            // Keeps the first selected item in view after the rows moved.
            if (SelectedItems.Count > 0)
            {
                EnsureVisible(SelectedItems[0].Index);
            }
        }

        #endregion

        /// <summary>
        /// Prüft, ob bereits ein Spaltendatensatz existiert.
        /// </summary>
        /// <param name="Listviewname">Der Name der Listview.</param>
        /// <param name="Spaltenname">Der Name der Spalte.</param>
        /// <returns>Gibt FALSE zurück, falls noch keine Eintrag existiert.</returns>
        public bool Spaltendatensatzexistiert(string Listviewname, string Spaltenname)
        {
            // The list-view name is compared with LIKE, so "%" and "_" in the name act as
            // wildcards; the column name must match exactly.
            return dbConn.getScalar("SELECT l.ListViewID FROM listviews l,listviewcolumnindices c WHERE l.aName LIKE " + DbTools.ValueToDBValue(Listviewname) + " AND l.ListViewID=c.ListViewID " + " AND c.aName=" + DbTools.ValueToDBValue(Spaltenname) + $" AND c.ProfileID={user.ProfileID} LIMIT 1") != null;
        }

        /// <summary>
        /// Every child control is cast to Label by the foreach. Highlighted labels get the list's
        /// background back, and label tags that are text positions without print priority get the
        /// list's text color.
        /// </summary>
        public void UnselectAllLabels()
        {
            foreach (Label c in Controls)
            {
                if (c.BackColor == SystemColors.Highlight)
                {
                    c.BackColor = BackColor;
                }

                var tp = c.Tag as WaWi.Belege.Interfaces.ITextPosition;

                if(tp != null && !tp.isDruckPrioText())
                    c.ForeColor = ForeColor;
                
            }
        }

        /// <summary>
        /// Unselektiert alle selektierten Items.
        /// </summary>
        public virtual void UnselectAll()
        {
            // Clears focus as well as selection on each selected item.
            foreach (ListViewItem LVI in SelectedItems)
            {
                LVI.Selected = false;
                LVI.Focused = false;
            }
        }

        /// <summary>
        /// Selektiert alle Items, wenn Multi-Selection aktiviert ist
        /// </summary>
        public virtual void SelectAll()
        {
            // Only when MultiSelect was set through this class's property; otherwise nothing
            // happens.
            if (MultiSelect)
            {
                UnselectAll();

                foreach (ListViewItem LVI in Items)
                    LVI.Selected = true;
            }
        }

        #region Eventhandler des ContextMenus (cmsAllowAdvSuche)

        /// <summary>
        /// Only the entry whose text equals the translated "Positionssuche" opens the search.
        /// </summary>
        private void cmsAllowAdvSuche_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Text == Sprachtools.Translate("Positionssuche"))
                OnSuchen();

        }

        /// <summary>
        /// Rebuilds the menu on every opening with a single search entry, and cancels it when the
        /// list is empty.
        /// </summary>
        private void cmsAllowAdvSuche_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            /// Abbruch, falls keine Einträge in der ListView enthalten sind
            if (Items.Count == 0)
            {
                e.Cancel = true;
                return;
            }

            var bc = cmsAllowAdvSuche.SourceControl;

            cmsAllowAdvSuche.Items.Clear();

            var sp = Sprachtools.Translate("Positionssuche");

            cmsAllowAdvSuche.Items.Add(sp);
            cmsAllowAdvSuche.ItemClicked += new ToolStripItemClickedEventHandler(cmsAllowAdvSuche_ItemClicked);

            e.Cancel = false;
        }
        #endregion

        /// <summary>
        /// The sort entries follow AllowSorting, and the two column-fit entries follow
        /// SpalteAnpassen.
        /// </summary>
        protected void ColumnHeaderContextMenu_Popup(object sender, EventArgs e)
        {
            bool AllowSortingXy = AllowSorting;

            sortAsc.Visible = AllowSortingXy;
            sortDesc.Visible = AllowSortingXy;
            sortRemove.Visible = AllowSortingXy;
            separatorSortFit.Visible = AllowSortingXy;

            AllowSortingXy = SpalteAnpassen;

            spaltAnpassen.Visible = AllowSortingXy;
            spaltAutoApassen.Visible = AllowSortingXy;
        }

        /// <summary>
        /// Searches from the item after the first selected one (for the fast list, through the
        /// cached wrapper) or after the focused one, down to the end. A match is a
        /// case-insensitive, trimmed substring in any sub-item. There is no wrap-around; when
        /// nothing is found a message is shown.
        /// </summary>
        private void dlg_Weitersuchen(object sender, EventArgs e)
        {
            int startindex = this is ZephirFastListView ? selectedIndices.Count == 0 ? 0 : selectedIndices[0] + 1 : FocusedItem == null ? 0 : FocusedItem.Index + 1;

            // Suche nach dem nächsten Eintrag, der einen Text enthält (Suchtext wird NICHT ignoriert)
            for (int itemIndex = startindex; itemIndex < Items.Count; itemIndex++)
            {
                ListViewItem LVI = Items[itemIndex];

                for (int subItemIndex = 0; subItemIndex < LVI.SubItems.Count; subItemIndex++)
                {
                    if (LVI.SubItems[subItemIndex].Text.ToLower().Trim().IndexOf(dlg.SuchText.ToLower().Trim()) != -1)
                    {
                        SelectItem(itemIndex);
                        return;
                    }
                }
            }

            VerweisManager.SendeNachricht(Sprachtools.Translate("Keine weiteren Übereinstimmungen gefunden."));
        }

        /// <summary>
        /// Runs one search step for the advanced dialog against its connected list, with the
        /// dialog's fields as cursor: suchIndex holds the hit, wortIsGefunden marks a hit, and
        /// restartSearch signals that the pass ended or reached an edge. The search includes
        /// suchIndex itself, compares texts like dlg_Weitersuchen and records hits without
        /// selecting them.
        /// </summary>
        private void dlg_AdvWeitersuchen(object sender, EventArgs e)
        {
            BaseListView LV = dlgAdv.getConnectedListView;

            if (dlgAdv.changeSuchRichtung)
            {
                dlgAdv.restartSearch = false;

                // Backwards: starts at the last item when suchIndex is 0 and previousIndex is -1,
                // otherwise at suchIndex, and walks toward 0. A hit at index 0 also sets
                // restartSearch.
                for (int itemIndex = dlgAdv.suchIndex == 0 && dlgAdv.previousIndex == ColumnAutoSize ? LV.Items.Count - 1 : dlgAdv.suchIndex; itemIndex >= 0; itemIndex--)
                {
                    if (itemIndex >= LV.Items.Count)
                        break;

                    ListViewItem LVI = LV.Items[itemIndex];

                    for (int subItemIndex = 0; subItemIndex < LVI.SubItems.Count; subItemIndex++)
                    {
                        if (LVI.SubItems[subItemIndex].Text.ToLower().Trim().IndexOf(dlgAdv.SuchText.ToLower().Trim()) != -1)
                        {                            
                            dlgAdv.suchIndex = itemIndex;
                            dlgAdv.wortIsGefunden = true;

                            if (itemIndex == 0)
                                dlgAdv.restartSearch = true;
                            return;
                        }
                    }
                }

                // Without a previous position the pass ends here; otherwise the items from the end
                // down to previousIndex are searched as a second pass.
                if (dlgAdv.previousIndex < 0)
                {
                    dlgAdv.restartSearch = true;
                    return;
                }

                for (int itemIndex = LV.Items.Count - 1; itemIndex >= dlgAdv.previousIndex && itemIndex >= 0; itemIndex--)
                {
                    ListViewItem LVI = LV.Items[itemIndex];

                    for (int subItemIndex = 0; subItemIndex < LVI.SubItems.Count; subItemIndex++)
                    {
                        if (LVI.SubItems[subItemIndex].Text.ToLower().Trim().IndexOf(dlgAdv.SuchText.ToLower().Trim()) != -1)
                        {
                            dlgAdv.suchIndex = itemIndex;
                            dlgAdv.wortIsGefunden = true;

                            if (itemIndex == 0)
                                dlgAdv.restartSearch = true;
                            return;
                        }
                    }
                }
            }
            else
            {
                dlgAdv.restartSearch = false;

                // Forwards: from suchIndex to the end, then a second pass from 0 up to and
                // including previousIndex.
                for (int itemIndex = dlgAdv.suchIndex; itemIndex < LV.Items.Count; itemIndex++)
                {
                    ListViewItem LVI = LV.Items[itemIndex];

                    for (int subItemIndex = 0; subItemIndex < LVI.SubItems.Count; subItemIndex++)
                    {
                        if (LVI.SubItems[subItemIndex].Text.ToLower().Trim().IndexOf(dlgAdv.SuchText.ToLower().Trim()) != -1)
                        {                            
                            dlgAdv.suchIndex = itemIndex;
                            dlgAdv.wortIsGefunden = true;

                            if (itemIndex == LV.Items.Count)
                                dlgAdv.restartSearch = true;
                            return;
                        }
                    }
                }

                for (int itemIndex = 0; itemIndex < dlgAdv.previousIndex + 1; itemIndex++)
                {
                    ListViewItem LVI = LV.Items[itemIndex];

                    for (int subItemIndex = 0; subItemIndex < LVI.SubItems.Count; subItemIndex++)
                    {
                        if (LVI.SubItems[subItemIndex].Text.ToLower().Trim().IndexOf(dlgAdv.SuchText.ToLower().Trim()) != -1)
                        {
                            dlgAdv.suchIndex = itemIndex;
                            dlgAdv.wortIsGefunden = true;

                            if (itemIndex == LV.Items.Count)
                                dlgAdv.restartSearch = true;
                            return;
                        }
                    }
                }
            }

            // No hit in either pass: restartSearch tells the dialog the search went all the way
            // round.
            dlgAdv.restartSearch = true;
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);

            if (AllowSorting)
            {
                // Clicking the sorted column again steps the direction down: 1 to 0, 0 to -1, and
                // -1 back to 1. Example: three clicks on an ascending column give descending, then
                // no sort, then ascending again. A click on another column starts at 1.
                akt_sortierRichtung = (sbyte)(SortierSpalte == e.Column && akt_sortierRichtung != -1 ? akt_sortierRichtung - 1 : 1);
                SortierSpalte = e.Column;

                // Only a click that actually sorts marks the sort as changed for saving. Without
                // sortOnHeaderClick, only the arrow and the width change.
                if (sortOnHeaderClick)
                {
                    bSortingWasChanged = true;
                    SortBy(e.Column, akt_sortierRichtung, true);
                }
                else
                    SetSortedColumnImage(SortierSpalte,akt_sortierRichtung, true);

                HeaderClicked?.Invoke(this, new EventArgs());
            }
        }

        private void OnDrucken(object sender, EventArgs e)
		{
            ListenDruck();            
        }

        private void OnDuplizieren(object sender, EventArgs e)
        {
            OnDatensatzDuplizieren?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Export errors that escape ExcelExport are reported instead of reaching the menu click.
        /// </summary>
        private void OnExcel(object sender, EventArgs e)
		{
            try
            {
                ExcelExport();
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex);
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

            // Saves only when automatic saving is on, a user is logged in, settings were loaded,
            // which keeps the stored layout from being replaced by untouched defaults, and
            // something changed.
            if (AutoSaveUserSettings && User.Current != null && userSettingsLoaded)
            {
                if (bColumnWasChanged || bSortingWasChanged)
                {
                    SaveListViewColumns();
                }
            }
        }

        /// <summary>
        /// Without handlers for RequestToolTip, the tooltip is cleared when the pointer leaves the
        /// rows or the icon strip. SetTooltips then runs in every case.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (Items.Count == 0)
                return;

            // Tooltip nur verwenden, falls kein Tooltip-Request gestellt wurde
            if (RequestToolTip == null)
            {
                int index = ScrollBarOffsetY() + (e.Y - HeaderHeight) / ItemHeight;

                if (index < 0 || index >= Items.Count || e.X >= IconWidth)
                    toolTip.SetToolTip(this, "");
            }
            SetTooltips(new Point(e.X, e.Y));
        }

        /// <summary>
        /// Each call attaches another Opening handler to cmsAllowAdvSuche.
        /// </summary>
        public void On_PrepareAdvancedSuche(object sender, System.EventArgs e)
        {
            cmsAllowAdvSuche.Opening += new System.ComponentModel.CancelEventHandler(cmsAllowAdvSuche_Opening);
        }

        private void OnScroll(object sender, EventArgs e)
        {
            IsScrolled?.Invoke(this, new ScrollEventArgs());
        }

        private void OnSuchen(object sender, EventArgs e)
        {
            OnSuchen();           
        }

        /// <summary>
        /// Loads the stored layout before the base raises VisibleChanged, so handlers already see
        /// it. userSettingsLoaded keeps repeated visibility changes from reloading.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (AutoSaveUserSettings && User.Current != null && Visible && FindForm() != null)
            {
                SetListViewColumns();
            }

            base.OnVisibleChanged(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // With nothing selected, this key combination hands over to GuiTools.Prev and Return
            // to GuiTools.Next, and both are consumed.
            if (SelectedIndices.Count == 0)
            {
               if (keyData == (Keys.LButton | Keys.MButton | Keys.Back | Keys.Shift))
                {
                    GuiTools.Prev(this);
                    return true;
                }
                else if (keyData == Keys.Return)
                {
                    WindowsControlLibrary.Misc.GuiTools.Next(this);
                    return true;
                }
            }

            // The search and select-all keys come from the configurable key table, while printing
            // is fixed to Ctrl+D. Paging is handled here only outside the obsolete virtual list.
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.SearchInListView))
            {
                OnSuchen();
                return true;
            }
            else if (keyData == (Keys.D | Keys.Control))
            {
                ListenDruck();
                return true;
            }
            else if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.AllSelect))
            {
                SelectAll();
                return true;
            }
            else if (!(this is FenvitoVirtualListView_OBSOLETE))
            {
                if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.PageDown))
                {
                    PageDown();
                    return true;
                }
                else if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.PageUp))
                {
                    PageUp();
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Sortiert in aufsteigender Reihenfolge.
        /// Event-Handler des SpaltenKontext-Menüs.
        /// </summary>
        /// <param name="sender">Parameter wird von außen gesetzt, indem dieser Handler dem Click-Event eines Menüeintrags zugeordnet wird.</param>
        /// <param name="e">Parameter wird von außen gesetzt, indem dieser Handler dem Click-Event eines Menüeintrags zugeordnet wird.</param>
        protected void Sort_Ascending(object sender, EventArgs e)
        {
            // The column is taken from contextMenuPos through Hittest. An index equal to the
            // column count is rejected by SortBy.
            if (AllowSorting)
                SortBy(Hittest(contextMenuPos), 1, true);
        }

        /// <summary>
        /// Sortiert in absteigender Reihenfolge.
        /// Event-Handler des SpaltenKontext-Menüs.
        /// </summary>
        /// <param name="sender">Parameter wird von außen gesetzt, indem dieser Handler dem Click-Event eines Menüeintrags zugeordnet wird.</param>
        /// <param name="e">Parameter wird von außen gesetzt, indem dieser Handler dem Click-Event eines Menüeintrags zugeordnet wird.</param>
        protected void Sort_Descending(object sender, EventArgs e)
        {
            if (AllowSorting)
                SortBy(Hittest(contextMenuPos), 0, true);
        }

        /// <summary>
        /// Schaltet die Sortierung ab.
        /// Event-Handler des SpaltenKontext-Menüs.
        /// </summary>
        /// <param name="sender">Parameter wird von außen gesetzt, indem dieser Handler dem Click-Event eines Menüeintrags zugeordnet wird.</param>
        /// <param name="e">Parameter wird von außen gesetzt, indem dieser Handler dem Click-Event eines Menüeintrags zugeordnet wird.</param>
        protected void Sort_Remove(object sender, EventArgs e)
        {
            // Turns sorting off: all arrows are removed, and column 0 with direction -1 is stored
            // as the sort state.
            if (AllowSorting)
                SortBy(0, -1, false);
        }

        /// <summary>
        /// Startet den Spaltenanpassungs-Dialog.
        /// Event-Handler des SpaltenKontext-Menüs.
        /// </summary>
        /// <param name="sender">Parameter wird von außen gesetzt, indem dieser Handler dem Click-Event eines Menüeintrags zugeordnet wird.</param>
        /// <param name="e">Parameter wird von außen gesetzt, indem dieser Handler dem Click-Event eines Menüeintrags zugeordnet wird.</param>
        protected virtual void Spalten_Anpassen(object sender, EventArgs e)
        {
            // Refreshes the width cache first, so the editor's result is applied with the
            // remembered widths of hidden columns.
            GetColumnWidths();  

            using (ListViewColumnEditor SCD = new ListViewColumnEditor(this))
            {
                // Only OK applies the editor's order and visibility arrays and marks the layout
                // for saving.
                if (SCD.ShowDialog(this) == DialogResult.OK)
                {
                    SetColumnOrder(columnWidths, SCD.ColumnOrderArray, SCD.ColumnVisibilityArray);
                    bColumnWasChanged = true;
                    OnColumnOrderChanged();
                }
            }
        }

        protected void Spalten_AutoAnpassen(object sender, EventArgs e)
        {
            // The display order is saved because adding and removing the helper column can change
            // it.
            tempCO = GetColumnOrder();

            // The helper column is last, so fitting to the heading with -2, which stretches the
            // last column over the remaining width, applies to it and not to a real column.
            int ix = Columns.Add(new ColumnHeader());

            for (int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].Width != 0)
                {
                    Columns[i].Width = ColumnAutoSizeUseHeader;

                    if (i == 0)
                    {
                        // The first column gets 8 extra pixels when check boxes or image lists
                        // take space in it.
                        if (CheckBoxes || StateImageList != null || SmallImageList != null || LargeImageList != null)
                            Columns[i].Width += 8;
                    }
                }
            }

            // Removes the helper column, restores the order and marks the layout for saving.
            Columns.RemoveAt(ix);
            SetColumnOrder();
            bColumnWasChanged = true;
            OnColumnOrderChanged();
        }

        #endregion        

        #endregion

        /// <summary>
        /// The tooltip is disposed and cleared explicitly after the component container, which also
        /// holds it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();

                if (toolTip != null)
                {
                    toolTip.Dispose();
                    toolTip = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The advanced-search menu and the tooltip belong to the component container, while
        /// contextMenu does not. MultiSelect is set through this class's own property, so its field
        /// starts in step with the base.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            contextMenu = new ContextMenu();
            cmsAllowAdvSuche = new ContextMenuStrip(components);
            toolTip = new ToolTip(components);
            SuspendLayout();
            // 
            // cmsAllowAdvSuche
            // 
            cmsAllowAdvSuche.Name = "cmsAllowAdvSuche";
            cmsAllowAdvSuche.Size = new Size(61, 4);
            // 
            // BaseListView
            // 
            AllowColumnReorder = true;
            ContextMenu = contextMenu;
            FullRowSelect = true;
            GridLines = true;
            MultiSelect = false;
            ResumeLayout(false);
        }

        /// <summary>
        /// user32 SendMessage overloads for int arrays, header items and raw pointers, plus
        /// GetDlgItem, declared in this class.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, int[] array);

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, ref HDITEM hditem);

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "GetDlgItem")]
		private static extern IntPtr GetDlgItem(IntPtr hWnd, int index);

		/// <summary>
        /// Basis-Vergleichsklasse für Items.
        /// </summary>
        public abstract class BaseComparer : IComparer
        {
            /// <summary>
            /// Column and direction shared by every comparer; derived classes invert their result
            /// or the order of their checks when ascend is false.
            /// </summary>
            internal bool ascend;
            internal int sortColumn;

            /// <summary>
            /// Erstellt und initialisiert eine neue Instanz der Basis-Vergleichsklasse.
            /// </summary>
            /// <param name="SortColumn">Der zu sortierende Spaltenindex.</param>
            /// <param name="Ascend">Gibt "true" zurück, falls aufsteigend sortiert wird.</param>
            public BaseComparer(int SortColumn, bool Ascend)
            {
                sortColumn = SortColumn;
                ascend = Ascend;
            }

            /// <summary>
            /// Vergleich zweier Items. Muss von einer abgeleiteten Klasse überschrieben werden.
            /// </summary>
            /// <param name="Item1">Das erste Item, das verglichen werden soll.</param>
            /// <param name="Item2">Das zweite Item, das verglichen werden soll.</param>
            /// <returns>Vergleichsresultat (−1, falls Item1 kleiner Item2; 0, falls Item1 gleich Item2; 
            /// +1, falls Item1 größer Item2).</returns>
            public virtual int Compare(object Item1, object Item2)
            {
                // Treats every pair as equal, so this base class alone keeps the current order.
                return 0;
            }

            /// <summary>
            /// Prüft, ob beide Items gültig sind.
            /// </summary>
            public bool ItemsValid(object Item1, object Item2)
            {
                // A pair is comparable only when both items exist and both have a sub-item at
                // sortColumn. The missing index is detected by catching
                // ArgumentOutOfRangeException, and comparers then return 0.
                if (Item1 == null || Item2 == null)
                    return false;

                // Valid subitems?
                ListViewItem LV_Item1 = (ListViewItem)Item1;
                ListViewItem LV_Item2 = (ListViewItem)Item2;

                try
                {
                    ListViewItem.ListViewSubItem testitem1 = LV_Item1.SubItems[sortColumn];
                    ListViewItem.ListViewSubItem testitem2 = LV_Item2.SubItems[sortColumn];

                    return true;
                }

                catch (ArgumentOutOfRangeException)
                {
                    return false;
                }
            }

        }   // BaseComparer

        /// <summary>
        /// Compares sub-item texts as dates. If either text cannot be parsed, both texts are
        /// compared as strings; an empty or blank text keeps DateTime.MinValue and so sorts first
        /// in ascending order.
        /// </summary>
        internal class DateComparer : BaseComparer
        {
            public DateComparer(int SortColumn, bool Ascend)
                : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object Item1, object Item2)
            {
                if (!ItemsValid(Item1, Item2))
                    return 0;

                int result = 0;

                ListViewItem LV_Item1 = (ListViewItem)Item1;
                ListViewItem LV_Item2 = (ListViewItem)Item2;

                string strItem1 = LV_Item1.SubItems[sortColumn].Text, strItem2 = LV_Item2.SubItems[sortColumn].Text;
                bool dateIsInvalid = false;

                DateTime dateTime1 = DateTime.MinValue;
                DateTime dateTime2 = DateTime.MinValue;

                if (strItem1 != null && strItem1.Trim() != "")
                {
                    dateIsInvalid = !TryParse(strItem1, out dateTime1);
                }

                if (dateIsInvalid)
                    result = string.Compare(strItem1, strItem2);
                else
                {
                    if (strItem2 != null && strItem2.Trim() != "")
                        dateIsInvalid = !TryParse(strItem2, out dateTime2);

                    if (dateIsInvalid)
                        result = string.Compare(strItem1, strItem2);
                    else
                        result = DateTime.Compare(dateTime1, dateTime2);
                }

                return ascend ? result : -result;
            }

            private bool TryParse(string Str, out DateTime Result)
            {
                StringBuilder SB = new StringBuilder();
                char CH;

                for (int i = 0; i < Str.Length; i++)
                {
                    CH = Str[i];

                    // Keeps only digits, space, '.', ':', '-' and '/'. A text made only of other
                    // characters, such as "abc", becomes empty and is counted as today.
                    if ((CH >= '0' && CH <= '9') || CH == ' ' || CH == '.' || CH == ':' || CH == '-' || CH == '/')
                        SB.Append(CH);
                }

                string clear = SB.ToString().Trim();

                ///Leeres Textfeld wird als aktuelles Datum gewertet.
                if (clear == "")
                {
                    Result = DateTime.Today;
                    return true;
                }

                if (DateTime.TryParse(clear.Trim(), out Result))
                {
                    return true;
                }
                else
                {
                    // Fallback for "month/year" text: both parts must be integers. Two-digit years
                    // below 50 get 2000 added and other years below 100 get 1900 added, e.g. 7
                    // gives 2007 and 85 gives 1985. The month is clamped to 1–12, and the day set
                    // to 1.
                    int index = Str.IndexOf('/');

                    if (index != -1
                        && int.TryParse(Str.Substring(0, index).Trim(), out int MM)
                        && int.TryParse(Str.Substring(index + 1, Str.Length - index - 1).Trim(), out int YYYY))
                    {

                        if (YYYY < 50)
                            YYYY = 2000 + Math.Max(0, YYYY);

                        if (YYYY < 100)
                            YYYY += 1900;

                        Result = new DateTime(YYYY, Math.Max(1, Math.Min(12, MM)), 1);
                        return true;
                    }
                }

                return false;
            }
        }

        internal class MonatJahrComparer : BaseComparer
        {
            public MonatJahrComparer(int SortColumn, bool Ascend)
                : base(SortColumn, Ascend)
            {
            }

            /// <summary>
            /// Empty texts sort first in ascending order. Texts of length 7 read the month from
            /// characters 0–1 and the year from characters 3–6; other texts read a one-character
            /// month and the year from characters 2–5. Year decides first, then month.
            /// </summary>
            public override int Compare(object Item1, object Item2)
            {
                if (!ItemsValid(Item1, Item2))
                    return 0;

                ListViewItem LV_Item1 = (ListViewItem)Item1;
                ListViewItem LV_Item2 = (ListViewItem)Item2;

                // leere Texte zuerst abfangen
                if (LV_Item1.SubItems[sortColumn].Text.Length == 0)
                {
                    return ascend ? -1 : 1;
                }
                else if (LV_Item2.SubItems[sortColumn].Text.Length == 0)
                {
                    return ascend ? 1 : -1;
                }

                int i1Y = 0, i2Y = 0;
                int i1M = 0, i2M = 0;

                if (LV_Item1.SubItems[sortColumn].Text.Length == 7)
                {
                    i1Y = int.Parse(LV_Item1.SubItems[sortColumn].Text.Substring(3, 4));
                    i1M = int.Parse(LV_Item1.SubItems[sortColumn].Text.Substring(0, 2));
                }
                else
                {
                    i1Y = int.Parse(LV_Item1.SubItems[sortColumn].Text.Substring(2, 4));
                    i1M = int.Parse(LV_Item1.SubItems[sortColumn].Text.Substring(0, 1));
                }

                if (LV_Item2.SubItems[sortColumn].Text.Length == 7)
                {
                    i2Y = int.Parse(LV_Item2.SubItems[sortColumn].Text.Substring(3, 4));
                    i2M = int.Parse(LV_Item2.SubItems[sortColumn].Text.Substring(0, 2));
                }
                else
                {
                    i2Y = int.Parse(LV_Item2.SubItems[sortColumn].Text.Substring(2, 4));
                    i2M = int.Parse(LV_Item2.SubItems[sortColumn].Text.Substring(0, 1));
                }

                if (i1Y < i2Y)
                    return ascend ? -1 : 1;

                if (i1Y > i2Y)
                    return ascend ? 1 : -1;

                if (i1M < i2M)
                    return ascend ? -1 : 1;

                if (i1M > i2M)
                    return ascend ? 1 : -1;

                return 0;
            }
        }

        internal class SachkontoNrComparer : BaseComparer
        {
            private static bool mitSubKonten;
            /// <summary>
            /// Runs once per process on first use: reads a parameter from the current connection
            /// and turns on the sub-account rule for the values 98 and 97 only.
            /// </summary>
            static SachkontoNrComparer()
            {
                int skr = Convert.ToInt32(DbConnection.Current.getScalar("SELECT eSKR FROM fibuparameter WHERE FiBuParameterID=1"));

                mitSubKonten = skr == 98 || skr == 97;
            }

            public SachkontoNrComparer(int SortColumn, bool Ascend)
                : base(SortColumn, Ascend)
            {
            }

            /// <summary>
            /// Compares account numbers numerically, with empty texts first in ascending order.
            /// </summary>
            public override int Compare(object Item1, object Item2)
            {
                if (!ItemsValid(Item1, Item2))
                    return 0;

                ListViewItem LV_Item1 = (ListViewItem)Item1;
                ListViewItem LV_Item2 = (ListViewItem)Item2;
                string txt1 = LV_Item1.SubItems[sortColumn].Text;
                string txt2 = LV_Item2.SubItems[sortColumn].Text;

                // leere Texte zuerst abfangen
                if (txt1.Length == 0)
                {
                    return ascend ? -1 : 1;
                }
                else if (txt2.Length == 0)
                {
                    return ascend ? 1 : -1;
                }

                ///Bei Subkonten wird das Mutterkonto höher gereiht
                int result = int.MinValue;

                // With the rule on and lengths differing by exactly 2, the shorter number gets
                // "00" appended. Example: "1200" against "120001" compares 120000 with 120001, so
                // the parent account comes first; int.MinValue marks that no such case applied.
                if (mitSubKonten && txt1.Length != txt2.Length)
                {
                    if (txt1.Length == txt2.Length + 2)
                    {
                        result = Convert.ToInt32(txt1).CompareTo(Convert.ToInt32(txt2 + "00"));
                    }
                    else if (txt1.Length + 2 == txt2.Length)
                    {
                        result = Convert.ToInt32(txt1 + "00").CompareTo(Convert.ToInt32(txt2));
                    }
                }

                if (result == int.MinValue)
                    result = Convert.ToInt32(txt1).CompareTo(Convert.ToInt32(txt2));

                return ascend ? result : -result;
            }
        }

        public class TypNummerComparer : BaseComparer
        {
            public TypNummerComparer(int SortColumn, bool Ascend) : base(SortColumn, Ascend)
            { }

            /// <summary>
            /// Removes everything except digits and dots and parses the rest as int. Example:
            /// "RE-1042" gives 1042, while "V1.2" keeps "1.2", fails and counts as int.MaxValue, so
            /// it sorts last in ascending order.
            /// </summary>
            public override int Compare(object Item1, object Item2)
            {
                if (!ItemsValid(Item1, Item2))
                    return 0;

                var LV_Item1 = (ListViewItem)Item1;
                var LV_Item2 = (ListViewItem)Item2;
                string txt1 = LV_Item1.SubItems[sortColumn].Text;
                string txt2 = LV_Item2.SubItems[sortColumn].Text;

                int num1, num2;
                num1 = int.TryParse(removeLetters.Replace(txt1, ""), out num1) ? num1 : int.MaxValue;
                num2 = int.TryParse(removeLetters.Replace(txt2, ""), out num2) ? num2 : int.MaxValue;

                return ascend ? num1.CompareTo(num2) : num2.CompareTo(num1);
            }

            static Regex removeLetters = new Regex("[^0-9.]");
        }

        /// <summary>
        /// Declared inside this class, so within it the name means this comparer and not
        /// System.StringComparer. Texts are compared with the culture-aware string.Compare.
        /// </summary>
        internal class StringComparer : BaseComparer
        {
            public StringComparer(int SortColumn, bool Ascend)
                : base(SortColumn, Ascend)
            {
            }

            public override int Compare(object Item1, object Item2)
            {
                if (!ItemsValid(Item1, Item2))
                    return 0;

                ListViewItem LV_Item1 = (ListViewItem)Item1;
                ListViewItem LV_Item2 = (ListViewItem)Item2;
                int result = 0;

                if (LV_Item1.SubItems.Count > sortColumn && LV_Item2.SubItems.Count > sortColumn)
                    result = string.Compare(LV_Item1.SubItems[sortColumn].Text, LV_Item2.SubItems[sortColumn].Text);

                return ascend ? result : -result;
            }
        }

        internal class NummerComparer : BaseComparer
        {
            public NummerComparer(int SortColumn, bool Ascend)
                : base(SortColumn, Ascend)
            {
            }

            /// <summary>
            /// Pure digit strings sort numerically before all others in ascending order. Two
            /// non-numeric texts compare as strings.
            /// </summary>
            public override int Compare(object Item1, object Item2)
            {
                if (!ItemsValid(Item1, Item2))
                    return 0;

                ListViewItem LV_Item1 = (ListViewItem)Item1;
                ListViewItem LV_Item2 = (ListViewItem)Item2;

                string txt1 = LV_Item1.SubItems[sortColumn].Text;
                string txt2 = LV_Item2.SubItems[sortColumn].Text;

                bool isOK1, isOK2;
                int num1 = Parse(txt1, out isOK1);
                int num2 = Parse(txt2, out isOK2);

                int result;

                if (isOK1 && isOK2)
                {
                    result = Math.Sign(num1 - num2);
                }
                else if (isOK1)
                    result = -1;
                else if (isOK2)
                    result = 1;
                else
                    result = string.Compare(txt1, txt2);

                return ascend ? result : -result;
            }

            /// <summary>
            /// Builds the number from the last digit backwards; any non-digit makes the text
            /// invalid. An empty text counts as valid and gives 0.
            /// </summary>
            private int Parse(string S, out bool IsValid)
            {
                int result = 0;
                int digit = 1;

                for (int i = S.Length - 1; i >= 0; --i)
                {
                    char c = S[i];

                    if (c < '0' || c > '9')
                    {
                        IsValid = false;
                        return 0;
                    }

                    result += (c - '0') * digit;
                    digit *= 10;
                }

                IsValid = true;
                return result;
            }
        }

        internal class IntComparer : BaseComparer
        {
            public IntComparer(int SortColumn, bool Ascend)
                : base(SortColumn, Ascend)
            {
            }

            /// <summary>
            /// Empty texts sort first in ascending order, and two ints compare by value. When the
            /// first text parses and the second does not, the int comes first in ascending order.
            /// When the first does not parse, the second is not parsed, and both texts are compared
            /// as strings.
            /// </summary>
            public override int Compare(object Item1, object Item2)
            {
                if (!ItemsValid(Item1, Item2))
                    return 0;

                ListViewItem LV_Item1 = (ListViewItem)Item1;
                ListViewItem LV_Item2 = (ListViewItem)Item2;

                string txt1 = LV_Item1.SubItems[sortColumn].Text;
                string txt2 = LV_Item2.SubItems[sortColumn].Text;

                int val1 = 0,
                   val2 = 0;
                int result = 0;

                bool isInt1 = false,
                     isInt2 = false;

                // leere Texte zuerst abfangen
                if (txt1.Length == 0)
                {
                    return ascend ? -1 : 1;
                }
                else if (txt2.Length == 0)
                {
                    return ascend ? 1 : -1;
                }

                // try parsing the strings
                if (!(isInt1 = int.TryParse(txt1, out val1)) || !(isInt2 = int.TryParse(txt2, out val2)))
                {
                    if (isInt1 != isInt2)
                    {
                        return (ascend == isInt1) ? -1 : 1;
                    }
                    else
                    {
                        result = string.Compare(txt1, txt2);
                    }
                }
                else
                {
                    if (val1 < val2)
                    {
                        return ascend ? -1 : 1;
                    }
                    else if (val1 > val2)
                    {
                        return ascend ? 1 : -1;
                    }
                }

                // return result
                return ascend ? result : -result;
            }
        }
        internal class DecimalComparer : BaseComparer
        {
            /// <summary>
            /// Comparison characters and spaces around the number are trimmed. Example: "&gt; 5"
            /// compares as "5".
            /// </summary>
            private static char[] trimchars = new char[] { '<', '>', '=', ' ' };
            public DecimalComparer(int SortColumn, bool Ascend)
                : base(SortColumn, Ascend)
            {
            }
            
            /// <summary>
            /// Same ordering rules as IntComparer, applied to decimals parsed with the current
            /// culture.
            /// </summary>
            public override int Compare(object Item1, object Item2)
            {
                if (!ItemsValid(Item1, Item2))
                    return 0;

                string txt1 = ((ListViewItem)Item1).SubItems[sortColumn].Text.Trim(trimchars);
                string txt2 = ((ListViewItem)Item2).SubItems[sortColumn].Text.Trim(trimchars);
                decimal val1 = new decimal(-1, -1, -1, true, 0);
                decimal val2 = new decimal(-1, -1, -1, true, 0);
                int result = 0;

                bool isDec1 = false,
                    isDec2 = false;

                // leere Texte zuerst abfangen
                if (txt1.Length == 0)
                {
                    return ascend ? -1 : 1;
                }
                else if (txt2.Length == 0)
                {
                    return ascend ? 1 : -1;
                }

                // try parsing the strings
                if (!(isDec1 = decimal.TryParse(txt1, out val1)) || !(isDec2 = decimal.TryParse(txt2, out val2)))
                {
                    if (isDec1 != isDec2)
                    {
                        return (ascend == isDec1) ? -1 : 1;
                    }
                    else
                    {
                        result = string.Compare(txt1, txt2);
                    }
                }
                else
                {
                    if (val1 < val2)
                    {
                        return ascend ? -1 : 1;
                    }
                    else if (val1 > val2)
                    {
                        return ascend ? 1 : -1;
                    }
                }

                // return result
                return ascend ? result : -result;
            }
        }

        internal class EinheitenComparer : BaseComparer
        {
            public EinheitenComparer(int SortColumn, bool Ascend)
                : base(SortColumn, Ascend)
            {
            }

            /// <summary>
            /// Splits each text into a leading number and a unit. The same unit compares
            /// numerically, and different units compare by unit text only, so values are grouped by
            /// unit.
            /// </summary>
            public override int Compare(object X, object Y)
            {
                if (!ItemsValid(X, Y))
                    return 0;

                ListViewItem x = X as ListViewItem;
                ListViewItem y = Y as ListViewItem;

                string Einheit1, Einheit2;
                decimal d1 = Parse(x.SubItems[sortColumn].Text, out Einheit1);
                decimal d2 = Parse(y.SubItems[sortColumn].Text, out Einheit2);

                int result;


                if (Einheit1 == Einheit2)
                {
                    result = decimal.Compare(d1, d2);
                }
                else
                {
                    result = string.Compare(Einheit1, Einheit2);
                }

                return ascend ? result : -result;
            }

            /// <summary>
            /// Both separators are read from the culture current at first use and then kept for the
            /// process.
            /// </summary>
            private static char separator1 = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            private static char separator2 = CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator[0];

            /// <summary>
            /// Scans while characters are digits, the two separators or signs. Example: "12 kg"
            /// stops at the space and gives 12 with unit "kg". Text starting with another character
            /// gives 0, with the whole text as unit.
            /// </summary>
            private decimal Parse(string Text, out string Einheit)
            {
                if (Text.Length == 0)
                {
                    Einheit = "";
                    return 0M;
                }

                int i = -1;
                char c;

                do
                {
                    c = Text[++i];
                }
                while (i < Text.Length - 1 && (char.IsDigit(c) || (c == separator1 || c == separator2) || (c == '+' || c == '-')));

                if (i == 0)
                {
                    Einheit = Text.Trim();
                    return 0;
                }

                if (i == Text.Length)
                {
                    Einheit = "";
                    return decimal.Parse(Text);
                }

                Einheit = (Text.Substring(i)).Trim();

                return decimal.Parse(Text.Substring(0, i));
            }
        }

        internal class TagComparer : BaseComparer
        {
            public TagComparer(int SortColumn, bool Ascend)
                : base(SortColumn, Ascend)
            {
            }

            /// <summary>
            /// Compares the sub-items' Tag objects instead of their texts. Null tags sort after set
            /// ones in ascending order, and tags of different or unlisted types count as equal.
            /// </summary>
            public override int Compare(object X, object Y)
            {
                if (!ItemsValid(X, Y))
                    return 0;

                ListViewItem x = X as ListViewItem;
                ListViewItem y = Y as ListViewItem;

                object Tag1 = x.SubItems[sortColumn].Tag;
                object Tag2 = y.SubItems[sortColumn].Tag;

                if (Tag1 == null)
                {
                    if (Tag2 == null)
                        return 0;
                    return ascend ? 1 : -1;
                }
                else
                {
                    if (Tag2 == null)
                        return ascend ? -1 : 1;
                }

                if (Tag1 is int && Tag2 is int)
                {
                    int val1 = (int)Tag1;
                    int val2 = (int)Tag2;

                    if (val1 == val2)
                        return 0;
                    else
                        return (val1 < val2) == ascend ? -1 : 1;
                }
                else if (Tag1 is decimal && Tag2 is decimal)
                {
                    decimal val1 = (decimal)Tag1;
                    decimal val2 = (decimal)Tag2;

                    if (val1 == val2)
                        return 0;
                    else
                        return (val1 < val2) == ascend ? -1 : 1;

                }
                else if (Tag1 is double && Tag2 is double)
                {
                    double val1 = (double)Tag1;
                    double val2 = (double)Tag2;

                    if (val1 == val2)
                        return 0;
                    else
                        return (val1 < val2) == ascend ? -1 : 1;
                }
                else if (Tag1 is WertEinheit && Tag2 is WertEinheit)
                {
                    // Copies are compared, so ConvertTo does not change the stored tags. Values
                    // with different unit categories count as equal; otherwise the first value is
                    // converted to the second one's unit before comparing.
                    var we1 = new WertEinheit(Tag1 as WertEinheit);
                    var we2 = new WertEinheit(Tag2 as WertEinheit);

                    if (we1.AktEinheit == null || we2.AktEinheit == null)
                    {
                        if (we1 == we2)
                            return 0;
                        else
                            return (we1.Wert < we2.Wert) == ascend ? -1 : 1;
                    }

                    if (we1.AktEinheit.Kategorie != we2.AktEinheit.Kategorie)
                        return 0;

                    we1.ConvertTo(we2.AktEinheit);

                    if (we1 == we2)
                        return 0;
                    else
                    {
                        return (we1.Wert < we2.Wert) == ascend ? -1 : 1;
                    }

                }
                else if (Tag1 is DateTime && Tag2 is DateTime)
                {
                    DateTime d1 = (DateTime)Tag1;
                    DateTime d2 = (DateTime)Tag2;

                    if (d1 == d2)
                        return 0;
                    else
                        return (d1 < d2) == ascend ? -1 : 1;

                }
                else if (Tag1 is char && Tag2 is char)
                {
                    char ch1 = (char)Tag1;
                    char ch2 = (char)Tag2;

                    if (ch1 == ch2)
                        return 0;
                    else
                        return (ch1 < ch2) == ascend ? -1 : 1;

                }
                else if (Tag1 is string && Tag2 is string)
                {
                    // Strings use the culture-aware string.Compare, swapping the arguments for
                    // descending order.
                    if (ascend)
                        return string.Compare(Tag1 as string, Tag2 as string);
                    else
                        return string.Compare(Tag2 as string, Tag1 as string);
                }

                return 0;
            }
        }

        #region EventArgs

        /// <summary>
        /// Delegate type of the RequestToolTip event.
        /// </summary>
        public delegate void RequestToolTipEventHandler(object sender, RequestToolTipEventArgs e);

        /// <summary>
        /// Nested delegate with the same name as the Windows Forms type, used by IsScrolled.
        /// </summary>
        public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

        public class ScrollEventArgs : EventArgs
        {
            /// <summary>
            /// OnScroll creates these arguments with the parameterless constructor, so handlers
            /// always receive false here.
            /// </summary>
            public bool scrolled;

            public ScrollEventArgs()
            {
                scrolled = false;
            }

            public ScrollEventArgs(bool isscrolled)
            {
                scrolled = isscrolled;
            }
        }
        #endregion
    }
}
