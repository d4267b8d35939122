/*
 * Lets the user pick a docking edge with four radio buttons set around a framed label. Checks from
 * the user and assignments to SelectedBorder both pass through SetDockingBorder. SetDockingBorder
 * compares the new edge with _previous and raises SelectedBorderChanged only when the edge
 * differs. The getter reads the edge back from whichever button is checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daten._Enumerationen.Benutzer;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Forms._BaseControls;

/// <summary>
/// Four radio buttons around a label pick the screen edge to dock to; SelectedBorderChanged fires
/// only when the edge actually changes.
/// </summary>
public class DockingBorderChooser : UserControl
{
	/// <summary>
	/// Raised synchronously from SetDockingBorder after _previous has been updated, so handlers
	/// reading SelectedBorder see the new edge.
	/// </summary>
	public event EventHandler SelectedBorderChanged;

	private string _text = Sprachtools.Translate("Seite zum Auto-Andocken auswählen");

	/// <summary>
	/// Holds the last edge that was reported. It is compared with each new edge in
	/// SetDockingBorder.
	/// </summary>
	private DockingBorder _previous;
	#region Designer

	private System.ComponentModel.IContainer components = null;
	private ZephirRadioButton radioBorderLinks;
	private ZephirRadioButton radioBorderOben;
	private ZephirRadioButton radioBorderRechts;
	private ZephirRadioButton radioBorderUnten;
	private System.Windows.Forms.Label label1;

	#endregion

	public DockingBorderChooser()
	{
		this.InitializeComponent();

		// Without a current user, as in the designer, no default edge or size is applied.
		if (User.Current == null) return;

		// Any event raised here reaches no handler, since nothing can subscribe before the
		// constructor returns.
		this.SelectedBorder = DockingBorder.Bottom;
		// The starting edge is recorded so setting it does not count as a change.
		this._previous = this.SelectedBorder;
		// Replaces the 199 x 124 size from InitializeComponent, but only when a user is present.
		this.Size = new Size(197, 122);
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public DockingBorder SelectedBorder
	{
		get => GetDockingBorder();
		set => SetDockingBorder(value);
	}

	public string Text
	{
		get => _text;
		// Updates the field and mirrors the value into the label.
		set
		{
			_text = value;
			label1.Text = value;
		}
	}

	/// <summary>
	/// When no button is checked the bottom edge is reported.
	/// </summary>
	private DockingBorder GetDockingBorder()
	{
		if (radioBorderRechts.Checked) return DockingBorder.Right;
		if (radioBorderLinks.Checked) return DockingBorder.Left;
		if (radioBorderOben.Checked) return DockingBorder.Top;
		return DockingBorder.Bottom;
	}

	/// <summary>
	/// When code assigns Top while Bottom is checked, checking Top raises CheckedChanged. That
	/// calls this method again with Top, which fires the event and sets _previous. The outer call
	/// then finds Top equal to _previous and fires nothing more.
	/// </summary>
	private void SetDockingBorder(DockingBorder Grenze)
	{
		DockingBorder current;

		switch (Grenze)
		{
			case DockingBorder.Left:
				radioBorderLinks.Checked = true;
				current = DockingBorder.Left;
				break;

			case DockingBorder.Right:
				radioBorderRechts.Checked = true;
				current = DockingBorder.Right;
				break;

			case DockingBorder.Top:
				radioBorderOben.Checked = true;
				current = DockingBorder.Top;
				break;

			case DockingBorder.Bottom:
			// Unknown values fall back to the bottom edge.
			default:
				radioBorderUnten.Checked = true;
				current = DockingBorder.Bottom;
				break;
		}

		// Checking a button raises CheckedChanged, which calls back into this method with the same
		// edge; comparing with _previous keeps the event to a single call.
		if (current != _previous)
		{
			_previous = current;
			SelectedBorderChanged?.Invoke(this, new EventArgs());
		}
	}

	private void radioButton_CheckedChanged(object sender, EventArgs e)
	{
		// Only the newly checked button reacts, since the one losing its check raises
		// CheckedChanged too.
		if (sender is RadioButton rb && rb.Checked)
		{
			if (rb == radioBorderRechts) SetDockingBorder(DockingBorder.Right);
			if (rb == radioBorderLinks) SetDockingBorder(DockingBorder.Left);
			if (rb == radioBorderOben) SetDockingBorder(DockingBorder.Top);
			if (rb == radioBorderUnten) SetDockingBorder(DockingBorder.Bottom);
		}
	}

    #region Component Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// All four buttons share radioButton_CheckedChanged as their handler.
    /// </summary>
    private void InitializeComponent()
    {
        this.radioBorderUnten = new WindowsControlLibrary.BaseControls.ZephirRadioButton();
        this.radioBorderRechts = new WindowsControlLibrary.BaseControls.ZephirRadioButton();
        this.radioBorderOben = new WindowsControlLibrary.BaseControls.ZephirRadioButton();
        this.radioBorderLinks = new WindowsControlLibrary.BaseControls.ZephirRadioButton();
        this.label1 = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // radioBorderUnten
        this.radioBorderUnten.Location = new System.Drawing.Point(92, 104);
        this.radioBorderUnten.Name = "radioBorderUnten";
        this.radioBorderUnten.Size = new System.Drawing.Size(15, 15);
        this.radioBorderUnten.TabIndex = 3;
        this.radioBorderUnten.TabStop = true;
        this.radioBorderUnten.UseVisualStyleBackColor = true;
        this.radioBorderUnten.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
        // radioBorderRechts
        this.radioBorderRechts.Location = new System.Drawing.Point(179, 55);
        this.radioBorderRechts.Name = "radioBorderRechts";
        this.radioBorderRechts.Size = new System.Drawing.Size(15, 15);
        this.radioBorderRechts.TabIndex = 2;
        this.radioBorderRechts.TabStop = true;
        this.radioBorderRechts.UseVisualStyleBackColor = true;
        this.radioBorderRechts.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
        // radioBorderOben
        this.radioBorderOben.Location = new System.Drawing.Point(92, 3);
        this.radioBorderOben.Name = "radioBorderOben";
        this.radioBorderOben.Size = new System.Drawing.Size(15, 15);
        this.radioBorderOben.TabIndex = 1;
        this.radioBorderOben.TabStop = true;
        this.radioBorderOben.UseVisualStyleBackColor = true;
        this.radioBorderOben.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
        // radioBorderLinks
        this.radioBorderLinks.Location = new System.Drawing.Point(3, 55);
        this.radioBorderLinks.Name = "radioBorderLinks";
        this.radioBorderLinks.Size = new System.Drawing.Size(15, 15);
        this.radioBorderLinks.TabIndex = 0;
        this.radioBorderLinks.TabStop = true;
        this.radioBorderLinks.UseVisualStyleBackColor = true;
        this.radioBorderLinks.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
        // label1
        this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.label1.Location = new System.Drawing.Point(24, 21);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(149, 80);
        this.label1.TabIndex = 4;
        this.label1.Text = "Seite zum Andocken auswählen";
        this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // DockingBorderChooser
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.label1);
        this.Controls.Add(this.radioBorderUnten);
        this.Controls.Add(this.radioBorderRechts);
        this.Controls.Add(this.radioBorderOben);
        this.Controls.Add(this.radioBorderLinks);
        this.Name = "DockingBorderChooser";
        this.Size = new System.Drawing.Size(199, 124);
        this.ResumeLayout(false);

	}
    #endregion
}
