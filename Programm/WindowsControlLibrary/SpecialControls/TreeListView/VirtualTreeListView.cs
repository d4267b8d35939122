/*
 * A Details-mode ListView that loads database rows one page at a time and holds a separate array
 * of top-level tree items. Init caps that array, moves a row window forward, rewrites the SQL so
 * it ends with LIMIT and OFFSET clauses, and then fills Items with one row per record. SuchRahmen
 * is the state shared between Init calls. The item class counts leaves recursively. The collection
 * class returns a TreeListView's selected items typed as TreeListViewItem.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace WindowsControlLibrary.SpecialControls.TreeListView
{
    public class VirtualTreeListView : ListView
    {
        private VirtualTreeListViewItem[] _nodes;
        /// <summary>
        /// Caps the size of the top-level array in Init and sets where the row window starts.
        /// </summary>
        private const Int32 _maxCacheSize = 100;
        /// <summary>
        /// Sets how many rows each query fetches and how far each Init call moves the window.
        /// </summary>
        private const Int32 _requestLimit = 50;

        /// <summary>
        /// Holds the row window as (start, end). Init reads Item1 as the OFFSET for its query.
        /// </summary>
        private (Int32, Int32) SuchRahmen;


        public delegate void QueryItemHandler(Int32 idx, out ListViewItem item);
        public event QueryItemHandler QueryItem;

        public VirtualTreeListView()
        {
            SuchRahmen = (0, _maxCacheSize);
            _nodes = new VirtualTreeListViewItem[0];
            View = View.Details;
            Sorting = SortOrder.None;
        }

        public Int32 Count
        {
            get
            {
                Int32 returnValue = 0;
                foreach (var item in _nodes)
                {
                    // A slot that was never filled is null and would throw here. New slots created
                    // by TopLevelCacheSize start out null.
                    returnValue += item.CountAll();
                }

                return returnValue;
            }
        }

        public Int32 TopLevelCacheSize
        {
            get { return _nodes.Length; }
            set
            {
                // Keeps the leading items and drops the rest. For example, going from 3 to 5 keeps
                // all 3 and adds 2 null slots, while going from 5 to 2 keeps only the first 2.
                Int32 elementsToCopy = Math.Min(value, _nodes.Length);
                VirtualTreeListViewItem[] newNodes = new VirtualTreeListViewItem[value];
                Array.Copy(_nodes, 0, newNodes, 0, elementsToCopy);
                _nodes = newNodes;
            }
        }

        public VirtualTreeListViewItem GetItemAt(Int32 I)
        {
            return _nodes[I];
        }

        public void Init(DbConnection DBConn, String Sql, String Pidx, Int32 CacheGröße)
        {
            TopLevelCacheSize = Math.Min(CacheGröße, _maxCacheSize);
            BeginUpdate();
            Items.Clear();

            // Moves the window forward by _requestLimit. Starting from (0, 100), the first call
            // gives (100, 150) and queries from offset 100. The next call gives (150, 200).
            SuchRahmen.Item1 = SuchRahmen.Item2;
            SuchRahmen.Item2 = SuchRahmen.Item1 + _requestLimit;
            StringBuilder builder = new StringBuilder(Sql);
            // Both helpers change the builder in place, so their return values are not needed
            // here. Calling them in this order makes appended clauses read LIMIT then OFFSET.
            InsertLimit(builder, _requestLimit);
            InsertOffset(builder, SuchRahmen.Item1);

            using (var readerItmMgm = DBConn.getResultReaderEx(builder.ToString()))
            {
                while (readerItmMgm.Read())
                {
                    // Creating the item with FieldCount empty strings makes enough subitems for
                    // the loop to index each column.
                    ListViewItem myrow = new ListViewItem(new String[readerItmMgm.FieldCount]);
                    for (Int32 Counter = 0; Counter < readerItmMgm.FieldCount; Counter++)
                    {
                        myrow.SubItems[Counter].Text = readerItmMgm[Counter].ToString();
                    }
                    Items.Add(myrow);
                }
                // Called after every row has been added, so the control redraws once.
                EndUpdate();
            }

        }

        private String InsertLimit(StringBuilder Builder, Int32 Limit = _requestLimit)
        {

            String LimitCheck = Builder.ToString().ToLower();
            // This matches "limit" anywhere in the text, including inside a name. In that case the
            // regex below finds nothing, the parsed value is 0, and the replace changes nothing.
            Int32 found = LimitCheck.IndexOf("limit");
            if (found == -1)
            {
                Builder.AppendFormat(" LIMIT {0}", _requestLimit);
            }
            else
            {
                String CurentValue = Builder.ToString();
                String FoundLimit = Regex.Match(CurentValue, @"(?i)limit(?-i)\s\d+").Value;
                String FoundValue = Regex.Replace(FoundLimit, "limit", "", RegexOptions.IgnoreCase).Trim();
                Int32 out_;
                Int32 CorrectValue = Int32.TryParse(FoundValue, out out_) ? Int32.Parse(FoundValue) : 0;
                // An existing value is lowered to at most _requestLimit. For example, "LIMIT 200"
                // becomes "LIMIT 50", while "LIMIT 10" stays as it is.
                CorrectValue = Math.Min(CorrectValue, _requestLimit);
                String Replaced = Regex.Replace(CurentValue, @"limit\s\d+", String.Format("LIMIT {0}", CorrectValue), RegexOptions.IgnoreCase);
                Builder.Clear().Append(Replaced);
            }

            return Builder.ToString();
        }
        private String InsertLimit(String Sql, Int32 Limit)
        {
            StringBuilder builder = new StringBuilder(Sql);
            return InsertLimit(builder, Limit);

        }

        private String InsertOffset(StringBuilder Builder, Int32 Offset)
        {
            String LimitCheck = Builder.ToString().ToLower();
            Int32 found = LimitCheck.IndexOf("offset");
            if (found == -1)
            {
                Builder.AppendFormat(" OFFSET {0}", Offset);
            }
            else
            {
                String CurentValue = Builder.ToString();
                String FoundLimit = Regex.Match(CurentValue, @"(?i)offset(?-i)\s\d+").Value;
                String FoundValue = Regex.Replace(FoundLimit, "offset", "", RegexOptions.IgnoreCase).Trim();
                Int32 out_;
                Int32 CorrectValue = Int32.TryParse(FoundValue, out out_) ? Int32.Parse(FoundValue) : 0;
                // An existing offset is lowered to at most Offset. With Offset 100, "OFFSET 300"
                // becomes "OFFSET 100", while "OFFSET 20" stays as it is.
                CorrectValue = Math.Min(CorrectValue, Offset);
                String Replaced = Regex.Replace(CurentValue, @"offset\s\d+", String.Format("OFFSET {0}", CorrectValue), RegexOptions.IgnoreCase);
                Builder.Clear().Append(Replaced);
            }

            return Builder.ToString();
        }

        private String InsertOffset(String Sql, Int32 Offset)
        {
            StringBuilder builder = new StringBuilder(Sql);
            return InsertOffset(builder, Offset);
        }

        private void OnQueryItem(Int32 Index, out ListViewItem Lvi)
        {
            if (QueryItem != null)
            {
                QueryItem(Index, out Lvi);
                return;
            }

            // When nothing is subscribed, callers get null instead of an item.
            Lvi = null;
        }
    }

    public class VirtualTreeListViewItem : ListViewItem
    {
        private List<VirtualTreeListViewItem> _nodes;

        public VirtualTreeListViewItem() : base()
        {
            _nodes = new List<VirtualTreeListViewItem>();
        }

        public List<VirtualTreeListViewItem> Children
        {
            get { return _nodes; }
        }

        public Int32 Count
        {
            get { return _nodes.Count; }
        }

        public Int32 CountAll()
        {
            // Only leaves count, and a parent adds up its children but not itself. For example, a
            // node with one leaf child and one child that has two leaves counts 1 + 2 = 3.
            if (_nodes.Count == 0)
            {
                return 1;
            }

            Int32 returnValue = 0;
            foreach (var item in _nodes)
            {
                returnValue += item.CountAll();
            }
            return returnValue;
        }

        public VirtualTreeListViewItem GetItemAt(Int32 I)
        {
            return _nodes[I];
        }
    }

    public class SelectedTreeListViewItemCollection : ListView.SelectedListViewItemCollection
    {
        public SelectedTreeListViewItemCollection(TreeListView TreeListView)
          : base(TreeListView)
        {
        }

        /// <summary>
        /// The cast throws if a selected item is not a TreeListViewItem.
        /// </summary>
        public new TreeListViewItem this[Int32 Index]
        {
            get { return (TreeListViewItem)base[Index]; }
        }

        /// <summary>
        /// This overload takes a typed item and passes it to the base lookup.
        /// </summary>
        public Boolean Contains(TreeListViewItem Item)
        {
            return base.Contains(Item);
        }

        public Int32 IndexOf(TreeListViewItem Item)
        {
            return base.IndexOf(Item);
        }
    }
}
