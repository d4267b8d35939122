/*
 * Shows a message-box-style dialog in a small or a big layout, with up to three buttons whose
 * texts are set in code. The constructor builds the chosen layout and maps a MessageBoxButtons
 * value onto five buttons, hiding and disabling the ones it does not use. It then fills in the
 * message, caption and checkbox, sizes the form from the measured label and the desktop DPI, and
 * shifts the buttons to stay centred. SetButtonText depends on unused buttons being disabled to
 * find its target. The stored shownAsBig flag makes later calls (CheckBoxVisible,
 * SetButtonLocation) use the sizes that match the chosen layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.Base;

/// <summary>
///		Dialog with up to 3 buttons with configurable button texts.
///		Supports all combinations of <see cref="MessageBoxButtons"/>
/// </summary>
public class ZephirCustomButtonDlg : ZephirBaseDialog
{
	#region Variables

	/// <summary>
	///     Save the size of the label used for detecting its changes in <see cref="label_Resize" />.
	/// </summary>
	private Size labelCurrentSize;

	/// <summary>
	///     Save whether the dialog is shown as small or big in order to have size and layout calculations for both.
	/// </summary>
	private bool shownAsBig;

	/// <summary>
	/// Starts as true to match the designer, where the checkbox is visible; CheckBoxVisible
	/// compares against this field rather than the control's Visible, which reads false while the
	/// form is not yet shown.
	/// </summary>
	private bool isCheckBoxVisible = true;

	/// <summary>
	/// Base X positions that SetButtonLocation uses for button4 and button5 before it adds the
	/// centring offset.
	/// </summary>
	private const int button4DefaultX = 265;
	private const int button5DefaultX = 375;
	/// <summary>
	/// DPI that counts as 100% scaling, so 120 DPI gives a factor of 1.25 and 144 DPI gives 1.5.
	/// </summary>
	private const float dpi100Prozent = 96;

	// Settings for dialog as big
	private const int bigModeMinHeightWithoutLabel = 154;
	/// <summary>
	/// Also serves as the reference width for the centring offset in the big layout.
	/// </summary>
	private const int bigModeMinWidth = 696;

	// Settings for dialog as small
	private const int minHeightWithoutLabel = 115;
	/// <summary>
	/// Lower bound for the small dialog's width; the offset for a wider form is measured against
	/// 571 instead.
	/// </summary>
	private const int minWidth = 495;

	/// <summary>
	///     Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components;

	/// <summary>
	/// Buttons 1 to 3 carry the three-button sets, button2 alone carries OK, and buttons 4 and 5
	/// carry the two-button sets.
	/// </summary>
	private Button button2;
	private Button button3;
	public Button button5;
	private Button button1;
	public Button button4;
	/// <summary>
	/// Public so callers can reach the checkbox directly; IsCheckboxChecked reads its state.
	/// </summary>
	public CheckBox cbNichtMehrAnzeigen;
	private LinkLabel linklabel;

	#endregion Variables

	#region Constructors

	/// <summary>
	///		Constructor
	/// </summary>
	public ZephirCustomButtonDlg()
	{
		// Builds the small layout only, leaving the designer's placeholder texts and shownAsBig
		// false.
		InitializeComponent();
	}

	/// <summary>
	/// Link.LinkText is expected to appear inside DialogMessage, because only that span of the
	/// message becomes clickable.
	/// </summary>
	public ZephirCustomButtonDlg(bool ShowAsBig, string DialogMessage, string Caption, MessageBoxButtons DisplayedMessageBoxButtons = MessageBoxButtons.OK,
								 string CheckboxCustomText = null, bool IsCheckboxChecked = false, (string LinkText, Action CustomAction)? Link = null)
	{
		// The layout has to be built first, since every later step works on the controls it
		// creates.
		if (ShowAsBig)
		{
			InitializeComponentBig();
		}
		else
		{
			InitializeComponent();
		}

		// Inside the designer, construction stops once the controls exist, so no translation, DPI
		// query or resizing runs.
		if (Tools.CurrentAnwendung.DesignMode)
		{
			return;
		}

		shownAsBig = ShowAsBig;

		// Buttons are configured first, so their visible and enabled state is fixed before the
		// form is measured.
		SetButtonVisibilitiesAndTexts(DisplayedMessageBoxButtons);

		// The size is taken before the text is set. In the small layout, the label's Resize then
		// grows the form by the height the message adds over the designer's size.
		labelCurrentSize = linklabel.Size;
		linklabel.Text = DialogMessage;
		Text = Caption;
		cbNichtMehrAnzeigen.Checked = IsCheckboxChecked;
		// A null checkbox text falls back to the translated default, while an empty string is kept
		// as it is.
		cbNichtMehrAnzeigen.Text = CheckboxCustomText ?? Sprachtools.Translate("Diese Meldung nicht mehr anzeigen.");

		// Calculate size according to text and DPI
		int formCenterXOffset = 0;
		// Example: 120 DPI / 96 gives 1.25.
		float ccDPI100ProzentOffset = GuiTools.GetDesktopDPI(this) / dpi100Prozent;
		if (shownAsBig)
		{
			// Width is the label width plus a 40-pixel margin, at least 696, and is not scaled.
			// Height is scaled: a 22-pixel label at 1.25 gives (154 + 22) * 1.25 = 220.
			Size = new Size(Math.Max(bigModeMinWidth, linklabel.Width + 40),
							Convert.ToInt32((bigModeMinHeightWithoutLabel + linklabel.Height) * ccDPI100ProzentOffset));

			if (Width > bigModeMinWidth)
			{
				// Half of the extra width, so a width of 796 shifts every button 50 pixels right.
				formCenterXOffset = (Width - bigModeMinWidth) / 2;
			}
		}
		else
		{
			// At 100% (the factor rounds to 1.00) the small form keeps its designer size plus the
			// label-Resize adjustment. 97 DPI gives 1.01, so it is already resized here.
			if (Math.Round(ccDPI100ProzentOffset, 2) != 1)
			{
				// Same rule as the big layout, with a 36-pixel margin, a minimum of 495 and (115 +
				// label height) * factor; a width of 671 later gives an offset of (671 - 571) / 2
				// = 50.
				Size = new Size(Math.Max(minWidth, linklabel.Width + 36),
								Convert.ToInt32((minHeightWithoutLabel + linklabel.Height) * ccDPI100ProzentOffset));

				if (Width > minWidth)
				{
					formCenterXOffset = (Width - 571) / 2;
				}
			}
		}

		// Shift the buttons to the fitting position
		if (formCenterXOffset != 0)
		{
			// All five buttons are shifted, hidden ones included, and the offset is added to the
			// position the chosen layout gave them.
			button1.Location = new Point(button1.Location.X + formCenterXOffset, button1.Location.Y);
			button2.Location = new Point(button2.Location.X + formCenterXOffset, button2.Location.Y);
			button3.Location = new Point(button3.Location.X + formCenterXOffset, button3.Location.Y);
			button4.Location = new Point(button4.Location.X + formCenterXOffset, button4.Location.Y);
			button5.Location = new Point(button5.Location.X + formCenterXOffset, button5.Location.Y);
		}

		if (Link.HasValue)
		{
			// IndexOf finds the first occurrence only, so just that span becomes the link.
			int linkTextStart = linklabel.Text.IndexOf(Link.Value.LinkText);
			linklabel.Links.Add(linkTextStart, Link.Value.LinkText.Length);
			// The handler runs for a click on any link in the label. A null CustomAction makes the
			// click do nothing.
			linklabel.LinkClicked +=
				(sender, e) =>
				{
					Link.Value.CustomAction?.Invoke();
				};
		}
	}

	#endregion Constructors

	#region Properties

	/// <summary>
	/// Showing or hiding the checkbox grows or shrinks the form by 30 pixels (big) or 19 pixels
	/// (small) to add or remove its row.
	/// </summary>
	public bool CheckBoxVisible
	{
		get => cbNichtMehrAnzeigen.Visible;
		set
		{
			// Compared against the field so a repeated set with the same value does not resize the
			// form a second time.
			if (isCheckBoxVisible == value)
			{
				return;
			}

			cbNichtMehrAnzeigen.Visible = value;
			isCheckBoxVisible = value;

			if (value)
			{
				Size = new Size(Size.Width, Size.Height + (shownAsBig ? 30 : 19));
			}
			else
			{
				Size = new Size(Size.Width, Size.Height - (shownAsBig ? 30 : 19));
			}
		}
	}

	/// <summary>
	///     Checkbox's state.
	/// </summary>
	public bool IsCheckboxChecked => cbNichtMehrAnzeigen.Checked;

	#endregion Properties

	#region Methods

	/// <summary>
	/// Adds the label's height change since the last call to the form height, then stores the new
	/// size as the reference. Example: label 15 to 45 pixels high, form grows by 30.
	/// </summary>
	private void AdjustFormHeightDynamically()
	{
		// With empty text the reference size is not updated, so the next non-empty text is
		// measured against the last stored size.
		if (linklabel.Text == string.Empty)
		{
			return;
		}

		int heightDifference = linklabel.Height - labelCurrentSize.Height;
		Size = new Size(Width, Height + heightDifference);
		labelCurrentSize = linklabel.Size;
	}

	/// <summary>
	///     Set the position of <see cref="button4"/> and <see cref="button5"/>.
	/// </summary>
	/// <param name="Position"></param>
	public void SetButtonLocation(Point Position)
	{
		// The offset is computed the same way as in the constructor, from the form's current
		// Width.
		int formCenterXOffset = 0;
		if (shownAsBig)
		{
			if (Width > bigModeMinWidth)
			{
				formCenterXOffset = (Width - bigModeMinWidth) / 2;
			}
		}
		else
		{
			if (Width > minWidth)
			{
				formCenterXOffset = (Width - 571) / 2;
			}
		}

		// Both buttons are forced to 90x25 whatever the layout, Y comes from Position, and
		// Position.X is not used.
		button4.Size = new Size(90, 25);
		button5.Size = button4.Size;
		button4.Location = new Point(button4DefaultX + formCenterXOffset, Position.Y);
		button5.Location = new Point(button5DefaultX + formCenterXOffset, Position.Y);
	}

	/// <summary>
	///     Sets the text of a specific Button.
	/// </summary>
	/// <param name="DialogResult">Specifies the button to change.</param>
	/// <param name="ButtonText">New Text for the button.</param>
	public void SetButtonText(DialogResult DialogResult, string ButtonText)
	{
		// Only enabled buttons are considered, in the order 1 to 5, and the first with a matching
		// DialogResult gets the text; if none matches, nothing changes.
		if (button1.Enabled && button1.DialogResult == DialogResult)
		{
			button1.Text = ButtonText;
		}
		else if (button2.Enabled && button2.DialogResult == DialogResult)
		{
			button2.Text = ButtonText;
		}
		else if (button3.Enabled && button3.DialogResult == DialogResult)
		{
			button3.Text = ButtonText;
		}
		else if (button4.Enabled && button4.DialogResult == DialogResult)
		{
			button4.Text = ButtonText;
		}
		else if (button5.Enabled && button5.DialogResult == DialogResult)
		{
			button5.Text = ButtonText;
		}
	}

	/// <summary>
	///     Sets the button's visiblities and texts in dependency of the given <see cref="MessageBoxButtons" />.
	/// </summary>
	/// <param name="DisplayedMessageBoxButtons">The <see cref="MessageBoxButtons" /> to show.</param>
	public void SetButtonVisibilitiesAndTexts(MessageBoxButtons DisplayedMessageBoxButtons)
	{
		// Each case only hides and disables buttons and never re-enables any, so a second call
		// with a different set leaves earlier hidden buttons hidden.
		switch (DisplayedMessageBoxButtons)
		{
			case MessageBoxButtons.AbortRetryIgnore:
				button1.DialogResult = DialogResult.Abort;
				button1.Text = Sprachtools.Translate("Abbrechen");

				button2.DialogResult = DialogResult.Retry;
				button2.Text = Sprachtools.Translate("Wiederholen");

				button3.DialogResult = DialogResult.Ignore;
				button3.Text = Sprachtools.Translate("Ignorieren");

				button4.Visible = false;
				button4.Enabled = false;

				button5.Visible = false;
				button5.Enabled = false;
				break;

			// OK alone uses the middle button2 of the three-button row.
			case MessageBoxButtons.OK:
				button2.DialogResult = DialogResult.OK;
				button2.Text = Sprachtools.Translate("OK");

				button1.Visible = false;
				button1.Enabled = false;

				button3.Visible = false;
				button3.Enabled = false;

				button4.Visible = false;
				button4.Enabled = false;

				button5.Visible = false;
				button5.Enabled = false;
				break;

			// The two-button sets use button4 and button5, which sit between the three-button
			// positions.
			case MessageBoxButtons.OKCancel:
				button4.DialogResult = DialogResult.OK;
				button4.Text = Sprachtools.Translate("OK");

				button5.DialogResult = DialogResult.Cancel;
				button5.Text = Sprachtools.Translate("Abbrechen");

				button1.Visible = false;
				button1.Enabled = false;

				button2.Visible = false;
				button2.Enabled = false;

				button3.Visible = false;
				button3.Enabled = false;
				break;

			case MessageBoxButtons.RetryCancel:
				button4.DialogResult = DialogResult.Retry;
				button4.Text = Sprachtools.Translate("Wiederholen");

				button5.DialogResult = DialogResult.Cancel;
				button5.Text = Sprachtools.Translate("Abbrechen");

				button1.Visible = false;
				button1.Enabled = false;

				button2.Visible = false;
				button2.Enabled = false;

				button3.Visible = false;
				button3.Enabled = false;
				break;

			case MessageBoxButtons.YesNo:
				button4.DialogResult = DialogResult.Yes;
				button4.Text = Sprachtools.S_Ja;

				button5.DialogResult = DialogResult.No;
				button5.Text = Sprachtools.S_Nein;

				button1.Visible = false;
				button1.Enabled = false;

				button2.Visible = false;
				button2.Enabled = false;

				button3.Visible = false;
				button3.Enabled = false;
				break;

			// Covers YesNoCancel and any value not listed above.
			default:
				button1.DialogResult = DialogResult.Yes;
				button1.Text = Sprachtools.S_Ja;

				button2.DialogResult = DialogResult.No;
				button2.Text = Sprachtools.S_Nein;

				button3.DialogResult = DialogResult.Cancel;
				button3.Text = Sprachtools.Translate("Abbrechen");

				button4.Visible = false;
				button4.Enabled = false;

				button5.Visible = false;
				button5.Enabled = false;
				break;
		}
	}

	/// <summary>
	///     Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	#endregion Methods

	#region Events

	/// <summary>
	///     Resize the dialog if the height of <see cref="linklabel" /> has changed.
	/// </summary>
	private void label_Resize(object sender, EventArgs e)
	{
		// Hooked up only in the small layout, so the big layout never resizes from label changes.
		AdjustFormHeightDynamically();
	}

	#endregion Events

	#region Designer generated code

	/// <summary>
	///     Required method for Designer support - do not modify
	///     the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZephirCustomButtonDlg));
		button2 = new Button();
		button3 = new Button();
		button5 = new Button();
		button1 = new Button();
		button4 = new Button();
		cbNichtMehrAnzeigen = new CheckBox();
		linklabel = new LinkLabel();
		SuspendLayout();
		//
		// button2
		//
		button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		button2.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
		button2.Location = new Point(268, 87);
		button2.Name = "button2";
		button2.Size = new Size(127, 27);
		button2.TabIndex = 1;
		button2.Text = "button2";
		button2.UseVisualStyleBackColor = true;
		//
		// button3
		//
		button3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		button3.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
		button3.Location = new Point(445, 87);
		button3.Name = "button3";
		button3.Size = new Size(127, 27);
		button3.TabIndex = 2;
		button3.Text = "button3";
		button3.UseVisualStyleBackColor = true;
		//
		// button5
		//
		button5.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		button5.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
		button5.Location = new Point(444, 87);
		button5.Name = "button5";
		button5.Size = new Size(127, 27);
		button5.TabIndex = 4;
		button5.Text = "button5";
		button5.UseVisualStyleBackColor = true;
		//
		// button1
		//
		button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		button1.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
		button1.Location = new Point(92, 87);
		button1.Name = "button1";
		button1.Size = new Size(127, 27);
		button1.TabIndex = 0;
		button1.Text = "button1";
		button1.UseVisualStyleBackColor = true;
		//
		// button4
		//
		button4.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		button4.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
		button4.Location = new Point(268, 87);
		button4.Name = "button4";
		button4.Size = new Size(127, 27);
		button4.TabIndex = 3;
		button4.Text = "button4";
		button4.UseVisualStyleBackColor = true;
		//
		// cbNichtMehrAnzeigen
		//
		cbNichtMehrAnzeigen.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		cbNichtMehrAnzeigen.AutoSize = true;
		cbNichtMehrAnzeigen.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
		cbNichtMehrAnzeigen.Location = new Point(12, 62);
		cbNichtMehrAnzeigen.Name = "cbNichtMehrAnzeigen";
		cbNichtMehrAnzeigen.Size = new Size(226, 19);
		cbNichtMehrAnzeigen.TabIndex = 5;
		cbNichtMehrAnzeigen.Text = "Diese Meldung nicht mehr anzeigen.";
		cbNichtMehrAnzeigen.UseVisualStyleBackColor = true;
		//
		// linklabel
		//
		linklabel.AutoSize = true;
		linklabel.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
		linklabel.Location = new Point(12, 9);
		linklabel.Name = "label";
		linklabel.Size = new Size(41, 15);
		linklabel.TabIndex = 6;
		linklabel.Text = "label1";
		linklabel.TextAlign = ContentAlignment.MiddleLeft;
		linklabel.Resize += new EventHandler(label_Resize);
		//
		// ZephirCustomButtonDlg
		//
		AutoScaleDimensions = new SizeF(7F, 15F);
		AutoScaleMode = AutoScaleMode.Font;
		AutoSize = true;
		ClientSize = new Size(663, 125);
		ControlBox = false;
		Controls.Add(linklabel);
		Controls.Add(button5);
		Controls.Add(button4);
		Controls.Add(button3);
		Controls.Add(button2);
		Controls.Add(button1);
		Controls.Add(cbNichtMehrAnzeigen);
		FormBorderStyle = FormBorderStyle.FixedSingle;
		FormSize = new Size(679, 164);
		Icon = (Icon)resources.GetObject("$this.Icon");
		Location = new Point(0, 0);
		Name = "ZephirCustomButtonDlg";
		Text = "Hinweis";
		TopMost = true;
		ResumeLayout(false);
		PerformLayout();
	}

	/// <summary>
	///     Layout of the dialog shown as big.
	/// </summary>
	private void InitializeComponentBig()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZephirCustomButtonDlg));
		button1 = new Button();
		button2 = new Button();
		button3 = new Button();
		button4 = new Button();
		button5 = new Button();
		cbNichtMehrAnzeigen = new CheckBox();
		linklabel = new LinkLabel();
		SuspendLayout();
		//
		// button2
		//
		button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		// The big layout sizes its fonts at 14.25 points, while the small one uses 12 pixels.
		button2.Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
		button2.Location = new Point(272, 90);
		button2.Name = "button2";
		button2.Size = new Size(144, 47);
		button2.TabIndex = 1;
		button2.Text = "button2";
		button2.UseVisualStyleBackColor = true;
		//
		// button3
		//
		button3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		button3.Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
		button3.Location = new Point(432, 90);
		button3.Name = "button3";
		button3.Size = new Size(144, 47);
		button3.TabIndex = 2;
		button3.Text = "button3";
		button3.UseVisualStyleBackColor = true;
		//
		// button5
		//
		button5.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		button5.Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
		button5.Location = new Point(352, 90);
		button5.Name = "button5";
		button5.Size = new Size(136, 47);
		button5.TabIndex = 4;
		button5.Text = "button5";
		button5.UseVisualStyleBackColor = true;
		//
		// button1
		//
		button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		button1.Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
		// Buttons 1 to 3 sit at 112, 272 and 432, each 144 wide with 16-pixel gaps, centred on X
		// 344 in a 690-wide client area.
		button1.Location = new Point(112, 90);
		button1.Name = "button1";
		button1.Size = new Size(144, 47);
		button1.TabIndex = 0;
		button1.Text = "button1";
		button1.UseVisualStyleBackColor = true;
		//
		// button4
		//
		button4.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		button4.Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
		// Buttons 4 and 5 (200 and 352, each 136 wide, 16-pixel gap) span 200 to 488, the same
		// centre as the three-button row.
		button4.Location = new Point(200, 90);
		button4.Name = "button4";
		button4.Size = new Size(136, 47);
		button4.TabIndex = 3;
		button4.Text = "button4";
		button4.UseVisualStyleBackColor = true;
		//
		// cbNichtMehrAnzeigen
		//
		cbNichtMehrAnzeigen.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		cbNichtMehrAnzeigen.AutoSize = true;
		cbNichtMehrAnzeigen.Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
		cbNichtMehrAnzeigen.Location = new Point(16, 50);
		cbNichtMehrAnzeigen.Name = "cbNichtMehrAnzeigen";
		cbNichtMehrAnzeigen.Size = new Size(334, 26);
		cbNichtMehrAnzeigen.TabIndex = 5;
		// The checkbox text is translated here, though the constructor overwrites it with the
		// caller's text or the translated default.
		cbNichtMehrAnzeigen.Text = Sprachtools.Translate("Diese Meldung nicht mehr anzeigen.");
		cbNichtMehrAnzeigen.UseVisualStyleBackColor = true;
		//
		// linklabel
		//
		linklabel.AutoSize = true;
		linklabel.Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
		linklabel.Location = new Point(16, 16);
		linklabel.Name = "label";
		linklabel.Size = new Size(66, 22);
		linklabel.TabIndex = 6;
		// No Resize handler is attached in this layout, so the form height comes only from the
		// constructor's calculation.
		linklabel.Text = "label1 ";
		//
		// ZephirCustomButtonDlg
		//
		AutoScaleDimensions = new SizeF(6F, 13F);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(690, 151);
		ControlBox = false;
		Controls.Add(linklabel);
		Controls.Add(cbNichtMehrAnzeigen);
		Controls.Add(button5);
		Controls.Add(button4);
		Controls.Add(button3);
		Controls.Add(button2);
		Controls.Add(button1);
		Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
		FormBorderStyle = FormBorderStyle.FixedSingle;
		Icon = (Icon)resources.GetObject("$this.Icon");
		Name = "ZephirNichtMehrAnzeigenDlg";
		Text = Sprachtools.Translate("Hinweis");
		TopMost = true;
		ResumeLayout(false);
		PerformLayout();
	}

	#endregion Designer generated code
}
