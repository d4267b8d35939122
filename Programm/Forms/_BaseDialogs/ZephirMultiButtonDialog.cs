/*
 * Message dialog whose buttons are supplied by callers, each tied to an arbitrary result object.
 * Clicking a button stores its object in ButtonResult and closes the dialog. AddButton only
 * creates and records buttons; they are placed into the bottom panel on Load, so they must be
 * added before the dialog is shown. The base DialogResult is hidden and throws, so callers read
 * ButtonResult instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Misc;

namespace Forms._BaseDialogs;

public class ZephirMultiButtonDialog : ZephirBaseDialog
{
	private IContainer components = null;

	private Label label;

	private Panel panel1;

	private readonly Dictionary<Button, object> buttonZuordnungen = new Dictionary<Button, object>();

	private static readonly Size buttonSize = new Size(127, 40);

	[Obsolete("Bitte für diesen Dialog das ButtonResult statt DialogResult verwenden. DialogResult wird hier nicht mehr verwendet.")]
	public new DialogResult DialogResult => throw new NotImplementedException();

	public object ButtonResult { get; set; }

	public ZephirMultiButtonDialog(string Caption, string Text)
	{
		InitializeComponent();
		if (!Tools.CurrentAnwendung.DesignMode)
		{
			base.Text = Caption;
			label.Text = Text;
			CenterToScreen();
		}
	}

	public void AddButton(string Text, object ButtonResult)
	{
		Button button = new Button
		{
			Text = Text,
			Size = buttonSize,
			Name = Guid.NewGuid().ToString()
		};
		button.Click += delegate
		{
			// The result is looked up through the captured button, so each click returns the
			// object registered together with that button.
			this.ButtonResult = buttonZuordnungen[button];
			Close();
		};
		buttonZuordnungen.Add(button, ButtonResult);
	}

	public void AddButtons(params (string Text, object ButtonResult)[] Buttons)
	{
		foreach (var (text, buttonResult) in Buttons)
		{
			AddButton(text, buttonResult);
		}
	}

	private void ZephirMultiButtonDialog_Load(object sender, EventArgs e)
	{
		int count = buttonZuordnungen.Count;
		// 1 / count is integer division. With one button it is 1, and layout stops for a button
		// narrower than 1. With two or more it is 0, so the check never stops layout. With no
		// buttons, Any never calls the lambda, so no division by zero occurs.
		if (buttonZuordnungen.Any((KeyValuePair<Button, object> b) => b.Key.Width < 1 / count))
		{
			return;
		}
		for (int i = 0; i < buttonZuordnungen.Count; i++)
		{
			var (button, _) = buttonZuordnungen.ElementAt(i);
			// The panel is split into equal columns and each button is centered in its column.
			// Example: width 622, three buttons of width 127. The column is 622/3 = 207, so for i
			// = 1, x = 207 + (207 - 127) * 0.5 = 247. With height 39, y = (int)(-0.5) = 0.
			int num = (int)(panel1.Width * i / count + (panel1.Width / count - button.Width) * 0.5);
			int y = (int)((panel1.Height - button.Height) * 0.5);
			panel1.Controls.Add(button);
			button.Location = new Point(num, y);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		label = new System.Windows.Forms.Label();
		panel1 = new System.Windows.Forms.Panel();
		SuspendLayout();
		label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		label.Location = new System.Drawing.Point(14, 10);
		label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		label.Name = "label";
		label.Size = new System.Drawing.Size(621, 93);
		label.TabIndex = 13;
		label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		panel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		panel1.Location = new System.Drawing.Point(18, 113);
		panel1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
		panel1.Name = "panel1";
		panel1.Size = new System.Drawing.Size(622, 39);
		panel1.TabIndex = 14;
		base.AutoScaleDimensions = new System.Drawing.SizeF(7f, 15f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.ClientSize = new System.Drawing.Size(645, 157);
		base.Controls.Add(panel1);
		base.Controls.Add(label);
		base.FormSize = new System.Drawing.Size(661, 196);
		base.Location = new System.Drawing.Point(0, 0);
		base.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
		base.Name = "ZephirMultiButtonDialog";
		base.ShowIcon = false;
		base.Load += new System.EventHandler(ZephirMultiButtonDialog_Load);
		ResumeLayout(false);
	}
}
