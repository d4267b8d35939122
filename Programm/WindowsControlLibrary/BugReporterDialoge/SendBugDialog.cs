/*
 * Builds a modal form in which the user describes a problem and may pick an attachment path. Both
 * values are written into the BugReporter passed to the constructor. The report is then either
 * handed to BugSender.Senden together with the screenshot checkbox, or its GetBody() text is
 * written to a chosen file. Send stays disabled until the description has real text. TextChanged
 * toggles the button and its tooltip, and the form's MouseMove shows that tooltip over the
 * disabled button.
 */
namespace WindowsControlLibrary.BugReporterDialoge;

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Base;
using BaseControls;
using Daten;
using Globalization;

/// <summary>
/// Collects the user's description and an optional attachment path into the BugReporter, then
/// either sends it or saves its body as a text file.
/// </summary>
public class SendBugDialog : Form
{
    /// <summary>
    /// The same reporter object is changed in place; each Send or Save click overwrites its
    /// description and attachment, so the last click's values win.
    /// </summary>
    private BugReporter      bugReporter;
    /// <summary>
    /// Holds the control whose tooltip MouseMove showed by hand; null means none is showing.
    /// </summary>
    private Control?    currentToolTipControl;
    private IContainer? components                        = null;
    private ZephirLabel      label1;
    private System.Windows.Forms.TextBox    tbZusatzInfo;
    private System.Windows.Forms.Button     buOK;
    private System.Windows.Forms.Button     buAbbrechen;
    private System.Windows.Forms.Button     buAnhang;
    private ZephirTextBox   tbAnhang;
    private ZephirLabel      label3;
    private System.Windows.Forms.Button     buSpeichern;
    /// <summary>
    /// Checked by default in InitializeComponent; its state is passed to BugSender.Senden as the
    /// screenshot flag.
    /// </summary>
    private System.Windows.Forms.CheckBox   cbxScreenShot;
    private System.Windows.Forms.ToolTip    toolTip1;
    public  SendBugDialog (BugReporter bugreporter)
    {
        InitializeComponent();
        // Send starts disabled, so this tooltip explains why until a description is typed.
        toolTip1.SetToolTip(buOK, Sprachtools.Translate(
                                "Bitte geben Sie eine kurze Beschreibung des Problems an."));

        SprachtoolsHelper.ControlÜbersetzen(this);
        bugReporter = bugreporter;
    }

    private void buOK_Click(object? sender, EventArgs e)
    {
        try
        {
            // Values are copied only at click time, not per keystroke; an empty attachment box is
            // passed on as an empty string.
            bugReporter.BenutzerBeschreibung = tbZusatzInfo.Text;
            bugReporter.Dateianhang          = tbAnhang.Text;
            BugSender.Senden(bugReporter, cbxScreenShot.Checked);
        }
        catch (Exception ex)
        {
            // buOK has DialogResult.OK, which would close the form. Resetting it keeps the dialog
            // open after a failed send, so the user can retry or save instead.
            DialogResult = DialogResult.None;
            // The report body goes into the error message so its content still reaches the log and
            // mail when sending fails.
            VerweisManager.SendeAusnahme(ex,
                                          Sprachtools.Translate("Senden des Bug-Reports fehlgeschlagen") + ": " +
                                          ex.Message, null, null, null,
                                          "Report:\r\n" + bugReporter.GetBody(), false,
                                          MessageOutput.Default | MessageOutput.Log | MessageOutput.Forms |
                                          MessageOutput.Mail);
        }
    }

    private void buSpeichern_Click(object? sender, EventArgs e)
    {
        try
        {
            // Filled the same way as for sending, so GetBody below reflects the text currently in
            // the boxes.
            bugReporter.BenutzerBeschreibung = tbZusatzInfo.Text;
            bugReporter.Dateianhang          = tbAnhang.Text;
            var dialog = new SaveFileDialog();
            // Hyphens replace colons in the time because Windows file names cannot contain colons.
            // The fixed-width format also sorts file names chronologically.
            dialog.FileName = "Fehler_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".txt";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // false overwrites an existing file. Encoding.Default is the system ANSI code page
                // on .NET Framework.
                using (var sw = new StreamWriter(dialog.FileName, false, Encoding.Default))
                {
                    // WriteLine appends a line break after the body.
                    sw.WriteLine(bugReporter.GetBody());
                }
            }
            else
            {
                // buSpeichern also carries DialogResult.OK, so cancelling the save dialog must
                // clear it or the whole form would close.
                DialogResult = DialogResult.None;
            }
        }
        catch (Exception ex)
        {
            // Same reset when writing fails, for example a locked or read-only target file, so the
            // user can try again.
            DialogResult = DialogResult.None;
            VerweisManager.SendeAusnahme(ex);
        }
    }

    private void buAnhang_Click(object? sender, System.EventArgs e)
    {
        // The using block disposes the OpenFileDialog once the chosen path has been copied.
        using (var dialog = new OpenFileDialog())
        {
            // Pre-fills the current path so the dialog reopens at the previous choice.
            dialog.FileName = tbAnhang.Text;
            // On cancel the box keeps its previous path.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                tbAnhang.Text = dialog.FileName;
            }
        }
    }

    private void tbZusatzInfo_TextChanged(object? sender, System.EventArgs e)
    {
        // Send is enabled only for a description with at least one non-whitespace character.
        if (!string.IsNullOrWhiteSpace(tbZusatzInfo.Text))
        {
            buOK.Enabled               = true;
            toolTip1.ShowAlways        = false;
            toolTip1.InitialDelay      = 500;
            // An empty tooltip text means hovering the enabled button shows nothing.
            toolTip1.SetToolTip(buOK, "");
        }
        else
        {
            buOK.Enabled          = false;
            // ShowAlways and a 50 ms delay, against 500 ms when enabled, make the reason appear
            // quickly next to the greyed-out button.
            toolTip1.ShowAlways   = true;
            toolTip1.InitialDelay = 50;
            toolTip1.SetToolTip(buOK, Sprachtools.Translate(
                                    "Bitte geben Sie eine kurze Beschreibung des Problems an."));
        }
    }

    /// <summary>
    /// A disabled button receives no mouse events and shows no tooltip. The form's MouseMove
    /// therefore shows the reason over the disabled Send button.
    /// </summary>
    private void SendErrorDialog_MouseMove(object? sender, MouseEventArgs e)
    {
        // GetChildAtPoint takes client coordinates, which MouseMove supplies, and still returns a
        // disabled child, so the test finds buOK.
        if (GetChildAtPoint(e.Location) == buOK)
        {
            // currentToolTipControl stops the tooltip from being re-shown on every mouse move
            // while the pointer stays over the button.
            if (!buOK.Enabled && currentToolTipControl == null)
            {
                var toolTipGrund   = toolTip1.GetToolTip(buOK);
                // The tooltip is placed at the button's centre, e.g. (40, 12) for the 80×24
                // button.
                toolTip1.Show(toolTipGrund, buOK, buOK.Width / 2, buOK.Height / 2);
                currentToolTipControl = buOK;
            }
        }
        else
        {
            if (currentToolTipControl != null)
            {
                // Hides whatever was shown, even if the button has been enabled since.
                toolTip1.Hide(currentToolTipControl);
            }

            // Reset so the tooltip shows again the next time the pointer enters the button.
            currentToolTipControl = null;
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                // components owns toolTip1, created with it in InitializeComponent, so this also
                // disposes the tooltip.
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    #region Vom Windows Form-Designer generierter Code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();

        var resources = new System.ComponentModel.ComponentResourceManager(typeof(SendBugDialog));
        tbZusatzInfo = new System.Windows.Forms.TextBox();
        buOK         = new System.Windows.Forms.Button();
        buAbbrechen  = new System.Windows.Forms.Button();
        buSpeichern  = new System.Windows.Forms.Button();
        buAnhang     = new System.Windows.Forms.Button();
        cbxScreenShot = new System.Windows.Forms.CheckBox();
        toolTip1 = new System.Windows.Forms.ToolTip(components);
        tbAnhang = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        label3   = new WindowsControlLibrary.BaseControls.ZephirLabel();
        label1   = new WindowsControlLibrary.BaseControls.ZephirLabel();
        SuspendLayout();

        tbZusatzInfo.AcceptsReturn = true;
        tbZusatzInfo.AcceptsTab    = true;
        tbZusatzInfo.Anchor = ((System.Windows.Forms.AnchorStyles)
                               (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) |
                                   System.Windows.Forms.AnchorStyles.Left) |
                                  System.Windows.Forms.AnchorStyles.Right))));
        tbZusatzInfo.Location   = new System.Drawing.Point(8, 48);
        tbZusatzInfo.Multiline  = true;
        tbZusatzInfo.Name       = "tbZusatzInfo";
        tbZusatzInfo.Size       = new System.Drawing.Size(496, 120);
        tbZusatzInfo.TabIndex   = 1;
        tbZusatzInfo.TextChanged += new System.EventHandler(tbZusatzInfo_TextChanged);
        //
        // buOK
        //
        buOK.Anchor = ((System.Windows.Forms.AnchorStyles)
                       ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        buOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        buOK.Enabled      = false;
        buOK.Location     = new System.Drawing.Point(248, 258);
        buOK.Name         = "buOK";
        buOK.Size         = new System.Drawing.Size(80, 24);
        buOK.TabIndex     = 2;
        buOK.Text         = "Senden";
        buOK.Click += new System.EventHandler(buOK_Click);
        //
        // buAbbrechen
        //
        buAbbrechen.Anchor = ((System.Windows.Forms.AnchorStyles)
                              ((System.Windows.Forms.AnchorStyles.Bottom |
                                System.Windows.Forms.AnchorStyles.Right)));
        buAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        buAbbrechen.Location     = new System.Drawing.Point(424, 258);
        buAbbrechen.Name         = "buAbbrechen";
        buAbbrechen.Size         = new System.Drawing.Size(80, 24);
        buAbbrechen.TabIndex     = 2;
        buAbbrechen.Text         = "Abbrechen";
        //
        // buSpeichern
        //
        buSpeichern.Anchor = ((System.Windows.Forms.AnchorStyles)
                              ((System.Windows.Forms.AnchorStyles.Bottom |
                                System.Windows.Forms.AnchorStyles.Right)));
        buSpeichern.DialogResult = System.Windows.Forms.DialogResult.OK;
        buSpeichern.Location     = new System.Drawing.Point(336, 258);
        buSpeichern.Name         = "buSpeichern";
        buSpeichern.Size         = new System.Drawing.Size(80, 24);
        buSpeichern.TabIndex     = 3;
        buSpeichern.Text         = "Speichern";
        buSpeichern.Click += new System.EventHandler(buSpeichern_Click);
        //
        // buAnhang
        //
        buAnhang.Anchor = ((System.Windows.Forms.AnchorStyles)
                           ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        buAnhang.Location = new System.Drawing.Point(424, 196);
        buAnhang.Name     = "buAnhang";
        buAnhang.Size     = new System.Drawing.Size(80, 24);
        buAnhang.TabIndex = 11;
        buAnhang.Text     = "Datei";
        buAnhang.Click += new System.EventHandler(buAnhang_Click);
        //
        // cbxScreenShot
        //
        cbxScreenShot.Anchor = ((System.Windows.Forms.AnchorStyles)
                                ((System.Windows.Forms.AnchorStyles.Bottom |
                                  System.Windows.Forms.AnchorStyles.Left)));
        cbxScreenShot.AutoSize = true;
        cbxScreenShot.Checked  = true;
        cbxScreenShot.CheckState =
            System.Windows.Forms.CheckState.Checked;
        cbxScreenShot.Location  = new System.Drawing.Point(8, 227);
        cbxScreenShot.Name      = "cbxScreenShot";
        cbxScreenShot.Size      = new System.Drawing.Size(371, 19);
        cbxScreenShot.TabIndex  = 12;
        cbxScreenShot.Text      = "Aktuellen Bildschirm-Schnappschuss (Screenshot) mit senden";
        cbxScreenShot.UseVisualStyleBackColor = true;
        //
        // tbAnhang
        //
        tbAnhang.Anchor = ((System.Windows.Forms.AnchorStyles)
                           (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) |
                             System.Windows.Forms.AnchorStyles.Right)));
        tbAnhang.BackColor = System.Drawing.SystemColors.Window;
        tbAnhang.ForeColor = System.Drawing.SystemColors.ControlText;
        tbAnhang.Location  = new System.Drawing.Point(8, 198);
        tbAnhang.MaxLength = 32767;
        tbAnhang.Name      = "tbAnhang";
        tbAnhang.Size      = new System.Drawing.Size(408, 21);
        tbAnhang.TabIndex  = 10;
        //
        // label3
        //
        label3.Anchor = ((System.Windows.Forms.AnchorStyles)
                         ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        label3.Location  = new System.Drawing.Point(8, 174);
        label3.Name      = "label3";
        label3.Size      = new System.Drawing.Size(336, 23);
        label3.TabIndex  = 9;
        label3.Text      = "Hier können Sie einen Dateianhang hinzufügen:";
        label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        //
        // label1
        //
        label1.Anchor = ((System.Windows.Forms.AnchorStyles)
                         (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) |
                           System.Windows.Forms.AnchorStyles.Right)));
        label1.Location  = new System.Drawing.Point(8, 8);
        label1.Name      = "label1";
        label1.Size      = new System.Drawing.Size(496, 40);
        label1.TabIndex  = 0;
        label1.Text      = "In diesem Feld können Sie eine nähere Beschreibung zu dem Fehler und zu den Umständen, die zu dem Fehler geführt haben eingeben:";
        label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        //
        // SendBugDialog
        //
        AcceptButton            = buOK;
        AutoScaleBaseSize       = new System.Drawing.Size(6, 14);
        CancelButton            = buAbbrechen;
        ClientSize              = new System.Drawing.Size(512, 287);
        Controls.Add(cbxScreenShot);
        Controls.Add(buAnhang);
        Controls.Add(tbAnhang);
        Controls.Add(tbZusatzInfo);
        Controls.Add(label3);
        Controls.Add(buSpeichern);
        Controls.Add(buOK);
        Controls.Add(label1);
        Controls.Add(buAbbrechen);
        Font                    = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular,
                                                             System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
        Icon                    = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        MinimumSize             = new System.Drawing.Size(528, 325);
        Name                    = "SendBugDialog";
        StartPosition           = System.Windows.Forms.FormStartPosition.CenterParent;
        Text                    = "Fehlerreport senden";
        MouseMove += new System.Windows.Forms.MouseEventHandler(SendErrorDialog_MouseMove);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
