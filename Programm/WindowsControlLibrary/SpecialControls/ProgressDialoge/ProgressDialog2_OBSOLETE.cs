#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;

#endregion

namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
{
/// <summary>
/// Summary description for ProgressDialog.
/// </summary>
public class ProgressDialog2_OBSOLETE: System.Windows.Forms.Form
{
public System.Windows.Forms.ProgressBar ProgressBar;

/// <summary>
/// Required designer variable.
/// </summary>
private System.ComponentModel.Container components = null;

private System.Windows.Forms.Label label;
/// <summary>
/// Lets StartProgressbar be marshalled through Invoke together with its arguments.
/// </summary>
private delegate void StartProgressbarDelegate(string Text, int X, int Y);

[DllImport("USER32.DLL", EntryPoint = "SetForegroundWindow")]
private static extern bool SetForegroundWindow(IntPtr HWnd);

/// <summary>
/// Parent aus dem das Dialog aufgerufen wird.
/// </summary>
/// <param name="Parent">die referenz auf die aufrufende klasse to update the progress dialog</param>
/// <param name="Text">Text to display initially on the form
/// </param>
public ProgressDialog2_OBSOLETE(ProgressDialogAsync_OBSOLETE Parent, string Text)
  {
	//
	// Required for Windows Form Designer support
	//
  InitializeComponent();

  if (User.Current==null) return;

    this.label.Text = Text;

  SprachtoolsHelper.ControlÜbersetzen(this);
  }// public ProgressDialog2_OBSOLETE(ProgressDialogAsync_OBSOLETE Parent, string Text)

/// <summary>
/// Defer to the DoShowHide member to set-up the progressbar values
/// </summary>
/// <param name="Text">Text to display initially on the form
/// </param>
public ProgressDialog2_OBSOLETE(string Text)
  {
  //
  // Required for Windows Form Designer support
  //
  InitializeComponent();

  if (User.Current==null) return;

  this.label.Text = Text;

  SprachtoolsHelper.ControlÜbersetzen(this);
  }// public ProgressDialog2_OBSOLETE(string Text)


// Public interface
public void DoClose()
      {
      // Invoke runs Close on the thread that owns the form and blocks the caller until it returns.
      if(this.InvokeRequired)
                Invoke(new MethodInvoker(Close));
      else
                Close();
      } // End of DoClose
		
/// <summary>
/// Closes first, then brings the given window to the front. A zero handle skips that step, and
/// errors from the native call are swallowed.
/// </summary>
public void DoClose(System.IntPtr Handle)
{
    this.DoClose();
    try
    {
        if (!Handle.Equals(System.IntPtr.Zero))
        {
            ProgressDialog2_OBSOLETE.SetForegroundWindow(Handle);
        }
    }
    catch
    {
    }
} // End of DoClose

/// <summary>
/// A negative X hides the dialog by moving it off screen, and Text and Y are then ignored.
/// Otherwise the message is shown at X, Y with the bar reset to 0.
/// </summary>
public void DoShowHide(string Text, int X, int Y)
      {
      if(this.InvokeRequired)
                {
                if(X < 0)
                    Invoke(new MethodInvoker(SuspendProgressbar));
                else
                    Invoke(new StartProgressbarDelegate(StartProgressbar), new object[] {Text, X, Y});
                }
      else
                {
                if(X < 0)
                            SuspendProgressbar();
                else
                            StartProgressbar(Text, X, Y);
                }
      } // End of DoShowHide

/// <summary>
/// Can be called from any thread; each call advances the bar by one step.
/// </summary>
public void DoUpdate()
      {
      if(this.InvokeRequired)
                Invoke(new MethodInvoker(UpdateInternal));
      else
                UpdateInternal();
      } // End of DoUpdate

/// <param name="Text"></param>
/// <param name="X"></param>
/// <param name="Y"></param>
private void StartProgressbar(string Text, int X, int Y)
      {
      // Update the different settings for the progressbar
      this.label.Text=Text;
      this.ProgressBar.Value = 0;
      this.Location = new Point(X, Y);
      // Refresh repaints at once instead of waiting for the message loop, which a caller busy on
      // the UI thread would not run.
      this.Refresh();
      }// private void StartProgressbar(string Text, int X, int Y)

private void SuspendProgressbar()
      {
      // The window stays open but off screen. A negative X is the marker UpdateInternal uses to
      // skip steps, and DoShowHide never places the dialog at a negative X.
      this.Location = new Point(-1000, -1000);
      this.Refresh();
      }// private void SuspendProgressbar()

private void UpdateInternal()
      {
      // If the progressbar is not within the screen just return
      if(this.Location.X < 0)
                return;

      // The bar wraps around. With the default range 0 to 100 and step 10, a full bar drops to 0
      // and then steps to 10, so progress cycles without end.
      this.ProgressBar.Value = this.ProgressBar.Value >= this.ProgressBar.Maximum ? 0 : ProgressBar.Value;
      this.ProgressBar.PerformStep();
      this.Refresh();
      }// private void UpdateInternal()
/// <summary>
/// Clean up any resources being used.
/// </summary>
protected override void Dispose( bool disposing )
	{
	if( disposing )
		{
		if (components != null)
			{
			components.Dispose();
			}
		}
	base.Dispose( disposing );
	}// protected override void Dispose( bool disposing )

#region Windows Form Designer generated code
/// <summary>
/// Required method for Designer support - do not modify
/// the contents of this method with the code editor.
/// </summary>
private void InitializeComponent()
	{
		this.ProgressBar = new System.Windows.Forms.ProgressBar();
		this.label = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// ProgressBar
		this.ProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
		this.ProgressBar.Location = new System.Drawing.Point(7, 42);
		this.ProgressBar.Name = "ProgressBar";
		this.ProgressBar.Size = new System.Drawing.Size(261, 15);
		this.ProgressBar.TabIndex = 0;

		// label
		this.label.Dock = System.Windows.Forms.DockStyle.Top;
		this.label.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));

		this.label.Location = new System.Drawing.Point(0, 0);
		this.label.Name = "label";
		this.label.Size = new System.Drawing.Size(274, 37);
		this.label.TabIndex = 1;
		this.label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		// ProgressDialog2
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(274, 95);
		this.ControlBox = false;
        this.Controls.Add(this.label);
        this.Controls.Add(this.ProgressBar);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
    this.Name = "ProgressDialog2";
    this.ShowInTaskbar = false;
    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
    this.TopMost = true;
    this.ResumeLayout(false);

  }// private void InitializeComponent()
  #endregion
  }// public class ProgressDialog2_OBSOLETE : System.Windows.Forms.Form
}// namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
