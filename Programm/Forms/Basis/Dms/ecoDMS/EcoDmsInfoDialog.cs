/*
 * Builds a static color legend in which three bordered color swatches are each paired with a text
 * label inside a group box that fills the dialog, with no other behavior.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Forms.Basis.Dms.ecoDMS
{
	public class EcoDmsInfoDialog : Form
	{
		private IContainer components;

		private Label label12;

		private Label label11;

		private Label label10;

		private Panel panel4;

		private Panel panel5;

		private Panel panel3;

		private GroupBox groupBox1;

		public EcoDmsInfoDialog()
		{
			InitializeComponent();
			User current = User.Current;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each swatch and its label share a Y position (19, 44, 69) so they read as rows, and
		/// SuspendLayout/ResumeLayout batch layout during setup.
		/// </summary>
		private void InitializeComponent()
		{
			label12 = new Label();
			label11 = new Label();
			label10 = new Label();
			panel4 = new Panel();
			panel5 = new Panel();
			panel3 = new Panel();
			groupBox1 = new GroupBox();
			groupBox1.SuspendLayout();
			SuspendLayout();
			label12.Location = new Point(48, 69);
			label12.Name = "label12";
			label12.Size = new Size(149, 19);
			label12.TabIndex = 10;
			label12.Text = "Nachfolgebelege";
			label12.TextAlign = ContentAlignment.MiddleLeft;
			label11.Location = new Point(48, 44);
			label11.Name = "label11";
			label11.Size = new Size(149, 19);
			label11.TabIndex = 9;
			label11.Text = "Vorgängerbelege";
			label11.TextAlign = ContentAlignment.MiddleLeft;
			label10.Location = new Point(48, 19);
			label10.Name = "label10";
			label10.Size = new Size(149, 19);
			label10.TabIndex = 8;
			label10.Text = "Aktueller Beleg";
			label10.TextAlign = ContentAlignment.MiddleLeft;
			panel4.BackColor = Color.YellowGreen;
			panel4.BorderStyle = BorderStyle.FixedSingle;
			panel4.Location = new Point(15, 69);
			panel4.Name = "panel4";
			panel4.Size = new Size(27, 19);
			panel4.TabIndex = 6;
			panel5.BackColor = Color.LightCoral;
			panel5.BorderStyle = BorderStyle.FixedSingle;
			panel5.Location = new Point(15, 44);
			panel5.Name = "panel5";
			panel5.Size = new Size(27, 19);
			panel5.TabIndex = 7;
			panel3.BackColor = SystemColors.ScrollBar;
			panel3.BorderStyle = BorderStyle.FixedSingle;
			panel3.Location = new Point(15, 19);
			panel3.Name = "panel3";
			panel3.Size = new Size(27, 19);
			panel3.TabIndex = 5;
			groupBox1.Controls.Add(panel3);
			groupBox1.Controls.Add(label12);
			groupBox1.Controls.Add(panel5);
			groupBox1.Controls.Add(label11);
			groupBox1.Controls.Add(panel4);
			groupBox1.Controls.Add(label10);
			groupBox1.Dock = DockStyle.Fill;
			groupBox1.Location = new Point(0, 0);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(369, 159);
			groupBox1.TabIndex = 11;
			groupBox1.TabStop = false;
			groupBox1.Text = "Farbcodes";
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(369, 159);
			base.Controls.Add(groupBox1);
			base.MinimumSize = new Size(385, 198);
			base.Name = "EcoDmsInfoDialog";
			base.ShowIcon = false;
			Text = "Informationen und Erklärungen";
			groupBox1.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
