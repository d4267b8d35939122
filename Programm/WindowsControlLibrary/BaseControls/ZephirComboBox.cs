/*
 * A Windows Forms combo box that adds a protected read-only mode, keyboard type-ahead search, and
 * filling its list either from in-memory pairs or from a database query. InitItems binds a list of
 * key/value pairs as DataSource. Laden builds a SELECT from the public query fields, wraps each
 * row in an EnumWrapper4DataSource and keeps the wrappers by ID for SelectedID.
 * SelectedIndexChanged and TextChanged both feed ContentChanged through FireDirty, which
 * FireDirtyOn can mute. While the list is dropped down, selection changes are held back and raised
 * when it closes. ProcessDialogKey runs the incremental search, which a timer resets, and
 * ProcessCmdKey handles opening the list and moving focus.
 */
namespace WindowsControlLibrary.BaseControls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Forms;
    using DatabaseLibrary;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Globalization;
    using WindowsControlLibrary.Misc;
    using WindowsControlLibrary.SpecialControls;

    public class ZephirComboBox : ComboBox, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl, IProtectedHelperMessageEnabled, IProtectableSperre
    {
        // Um die CustomEvents zu erstellen, werden diese deklariert
        public event System.EventHandler ContentChanged;

        /// <summary>
        /// Shared sentinel used as the key of the blank first entry that InitItems can add; callers
        /// detect that entry by reference comparison with this object.
        /// </summary>
        public static object EmptyValue = new object();
        private ContextMenu oldContextMenu;

        // weitere Variablen
        protected DbConnection dbConn;
        /// <summary>
        /// One-shot flag set by the Text setter and by Delete and Backspace; the next OnTextChanged
        /// clears it, raises the event and skips its prefix matching.
        /// </summary>
        private bool disableonce = false;
        /// <summary>
        /// Guards OnTextChanged against re-entry, because setting SelectedIndex inside it changes
        /// Text and calls it again.
        /// </summary>
        private bool editmode;
        /// <summary>
        /// Maps each loaded ID to its wrapper; Laden clears it first, and a duplicate ID in the
        /// query result makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<int, EnumWrapper4DataSource> datenliste = new Dictionary<int, EnumWrapper4DataSource>();
        /// <summary>
        /// When false, FireDirty raises no ContentChanged; the Protected setter turns it off for
        /// the duration of its own changes and then restores it.
        /// </summary>
        public bool FireDirtyOn = true;
        /// <summary>
        /// Set by Laden; SelectedID returns 0 whenever this is false.
        /// </summary>
        public bool IDCombobox = false;

        protected bool isProtected;
        /// <summary>
        /// Search text typed so far, emptied by the reset timer.
        /// </summary>
        private string suchText = "";
        /// <summary>
        /// Index of the last search hit, used as the starting point when the same letter is typed
        /// again; -1 after a reset.
        /// </summary>
        private int letzterGefundenerIndex = -1;

        /// <summary>
        /// SelectedIndex recorded when the list was opened, or -1 when no change from an open list
        /// is pending.
        /// </summary>
        protected int openIdx;
        /// <summary>
        /// Background colour at construction, stored as ARGB and restored on LostFocus, so a
        /// BackColor set after construction is replaced when focus leaves.
        /// </summary>
        private int originalFarbe;
        /// <summary>
        /// DateTime ticks (100 ns units) of the last dropdown close, compared in
        /// OnSelectedIndexChanged.
        /// </summary>
        private long ticks;
        private Timer suchResetTimer;
        private ToolTip suchToolTip;
        /// <summary>
        /// Only non-null while the search text is a single character; this is what enables cycling
        /// through entries by repeating that letter.
        /// </summary>
        private char? letztesSuchZeichen = null;
        private string protectedHelperMessage = "";
        private System.ComponentModel.IContainer components;

        public string AbfrageID;

        public string Abfragespalte;

        public string Abfragetag;

        /// <summary>
        /// Inserted directly after SELECT with nothing in between, so any keyword set here has to
        /// bring its own trailing space.
        /// </summary>
        public string Distinct;

        private string tabelle;

        /// <summary>
        /// Appended to the query as it stands, so it must hold the full clause including the WHERE
        /// keyword, or be empty.
        /// </summary>
        public string Where;

        public string WhereSpalte;

        /// <summary>
        /// Always sent to the query as the parameter WhereWert, even when the query text does not
        /// use it.
        /// </summary>
        public string WhereWert;

        public ZephirComboBox()
        {
            this.InitializeComponent();
            this.openIdx = -1;
            this.ticks = 0;
            this.originalFarbe = this.BackColor.ToArgb();

            // Initialize suchResetTimer
            this.suchResetTimer = new Timer();
            // Without a current user the search resets after 2000 ms; otherwise the profile delay
            // is used, with 0 meaning 100 ms, so a profile value of 500 gives 500 ms.
            this.suchResetTimer.Interval = User.Current != null ? User.Current.Profile.Suchverzögerung == 0 ? 100 : User.Current.Profile.Suchverzögerung : 2000;
            this.suchResetTimer.Tick += this.SuchResetTimer_Tick;
            this.suchToolTip = new ToolTip();
            this.suchToolTip.ShowAlways = true;
            this.suchToolTip.InitialDelay = 0;
            this.suchToolTip.ReshowDelay = 0;

            // Without a current user dbConn stays null; Laden reads DbConnection.Current directly
            // and does not rely on this field.
            if (User.Current == null)
            {
                return;
            }

            this.dbConn = DatabaseLibrary.DbConnection.Current;
        }

        [System.ComponentModel.DefaultValue(false)]
        public virtual bool Protected
        {
            get => this.isProtected;

            set
            {
                if (this.isProtected == value)
                {
                    return;
                }

                this.isProtected = value;

                // ContentChanged is muted while the text is rewritten and the colours change, so
                // toggling protection does not mark the content as changed.
                var OldFireDirtyOn = this.FireDirtyOn;
                this.FireDirtyOn = false;
                if (this.isProtected)
                {
                    // The text is saved and written back around the TabStop change so the
                    // displayed text stays the same; the write goes through the Text override and
                    // so skips prefix matching.
                    string text = this.Text;
                    this.TabStop = false;
                    this.Text = text;
                    if (this.ContextMenu != null)
                    {
                        // The context menu is parked and put back on unprotect; oldContextMenu is
                        // not cleared afterwards.
                        this.oldContextMenu = this.ContextMenu;
                        this.ContextMenu = null;
                    }

                    this.BackColor = ZephirColors.ProtectedBackColor;
                    this.ForeColor = ZephirColors.ProtectedFontColor;
                    // Removes any highlighted text so nothing looks selected in the read-only
                    // state.
                    this.Select(0, 0);
                }
                else
                {
                    string text = this.Text;
                    this.TabStop = true;
                    this.Text = text;
                    if (this.oldContextMenu != null)
                    {
                        this.ContextMenu = this.oldContextMenu;
                    }

                    this.BackColor = ZephirColors.DefaultBackColor;
                    this.ForeColor = ZephirColors.DefaultFontColor;
                    this.Select(0, 0);
                }

                this.FireDirtyOn = OldFireDirtyOn;
            }
        }

        // von der ProtectSperre
        [System.ComponentModel.DefaultValue(false)]
        public bool ProtectedSperre
        {
            get;

            set;
        }

        public int SelectedID
        {
            // Returns the ValueMember of the selected wrapper, and 0 for non-ID boxes, for no
            // selection and for other items such as the blank string Laden can add, so 0 cannot
            // tell those cases apart.
            get
            {
                if (!this.IDCombobox)
                {
                    return 0;
                }

                if (SelectedItem == null)
                {
                    return 0;
                }

                if (SelectedItem is EnumWrapper4DataSource)
                {
                    return (int)((EnumWrapper4DataSource)this.SelectedItem).ValueMember;
                }

                return 0;
            }

            set
            {
                // For KategorieComboBox instances the setter does nothing.
                if (this is WindowsControlLibrary.KategorienControls.KategorieComboBox)
                {
                }
                else
                {
                    // Selection works by writing the display text. With datenliste holding 5 as
                    // "Berlin", SelectedID = 5 shows "Berlin", while 7 or -1 clears the text.
                    if (value >= 0)
                    {
                        if (this.datenliste.ContainsKey(value))
                        {
                            this.SelectedText = this.datenliste[value].DisplayMember;
                            this.Text = this.datenliste[value].DisplayMember;
                        }
                        else
                        {
                            this.SelectedText = string.Empty;
                            this.Text = string.Empty;
                        }
                    }
                    else
                    {
                        this.SelectedText = string.Empty;
                        this.Text = string.Empty;
                    }
                }

            }
        }

        /// <summary>
        /// Hides the base property, so the clamping only applies through references typed as
        /// ZephirComboBox.
        /// </summary>
        public new int SelectionLength
        {
            get => base.SelectionLength;

            set
            {
                int length = value;
                int start = this.SelectionStart;

                // Negative positions are clamped. With SelectionStart 3 and value -5, the sum -2
                // resets start to 0, then 0 + -5 < 0 sets length to 0, giving Select(0, 0).
                if (start < 0 || start + length < 0)
                {
                    start = 0;
                }

                if (start + length < 0)
                {
                    length = 0;
                }

                this.Select(start, length);
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string ProtectedHelperMessage
        {
            get { return this.protectedHelperMessage; }
            set
            {
                this.protectedHelperMessage = value;
            }
        }

        public string Tabelle
        {
            get => this.tabelle;

            set
            {
                this.tabelle = value;
            }
        }

        public override string Text
        {
            get => base.Text;

            set
            {
                // Every assignment through this property marks the next text change as
                // programmatic, so OnTextChanged does not auto-select a matching item for it.
                this.disableonce = true;
                base.Text = value;
            }
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool SucheIgnorieren { get; set; }

        // alle weiteren Methoden
        public new void Clear()
        {
            // The DataSource is released before Items.Clear, because WinForms refuses changes to
            // Items while a data source is bound.
            this.DataSource = null;
            this.ValueMember = null;
            this.DisplayMember = null;
            this.Items?.Clear();
        }

        /// <summary>
        /// Binds the pairs as DataSource, showing Value and keeping Key as the value member.
        /// </summary>
        public void InitItems(List<KeyValuePair<object, string>> Items, bool AddEmptyItem = false)
        {
            this.Clear();

            if (AddEmptyItem)
            {
                // The blank entry is inserted into the caller's own list, which the control then
                // keeps as its data source.
                Items.Insert(0, new KeyValuePair<object, string>(EmptyValue, string.Empty));
            }

            // Keeps the caller's order; the member names are the property names of KeyValuePair.
            this.Sorted = false;
            this.ValueMember = "Key";
            this.DisplayMember = "Value";
            this.DataSource = Items;
        }

        public void InitItems(IEnumerable<EnumWrapper> Items, bool AddEmptyItem = false)
        {
            // Each wrapper itself becomes the key and its Bezeichnung the shown text, so the
            // selected value is the EnumWrapper object.
            this.InitItems(Items.Select(s => new KeyValuePair<object, string>(s, s.Bezeichnung)).ToList(), AddEmptyItem);
        }

        /// <summary>
        /// Unlike InitItems, fills Items directly with wrappers and binds no DataSource.
        /// </summary>
        public void Laden(bool leere_Eintrag = false)
        {
            this.IDCombobox = true;
            this.Items.Clear();
            this.datenliste.Clear();
            List<EnumWrapper4DataSource> liste = new List<EnumWrapper4DataSource>();
            // Example: Abfragespalte "Name", AbfrageID "ID", Tabelle "Ort", no Distinct, Tag or
            // Where gives "SELECT ID,Name FROM Ort ORDER BY Name COLLATE latin1_german1_ci", with
            // line breaks between the parts.
            string s =
              "SELECT " + this.Distinct + this.AbfrageID + "," + this.Abfragespalte + (!string.IsNullOrEmpty(this.Abfragetag)
                  ? "," + this.Abfragetag
                  : string.Empty) + " \n FROM " + this.Tabelle + " \n" + this.Where + " \n";
            // Rows come back sorted by the display column with the latin1_german1_ci collation,
            // and the list keeps that order.
            s = s + " ORDER BY " + this.Abfragespalte + " COLLATE latin1_german1_ci";
            // i is the running position of each added row and is stored in the wrapper; vid is the
            // row ID.
            int i = 0;
            int vid = 0;

            // WhereWert is passed as a parameter rather than spliced into the text; the other
            // query fields are concatenated as given.
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(s, new Parameter("WhereWert", this.WhereWert)))
            {
                while (reader.Read())
                {
                    // The ID column must be readable as a 32-bit integer.
                    vid = reader.GetInt32(this.AbfrageID);
                    string tag = string.Empty;
                    if (!string.IsNullOrEmpty(this.Abfragetag))
                    {
                        tag = reader.GetNullsafeString(this.Abfragetag);
                    }

                    // The display column goes through Sprachtools.TranslateVar, so the shown text
                    // can differ from the stored value.
                    var WrapVar =
                        new EnumWrapper4DataSource(Sprachtools.TranslateVar(reader.GetNullsafeString(this.Abfragespalte)), vid, i, tag);

                    if (WrapVar == null)
                    {
                        continue;
                    }

                    liste.Add(WrapVar);
                    this.datenliste.Add(vid, WrapVar);
                    i++;
                }
            }

            // The blank entry is added only when asked for, when rows exist, and when the first
            // sorted row is not already blank, so there is never a second empty line at the top.
            if (leere_Eintrag && liste.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(liste[0].DisplayMember))
                {
                    this.Items.Add(string.Empty);
                }
            }

            this.Items.AddRange(liste.ToArray());

            // Writing the current text back after the reload lets the new items pick up the
            // previous display text; the override sets disableonce, so prefix matching is skipped.
            if (!string.IsNullOrEmpty(this.Text))
            {
                this.Text = this.Text;
            }

            // These names match the wrapper properties, so GetItemText and FindString use
            // DisplayMember.
            this.ValueMember = "ValueMember";
            this.DisplayMember = "DisplayMember";
            this.SelectionLength = 0;
        }

        /// <summary>
        /// Stores the query parts and loads. An empty Where leaves the Where field at whatever an
        /// earlier call set.
        /// </summary>
        public void Laden(string Abfragespalte, string AbfrageID, string Tabelle, string Where, bool Leere_Eintrag = false, string Tag = "")
        {
            this.Abfragespalte = Abfragespalte;
            this.AbfrageID = AbfrageID;
            this.Abfragetag = Tag;
            this.Tabelle = Tabelle;
            if (!string.IsNullOrEmpty(Where))
            {
                this.Where = " WHERE " + Where;
            }

            this.Laden(Leere_Eintrag);
        }

        public void Laden(string Abfragespalte, string AbfrageID, string Tabelle, string Where, string WhereSpalte, string WhereWert)
        {
            this.WhereSpalte = WhereSpalte;
            this.WhereWert = WhereWert;
            // The filter column is matched against the filter value, which goes into the query as
            // the parameter @WhereWert; a given condition must hold as well.
            if (!string.IsNullOrEmpty(WhereSpalte))
            {
                // Example: Where "Aktiv = 1" and WhereSpalte "LandID" give "(Aktiv = 1) AND LandID
                // = @WhereWert".
                Where = (string.IsNullOrEmpty(Where) ? "" : "(" + Where + ") AND ") + WhereSpalte + " = @WhereWert";
            }
            this.Laden(Abfragespalte, AbfrageID, Tabelle, Where, false);
        }

        /// <summary>
        /// Runs the Validating handlers directly and returns true unless one of them set Cancel;
        /// Validated is not raised.
        /// </summary>
        public bool ValidateAndAcceptChanges()
        {
            CancelEventArgs ThisArgs = new CancelEventArgs();
            this.OnValidating(ThisArgs);
            return !ThisArgs.Cancel;
        }

        /// <summary>
        /// Attached to both SelectedIndexChanged and TextChanged in InitializeComponent, so one
        /// user action can raise ContentChanged twice.
        /// </summary>
        protected void FireDirty(object sender, System.EventArgs e)
        {
            if (this.FireDirtyOn && this.ContentChanged != null)
            {
                this.ContentChanged.Invoke(sender, e);
            }
        }

        protected override void OnDropDown(EventArgs e)
        {
            this.openIdx = this.SelectedIndex;
            Trace.WriteLine("openIdx=" + this.openIdx);
            base.OnDropDown(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            // The close time starts the 10-tick window (one microsecond) checked in
            // OnSelectedIndexChanged.
            this.ticks = DateTime.Now.Ticks;
            // When the list closes on a different item than it opened on, the suppressed change is
            // raised now, past the filter in OnSelectedIndexChanged, which would hold it back
            // within the 10-tick window just started.
            if (this.openIdx != this.SelectedIndex)
            {
                base.OnSelectedIndexChanged(e);
                this.ticks = DateTime.Now.Ticks;
                // Clearing openIdx marks the change as delivered, so later selection changes pass
                // the filter without a time check.
                this.openIdx = -1;
                Trace.WriteLine("openIdx=-1");
            }

            base.OnDropDownClosed(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Runs the dialog helper each time the control is entered.
            WindowsControlLibrary.Base.ZephirDialogHelper.ProtectedHelperMessage(this);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // Never raised while the list is open. Otherwise it is raised with no pending open
            // (openIdx -1), when the index is back at its opening value, or when it differs and
            // more than 10 ticks have passed since the close. Example: open at 2, pick 4, close;
            // OnDropDownClosed raises it once and resets openIdx.
            if (!this.DroppedDown && (this.openIdx != -1 && this.openIdx != this.SelectedIndex && DateTime.Now.Ticks - this.ticks > 10 || this.openIdx == -1 || this.openIdx == this.SelectedIndex))
            {
                base.OnSelectedIndexChanged(e);
            }
        }

        /// <summary>
        /// Auto-complete: the first item whose text starts with the typed text is selected, and the
        /// text after the caret is highlighted.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (this.disableonce)
            {
                this.disableonce = false;
                base.OnTextChanged(e);
                return;
            }

            // The inner call caused by setting SelectedIndex returns here without raising
            // TextChanged, so the outer call raises it once. When protected, non-programmatic
            // changes raise nothing.
            if (this.editmode || this.isProtected)
            {
                return;
            }

            this.editmode = true;

            // The caret position is saved because selecting an item rewrites the text and moves
            // it.
            int i = this.SelectionStart;
            // FindString returns -1 when no item starts with the text, which clears the selection.
            this.SelectedIndex = this.FindString(this.Text);
            if (this.SelectedIndex != -1)
            {
                try
                {
                    // Highlights the whole text, then moves the selection start back to the saved
                    // caret, so the completed part after the caret stays highlighted.
                    this.SelectionLength = this.Text.Length;
                    if (i < 0)
                    {
                        i = 0;
                    }
                    this.SelectionStart = i;
                }
                catch (Exception)
                {
                    //// von manchen Leuten kommt Exceptions mit "Der angegebene Index ist außerhalb des gültigen Bereichs. Muss nicht-negativ und kleiner als die Länge der Zeichenfolge sein. Parametername: Start"
                }
            }

            // Reached for both a match and no match, so TextChanged is raised either way.
            base.OnTextChanged(e);
            this.editmode = false;
        }

        private void SuchResetTimer_Tick(object sender, EventArgs e)
        {
            // Fires once after a pause of one interval with no search key; it ends the search
            // session and hides the hint.
            this.suchResetTimer.Stop();
            this.suchText = string.Empty;
            this.letztesSuchZeichen = null;
            this.letzterGefundenerIndex = -1;
            this.suchToolTip.Hide(this);
        }

        /// <summary>
        /// Prefix search that wraps around. With items Anna, Bert, Anton and text "a", start 1
        /// finds 2, and start 3 finds nothing in the first loop, then 0 in the second. Returns -1
        /// without a match.
        /// </summary>
        private int FindeNächstesItem(string suchText, int startIndex)
        {
            // Suche nach Übereinstimmungen im Bereich von startIndex bis zum Ende
            for (int nextIdx = startIndex; nextIdx < this.Items.Count; nextIdx++)
            {
                if (this.GetItemText(this.Items[nextIdx]).StartsWith(suchText, StringComparison.CurrentCultureIgnoreCase))
                {
                    return nextIdx;
                }
            }

            // Suche nach Übereinstimmungen im Bereich von 0 bis startIndex
            for (int nextIdx = 0; nextIdx < startIndex; nextIdx++)
            {
                if (this.GetItemText(this.Items[nextIdx]).StartsWith(suchText, StringComparison.CurrentCultureIgnoreCase))
                {
                    return nextIdx;
                }
            }

            return -1;
        }

        /// <summary>
        /// Wandelt Keys zu Zeichen um. Funktioniert für A-Z, 0-9, Numpad 0-9, Space, ., ,, -, Subtract, /, +, Add, *, Multiplya und die gängigen Sonderzeichen.
        /// </summary>
        /// <param name="keyCode">Gedrückter Key,</param>
        /// <returns>Entsprechendes Zeichen oder null, falls keine Entsprechung. Es kann keine Zeichen für Großbuchstaben geliefert werden. Vorteil: Kann kann auch die deutschen Sonderzeichen noch, ohne daß die Tastatureinstellung Einfluß auf die Funktion hat.</returns>
        private char? KeysZuZeichen(Keys keyCode)
        {
            // Keys A to Z have the codes of the upper-case letters, so a cast and ToLower give the
            // character; Keys.B becomes 'b'.
            if (keyCode >= Keys.A && keyCode <= Keys.Z)
            {
                return char.ToLower((char)keyCode);
            }
            else if (keyCode >= Keys.D0 && keyCode <= Keys.D9)
            {
                // Keys D0 to D9 have the codes of the characters '0' to '9'.
                return (char)keyCode;
            }
            else if (keyCode >= Keys.NumPad0 && keyCode <= Keys.NumPad9)
            {
                // Offset from NumPad0, so NumPad7 gives '0' + 7, which is '7'.
                return (char)('0' + ((int)keyCode - (int)Keys.NumPad0));
            }

            switch (keyCode)
            {
                case Keys.Space:
                    return ' ';
                case Keys.OemPeriod:
                case Keys.Decimal:
                    return '.';
                case Keys.Oemcomma:
                    return ',';
                case Keys.OemMinus:
                case Keys.Subtract:
                    return '-';
                case Keys.OemQuestion:
                    return '/';
                case Keys.OemPipe:
                    return '\\';
                case Keys.Add:
                    return '+';
                case Keys.Multiply:
                    return '*';
                case Keys.OemSemicolon:
                    return 'ü';
                case Keys.Oemtilde:
                    return 'ö';
                case Keys.OemQuotes:
                    return 'ä';
                case Keys.OemOpenBrackets:
                    return 'ß';
                default:
                    return null;
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            //// Und es gibt Kunden, wo eine Suche ab Index[1] nicht erwünscht ist.
            if (this.isProtected || this.SucheIgnorieren || (this is EditableComboBox && ((EditableComboBox)this).DropDownStyle == ComboBoxStyle.DropDown))
            {
                return base.ProcessDialogKey(keyData);
            }

            // Keys with Ctrl or Alt skip the search; Shift is let through and ignored, since only
            // lower-case characters are produced.
            if ((keyData & (Keys.Control | Keys.Alt)) == 0)
            {
                Keys pressedKeyCode = keyData & Keys.KeyCode;

                char? newChar = this.KeysZuZeichen(pressedKeyCode);

                if (newChar != null)
                {
                    int foundIdx;

                    // Typing the same single letter again moves on to the next entry starting with
                    // it. With Anna, Anton, Bert, typing "a" three times selects 0, then 1, then
                    // wraps back to 0. Because of this, a search can never become "aa".
                    if (this.suchText.Length == 1 && newChar == this.letztesSuchZeichen)
                    {
                        //// Tippt zweimal denselben Buchstaben, dann den nächsten Eintrag suchen.
                        foundIdx = this.FindeNächstesItem(suchText, this.letzterGefundenerIndex + 1);
                    }
                    else
                    {
                        suchText += newChar.Value;
                        //// Probieren, ob wir was finden
                        foundIdx = this.FindString(suchText);
                        // A character that breaks the match is dropped: "an" plus "x" finds
                        // nothing, goes back to "an" and leaves the selection unchanged. A single
                        // character with no match is kept.
                        if (foundIdx == -1 && suchText.Length > 1)
                        {
                            //// nix gefunden, letztes Zeichen wieder entfernen.
                            suchText = suchText.Substring(0, suchText.Length - 1);
                        }

                        // Repeat-letter cycling is only armed while the search text has exactly
                        // one character.
                        letztesSuchZeichen = suchText.Length == 1 ? newChar : null;
                    }

                    if (foundIdx != -1)
                    {
                        this.SelectedIndex = foundIdx;
                        letzterGefundenerIndex = foundIdx;
                    }

                    // Shows the current search text above the control for one timer interval.
                    suchToolTip.Show(Sprachtools.Translate("Suche: {0}", suchText), this, 0, -this.Height, suchResetTimer.Interval);

                    // Restarting the timer makes the reset interval count from the last key.
                    this.suchResetTimer.Stop();
                    this.suchResetTimer.Start();
                    // Returning true marks the key as handled, so the base class does not apply
                    // its own behaviour for it.
                    return true;
                }
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // When protected, the base runs but its result is ignored; every key is reported as
            // handled.
            if (this.isProtected)
            {
                base.ProcessCmdKey(ref msg, keyData);
                return true;
            }

            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.ZephirAuswahlAnzeigen))
            {
                // If the open list now sits on a different item than at opening, the configured
                // key is turned into a Return press and goes on to the Return handling below.
                // Otherwise the key just opens or closes the list.
                if (this.DroppedDown && this.openIdx != this.SelectedIndex)
                {
                    msg.LParam = new IntPtr(0x001C0001);
                    msg.WParam = new IntPtr(13);
                    keyData = Keys.Return;
                }
                else
                {
                    this.DroppedDown = !this.DroppedDown;
                    return true;
                }
            }
            else if (keyData == Keys.Escape)
            {
                // Escape only closes an open list; with the list closed it goes to the base.
                if (this.DroppedDown)
                {
                    this.DroppedDown = false;
                    return true;
                }
            }
            else if (keyData == Keys.Delete)
            {
                // Delete and Backspace mark the next text change as programmatic, so the text just
                // deleted is not completed again by prefix matching.
                this.disableonce = true;
            }
            else if (keyData == Keys.Back)
            {
                this.disableonce = true;
            }

            if (this.DroppedDown)
            {
                // Return on a changed item clears the pending open index, so the change counts as
                // delivered.
                if (keyData == Keys.Return && this.openIdx != this.SelectedIndex)
                {
                    this.openIdx = -1;
                    Trace.WriteLine("openIdx=-1");
                }
            }
            else
            {
                // With the list closed, Return and Down move focus to the next control and
                // Shift+Return and Up to the previous one, so the arrow keys never change the
                // item.
                if (keyData == Keys.Return || keyData == Keys.Down)
                {
                    GuiTools.Next(this);
                    return true;
                }
                else if (keyData == (Keys.Shift | Keys.Return) || keyData == Keys.Up)
                {
                    GuiTools.Prev(this);
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void ZephirComboBox_GotFocus(object sender, EventArgs e)
        {
            if (!this.Protected)
            {
                this.BackColor = ZephirColors.ZephirBackColor;
            }
        }

        private void ZephirComboBox_LostFocus(object sender, EventArgs e)
        {
            if (!this.Protected)
            {
                this.BackColor = System.Drawing.Color.FromArgb(this.originalFarbe);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Returning before base.WndProc drops the message entirely. Protected is virtual, so
            // the second check can differ from isProtected in a subclass.
            if (this.isProtected && (m.Msg == 0x201 || m.Msg == 0x203))
            {
                return;
            }

            //// Mausrad und Scrollen bei protected unterdrücken.
            if ((m.Msg == 0x020A || m.Msg == 0x115 || m.Msg == 0x114) && this.Protected)
            {
                return;
            }

            base.WndProc(ref m);
        }

        //// Resourcenfreigabe

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            // The timer was created in the constructor rather than through components, so it is
            // stopped, unhooked and disposed here.
            if (disposing && this.suchResetTimer != null)
            {
                this.suchResetTimer.Stop();
                this.suchResetTimer.Tick -= this.SuchResetTimer_Tick;
                this.suchResetTimer.Dispose();
                this.suchResetTimer = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Starts as a DropDownList and routes both change events to FireDirty; focus changes
        /// switch the background colour.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.SelectedIndexChanged += new System.EventHandler(FireDirty);
            this.TextChanged += new System.EventHandler(FireDirty);
            this.GotFocus += new System.EventHandler(ZephirComboBox_GotFocus);
            this.LostFocus += new System.EventHandler(ZephirComboBox_LostFocus);
            this.ResumeLayout(false);
        }
    }
}
