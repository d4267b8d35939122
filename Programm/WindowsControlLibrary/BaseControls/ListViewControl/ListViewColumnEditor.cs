/*
 * Lets the user choose which columns of a BaseListView are shown and in what order, through a
 * dialog with a checked list box. init copies the list view's columns into ColumnInfo records,
 * sorts them by their current display position and lists them, checked where the column width is
 * non-zero. The up and down buttons move rows, while the show/hide buttons and the check boxes
 * toggle visibility; columns marked in SpaltenGeschützt stay checked. After the dialog closes, a
 * caller reads ColumnVisibilityArray and ColumnOrderArray, both indexed by the column's position
 * in clv.Columns. SelectedIndicesBase and SelectedItemsBase wrap an IList as collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
public class ListViewColumnEditor : Form
{
    #region Konstruktoren
    /// <summary>
    /// Leaves isverkaufbelegelistview at its default of true, so the article number column keeps
    /// its caption and the supplier column rules do not apply.
    /// </summary>
    public ListViewColumnEditor(BaseListView CLV)
    {
        clv = CLV;
        init();
    }

    public ListViewColumnEditor(BaseListView CLV, bool Isverkaufsbeleglistview)
    {
        // The flag is set before init runs, because init reads it when deciding whether to rename
        // a header.
        isverkaufbelegelistview = Isverkaufsbeleglistview;
        clv = CLV;
        init();
    }
    #endregion

    #region Variablen
    private ToolTip ttAusblenden = new ToolTip();
    private ToolTip ttEinblenden = new ToolTip();
    private ToolTip ttHoch = new ToolTip();
    private ToolTip ttRunter = new ToolTip();
    private BaseListView clv;

    private ColumnInfo[] columnInfo;
    private IContainer components;
    #endregion

    #region Eigenschaften
    /// <summary>
    /// One-shot flag: a click handler clears it to skip the button swap once, and the same click
    /// sets it back.
    /// </summary>
    private bool checkeventaufrufen = true;

    /// <summary>
    /// Holds the checked state per column, indexed by physicalIndex rather than by list box row;
    /// e.g. if the rows show physical columns 2,0,1 and only the first row is checked, only ret[2]
    /// is true.
    /// </summary>
    public bool[] ColumnVisibilityArray
    {
        get
        {
            var ret = new bool[columnInfo.Length];
            for (var I = 0; I < lbSpalten.Items.Count; I++)
                ret[((ColumnInfo)lbSpalten.Items[I]).physicalIndex] = lbSpalten.GetItemChecked(I);
            return ret;
        }
    }

    /// <summary>
    /// Maps each physical column index to its row in the list box, the inverse of what
    /// GetColumnOrder returns: rows showing physical columns 2,0,1 give [1,2,0].
    /// </summary>
    public int[] ColumnOrderArray
    {
        get
        {
            var ret = new int[columnInfo.Length];
            for (var I = 0; I < columnInfo.Length; I++)
                ret[((ColumnInfo)lbSpalten.Items[I]).physicalIndex] = I;
            return ret;
        }
    }

    /// <summary>
    /// Only the two-argument constructor can set this to false.
    /// </summary>
    private bool isverkaufbelegelistview = true;
    #endregion

    private void init()
    {
        InitializeComponent();
        // Without a current user the list box stays empty and columnInfo stays null, so the two
        // array properties would fail.
        if (User.Current == null)
            return;
        // Spaltenobjekte initialisieren
        columnInfo = new ColumnInfo[clv.Columns.Count];
        for (var I = 0; I < clv.Columns.Count; I++)
        {
            columnInfo[I] = new ColumnInfo();
            columnInfo[I].columnHeader = clv.Columns[I];
            columnInfo[I].physicalIndex = I;
            // Columns past the end of SpaltenGeschützt count as unprotected; a value of 1 marks a
            // required column.
            columnInfo[I].geschützt = I < clv.SpaltenGeschützt.GetLength(0) ? clv.SpaltenGeschützt[I] == 1 : false;
            // ColumnHeader is a reference type, so this renames the header in the list view
            // itself, not only the row shown here.
            if (!isverkaufbelegelistview && columnInfo[I].columnHeader.Text == Sprachtools.Translate("Kunden Art. Nr."))
                columnInfo[I].columnHeader.Text = Sprachtools.Translate("Lieferanten Art. Nr.");
        }
        // Anzeigereihenfolge eruieren
        SortColumnInfo();
        // Run with an empty list so both show/hide buttons start hidden.
        lbSpalten_SelectedIndexChanged(null, null);
        // Spalteninfo in Liste stellen
        foreach (var CI in columnInfo)
            lbSpalten.Items.Add(CI, CI.columnHeader.Width != 0);

        ttHoch.SetToolTip(buHoch, Sprachtools.Translate("Hoch"));
        ttRunter.SetToolTip(buRunter, Sprachtools.Translate("Runter"));
        ttEinblenden.SetToolTip(buEinblenden, Sprachtools.Translate("Einblenden"));
        ttAusblenden.SetToolTip(buAusblenden, Sprachtools.Translate("Ausblenden"));
        SprachtoolsHelper.ControlÜbersetzen(this);
    }

    /// <summary>
    /// Selection sort by display position so the list box shows columns in their current on-screen
    /// order.
    /// </summary>
    private void SortColumnInfo()
    {
        // columnOrder[I] is the physical index of the column at display position I, so the loop
        // stores each column's display position in its virtualIndex.
        var columnOrder = clv.GetColumnOrder();
        for (var I = 0; I < columnOrder.Length; I++)
            columnInfo[columnOrder[I]].virtualIndex = I;
        // The last slot needs no pass; it already holds the largest remaining index.
        for (var I = 0; I < clv.Columns.Count - 1; I++)
        {
            var lowest = -1;
            // Scans the unsorted tail for the smallest virtualIndex; with display positions 2,0,1
            // the first pass swaps the column at position 0 to the front and the second pass
            // orders the rest.
            for (var J = I; J < columnOrder.Length; J++)
                if (lowest == -1 || columnInfo[J].virtualIndex < columnInfo[lowest].virtualIndex)
                    lowest = J;
            var tmp = columnInfo[I];
            columnInfo[I] = columnInfo[lowest];
            columnInfo[lowest] = tmp;
        }
    }

    #region Event-Verarbeitung

    private void buAusblenden_Click(object sender, EventArgs e)
    {
        // Required columns ignore the button entirely.
        if (((ColumnInfo)lbSpalten.SelectedItems[0]).geschützt)
            return;
        // SetItemChecked raises lbSpalten_ItemCheck, which may override the new value, so the
        // lines after it read the state that actually resulted.
        lbSpalten.SetItemChecked(lbSpalten.SelectedIndices[0], !lbSpalten.GetItemChecked(lbSpalten.SelectedIndices[0]));

        // In this mode a hidden supplier article number column skips the button swap once and
        // resets the flag.
        if (!isverkaufbelegelistview && !lbSpalten.GetItemChecked(lbSpalten.SelectedIndices[0]) &&
            ((ColumnInfo)lbSpalten.SelectedItems[0]).columnHeader.Text == Sprachtools.Translate("Lieferanten Art. Nr."))
            checkeventaufrufen = false;
        if (checkeventaufrufen)
        {
            buAusblenden.Visible = false;
            buEinblenden.Visible = true;
        }
        else
            checkeventaufrufen = true;
    }

    private void buEinblenden_Click(object sender, EventArgs e)
    {
        if (((ColumnInfo)lbSpalten.SelectedItems[0]).geschützt)
            return;
        // Example: in non-sales mode, trying to show the unchecked supplier article number column
        // is turned back to unchecked by lbSpalten_ItemCheck, so the check below still finds it
        // unchecked, clears the flag and the buttons are not swapped.
        lbSpalten.SetItemChecked(lbSpalten.SelectedIndices[0], !lbSpalten.GetItemChecked(lbSpalten.SelectedIndices[0]));

        if (!isverkaufbelegelistview && !lbSpalten.GetItemChecked(lbSpalten.SelectedIndices[0]) &&
            ((ColumnInfo)lbSpalten.SelectedItems[0]).columnHeader.Text == Sprachtools.Translate("Lieferanten Art. Nr."))
            checkeventaufrufen = false;
        if (checkeventaufrufen)
        {
            buAusblenden.Visible = true;
            buEinblenden.Visible = false;
        }
        else
            checkeventaufrufen = true;
    }

    private void buHoch_Click(object sender, EventArgs e)
    {
        if (lbSpalten.SelectedItems.Count == 0)
            return;
        // Index, item and check state are read before Remove changes the rows.
        var idx = lbSpalten.SelectedIndices[0];
        var tmp = lbSpalten.SelectedItems[0];
        var chk = lbSpalten.GetItemChecked(idx);
        lbSpalten.Items.Remove(tmp);
        // The first item stays at index 0 when moved up.
        if (idx > 0)
            idx--;
        // Example: the item at row 3 is removed and reinserted at row 2, trading places with its
        // upper neighbour.
        lbSpalten.Items.Insert(idx, tmp);
        lbSpalten.SelectedItem = tmp;
        // Removing and re-inserting loses the check state, so it is restored from chk.
        lbSpalten.SetItemChecked(idx, chk);
    }

    private void buRunter_Click(object sender, EventArgs e)
    {
        if (lbSpalten.SelectedItems.Count == 0)
            return;
        var idx = lbSpalten.SelectedIndices[0];
        var tmp = lbSpalten.SelectedItems[0];
        var chk = lbSpalten.GetItemChecked(idx);
        lbSpalten.Items.Remove(tmp);
        // When the item was last it is reinserted at the end, so it stays last.
        if (idx < lbSpalten.Items.Count)
            idx++;
        lbSpalten.Items.Insert(idx, tmp);
        lbSpalten.SelectedItem = tmp;
        lbSpalten.SetItemChecked(idx, chk);
    }

    /// <summary>
    /// Decides by the selected row, not by e.Index, and GetItemChecked still returns the value from
    /// before this change; in non-sales mode an unchecked supplier article number column is held
    /// unchecked, so it cannot be shown from this dialog.
    /// </summary>
    private void lbSpalten_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        if (lbSpalten.SelectedIndices.Count == 0)
            return;
        if (((ColumnInfo)lbSpalten.SelectedItems[0]).geschützt)
        {
            // Required columns are forced to checked and get neither button.
            e.NewValue = CheckState.Checked;
            buAusblenden.Visible = false;
            buEinblenden.Visible = false;
        }
        else if (!isverkaufbelegelistview && !lbSpalten.GetItemChecked(lbSpalten.SelectedIndices[0]) &&
                 ((ColumnInfo)lbSpalten.SelectedItems[0]).columnHeader.Text == Sprachtools.Translate("Lieferanten Art. Nr."))
            e.NewValue = CheckState.Unchecked;
        else if (e.NewValue == CheckState.Unchecked)
        {
            buAusblenden.Visible = false;
            buEinblenden.Visible = true;
        }
        else
        {
            buAusblenden.Visible = true;
            buEinblenden.Visible = false;
        }
    }

    /// <summary>
    /// The two show/hide buttons share one location, so at most one is visible: Einblenden for an
    /// unchecked column, Ausblenden for a checked one, and neither when nothing is selected or the
    /// column is required.
    /// </summary>
    private void lbSpalten_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (lbSpalten.SelectedItems.Count == 0)
        {
            buEinblenden.Visible = false;
            buAusblenden.Visible = false;
        }
        else if (((ColumnInfo)lbSpalten.SelectedItems[0]).geschützt)
        {
            buEinblenden.Visible = false;
            buAusblenden.Visible = false;
        }
        else
        {
            buEinblenden.Visible = !lbSpalten.GetItemChecked(lbSpalten.SelectedIndices[0]);
            buAusblenden.Visible = lbSpalten.GetItemChecked(lbSpalten.SelectedIndices[0]);
        }
    }
    #endregion

    #region Vom Windows Form-Designer generierter Code
    private Button buOK;
    private Button buAbbrechen;
    private GroupBox grpSpaltenBearbeiten;
    private CheckedListBox lbSpalten;
    private Button buHoch;
    private Button buRunter;
    private Button buAusblenden;
    private Button buEinblenden;

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            if (components != null)
                components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    ///     Erforderliche Methode für die Designerunterstützung.
    ///     Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(ListViewColumnEditor));
        buOK = new Button();
        buAbbrechen = new Button();
        grpSpaltenBearbeiten = new GroupBox();
        buEinblenden = new Button();
        lbSpalten = new CheckedListBox();
        buAusblenden = new Button();
        buHoch = new Button();
        buRunter = new Button();
        grpSpaltenBearbeiten.SuspendLayout();
        SuspendLayout();
        // 
        // buOK
        // 
        buOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        buOK.DialogResult = DialogResult.OK;
        buOK.Location = new Point(72, 280);
        buOK.Name = "buOK";
        buOK.Size = new Size(72, 24);
        buOK.TabIndex = 0;
        buOK.Text = "OK";
        // 
        // buAbbrechen
        // 
        buAbbrechen.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        buAbbrechen.DialogResult = DialogResult.Cancel;
        buAbbrechen.Location = new Point(152, 280);
        buAbbrechen.Name = "buAbbrechen";
        buAbbrechen.Size = new Size(80, 24);
        buAbbrechen.TabIndex = 1;
        buAbbrechen.Text = "Abbrechen";
        // 
        // grpSpaltenBearbeiten
        // 
        grpSpaltenBearbeiten.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        grpSpaltenBearbeiten.Controls.Add(buEinblenden);
        grpSpaltenBearbeiten.Controls.Add(lbSpalten);
        grpSpaltenBearbeiten.Controls.Add(buAusblenden);
        grpSpaltenBearbeiten.Controls.Add(buHoch);
        grpSpaltenBearbeiten.Controls.Add(buRunter);
        grpSpaltenBearbeiten.Location = new Point(0, 0);
        grpSpaltenBearbeiten.Name = "grpSpaltenBearbeiten";
        grpSpaltenBearbeiten.Size = new Size(284, 272);
        grpSpaltenBearbeiten.TabIndex = 2;
        grpSpaltenBearbeiten.TabStop = false;
        // 
        // buEinblenden
        // 
        buEinblenden.Anchor = AnchorStyles.Right;
        buEinblenden.Image = ((System.Drawing.Image)(resources.GetObject("buEinblenden.Image")));
        buEinblenden.Location = new Point(240, 144);
        buEinblenden.Name = "buEinblenden";
        buEinblenden.Size = new Size(32, 32);
        buEinblenden.TabIndex = 10;
        buEinblenden.Click += buEinblenden_Click;
        // 
        // lbSpalten
        // 
        lbSpalten.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        lbSpalten.CheckOnClick = true;
        lbSpalten.Location = new Point(8, 16);
        lbSpalten.Name = "lbSpalten";
        lbSpalten.Size = new Size(224, 244);
        lbSpalten.TabIndex = 9;
        lbSpalten.ItemCheck += lbSpalten_ItemCheck;
        lbSpalten.SelectedIndexChanged += lbSpalten_SelectedIndexChanged;
        // 
        // buAusblenden
        // 
        buAusblenden.Anchor = AnchorStyles.Right;
        buAusblenden.Image = ((System.Drawing.Image)(resources.GetObject("buAusblenden.Image")));
        buAusblenden.Location = new Point(240, 144);
        buAusblenden.Name = "buAusblenden";
        buAusblenden.Size = new Size(32, 32);
        buAusblenden.TabIndex = 8;
        buAusblenden.Click += buAusblenden_Click;
        // 
        // buHoch
        // 
        buHoch.Anchor = AnchorStyles.Right;
        buHoch.Image = ((System.Drawing.Image)(resources.GetObject("buHoch.Image")));
        buHoch.Location = new Point(240, 64);
        buHoch.Name = "buHoch";
        buHoch.Size = new Size(32, 32);
        buHoch.TabIndex = 6;
        buHoch.Click += buHoch_Click;
        // 
        // buRunter
        // 
        buRunter.Anchor = AnchorStyles.Right;
        buRunter.Image = ((System.Drawing.Image)(resources.GetObject("buRunter.Image")));
        buRunter.Location = new Point(240, 104);
        buRunter.Name = "buRunter";
        buRunter.Size = new Size(32, 32);
        buRunter.TabIndex = 7;
        buRunter.Click += buRunter_Click;
        // 
        // ListViewColumnEditor
        // 
        AcceptButton = buOK;
        AutoScaleBaseSize = new Size(6, 14);
        CancelButton = buAbbrechen;
        ClientSize = new Size(284, 308);
        Controls.Add(grpSpaltenBearbeiten);
        Controls.Add(buAbbrechen);
        Controls.Add(buOK);
        Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        MinimumSize = new Size(292, 332);
        Name = "ListViewColumnEditor";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Spalten bearbeiten";
        grpSpaltenBearbeiten.ResumeLayout(false);
        ResumeLayout(false);
    }
    #endregion
}

/// <summary>
/// Row object for the list box; CheckedListBox displays each item through ToString, so every row
/// shows the header caption.
/// </summary>
internal class ColumnInfo
{
    #region Konstruktoren
    #endregion

    #region Variablen
    public ColumnHeader columnHeader;
    public bool geschützt;
    /// <summary>
    /// Position in clv.Columns; both array properties index their results by it.
    /// </summary>
    public int physicalIndex;
    /// <summary>
    /// Display position taken from GetColumnOrder; only SortColumnInfo reads it.
    /// </summary>
    public int virtualIndex;
    #endregion

    #region Eigenschaften
    #endregion

    #region Methoden
    public override string ToString()
    {
        return columnHeader.Text;
    }
    #endregion

    #region Events
    #endregion
}

/// <summary>
/// Wraps an IList of boxed ints; the indexer casts each element to int, so the list must hold only
/// int values or reads throw InvalidCastException.
/// </summary>
public class SelectedIndicesBase : IEnumerable, ICollection
{
    protected IList list;

    public SelectedIndicesBase(IList List)
    {
        list = List;
    }

    /// <summary>
    /// IsSynchronized is false and SyncRoot is null, so the ICollection members offer nothing to
    /// lock on.
    /// </summary>
    public bool IsSynchronized => false;
    public int Count => list.Count;

    public int this[int IDX] => (int)list[IDX];

    public object SyncRoot => null;

    /// <summary>
    /// Returns the added value itself, not its position in the list.
    /// </summary>
    public int Add(int Item)
    {
        list.Add(Item);
        return Item;
    }

    public void Clear()
    {
        list.Clear();
    }

    public void CopyTo(int[] Array, int Index)
    {
        list.CopyTo(Array, Index);
    }

    public void CopyTo(Array Array, int Index)
    {
        list.CopyTo(Array, Index);
    }

    public IEnumerator GetEnumerator()
    {
        return list.GetEnumerator();
    }

    public void Remove(int Item)
    {
        list.Remove(Item);
    }

    public void RemoveAt(int Index)
    {
        list.RemoveAt(Index);
    }
}

/// <summary>
/// Clear empties the wrapped list field inherited from the base class.
/// </summary>
public class SelectedItemsBase : ListViewItemsBase
{
    public SelectedItemsBase(IList List) : base(List)
    {
    }

    public override void Clear()
    {
        list.Clear();
    }
}
}
