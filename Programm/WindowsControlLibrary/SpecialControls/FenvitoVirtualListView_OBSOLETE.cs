/*
 * A details-view list that shows the rows of an SQL query without loading them all. The native
 * list is told only the row count, and rows are fetched page by page into a fixed-size cache as
 * the list asks for them. Init, or the SQL and PIdx setters, run InitCacheData. It adds the ORDER
 * BY from OrderBy, stores the total in Results and fills the first page. After that, cache-hint
 * notifications drive UpdateCacheData, which slides the cache window and fetches only the empty
 * slots. The SQLServerDotNet type pages with LIMIT and reads FOUND_ROWS; other types declare a
 * named scroll cursor and FETCH from it. WndProc answers text and image requests from item_list,
 * or from Items2 for native indices at or past Results, and OnItemChanged mirrors native selection
 * and focus into SelectedItems and SelectedIndices.
 */
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Tools;
using Daten;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Export.Excel;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interop;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;
namespace WindowsControlLibrary.SpecialControls
{
	[ToolboxItem(false)]
	[Obsolete]
	public class FenvitoVirtualListView_OBSOLETE : BaseListView
	{
		private static readonly Type tListView = typeof(ListView);

		private static readonly Type tListViewItem = typeof(ListViewItem);

		/// <summary>
		/// The nested ListViewSubItem type is looked up by name so that its private text field can
		/// be reached for in-place edits.
		/// </summary>
		private static readonly Type tListViewSubItem = FenvitoVirtualListView_OBSOLETE.tListViewItem.GetNestedType("ListViewSubItem");

		private static readonly FieldInfo fiItemCount = FenvitoVirtualListView_OBSOLETE.tListView.GetField("itemCount", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// The private listView field of ListViewItem. Each item built here gets this control
		/// written into it, which attaches the item to the control without going through an item
		/// collection.
		/// </summary>
		private static readonly FieldInfo fiListView = FenvitoVirtualListView_OBSOLETE.tListViewItem.GetField("listView", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// The private lastIndex field of ListViewItem. Every cached item gets its absolute row
		/// number stored here. SetFocused, SetSelection and SetFocusSelection read it back to
		/// address the native row, so it must stay in step with the row the item shows.
		/// </summary>
		private static readonly FieldInfo fiLastIndex = FenvitoVirtualListView_OBSOLETE.tListViewItem.GetField("lastIndex", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// The private text field of a subitem. The label-edit branch of WndProc writes the edited
		/// text straight into it.
		/// </summary>
		private static readonly FieldInfo fiText = FenvitoVirtualListView_OBSOLETE.tListViewSubItem.GetField("text", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// Epoch for the cursor name built in Init. Hundredths of seconds since this date, plus a
		/// hundredths part taken from the current milliseconds, are written in base 36.
		/// </summary>
		private static readonly DateTime ref_dt = new DateTime(2000, 1, 1);

		/// <summary>
		/// Cache of built items. Slot i holds absolute row FirstIndex + i, and the array has
		/// CacheSize entries after Init. A null slot means that row is not loaded.
		/// </summary>
		internal ListViewItem[] item_list;

		/// <summary>
		/// Encoding used to turn display text into bytes when the native list asks for ANSI text.
		/// </summary>
		private readonly Encoding ansi_encoding = Encoding.Default;

		/// <summary>
		/// Copied from the connection in Init. SQLServerDotNet selects LIMIT paging; every other
		/// type selects the scroll-cursor paging.
		/// </summary>
		private DB_TYPE dbType;

		/// <summary>
		/// Kept in step with the native focus state by OnItemChanged and cleared when the focused
		/// item is removed.
		/// </summary>
		private ListViewItem focusedLVI;

		/// <summary>
		/// Item built by addItem. addoldItems later puts it back into slot 0, so addItem must have
		/// run first.
		/// </summary>
		private ListViewItem lviNeu;

		/// <summary>
		/// The one selected item as seen by OnItemChanged. OnLVItemCollChanged compares it against
		/// removed items.
		/// </summary>
		private ListViewItem selectedLVI;

		private readonly SelectedItemsBase lvic_s;

		private readonly SelectedIndicesBase lvic_sid;

		/// <summary>
		/// True from the DECLARE in InitCacheData until CloseCursor succeeds, so ResetCacheData
		/// knows a cursor must be closed.
		/// </summary>
		private bool bCursorOpen;

		/// <summary>
		/// When true, Init scrolls a reloaded result back to roughly the previous scroll offset.
		/// </summary>
		public bool ScrollpositionBeiNeuerSucheMerken = true;

		/// <summary>
		/// Together with one specific list name and sort column 1, makes OrderBy sort by a numeric
		/// expression instead of by the ordinal.
		/// </summary>
		public bool SortierungNachZahlen;

		private bool[] sortable;

		/// <summary>
		/// Total reported by FOUND_ROWS after the most recent UpdateCacheData fetch.
		/// </summary>
		private int curResults = -1;

		/// <summary>
		/// When nonzero, UpdateCacheData asks the database for rows starting one row earlier, but
		/// still stores them from the original first missing row.
		/// </summary>
		public int firstneusetzen;

		/// <summary>
		/// The row count last sent to the native list.
		/// </summary>
		private int itemCount;

		/// <summary>
		/// Estimated row height in pixels. Init uses it to restore the scroll position and nudges
		/// it by one after each restore.
		/// </summary>
		private int lviheight = 16;

		/// <summary>
		/// Last absolute row the cache window can hold, equal to FirstIndex + CacheSize - 1. It is
		/// -1 while nothing is loaded.
		/// </summary>
		private int maxCache = -1;

		/// <summary>
		/// Number of columns copied per row: the smaller of the list's column count and the
		/// result's column count.
		/// </summary>
		private int maxFields;

		/// <summary>
		/// Last row of the first page. OnItemChanged uses it as the length of the window it loads
		/// around a row outside the cache.
		/// </summary>
		private int maxSeach = -1;

		private int minSeach = -1;

		/// <summary>
		/// One-based result column used as the ORDER BY ordinal. 0 means sort by the name in
		/// sortColumnString, and -1 means no column sort.
		/// </summary>
		private int sqlSortColumn;

		private int visibleRows;

		/// <summary>
		/// Maps each list column to the result column it shows. Built as the identity by Init_vcaa
		/// when not set.
		/// </summary>
		private int[] vcaa;

		/// <summary>
		/// Text arrays parallel to item_list. UpdateCacheData treats a null entry as a row that
		/// still has to be fetched.
		/// </summary>
		private object[] obj_list;

		/// <summary>
		/// Per-column .NET format strings that FillRow applies. A null entry means default text.
		/// </summary>
		private string[] vcfa;

		/// <summary>
		/// Name of the result column whose value becomes each item's Tag.
		/// </summary>
		private string _pidx_;

		private string _sql_;

		/// <summary>
		/// Trimmed copy of the query that the paging queries build on. On SQLServerDotNet it has
		/// SQL_CALC_FOUND_ROWS inserted and any trailing LIMIT removed.
		/// </summary>
		public string _sql2_;

		/// <summary>
		/// Name of the scroll cursor, made unique per Init from the database clock.
		/// </summary>
		private string dbCursor = "";

		/// <summary>
		/// Extra ORDER BY term that OrderBy appends after the main sort key.
		/// </summary>
		private string sekundärSortierung;

		/// <summary>
		/// Column name to sort by while sqlSortColumn is 0. It is set by SetSortingColumn(string,
		/// ...).
		/// </summary>
		private string sortColumnString;

		/// <summary>
		/// Only Init sets this, and it never lets the value drop below 100. It is the length of
		/// both cache arrays.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CacheSize
		{
			get;
			private set;
		} = 100;


		/// <summary>
		/// When false, OrderBy appends neither the secondary term nor the ",1" tie-breaker.
		/// </summary>
		public bool ZweiteSortierungZulassen
		{
			get;
			set;
		} = true;


		/// <summary>
		/// Absolute row held in cache slot 0. While it is -1, the text and image queries return
		/// nothing.
		/// </summary>
		public int FirstIndex
		{
			get;
			private set;
		} = -1;


		/// <summary>
		/// Fewest rows UpdateCacheData shifts the cache by, so that small scrolls do not trigger
		/// fetches of one or two rows.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MinSeachRegion
		{
			get;
		} = 10;


		/// <summary>
		/// Total number of query rows. Native indices below it are served from the cache; indices
		/// at or above it are looked up in Items2.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int Results
		{
			get;
			private set;
		} = -1;


		/// <summary>
		/// Size of the first page InitCacheData fetches, and the default amount for LIMIT paging.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SeachRegion
		{
			get;
		} = 50;


		/// <summary>
		/// Number of rows a fetch that is too small is widened by, backward or forward depending on
		/// the scroll direction.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SeachRegionOfs
		{
			get;
		} = 10;


		/// <summary>
		/// Maps akt_sortierRichtung 1 to Ascending and 0 to Descending; any other value gives None.
		/// The setter ignores its value and keeps the native sort at None, because sorting happens
		/// in SQL.
		/// </summary>
		public SortOrder Sorting
		{
			get
			{
				if (base.akt_sortierRichtung != 1)
				{
					if (base.akt_sortierRichtung != 0)
					{
						return SortOrder.None;
					}
					return SortOrder.Descending;
				}
				return SortOrder.Ascending;
			}
			set
			{
				base.Sorting = SortOrder.None;
			}
		}

		/// <summary>
		/// The setter ignores its value and always keeps the details view.
		/// </summary>
		public View View
		{
			get
			{
				return base.View;
			}
			set
			{
				base.View = View.Details;
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				createParams.Style |= LVM_FIRST;
				return createParams;
			}
		}
		/// <summary>
		/// Returns Items2, so callers of the base API work on the collection of extra rows, not on
		/// the query rows.
		/// </summary>
		public override ListViewItemsBase Items
		{
			get
			{
				return this.Items2;
			}
		}

		public ListViewItemCollection2 Items2
		{
			get;
		}

		/// <summary>
		/// Kept by OnItemChanged with at most one item. It is never read back from the native
		/// control.
		/// </summary>
		public override SelectedItemsBase SelectedItems
		{
			get
			{
				return this.lvic_s;
			}
		}

		/// <summary>
		/// Holds the native row index of the selected item, set by OnItemChanged.
		/// </summary>
		public override SelectedIndicesBase SelectedIndices
		{
			get
			{
				return this.lvic_sid;
			}
		}

		public override ListViewItem FocusedItem
		{
			get
			{
				return this.focusedLVI;
			}
		}

		/// <summary>
		/// Always false, and the setter does nothing. OnItemChanged keeps only one selected item.
		/// </summary>
		public bool MultiSelect
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool[] Sortable
		{
			// Resizes the flags to the current column count. Existing flags are kept, and each new
			// column gets true only when the header is clickable. With 3 flags and 5 columns,
			// columns 3 and 4 take the header state.
			get
			{
				if (this.sortable == null || this.sortable.Length != base.Columns.Count)
				{
					if (this.sortable == null)
					{
						this.sortable = new bool[0];
					}
					bool[] newSortable = new bool[base.Columns.Count];
					for (int i = 0; i < Math.Min(this.sortable.Length, newSortable.Length); i++)
					{
						newSortable[i] = this.sortable[i];
					}
					for (int j = this.sortable.Length; j < newSortable.Length; j++)
					{
						newSortable[j] = (base.HeaderStyle == ColumnHeaderStyle.Clickable);
					}
					this.sortable = newSortable;
				}
				return this.sortable;
			}
			// Builds a fresh array of the column count. Entries from value are copied up to that
			// count, and positions beyond value's length follow the clickable-header default.
			set
			{
				this.sortable = new bool[base.Columns.Count];
				if (value == null)
				{
					for (int i = this.sortable.Length; i < this.sortable.Length; i++)
					{
						this.sortable[i] = (base.HeaderStyle == ColumnHeaderStyle.Clickable);
					}
					return;
				}
				for (int j = 0; j < Math.Min(this.sortable.Length, value.Length); j++)
				{
					this.sortable[j] = value[j];
				}
				for (int k = value.Length; k < this.sortable.Length; k++)
				{
					this.sortable[k] = (base.HeaderStyle == ColumnHeaderStyle.Clickable);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int[] ColumnAssignArray
		{
			get
			{
				return this.vcaa;
			}
			// Stores a copy, so later changes to the caller's array do not alter the column
			// mapping.
			set
			{
				this.vcaa = (int[])value.Clone();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int ItemCount
		{
			get
			{
				return this.itemCount;
			}
			// Before the window handle exists, only the field is set. OnHandleCreated sends the
			// stored count later.
			set
			{
				this.itemCount = value;
				if (base.IsHandleCreated)
				{
					this.SetVirtualItemCount();
				}
			}
		}

		/// <summary>
		/// Number of rows in the last cache hint that spanned at least two rows, recorded by
		/// OnCacheHint.
		/// </summary>
		public int OldAnzahlSichtbareItems
		{
			get;
			private set;
		}

		/// <summary>
		/// First row of the last fetched window. UpdateCacheData compares it with a new hint to
		/// tell whether the view moved up.
		/// </summary>
		public int OldFirstIndex
		{
			get;
			private set;
		}

		/// <summary>
		/// Last row of the last fetched window, paired with OldFirstIndex to detect upward
		/// scrolling.
		/// </summary>
		public int OldLastIndex
		{
			get;
			private set;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string[] ColumnFormatArray
		{
			get
			{
				return this.vcfa;
			}
			set
			{
				this.vcfa = (string[])value.Clone();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string PIdx
		{
			get
			{
				return this._pidx_;
			}
			// A non-empty index column reloads from row 0 right away. An empty or null value only
			// clears the cache.
			set
			{
				this._pidx_ = value;
				string pidx = this._pidx_;
				if (pidx != null && !(pidx == ""))
				{
					this.InitCacheData(0);
					return;
				}
				this.ResetCacheData();
			}
		}

		public string SekundärSortierung
		{
			get
			{
				return this.sekundärSortierung;
			}
			// Whitespace-only text is stored as null, so OrderBy leaves the secondary term out.
			set
			{
				if (value == null)
				{
					this.sekundärSortierung = value;
					return;
				}
				value = value.Trim();
				this.sekundärSortierung = ((value == "") ? null : value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string SQL
		{
			get
			{
				return this._sql_;
			}
			// Setting non-empty SQL reloads immediately through InitCacheData, which throws if
			// Init has not yet allocated the cache or set a connection.
			set
			{
				this._sql_ = value;
				string sql = this._sql_;
				if (sql != null && !(sql == ""))
				{
					this.InitCacheData(0);
					return;
				}
				this.ResetCacheData();
			}
		}

		/// <summary>
		/// Raised at the start of every InitCacheData, before the old cache is cleared.
		/// </summary>
		public event EventHandler Reload;

		[Category("Data")]
		public event QueryAdditionalDataHandler QueryAdditionalData;

		/// <summary>
		/// When set, the handler fills a new item from the data row in place of FillRow. Its
		/// subitem texts for the first maxFields columns are then copied into obj_list.
		/// </summary>
		public event QueryItemHandler QueryItem;

		[Category("Data")]
		public event QueryItemIndentHandler QueryItemIndent;

		[Category("Data")]
		public event QueryItemImageHandler QueryItemImage;

		/// <summary>
		/// When set, it replaces OnQueryItemText for every display-text request.
		/// </summary>
		[Category("Data")]
		public event QueryItemTextHandler QueryItemText;

		public FenvitoVirtualListView_OBSOLETE()
		{
			// Without a current user the constructor stops here, so Items2 and the selection
			// collections stay null.
			if (User.Current == null)
			{
				return;
			}
			base.View = View.Details;
			base.Sorting = SortOrder.None;
			base.MultiSelect = false;
			this.Resize += new EventHandler(this.OnResize);
			this.item_list = new ListViewItem[0];
			this.Items2 = new ListViewItemCollection2(this);
			this.lvic_s = new SelectedItemsBase(new ArrayList());
			this.lvic_sid = new SelectedIndicesBase(new ArrayList());
			this.Items2.LVItemCollChanged += new LVItemCollChangedHandler(this.OnLVItemCollChanged);
			// Looks for the base header menu entry for automatic column sizing and relabels it so
			// the label says it acts on the current page.
			if (this.columnHeaderContextMenu == null || this.columnHeaderContextMenu.MenuItems == null)
			{
				return;
			}
			for (int i = this.columnHeaderContextMenu.MenuItems.Count - 1; i >= 0; i--)
			{
				if (this.columnHeaderContextMenu.MenuItems[i].Text == Sprachtools.Translate("Spalten automatisch anpassen", new object[0]))
				{
					this.columnHeaderContextMenu.MenuItems[i].Text = Sprachtools.Translate("Spalten automat. anpassen (aktuelle Seite)", new object[0]);
					break;
				}
			}
		}

		/// <summary>
		/// Runs Sql and builds one item per row, each tagged with Belegid. Each row overwrites the
		/// new slot 0, so only the last row stays. The first SeachRegion cached entries move down
		/// by one, ItemCount and Results grow by one, and row 0 is focused and selected.
		/// </summary>
		public void addItem(int Belegid, string Sql)
		{
			List<ListViewItem> addedItems = new List<ListViewItem>();
			ZephirDataTable fenvitoDataTable = new ZephirDataTable(this.dbConn, Sql);
			int columnCount = fenvitoDataTable.ColumnCount;
			// Temporary arrays of SeachRegion + 1 entries (51 by default). Only that many leading
			// slots of the cache are rewritten; slots beyond keep their contents.
			ListViewItem[] newItemList = new ListViewItem[this.SeachRegion + 1];
			object[] newObjList = new object[this.SeachRegion + 1];
			foreach (ZephirDataRow current in fenvitoDataTable)
			{
				string[] texts = new string[columnCount];
				this.lviNeu = new ListViewItem(texts);
				this.lviNeu.Tag = Belegid;
				// Row 0 is written into lastIndex so that SetFocusSelection(0) below addresses
				// this item.
				FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(this.lviNeu, 0);
				this.QueryItem(this.lviNeu, current);
				for (int i = 0; i < this.maxFields; i++)
				{
					texts[i] = this.lviNeu.SubItems[i].Text;
				}
				FenvitoVirtualListView_OBSOLETE.fiListView.SetValue(this.lviNeu, this);
				newItemList[0] = this.lviNeu;
				newObjList[0] = texts;
				addedItems.Add(this.lviNeu);
			}
			for (int j = 1; j <= this.SeachRegion; j++)
			{
				newItemList[j] = this.item_list[j - 1];
				newObjList[j] = this.obj_list[j - 1];
			}
			for (int k = 0; k <= newItemList.Length - 1; k++)
			{
				this.item_list[k] = newItemList[k];
				this.obj_list[k] = newObjList[k];
			}
			this.ItemCount++;
			this.Results++;
			base.Focus();
			this.EnsureVisible(0);
			this.SetFocusSelection(0, true);
			if (this.QueryAdditionalData != null)
			{
				this.QueryAdditionalData(this, addedItems);
			}
		}

		/// <summary>
		/// Used by UpdateCacheData when the fetch would start before row 0. Rows of SQL fill slots
		/// 1 onward, with lastIndex equal to the slot. The item from addItem is then put back into
		/// slot 0.
		/// </summary>
		public void addoldItems(int Länge, string SQL)
		{
			ZephirDataTable fenvitoDataTable = new ZephirDataTable(this.dbConn, SQL);
			int columnCount = fenvitoDataTable.ColumnCount;
			int ordinal = fenvitoDataTable.GetOrdinal(this._pidx_);
			int rowIndex = 1;
			foreach (ZephirDataRow current in fenvitoDataTable)
			{
				string[] texts = new string[columnCount];
				ListViewItem listViewItem = new ListViewItem(texts);
				listViewItem.Tag = current[ordinal];
				FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(listViewItem, rowIndex);
				this.QueryItem(listViewItem, current);
				for (int i = 0; i < this.maxFields; i++)
				{
					texts[i] = listViewItem.SubItems[i].Text;
				}
				FenvitoVirtualListView_OBSOLETE.fiListView.SetValue(listViewItem, this);
				this.item_list[rowIndex] = listViewItem;
				this.obj_list[rowIndex] = texts;
				rowIndex++;
			}
			FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(this.lviNeu, 0);
			string[] newItemTexts = new string[columnCount];
			for (int j = 0; j < this.maxFields; j++)
			{
				newItemTexts[j] = this.lviNeu.SubItems[j].Text;
			}
			FenvitoVirtualListView_OBSOLETE.fiListView.SetValue(this.lviNeu, this);
			this.item_list[0] = this.lviNeu;
			this.obj_list[0] = newItemTexts;
			base.Focus();
			this.EnsureVisible(0);
			this.SetFocusSelection(0, true);
		}

		/// <summary>
		/// Only acts for DB_TYPE.POSTGRESQL connections, since only those have a cursor. It returns
		/// false only when CLOSE throws. A closed connection returns true but leaves bCursorOpen
		/// set.
		/// </summary>
		private bool CloseCursor()
		{
			if (this.dbConn != null && this.dbType == DB_TYPE.POSTGRESQL && this.dbConn.Datenbankverbindung.Real_DB_Connection is DB_PostgreSQLConnection)
			{
				try
				{
					Trace.WriteLine("Close Cursor: " + this.dbCursor, "VLV");
					if (this.dbConn.State == ConnectionState.Open)
					{
						this.dbConn.EnableExceptions();
						this.dbConn.nonquery("CLOSE " + this.dbCursor, new Parameter[0]);
						this.bCursorOpen = false;
					}
					return true;
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message, "VLV");
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Finds LVI in the cache by reference; a slot equal to the cache length means it is not
		/// cached. A cached item is cut out and later entries move up one slot. Those entries, and
		/// then every extra row in Items2, are renumbered from the deleted item's index.
		/// </summary>
		public override void DeleteItem(ListViewItem LVI, bool Selektion = true)
		{
			int index = LVI.Index;
			int slot = 0;
			int nextIndex;
			ListViewItem[] cachedItems = this.item_list;
			for (int i = 0; i < cachedItems.Length; i++)
			{
				ListViewItem listViewItem = cachedItems[i];
				if (listViewItem == LVI)
				{
					break;
				}
				slot++;
			}
			// Example: CacheSize 100 and slot 3. Entries 0 to 2 are copied as they are, entries 4
			// to 99 move to 3 to 98, and slot 99 becomes empty.
			if (slot < this.item_list.Length)
			{
				object[] newObjList = new object[this.CacheSize];
				if (slot > 0)
				{
					Array.Copy(this.obj_list, 0, newObjList, 0, slot);
				}
				if (slot < this.CacheSize)
				{
					Array.Copy(this.obj_list, slot + 1, newObjList, slot, this.CacheSize - slot - 1);
				}
				this.obj_list = newObjList;
				// item_list still holds the old array here, so this reads the deleted item's own
				// index, which becomes the first new index.
				nextIndex = this.item_list[slot].Index;
				ListViewItem[] newItemList = new ListViewItem[this.CacheSize];
				if (slot > 0)
				{
					Array.Copy(this.item_list, 0, newItemList, 0, slot);
				}
				if (slot < this.CacheSize)
				{
					Array.Copy(this.item_list, slot + 1, newItemList, slot, this.CacheSize - slot - 1);
					for (int j = slot; j < this.CacheSize; j++)
					{
						if (newItemList[j] != null)
						{
							FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(newItemList[j], nextIndex++);
						}
					}
				}
				this.item_list = newItemList;
				for (int k = 0; k < this.Items2.AddListCount; k++)
				{
					FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(this.Items[k], nextIndex++);
				}
				this.Results--;
				Trace.WriteLine("VLV: Delete Array " + slot.ToString());
				// Code -2 lowers ItemCount by one and clears the native selection and focus if
				// they were on LVI.
				this.OnLVItemCollChanged(LVI, 0, -2);
			}
			else if (this.Items2.AddListCount > 0)
			{
				Trace.WriteLine("VLV: Delete Array EXTRA " + slot.ToString());
				nextIndex = this.Items[0].Index;
				this.Items.Remove(LVI);
				for (int k = 0; k < this.Items2.AddListCount; k++)
				{
					FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(this.Items[k], nextIndex++);
				}
			}
			// Selects the row at the deleted position, moved back to the new last row when needed.
			// For example, with 9 rows left, index 9 becomes 8.
			if (this.itemCount > 0 && Selektion)
			{
				if (index >= this.itemCount)
				{
					index = this.itemCount - 1;
				}
				this.SetFocusSelection(index, true);
				this.EnsureVisible(index);
			}
		}

		/// <summary>
		/// Treats LVIindex directly as a cache slot and removes it the same way as the item
		/// overload, but without renumbering lastIndex.
		/// </summary>
		public override void DeleteItem(int LVIindex, bool Select)
		{
			int selectionIndex = LVIindex;
			int slot = LVIindex;
			if (slot < this.item_list.Length)
			{
				object[] newObjList = new object[this.CacheSize];
				if (slot > 0)
				{
					Array.Copy(this.obj_list, 0, newObjList, 0, slot);
				}
				if (slot < this.CacheSize)
				{
					Array.Copy(this.obj_list, slot + 1, newObjList, slot, this.CacheSize - slot - 1);
				}
				this.obj_list = newObjList;
				ListViewItem[] newItemList = new ListViewItem[this.CacheSize];
				if (slot > 0)
				{
					Array.Copy(this.item_list, 0, newItemList, 0, slot);
				}
				if (slot < this.CacheSize)
				{
					Array.Copy(this.item_list, slot + 1, newItemList, slot, this.CacheSize - slot - 1);
				}
				this.item_list = newItemList;
				this.Results--;
				Trace.WriteLine("VLV: Delete Array " + slot.ToString());
				this.OnLVItemCollChanged(null, 0, -2);
			}
			else
			{
				object[] newObjList = new object[this.CacheSize];
				if (slot > 0)
				{
					Array.Copy(this.obj_list, 0, newObjList, 0, this.CacheSize);
				}
				if (slot < this.CacheSize)
				{
					Array.Copy(this.obj_list, slot + 1, newObjList, slot, this.CacheSize - slot - 1);
				}
				this.obj_list = newObjList;
				ListViewItem[] newItemList = new ListViewItem[this.CacheSize];
				if (slot > 0)
				{
					Array.Copy(this.item_list, 0, newItemList, 0, this.CacheSize);
				}
				this.item_list = newItemList;
				this.Results--;
				Trace.WriteLine("VLV: Delete Array " + 500.ToString());
				this.OnLVItemCollChanged(null, 0, -2);
			}
			if (this.itemCount > 0 && Select)
			{
				if (selectionIndex >= this.itemCount)
				{
					selectionIndex = this.itemCount - 1;
				}
				this.SetFocusSelection(selectionIndex, true);
				this.EnsureVisible(selectionIndex);
			}
		}

		protected override void Dispose(bool Disposing)
		{
			// Closes the database cursor before the base control is disposed.
			this.CloseCursor();
			base.Dispose(Disposing);
		}

		public override void EnsureVisible(int Index)
		{
			// Sent straight to the native control, because the rows are not held in an item
			// collection the base could use.
			ListViewMessage.SendMessage(this.Handle, LVM.ENSUREVISIBLE, Index, 0);
		}

		/// <summary>
		/// Builds a DataSet with one typed column per visible column, in display order. It runs the
		/// whole query again without paging, converts each row's display text back to typed values,
		/// and writes a file through the save dialog. Any failure while reading rows shows a
		/// message and ends the export before the dialog opens.
		/// </summary>
		public override void ExcelExport()
		{
			this.OnPrepareExcelExport_Helper();
			int minWidth = 15;
			DataSet dataSet = new DataSet("ExcelExport");
			DataTable dataTable = new DataTable(this.ListenDruckTitel);
			dataSet.Tables.Add(dataTable);
			int[] columnOrder = this.GetColumnOrder();
			Dictionary<int, string> columnNames = new Dictionary<int, string>();
			for (int i = 0; i < this.Columns.Count; i++)
			{
				int columnIndex = columnOrder[i];
				ColumnHeader columnHeader = this.Columns[columnIndex];
				// Columns narrower than 15 pixels count as hidden and are left out of the export.
				if (columnHeader.Width >= minWidth)
				{
					string columnName = columnHeader.Text.Replace(C1, "").Replace(C2, "");
					int suffix = 0;
					string uniqueName = columnName;
					// Duplicate header names get a number appended: a second "Name" becomes
					// "Name_1", a third "Name_2".
					while (dataTable.Columns.Contains(uniqueName))
					{
						uniqueName = columnName + "_" + ++suffix;
					}
					columnName = uniqueName;
					columnNames.Add(columnIndex, columnName);
					DataColumn dataColumn;
					ZephirColumnTypes columnType;
					if (this.Types != null)
					{
						columnType = this.Types[this.Columns[columnIndex]];
						switch (columnType)
						{
						case ZephirColumnTypes.DATE:
							dataColumn = dataTable.Columns.Add(columnName, typeof(DateTime));
							break;
						case ZephirColumnTypes.DATETIME:
							dataColumn = dataTable.Columns.Add(columnName, typeof(DateTime));
							break;
						case ZephirColumnTypes.TIME:
							dataColumn = dataTable.Columns.Add(columnName, typeof(TimeSpan));
							break;
						case ZephirColumnTypes.DECIMAL:
						{
							bool isNumeric = true;
							// A decimal column becomes a text column when the first cached row's
							// text holds "=" or the translated word for new, since such text would
							// not convert to decimal.
							if (this.item_list != null && this.item_list.Length != 0)
							{
								string sample = (this.item_list[0] != null) ? this.item_list[0].SubItems[columnIndex].Text : "";
								isNumeric = (sample.IndexOf("=") == -1 && sample.IndexOf(Sprachtools.Translate("Neu", new object[0])) == -1);
							}
							dataColumn = (isNumeric ? dataTable.Columns.Add(columnName, typeof(decimal)) : dataTable.Columns.Add(columnName, typeof(string)));
							break;
						}
						case ZephirColumnTypes.INT:
							dataColumn = dataTable.Columns.Add(columnName, typeof(int));
							break;
						case ZephirColumnTypes.BOOLEAN:
							dataColumn = dataTable.Columns.Add(columnName, typeof(bool));
							break;
						case ZephirColumnTypes.STRING:
							dataColumn = dataTable.Columns.Add(columnName, typeof(string));
							break;
						default:
							dataColumn = dataTable.Columns.Add(columnName, typeof(string));
							break;
						}
					}
					else
					{
						dataColumn = dataTable.Columns.Add(columnName, typeof(string));
						columnType = ZephirColumnTypes.STRING;
					}
					dataColumn.ExtendedProperties.Add("SubTyp", columnType);
				}
			}
			string sql = this.SQL;
			if (sql == null)
			{
				sql = this._sql2_;
			}
			// ORDER BY is only appended when the query has none, so the exported order matches the
			// list.
			if (sql.IndexOf("ORDER BY") < 0)
			{
				sql += this.OrderBy();
			}
			ZephirDataTable fenvitoDataTable = new ZephirDataTable(this.dbConn, sql);
			// Results is refreshed from FOUND_ROWS here as a side effect of the export.
			IList singleRow_Raw = this.dbConn.getSingleRow_Raw("SELECT FOUND_ROWS()", new Parameter[0]);
			this.Results = Convert.ToInt32(singleRow_Raw[0]);
			int columnCount = fenvitoDataTable.ColumnCount;
			int ordinal = fenvitoDataTable.GetOrdinal(this._pidx_);
			this.maxFields = ((this.Columns.Count < columnCount) ? this.Columns.Count : columnCount);
			bool hadException = false;
			string targetColumn;
			try
			{
				foreach (ZephirDataRow current in fenvitoDataTable)
				{
					string[] texts = new string[columnCount];
					// Export always uses FillRow and the column formats. A QueryItem handler is
					// not called here.
					this.FillRow(ref texts, current);
					ListViewItem listViewItem = new ListViewItem(texts);
					listViewItem.Tag = current[ordinal];
					DataRow dataRow = dataTable.NewRow();
					for (int j = 0; j < this.Columns.Count; j++)
					{
						int columnIndex = columnOrder[j];
						if (columnNames.TryGetValue(columnIndex, out targetColumn))
						{
							DataColumn dataColumn = dataTable.Columns[targetColumn];
							if (dataColumn != null)
							{
								string cellText;
								if (this.Types != null && (this.Types[this.Columns[columnIndex]] == ZephirColumnTypes.DATE || this.Types[this.Columns[columnIndex]] == ZephirColumnTypes.DATETIME))
								{
									// Placeholders for an empty date and the year-one minimum date
									// count as empty and become DBNull below.
									cellText = (listViewItem.SubItems[columnIndex].Text.Contains("MMyyyy") || listViewItem.SubItems[columnIndex].Text == "ddMMyyyy" || listViewItem.SubItems[columnIndex].Text == "01.01.0001" || listViewItem.SubItems[columnIndex].Text == "0001/01/01" || listViewItem.SubItems[columnIndex].Text == "0001-01-01" || listViewItem.SubItems[columnIndex].Text == "01.01.0001 00:00:00" || listViewItem.SubItems[columnIndex].Text == "0001/01/01 00:00:00" || listViewItem.SubItems[columnIndex].Text == "0001-01-01 00:00:00") ? "" : listViewItem.SubItems[columnIndex].Text;
									if (cellText == "-")
									{
										cellText = "";
									}
								}
								else
								{
									cellText = listViewItem.SubItems[columnIndex].Text;
								}
								if (cellText == "")
								{
									dataRow[dataColumn] = DBNull.Value;
								}
								else if (dataColumn.DataType == typeof(bool))
								{
									// Any text other than "0" exports as true.
									dataRow[dataColumn] = (listViewItem.SubItems[columnIndex].Text != "0");
								}
								else
								{
									if (dataColumn.DataType == typeof(TimeSpan))
									{
										try
										{
											// A value with a space keeps only the part after the
											// first space, for example the time part of a date and
											// time. If that part does not parse as a time span,
											// the raw part is stored as text.
											string[] parts = cellText.Split(new char[]
											{
												' '
											});
											try
											{
												dataRow[dataColumn] = TimeSpan.Parse((parts.Length == 1) ? parts[0] : parts[1]).ToString();
											}
											catch
											{
												dataRow[dataColumn] = ((parts.Length == 1) ? parts[0] : parts[1]);
											}
											continue;
										}
										catch
										{
											dataRow[dataColumn] = DBNull.Value;
											continue;
										}
									}
									if (dataColumn.DataType == typeof(decimal))
									{
										// Removes percent signs, dots and the currency code (or
										// its short name when the code is empty) before converting
										// with the current culture. "1.234,50 %" becomes
										// "1234,50". Text with "=" is kept as text.
										cellText = cellText.Replace("%", "");
										cellText = cellText.Replace(".", "");
										cellText = ((Mandant.Current.Währung.WKZ == "") ? cellText.Replace(Mandant.Current.Währung.Kurzbez, "") : cellText.Replace(Mandant.Current.Währung.WKZ, ""));
										dataRow[dataColumn] = ((cellText.IndexOf("=") != -1) ? cellText : Convert.ToDecimal(cellText));
									}
									else if (dataColumn.DataType == typeof(DateTime))
									{
										DateTime d = DateTime.MinValue;
										if (!string.IsNullOrEmpty(cellText))
										{
											d = DateTime.Parse(cellText);
										}
										dataRow[dataColumn] = d;
									}
									else if (this.Excelmapping.Count > 0 && this.Excelmapping.ContainsKey(columnIndex))
									{
										bool mapped = false;
										foreach (Wertpaar pair in this.Excelmapping[columnIndex])
										{
											if (pair.Zahl.ToString() == cellText)
											{
												dataRow[dataColumn] = pair.Wert;
												mapped = true;
												break;
											}
										}
										if (!mapped)
										{
											dataRow[dataColumn] = cellText;
										}
									}
									else
									{
										// JSON text is reduced to the current user's language with
										// ZJson. Plain text passes through unchanged.
										dataRow[dataColumn] = (ZJson.IsJSON(cellText) ? new ZJson(User.Current.IsoCode, cellText).GetString() : cellText);
									}
								}
							}
						}
					}
					dataTable.Rows.Add(dataRow);
				}
			}
			catch (Exception ex)
			{
				hadException = true;
				VerweisManager.SendeAusnahme(ex, Sprachtools.Translate("Fehler beim Exportieren der Listendaten nach Microsoft® Office Excel®.\r\n\r\nUrsache: {0}\r\n({1})", new object[]
				{
					ex.GetType().ToString(),
					ex.Message
				}), null, null, null, null, false, MessageOutput.MessageBoxEx);
			}
			if (!hadException)
			{
				bool exportToOneSheet = false;
				using (SaveFileDialog saveFileDialog = new SaveFileDialog())
				{
					saveFileDialog.Filter = "Microsoft® Excel® (*.xlsx)|*.xlsx|Microsoft® Excel® (*.xls)|*.xls|Microsoft® Excel® XML (*.xml)|*.xml";
					saveFileDialog.DefaultExt = "xlsx";
					saveFileDialog.FileName = this.ListenDruckTitel;
					if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
					{
						ExcelConnection excelConnection = null;
						try
						{
							string fileName = saveFileDialog.FileName;
							// The XML file is always written first, with ".xml" appended unless
							// the name already ends with it. For "Liste.xlsx" the temporary file
							// is "Liste.xlsx.xml".
							string xmlFileName = fileName + (fileName.EndsWith(".xml") ? "" : ".xml");
							ExcelExportXml.DatenexportExcelXML(dataSet, xmlFileName, exportToOneSheet);
							// Filter 3 keeps the XML as the result. Filters 1 and 2 open the XML,
							// save it in the chosen format and delete the XML.
							if (saveFileDialog.FilterIndex != 3)
							{
								excelConnection = new ExcelConnection(xmlFileName, false);
								if (exportToOneSheet)
								{
									excelConnection.SheetsSchützen();
									excelConnection.SheetsObersteZeileEinfrieren();
								}
								if (saveFileDialog.FilterIndex == 1)
								{
									excelConnection.SaveWorkBook(fileName, 1);
								}
								else if (saveFileDialog.FilterIndex == 2)
								{
									excelConnection.SaveWorkBook(fileName, 2);
								}
								excelConnection.Close();
								excelConnection = null;
								File.Delete(xmlFileName);
							}
						}
						catch (COMException comEx)
						{
							VerweisManager.SendeAusnahme(comEx, Sprachtools.Translate("Es konnte keine Verbindung mit Microsoft® Office Excel® hergestellt werden.\r\rUrsache: COM-Exception\r({0})", new object[]
							{
								comEx.Message
							}), null, null, null, null, false, MessageOutput.MessageBoxEx);
						}
						catch (Exception ex)
						{
							VerweisManager.SendeAusnahme(ex, ex.Message, null, null, null, null, false, MessageOutput.MessageBoxEx);
						}
						finally
						{
							// Closes the connection when an error left it open during conversion.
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
		/// Writes display text for the first maxFields list columns into STR. Each column reads the
		/// result column named by vcaa, or the same position when vcaa is shorter. vcaa and vcfa
		/// must be non-null; InitCacheData creates them.
		/// </summary>
		private void FillRow(ref string[] STR, ZephirDataRow DR)
		{
			for (int i = 0; i < this.maxFields; i++)
			{
				int sourceColumn = (this.vcaa.Length > i) ? this.vcaa[i] : i;
				STR[i] = null;
				// A format string is applied according to the field's type. A format or read error
				// is only traced and leaves the entry null, so the default text below is used
				// instead.
				if (this.vcfa.Length > i && this.vcfa[i] != null)
				{
					try
					{
						Type fieldType = DR.GetFieldType(sourceColumn);
						if (fieldType == typeof(decimal))
						{
							STR[i] = DR.GetDecimal(sourceColumn).ToString(this.vcfa[i]);
						}
						else if (fieldType == typeof(double))
						{
							STR[i] = DR.GetDouble(sourceColumn).ToString(this.vcfa[i]);
						}
						else if (fieldType == typeof(float))
						{
							STR[i] = DR.GetFloat(sourceColumn).ToString(this.vcfa[i]);
						}
						else if (fieldType == typeof(int) || fieldType == typeof(short) || fieldType == typeof(sbyte))
						{
							// Short and sbyte fields are read through GetInt32 so they share the
							// int formatting path.
							STR[i] = DR.GetInt32(sourceColumn).ToString(this.vcfa[i]);
						}
						else if (fieldType == typeof(uint) || fieldType == typeof(ushort) || fieldType == typeof(byte))
						{
							STR[i] = Convert.ToUInt32(DR.GetValue(sourceColumn)).ToString(this.vcfa[i]);
						}
						else if (fieldType == typeof(long))
						{
							STR[i] = DR.GetInt64(sourceColumn).ToString(this.vcfa[i]);
						}
						else if (fieldType == typeof(ulong))
						{
							STR[i] = Convert.ToUInt64(DR.GetValue(sourceColumn)).ToString(this.vcfa[i]);
						}
						else if (fieldType == typeof(DateTime))
						{
							STR[i] = DR.GetDateTime(sourceColumn).ToString(this.vcfa[i]);
						}
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex.Message, "VLV");
					}
				}
				if (STR[i] == null)
				{
					if (DR[sourceColumn] == null)
					{
						STR[i] = "";
					}
					else if (DR[sourceColumn].GetType() == typeof(DateTime))
					{
						DateTime dateTime = (DateTime)DR[sourceColumn];
						// Midnight values show only the short date, so a date with time 00:00:00
						// displays like a plain date.
						STR[i] = ((dateTime.Hour == 0 && dateTime.Minute == 0 && dateTime.Second == 0) ? dateTime.ToShortDateString() : dateTime.ToString());
					}
					else
					{
						STR[i] = (ZJson.IsJSON(DR[sourceColumn].ToString()) ? new ZJson(User.Current.IsoCode, DR[sourceColumn].ToString()).GetString() : DR[sourceColumn].ToString());
					}
				}
			}
		}

		/// <summary>
		/// Searches the cached rows first and then Items2. A null Tag matches the first item whose
		/// Tag is also null. Rows not in the cache are never found.
		/// </summary>
		public override ListViewItem FindByTag(object Tag)
		{
			if (this.item_list == null)
			{
				return null;
			}
			ListViewItem[] cachedItems = this.item_list;
			for (int i = 0; i < cachedItems.Length; i++)
			{
				ListViewItem listViewItem = cachedItems[i];
				if (listViewItem != null)
				{
					if ((Tag == null && listViewItem.Tag == null) || (listViewItem.Tag != null && listViewItem.Tag.Equals(Tag)))
					{
						return listViewItem;
					}
				}
			}
			foreach (ListViewItem extraItem in this.Items2)
			{
				if (extraItem != null)
				{
					if ((Tag == null && extraItem.Tag == null) || (extraItem.Tag != null && extraItem.Tag.Equals(Tag)))
					{
						return extraItem;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The LVITEM is copied to unmanaged memory because the message takes a pointer, and the
		/// memory is freed in finally. stateMask limits the change to the focus bit.
		/// </summary>
		public void FocusItem(int Index, bool Focused)
		{
			IntPtr intPtr = IntPtr.Zero;
			try
			{
				LVIS lvs = Focused ? LVIS.FOCUSED : LVIS.NOSTATE;
				LVITEM lvitem = default(LVITEM);
				lvitem.mask = LVIF.STATE;
				lvitem.iItem = Index;
				lvitem.iSubItem = 0;
				lvitem.state = lvs;
				lvitem.stateMask = LVIS.FOCUSED;
				intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(lvitem.GetType()));
				Marshal.StructureToPtr(lvitem, intPtr, true);
				ListViewMessage.SendMessage(this.Handle, LVM.SETITEMSTATE, Index, intPtr.ToInt32());
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(intPtr);
				}
			}
		}

		/// <summary>
		/// Builds the identity mapping on first use. A key outside the mapping gives -1; callers
		/// add 1, so an unknown column ends up as sort ordinal 0.
		/// </summary>
		public int GetVCAA_Value(int Key)
		{
			if (this.vcaa == null)
			{
				this.Init_vcaa();
			}
			if (this.vcaa == null || Key < 0 || Key >= this.vcaa.Length)
			{
				return -1;
			}
			return this.vcaa[Key];
		}

		/// <summary>
		/// Order matters here. The old scroll offset is read before the cache is rebuilt. The
		/// connection and SQL are set before the sort settings and the cursor name, and
		/// InitCacheData runs last so it sees all of them.
		/// </summary>
		public void Init(DbConnection DbConn, string SQL, string PIdx, int CacheSize)
		{
			int scrollOffset = this.ScrollBarOffsetY();
			this.dbConn = DbConn;
			this._pidx_ = PIdx;
			this._sql_ = SQL;
			// Values up to 100 are raised to 100. A request of 50 gives 100, and 500 stays 500.
			this.CacheSize = CacheSize;
			if (this.CacheSize <= 100)
			{
				this.CacheSize = 100;
			}
			this.obj_list = new object[this.CacheSize];
			this.item_list = new ListViewItem[this.CacheSize];
			this.Items.Clear();
			this.dbType = this.dbConn.DbType;
			// When a stored custom sort column applies, it replaces any name-based sort and
			// updates the header arrow without reloading.
			if (this.Laden_CustomSortierSpalte(this.dbConn))
			{
				this.sortColumnString = null;
				this.sqlSortColumn = this.GetVCAA_Value(base.SortierSpalte) + 1;
				Trace.WriteLine(string.Concat(new object[]
				{
					"C->K ",
					base.SortierSpalte,
					" / ",
					this.sqlSortColumn
				}), "VLV");
				this.SetSortedColumnImage(base.SortierSpalte, base.akt_sortierRichtung, false);
			}
			if (this.dbType != DB_TYPE.SQLServerDotNet)
			{
				TimeSpan timeSpan = this.dbConn.GetDateTime(false).Subtract(FenvitoVirtualListView_OBSOLETE.ref_dt);
				// Hundredths of seconds since the epoch on the database clock, plus the current
				// milliseconds divided by ten (0 to 99). This gives the cursor name a number
				// unlikely to repeat between calls.
				long cursorNumber = Convert.ToInt64(timeSpan.TotalSeconds * 100.0 + DateTime.Now.Millisecond / 10);
				StringBuilder stringBuilder = new StringBuilder(16);
				stringBuilder.Append("crs_");
				// If cursorNumber is 0, the loop never runs and the name stays just "crs_".
				while (cursorNumber != 0L)
				{
					byte b = Convert.ToByte(cursorNumber % 36L);
					// Digits are appended least significant first, so the name reads reversed:
					// cursorNumber = 37 gives remainders 1 then 1 and the name "crs_11". A remainder below 10
					// maps to '0'..'9' (48 + b), and 10..35 maps to 'a'..'z' (87 + 10 = 97 = 'a').
					stringBuilder.Append((char)(b + ((b < 10) ? 48 : 87)));
					cursorNumber /= 36L;
				}
				this.dbCursor = stringBuilder.ToString();
			}
			string sql = this._sql_;
			if (sql != null && !(sql == ""))
			{
				this.InitCacheData(0);
			}
			// Scroll restore. With a 320-pixel client area and 16-pixel rows there are 20 rows per
			// page, so an old offset of 40 makes row 58 visible. The row height is then nudged by
			// one toward whatever makes the next restore land closer.
			if (this.ScrollpositionBeiNeuerSucheMerken && scrollOffset > 0 && this.Items2.Count > 0)
			{
				if (this.lviheight < 14)
				{
					this.lviheight = 16;
				}
				int rowsPerPage = base.ClientSize.Height / this.lviheight;
				if (rowsPerPage + scrollOffset <= this.itemCount)
				{
					this.EnsureVisible(rowsPerPage + scrollOffset - 2);
				}
				int scrollDelta = scrollOffset - this.ScrollBarOffsetY();
				if (scrollDelta > 0 && this.lviheight > 0)
				{
					this.lviheight--;
					return;
				}
				if (scrollDelta < 0)
				{
					this.lviheight++;
				}
			}
		}

		public void Init(DbConnection DbConn, StringBuilder SQL, string PIdx, int CacheSize)
		{
			this.Init(DbConn, SQL.ToString(), PIdx, CacheSize);
		}

		/// <summary>
		/// Keeps an existing mapping with at least one entry per column. Otherwise it maps column i
		/// to result column i, for example {0,1,2} for three columns.
		/// </summary>
		private void Init_vcaa()
		{
			if (this.vcaa != null && this.vcaa.Length >= this.Columns.Count)
			{
				return;
			}
			this.vcaa = new int[this.Columns.Count];
			for (int i = 0; i < this.Columns.Count; i++)
			{
				this.vcaa[i] = i;
			}
		}

		/// <summary>
		/// Grows a too-short format array and keeps its existing formats; new entries are null.
		/// </summary>
		private void Init_vcfa()
		{
			if (this.vcfa != null && this.vcfa.Length >= this.Columns.Count)
			{
				return;
			}
			if (this.vcfa != null && this.vcfa.Length < this.Columns.Count)
			{
				string[] newFormats = new string[this.Columns.Count];
				this.vcfa.CopyTo(newFormats, 0);
				this.vcfa = newFormats;
				return;
			}
			this.vcfa = new string[this.Columns.Count];
		}

		/// <summary>
		/// Throws when Init has not run or there is no connection, and does nothing for empty SQL.
		/// Otherwise it clears the cache, closes any old cursor, builds the sorted query, sets
		/// Results, fills the first page from row IFrom and pushes the new count to the native
		/// list.
		/// </summary>
		private void InitCacheData(int IFrom)
		{
			if (this.obj_list == null)
			{
				throw new Exception(Sprachtools.Translate("Das Control {0} wurde noch nicht initialisiert.", new object[]
				{
					this.Name
				}));
			}
			if (this.dbConn == null)
			{
				throw new Exception(Sprachtools.Translate("Das Control {0} hat keine Datenbankverbindung.", new object[]
				{
					this.Name
				}));
			}
			if (string.IsNullOrEmpty(this.SQL))
			{
				return;
			}
			List<ListViewItem> loadedItems = new List<ListViewItem>();
			// Reload is raised before ResetCacheData, so handlers run while the old rows are still
			// cached.
			this.OnReload();
			this.ResetCacheData();
			// The first page covers SeachRegion rows starting at IFrom, capped to CacheSize. With
			// IFrom = 0 and the defaults, lastRow = 49 and pageSize = 50.
			int lastRow = IFrom + this.SeachRegion - 1;
			this.FirstIndex = IFrom;
			// The cache window spans CacheSize rows from IFrom, even though only the first page is
			// filled now.
			this.maxCache = IFrom + this.CacheSize - 1;
			int pageSize = lastRow - IFrom + 1;
			if (pageSize > this.CacheSize)
			{
				pageSize = this.CacheSize;
				lastRow = IFrom + pageSize - 1;
			}
			this.OldFirstIndex = IFrom;
			this.OldLastIndex = lastRow;
			if (this._sql_ != null)
			{
				this._sql2_ = this._sql_.Trim();
			}
			if (this.dbType == DB_TYPE.SQLServerDotNet)
			{
				// Inserts "SQL_CALC_FOUND_ROWS " seven characters after the first "SELECT", right
				// past "SELECT" and the following space, so FOUND_ROWS can report the total later.
				int selectPos = this._sql2_.ToUpper().IndexOf("SELECT");
				this._sql2_ = this._sql2_.Insert(selectPos + 7, "SQL_CALC_FOUND_ROWS ");
			}
			// Any trailing LIMIT is stripped from _sql2_ here, and its number is kept in userLimit (-1
			// if there is none or it does not parse). The control then applies its own paging
			// limit.
			int userLimit = this.UnLIMITer(ref this._sql2_);
			string sql = this._sql2_ + this.OrderBy();
			if (this.dbType == DB_TYPE.SQLServerDotNet)
			{
				// Strips a LIMIT again from the text that now includes ORDER BY, before the paging
				// LIMIT is appended.
				this.UnLIMITer(ref sql);
				int amount = (pageSize == 0) ? this.SeachRegion : pageSize;
				if (userLimit > -1)
				{
					// The user's own LIMIT caps paging. For example, with userLimit = 20, IFrom = 25 is
					// pulled back to 20 with an amount of 1, and IFrom = 15 with amount 10 becomes
					// amount 15 + 10 - 20 = 5.
					if (IFrom > userLimit)
					{
						IFrom = userLimit;
						amount = 1;
					}
					else if (IFrom + amount > userLimit)
					{
						amount = IFrom + amount - userLimit;
					}
				}
				sql += this.dbConn.Functions.Limit(IFrom, amount);
			}
			else
			{
				// WITH HOLD keeps the cursor usable after the transaction that declared it.
				// ResetCacheData closes it before the next declare with the same name.
				this.dbConn.nonquery("DECLARE " + this.dbCursor + " SCROLL CURSOR WITH HOLD FOR " + sql, new Parameter[0]);
				this.bCursorOpen = true;
			}
			try
			{
				ZephirDataTable fenvitoDataTable;
				if (this.dbType == DB_TYPE.SQLServerDotNet)
				{
					fenvitoDataTable = new ZephirDataTable(this.dbConn, sql);
					IList singleRow_Raw = this.dbConn.getSingleRow_Raw("SELECT FOUND_ROWS()", new Parameter[0]);
					this.Results = Convert.ToInt32(singleRow_Raw[0]);
				}
				else
				{
					// MOVE FORWARD ALL reports how many rows it passed, which is the total. MOVE
					// ABSOLUTE then puts the cursor back so FETCH reads the page starting at row
					// IFrom; for IFrom 0 the FETCH returns the first pageSize rows.
					this.Results = this.dbConn.nonquery("MOVE FORWARD ALL IN " + this.dbCursor, new Parameter[0]);
					this.dbConn.nonquery("MOVE ABSOLUTE " + IFrom.ToString() + " IN " + this.dbCursor, new Parameter[0]);
					fenvitoDataTable = new ZephirDataTable(this.dbConn, "FETCH " + pageSize.ToString() + " FROM " + this.dbCursor);
				}
				int rowIndex = IFrom;
				int columnCount = fenvitoDataTable.ColumnCount;
				int ordinal = fenvitoDataTable.GetOrdinal(this._pidx_);
				this.maxFields = ((this.Columns.Count < columnCount) ? this.Columns.Count : columnCount);
				if (this.vcaa == null)
				{
					this.Init_vcaa();
				}
				if (this.vcfa == null)
				{
					this.Init_vcfa();
				}
				foreach (ZephirDataRow current in fenvitoDataTable)
				{
					string[] texts = new string[columnCount];
					ListViewItem listViewItem;
					if (this.QueryItem != null)
					{
						listViewItem = new ListViewItem(texts);
						listViewItem.Tag = current[ordinal];
						FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(listViewItem, rowIndex);
						this.QueryItem(listViewItem, current);
						for (int i = 0; i < this.maxFields; i++)
						{
							texts[i] = listViewItem.SubItems[i].Text;
						}
					}
					else
					{
						this.FillRow(ref texts, current);
						listViewItem = new ListViewItem(texts);
						listViewItem.Tag = current[ordinal];
						FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(listViewItem, rowIndex);
					}
					// The item is attached to this control, and its absolute row is both its slot
					// and its lastIndex, because InitCacheData only starts at row 0.
					FenvitoVirtualListView_OBSOLETE.fiListView.SetValue(listViewItem, this);
					this.item_list[rowIndex] = listViewItem;
					this.obj_list[rowIndex] = texts;
					rowIndex++;
					if (listViewItem != null)
					{
						loadedItems.Add(listViewItem);
					}
				}
				// Setting zero first makes the native list receive an empty count before the new
				// total, even when the total has not changed.
				this.ItemCount = 0;
				this.ItemCount = this.Results;
				this.minSeach = IFrom;
				this.maxSeach = lastRow;
				// For a sort given by column name, the matching result column is found by name,
				// ignoring case. If a list column shows it, sorting switches to that ordinal and
				// the header arrow moves to that list column.
				if (this.sqlSortColumn == 0)
				{
					try
					{
						int resultColumn = -1;
						for (int j = 0; j < fenvitoDataTable.ColumnCount + fenvitoDataTable.AuxColumnCount; j++)
						{
							if (string.Compare(this.sortColumnString, fenvitoDataTable.GetColumnDescr(j).Name, true) == 0)
							{
								resultColumn = j;
								break;
							}
						}
						if (resultColumn >= 0)
						{
							if (this.vcaa == null)
							{
								this.Init_vcaa();
							}
							for (int j = 0; j < this.vcaa.Length; j++)
							{
								if (this.vcaa[j] == resultColumn)
								{
									this.sqlSortColumn = resultColumn + 1;
									this.SetSortedColumnImage(j, base.akt_sortierRichtung, false);
									break;
								}
							}
						}
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex.Message, "VLV");
					}
				}
				if (this.QueryAdditionalData != null)
				{
					this.QueryAdditionalData(this, loadedItems);
				}
			}
			catch (Exception ex)
			{
				// Errors from the load are shown in a message box. Whatever was fetched before the
				// error stays in the cache.
				VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.MessageBoxEx);
			}
		}

		/// <summary>
		/// Adds a blank row with one text per column to Items2. Its row index is InternalListCount,
		/// read after the add, and the new row is focused and shown when Select is true.
		/// </summary>
		public override ListViewItem InsertNewItem(object Tag, bool Select = true)
		{
			this.UnselectAll();
			ListViewItem listViewItem = new ListViewItem(new string[this.Columns.Count]);
			listViewItem.Tag = Tag;
			this.Items.Add(listViewItem);
			int internalListCount = this.Items2.InternalListCount;
			FenvitoVirtualListView_OBSOLETE.fiListView.SetValue(listViewItem, this);
			FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(listViewItem, internalListCount);
			if (Select)
			{
				this.SetFocusSelection(internalListCount, true);
				this.EnsureVisible(internalListCount);
			}
			return listViewItem;
		}

		public void InitSortingColumn()
		{
			// Clamps the stored sort column into the valid range. -1 becomes 0, and 7 with five
			// columns becomes 4.
			this.SetSortingColumn(Math.Max(0, Math.Min(this.Columns.Count - 1, base.SortierSpalte)), base.akt_sortierRichtung);
		}

		private void OnCacheHint(int IFrom, int ITo)
		{
			// Only hints spanning at least two rows update the visible count. A hint from 10 to 30
			// records 20.
			if (ITo - 1 > IFrom)
			{
				this.OldAnzahlSichtbareItems = ITo - IFrom;
			}
			this.UpdateCacheData(IFrom, ITo, false);
		}

		/// <summary>
		/// Code -1 or -2 is a removal: selection and focus are cleared if they were on LVI, and the
		/// count drops by one. Code 0 clears everything. Code 1 attaches a new item with lastIndex
		/// -1 and raises the count.
		/// </summary>
		private void OnLVItemCollChanged(ListViewItem LVI, int Idx, int Code)
		{
			switch (Code)
			{
			case -2:
			case -1:
				if (this.selectedLVI != null && this.selectedLVI.Equals(LVI))
				{
					// Index -1 applies the state change to every native row.
					this.SetSelection(-1, false);
				}
				if (this.focusedLVI != null && this.focusedLVI.Equals(LVI))
				{
					this.SetFocused(-1, false);
				}
				this.ItemCount--;
				return;
			case 0:
				this.ItemCount = 0;
				this.lvic_s.Clear();
				this.lvic_sid.Clear();
				this.focusedLVI = null;
				this.selectedLVI = null;
				this.ResetCacheData();
				return;
			case 1:
				FenvitoVirtualListView_OBSOLETE.fiListView.SetValue(LVI, this);
				FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(LVI, -1);
				this.ItemCount++;
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Indices at or past Results take the image from the Items2 row, for the first column
		/// only. Cached rows answer only for subitem 0. A slot outside the array throws, and the
		/// catch turns that into -1 (no image).
		/// </summary>
		private void OnQueryItemImage(int Item, int SubItem, out int ImageIndex)
		{
			ImageIndex = -1;
			if (Item >= this.Results)
			{
				if (this.Items2.Count == 0)
				{
					return;
				}
				ListViewItem listViewItem = this.Items2[Item];
				if (listViewItem != null && SubItem == 0)
				{
					ImageIndex = listViewItem.ImageIndex;
				}
				return;
			}
			else
			{
				if (SubItem != 0)
				{
					return;
				}
				if (this.FirstIndex == -1)
				{
					ImageIndex = -1;
					return;
				}
				int slot = Item - this.FirstIndex;
				if (slot > this.maxCache)
				{
					ImageIndex = -1;
					return;
				}
				try
				{
					ImageIndex = ((this.item_list[slot] == null) ? -1 : this.item_list[slot].ImageIndex);
				}
				catch (Exception)
				{
					ImageIndex = -1;
				}
				return;
			}
		}

		/// <summary>
		/// Null means no text is written into the native buffer. That happens for columns past
		/// maxFields, before the first load and for rows not in the cache.
		/// </summary>
		private void OnQueryItemText(int Item, int SubItem, out string Text)
		{
			if (Item >= this.Results)
			{
				if (this.Items2.Count == 0)
				{
					Text = null;
					return;
				}
				ListViewItem listViewItem = this.Items2[Item];
				Text = ((listViewItem == null) ? null : ((SubItem < listViewItem.SubItems.Count) ? listViewItem.SubItems[SubItem].Text : null));
				return;
			}
			else
			{
				if (SubItem >= this.maxFields)
				{
					Text = null;
					return;
				}
				if (this.FirstIndex == -1)
				{
					Text = null;
					return;
				}
				int slot = Item - this.FirstIndex;
				if (slot > this.maxCache)
				{
					Text = null;
					return;
				}
				try
				{
					if (this.item_list[slot] != null)
					{
						Text = this.item_list[slot].SubItems[SubItem].Text;
					}
					else
					{
						Text = null;
					}
				}
				catch (Exception)
				{
					Text = null;
				}
				return;
			}
		}

		private void OnReload()
		{
			if (this.Reload != null)
			{
				this.Reload(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Builds the ORDER BY text with spaces around it, or a single space when there is nothing
		/// to sort by. Sort column 3 descending with no secondary term gives " ORDER BY 3 DESC,1
		/// DESC ". Sort column 1 ascending gives " ORDER BY 1 ". A name "name" with secondary "id"
		/// descending gives " ORDER BY name DESC,id DESC ".
		/// </summary>
		private string OrderBy()
		{
			// Direction -1, or sqlSortColumn -1 with no name, skips the main key. Only the
			// secondary term can then produce an ORDER BY.
			if (!string.IsNullOrEmpty(this.sortColumnString) || this.sqlSortColumn > 0)
			{
				if (base.akt_sortierRichtung > -1)
				{
					StringBuilder stringBuilder = new StringBuilder(" ORDER BY ");
					if (!string.IsNullOrEmpty(this.sortColumnString) && this.sqlSortColumn == 0)
					{
						stringBuilder.Append(this.sortColumnString);
						if (base.akt_sortierRichtung == 0)
						{
							stringBuilder.Append(" DESC");
						}
						if (this.sekundärSortierung != null && this.ZweiteSortierungZulassen)
						{
							stringBuilder.Append(',').Append(this.sekundärSortierung);
							if (base.akt_sortierRichtung == 0)
							{
								stringBuilder.Append(" DESC");
							}
						}
					}
					else
					{
						if (this.SortierungNachZahlen && base.listViewName == "WaWi.Artikel.Artikelstamm.ArtikelFormular.lvArtikel" && this.sqlSortColumn == 1)
						{
							stringBuilder.Append("(0 + defv_aArtikelnummer)");
						}
						else
						{
							stringBuilder.Append(this.sqlSortColumn.ToString());
						}
						if (base.akt_sortierRichtung == 0)
						{
							stringBuilder.Append(" DESC");
						}
						if (this.ZweiteSortierungZulassen)
						{
							if (string.IsNullOrEmpty(this.sekundärSortierung))
							{
								// Without a secondary term, ordinal 1 is added as the tie-breaker
								// unless the sort is already on column 1.
								if (this.sqlSortColumn != 1)
								{
									stringBuilder.Append(",1");
									if (base.akt_sortierRichtung == 0)
									{
										stringBuilder.Append(" DESC");
									}
								}
							}
							else
							{
								stringBuilder.Append(',').Append(this.sekundärSortierung);
								if (base.akt_sortierRichtung == 0)
								{
									stringBuilder.Append(" DESC");
								}
							}
						}
					}
					return stringBuilder.Append(' ').ToString();
				}
			}
			// The secondary term alone still sorts the result, in the current direction.
			if (!string.IsNullOrEmpty(this.sekundärSortierung))
			{
				StringBuilder stringBuilder = new StringBuilder(" ORDER BY ").Append(this.sekundärSortierung);
				if (base.akt_sortierRichtung == 0)
				{
					stringBuilder.Append(" DESC");
				}
				return stringBuilder.Append(' ').ToString();
			}
			return " ";
		}

		/// <summary>
		/// Rows per page are the client height divided by the first row's height. The move goes
		/// that many rows from the selected row, held at the last row.
		/// </summary>
		public override void PageDown()
		{
			if (this.Items.Count == 0)
			{
				return;
			}
			if (this.SelectedItems.Count == 0)
			{
				this.SetFocusSelection(this.Items2[0], true);
				return;
			}
			int selected = this.SelectedIndices[0];
			int rowsPerPage = base.ClientSize.Height / this.Items[0].Bounds.Height;
			int target = selected + rowsPerPage;
			if (target >= this.Items.Count)
			{
				target = this.Items.Count - 1;
			}
			this.SetFocusSelection(this.Items2[target], true);
			this.EnsureVisible(target);
		}

		/// <summary>
		/// Same page size as PageDown, moving up and held at row 0.
		/// </summary>
		public override void PageUp()
		{
			if (this.Items.Count == 0)
			{
				return;
			}
			if (this.SelectedItems.Count == 0)
			{
				this.SetFocusSelection(this.Items2[0], true);
				return;
			}
			int selected = this.SelectedIndices[0];
			int rowsPerPage = base.ClientSize.Height / this.Items[0].Bounds.Height;
			int target = selected - rowsPerPage;
			if (target < 0)
			{
				target = 0;
			}
			this.SetFocusSelection(this.Items2[target], true);
			this.EnsureVisible(target);
		}

		/// <summary>
		/// Marks the cache empty and sets Results to 0. It does not change the native count;
		/// callers set ItemCount themselves.
		/// </summary>
		private void ResetCacheData()
		{
			this.FirstIndex = -1;
			this.maxCache = -1;
			this.minSeach = -1;
			this.maxSeach = -1;
			this.Results = 0;
			if (this.obj_list != null && this.obj_list.Length != 0)
			{
				Array.Clear(this.obj_list, 0, this.obj_list.Length);
			}
			if (this.item_list != null && this.item_list.Length != 0)
			{
				Array.Clear(this.item_list, 0, this.item_list.Length);
			}
			if (this.bCursorOpen)
			{
				this.CloseCursor();
			}
		}

		/// <summary>
		/// Reloads with new SQL and index column while keeping the connection, cache arrays and
		/// cursor name from Init.
		/// </summary>
		public void Resync(string SQL, string PIdx)
		{
			this._pidx_ = PIdx;
			this._sql_ = SQL;
			string sql = this._sql_;
			if (sql != null && !(sql == ""))
			{
				this.InitCacheData(0);
			}
		}

		public override bool SelectItem(int LviIndex, bool Exkulsiv = true)
		{
			return this.SelectItem(LviIndex, Exkulsiv, true);
		}

		/// <summary>
		/// With Exkulsiv, other selections are cleared first. The state is sent through an
		/// unmanaged copy of LVITEM that is freed in finally, and true is returned once the message
		/// is sent.
		/// </summary>
		public bool SelectItem(int Index, bool Exkulsiv = false, bool Selected = true)
		{
			if (Exkulsiv)
			{
				this.UnselectAll();
			}
			IntPtr intPtr = IntPtr.Zero;
			bool result;
			try
			{
				LVIS lvs = Selected ? LVIS.SELECTED : LVIS.NOSTATE;
				LVITEM lvitem = default(LVITEM);
				lvitem.mask = LVIF.STATE;
				lvitem.iItem = Index;
				lvitem.iSubItem = 0;
				lvitem.state = lvs;
				lvitem.stateMask = LVIS.SELECTED;
				intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(lvitem.GetType()));
				Marshal.StructureToPtr(lvitem, intPtr, true);
				ListViewMessage.SendMessage(this.Handle, LVM.SETITEMSTATE, Index, intPtr.ToInt32());
				result = true;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(intPtr);
				}
			}
			return result;
		}

		/// <summary>
		/// With nothing selected, the first row is selected. Otherwise the next row is focused,
		/// selected and scrolled into view.
		/// </summary>
		public override bool SelectNextItem()
		{
			if (this.Items.Count == 0)
			{
				return false;
			}
			if (this.SelectedItems.Count == 0)
			{
				this.SetFocusSelection(this.Items2[0], true);
				return true;
			}
			int index = this.SelectedIndices[0] + 1;
			this.UnselectAll();
			if (index >= 0 && index < this.Items2.Count)
			{
				this.SetFocusSelection(this.Items2[index], true);
				this.EnsureVisible(index);
				return true;
			}
			return false;
		}

		/// <summary>
		/// With nothing selected, the first row is only selected, not focused.
		/// </summary>
		public override bool SelectPrevItem()
		{
			if (this.Items.Count == 0)
			{
				return false;
			}
			if (this.SelectedItems.Count == 0)
			{
				this.SetSelection(this.Items2[0], true);
				return true;
			}
			int index = this.SelectedIndices[0] - 1;
			this.UnselectAll();
			if (index >= 0 && index < this.Items2.Count)
			{
				this.SetFocusSelection(this.Items2[index], true);
				this.EnsureVisible(index);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds an NMLISTVIEW with header code -101 for the first base-selected index (or -1) and
		/// uChanged 8, and sends it to this control's own handle. Errors are ignored. SortBy calls
		/// it before reloading.
		/// </summary>
		private void SelektionUndFokusEntfernen()
		{
			IntPtr intPtr = IntPtr.Zero;
			try
			{
				NMLISTVIEW nmlistview = default(NMLISTVIEW);
				nmlistview.hdr.code = -101;
				nmlistview.hdr.hwndFrom = this.Handle;
				nmlistview.hdr.idFrom = this.Handle.ToInt32();
				nmlistview.iItem = ((base.SelectedIndices.Count > 0) ? base.SelectedIndices[0] : -1);
				nmlistview.uChanged = 8u;
				intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(nmlistview.GetType()));
				Marshal.StructureToPtr(nmlistview, intPtr, true);
				WindowsFunction.SendMessage(this.Handle, 78u, 0, intPtr.ToInt32());
			}
			catch (Exception)
			{
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(intPtr);
				}
			}
		}

		/// <summary>
		/// Adds culture formats for date columns that have none. DATE gets the short date pattern.
		/// DATETIME gets the short date plus the long time, for example "dd.MM.yyyy HH:mm:ss" under
		/// German culture. Decimal columns and existing formats stay unchanged.
		/// </summary>
		public override void SetColumnTypes(ZephirColumnTypes[] TypeArray)
		{
			base.SetColumnTypes(TypeArray);
			this.Init_vcfa();
			for (int i = 0; i < this.Columns.Count; i++)
			{
				if (this.vcfa[i] == null && TypeArray[i] != ZephirColumnTypes.DECIMAL)
				{
					if (TypeArray[i] == ZephirColumnTypes.DATE)
					{
						this.vcfa[i] = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
					}
					else if (TypeArray[i] == ZephirColumnTypes.DATETIME)
					{
						DateTimeFormatInfo dateTimeFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
						this.vcfa[i] = dateTimeFormat.ShortDatePattern + " " + dateTimeFormat.LongTimePattern;
					}
				}
			}
		}

		public void SetFocused(ListViewItem LVI, bool State)
		{
			if (LVI != null)
			{
				// The native row is read from the item's lastIndex, so this only works for items
				// whose row was stored there.
				this.SetFocused((int)FenvitoVirtualListView_OBSOLETE.fiLastIndex.GetValue(LVI), State);
			}
		}

		public void SetFocused(int Index, bool State)
		{
			LVITEM lvitem = new LVITEM
			{
				mask = LVIF.STATE,
				state = (State ? LVIS.FOCUSED : LVIS.NOSTATE),
				stateMask = LVIS.FOCUSED
			};
			ListViewMessage.SendMessage(this.Handle, LVM.SETITEMSTATE, Index, ref lvitem);
		}

		public void SetFocusSelection(ListViewItem LVI, bool State)
		{
			if (LVI != null)
			{
				this.SetFocusSelection((int)FenvitoVirtualListView_OBSOLETE.fiLastIndex.GetValue(LVI), State);
			}
		}

		public void SetSelection(int Index, bool State)
		{
			LVITEM lvitem = new LVITEM
			{
				mask = LVIF.STATE,
				state = (State ? LVIS.SELECTED : LVIS.NOSTATE),
				stateMask = LVIS.SELECTED
			};
			ListViewMessage.SendMessage(this.Handle, LVM.SETITEMSTATE, Index, ref lvitem);
		}

		/// <summary>
		/// Sets or clears focus and selection together in one message. Index -1 applies the change
		/// to all rows.
		/// </summary>
		public void SetFocusSelection(int Index, bool State)
		{
			LVITEM lvitem = new LVITEM
			{
				mask = LVIF.STATE,
				state = (State ? LVIS.FOCUSED : LVIS.NOSTATE) | (State ? LVIS.SELECTED : LVIS.NOSTATE),
				stateMask = (LVIS.FOCUSED | LVIS.SELECTED)
			};
			ListViewMessage.SendMessage(this.Handle, LVM.SETITEMSTATE, Index, ref lvitem);
		}

		public void SetSelection(ListViewItem LVI, bool State)
		{
			if (LVI != null)
			{
				this.SetSelection((int)FenvitoVirtualListView_OBSOLETE.fiLastIndex.GetValue(LVI), State);
			}
		}

		public void SetSortingColumn(string Column, bool Ascend)
		{
			this.SetSortingColumn(Column, (sbyte)(Ascend ? 1 : 0));
		}

		/// <summary>
		/// Sort by column name. sqlSortColumn 0 tells OrderBy to use the name. Nothing is reloaded
		/// here.
		/// </summary>
		public void SetSortingColumn(string Column, sbyte Direction)
		{
			Trace.WriteLine("SetSortCol cb", "VLV");
			this.sortColumnString = Column;
			base.akt_sortierRichtung = Direction;
			this.sqlSortColumn = 0;
		}

		public void SetSortingColumn(int Column, bool Ascend)
		{
			this.SetSortingColumn(Column, (sbyte)(Ascend ? 1 : 0));
		}

		public void SetSortingColumn(int Column, sbyte Direction)
		{
			Trace.WriteLine("SetSortCol ib", "VLV");
			this.SetSortingColumn(Column, Direction, false);
		}

		/// <summary>
		/// A stored custom sort column wins unless IgnoreCustomSortColumn is true. The ordinal is
		/// then taken from the mapping, and the header arrow is updated.
		/// </summary>
		public void SetSortingColumn(int Column, sbyte Direction, bool IgnoreCustomSortColumn)
		{
			Trace.WriteLine("SetSortCol ib", "VLV");
			if (IgnoreCustomSortColumn || !this.Laden_CustomSortierSpalte(this.dbConn))
			{
				base.SortierSpalte = Column;
				base.akt_sortierRichtung = Direction;
				this.sortColumnString = null;
			}
			this.sqlSortColumn = this.GetVCAA_Value(base.SortierSpalte) + 1;
			this.SetSortedColumnImage(base.SortierSpalte, base.akt_sortierRichtung, true);
		}

		private void SetVirtualItemCount()
		{
			ListViewMessage.SendMessage(this.Handle, LVM.SETITEMCOUNT, this.itemCount, 0);
		}

		public override void SortBy(int Column, sbyte Direction, bool Neuladen)
		{
			// A column marked not sortable re-sorts by the current column with the given
			// direction, when that is a different column, and otherwise does nothing.
			if (this.sortable != null && Column >= 0 && Column < this.sortable.Length && !this.sortable[Column])
			{
				if (base.SortierSpalte != Column)
				{
					this.SortBy(base.SortierSpalte, Direction, Neuladen);
				}
				return;
			}
			this.sortColumnString = null;
			// An invalid column or direction -1 turns column sorting off: both the list column and
			// the ordinal become -1.
			if (Column < 0 || Column >= this.Columns.Count || Direction == -1)
			{
				Trace.WriteLine(string.Concat(new object[]
				{
					"FAIL: ",
					Column,
					" / ",
					this.Columns.Count
				}), "VLV");
				base.SortierSpalte = -1;
				this.sqlSortColumn = -1;
			}
			else
			{
				base.SortierSpalte = Column;
				this.sqlSortColumn = this.GetVCAA_Value(Column) + 1;
			}
			this.SetSortedColumnImage(base.SortierSpalte, base.akt_sortierRichtung, true);
			Trace.WriteLine("SortBy ib", "VLV");
			// Selection and focus are cleared before reloading from row 0, because the old row
			// indices no longer match the new order.
			this.SelektionUndFokusEntfernen();
			this.InitCacheData(0);
		}

		/// <summary>
		/// Only for SQLServerDotNet. Looks for " LIMIT " in the last 20 characters, cuts the query
		/// before it and returns the parsed number. "SELECT * FROM t LIMIT 20" becomes "SELECT *
		/// FROM t" and returns 20. "LIMIT 10, 20" is still cut but returns -1.
		/// </summary>
		private int UnLIMITer(ref string Sql)
		{
			int result = -1;
			if (this.dbType == DB_TYPE.SQLServerDotNet)
			{
				string text = Sql;
				int limitPos = text.Length - 20;
				limitPos = text.IndexOf(" LIMIT ", (limitPos < 0) ? 0 : limitPos, StringComparison.OrdinalIgnoreCase) + 1;
				if (limitPos > 0)
				{
					Sql = text.Substring(0, limitPos - 1);
					if (!int.TryParse(text.Substring(limitPos).ToUpper().Replace("LIMIT", ""), out result))
					{
						result = -1;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Clears focus and selection on each item in SelectedItems, starting with the last.
		/// </summary>
		public override void UnselectAll()
		{
			for (int i = this.SelectedItems.Count - 1; i >= 0; i--)
			{
				this.SetFocusSelection(this.SelectedItems[i], false);
			}
		}

		private void UpdateCacheData(int IFrom, int ITo, bool BOpt)
		{
			// movedUp records whether the visible window moved upward compared with the last
			// fetch. It decides later whether a too-small fetch is widened backward or forward.
			bool movedUp = this.OldFirstIndex > IFrom && this.OldLastIndex > ITo;
			// A hint ending at Results is pulled back to the last real row, Results - 1.
			if (ITo == this.Results)
			{
				ITo = this.Results - 1;
			}
			// Hints that arrive before any load are ignored.
			if (this.FirstIndex == -1)
			{
				return;
			}
			// A window larger than the cache is cut to CacheSize rows from IFrom.
			int count = ITo - IFrom + 1;
			if (count > this.CacheSize)
			{
				count = this.CacheSize;
				ITo = IFrom + count - 1;
			}
			int firstMissing = -1;
			int lastMissing = -1;
			// Scrolling up past the cache start shifts the cached rows down by shift slots and
			// frees the top ones. At least MinSeachRegion rows are freed so that small scrolls do
			// not fetch one row at a time. For example, FirstIndex = 100 and IFrom = 95 gives shift
			// = 5, which widens to 10 with IFrom = 90.
			if (IFrom < this.FirstIndex)
			{
				if (ITo >= this.FirstIndex)
				{
					int shift = this.FirstIndex - IFrom;
					if (shift < this.MinSeachRegion)
					{
						if (IFrom > this.MinSeachRegion)
						{
							IFrom -= this.MinSeachRegion - shift;
							shift = this.MinSeachRegion;
						}
						else
						{
							shift += IFrom;
							IFrom = 0;
						}
						BOpt = true;
					}
					if (shift > this.CacheSize)
					{
						shift = this.CacheSize;
					}
					object[] newObjList = new object[this.CacheSize];
					Array.Copy(this.obj_list, 0, newObjList, shift, this.CacheSize - shift);
					this.obj_list = newObjList;
					ListViewItem[] newItemList = new ListViewItem[this.CacheSize];
					Array.Copy(this.item_list, 0, newItemList, shift, this.CacheSize - shift);
					this.item_list = newItemList;
				}
				else
				{
					Array.Clear(this.obj_list, 0, this.CacheSize);
				}
				this.FirstIndex = IFrom;
				this.maxCache = this.FirstIndex + this.CacheSize - 1;
			}
			// Scrolling down past maxCache shifts the cache toward lower slots by shift, with the
			// same minimum of MinSeachRegion rows. The window is then re-anchored so that ITo is
			// the last cached row.
			if (ITo > this.maxCache)
			{
				// Example: maxCache 99 and ITo 104 give shift 5, widened to 10 with ITo 109. Slots
				// 10 to 99 move to 0 to 89, FirstIndex becomes 10 and maxCache 109.
				if (IFrom <= this.maxCache)
				{
					int shift = ITo - this.maxCache;
					if (shift < this.MinSeachRegion)
					{
						ITo += this.MinSeachRegion - shift;
						shift = this.MinSeachRegion;
						BOpt = true;
					}
					if (shift > this.CacheSize)
					{
						shift = this.CacheSize;
					}
					object[] newObjList = new object[this.CacheSize];
					Array.Copy(this.obj_list, shift, newObjList, 0, this.CacheSize - shift);
					this.obj_list = newObjList;
					ListViewItem[] newItemList = new ListViewItem[this.CacheSize];
					Array.Copy(this.item_list, shift, newItemList, 0, this.CacheSize - shift);
					this.item_list = newItemList;
				}
				else
				{
					Array.Clear(this.obj_list, 0, this.CacheSize);
				}
				this.FirstIndex = Math.Max(0, ITo - this.CacheSize + 1);
				this.maxCache = this.FirstIndex + this.CacheSize - 1;
			}
			// A window entirely outside the cache is fetched in full.
			if (IFrom > this.maxCache || ITo < this.FirstIndex)
			{
				firstMissing = IFrom;
				lastMissing = ITo;
			}
			else
			{
				if (IFrom < this.FirstIndex)
				{
					firstMissing = IFrom;
				}
				// Only slots whose obj_list entry is null are fetched. firstMissing is the first missing
				// absolute row and lastMissing the last missing slot, which is converted to an absolute
				// row right after the loop.
				for (int i = IFrom - this.FirstIndex; i <= ITo - this.FirstIndex; i++)
				{
					if (this.obj_list[i] == null)
					{
						if (firstMissing == -1)
						{
							firstMissing = i + this.FirstIndex;
						}
						lastMissing = i;
					}
				}
				if (firstMissing == -1)
				{
					return;
				}
				lastMissing += this.FirstIndex;
			}
			count = lastMissing - firstMissing + 1;
			if (count <= 0)
			{
				return;
			}
			if (this.firstneusetzen != 0)
			{
				firstMissing--;
			}
			// A fetch smaller than MinSeachRegion at an edge of the window is widened by
			// SeachRegionOfs, backward when the view moved up and forward otherwise. It is retried
			// with BOpt true so it is not widened again. For example, three missing rows ending at
			// 52 while scrolling down become a request up to row 62, capped at Results - 1.
			if (!BOpt && (firstMissing == IFrom || lastMissing == ITo) && count < this.MinSeachRegion)
			{
				if (movedUp)
				{
					IFrom = ((IFrom > this.SeachRegionOfs) ? (IFrom - this.SeachRegionOfs) : 0);
				}
				else
				{
					ITo += this.SeachRegionOfs;
					if (ITo > this.Results - 1)
					{
						ITo = this.Results - 1;
					}
				}
				this.UpdateCacheData(IFrom, ITo, true);
				return;
			}
			this.OldFirstIndex = IFrom;
			this.OldLastIndex = ITo;
			string sql = this._sql2_ + this.OrderBy();
			bool useAddOldItems = false;
			Measure.AddInfo("Scroll", this.FindForm(), this);
			if (this.dbConn.DbType == DB_TYPE.SQLServerDotNet)
			{
				// Removes a LIMIT found in the last 20 characters, so only the paging LIMIT below
				// applies.
				int searchStart = sql.Length - 20;
				int limitPos = sql.IndexOf("LIMIT", (searchStart < 0) ? 0 : searchStart, StringComparison.OrdinalIgnoreCase);
				if (limitPos != -1)
				{
					sql = sql.Remove(limitPos);
				}
				// A start before row 0 only comes from the firstneusetzen step back at row 0. That
				// case goes to addoldItems with one row fewer.
				if (firstMissing < 0)
				{
					firstMissing = 0;
					useAddOldItems = true;
					count--;
				}
				// A count of zero falls back to SeachRegion rows.
				sql += this.dbConn.Functions.Limit(firstMissing, (count == 0) ? this.SeachRegion : count);
			}
			else
			{
				// This text is only used for the addoldItems path. The normal cursor path uses a
				// relative FETCH below, which relies on the cursor already standing before firstMissing.
				sql = "FETCH ABSOLUTE " + firstMissing.ToString() + " FROM " + this.dbCursor;
			}
			try
			{
				if (this.firstneusetzen != 0 && !useAddOldItems)
				{
					firstMissing++;
				}
				if (!useAddOldItems)
				{
					List<ListViewItem> loadedItems = new List<ListViewItem>();
					ZephirDataTable fenvitoDataTable;
					if (this.dbType == DB_TYPE.SQLServerDotNet)
					{
						fenvitoDataTable = new ZephirDataTable(this.dbConn, sql);
					}
					else
					{
						// A relative FETCH of count rows from the current cursor position.
						fenvitoDataTable = new ZephirDataTable(this.dbConn, "FETCH " + count.ToString() + " FROM " + this.dbCursor);
					}
					// Rows are stored from the first missing slot onward. Each item's lastIndex is
					// its absolute row, so later selection calls address the right native row.
					int slot = firstMissing - this.FirstIndex;
					int columnCount = fenvitoDataTable.ColumnCount;
					int ordinal = fenvitoDataTable.GetOrdinal(this._pidx_);
					foreach (ZephirDataRow current in fenvitoDataTable)
					{
						string[] texts = new string[columnCount];
						ListViewItem listViewItem;
						if (this.QueryItem != null)
						{
							listViewItem = new ListViewItem(texts);
							listViewItem.Tag = current[ordinal];
							FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(listViewItem, firstMissing);
							this.QueryItem(listViewItem, current);
							for (int i = 0; i < this.maxFields; i++)
							{
								texts[i] = listViewItem.SubItems[i].Text;
							}
						}
						else
						{
							this.FillRow(ref texts, current);
							listViewItem = new ListViewItem(texts);
							listViewItem.Tag = current[ordinal];
							FenvitoVirtualListView_OBSOLETE.fiLastIndex.SetValue(listViewItem, firstMissing);
						}
						FenvitoVirtualListView_OBSOLETE.fiListView.SetValue(listViewItem, this);
						this.item_list[slot] = listViewItem;
						this.obj_list[slot] = texts;
						slot++;
						firstMissing++;
						loadedItems.Add(listViewItem);
					}
					if (this.QueryAdditionalData != null)
					{
						this.QueryAdditionalData(this, loadedItems);
					}
				}
				else
				{
					this.addoldItems(count, sql);
				}
				// FOUND_ROWS is read after every fetch, also on the cursor path.
				IList singleRow_Raw = this.dbConn.getSingleRow_Raw("SELECT FOUND_ROWS()", new Parameter[0]);
				this.curResults = Convert.ToInt32(singleRow_Raw[0]);
			}
			catch (Exception ex)
			{
				// A failed fetch is only traced. The slots stay null and are requested again on
				// the next hint that covers them.
				Trace.WriteLine(ex.Message, "VLV Exception");
			}
		}

		/// <summary>
		/// Calls to these methods are removed unless the Verbose symbol is defined.
		/// </summary>
		[Conditional("Verbose")]
		private void WriteDebug(string s)
		{
		}

		[Conditional("Verbose")]
		private void WriteTrace(string s)
		{
			Trace.WriteLine(s);
		}

		/// <summary>
		/// Answers a display-info request by filling the native LVDISPINFO. Text goes into the
		/// native buffer, and image and indent are written back into the structure at LParam. Text
		/// comes from QueryItemText when set, otherwise from the cache or Items2.
		/// </summary>
		protected void OnDispInfoNotice(ref Message m, bool useAnsi)
		{
			LVDISPINFO lVDISPINFO = (LVDISPINFO)m.GetLParam(typeof(LVDISPINFO));
			if ((lVDISPINFO.item.mask & LVIF.TEXT) > LVIF.NONE)
			{
				string text;
				if (this.QueryItemText == null)
				{
					this.OnQueryItemText(lVDISPINFO.item.iItem, lVDISPINFO.item.iSubItem, out text);
				}
				else
				{
					this.QueryItemText(lVDISPINFO.item.iItem, lVDISPINFO.item.iSubItem, out text);
				}
				if (text != null)
				{
					try
					{
						// At most cchTextMax - 1 characters are copied, plus a terminating zero.
						// With a 260-character buffer, a 300-character text gives 259 characters
						// and '\0'. Copy errors are ignored.
						int length = Math.Min(lVDISPINFO.item.cchTextMax - 1, text.Length);
						char[] buffer = new char[length + 1];
						text.CopyTo(0, buffer, 0, length);
						buffer[length] = '\0';
						if (useAnsi)
						{
							byte[] bytes = this.ansi_encoding.GetBytes(buffer, 0, buffer.Length);
							Marshal.Copy(bytes, 0, lVDISPINFO.item.pszText, bytes.Length);
						}
						else
						{
							Marshal.Copy(buffer, 0, lVDISPINFO.item.pszText, buffer.Length);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			if ((lVDISPINFO.item.mask & LVIF.IMAGE) > LVIF.NONE)
			{
				int imageIndex;
				if (this.QueryItemImage == null)
				{
					this.OnQueryItemImage(lVDISPINFO.item.iItem, lVDISPINFO.item.iSubItem, out imageIndex);
				}
				else
				{
					this.QueryItemImage(lVDISPINFO.item.iItem, lVDISPINFO.item.iSubItem, out imageIndex);
				}
				lVDISPINFO.item.iImage = imageIndex;
				// Text went straight into pszText's buffer, but the image index lives in the
				// structure itself, so it must be copied back to LParam.
				Marshal.StructureToPtr(lVDISPINFO, m.LParam, false);
			}
			if ((lVDISPINFO.item.mask & LVIF.INDENT) > LVIF.NONE)
			{
				int indent = 0;
				if (this.QueryItemIndent != null)
				{
					this.QueryItemIndent(lVDISPINFO.item.iItem, out indent);
				}
				lVDISPINFO.item.iIndent = indent;
				Marshal.StructureToPtr(lVDISPINFO, m.LParam, false);
			}
			m.Result = new IntPtr(0);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Pushes the count that was stored while there was no handle.
			this.SetVirtualItemCount();
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// The count is reset while the handle still exists, so the native list is told zero
			// before the base tears down the handle.
			this.ItemCount = 0;
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Mirrors a native state change into focusedLVI, selectedLVI and the selection
		/// collections, and raises SelectedIndexChanged when a selection existed before or exists
		/// now. Bit 1 of the new state is treated as focus and bit 2 as selection. Any exception
		/// calls ProgressDialogAsync_OBSOLETE.DisposeProgressbar.
		/// </summary>
		private void OnItemChanged(ref NMLISTVIEW LVI)
		{
			try
			{
				int index = LVI.iItem;
				// Index -1 stands for all rows; only clearing is handled for it.
				if (index == -1)
				{
					if (this.selectedLVI != null)
					{
						this.selectedLVI = null;
						this.lvic_s.Clear();
						this.lvic_sid.Clear();
						this.OnSelectedIndexChanged(new EventArgs());
					}
				}
				else
				{
					uint uNewState = LVI.uNewState;
					bool hadSelection = this.selectedLVI != null;
					if (index < this.Results)
					{
						// A cached row is turned into its slot. For a row outside the cache with a
						// non-zero state, a window of maxSeach rows from that row is loaded first.
						// After InitCacheData(0) that is 49 rows, index to index + 48.
						if (index >= this.FirstIndex && index <= this.maxCache)
						{
							index -= this.FirstIndex;
						}
						else if (uNewState != 0u)
						{
							this.UpdateCacheData(index, index + this.maxSeach - 1, true);
							index -= this.FirstIndex;
						}
					}
					if ((uNewState & 1u) == 0u)
					{
						if (this.focusedLVI != null)
						{
							this.focusedLVI = null;
						}
					}
					else if (index < this.Results)
					{
						this.focusedLVI = this.item_list[index];
					}
					else
					{
						this.focusedLVI = this.Items2[index];
					}
					if ((uNewState & 2u) == 0u)
					{
						if (this.selectedLVI != null)
						{
							this.selectedLVI = null;
							this.lvic_s.Clear();
							this.lvic_sid.Clear();
						}
					}
					else
					{
						if (index < this.Results)
						{
							this.selectedLVI = this.item_list[index];
						}
						else
						{
							this.selectedLVI = this.Items2[index];
						}
						this.lvic_s.Clear();
						this.lvic_s.Add(this.selectedLVI);
						this.lvic_sid.Clear();
						// The native index is stored, not the cache slot that index may hold.
						this.lvic_sid.Add(LVI.iItem);
					}
					if (hadSelection || this.selectedLVI != null)
					{
						this.OnSelectedIndexChanged(new EventArgs());
					}
				}
			}
			catch (Exception)
			{
				ProgressDialogAsync_OBSOLETE.DisposeProgressbar();
			}
		}

		private void OnResize(object Sender, EventArgs e)
		{
			// Stores the native top index plus one in visibleRows.
			this.visibleRows = ListViewMessage.SendMessage(this.Handle, LVM.GETTOPINDEX, 0, 0) + 1;
		}

		/// <summary>
		/// Handled messages set handled and skip the base procedure. Any exception in the handlers is
		/// swallowed so painting and notifications never throw out of the message loop.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			bool handled = false;
			try
			{
				switch (m.Msg)
				{
				// These message pairs are marked handled without any work, so the base procedure
				// never sees them.
				case 4101:
				case 4171:
					handled = true;
					break;
				case 4102:
				case 4172:
					handled = true;
					break;
				// Answers with wParam plus one as the result.
				case 4109:
				case 4179:
				{
					int value = m.WParam.ToInt32() + 1;
					m.Result = (IntPtr)value;
					handled = true;
					break;
				}
				// Label edit: the new text from pszText is written into the Items2 row's subitem
				// through the private field. Only that row's rectangle is then invalidated, so
				// just that row is redrawn.
				case 4142:
				case 4212:
				{
					LVITEM lVITEM = (LVITEM)m.GetLParam(typeof(LVITEM));
					if (lVITEM.iItem != -1 && lVITEM.iSubItem != -1)
					{
						string editedText = Marshal.PtrToStringAuto(lVITEM.pszText);
						ListViewItem listViewItem = this.Items2[lVITEM.iItem];
						FenvitoVirtualListView_OBSOLETE.fiText.SetValue(listViewItem.SubItems[lVITEM.iSubItem], editedText);
						RECT rECT = new RECT
						{
							left = 0
						};
						if ((int)((IntPtr)ListViewMessage.SendMessage(this.Handle, LVM.GETITEMRECT, lVITEM.iItem, ref rECT)) != 0)
						{
							base.Invalidate(Rectangle.FromLTRB(rECT.left, rECT.top, rECT.right, rECT.bottom));
						}
						handled = true;
					}
					break;
				}
				// Notifications are dispatched on the header code. Codes that are not listed fall
				// through to the base procedure.
				case 8270:
				{
					switch (((NMHDR)m.GetLParam(typeof(NMHDR))).code)
					{
					case -177:
						// Wide-character text request; -150 below is the same request answered
						// with ANSI bytes.
						this.OnDispInfoNotice(ref m, false);
						handled = true;
						break;
					// These two codes are swallowed without a reply.
					case -178:
					case -151:
						handled = true;
						break;
					case -150:
						this.OnDispInfoNotice(ref m, true);
						handled = true;
						break;
					case -113:
					{
						// The cache hint carries the range the list is about to draw, which drives
						// UpdateCacheData.
						NMLVCACHEHINT nMLVCACHEHINT = (NMLVCACHEHINT)m.GetLParam(typeof(NMLVCACHEHINT));
						this.OnCacheHint(nMLVCACHEHINT.iFrom, nMLVCACHEHINT.iTo);
						handled = true;
						break;
					}
					case -101:
					{
						NMLISTVIEW nMLISTVIEW = (NMLISTVIEW)m.GetLParam(typeof(NMLISTVIEW));
						this.OnItemChanged(ref nMLISTVIEW);
						handled = true;
						break;
					}
					// Raises ItemActivate itself, since the base never sees this notification.
					case -114:
						this.OnItemActivate(new EventArgs());
						handled = true;
						break;
					}
					break;
				}
				}
			}
			catch (Exception)
			{
			}
			// Unhandled messages go to the base. A COMException is rethrown as an
			// ApplicationException with the same translated connection message ExcelExport uses.
			// Other exceptions are dropped.
			if (!handled)
			{
				try
				{
					base.WndProc(ref m);
				}
				catch (ApplicationException)
				{
					throw;
				}
				catch (COMException ex)
				{
					throw new ApplicationException(Sprachtools.Translate("Es konnte keine Verbindung mit Microsoft® Office Excel® hergestellt werden.\r\rUrsache: COM-Exception\r({0})", new object[]
					{
						ex.Message
					}), ex);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
