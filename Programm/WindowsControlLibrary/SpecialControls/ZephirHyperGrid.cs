/*
 * Shows ListView rows through an owner-drawn ListBox laid over the list view, and places
 * per-column editor controls on top of the selected row. Every add, remove or clear through the
 * Items wrapper is copied into the list box before the ListView changes, and both are then indexed
 * by the same position. Selection is copied between the two in both directions, and isUpdating
 * stops each copy from echoing back. A selection change first writes the open editors back into
 * the old row (SaveControls), then copies the selection and shows editors for the new row
 * (UpdateControls). Each row paint moves the editors to follow scrolling, and the edit actions are
 * raised as events for subscribers to carry out.
 */
namespace WindowsControlLibrary.SpecialControls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using WindowsControlLibrary.BaseControls;
    using WindowsControlLibrary.BaseControls.ListViewControl;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Globalization;
    using WindowsControlLibrary.Misc;

    [DesignerCategory("Form")]
    public class ZephirHyperGrid : BaseListView, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl
    {
        /// <summary>
        /// Built once in the constructor and re-added to base.contextMenu by the selection and
        /// right-click handlers, each of which clears the menu first.
        /// </summary>
        private MenuItem menuBearbeiten;
        private MenuItem menuEinfügen;
        private MenuItem menuKopieren;
        private MenuItem menuLöschen;
        private MenuItem menuNeu;
        /// <summary>
        /// Holds the SubItems of the row last copied by OnKopieren; it is public and this class
        /// does not read it.
        /// </summary>
        public ListViewItem.ListViewSubItemCollection KopierteItem;
        /// <summary>
        /// As a field, this hides ListView.Items: only calls made through a ZephirHyperGrid
        /// reference reach the wrapper and keep the list box in step, while calls through a
        /// ListView reference go straight to the base collection.
        /// </summary>
        public ListViewItemCollectionWrapper Items;
        /// <summary>
        /// One slot per column index; a null slot means that column has no editor and is only
        /// drawn.
        /// </summary>
        private Control[] columnControls;
        /// <summary>
        /// Set by UpdateControls when it shows editors and cleared by SaveControls and
        /// RejectRowChanges; Escape is handled only while it is true.
        /// </summary>
        private bool controlsAreVisible;
        /// <summary>
        /// Becomes true on the first copy and is not reset here; until then every selection change
        /// disables the paste entry.
        /// </summary>
        private bool einfügenEnable;
        /// <summary>
        /// Guards both selection handlers so that copying the selection one way does not trigger a
        /// copy back.
        /// </summary>
        private bool isUpdating;
        /// <summary>
        /// SortBy re-adds the NeuItem placeholder after sorting only when this is true.
        /// </summary>
        private bool showNeuItem;
        private IContainer components;
        /// <summary>
        /// Only FireDirty reads this; OnContentChanged ignores it.
        /// </summary>
        public bool FireDirtyOn = true;
        public ListBox listBox;

        public event ListViewEditEventHandler ItemBearbeiten;

        public event ListViewEditEventHandler ItemEinfügen;

        public event ListViewEditEventHandler ItemHinzufügen;

        public event ListViewEditEventHandler ItemKopieren;

        public event ListViewEditEventHandler ItemLöschen;

        public event ListViewEditEventHandler ItemVerwerfen;

        /// <summary>
        /// Raised before the editors are filled from the row, so any text a subscriber sets on an
        /// editor is then overwritten by the sub-item values.
        /// </summary>
        public event UpdateItemEventHandler ShowEditControls;

        /// <summary>
        /// Raised by SaveControls after the editors have been written back and hidden, even when no
        /// value changed.
        /// </summary>
        public event UpdateItemEventHandler UpdateItem;

        public event DrawItemEventHandler DrawListViewItem;

        public event System.EventHandler ContentChanged;

        /// <summary>
        /// Raised once per editor column each time UpdateControls runs, including the refresh that
        /// every row paint triggers; the handler's Enabled result enables or disables that editor.
        /// </summary>
        public event HyperGridDrawItemHandler HyperGridDrawItem;

        public ZephirHyperGrid()
        {
            this.InitializeComponent();
            if (User.Current == null)
            {
                // Without a current user, Items, the menu items and the second DrawItem handler
                // stay unset.
                return;
            }
            this.listBox.ContextMenu = base.contextMenu;
            this.DoubleBuffered = true;
            this.listBox.ItemHeight = 20;
            // The list box starts 24 pixels down and is 4 pixels narrower than the grid; at the
            // designer size of 160 by 112 this gives 156 by 88.
            this.listBox.Location = new Point(0, 0x18);
            Size size = this.Size;
            size.Height -= 0x18;
            size.Width -= 4;
            this.listBox.Size = size;
            ListViewItemCollectionWrapper wrapper1 = new ListViewItemCollectionWrapper(this);
            // The wrapper passes the affected ListViewItem as the sender, and the list box stores
            // that object as its row.
            wrapper1.ItemAdded += new System.EventHandler(this.ItemWasAdded);
            wrapper1.ItemRemoved += new System.EventHandler(this.ItemWasRemoved);
            wrapper1.ItemsCleared += new System.EventHandler(this.ItemsWereCleared);
            this.Items = wrapper1;
            this.SetStyle(ControlStyles.UserPaint, true);
            this.menuNeu = new MenuItem(Sprachtools.Translate("Neu"), new System.EventHandler(this.OnNeu));
            this.menuLöschen = new MenuItem(Sprachtools.Translate("Löschen"), new System.EventHandler(this.OnLöschen));
            this.menuBearbeiten = new MenuItem(Sprachtools.Translate("Bearbeiten"), new System.EventHandler(this.OnBearbeiten));
            this.menuKopieren = new MenuItem(Sprachtools.Translate("Kopieren"), new System.EventHandler(this.OnKopieren));
            this.menuEinfügen = new MenuItem(Sprachtools.Translate("Einfügen"), new System.EventHandler(this.OnEinfügen));
            // This handler is added after DrawListBoxItem from InitializeComponent, so
            // DrawListViewItem subscribers paint after the built-in drawing.
            this.listBox.DrawItem += new DrawItemEventHandler(this.listBox_DrawItem);
        }

        public Control[] ColumnControls
        {
            get
            {
                if (this.columnControls == null)
                {
                    // The length is fixed at the column count seen on the first read; columns
                    // added later get no slot.
                    this.columnControls = new Control[base.Columns.Count];
                }
                return this.columnControls;
            }
        }

        public bool MultiSelect
        {
            get => 
                base.MultiSelect;
            set
            {
                base.MultiSelect = value;
                // Keeps the visible list box's selection mode in line with the ListView's, because
                // users select in the list box.
                this.listBox.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One;
            }
        }

        public override bool Protected
        {
            get => 
                base.isProtected;
            set
            {
                base.isProtected = value;
                if (base.isProtected)
                {
                    this.listBox.BackColor = ZephirColors.ProtectedBackColor;
                    this.listBox.ForeColor = ZephirColors.ProtectedFontColor;
                    // Unprotecting does not restore these entries; the next selection change or
                    // right-click rebuilds the menu.
                    base.contextMenu.MenuItems.Clear();
                }
                else
                {
                    this.listBox.BackColor = ZephirColors.DefaultBackColor;
                    this.listBox.ForeColor = ZephirColors.DefaultFontColor;
                }
            }
        }

        public bool ShowNeuItem
        {
            get => 
                this.showNeuItem;
            set
            {
                if (value)
                {
                    // A ListViewItem's Index is -1 while it belongs to no list, so the placeholder
                    // is added only when it is missing.
                    if ((base.NeuItem == null) || (base.NeuItem.Index == -1))
                    {
                        this.AddNeuItem();
                    }
                }
                else if ((base.NeuItem != null) && (base.NeuItem.Index != -1))
                {
                    this.Items.Remove(base.NeuItem);
                }
                this.showNeuItem = value;
            }
        }

        private void AddNeuItem()
        {
            this.Items.Add(base.NeuItem);
        }

        public override void Empty()
        {
            // Clear runs through the wrapper, which saves the open editors and empties the list
            // box before the ListView is cleared.
            this.Items.Clear();
        }

        private void OnContentChanged()
        {
            if (this.ContentChanged != null)
            {
                this.ContentChanged(this, new System.EventArgs());
            }
        }

        private void OnShowEditControls(ListViewItem lvi)
        {
            if (this.ShowEditControls != null)
            {
                this.ShowEditControls(lvi);
            }
        }

        private void OnUpdateItem(ListViewItem lvi)
        {
            if (this.UpdateItem != null)
            {
                this.UpdateItem(lvi);
            }
        }

        private void RejectRowChanges()
        {
            // Does nothing when no row is selected or the placeholder row is selected, because
            // editors are never shown for the placeholder.
            if ((this.SelectedItems != null) && ((this.SelectedItems.Count != 0) && (this.SelectedItems[0] != base.NeuItem)))
            {
                if (this.ItemVerwerfen != null)
                {
                    // The edited values stay in the editors and are not written back; the editors
                    // are only hidden.
                    this.ItemVerwerfen(this, new ListViewEditEventArgs(this.SelectedItems[0], false));
                }
                for (int index = 0; index < base.Columns.Count; index++)
                {
                    if ((this.ColumnControls[index] != null) && this.ColumnControls[index].Visible)
                    {
                        this.ColumnControls[index].Visible = false;
                    }
                }
                this.controlsAreVisible = false;
            }
        }

        private void SaveControls()
        {
            // Only the first selected row is written, so it must still be the row that was being
            // edited; callers save before they change the selection.
            if (this.SelectedItems.Count != 0)
            {
                ListViewItem lvi = this.SelectedItems[0];
                if (lvi != base.NeuItem)
                {
                    for (int i = 0; i < base.Columns.Count; i++)
                    {
                        if ((this.ColumnControls[i] != null) && this.ColumnControls[i].Visible)
                        {
                            if (this.ColumnControls[i] is CheckBox)
                            {
                                // Check boxes compare their state and do not compare text: with
                                // the sub-item "" or "False" and the box checked, the sub-item
                                // becomes "True" and ContentChanged fires, while "False" and
                                // unchecked changes nothing.
                                if ((((lvi.SubItems[i].Text == bool.TrueString) && !((CheckBox) this.ColumnControls[i]).Checked) || ((((lvi.SubItems[i].Text == "") || (lvi.SubItems[i].Text == bool.FalseString)) && ((CheckBox) this.ColumnControls[i]).Checked))))
                                {
                                    lvi.SubItems[i].Text = ((CheckBox) this.ColumnControls[i]).Checked ? bool.TrueString : bool.FalseString;
                                    // ContentChanged fires once for each column that changed.
                                    this.OnContentChanged();
                                }
                            }
                            else if (lvi.SubItems[i].Text != this.ColumnControls[i].Text)
                            {
                                lvi.SubItems[i].Text = this.ColumnControls[i].Text;
                                this.OnContentChanged();
                            }
                            // Every visible editor is hidden, changed or not.
                            this.ColumnControls[i].Visible = false;
                        }
                    }
                    this.controlsAreVisible = false;
                    this.OnUpdateItem(lvi);
                }
            }
        }

        public void SetColumnControl(ColumnHeader Col, Control Cntrl)
        {
            // Col.Index must be below the array length that was fixed on the first read of
            // ColumnControls.
            this.ColumnControls[Col.Index] = Cntrl;
            if (Cntrl != null)
            {
                // Editors are children of the list box, so the positions set in UpdateControls are
                // list-box coordinates.
                this.listBox.Controls.Add(Cntrl);
                Cntrl.Visible = false;
            }
        }

        private void SetListViewToListBoxSelected()
        {
            this.isUpdating = true;
            try
            {
                for (int i = 0; i < this.listBox.Items.Count; i++)
                {
                    // Assumes that list box row i and Items[i] are the same row.
                    this.listBox.SetSelected(i, this.Items[i].Selected);
                }
            }
            finally
            {
                this.isUpdating = false;
            }
        }

        private void SetSelected()
        {
            // Any exception, such as an index beyond Items, ends the copy and leaves the remaining
            // rows as they were.
            try
            {
                for (int i = 0; i < this.listBox.Items.Count; i++)
                {
                    bool selected = this.listBox.GetSelected(i);
                    this.Items[i].Selected = selected;
                }
            }
            catch
            {
            }
        }

        public override void SortBy(int Column, sbyte Direction, bool Neuladen)
        {
            if (base.NeuItem != null)
            {
                // The placeholder is taken out so it is not sorted among the data rows, and it is
                // re-added at the end only if ShowNeuItem is set.
                this.Items.Remove(base.NeuItem);
            }
            base.SortBy(Column, Direction, Neuladen);
            if ((base.NeuItem != null) && this.showNeuItem)
            {
                this.Items.Add(base.NeuItem);
            }
        }

        public void UpdateControls(bool Refreshonly)
        {
            if (this.SelectedItems.Count != 0)
            {
                ListViewItem lvi = this.SelectedItems[0];
                if (lvi != base.NeuItem)
                {
                    // With Refreshonly set, the editors are only moved and resized; their
                    // visibility and values are left as they are.
                    if (!Refreshonly)
                    {
                        this.OnShowEditControls(lvi);
                    }
                    int x = -GetScrollPos(base.Handle, ScrollBar.Horz);
                    // Both offsets are negative scroll positions, so editors move left and up as
                    // the views scroll.
                    int rowOffset = -GetScrollPos(this.listBox.Handle, ScrollBar.Vert);
                    for (int i = 0; i < base.Columns.Count; i++)
                    {
                        // When the grid is protected, no editor is shown or moved.
                        if (((i < this.ColumnControls.Length) && (this.ColumnControls[i] != null)) && !base.isProtected)
                        {
                            if (!Refreshonly)
                            {
                                this.controlsAreVisible = true;
                                this.ColumnControls[i].Visible = true;
                                this.ColumnControls[i].Height = this.listBox.ItemHeight;
                                if (this.ColumnControls[i] is CheckBox)
                                {
                                    ((CheckBox) this.ColumnControls[i]).Checked = lvi.SubItems[i].Text == bool.TrueString;
                                }
                                else
                                {
                                    this.ColumnControls[i].Text = lvi.SubItems[i].Text;
                                }
                            }
                            // Example: with ItemHeight 20, the row at Index 5 and the list box
                            // scrolled by 3, the editor top is 20 * (5 - 3) = 40.
                            this.ColumnControls[i].Location = new Point(x, this.listBox.ItemHeight * (lvi.Index + rowOffset));
                            this.ColumnControls[i].Width = base.Columns[i].Width;
                            if (i == 2)
                            {
                                this.ColumnControls[i].RightToLeft = RightToLeft.Yes;
                            }
                            if (this.HyperGridDrawItem != null)
                            {
                                HyperGridDrawItemArgs e = new HyperGridDrawItemArgs {
                                    Tag = lvi.Tag,
                                    Enabled = true
                                };
                                this.HyperGridDrawItem(this, e);
                                this.ColumnControls[i].Enabled = e.Enabled;
                            }
                        }
                        // The column's width is added whether or not it has an editor, so each
                        // editor starts at the sum of the widths to its left.
                        x += base.Columns[i].Width;
                    }
                }
            }
        }

        public bool ValidateAndAcceptChanges()
        {
            // Always returns true, because no editor value is rejected here.
            this.SaveControls();
            return true;
        }

        private void DrawListBoxItem(object sender, DrawItemEventArgs e)
        {
            Brush foreBrush;
            if ((e.State & DrawItemState.Selected) != DrawItemState.None)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                foreBrush = SystemBrushes.HighlightText;
            }
            else
            {
                e.DrawBackground();
                // Unselected text uses the grid's ForeColor, not the list box colours that
                // Protected sets.
                foreBrush = new SolidBrush(this.ForeColor);
            }
            if ((e.Index != -1) && (e.Index < this.Items.Count))
            {
                ListViewItem item = this.Items[e.Index];
                int pass = 0;
                // Pass 0 draws every column, as a check box or as trimmed text. Pass 1 stops at
                // the first column that is not a CheckBox column, so it repaints only a leading
                // check box: columns [CheckBox, text] repaint column 0, and [text, CheckBox]
                // repaint nothing.
                while (pass < 2)
                {
                    int x = -GetScrollPos(base.Handle, ScrollBar.Horz);
                    for (int i = 0; (i < base.Columns.Count) && (i < item.SubItems.Count); x += base.Columns[i].Width)
                    {
                        // Reads through ColumnControls, so the array is created on first use.
                        if ((this.ColumnControls[i] != null) && (this.ColumnControls[i] is CheckBox))
                        {
                            if (base.Columns[i].Width > 0)
                            {
                                ControlPaint.DrawCheckBox(e.Graphics, x - 1, e.Bounds.Y + 2, base.Columns[i].Width, 13, (item.SubItems[i].Text == bool.TrueString) ? ButtonState.Checked : ButtonState.Normal);
                                if (pass == 1)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (pass == 1)
                            {
                                break;
                            }
                            if (base.Columns[i].Width > 0)
                            {
                                RectangleF layoutRectangle = new RectangleF(x, e.Bounds.Y + 4, base.Columns[i].Width, this.listBox.ItemHeight);
                                new Rectangle(x, e.Bounds.Y, base.Columns[i].Width, this.listBox.ItemHeight - 1);
                                StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.FitBlackBox) {
                                    Trimming = StringTrimming.EllipsisCharacter,
                                    LineAlignment = StringAlignment.Near
                                };
                                e.Graphics.DrawString(item.SubItems[i].Text, this.Font, foreBrush, layoutRectangle, format);
                            }
                        }
                        i++;
                    }
                    pass++;
                }
                if ((e.State & DrawItemState.Focus) != DrawItemState.None)
                {
                    ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds);
                }
            }
            // Runs for every painted row, so editors follow scrolling and resizing without a
            // separate scroll handler.
            this.UpdateControls(true);
        }

        /// <summary>
        /// Passes the caller's sender and arguments through, unlike OnContentChanged, which sends
        /// this grid.
        /// </summary>
        private void FireDirty(object sender, System.EventArgs e)
        {
            if (this.FireDirtyOn && (this.ContentChanged != null))
            {
                this.ContentChanged(sender, e);
            }
        }

        private void ItemWasAdded(object sender, System.EventArgs e)
        {
            // Editors are saved before the row set changes, because they are placed by the
            // selected row's index.
            this.SaveControls();
            this.listBox.Items.Add(sender);
        }

        private void ItemWasRemoved(object sender, System.EventArgs e)
        {
            this.SaveControls();
            this.listBox.Items.Remove(sender);
        }

        private void ItemsWereCleared(object sender, System.EventArgs e)
        {
            this.SaveControls();
            this.listBox.Items.Clear();
        }

        private void listBox_DoubleClick(object sender, System.EventArgs e)
        {
            // Double-click is handled by OnItemActivate, which opens the placeholder as new and
            // any other row for editing.
            this.OnItemActivate(new System.EventArgs());
        }

        private void listBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (this.DrawListViewItem != null)
            {
                this.DrawListViewItem(sender, e);
            }
        }

        private void listBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!this.isUpdating)
            {
                // The order matters: SaveControls needs the old row still selected, SetSelected
                // then copies the new selection into the ListView (its echo is ignored through
                // isUpdating), and UpdateControls shows the editors for the new row.
                this.isUpdating = true;
                this.SaveControls();
                this.SetSelected();
                this.UpdateControls(false);
                this.isUpdating = false;
                // On each selection change the menu holds only copy and paste; right-click adds
                // the other entries.
                base.contextMenu.MenuItems.Clear();
                if (!this.Protected)
                {
                    if (!this.einfügenEnable)
                    {
                        this.menuEinfügen.Enabled = false;
                    }
                    base.contextMenu.MenuItems.Add(this.menuKopieren);
                    base.contextMenu.MenuItems.Add(this.menuEinfügen);
                }
            }
        }

        private void OnBearbeiten(object sender, System.EventArgs e)
        {
            if (this.ItemBearbeiten != null)
            {
                // Only the first selected row is passed, even when several rows are selected.
                if (this.SelectedItems.Count == 0)
                {
                    return;
                }
                ListViewEditEventArgs e2 = new ListViewEditEventArgs(this.SelectedItems[0], false);
                this.ItemBearbeiten(this, e2);
            }
        }

        private void OnEinfügen(object sender, System.EventArgs e)
        {
            if (this.ItemEinfügen != null)
            {
                if (this.SelectedItems.Count == 0)
                {
                    return;
                }
                ListViewEditEventArgs e2 = new ListViewEditEventArgs(this.SelectedItems[0], false);
                this.ItemEinfügen(this, e2);
            }
        }

        protected override void OnItemActivate(System.EventArgs e)
        {
            if (!this.Protected && (this.SelectedItems.Count != 0))
            {
                // Activating the placeholder row starts a new item, and any other row opens for
                // editing; when the grid is protected, only the base handler runs.
                if (this.SelectedItems[0] == base.NeuItem)
                {
                    this.OnNeu(this, new System.EventArgs());
                }
                else
                {
                    this.OnBearbeiten(this, new System.EventArgs());
                }
            }
            base.OnItemActivate(e);
        }

        private void OnKopieren(object sender, System.EventArgs e)
        {
            if (this.SelectedItems.Count != 0)
            {
                ListViewEditEventArgs e2 = new ListViewEditEventArgs(this.SelectedItems[0], false);
                if (this.ItemKopieren != null)
                {
                    this.ItemKopieren(this, e2);
                }
                // Paste is enabled even when no ItemKopieren handler exists, because the row is
                // stored here regardless.
                this.KopierteItem = e2.Lvi.SubItems;
                this.menuEinfügen.Enabled = true;
                this.einfügenEnable = true;
            }
        }

        private void OnLöschen(object sender, System.EventArgs e)
        {
            // The placeholder row cannot be deleted.
            if (((this.ItemLöschen != null) && (this.SelectedItems.Count != 0)) && (this.SelectedItems[0] != base.NeuItem))
            {
                ListViewEditEventArgs e2 = new ListViewEditEventArgs(this.SelectedItems[0], false);
                this.ItemLöschen(this, e2);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // The list view's vertical scroll bar is hidden on every layout, because the list box
            // scrolls the rows.
            ShowScrollBar(base.Handle, ScrollBar.Vert, 0);
            base.OnLayout(levent);
        }

        protected override void OnLeave(System.EventArgs e)
        {
            base.OnLeave(e);
            // Leaving the grid, losing focus or hiding it (below) all write pending edits back.
            this.SaveControls();
        }

        private void listBox_MouseUp(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Right) && !this.Protected)
            {
                base.contextMenu.MenuItems.Clear();
                // IndexFromPoint returns -1 over empty space; empty space and the placeholder row
                // offer only the new-item entry.
                int index = this.listBox.IndexFromPoint(e.X, e.Y);
                if ((index == -1) || ((base.NeuItem != null) && (index == base.NeuItem.Index)))
                {
                    if (this.ItemHinzufügen != null)
                    {
                        base.contextMenu.MenuItems.Add(this.menuNeu);
                    }
                }
                else
                {
                    // Selecting the row can raise listBox_SelectedIndexChanged, which clears the
                    // menu and adds copy and paste before the entries below are appended.
                    this.listBox.SetSelected(index, true);
                    if (this.ItemHinzufügen != null)
                    {
                        base.contextMenu.MenuItems.Add(this.menuNeu);
                    }
                    if (this.ItemLöschen != null)
                    {
                        base.contextMenu.MenuItems.Add(this.menuLöschen);
                    }
                    if (this.ItemBearbeiten != null)
                    {
                        base.contextMenu.MenuItems.Add(this.menuBearbeiten);
                    }
                }
                base.contextMenu.Show(this, new Point(e.X, e.Y));
            }
            base.OnMouseUp(e);
        }

        private void OnNeu(object sender, System.EventArgs e)
        {
            if (this.ItemHinzufügen != null)
            {
                // A new item has no row yet, so the arguments carry no item.
                ListViewEditEventArgs e2 = new ListViewEditEventArgs();
                this.ItemHinzufügen(this, e2);
            }
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!this.Visible)
            {
                this.SaveControls();
            }
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            this.SaveControls();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (!this.Protected)
            {
                // Delete is consumed only for a selected row with a Tag, so the placeholder and
                // rows without a Tag fall through to the base handling.
                if ((keyData == Keys.Delete) && ((this.SelectedItems.Count != 0) && (this.SelectedItems[0].Tag != null)))
                {
                    this.OnLöschen(this, new System.EventArgs());
                    return true;
                }
                if (keyData == Keys.Insert)
                {
                    this.OnNeu(this, new System.EventArgs());
                    return true;
                }
                // Escape discards edits only while editors are shown; otherwise the key goes to
                // the base.
                if ((keyData == Keys.Escape) && this.controlsAreVisible)
                {
                    this.RejectRowChanges();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void WndProc(ref Message m)
        {
            // For message 0x4e the list box is repainted before default handling, and any
            // exception from the repaint is ignored.
            if (m.Msg == 0x4e)
            {
                try
                {
                    if (this.listBox != null)
                    {
                        this.listBox.Refresh();
                    }
                }
                catch (System.Exception)
                {
                }
            }
            base.WndProc(ref m);
        }

        private void ZephirHyperGrid_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!this.isUpdating)
            {
                // Selection changed through the ListView, for example by code, is copied into the
                // list box.
                this.SetListViewToListBoxSelected();
            }
        }

        /// <summary>
        /// The ScrollBar values 0 and 1 are passed straight through as the Win32 bar identifiers,
        /// so their order must stay Horz, Vert.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetScrollPos(System.IntPtr hWnd, ScrollBar bar);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int ShowScrollBar(System.IntPtr hWnd, ScrollBar bar, int show);
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The list box is anchored on all sides so it resizes with the grid, and it is drawn as
        /// fixed-height owner-drawn rows by DrawListBoxItem.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox = new ListBox();
            base.SuspendLayout();
            this.listBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
            this.listBox.BorderStyle = BorderStyle.None;
            this.listBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.listBox.HorizontalScrollbar = true;
            this.listBox.IntegralHeight = false;
            this.listBox.ItemHeight = 20;
            this.listBox.Location = new Point(0x11, 0x11);
            this.listBox.Name = "listBox";
            this.listBox.Size = new Size(120, 0x60);
            this.listBox.TabIndex = 1;
            this.listBox.DrawItem += new DrawItemEventHandler(this.DrawListBoxItem);
            this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
            this.listBox.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            base.AllowColumnReorder = false;
            base.Controls.Add(this.listBox);
            this.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.Size = new Size(160, 0x70);
            this.SelectedIndexChanged += new System.EventHandler(this.ZephirHyperGrid_SelectedIndexChanged);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Tag carries the row's Tag to the handler, and Enabled, which starts true, returns
        /// whether that column's editor is enabled.
        /// </summary>
        public class HyperGridDrawItemArgs : System.EventArgs
        {
            public bool Enabled;
            public object Tag;
        }

        public delegate void HyperGridDrawItemHandler(object sender, ZephirHyperGrid.HyperGridDrawItemArgs e);

        private enum ScrollBar
        {
            Horz,
            Vert
        }
    }

    /// <summary>
    /// Raises an event before each Add, Remove, RemoveAt and Clear reaches the ListView, so
    /// listeners see the item before the list changes.
    /// </summary>
    public class ListViewItemCollectionWrapper : ListView.ListViewItemCollection
    {
        private ListView parent;

        public event System.EventHandler ItemAdded;

        public event System.EventHandler ItemRemoved;

        public event System.EventHandler ItemsCleared;

        public ListViewItemCollectionWrapper(ListView LV) : base(LV)
        {
            // Without a current user parent stays null, and Add and RemoveAt then cannot read the
            // columns or items.
            if (User.Current != null)
            {
                this.parent = LV;
            }
        }

        public override ListViewItem Add(ListViewItem Item)
        {
            // Pads rows to the column count, so drawing and editors can index every column: with 3
            // columns and only the item text (one sub-item), two empty sub-items are added.
            while (Item.SubItems.Count < this.parent.Columns.Count)
            {
                Item.SubItems.Add(new ListViewItem.ListViewSubItem());
            }
            this.ItemAdded(Item, null);
            base.Add(Item);
            return Item;
        }

        public override void Clear()
        {
            this.ItemsCleared(this, null);
            base.Clear();
        }

        public override void Remove(ListViewItem Item)
        {
            this.ItemRemoved(Item, null);
            base.Remove(Item);
        }

        public override void RemoveAt(int Index)
        {
            // The item is read through the ListView's own collection before removal, so listeners
            // get the item rather than the index.
            this.ItemRemoved(this.parent.Items[Index], null);
            base.RemoveAt(Index);
        }
    }
}
