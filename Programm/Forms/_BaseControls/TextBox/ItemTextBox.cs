using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;


namespace Forms._BaseControls.TextBox
{
    public partial class ItemTextBox : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Win32 caret query; textbox_KeyPress reads the caret position in textbox client pixels to
        /// tell whether Backspace was pressed right behind the last tag.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetCaretPos(out System.Drawing.Point lpPoint);
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetCaretPos(int X, int Y);
        /// <summary>
        /// Raw message sending, used by MoveCaretBehindLatestControl to give the inner text box a
        /// left margin so typing starts after the tags.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Reports focus on the text box or any tag; the deferred lost-focus checks use it so that
        /// moving between tags inside this control does not count as leaving it.
        /// </summary>
        public bool ContainsInputFocus { get { return ContainsFocus; } }


        /// <summary>
        /// Gibt die Liste mit den Items zurück
        /// </summary>
        private ObservableCollection<string> items;
        /// <summary>
        /// On-screen tags, in the order of items. This list is rebuilt from scratch by
        /// UpdateItemLabels and may instead hold a single count label.
        /// </summary>
        private readonly List<Control> itemControls;
        /// <summary>
        /// Pixel offset of the first tag from the text box corner; later tags are placed relative
        /// to the last one.
        /// </summary>
        private const int ersterItemInsetX = 3;
        private const int ersterItemInsetY = 2;
        private const int itemAbstand = 5;
        /// <summary>
        /// Selection saved on Leave and restored on GotFocus, clamped to the text length at that
        /// point.
        /// </summary>
        private int lastSelectionStart;
        private int lastSelectionLength;
        /// <summary>
        /// Enter and AddRemainingText stop adding once this many items exist. AddItem,
        /// AddItemsBatch and the Emails setter do not check this limit.
        /// </summary>
        private int maxItems = 10000;
        public ItemTextBox()
        {
            InitializeComponent();
            // Without a current user (for example in the designer) the control stays
            // uninitialised. items and itemControls then remain null, and any member that touches
            // items will throw.
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;
            items = new System.Collections.ObjectModel.ObservableCollection<string>();
            itemControls = new List<Control>();
            items.CollectionChanged += Items_CollectionChanged;
            textbox.GotFocus += textbox_GotFocus;
            textbox.LostFocus += textbox_LostFocus;
            textbox.Leave += textbox_Leave;
            textbox.TextChanged += textbox_TextChanged;
            textbox.KeyDown += textbox_KeyDown;
        }

        /// <summary>
        /// Rightmost tag or count label, or null when none is shown; it is the anchor for placing
        /// the next tag and for the caret margin.
        /// </summary>
        private Control LatestItem
        {
            get { return itemControls?.LastOrDefault(); }
        }

        #region Textbox-Events

        /// <summary>
        /// Event, dass ausgelöst wird, wenn ein Taste im ItemTextbox gesendet wird.
        /// </summary>

        public Action<Control, KeyEventArgs> KeyDownAction { get; set; }
        public Action<Control> TextChangedAction { get; set; }
        public Action<Control> LostFocusAction { get; set; }

        public Action<Control> TabAction { get; set; }
        public Action<Control> InnerItemDoubleClickAction { get; set; }
        #endregion Textbox-Events

        #region Public-Methods

        /// <summary>
        /// Live view of the backing collection, not a copy.
        /// </summary>
        public IEnumerable<string> Items { get { return items; } }

        [System.ComponentModel.DefaultValue(false)]
        public bool Multiline
        {
            get { return textbox.Multiline; }
            set { textbox.Multiline = value; }
        }

        /// <summary>
        /// Gibt die maximale Anzahl von Items innerhalb des UserControls zurück
        /// </summary>
        [System.ComponentModel.DefaultValue(10000)]
        public int MaxItems { get { return maxItems; } set { maxItems = value; } }

        [Browsable(true), Category("Daten")]
        [System.ComponentModel.Description("Setzt oder liest die Emails als Semikolon-getrennte Zeichenkette.")]
        public string Emails
        {
            // Joined with "; ", so a set value round-trips: the setter splits on ';' and trims
            // each part.
            get { return string.Join("; ", items); }
            // Clears first, so an empty or null value leaves no items. Each part is then validated
            // and deduplicated by AddItem, which rebuilds the tags once per accepted address.
            set { ClearItems(); if (!String.IsNullOrEmpty(value)) { AddItems(value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim())); } }
        }

        public string TextBoxText { get { return textbox.Text; } set { textbox.Text = value; } }

        /// <summary>
        /// Prüft, ob der eingegebene Text in textbox gültig ist.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool GültigeEmailAdresse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;

            try
            {
                var addr = new MailAddress(text);
                return EmailRegex.IsMatch(addr.Address);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Prüft auf restText, und ob der Mailformat gültig ist
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool HatUngültigenRestText(out string text)
        {
            // Empty text is not "invalid rest text"; the method returns true only when something
            // was typed that is not a valid address.
            text = textbox.Text.Trim();
            if (string.IsNullOrWhiteSpace(text))
                return false;

            return !GültigeEmailAdresse(text);
        }
        static readonly Regex EmailRegex = new Regex(@"^[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}$", RegexOptions.Compiled);

        /// <summary>
        /// Fügt ein Item der Liste hinzu
        /// </summary>
        /// <param name="Item"></param>
        public void AddItem(string Item)
        {
            // Null, whitespace-only and invalid input are silently ignored.
            string item = Item?.Trim() ?? string.Empty;
            if (string.IsNullOrEmpty(item) || !GültigeEmailAdresse(item))
                return;

            if (items.Any(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase)))
                return;

            items.Add(item);
        }
        /// <summary>
        /// Fügt ein Item der Liste mit Kontrollen hinzu
        /// </summary>
        /// <param name="Item"></param>
        private void AddItemLabelToControls(Control Item)
        {
            //Setzt die Position für das die initialen Item, als Referenzpunkt für die weiteren Items
            if (LatestItem == null)
                Item.Location = new System.Drawing.Point(textbox.Location.X + ersterItemInsetX, textbox.Location.Y + ersterItemInsetY);
            else
                Item.Location = new System.Drawing.Point(LatestItem.Location.X + LatestItem.Width + itemAbstand, LatestItem.Location.Y);

            // Tags are added on top of the docked text box; BringToFront keeps them visible over
            // it.
            Controls.Add(Item);
            itemControls.Add(Item);
            Item.BringToFront();
        }
        /// <summary>
        /// Fügt eine Listen von Items der Liste hinzu
        /// </summary>
        /// <param name="Items"></param>

        public void AddItems(IEnumerable<string> Items)
        {
            foreach (string item in Items)
            {
                AddItem(item);
            }
        }
        /// <summary>
        /// Adds many addresses with a single tag rebuild. The handler is detached during the loop
        /// so that each Add does not trigger a full UpdateItemLabels, with its measuring and
        /// control creation.
        /// </summary>
        public void AddItemsBatch(IEnumerable<string> Items)
        {
            if (Items == null) return;

            // Event deaktivieren
            items.CollectionChanged -= Items_CollectionChanged;

            foreach (var item in Items)
            {
                string trimmedItem = item?.Trim() ?? string.Empty;
                if (string.IsNullOrWhiteSpace(trimmedItem) || !GültigeEmailAdresse(trimmedItem))
                    continue;

                if (!items.Any(i => string.Equals(i, trimmedItem, StringComparison.OrdinalIgnoreCase)))
                    items.Add(trimmedItem.Trim());
            }
            // Event wieder aktivieren
            items.CollectionChanged += Items_CollectionChanged;

            // UI aktualisieren
            UpdateItemLabels();
        }

        /// <summary>
        /// Commits typed text as an item only if it is a valid address; invalid text stays in the
        /// box.
        /// </summary>
        public void AddRemainingText()
        {
            var text = textbox.Text.Trim();

            if (items.Count >= maxItems || String.IsNullOrEmpty(text))
                return;

            if (GültigeEmailAdresse(text))
            {
                AddItem(text);
                return;
            }               
        }
        /// <summary>
        /// Leert die Liste der ItemLabels und damit die Liste von visuellen Elementen
        /// </summary>
        private void ClearItemControls()
        {
            // Tags are disposed as well as removed, because every rebuild creates new ones.
            foreach (Control item in itemControls)
            {
                Controls.Remove(item);
                item.Dispose();
            }
            itemControls.Clear();
        }
        /// <summary>
        /// Leert die Liste der zur Verfügung stehenden ITems
        /// </summary>
        public void ClearItems()
        {
            items.Clear();
        }
        /// <summary>
        /// Setzt die Textbox auf empty
        /// </summary>
        public void ClearTextBox()
        {
            textbox.Clear();
        }
        /// <summary>
        /// Kopiert das Item in die Zwischenablage
        /// </summary>
        /// <param name="Item"></param>
        public void CopyItem(string Item)
        {
            Clipboard.SetText(Item);
        }
        /// <summary>
        /// Löscht das Item aus der Itemsliste,
        /// und fügt den Text im Textfeld in die Liste hinzu
        /// </summary>
        /// <param name="item"></param>
        private void EditInnerItemTextBox(InnerItemTextBox item)
        {
            // The tag is removed and its text is appended to the typing area, then the caret is
            // put at the end.
            EditItem(item.Text);
            textbox.Focus();
            textbox.SelectionStart = textbox.TextLength;
        }
        private InnerItemTextBox CreateItemControl(string Item, System.Drawing.Graphics Graphics)
        {
            var newItem = new InnerItemTextBox();
            newItem.Text = Item;
            newItem.ReadOnly = true;

            var ctx = new ContextMenu();
            var ctxItem1 = new MenuItem(WindowsControlLibrary.Globalization.Sprachtools.Translate("Kopieren"));
            // Focus is moved back to the text box before acting, so focus does not stay on a tag
            // that the rebuild is about to dispose.
            ctxItem1.Click += (s, e) => { Focus(); textbox.Focus(); CopyItem(Item); };
            ctx.MenuItems.Add(ctxItem1);
            var ctxItem2 = new MenuItem(WindowsControlLibrary.Globalization.Sprachtools.Translate("Löschen"));
            ctxItem2.Click += (s, e) => { Focus(); textbox.Focus(); DeleteItem(Item); };
            ctx.MenuItems.Add(ctxItem2);
            var ctxItem3 = new MenuItem(WindowsControlLibrary.Globalization.Sprachtools.Translate("Bearbeiten"));
            ctxItem3.Click += (s, e) => { Focus(); textbox.Focus(); EditItem(Item); };
            ctx.MenuItems.Add(ctxItem3);

            newItem.ContextMenu = ctx;

            //Bestimmt die Größe des Item
            System.Drawing.SizeF charSize = Graphics.MeasureString(Item + "@", textbox.Font, 700, System.Drawing.StringFormat.GenericDefault);
            newItem.Width = charSize.ToSize().Width;
            newItem.Height = 19;
            newItem.BorderStyle = BorderStyle.FixedSingle;
            newItem.BackColor = System.Drawing.Color.AliceBlue;
            newItem.TextAlign = HorizontalAlignment.Center;

            newItem.MouseDown += (s, e) =>
            {
                if (MouseButtons.Right != e.Button)
                    return;

                ctx.Show(newItem, new System.Drawing.Point(20, 20));
            };
            newItem.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Delete)
                {
                    // The text is taken from the control at key time; that equals the captured
                    // Item because tags are read-only.
                    DeleteItem(newItem.Text);
                }
            };
            newItem.F4Action = new Action<InnerItemTextBox>((InnerItemTextBox item) =>
            {
                EditInnerItemTextBox(item);
            });
            newItem.MouseDoubleClick += InnerItemTextBox_MouseDoubleClick;
            return newItem;
        }

        private void InnerItemTextBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;

            if (!(sender is InnerItemTextBox item))
                return;
            EditInnerItemTextBox(item);

            InnerItemDoubleClickAction?.Invoke(item);
        }
        /// <summary>
        /// Erzeugt eine Label die anzeigt, wieviele Items innerhalb der UserControlleausgeblendet sind
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        private Forms._BaseControls.Label.HighlightLabel CreateItemZählLabel(string Item)
        {
            // This graphics object is not used for sizing the count label.
            var graphics = CreateGraphics();
            var newItem = new Forms._BaseControls.Label.HighlightLabel();
            newItem.Text = Item;
            newItem.Height = 19;
            newItem.BorderStyle = BorderStyle.FixedSingle;
            newItem.BackColor = System.Drawing.Color.AliceBlue;
            newItem.MouseClick += (s, e) =>
            {
                if (MouseButtons.Left != e.Button)
                    return;

                ZeigeVersteckteElemente();
            };
            return newItem;
        }
        /// <summary>
        /// Löscht ein Item aus der Liste
        /// </summary>
        /// <param name="Item"></param>
        public void DeleteItem(string Item)
        {
            // Removal is by exact string; Remove compares case-sensitively, unlike the duplicate
            // check in AddItem.
            items.Remove(Item);
        }
        /// <summary>
        /// Entfernt das Item aus der List, und fügt das Item der Textbox hinzu
        /// Das Item wird demnach in die Bearbeitung geführt und kann dort oder beliebig oft umgeändert werden.
        /// </summary>
        /// <param name="Item"></param>
        public void EditItem(string Item)
        {
            DeleteItem(Item);

            SetText(Item);
        }
        /// <summary>
        /// Prüft, ob die ItemTextBox leer ist.
        /// </summary>
        /// <returns></returns>
        public bool HasItems()
        {
            return items.Count > 0;
        }
        /// <summary>
        /// Ersetzt das letzte enthaltende Item durch den entsprechenden SubString
        /// </summary>
        public void LetzteItemErsetzen()
        {
            // Turns the last tag back into editable text: it is removed, then its text is appended
            // to the text box with the caret at the end.
            if (items.Count > 0)
            {
                string item = Items.LastOrDefault();
                LetzteItemLöschen();

                UpdateItemLabels();
                textbox.Focus();

                textbox.Text += item;
                textbox.SelectionStart = textbox.TextLength;
                return;
            }
        }
        /// <summary>
        /// Löscht das letzte Item im Letzten
        /// </summary>
        public void LetzteItemLöschen()
        {
            if (Items.Count() > 0)
                items.RemoveAt(items.Count - 1);
        }
        /// <summary>
        /// Moves the caret behind the latest label.
        /// </summary>
        public void MoveCaretBehindLatestControl()
        {
            // Only move the caret while the control is visible
            if (!Visible) return;

            int x = 0;

            if (LatestItem != null)
            {
                // Caret margin in textbox coordinates. For example, a tag with Right=120, textbox
                // Left=0 and itemAbstand 5 gives x=125, limited to textbox.Width-20.
                x = LatestItem.Right - textbox.Left + itemAbstand;
                x = Math.Max(0, x); // Ensure non-negative value
                x = Math.Min(x, textbox.Width - 20); // Limit the maximum value to prevent off-screen caret
            }

            // 211 is EM_SETMARGINS, with wParam 1 setting the left margin and the low word of
            // lParam holding the margin in pixels; the mask keeps x within that word.
            SendMessage(textbox.Handle, 211, (IntPtr)1, (IntPtr)(x & 0xFFFF));
            textbox.SelectionStart = textbox.TextLength;
        }
        /// <summary>
        /// Setzt die Höhe stets auf 23 Pixel, andere Übergaben werden ignoriert.
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="Specified"></param>
        protected override void SetBoundsCore(int X, int Y, int Width, int Height, BoundsSpecified Specified)
        {
            // The height is always forced to 23 pixels, matching the single-line layout of
            // 19-pixel tags at inset 2.
            base.SetBoundsCore(X, Y, Width, 23, Specified);
        }
        /// <summary>
        /// Setzt einen einzelnen Item nach Löschung aller vorhandenen Items.
        /// </summary>
        /// <param name="Item"></param>
        public void SetItem(string Item)
        {
            ClearItems();
            AddItem(Item);
        }
        /// <summary>
        /// Setzt eine Liste von Items nach Löschung aller vorhandenen Items.
        /// </summary>
        /// <param name="Items"></param>
        public void SetItems(IEnumerable<string> Items)
        {
            ClearItems();
            AddItems(Items);
        }
        /// <summary>
        /// Bypasses validation, trimming and deduplication, and does no tag rebuild for the added
        /// entries. Only ClearItems, which runs while the handler is still attached, refreshes the
        /// display.
        /// </summary>
        public void SetItemsWithoutEvent(IEnumerable<string> Items)
        {

            ClearItems();
            items.CollectionChanged -= Items_CollectionChanged;
            foreach (string item in Items.Where(i => !String.IsNullOrEmpty(i)))
            {
                items.Add(item);
            }
            items.CollectionChanged += Items_CollectionChanged;
        }
        /// <summary>
        /// Setzt undankelt den Text in dem Textfeld.
        /// Bevorzuge hier SetItem;
        /// </summary>
        /// <param name="Text"></param>
        public void SetText(string Text)
        {
            // The margin is set first so that the appended text starts after the last tag.
            MoveCaretBehindLatestControl();
            textbox.Text += Text;
        }
        /// <summary>
        /// Aktualisiert die Labels, die die Items in der Liste darstellen.
        /// </summary>
        private void UpdateItemLabels()
        {
            ClearItemControls();

            var graphics = textbox.CreateGraphics();

            foreach (string item in items)
            {
                //Erstellt die Listenitems
                var newItem = CreateItemControl(item, graphics);
                AddItemLabelToControls(newItem);
            }
            // When the tags would pass three quarters of the text box width, they are all replaced
            // by one label showing the count, which opens the full list.
            if (LatestItem != null && LatestItem.Right > textbox.Width * 0.75)
            {
                ClearItemControls();
                var zählLabel = CreateItemZählLabel($"{items.Count} Elemente");
                AddItemLabelToControls(zählLabel);
            }
            // Typed text is discarded on every rebuild, so anything not yet committed is lost when
            // items change.
            textbox.Clear();
            if (Visible)
                MoveCaretBehindLatestControl();

            textbox.Invalidate();
            Invalidate();
        }
        /// <summary>
        /// Zeigt eine Liste von Items an, die in der ItemTextbox nicht sichtbar sind.
        /// </summary>
        private void ZeigeVersteckteElemente()
        {
            // The popup is 255 pixels wide per started block of ten items; its height is 25 pixels
            // per item plus 22, capped at 272. For example, 12 items gives 510 by 272.
            int breite = 255 * ((1 + (items.Count) / 10));
            int weite = Math.Min(items.Count * 25 + 2 + 20, 272);

            // Passed by reference so the popup works on the same collection; changes made there
            // rebuild the tags here.
            var form = new LabelListForm(ref items);

            form.Size = new System.Drawing.Size(breite, weite);

            // The popup disposes itself as soon as it loses activation.
            form.Deactivate += new EventHandler((s, e) => { form.Dispose(); });
            form.Show();
            var p = new System.Drawing.Point(System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y);
            var wtf = this.PointToScreen(p);
            form.Location = this.PointToClient(wtf);

        }
        /// <summary>
        /// Triggert Event, wenn das Element "Items" geändert wird
        /// die Methode "UpdateItemLabels()" wird gerufen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Rebuild errors are reported rather than allowed to escape the collection event, so
            // the caller that changed items is not interrupted.
            try
            {
                UpdateItemLabels();
            }
            catch (Exception exception)
            {
                Daten.VerweisManager.SendeAusnahme(exception);
            }
        }
        /// <summary>
        /// Load event handler for the ItemTextBox user control. 
        /// Moves the caret behind the latest control when the control is loaded.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data associated with the event.</param>
        private void ItemTextBox_Load(object sender, EventArgs e)
        {
            MoveCaretBehindLatestControl();
        }
        /// <summary>
        ///     Processes a command key.
        /// </summary>
        /// <param name="msg"> [in,out] The message. </param>
        /// <param name="keyData"> The key press. </param>
        /// <returns>
        ///     true if the character was processed by the control; otherwise, false.
        /// </returns>
        /// <remarks>
        ///     Processes key press if no LeaveKey was pressed.
        /// </remarks>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+V is intercepted: the clipboard text is split on ';' and line breaks into
            // addresses, and nothing is pasted as raw text. It returns true even for an empty
            // clipboard.
            if (keyData == (Keys.V | Keys.Control))
            {
                string clipboardText = Clipboard.GetText();

                if (!String.IsNullOrWhiteSpace(clipboardText))
                {
                    string[] items = clipboardText.Split(new[] { ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    var trimmed = items.Select(i => i.Trim());

                    AddItemsBatch(trimmed);
                }
                return true;
            }

            // Backspace in an empty text box deletes the last tag; with text present, normal
            // editing happens.
            if (Keys.Back == keyData)
            {
                if (!string.IsNullOrWhiteSpace(textbox.Text))
                    return base.ProcessCmdKey(ref msg, keyData);

                if (String.IsNullOrWhiteSpace(textbox.Text) && items.Count > 0)
                {
                    LetzteItemLöschen();
                    textbox.Clear();
                    textbox.Focus();
                    textbox.SelectionStart = 0;
                    return true;
                }
            }

            // Tab commits every valid address in the typed text, then moves focus on. Invalid
            // parts are dropped along with the rebuild, which clears the box.
            if (Keys.Tab == keyData && !string.IsNullOrWhiteSpace(textbox.Text))
            {
                var items = textbox.Text.Split(new[] { ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                                        .Select(i => i.Trim())
                                        .Where(i => GültigeEmailAdresse(i))
                                        .ToList();

                if (items.Count > 0)
                    AddItemsBatch(items);
                Parent?.SelectNextControl(this, true, true, true, true);
                TabAction?.Invoke(this);

                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Event handler for when the text box gets the focus.
        /// Restores the last selection if the text box is not empty, otherwise moves the caret behind the latest control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data associated with the event.</param>
        private void textbox_GotFocus(object sender, EventArgs e)
        {
            // Visually mark the text box as focused
            if (!textbox.Visible)
                return;
            textbox.BackColor = System.Drawing.SystemColors.ControlLight;
            if (!String.IsNullOrEmpty(textbox.Text))
            {
                // The selection is restored after the focus processing finishes, because the focus
                // change itself would otherwise reset it.
                BeginInvoke(new Action(() =>
                {
                    // Clamped because the text may have shrunk since Leave. For example, a saved
                    // start of 10 with text length 4 gives start 4 and length 0.
                    int selectionStart = Math.Min(lastSelectionStart, textbox.TextLength);
                    int selectionLength = Math.Min(lastSelectionLength, textbox.TextLength - selectionStart);

                    textbox.SelectionStart = selectionStart;
                    textbox.SelectionLength = selectionLength;
                }));
                return;
            }

            // Move the caret behind the latest control
            MoveCaretBehindLatestControl();
        }

        private void textbox_KeyDown(object sender, KeyEventArgs e)
        {
            KeyDownAction?.Invoke(this, e);
        }

        /// <summary>
        /// Event handler for textbox KeyPress event.
        /// Splits items, handles backspace, and adds item on 'Enter' key press.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data associated with the event.</param>
        private void textbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Invoke base KeyPress event
            base.OnKeyPress(e);

            // The hint about using Enter instead of ';' shows only until the tooltip has popped up
            // once.
            if (e.KeyChar == ';' && !tooltipShown)
            {
                textBoxTooltip.Show(itemSplitTooltipText, textbox);
            }

            // Char 8 is Backspace. When the caret sits at or before the last tag's right edge,
            // that tag is pulled back into the text for editing.
            if (e.KeyChar == 8)
            {
                System.Drawing.Point point;
                GetCaretPos(out point);
                if (LatestItem != null && point.X <= LatestItem.Right)
                {
                    string text = LatestItem.Text;
                    EditItem(text);
                    textbox.SelectionStart = textbox.TextLength;
                }
            }

            // Char 13 is Enter. A valid address becomes a tag, and the rebuild clears the box.
            if (e.KeyChar == 13 && items.Count < maxItems)
            {
                if (!GültigeEmailAdresse(textbox.Text.Trim()))
                    return;

                AddItem(textbox.Text.Trim());
            }
        }
        private bool tooltipShown = false;
        private bool lostFocusCheckQueued = false;

        // Leave and LostFocus both end here; the check is queued once per focus loss.
        private void QueueLostFocusCheck()
        {
            if (!lostFocusCheckQueued)
            {
                lostFocusCheckQueued = true;
                BeginInvoke(new Action(() =>
                {
                    lostFocusCheckQueued = false;
                    if (!ContainsInputFocus)
                        LostFocusAction?.Invoke(this);
                }));
            }
        }

        private void textbox_Leave(object sender, EventArgs e)
        {
            // The selection is saved before AddRemainingText can clear the box.
            lastSelectionStart = textbox.SelectionStart;
            lastSelectionLength = textbox.SelectionLength;
            AddRemainingText();
            // The check is deferred until focus has settled; LostFocusAction fires only if focus
            // really left this control, not when it moved to a tag.
            QueueLostFocusCheck();
        }

        /// <summary>
        /// Event handler for when the text box loses focus. 
        /// Tries to add remaining text to the item collection.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data associated with the event.</param>
        public void textbox_LostFocus(object sender, EventArgs e)
        {
            // Visually deactivate the textbox
            textbox.BackColor = System.Drawing.SystemColors.Window;

            // Add remaining text to the item collection if the text box loses focus
            AddRemainingText();

            QueueLostFocusCheck();
        }

        private void textbox_VisibleChanged(object sender, EventArgs e)
        {
            if (!textbox.Visible) return;
            MoveCaretBehindLatestControl();
        }

        private void textBoxTooltip_Popup(object sender, PopupEventArgs e)
        {
            tooltipShown = true;
        }

        /// <summary>
        /// occures when text in the textbox changes
        /// </summary>
        private void textbox_TextChanged(object sender, System.EventArgs e)
        {
            TextChangedAction?.Invoke(this);
        }

        private static readonly string itemSplitTooltipText = WindowsControlLibrary.Globalization.Sprachtools.Translate("Möchten Sie die Eingabe mithilfe von ';' separieren? Versuchen Sie es mit der Enter-Taste.");
        #endregion Public-Methods

    }

    internal class InnerItemTextBox : System.Windows.Forms.TextBox
    {
        public InnerItemTextBox()
        {
            BorderStyle = BorderStyle.None;
            // Selection changes are deferred because selecting inside the focus event itself does
            // not persist.
            GotFocus += (s, e) => Select();
            LostFocus += (s, e) => Deselect();

            // Unterdrückt das Standard-Kontextmenü der Textbox
            ContextMenu = new ContextMenu();
        }



        public Action<InnerItemTextBox> F4Action { get; set; }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F4)
            {
                F4Action?.Invoke(this);
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        public void Deselect()
        {
            BeginInvoke(new Action(DeselectAll));
        }

        public new void Select()
        {
            BeginInvoke(new Action(SelectAll));
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Kein Replacement – keine Text-Manipulation mehr
            base.OnTextChanged(e);
        }
    }
}
