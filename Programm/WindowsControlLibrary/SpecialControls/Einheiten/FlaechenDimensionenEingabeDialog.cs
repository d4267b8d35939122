/*
 * A dialog that computes an area either from rectangle sides a and b or from a circle radius r,
 * then adds a waste percentage on top. Every edit in the four input boxes reruns Berechnen and
 * copies the shared fläche field into the read-only result box. Switching the shape also reruns
 * the calculation. Closing with OK calculates once more, so callers can read the final value
 * through Fläche.
 */
namespace WindowsControlLibrary.SpecialControls.Einheiten
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Base.Helper;
    using WindowsControlLibrary.SpecialControls;
    using WindowsControlLibrary.SpecialControls.Einheiten;

    public class FlaechenDimensionenEingabeDialog : ZephirDialog
    {
        #region Fields

        /// <summary>
        /// Last computed area. Only Berechnen writes it; Fläche and the result box read it.
        /// </summary>
        private decimal fläche;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.PictureBox pbRechteck;
        private WindowsControlLibrary.BaseControls.ZephirLabel label1;
        private WindowsControlLibrary.BaseControls.ZephirLabel label2;
        private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbRechteckA;
        private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbRechteckB;
        private System.Windows.Forms.PictureBox pbKreis;
        private WindowsControlLibrary.BaseControls.ZephirLabel label3;
        private System.Windows.Forms.GroupBox groupBox2;
        private WindowsControlLibrary.BaseControls.ZephirLabel label4;
        private WindowsControlLibrary.BaseControls.ZephirRadioButton rbKreis;
        private WindowsControlLibrary.BaseControls.ZephirRadioButton rbRechteck;
        private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbVerschnitt;
        private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbKreisR;
        private System.Windows.Forms.GroupBox groupBox3;
        private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbErgebnis;
        private WindowsControlLibrary.BaseControls.ZephirLabel label6;
        private WindowsControlLibrary.SpecialControls.DecimalTextBox decimalTextBox1;
        #endregion

        #region Constructors

        public FlaechenDimensionenEingabeDialog()
        {
            this.InitializeComponent();

            // Without a current user the constructor stops here, so neither shape is checked and
            // Berechnen skips both shape branches.
            if (Benutzerverwaltung.User.Current == null)
            {
                return;
            }

            this.HandBuchTyp = HandBuchTyp.ZephirStandard;

            // Checking this fires rbRechteck_CheckedChanged, which unlocks the rectangle inputs
            // and runs a first calculation.
            this.rbRechteck.Checked = true;
        }

        #endregion

        #region Properties

        public decimal Fläche
        {
            get
            {
                return this.fläche;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Text that fails to convert is swallowed and leaves that value at zero.
        /// </summary>
        private void Berechnen()
        {
            if (this.rbRechteck.Checked)
            {
                decimal a = decimal.Zero;
                decimal b = decimal.Zero;

                try
                {
                    a = Convert.ToDecimal(this.dtbRechteckA.Text);
                    b = Convert.ToDecimal(this.dtbRechteckB.Text);
                }
                catch (Exception)
                {
                }

                // A zero or unparsable b treats the shape as a square. For example, a=3 with b=0
                // gives 9, while a=3 with b=4 gives 12.
                if (b == decimal.Zero)
                {
                    this.fläche = a * a;
                }
                else
                {
                    this.fläche = a * b;
                }
            }
            else if (this.rbKreis.Checked)
            {
                decimal r = decimal.Zero;

                try
                {
                    r = Convert.ToDecimal(this.dtbKreisR.Text);
                }
                catch (Exception)
                {
                }

                // Math.PI is cast to decimal, so r=2 gives about 12.566.
                this.fläche = (decimal)Math.PI * r * r;
            }

            // Waste scales whichever shape result was just set. An area of 12 with 10 % gives 12 ×
            // 1.1 = 13.2. If the waste text does not convert, the area stays unscaled.
            try
            {
                decimal v = Convert.ToDecimal(this.dtbVerschnitt.Text);

                this.fläche = this.fläche * (decimal.One + v / (new decimal(100.0)));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shared TextChanged handler for a, b, r and the waste box.
        /// </summary>
        private void dtbKreisR_TextChanged(object sender, EventArgs e)
        {
            this.Berechnen();
            this.dtbErgebnis.Value = this.fläche;
        }

        /// <summary>
        /// Recalculates only on OK, so Fläche matches the final inputs. Any other result keeps the
        /// last live value.
        /// </summary>
        private void FlaechenDimensionenEingabeDialog_Closing(object sender, CancelEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
            {
                return;
            }

            this.Berechnen();
        }

        /// <summary>
        /// Shared by both radio buttons. Protected locks the inputs of the unselected shape, and
        /// focus moves to the first input of the selected one.
        /// </summary>
        private void rbRechteck_CheckedChanged(object sender, EventArgs e)
        {
            this.dtbRechteckA.Protected = !this.rbRechteck.Checked;
            this.dtbRechteckB.Protected = !this.rbRechteck.Checked;
            this.dtbKreisR.Protected = !this.rbKreis.Checked;

            if (this.rbRechteck.Checked)
            {
                this.dtbRechteckA.Focus();
                this.dtbRechteckA.Select();
            }
            else if (this.rbKreis.Checked)
            {
                this.dtbKreisR.Focus();
                this.dtbKreisR.Select();
            }

            this.Berechnen();
        }

        #endregion

        #region Code für Formularhandhabung generiert

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Both radio buttons route to rbRechteck_CheckedChanged. decimalTextBox1 sits at the same
        /// spot as dtbVerschnitt and has no handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlaechenDimensionenEingabeDialog));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dtbKreisR = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.pbKreis = new System.Windows.Forms.PictureBox();
            this.rbKreis = new WindowsControlLibrary.BaseControls.ZephirRadioButton();
            this.dtbRechteckB = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.dtbRechteckA = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.pbRechteck = new System.Windows.Forms.PictureBox();
            this.rbRechteck = new WindowsControlLibrary.BaseControls.ZephirRadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.dtbVerschnitt = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.label4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.decimalTextBox1 = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.dtbErgebnis = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.label6 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.buttonPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbKreis)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRechteck)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new System.Drawing.Point(164, 8);
            // 
            // buOK
            // 
            this.buOK.Location = new System.Drawing.Point(76, 8);
            // 
            // buttonPanel
            // 
            this.buttonPanel.Location = new System.Drawing.Point(0, 319);
            this.buttonPanel.Size = new System.Drawing.Size(250, 40);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dtbKreisR);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.pbKreis);
            this.groupBox1.Controls.Add(this.rbKreis);
            this.groupBox1.Controls.Add(this.dtbRechteckB);
            this.groupBox1.Controls.Add(this.dtbRechteckA);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.pbRechteck);
            this.groupBox1.Controls.Add(this.rbRechteck);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(250, 224);
            this.groupBox1.TabIndex = 1003;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Fläche";
            // 
            // dtbKreisR
            // 
            this.dtbKreisR.ContextMenuReadOnly = false;
            this.dtbKreisR.EnableProcessCmdKey = true;
            this.dtbKreisR.FireDirtyOn = true;
            this.dtbKreisR.Format = "n4";
            this.dtbKreisR.Location = new System.Drawing.Point(152, 152);
            this.dtbKreisR.MaxValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            65536});
            this.dtbKreisR.MinValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            -2147418112});
            this.dtbKreisR.Name = "dtbKreisR";
            this.dtbKreisR.Size = new System.Drawing.Size(88, 21);
            this.dtbKreisR.TabIndex = 1011;
            this.dtbKreisR.Value = new decimal(new int[] {
            0,
            0,
            0,
            262144});
            this.dtbKreisR.TextChanged += new System.EventHandler(this.dtbKreisR_TextChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(128, 152);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(16, 23);
            this.label3.TabIndex = 1010;
            this.label3.Text = "r";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbKreis
            // 
            this.pbKreis.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pbKreis.Image = ((System.Drawing.Image)(resources.GetObject("pbKreis.Image")));
            this.pbKreis.Location = new System.Drawing.Point(16, 152);
            this.pbKreis.Name = "pbKreis";
            this.pbKreis.Size = new System.Drawing.Size(64, 64);
            this.pbKreis.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbKreis.TabIndex = 1009;
            this.pbKreis.TabStop = false;
            // 
            // rbKreis
            // 
            this.rbKreis.Location = new System.Drawing.Point(8, 120);
            this.rbKreis.Name = "rbKreis";
            this.rbKreis.Size = new System.Drawing.Size(112, 24);
            this.rbKreis.TabIndex = 1008;
            this.rbKreis.Text = "Kreis";
            this.rbKreis.CheckedChanged += new System.EventHandler(this.rbRechteck_CheckedChanged);
            // 
            // dtbRechteckB
            // 
            this.dtbRechteckB.ContextMenuReadOnly = false;
            this.dtbRechteckB.EnableProcessCmdKey = true;
            this.dtbRechteckB.FireDirtyOn = true;
            this.dtbRechteckB.Format = "n4";
            this.dtbRechteckB.Location = new System.Drawing.Point(152, 80);
            this.dtbRechteckB.MaxValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            65536});
            this.dtbRechteckB.MinValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            -2147418112});
            this.dtbRechteckB.Name = "dtbRechteckB";
            this.dtbRechteckB.Size = new System.Drawing.Size(88, 21);
            this.dtbRechteckB.TabIndex = 1007;
            this.dtbRechteckB.Value = new decimal(new int[] {
            0,
            0,
            0,
            262144});
            this.dtbRechteckB.TextChanged += new System.EventHandler(this.dtbKreisR_TextChanged);
            // 
            // dtbRechteckA
            // 
            this.dtbRechteckA.ContextMenuReadOnly = false;
            this.dtbRechteckA.EnableProcessCmdKey = true;
            this.dtbRechteckA.FireDirtyOn = true;
            this.dtbRechteckA.Format = "n4";
            this.dtbRechteckA.Location = new System.Drawing.Point(152, 48);
            this.dtbRechteckA.MaxValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            65536});
            this.dtbRechteckA.MinValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            -2147418112});
            this.dtbRechteckA.Name = "dtbRechteckA";
            this.dtbRechteckA.Size = new System.Drawing.Size(88, 21);
            this.dtbRechteckA.TabIndex = 1006;
            this.dtbRechteckA.Value = new decimal(new int[] {
            0,
            0,
            0,
            262144});
            this.dtbRechteckA.TextChanged += new System.EventHandler(this.dtbKreisR_TextChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(128, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(16, 23);
            this.label2.TabIndex = 1005;
            this.label2.Text = "b";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(128, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(16, 23);
            this.label1.TabIndex = 1004;
            this.label1.Text = "a";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbRechteck
            // 
            this.pbRechteck.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pbRechteck.Image = ((System.Drawing.Image)(resources.GetObject("pbRechteck.Image")));
            this.pbRechteck.Location = new System.Drawing.Point(16, 48);
            this.pbRechteck.Name = "pbRechteck";
            this.pbRechteck.Size = new System.Drawing.Size(104, 56);
            this.pbRechteck.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbRechteck.TabIndex = 1003;
            this.pbRechteck.TabStop = false;
            // 
            // rbRechteck
            // 
            this.rbRechteck.Location = new System.Drawing.Point(8, 16);
            this.rbRechteck.Name = "rbRechteck";
            this.rbRechteck.Size = new System.Drawing.Size(112, 24);
            this.rbRechteck.TabIndex = 1002;
            this.rbRechteck.Text = "Rechteck";
            this.rbRechteck.CheckedChanged += new System.EventHandler(this.rbRechteck_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.dtbVerschnitt);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.decimalTextBox1);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 224);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(250, 47);
            this.groupBox2.TabIndex = 1004;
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
            this.dtbVerschnitt.Size = new System.Drawing.Size(176, 21);
            this.dtbVerschnitt.TabIndex = 1008;
            this.dtbVerschnitt.Value = new decimal(new int[] {
            0,
            0,
            0,
            262144});
            this.dtbVerschnitt.TextChanged += new System.EventHandler(this.dtbKreisR_TextChanged);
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
            // decimalTextBox1
            // 
            this.decimalTextBox1.ContextMenuReadOnly = false;
            this.decimalTextBox1.EnableProcessCmdKey = true;
            this.decimalTextBox1.FireDirtyOn = true;
            this.decimalTextBox1.Location = new System.Drawing.Point(64, 16);
            this.decimalTextBox1.MaxValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            65536});
            this.decimalTextBox1.MinValue = new decimal(new int[] {
            1316134902,
            2328,
            0,
            -2147418112});
            this.decimalTextBox1.Name = "decimalTextBox1";
            this.decimalTextBox1.Size = new System.Drawing.Size(176, 21);
            this.decimalTextBox1.TabIndex = 1008;
            this.decimalTextBox1.Value = new decimal(new int[] {
            0,
            0,
            0,
            131072});
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.dtbErgebnis);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox3.Location = new System.Drawing.Point(0, 271);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(250, 48);
            this.groupBox3.TabIndex = 1009;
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
            this.dtbErgebnis.Size = new System.Drawing.Size(176, 21);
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
            this.label6.Size = new System.Drawing.Size(48, 23);
            this.label6.TabIndex = 1013;
            this.label6.Text = "Fläche";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FlaechenDimensionenEingabeDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(250, 359);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.EnableDocking = true;
            this.FormSize = new System.Drawing.Size(266, 398);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "FlaechenDimensionenEingabeDialog";
            this.Text = "Flächeneingabe";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FlaechenDimensionenEingabeDialog_Closing);
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.buttonPanel.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbKreis)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRechteck)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
