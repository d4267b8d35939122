/*
 * Edits an optional DateTime through one text box whose format Init builds from the current
 * culture's short date, short time or long time patterns, as chosen by FormatDate and FormatTime.
 * Every value change ends in SetSelectedValue(DateTime?), which checks null and the
 * MinDate/MaxDate range, rewrites the text and raises ContentChanged only when the stored value
 * differs. Typed text is parsed back by SetSelectedValue(string) during validation, when focus
 * leaves the control and before the calendar popup opens. Keyboard, mouse and wheel handlers treat
 * the text as blocks split at separator characters, moving the selection between blocks or
 * stepping the number in the selected block within a range taken from the matching format block.
 */
namespace WindowsControlLibrary.BaseControls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Threading;
	using System.Windows.Forms;
	using DatabaseLibrary;
	using Forms;
	using Forms._BaseControls.Picker;
	using Globalization;
	using Misc;

	public class ZephirDateTimePicker : UserControl, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl, IProtectedHelperMessageEnabled, IProtectableSperre, IEmptyableControl
	{
		/// <summary>
		/// Used only as the popup calendar's lower bound in ShowKalender; the control's own MinDate
		/// is separate.
		/// </summary>
		public static readonly DateTime MinKalenderDate = new DateTime(1753, 1, 1);

		public enum DateDefault { Heute = 0 }
		/// <summary>
		/// None hides the calendar button in Init; MonatJahr strips the day from the short date
		/// pattern and Jahr uses a four-digit year only.
		/// </summary>
		public enum DateFormat { None, Datum, MonatJahr, Jahr }
		public enum TimeDefault { NullUhr, AktuelleZeit, NächsteStunde, VorMitternacht }
		/// <summary>
		/// The ViaKontext variants put no time into the text; they add a context menu entry that
		/// opens a time dialog, and parsed text keeps the previous time of day.
		/// </summary>
		public enum TimeFormat { None, Zeit, ZeitSek, ZeitViaKontext, ZeitSekViaKontext }

		public event EventHandler ContentChanged;

		private KalenderForm kalenderForm;
		/// <summary>
		/// Blocks of the format pattern; handlers compare their count and lengths with the blocks
		/// of the current text to decide auto-advance and step ranges.
		/// </summary>
		private List<Block> formatBlocks;
		private MenuItem[] extendedContextMenu;
		/// <summary>
		/// Makes Init return at once while it is already running; reset in a finally block so an
		/// exception cannot leave Init permanently skipped.
		/// </summary>
		private bool isInit;
		private bool isProtected;
		/// <summary>
		/// Replaced by the constructor's Init(true), which leaves null when AllowNull is set.
		/// </summary>
		private DateTime? selectedValue = DateTime.Now;
		private string format;
		private DateFormat formatDate = DateFormat.Datum;
		private TimeFormat formatTime = TimeFormat.Zeit;
		private Color defaultBorderColor = SystemColors.ControlDark;
		private bool allowNull = true;

		private IContainer components;
		private ErrorProvider errorProvider;
		private Button buKalender;
		private Panel pBorderLeft;
		private Panel pBorderBottom;
		private Panel pBorderTop;
		private Panel pBorderRight;
		private ZephirTextBox tbZeit;

		public ZephirDateTimePicker()
		{
			this.InitializeComponent();

			if (this.DesignMode) return;

			this.tbZeit.EnableProcessCmdKey = false;
			this.MouseWheel += this_MouseWheel;
			// The result is ignored here; unparsable text is reported through the error provider
			// and the previous value is kept.
			this.Leave += (sender, e) => this.ValidateAndAcceptChanges();
			// Passing false highlights the border for focus without replacing the stored default
			// colour, which LostFocus restores by passing null.
			this.tbZeit.GotFocus += (s, e) => this.SetBorderColor(SystemColors.Highlight, false);
			this.tbZeit.LostFocus += (s, e) => this.SetBorderColor(null, false);

			// SetDefault starts the control at now when null is not allowed, otherwise empty.
			this.Init(true);
		}

		public DateTime MaxDate { get; set; } = new DateTime(9999, 12, 31);
		public DateTime MinDate { get; set; } = new DateTime(1900, 1, 1);

		public ContextMenu ContextMenu
		{
			get { return this.tbZeit.ContextMenu; }
			set { this.tbZeit.ContextMenu = value; }
		}

		/// <summary>
		/// Setting raises ContentChanged when the value changes and throws on null without
		/// AllowNull or on a date outside MinDate..MaxDate.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DateTime? SelectedValue
		{
			get { return this.selectedValue; }
			set { this.SetSelectedValue(value, true); }
		}

		[DefaultValue(DateFormat.Datum)]
		public virtual DateFormat FormatDate
		{
			get { return this.formatDate; }
			set
			{
				this.formatDate = value;
				Init();
			}
		}

		[DefaultValue(TimeFormat.Zeit)]
		public virtual TimeFormat FormatTime
		{
			get { return this.formatTime; }
			set
			{
				this.formatTime = value;
				this.Init();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ZephirDate SelectedValue_OBSOLETE
		{
			// A null ZephirDate on the setter becomes a null value.
			get { return (ZephirDate)this.SelectedValue; }
			set { this.SelectedValue = value?.Datum; }
		}
		[DefaultValue(true)]
		public bool Emptyable { get; set; } = true;
		[DefaultValue("")]
		public string ProtectedHelperMessage {get; set; } = "";

		[DefaultValue(true)]
		public bool AllowNull
		{
			get { return this.allowNull; }
			set
			{
				this.allowNull = value;
				this.Init();
			}
		}

		public bool IsNull { get { return !this.SelectedValue.HasValue; } }

		[DefaultValue(false)]
		public bool Protected
		{
			get { return this.isProtected; }
			// Besides locking the text box, OnValidating, ProcessCmdKey, the mouse wheel and
			// AddToSelectedBlock all check this flag.
			set
			{
				this.isProtected = value;
				this.tbZeit.Protected = value;
				this.buKalender.Enabled = !value;
				this.TabStop = !value;
			}
		}
		[DefaultValue(false)]
		public bool ProtectedSperre
		{
			get;
			set;
		}

		/// <summary>
		/// An empty picker reports null rather than the text box's empty string.
		/// </summary>
		public override string Text { get { return this.IsNull ? null : this.tbZeit.Text; } }
		// Mono's X11 driver cannot create a window whose caption is null (Text of an empty picker).
		protected override CreateParams CreateParams { get { CreateParams cp = base.CreateParams; cp.Caption = cp.Caption ?? string.Empty; return cp; } }
		public HorizontalAlignment TextAlign { get { return this.tbZeit.TextAlign; } set { this.tbZeit.TextAlign = value; } }

		/// <summary>
		/// Adds Wert to the number in the block under the caret and clamps it to a range chosen
		/// from the letters of the format block at the same index. For example, Up on a minute
		/// block showing 59 gives 60, clamped to 59, so the hour is never carried; a 24-hour block
		/// clamps to 0..23, a 12-hour block to 1..12. The new text is not committed to
		/// SelectedValue until validation.
		/// </summary>
		private void AddToSelectedBlock(int Wert)
		{
			// Works only while a block is selected.
			if (this.tbZeit.SelectionLength <= 0 || this.Protected) return;
			Block selectedBlock = this.GetSelectedBlock(out List<Block> blocks);
			// Non-numeric blocks, such as month names or AM/PM markers, are left unchanged.
			if (!int.TryParse(selectedBlock.TextPart, out int wert)) return;

			int mindest = 0;
			int maximum = int.MaxValue;
			// Without a format block at this index the range stays 0..int.MaxValue.
			var partFormat = (this.formatBlocks != null && selectedBlock.BlockIndex >= 0 && selectedBlock.BlockIndex < this.formatBlocks.Count) ? this.formatBlocks[selectedBlock.BlockIndex].TextPart : null;

			// The day limit depends on the month, taken from the value, else from the text if it
			// parses, else from now.
			DateTime aktuelleZeit = this.SelectedValue ?? DateTime.Now;
			if (this.SelectedValue == null && DateTime.TryParse(this.tbZeit.Text, Thread.CurrentThread.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime valueHilfszeit)) aktuelleZeit = valueHilfszeit;

			if (!string.IsNullOrEmpty(partFormat))
			{
				// Seconds are tested first, and minutes need a lowercase m with no M, so a month
				// block such as MM falls through to the month case.
				if (partFormat.IndexOf('s') >= 0 || partFormat.IndexOf('S') >= 0)
				{ // Sekunden
					mindest = 0;
					maximum = 59;
				}
				else if (partFormat.IndexOf('m') >= 0 && partFormat.IndexOf('M') == -1)
				{ // Minuten
					mindest = 0;
					maximum = 59;
				}
				else if (partFormat.IndexOf('H') >= 0 || partFormat.IndexOf('h') >= 0)
				{ // Stunden
					if (partFormat.IndexOf('H') >= 0)
					{ // 24 Stunden-Format
						mindest = 0;
						maximum = 23;
					}
					else
					{ // 12 Stunden-Format
						mindest = 1;
						maximum = 12;
					}
				}
				else if (partFormat.IndexOf('d') >= 0 || partFormat.IndexOf('D') >= 0)
				{ // Tag
					mindest = 1;
					// For example, February yields 28 or 29.
					try { maximum = DateTime.DaysInMonth(aktuelleZeit.Year, aktuelleZeit.Month); }
					catch { maximum = 31; }
				}
				else if (partFormat.IndexOf('M') >= 0)
				{ // Monat
					mindest = 1;
					maximum = 12;
				}
				else if (partFormat.IndexOf('y') >= 0 || partFormat.IndexOf('Y') >= 0)
				{ // Jahr
					mindest = this.MinDate.Year;
					maximum = this.MaxDate.Year;
				}
			}

			// Computed as long so a block near int.MaxValue plus one does not wrap before
			// clamping.
			long hilfszeit = (long)wert + Wert;
			if (hilfszeit < mindest) hilfszeit = mindest;
			if (hilfszeit > maximum) hilfszeit = maximum;

			// The result is zero-padded to the block's current width, so 09 minus one gives 08.
			this.tbZeit.Text = this.tbZeit.Text.Substring(0, selectedBlock.StartIndex) +
				hilfszeit.ToString(new string('0', (selectedBlock.TextPart.Length))) +
				this.tbZeit.Text.Substring(selectedBlock.StartIndex + selectedBlock.TextPart.Length);

			// Reparses the new text and selects the block at the same index so repeated steps keep
			// acting on it.
			this.SelectBlock(Block.Parse(this.tbZeit.Text)[selectedBlock.BlockIndex]);
		}
		/// <summary>
		/// Empties to null, or to now when null is not allowed, reporting errors through the error
		/// provider and raising no ContentChanged.
		/// </summary>
		void IEmptyableControl.Empty()
		{
			if (this.Emptyable)
				SetSelectedValue(this.AllowNull ? null : DateTime.Now, false, true);
		}
		/// <summary>
		/// Returns the block containing the caret; because EndIndex includes trailing separators, a
		/// caret on a separator belongs to the preceding block, and one past the end gets the last
		/// block.
		/// </summary>
		private Block GetSelectedBlock(out List<Block> Blöcke)
		{
			this.tbZeit.Text = this.tbZeit.Text ?? string.Empty;
			Blöcke = Block.Parse(this.tbZeit.Text);
			return Block.GetBlock(Blöcke, this.tbZeit.SelectionStart);
		}
		/// <summary>
		/// Rebuilds the format, the format blocks and the context menu after a property change.
		/// MonatJahr removes the day with its separator, so dd.MM.yyyy becomes MM.yyyy.
		/// </summary>
		private void Init(bool SetDefault = false)
		{
			if (this.isInit) return;
			try
			{
				this.isInit = true;

				var kultur = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
				string datum = this.FormatDate == DateFormat.Datum ? kultur.ShortDatePattern :
							   this.FormatDate == DateFormat.MonatJahr ? kultur.ShortDatePattern.Replace("dd/", "").Replace("/dd", "").Replace("dd-", "").Replace("dd.", "") :
							   this.FormatDate == DateFormat.Jahr ? "yyyy" : null;
				string zeit = this.FormatTime == TimeFormat.Zeit ? kultur.ShortTimePattern :
							  this.FormatTime == TimeFormat.ZeitSek ? kultur.LongTimePattern : null;
				// A single space joins the parts only when both exist, e.g. dd.MM.yyyy HH:mm.
				this.format = datum + (datum != null && zeit != null ? " " : null) + zeit;
				this.formatBlocks = Block.Parse(this.format);
				// With both formats None, Parse would still return one empty block, so the list is
				// emptied explicitly.
				if (string.IsNullOrWhiteSpace(this.format))
				{
					this.format = string.Empty;
					this.formatBlocks = new List<Block>();
				}

				this.buKalender.Visible = this.FormatDate != DateFormat.None;

				// Without SetDefault the current value is re-rendered in the new format, replaced
				// by now if null is no longer allowed; no ContentChanged is raised.
				if (SetDefault)
					this.SetSelectedValue(!this.AllowNull || this.DesignMode ? DateTime.Now : null, false);
				else
					this.SetSelectedValue(!this.AllowNull && this.SelectedValue == null ? DateTime.Now : this.SelectedValue, false);


				// The extra menu is rebuilt from scratch each time so it always matches the
				// current AllowNull, FormatTime and extended items.
				this.tbZeit.ZusatzMenuItems.Clear();

				if (this.AllowNull)
					this.tbZeit.ZusatzMenuItems.Add(new MenuItem(Globalization.Sprachtools.Translate("Leeren"), (sender, e) => this.SetSelectedValue(null, true, true)));

				if (this.FormatTime == TimeFormat.ZeitViaKontext || this.FormatTime == TimeFormat.ZeitSekViaKontext)
					this.tbZeit.ZusatzMenuItems.Add(new MenuItem(Globalization.Sprachtools.Translate("Uhrzeit"), (sender, e) =>
					{
						// Commits the typed text first so the dialog starts from it; a parse error
						// aborts.
						if (!this.SetSelectedValue(this.tbZeit.Text))
							return;

						if (this.SelectedValue == null) { VerweisManager.SendeNachricht(Globalization.Sprachtools.Translate("Bitte wählen Sie zuerst ein Datum.")); return; }
						using (UhrzeitDialog uhr = new UhrzeitDialog(this.SelectedValue.Value, this.FormatTime == TimeFormat.ZeitViaKontext ? TimeFormat.Zeit : TimeFormat.ZeitSek))
							if (uhr.ShowDialog() == DialogResult.OK)
								this.SetSelectedValue(uhr.SelectedValue, true, true);
					}));

				if (this.extendedContextMenu?.Length > 0)
				{
					this.tbZeit.ZusatzMenuItems.Add(new MenuItem("-"));
					this.tbZeit.ZusatzMenuItems.AddRange(this.extendedContextMenu);
				}

				this.tbZeit.ReloadContextMenu();
			}
			finally
			{
				this.isInit = false;
			}
		}
		private void SelectBlock(Block Block)
		{
			this.tbZeit.Text = this.tbZeit.Text ?? string.Empty;
			this.tbZeit.SelectionStart = Block.StartIndex;
			this.tbZeit.SelectionLength = Block.TextPart.Length;
		}
		/// <summary>
		/// OverwriteDefault stores the colour as the new default, null resetting it to ControlDark;
		/// with false the colour is shown only until the next call with null.
		/// </summary>
		public void SetBorderColor(Color? Color, bool OverwriteDefault = true)
		{
			if (OverwriteDefault) this.defaultBorderColor = Color ?? SystemColors.ControlDark;
			this.pBorderLeft.BackColor = Color ?? this.defaultBorderColor;
			this.pBorderBottom.BackColor = Color ?? this.defaultBorderColor;
			this.pBorderTop.BackColor = Color ?? this.defaultBorderColor;
			this.pBorderRight.BackColor = Color ?? this.defaultBorderColor;
		}
		public void SetExtendedContextMenu(params MenuItem[] ExtendedContextMenu)
		{
			this.extendedContextMenu = ExtendedContextMenu;
			this.Init();
		}
		/// <summary>
		/// Parses typed text in order: the exact format, the format with separators removed so
		/// digits can be typed without them, the same with a two-digit year, then culture Parse,
		/// which throws on failure. The exception message is shown by the error provider and false
		/// returned; blank text means null.
		/// </summary>
		private bool SetSelectedValue(string Value)
		{
			this.errorProvider.Clear();
			try
			{
				if (string.IsNullOrWhiteSpace(Value))
					return this.SetSelectedValue(null, true, true);

				// With the ViaKontext formats the text holds only the date, so the previous time
				// of day is added back.
				TimeSpan hilfszeit = TimeSpan.Zero;
				if (this.SelectedValue != null)
					if (this.FormatTime == TimeFormat.ZeitViaKontext || this.FormatTime == TimeFormat.ZeitSekViaKontext)
						hilfszeit = this.SelectedValue.Value.TimeOfDay;

				DateTime result;
				DateTime neueZeit = DateTime.TryParseExact(Value, this.format, null, System.Globalization.DateTimeStyles.None, out result) ? result :
													DateTime.TryParseExact(Value, new string(format.Where(c => !Block.Trennzeichen.Contains(c)).ToArray()), null, System.Globalization.DateTimeStyles.None, out result) ? result :
													DateTime.TryParseExact(Value, new string(format.Replace("yyyy", "yy").Where(c => !Block.Trennzeichen.Contains(c)).ToArray()), null, System.Globalization.DateTimeStyles.None, out result) ? result :
													DateTime.Parse(Value, Thread.CurrentThread.CurrentCulture);

				return this.SetSelectedValue(neueZeit.Add(hilfszeit), true, true);
			}
			catch (Exception ex)
			{
				this.errorProvider.SetError(this, ex.Message);
				return false;
			}
		}
		/// <summary>
		/// Central setter; ErrorProvider decides whether rule violations are shown and return false
		/// or are rethrown. AutoCorrectMinMax clamps an out-of-range value to MinDate or MaxDate,
		/// dropping its time.
		/// </summary>
		public bool SetSelectedValue(DateTime? Wert, bool RaiseContentChanged = true, bool ErrorProvider = false, bool AutoCorrectMinMax = false)
		{
			this.errorProvider.Clear();

			try
			{
				if (Wert == null && !this.AllowNull)
					throw new ArgumentOutOfRangeException(null, Globalization.Sprachtools.Translate("Die Angabe eines Wertes ist obligatorisch."));
				// DateTime.MinValue lies below MinDate, so it becomes null when allowed, otherwise
				// MinDate.
				if (Wert == DateTime.MinValue)
				{
					Wert = Wert?.Date;
					if (Wert < this.MinDate.Date)
						Wert = this.AllowNull ? null : this.MinDate.Date;
				}

				if (Wert?.Date < this.MinDate.Date || Wert?.Date > this.MaxDate.Date)
				{
					if (AutoCorrectMinMax)
						Wert = Misc.Util.Min(Misc.Util.Max(this.MinDate.Date, Wert.Value.Date), this.MaxDate.Date);
					else
						throw new ArgumentOutOfRangeException(null, Globalization.Sprachtools.Translate("Das Datum muss zwischen {0} und {1} liegen.", this.MinDate.ToShortDateString(), this.MaxDate.ToShortDateString()));
				}

				if (this.FormatTime == TimeFormat.None)
					Wert = Wert?.Date;

				// The text is rewritten even when the value is unchanged, which discards unparsed
				// typing (Escape relies on this).
				this.tbZeit.Text = Wert?.ToString(this.format) ?? string.Empty;
				if (this.selectedValue != Wert)
				{
					this.selectedValue = Wert;
					if (RaiseContentChanged) this.ContentChanged?.Invoke(this, EventArgs.Empty);
				}
				return true;
			}
			catch (Exception ex)
			{
				if (ErrorProvider)
				{
					this.errorProvider.SetError(this, ex.Message);
					return false;
				}
				else
				{
					throw;
				}
			}
		}
		/// <summary>
		/// Sets today, clamped into MinDate..MaxDate, plus a preset time. NächsteStunde wraps with
		/// modulo 24, so at 23:xx it gives 0:00 on the same date. Any exception yields false.
		/// </summary>
		public bool SetSelectedValue(TimeDefault DefaultTime, DateDefault DefaultDate = DateDefault.Heute, bool RaiseContentChanged = false)
		{
			DateTime tag = DateTime.Today;
			if (tag > this.MaxDate) tag = this.MaxDate;
			if (tag < this.MinDate) tag = this.MinDate;

			DateTime jetzt = DateTime.Now;
			TimeSpan ts =
				DefaultTime == TimeDefault.NächsteStunde ? new TimeSpan((DateTime.Now.Hour + 1) % 24, 0, 0) :
				DefaultTime == TimeDefault.AktuelleZeit ? new TimeSpan(jetzt.Hour, jetzt.Minute, 0) :
				DefaultTime == TimeDefault.VorMitternacht ? new TimeSpan(23, 59, 0) :
				new TimeSpan(0, 0, 0);

			try
			{
				return this.SetSelectedValue(tag.Date.Add(ts), RaiseContentChanged);
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Widens the calendar button to 30 pixels and moves it left by the same amount so its
		/// right edge stays put; a 20-pixel button at x 83 becomes 30 pixels at x 73.
		/// </summary>
		public void SetToucheingabe()
		{
			int diff = 30 - this.buKalender.Width;
			this.buKalender.Width = this.buKalender.Width + diff;
			this.buKalender.Location = new Point(this.buKalender.Location.X - diff, this.buKalender.Location.Y);
			this.buKalender.ImageAlign = ContentAlignment.MiddleCenter;
		}
		/// <summary>
		/// Creates the popup on first use or after it was disposed and wires its handlers once per
		/// instance; a picked day keeps the current time of day. Typed text is committed first, and
		/// an invalid entry prevents opening.
		/// </summary>
		public void ShowKalender()
		{
			if (this.kalenderForm == null || this.kalenderForm.IsDisposed)
			{
				this.kalenderForm = new KalenderForm();
				if (this.Parent != null) this.Parent.Disposed += (sender, e) => this.kalenderForm.Close();
				this.Leave += (sender, e) => this.kalenderForm.Hide();
				this.tbZeit.GotFocus += (sender, e) => this.kalenderForm.Hide();
				this.kalenderForm.SelectedValueChanged += (sender, e) =>
				{
					DateTime tag = this.kalenderForm.SelectedValue.Date;
					var zeit = this.SelectedValue ?? default(DateTime);
					this.SetSelectedValue(tag.Add(zeit.TimeOfDay), true, true);
				};
			}

			if (!this.SetSelectedValue(this.tbZeit.Text)) return;

			this.kalenderForm.FenvitoMonthCalendar.MinDate = MinKalenderDate;
			this.kalenderForm.FenvitoMonthCalendar.MaxDate = MaxDate;
			this.kalenderForm.Show(this, this.SelectedValue, this.PointToScreen(new Point(0, this.Height)));
		}
		/// <summary>
		/// Runs the same check as validation directly, returning false when the text cannot be
		/// parsed.
		/// </summary>
		public bool ValidateAndAcceptChanges()
		{
			var ev = new CancelEventArgs();
			this.OnValidating(ev);
			return !ev.Cancel;
		}

		private void buKalender_Click(object sender, EventArgs e) { this.ShowKalender(); }
		/// <summary>
		/// A protected control keeps its value without parsing.
		/// </summary>
		protected override void OnValidating(CancelEventArgs e)
		{
			if (!this.isProtected && !this.SetSelectedValue(this.tbZeit.Text))
				e.Cancel = true;
			base.OnValidating(e);
		}
		/// <summary>
		/// F3/F4 open the calendar and Escape reverts the text to the stored value; these are
		/// ignored when protected, while block navigation and stepping still run.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (!this.Protected)
			{
				if (keyData == Keys.F3 || keyData == Keys.F4) { this.ShowKalender(); return true; }
				if (keyData == Keys.Escape) { this.tbZeit.Select(); this.SetSelectedValue(this.SelectedValue, true, true); return true; }
			}

			// Left and Right wrap around, so Left on the first block selects the last.
			if (keyData == Keys.Left) { var block = this.GetSelectedBlock(out List<Block> blocks); this.SelectBlock(blocks[block.BlockIndex == 0 ? blocks.Count - 1 : block.BlockIndex - 1]); return true; }
			if (keyData == Keys.Right) { var block = this.GetSelectedBlock(out List<Block> blocks); this.SelectBlock(blocks[block.BlockIndex == blocks.Count - 1 ? 0 : block.BlockIndex + 1]); return true; }
			if (keyData == Keys.Up) { this.AddToSelectedBlock(1); return true; }
			if (keyData == Keys.Down) { this.AddToSelectedBlock(-1); return true; }
			if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.NaechstesSteuerelement)) { GuiTools.Next(this); return true; }
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// A typed separator is swallowed while a block is selected; once the text has as many
		/// blocks as the format it jumps to the next block instead of being inserted, otherwise it
		/// is typed normally.
		/// </summary>
		private void tbZeit_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (Block.Trennzeichen.Contains(e.KeyChar))
			{
				var block = this.GetSelectedBlock(out List<Block> blocks);
				if (this.tbZeit.SelectionLength > 0) { e.Handled = true; return; }
				if (blocks.Count == this.formatBlocks.Count)
				{
					this.SelectBlock(blocks[block.BlockIndex == blocks.Count - 1 ? 0 : block.BlockIndex + 1]);
					e.Handled = true;
				}
			}
		}
		/// <summary>
		/// Clicking selects the whole block under the caret; MouseUp repeats this so the selection
		/// left after the click is still a whole block.
		/// </summary>
		private void tbZeit_MouseDown(object sender, MouseEventArgs e)
		{
			this.Focus();
			if (e.Button == MouseButtons.Left)
				this.SelectBlock(this.GetSelectedBlock(out List<Block> ignored));
		}
		private void tbZeit_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
				this.SelectBlock(this.GetSelectedBlock(out List<Block> ignored));
		}
		private void tbZeit_TextChanged(object sender, EventArgs e)
		{
			// Springe bei Texteingabe zum nächsten Block
			try
			{
				Block block = this.GetSelectedBlock(out List<Block> blocks);
				// Advances only when the text has the format's block count, the caret sits at the
				// block end and the block has reached the format block's length, e.g. after the
				// second digit of a dd block.
				if (blocks.Count == this.formatBlocks.Count &&
					this.tbZeit?.SelectionStart == block.StartIndex + block.TextPart.Length &&
					this.tbZeit?.SelectionStart == block.StartIndex + this.formatBlocks[block.BlockIndex].TextPart.Length)
					this.SelectBlock(blocks[block.BlockIndex == blocks.Count - 1 ? 0 : block.BlockIndex + 1]);
			}
			catch { }
		}
		/// <summary>
		/// Ignored while protected, while the calendar is visible or when the text box lacks focus;
		/// each event steps by one regardless of Delta's size.
		/// </summary>
		private void this_MouseWheel(object sender, MouseEventArgs e)
		{
			if (this.Protected || (this.kalenderForm?.Visible ?? false) || !this.tbZeit.Focused) return;
			if (e.Delta > 0) this.AddToSelectedBlock(1);
			else this.AddToSelectedBlock(-1);
		}

		private void ZephirDateTimePicker_Enter(object sender, EventArgs e)
		{
			// Entering the control selects the first block.
			this.SelectBlock(Block.Parse(this.tbZeit.Text)[0]);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.errorProvider = new ErrorProvider(this.components);
			this.buKalender = new Button();
			this.pBorderLeft = new Panel();
			this.pBorderBottom = new Panel();
			this.pBorderTop = new Panel();
			this.pBorderRight = new Panel();
			this.tbZeit = new ZephirTextBox();
			((ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// buKalender
			// 
			this.buKalender.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right)));
			this.buKalender.BackgroundImageLayout = ImageLayout.Stretch;
			this.buKalender.Image = Forms.Properties.Resources.Search2;
			this.buKalender.ImageAlign = ContentAlignment.MiddleRight;
			this.buKalender.Location = new Point(83, -1);
			this.buKalender.Name = "buKalender";
			this.buKalender.Size = new Size(20, 23);
			this.buKalender.TabIndex = 2;
			this.buKalender.TabStop = false;
			this.buKalender.Click += new EventHandler(this.buKalender_Click);
			// 
			// pBorderLeft
			// 
			this.pBorderLeft.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
			this.pBorderLeft.BackColor = SystemColors.ControlDark;
			this.pBorderLeft.Location = new Point(0, 0);
			this.pBorderLeft.Name = "pBorderLeft";
			this.pBorderLeft.Size = new Size(1, 21);
			this.pBorderLeft.TabIndex = 3;
			// 
			// pBorderBottom
			// 
			this.pBorderBottom.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
			this.pBorderBottom.BackColor = SystemColors.ControlDark;
			this.pBorderBottom.Location = new Point(1, 20);
			this.pBorderBottom.Name = "pBorderBottom";
			this.pBorderBottom.Size = new Size(100, 1);
			this.pBorderBottom.TabIndex = 4;
			// 
			// pBorderTop
			// 
			this.pBorderTop.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.pBorderTop.BackColor = SystemColors.ControlDark;
			this.pBorderTop.Location = new Point(1, 0);
			this.pBorderTop.Name = "pBorderTop";
			this.pBorderTop.Size = new Size(100, 1);
			this.pBorderTop.TabIndex = 4;
			// 
			// pBorderRight
			// 
			this.pBorderRight.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right)));
			this.pBorderRight.BackColor = SystemColors.ControlDark;
			this.pBorderRight.Location = new Point(101, 0);
			this.pBorderRight.Name = "pBorderRight";
			this.pBorderRight.Size = new Size(1, 21);
			this.pBorderRight.TabIndex = 4;
			// 
			// tbZeit
			// 
			this.tbZeit.ContextMenuReadOnly = false;
			this.tbZeit.Dock = DockStyle.Fill;
			this.tbZeit.EnableProcessCmdKey = true;
			this.tbZeit.FireDirtyOn = true;
			this.tbZeit.ForeColor = SystemColors.ControlText;
			this.tbZeit.Location = new Point(0, 0);
			this.tbZeit.MaxLength = 32767;
			this.tbZeit.Name = "tbZeit";
			this.tbZeit.Size = new Size(102, 21);
			this.tbZeit.TabIndex = 1;
			this.tbZeit.TabStop = false;
			this.tbZeit.Text = "10.10.2022";
			this.tbZeit.TextChanged += new EventHandler(this.tbZeit_TextChanged);
			this.tbZeit.KeyPress += new KeyPressEventHandler(this.tbZeit_KeyPress);
			this.tbZeit.MouseDown += new MouseEventHandler(this.tbZeit_MouseDown);
			this.tbZeit.MouseUp += new MouseEventHandler(this.tbZeit_MouseUp);
			// 
			// ZephirDateTimePicker
			// 
			this.Controls.Add(this.pBorderBottom);
			this.Controls.Add(this.pBorderTop);
			this.Controls.Add(this.pBorderRight);
			this.Controls.Add(this.pBorderLeft);
			this.Controls.Add(this.buKalender);
			this.Controls.Add(this.tbZeit);
			this.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
			this.Name = "ZephirDateTimePicker";
			this.Size = new Size(102, 21);
			this.Enter += new EventHandler(this.ZephirDateTimePicker_Enter);
			((ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// One value part plus the separators that follow it. Parse("12:05") yields block 0 with
		/// TextPart 12, Trenner ':' at start 0, and block 1 with TextPart 05 at start 3; empty text
		/// yields one empty block.
		/// </summary>
		private class Block
		{
			public static readonly char[] Trennzeichen = new char[] { '.', '/', '\\', '_', ':', ',', ';' ,'-', ' ' };

			public static Block GetBlock(List<Block> Blocks, int TextIndex)
			{
				return Blocks.Where(w=>w.StartIndex <= TextIndex && w.EndIndex >= TextIndex).FirstOrDefault() ?? Blocks.Last();
			}
			public static List<Block> Parse(string Text)
			{
				Text = Text ?? string.Empty;
				var blocks = new List<Block>() { new Block(0, 0) };
				for (int i = 0; i < Text.Length; i++)
				{
					if (Trennzeichen.Contains(Text[i]))
					{
						blocks[blocks.Count - 1].Trenner += Text[i].ToString();
					}
					else
					{
						// A new block starts only after the current one has separators, so
						// consecutive separators join one Trenner and leading separators attach to
						// block 0.
						if (blocks[blocks.Count - 1].Trenner.Length > 0)
							blocks.Add(new Block(blocks.Count, i));

						blocks[blocks.Count - 1].TextPart += Text[i].ToString();
					}
				}

				return blocks;
			}

			public Block(int PartIndex, int StartIndex)
			{
				this.StartIndex = StartIndex;
				this.BlockIndex = PartIndex;
			}

			public int BlockIndex { get; }
			/// <summary>
			/// Last index covered including separators; for an empty block this is StartIndex minus
			/// one, so it matches no caret position.
			/// </summary>
			public int EndIndex { get { return this.StartIndex + this.TextPart.Length + this.Trenner.Length - 1; } }
			public int StartIndex { get; }

			public string TextPart { get; set; } = string.Empty;
			public string Trenner { get; set; } = string.Empty;
		}
	}
}
