/*
 * Progress dialog with no threading of its own: every setter writes straight to the progress bar
 * or label, so callers must run on the UI thread that owns the form. The cancel button sets the
 * volatile aborted flag and closes the form, and ShowCancelButton switches the form between its
 * two heights.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;


namespace WindowsControlLibrary.SpecialControls.ProgressDialoge;

public class ProgressDialog3_OBSOLETE : ZephirBaseDialog, IProgressDialog3_OBSOLETE
{
	private volatile bool aborted;
	private readonly System.ComponentModel.IContainer components;
	private Button buAbbrechen;
	private bool CancelBtn = true;
	private ZephirLabel label;
	public ProgressBar ProgressBar;

	public ProgressDialog3_OBSOLETE()
	{
		this.InitializeComponent();

		// Without a current user the form keeps its designer caption and default start position
		// instead of being centred.
		if (User.Current == null)
		{
			return;
		}
		Text = "";
		StartPosition = FormStartPosition.CenterScreen;
	}
	public bool Aborted => aborted;

	public bool ShowCancelButton
	{
		get => CancelBtn;
		set
		{
			// Always resizes, even when the value is unchanged.
			buAbbrechen.Visible = value;
			CancelBtn = value;
			SizeForm();
		}
	}
	public void CloseDialog(bool Aborted)
	{
		if (Aborted)
		{
			DialogResult = DialogResult.Cancel;
		}
		else
		{
			DialogResult = DialogResult.OK;
		}
		Close();
	}
	public void Increment(int Val)
	{
		ProgressBar.Increment(Val);
		// Refresh repaints at once, so the bar moves even while the caller keeps the UI thread
		// busy.
		Refresh();
	}
	public void PerformStep()
	{
		ProgressBar.PerformStep();
	}
	public void SetMaximum(int Val)
	{
		ProgressBar.Maximum = Val;
	}
	public void SetMinimum(int Val)
	{
		ProgressBar.Minimum = Val;
	}
	public void SetStep(int Val)
	{
		ProgressBar.Step = Val;
	}
	public void SetText(string Text)
	{
		label.Text = Text;
	}
	public void SetValue(int Val)
	{
		ProgressBar.Value = Val;
	}
	private void SizeForm()
	{
		if (CancelBtn)
		{
			// 110 pixels tall with the button, 82 without, which hides the button row.
			this.Height = 110;
			buAbbrechen.Enabled = true;
		}
		else
		{
			this.Height = 82;
			buAbbrechen.Enabled = false;
		}
		Refresh();
	}
	private void buAbbrechen_Click(object sender, EventArgs e)
	{
		DialogResult = DialogResult.Cancel;
		aborted = true;
		Close();
	}
	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		SizeForm();
	}
	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
	{
		// Every command key other than Return and Tab is reported as handled and dropped.
		if (keyData != Keys.Return && keyData != Keys.Tab)
		{
			return true;
		}
		return base.ProcessCmdKey(ref msg, keyData);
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
		this.ProgressBar = new ProgressBar();
		this.label = new WindowsControlLibrary.BaseControls.ZephirLabel();
		this.buAbbrechen = new Button();
		this.SuspendLayout();
		this.ProgressBar.Anchor = AnchorStyles.Top;
		this.ProgressBar.Location = new Point(8, 44);
		this.ProgressBar.Name = "ProgressBar";
		this.ProgressBar.Size = new Size(588, 20);
		this.ProgressBar.TabIndex = 0;
		this.label.Dock = DockStyle.Top;
		this.label.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel, 0);
		this.label.Location = new Point(0, 0);
		this.label.Name = "label";
		this.label.Size = new Size(604, 40);
		this.label.TabIndex = 1;
		this.label.Text = "Test1\r\nTest2";
		this.label.TextAlign = ContentAlignment.MiddleCenter;
		this.buAbbrechen.Anchor = AnchorStyles.Bottom;
		this.buAbbrechen.Location = new Point(263, 72);
		this.buAbbrechen.Name = "buAbbrechen";
		this.buAbbrechen.Size = new Size(80, 23);
		this.buAbbrechen.TabIndex = 2;
		this.buAbbrechen.Text = "Abbrechen";
		this.buAbbrechen.Click += new EventHandler(this.buAbbrechen_Click);
		this.AutoScaleBaseSize = new Size(6, 14);
		this.ClientSize = new Size(604, 104);
		this.ControlBox = false;
		this.Controls.Add(this.buAbbrechen);
		this.Controls.Add(this.label);
		this.Controls.Add(this.ProgressBar);
		this.Name = "ProgressDialog3";
		this.ResumeLayout(false);

	}
}
