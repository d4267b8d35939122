/*
 * Computes the volume of a box or a sphere from typed measures, adds a waste percentage and keeps
 * the figure in the field volumen. The input boxes and both radio buttons are wired to handlers
 * that call Berechnen. The typing handler also copies volumen into the read-only result box.
 * Closing with OK recomputes once more, and the Volumen property then returns the stored field
 * without any calculation of its own.
 */
#region Usings

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WindowsControlLibrary.Base.Helper;

#endregion

namespace WindowsControlLibrary.SpecialControls.Einheiten
{
/// <summary>
/// Dialog that computes a volume from box edges or a sphere radius and adds a waste percentage.
/// Callers read the result through Volumen after the dialog closes.
/// </summary>
public class VolumenDimensionenEingabeDialog : WindowsControlLibrary.Base.ZephirDialog
{
private System.ComponentModel.Container components = null;
/// <summary>
/// Only Berechnen writes this field, and it stays 0 until Berechnen has run.
/// </summary>
private decimal volumen;
private GroupBox groupBox1;
private GroupBox groupBox2;
private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbVerschnitt;
private WindowsControlLibrary.BaseControls.ZephirLabel label4;
private PictureBox pbQuader;
private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbQuaderB;
private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbQuaderA;
private WindowsControlLibrary.BaseControls.ZephirLabel label2;
private WindowsControlLibrary.BaseControls.ZephirLabel label1;
private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbQuaderC;
private WindowsControlLibrary.BaseControls.ZephirLabel label3;
private WindowsControlLibrary.BaseControls.ZephirRadioButton rbKugel;
private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbKugelR;
private WindowsControlLibrary.BaseControls.ZephirLabel label5;
private PictureBox pbKugel;
private WindowsControlLibrary.BaseControls.ZephirRadioButton rbQuader;
private GroupBox groupBox3;
/// <summary>
/// Display only: it is set Protected and ReadOnly at layout, and only the typing handler updates
/// it.
/// </summary>
private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbErgebnis;
private WindowsControlLibrary.BaseControls.ZephirLabel label6;

public VolumenDimensionenEingabeDialog()
	{
  // Must come first, since it attaches the CheckedChanged handler that setting rbQuader.Checked
  // below relies on.
  InitializeComponent();

  // Without a current user the constructor stops after layout, so no shape is preselected and no
  // field is locked.
  if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null) return;


  this.HandBuchTyp = WindowsControlLibrary.Base.Helper.HandBuchTyp.AllgemeinInformationen;

  // Setting this raises rbQuader_CheckedChanged, which locks the sphere field and computes a first
  // volume.
  this.rbQuader.Checked = true;
	}// initialize constructor

public decimal Volumen
  {
  // Returns the stored value as is. A caller reading it before any input gets 0.
  get { return volumen; }
  }// public decimal Volumen()

/// <summary>
/// Empty or unparsable text leaves a value at 0, because Convert.ToDecimal throws, the catch
/// swallows it and finally still computes. A failure in one box also leaves every later box at 0.
/// </summary>
private void Berechnen()
  {
  // If neither radio button is checked, as after an early constructor return, neither shape branch
  // runs. The waste step then scales whatever volumen already held.
  if (this.rbQuader.Checked)
    {
    decimal a=0;
    decimal b=0;
    decimal c=0;
    
    try
      {
      a=Convert.ToDecimal(this.dtbQuaderA.Text);
      b=Convert.ToDecimal(this.dtbQuaderB.Text);
      c=Convert.ToDecimal(this.dtbQuaderC.Text);
      }// try
    catch (Exception)
    {}

    finally
      {
      // Only a filled-in edge is taken as a cube: a=2 with b and c empty gives 8.
      if (b==0 && c==0) volumen=a*a*a;
      else volumen=a*b*c;
      }// finally    
    }// if (rbQuader.Checked)

  else if (this.rbKugel.Checked)
    {
    decimal r=0;

    try
      {
      r=Convert.ToDecimal(this.dtbKugelR.Text);
      }// try
    catch (Exception)
    {}

    finally
      {
      // With r=1 this gives about 4.18879; (decimal)4/3 is a decimal division.
      volumen=(decimal)4/3*(decimal)Math.PI*r*r*r;
      }// finally    
    }// else if (rbKugel.Checked)

  // The waste is read on every call and applies to both shapes.
  decimal e=0;

  try
    {
    e=Convert.ToDecimal(this.dtbVerschnitt.Text);
    }// try
  catch (Exception)
  {}

  finally
    {
    // Waste is a percentage on top: e=10 multiplies by 1.1 and e=0 keeps the volume.
    volumen*=(1+e/100);
    }// finally
  }// private void Berechnen()

/// <param name="sender"></param>
/// <param name="e"></param>
private void dtbQuaderB_TextChanged(object sender, System.EventArgs e)
  {
  // Shared TextChanged handler of all five input boxes, so every change refreshes the result box.
  this.Berechnen();
  // Receives the volume with waste already included, so the box shows the same figure Volumen
  // returns.
  this.dtbErgebnis.Value=this.volumen;
  }// private void dtbQuaderB_TextChanged(object sender, System.EventArgs e)
/// <summary>
/// Wired to both radio buttons, so it runs for the one being cleared and for the one being set. The
/// Protected flags are read from the current state of both.
/// </summary>
private void rbQuader_CheckedChanged(object sender, System.EventArgs e)
  {
  // The negation keeps only the chosen shape editable. Checking Kugel protects a, b and c and
  // frees r.
  dtbQuaderA.Protected=! this.rbQuader.Checked;
  dtbQuaderB.Protected=! this.rbQuader.Checked;
  dtbQuaderC.Protected=! this.rbQuader.Checked;

  dtbKugelR.Protected=! this.rbKugel.Checked;

  // Focus and Select put the caret into the first field of the chosen shape.
  if (this.rbQuader.Checked)
    {
    this.dtbQuaderA.Focus();
    this.dtbQuaderA.Select();
    }// if (rbQuader.Checked)
  else if (this.rbKugel.Checked)
    {
    this.dtbKugelR.Focus();
    this.dtbKugelR.Select();
    }// else if (rbKugel.Checked)

  // This only updates volumen. The result box is refreshed on the next TextChanged, not here.
  this.Berechnen();
  }// private void rbQuader_CheckedChanged(object sender, System.EventArgs e)
private void VolumenDimensionenEingabeDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
  {
  // A cancelled dialog keeps the last value computed while typing; only OK recomputes from the
  // final inputs.
  if (this.DialogResult!=DialogResult.OK) return;

  // e.Cancel is never set, so the dialog always closes; this call just refreshes volumen first.
  this.Berechnen();  
  }// private void VolumenDimensionenEingabeDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)

/// <param name="disposing"></param>
protected override void Dispose( bool disposing )
	{
	if( disposing )
		{
		if(components != null)
			{
			components.Dispose();
			}
		}
	base.Dispose( disposing );
	}// protected override void Dispose( bool disposing )

#region Vom Windows Form-Designer generierter Code

    /// <summary>
    /// Wires TextChanged of the four measure boxes and the waste box to one handler, both radio
    /// buttons to one handler, and Closing. SetChildIndex orders the docked groups above the button
    /// panel.
    /// </summary>
    private void InitializeComponent()
    	{
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VolumenDimensionenEingabeDialog));
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.dtbKugelR = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
      this.label5 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.pbKugel = new System.Windows.Forms.PictureBox();
      this.rbKugel = new WindowsControlLibrary.BaseControls.ZephirRadioButton();
      this.dtbQuaderC = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
      this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.dtbQuaderB = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
      this.dtbQuaderA = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
      this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.rbQuader = new WindowsControlLibrary.BaseControls.ZephirRadioButton();
      this.pbQuader = new System.Windows.Forms.PictureBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.dtbVerschnitt = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
      this.label4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.dtbErgebnis = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
      this.label6 = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.buttonPanel.SuspendLayout();
      this.groupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbKugel)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbQuader)).BeginInit();
      this.groupBox2.SuspendLayout();
      this.groupBox3.SuspendLayout();
      this.SuspendLayout();
      // 
      // buAbbrechen
      // 
      this.buAbbrechen.Location = new System.Drawing.Point(180, 8);
      // 
      // buOK
      // 
      this.buOK.Location = new System.Drawing.Point(92, 8);
      // 
      // buttonPanel
      // 
      this.buttonPanel.Location = new System.Drawing.Point(0, 335);
      this.buttonPanel.Size = new System.Drawing.Size(266, 40);
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.dtbKugelR);
      this.groupBox1.Controls.Add(this.label5);
      this.groupBox1.Controls.Add(this.pbKugel);
      this.groupBox1.Controls.Add(this.rbKugel);
      this.groupBox1.Controls.Add(this.dtbQuaderC);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.dtbQuaderB);
      this.groupBox1.Controls.Add(this.dtbQuaderA);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Controls.Add(this.rbQuader);
      this.groupBox1.Controls.Add(this.pbQuader);
      this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
      this.groupBox1.Location = new System.Drawing.Point(0, 0);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(266, 240);
      this.groupBox1.TabIndex = 1001;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Volumen";
      // 
      // dtbKugelR
      // 
      this.dtbKugelR.ContextMenuReadOnly = false;
      this.dtbKugelR.EnableProcessCmdKey = true;
      this.dtbKugelR.FireDirtyOn = true;
      this.dtbKugelR.Format = "n4";
      this.dtbKugelR.Location = new System.Drawing.Point(168, 168);
      this.dtbKugelR.MaxValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            65536});
      this.dtbKugelR.MinValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            -2147418112});
      this.dtbKugelR.Name = "dtbKugelR";
      this.dtbKugelR.Size = new System.Drawing.Size(88, 21);
      this.dtbKugelR.TabIndex = 1017;
      this.dtbKugelR.Value = new decimal(new int[] {
            0,
            0,
            0,
            262144});
      this.dtbKugelR.TextChanged += new System.EventHandler(this.dtbQuaderB_TextChanged);
      // 
      // label5
      // 
      this.label5.Location = new System.Drawing.Point(144, 168);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(16, 23);
      this.label5.TabIndex = 1016;
      this.label5.Text = "r";
      this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // pbKugel
      // 
      this.pbKugel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pbKugel.Image = ((System.Drawing.Image)(resources.GetObject("pbKugel.Image")));
      this.pbKugel.Location = new System.Drawing.Point(16, 168);
      this.pbKugel.Name = "pbKugel";
      this.pbKugel.Size = new System.Drawing.Size(64, 64);
      this.pbKugel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbKugel.TabIndex = 1015;
      this.pbKugel.TabStop = false;
      // 
      // rbKugel
      // 
      this.rbKugel.Location = new System.Drawing.Point(8, 144);
      this.rbKugel.Name = "rbKugel";
      this.rbKugel.Size = new System.Drawing.Size(128, 24);
      this.rbKugel.TabIndex = 1014;
      this.rbKugel.Text = "Kugel";
      this.rbKugel.CheckedChanged += new System.EventHandler(this.rbQuader_CheckedChanged);
      // 
      // dtbQuaderC
      // 
      this.dtbQuaderC.ContextMenuReadOnly = false;
      this.dtbQuaderC.EnableProcessCmdKey = true;
      this.dtbQuaderC.FireDirtyOn = true;
      this.dtbQuaderC.Format = "n4";
      this.dtbQuaderC.Location = new System.Drawing.Point(168, 112);
      this.dtbQuaderC.MaxValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            65536});
      this.dtbQuaderC.MinValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            -2147418112});
      this.dtbQuaderC.Name = "dtbQuaderC";
      this.dtbQuaderC.Size = new System.Drawing.Size(88, 21);
      this.dtbQuaderC.TabIndex = 1013;
      this.dtbQuaderC.Value = new decimal(new int[] {
            0,
            0,
            0,
            262144});
      this.dtbQuaderC.TextChanged += new System.EventHandler(this.dtbQuaderB_TextChanged);
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(144, 112);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(16, 23);
      this.label3.TabIndex = 1012;
      this.label3.Text = "c";
      this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // dtbQuaderB
      // 
      this.dtbQuaderB.ContextMenuReadOnly = false;
      this.dtbQuaderB.EnableProcessCmdKey = true;
      this.dtbQuaderB.FireDirtyOn = true;
      this.dtbQuaderB.Format = "n4";
      this.dtbQuaderB.Location = new System.Drawing.Point(168, 80);
      this.dtbQuaderB.MaxValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            65536});
      this.dtbQuaderB.MinValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            -2147418112});
      this.dtbQuaderB.Name = "dtbQuaderB";
      this.dtbQuaderB.Size = new System.Drawing.Size(88, 21);
      this.dtbQuaderB.TabIndex = 1011;
      this.dtbQuaderB.Value = new decimal(new int[] {
            0,
            0,
            0,
            262144});
      this.dtbQuaderB.TextChanged += new System.EventHandler(this.dtbQuaderB_TextChanged);
      // 
      // dtbQuaderA
      // 
      this.dtbQuaderA.ContextMenuReadOnly = false;
      this.dtbQuaderA.EnableProcessCmdKey = true;
      this.dtbQuaderA.FireDirtyOn = true;
      this.dtbQuaderA.Format = "n4";
      this.dtbQuaderA.Location = new System.Drawing.Point(168, 48);
      this.dtbQuaderA.MaxValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            65536});
      this.dtbQuaderA.MinValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            -2147418112});
      this.dtbQuaderA.Name = "dtbQuaderA";
      this.dtbQuaderA.Size = new System.Drawing.Size(88, 21);
      this.dtbQuaderA.TabIndex = 1010;
      this.dtbQuaderA.Value = new decimal(new int[] {
            0,
            0,
            0,
            262144});
      this.dtbQuaderA.TextChanged += new System.EventHandler(this.dtbQuaderB_TextChanged);
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(144, 80);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(16, 23);
      this.label2.TabIndex = 1009;
      this.label2.Text = "b";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(144, 48);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(16, 23);
      this.label1.TabIndex = 1008;
      this.label1.Text = "a";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // rbQuader
      // 
      this.rbQuader.Location = new System.Drawing.Point(8, 16);
      this.rbQuader.Name = "rbQuader";
      this.rbQuader.Size = new System.Drawing.Size(128, 24);
      this.rbQuader.TabIndex = 1005;
      this.rbQuader.Text = "Quader";
      this.rbQuader.CheckedChanged += new System.EventHandler(this.rbQuader_CheckedChanged);
      // 
      // pbQuader
      // 
      this.pbQuader.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pbQuader.Image = ((System.Drawing.Image)(resources.GetObject("pbQuader.Image")));
      this.pbQuader.Location = new System.Drawing.Point(16, 48);
      this.pbQuader.Name = "pbQuader";
      this.pbQuader.Size = new System.Drawing.Size(120, 80);
      this.pbQuader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbQuader.TabIndex = 1004;
      this.pbQuader.TabStop = false;
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.dtbVerschnitt);
      this.groupBox2.Controls.Add(this.label4);
      this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
      this.groupBox2.Location = new System.Drawing.Point(0, 240);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(266, 48);
      this.groupBox2.TabIndex = 1005;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Verschnitt";
      // 
      // dtbVerschnitt
      // 
      this.dtbVerschnitt.ContextMenuReadOnly = false;
      this.dtbVerschnitt.EnableProcessCmdKey = true;
      this.dtbVerschnitt.FireDirtyOn = true;
      this.dtbVerschnitt.Format = "n4";
      this.dtbVerschnitt.Location = new System.Drawing.Point(64, 16);
      this.dtbVerschnitt.MaxValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            65536});
      this.dtbVerschnitt.MinValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            -2147418112});
      this.dtbVerschnitt.Name = "dtbVerschnitt";
      this.dtbVerschnitt.Size = new System.Drawing.Size(192, 21);
      this.dtbVerschnitt.TabIndex = 1008;
      this.dtbVerschnitt.Value = new decimal(new int[] {
            0,
            0,
            0,
            262144});
      this.dtbVerschnitt.TextChanged += new System.EventHandler(this.dtbQuaderB_TextChanged);
      // 
      // label4
      // 
      this.label4.Location = new System.Drawing.Point(16, 16);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(32, 23);
      this.label4.TabIndex = 1012;
      this.label4.Text = "in %";
      this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // groupBox3
      // 
      this.groupBox3.Controls.Add(this.dtbErgebnis);
      this.groupBox3.Controls.Add(this.label6);
      this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupBox3.Location = new System.Drawing.Point(0, 288);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.Size = new System.Drawing.Size(266, 47);
      this.groupBox3.TabIndex = 1006;
      this.groupBox3.TabStop = false;
      this.groupBox3.Text = "Ergebnis";
      // 
      // dtbErgebnis
      // 
      this.dtbErgebnis.ContextMenuReadOnly = false;
      this.dtbErgebnis.EnableProcessCmdKey = true;
      this.dtbErgebnis.FireDirtyOn = true;
      this.dtbErgebnis.ForeColor = System.Drawing.SystemColors.ControlText;
      this.dtbErgebnis.Format = "n4";
      this.dtbErgebnis.Location = new System.Drawing.Point(64, 16);
      this.dtbErgebnis.MaxValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            65536});
      this.dtbErgebnis.MinValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            -2147418112});
      this.dtbErgebnis.Name = "dtbErgebnis";
      this.dtbErgebnis.Protected = true;
      this.dtbErgebnis.ReadOnly = true;
      this.dtbErgebnis.Size = new System.Drawing.Size(192, 21);
      this.dtbErgebnis.TabIndex = 1013;
      this.dtbErgebnis.TabStop = false;
      this.dtbErgebnis.Value = new decimal(new int[] {
            0,
            0,
            0,
            262144});
      // 
      // label6
      // 
      this.label6.Location = new System.Drawing.Point(8, 16);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(64, 23);
      this.label6.TabIndex = 1013;
      this.label6.Text = "Volumen";
      this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // VolumenDimensionenEingabeDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
      this.ClientSize = new System.Drawing.Size(266, 375);
      this.Controls.Add(this.groupBox3);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.EnableDocking = true;
      this.FormSize = new System.Drawing.Size(282, 414);
      this.Location = new System.Drawing.Point(0, 0);
      this.Name = "VolumenDimensionenEingabeDialog";
      this.Text = "Volumeneingabe";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.VolumenDimensionenEingabeDialog_Closing);
      this.Controls.SetChildIndex(this.buttonPanel, 0);
      this.Controls.SetChildIndex(this.groupBox1, 0);
      this.Controls.SetChildIndex(this.groupBox2, 0);
      this.Controls.SetChildIndex(this.groupBox3, 0);
      this.buttonPanel.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbKugel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbQuader)).EndInit();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.groupBox3.ResumeLayout(false);
      this.groupBox3.PerformLayout();
      this.ResumeLayout(false);

    }// private void InitializeComponent()
#endregion
  }// public class VolumenDimensionenEingabeDialog : WindowsControlLibrary.Base.ZephirDialog
}// namespace WindowsControlLibrary.SpecialControls.Einheiten
