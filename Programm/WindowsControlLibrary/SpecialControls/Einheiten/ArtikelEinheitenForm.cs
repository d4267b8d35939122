/*
 * Shows up to three units (purchase, sales and production) in read-only boxes and lets the user
 * pick one unit, together with one naming form, by clicking a box. Callers set EkEinheit,
 * VkEinheit and/or EinheitPPS, then Protected, and then show the dialog. Each setter fills its
 * panel's texts and puts an AEHelper into each box's Tag. On Shown the form decides which panels
 * are visible, sizes itself and records that choice in Modus. An unprotected click on a filled box
 * stores that box's AEHelper and closes with OK; Einheit and EinheitModus then read it back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Daten;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls.Einheiten
{
    public class ArtikelEinheitenDlg : Form
    {
        /// <summary>
        /// Holds the AEHelper taken from the clicked box's Tag, which both Einheit and EinheitModus
        /// read; it stays null until an unprotected click on a filled box.
        /// </summary>
        private AEHelper auswahl;
        private Einheit einheitEk;           // EK-Einheit
        private Einheit einheitVk;           // VK-Einheit
        /// <summary>
        /// The Shown handler reads this field directly, and any non-null value there decides the
        /// panel layout by itself.
        /// </summary>
        private Einheit einheitPPS;

        private IContainer components;
        private Panel panelEK;
        private Label label1;
        private ZephirTextBox textBox1;
        private ZephirTextBox textBox2;
        private ZephirTextBox textBox3;
        private Label lbKatEK;
        private Label label3;
        private Label label2;
        private Panel panelVK;
        private Label lbKatVK;
        private Label label6;
        private Label label7;
        private Label label8;
        private ZephirTextBox textBox6;
        private ZephirTextBox textBox5;
        private ZephirTextBox textBox4;
        private Label label9;
        private Label label10;
        private Panel panelPPS;
        private Label label4;
        private Label label5;
        private Label label11;
        private Label label12;
        private Label label13;
        private ZephirTextBox textBox9;
        private ZephirTextBox textBox8;
        private ZephirTextBox textBox7;
        private Panel panelControl;
        private Button btCancel;

        public ArtikelEinheitenDlg()
        {
            InitializeComponent();
            // Without a logged-in user the labels keep their built-in German texts.
            if (User.Current == null)
                return;

            // Must run after InitializeComponent, because it is handed the form whose controls
            // that call creates.
            SprachtoolsHelper.ControlÜbersetzen(this);
        }

        /// <summary>
        /// Gewählte Einheit aus die es nun Anzuzeigen gilt
        /// </summary>
        public Einheit Einheit
        {
            // Stays null until a filled box is clicked while the dialog is unprotected.
            get
            {
                if (auswahl == null)
                    return null;

                // The selection records no panel, so a caller cannot tell from it whether the unit
                // came from the EK, VK or production boxes.
                return auswahl.Einheit;
            }
        }


        public Einheit EinheitPPS
        {
            get { return einheitPPS; }
            set
            {
                // Stored before the null check so that the getter and the Shown logic see a
                // cleared unit as null.
                einheitPPS = value;
                if (value == null)
                {
                    // label5 is the production panel's category label, the counterpart of lbKatEK
                    // and lbKatVK.
                    label5.Text = "";
                    textBox7.Text = "";
                    textBox8.Text = "";
                    textBox9.Text = "";
                    textBox7.Tag = null;
                    textBox8.Tag = null;
                    textBox9.Tag = null;
                    return;
                }

                // Requires value.Kategorie to be non-null; the category's name is shown with the
                // translated prefix.
                label5.Text =
                    Sprachtools.Translate("Kategorie") + ": " + value.Kategorie.Bezeichnung;
                // The three boxes show symbol, singular and plural from left to right, and the Tag
                // modes below follow the same order; swapping one side alone would make a click
                // report a form other than the text shown.
                textBox7.Text = value.Einheitenzeichen;
                textBox8.Text = value.Bezeichnung;
                textBox9.Text = value.Bezeichnung_Mehrzahl;

                // Each box's Tag pairs the unit with the naming form that box shows, which
                // textBox_Click reads.
                textBox7.Tag = new AEHelper(value, WaWiEinheitModus.KurzzeichenEinzahl);
                textBox8.Tag = new AEHelper(value, WaWiEinheitModus.Einzahl);
                textBox9.Tag = new AEHelper(value, WaWiEinheitModus.Mehrzahl);
            }
        }

        /// <summary>
        /// Zeigt im panelEK eine angegebene Einheit
        /// </summary>
        public Einheit EkEinheit
        {
            get { return einheitEk; }
            set
            {
                einheitEk = value;
                // Null clears texts and Tags so stale selections from an earlier unit cannot be
                // picked.
                if (value == null)
                {
                    lbKatEK.Text = "";
                    textBox1.Text = "";
                    textBox2.Text = "";
                    textBox3.Text = "";
                    textBox1.Tag = null;
                    textBox2.Tag = null;
                    textBox3.Tag = null;
                    return;
                }

                lbKatEK.Text =
                    Sprachtools.Translate("Kategorie") + ": " + value.Kategorie.Bezeichnung;
                textBox1.Text = value.Einheitenzeichen;
                textBox2.Text = value.Bezeichnung;
                textBox3.Text = value.Bezeichnung_Mehrzahl;

                // Tags are rebuilt on every assignment, so a new unit replaces what the boxes
                // offer; an auswahl taken earlier still points to the old helper.
                textBox1.Tag = new AEHelper(value, WaWiEinheitModus.KurzzeichenEinzahl);
                textBox2.Tag = new AEHelper(value, WaWiEinheitModus.Einzahl);
                textBox3.Tag = new AEHelper(value, WaWiEinheitModus.Mehrzahl);
            }
        }

        /// <summary>
        /// Zeigt im panelVK eine angegebene Einheit
        /// </summary>
        public Einheit VkEinheit
        {
            get { return einheitVk; }
            set
            {
                einheitVk = value;
                if (value == null)
                {
                    lbKatVK.Text = "";
                    textBox4.Text = "";
                    textBox5.Text = "";
                    textBox6.Text = "";
                    textBox4.Tag = null;
                    textBox5.Tag = null;
                    textBox6.Tag = null;
                    return;
                }

                lbKatVK.Text =
                    Sprachtools.Translate("Kategorie") + ": " + value.Kategorie.Bezeichnung;
                textBox4.Text = value.Einheitenzeichen;
                textBox5.Text = value.Bezeichnung;
                textBox6.Text = value.Bezeichnung_Mehrzahl;

                // textBox4 to textBox6 take the same three modes in the same left-to-right order
                // as the EK and production boxes.
                textBox4.Tag = new AEHelper(value, WaWiEinheitModus.KurzzeichenEinzahl);
                textBox5.Tag = new AEHelper(value, WaWiEinheitModus.Einzahl);
                textBox6.Tag = new AEHelper(value, WaWiEinheitModus.Mehrzahl);
            }
        }

        /// <summary>
        /// Welche Form der Einheitenbenennung gewählt wurde (siehe Enumeration)
        /// </summary>
        public WaWiEinheitModus EinheitModus
        {
            // KurzzeichenEinzahl is also returned when nothing was chosen, so callers must check
            // DialogResult or a null Einheit to tell the two apart.
            get
            {
                if (auswahl == null)
                    return WaWiEinheitModus.KurzzeichenEinzahl;
                return auswahl.Modus;
            }
        }

        /// <summary>
        /// Set this after the units, since the colouring reads the texts the unit setters wrote.
        /// </summary>
        private bool _protected;
        public bool Protected
        {
            get { return _protected; }
            // Only setting false colours the filled boxes as selectable; setting true afterwards
            // does not reset those colours.
            set
            {
                // Empty boxes keep their normal colour because they cannot be selected.
                if (!value)
                {
                    // Only this setter assigns the highlight colour; the unit setters leave
                    // BackColor alone.
                    var color = Color.FromArgb(0, 255, 255);
                    // A box left empty by a null unit setter fails this test. For example, with
                    // only EkEinheit set, textBox1 to textBox3 are highlighted and textBox4 to
                    // textBox9 are not.
                    if (textBox1.Text != "")
                        textBox1.BackColor = color;
                    if (textBox2.Text != "")
                        textBox2.BackColor = color;
                    if (textBox3.Text != "")
                        textBox3.BackColor = color;
                    if (textBox4.Text != "")
                        textBox4.BackColor = color;
                    if (textBox5.Text != "")
                        textBox5.BackColor = color;
                    if (textBox6.Text != "")
                        textBox6.BackColor = color;
                    if (textBox7.Text != "")
                        textBox7.BackColor = color;
                    if (textBox8.Text != "")
                        textBox8.BackColor = color;
                    if (textBox9.Text != "")
                        textBox9.BackColor = color;
                }
                // textBox_Click reads the field at click time, so a change to Protected after
                // Shown still changes what a click does.
                _protected = value;
            }
        }

        private int modus;
        /// <summary>
        /// Read-only from outside; only the Shown handler writes it, and it records which panel
        /// combination was shown.
        /// </summary>
        public int Modus
        {
            get { return modus; }
        }

        /// <summary>
        /// Panels are chosen at Shown rather than in the setters, so the unit properties must be
        /// set before the dialog is shown.
        /// </summary>
        private void ArtikelEinheitenForm_Shown(object sender, EventArgs e)
        {
            // Bit 1 marks an EK unit and bit 2 a VK unit, so Modus is 0 (none), 1, 2, 3 (both) or
            // 4 (production unit).
            int i = 0;
            // For example, with EK and VK units set and no production unit, i = 1 | 2 = 3, and
            // case 3 shows both panels at height 204.
            if (EkEinheit != null) i |= 1;
            if (VkEinheit != null) i |= 2;
            // A production unit overrides both other bits, so Modus becomes 4 and only panelPPS
            // shows, even when EK and VK units are also set.
            if (einheitPPS != null) i = 4;

            switch (i)
            {
                case 1:
                    panelEK.Visible = true;
                    panelVK.Visible = false;
                    panelPPS.Visible = false;
                    // The 123-pixel height fits one docked panel; 204 fits two and 42 fits none.
                    Size = new Size(491, 123);
                    break;
                case 2:
                    panelEK.Visible = false;
                    panelVK.Visible = true;
                    panelPPS.Visible = false;
                    Size = new Size(491, 123);
                    break;
                case 3:
                    panelEK.Visible = true;
                    panelVK.Visible = true;
                    panelPPS.Visible = false;
                    // With no form border, Size equals the client area. The heights add up as 2
                    // pixels of top padding, 81 for each unit panel and 40 for the button panel:
                    // 2+81+81+40 = 204, 2+81+40 = 123, and 2+40 = 42.
                    Size = new Size(491, 204);
                    break;
                case 4:
                    panelEK.Visible = false;
                    panelVK.Visible = false;
                    panelPPS.Visible = true;
                    Size = new Size(491, 123);
                    break;
                default:
                    panelEK.Visible = false;
                    panelVK.Visible = false;
                    panelPPS.Visible = false;
                    Size = new Size(491, 42);
                    break;
            }
            // Modus only holds this value after the form has been shown; before that it stays 0.
            modus = i;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Clicking a box whose unit is empty has no Tag and leaves the dialog open, so only filled
        /// boxes can end it.
        /// </summary>
        private void textBox_Click(object sender, EventArgs e)
        {
            // While protected, any click closes the dialog as cancelled and leaves the previous
            // selection untouched.
            if (_protected)
                DialogResult = DialogResult.Cancel;
            else
            {
                // Only the nine ZephirTextBox boxes are wired to this handler, so sender always
                // casts.
                ZephirTextBox tb = sender as ZephirTextBox;
                // Returning here also skips Close, so the dialog stays open.
                if (tb.Tag == null) return;

                // The chosen box's Tag carries both the unit and the naming form, so Einheit and
                // EinheitModus always change together.
                auswahl = tb.Tag as AEHelper;
                DialogResult = DialogResult.OK;
            }
            // Close also ends the form when it was not opened with ShowDialog, where setting
            // DialogResult alone would not.
            Close();
        }

        /// <summary>
        /// Releases the designer container when one exists, then lets Form dispose the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds three panels with identical layout plus the button panel, all docked to the top.
        /// Controls added later to a form dock first, so panelEK is added last to end up on top,
        /// above panelVK, panelPPS and panelControl. All nine boxes are read-only, out of the tab
        /// order and wired to textBox_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelEK = new Panel();
            this.label9 = new Label();
            this.lbKatEK = new Label();
            this.label3 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.textBox3 = new ZephirTextBox();
            this.textBox2 = new ZephirTextBox();
            this.textBox1 = new ZephirTextBox();
            this.panelVK = new Panel();
            this.label10 = new Label();
            this.lbKatVK = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.textBox6 = new ZephirTextBox();
            this.textBox5 = new ZephirTextBox();
            this.textBox4 = new ZephirTextBox();
            this.panelPPS = new Panel();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label11 = new Label();
            this.label12 = new Label();
            this.label13 = new Label();
            this.textBox9 = new ZephirTextBox();
            this.textBox8 = new ZephirTextBox();
            this.textBox7 = new ZephirTextBox();
            this.panelControl = new Panel();
            this.btCancel = new Button();
            this.panelEK.SuspendLayout();
            this.panelVK.SuspendLayout();
            this.panelPPS.SuspendLayout();
            this.panelControl.SuspendLayout();
            this.SuspendLayout();
            //
            // panelEK
            //
            this.panelEK.BackColor = SystemColors.Control;
            this.panelEK.BorderStyle = BorderStyle.Fixed3D;
            this.panelEK.Controls.Add(this.label9);
            this.panelEK.Controls.Add(this.lbKatEK);
            this.panelEK.Controls.Add(this.label3);
            this.panelEK.Controls.Add(this.label2);
            this.panelEK.Controls.Add(this.label1);
            this.panelEK.Controls.Add(this.textBox3);
            this.panelEK.Controls.Add(this.textBox2);
            this.panelEK.Controls.Add(this.textBox1);
            this.panelEK.Dock = DockStyle.Top;
            this.panelEK.Location = new Point(2, 2);
            this.panelEK.Name = "panelEK";
            this.panelEK.Size = new Size(486, 81);
            this.panelEK.TabIndex = 0;
            //
            // label9
            //
            this.label9.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label9.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.label9.Location = new Point(315, 4);
            this.label9.Name = "label9";
            this.label9.Size = new Size(164, 16);
            this.label9.TabIndex = 7;
            this.label9.Text = "EK-Einheit";
            this.label9.TextAlign = ContentAlignment.TopRight;
            //
            // lbKatEK
            //
            this.lbKatEK.AutoSize = true;
            this.lbKatEK.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.lbKatEK.Location = new Point(4, 4);
            this.lbKatEK.Name = "lbKatEK";
            this.lbKatEK.Size = new Size(65, 15);
            this.lbKatEK.TabIndex = 6;
            this.lbKatEK.Text = "Kategorie:";
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new Point(289, 36);
            this.label3.Name = "label3";
            this.label3.Size = new Size(138, 15);
            this.label3.TabIndex = 5;
            this.label3.Text = "Bezeichnung (Mehrzahl)";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new Point(88, 36);
            this.label2.Name = "label2";
            this.label2.Size = new Size(78, 15);
            this.label2.TabIndex = 4;
            this.label2.Text = "Bezeichnung";
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(4, 36);
            this.label1.Name = "label1";
            this.label1.Size = new Size(73, 15);
            this.label1.TabIndex = 3;
            this.label1.Text = "Kurzzeichen";
            //
            // textBox3
            //
            this.textBox3.ContextMenuReadOnly = false;
            this.textBox3.EnableProcessCmdKey = true;
            this.textBox3.FireDirtyOn = true;
            this.textBox3.ForeColor = SystemColors.ControlText;
            this.textBox3.Location = new Point(289, 54);
            this.textBox3.MaxLength = 32767;
            this.textBox3.Name = "textBox3";
            this.textBox3.Protected = true;
            this.textBox3.ProtectedSperre = true;
            this.textBox3.ReadOnly = true;
            this.textBox3.Size = new Size(190, 21);
            this.textBox3.TabIndex = 2;
            this.textBox3.TabStop = false;
            this.textBox3.Click += new EventHandler(this.textBox_Click);
            //
            // textBox2
            //
            this.textBox2.ContextMenuReadOnly = false;
            this.textBox2.EnableProcessCmdKey = true;
            this.textBox2.FireDirtyOn = true;
            this.textBox2.ForeColor = SystemColors.ControlText;
            this.textBox2.Location = new Point(88, 54);
            this.textBox2.MaxLength = 32767;
            this.textBox2.Name = "textBox2";
            this.textBox2.Protected = true;
            this.textBox2.ProtectedSperre = true;
            this.textBox2.ReadOnly = true;
            this.textBox2.Size = new Size(190, 21);
            this.textBox2.TabIndex = 1;
            this.textBox2.TabStop = false;
            this.textBox2.Click += new EventHandler(this.textBox_Click);
            //
            // textBox1
            //
            this.textBox1.ContextMenuReadOnly = false;
            this.textBox1.EnableProcessCmdKey = true;
            this.textBox1.FireDirtyOn = true;
            this.textBox1.ForeColor = SystemColors.ControlText;
            this.textBox1.Location = new Point(4, 54);
            this.textBox1.MaxLength = 32767;
            this.textBox1.Name = "textBox1";
            this.textBox1.Protected = true;
            this.textBox1.ProtectedSperre = true;
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(73, 21);
            this.textBox1.TabIndex = 0;
            this.textBox1.TabStop = false;
            this.textBox1.TextAlign = HorizontalAlignment.Center;
            this.textBox1.Click += new EventHandler(this.textBox_Click);
            //
            // panelVK
            //
            this.panelVK.BackColor = SystemColors.Control;
            this.panelVK.BorderStyle = BorderStyle.Fixed3D;
            this.panelVK.Controls.Add(this.label10);
            this.panelVK.Controls.Add(this.lbKatVK);
            this.panelVK.Controls.Add(this.label6);
            this.panelVK.Controls.Add(this.label7);
            this.panelVK.Controls.Add(this.label8);
            this.panelVK.Controls.Add(this.textBox6);
            this.panelVK.Controls.Add(this.textBox5);
            this.panelVK.Controls.Add(this.textBox4);
            this.panelVK.Dock = DockStyle.Top;
            this.panelVK.Location = new Point(2, 83);
            this.panelVK.Name = "panelVK";
            this.panelVK.Size = new Size(486, 81);
            this.panelVK.TabIndex = 7;
            //
            // label10
            //
            this.label10.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label10.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.label10.Location = new Point(313, 4);
            this.label10.Name = "label10";
            this.label10.Size = new Size(164, 16);
            this.label10.TabIndex = 7;
            this.label10.Text = "VK-Einheit";
            this.label10.TextAlign = ContentAlignment.TopRight;
            //
            // lbKatVK
            //
            this.lbKatVK.AutoSize = true;
            this.lbKatVK.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.lbKatVK.Location = new Point(4, 4);
            this.lbKatVK.Name = "lbKatVK";
            this.lbKatVK.Size = new Size(65, 15);
            this.lbKatVK.TabIndex = 6;
            this.lbKatVK.Text = "Kategorie:";
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Location = new Point(289, 36);
            this.label6.Name = "label6";
            this.label6.Size = new Size(138, 15);
            this.label6.TabIndex = 5;
            this.label6.Text = "Bezeichnung (Mehrzahl)";
            //
            // label7
            //
            this.label7.AutoSize = true;
            this.label7.Location = new Point(88, 36);
            this.label7.Name = "label7";
            this.label7.Size = new Size(78, 15);
            this.label7.TabIndex = 4;
            this.label7.Text = "Bezeichnung";
            //
            // label8
            //
            this.label8.AutoSize = true;
            this.label8.Location = new Point(4, 36);
            this.label8.Name = "label8";
            this.label8.Size = new Size(73, 15);
            this.label8.TabIndex = 3;
            this.label8.Text = "Kurzzeichen";
            //
            // textBox6
            //
            this.textBox6.ContextMenuReadOnly = false;
            this.textBox6.EnableProcessCmdKey = true;
            this.textBox6.FireDirtyOn = true;
            this.textBox6.ForeColor = SystemColors.ControlText;
            this.textBox6.Location = new Point(289, 54);
            this.textBox6.MaxLength = 32767;
            this.textBox6.Name = "textBox6";
            this.textBox6.Protected = true;
            this.textBox6.ProtectedSperre = true;
            this.textBox6.ReadOnly = true;
            this.textBox6.Size = new Size(190, 21);
            this.textBox6.TabIndex = 2;
            this.textBox6.TabStop = false;
            this.textBox6.Click += new EventHandler(this.textBox_Click);
            //
            // textBox5
            //
            this.textBox5.ContextMenuReadOnly = false;
            this.textBox5.EnableProcessCmdKey = true;
            this.textBox5.FireDirtyOn = true;
            this.textBox5.ForeColor = SystemColors.ControlText;
            this.textBox5.Location = new Point(88, 54);
            this.textBox5.MaxLength = 32767;
            this.textBox5.Name = "textBox5";
            this.textBox5.Protected = true;
            this.textBox5.ProtectedSperre = true;
            this.textBox5.ReadOnly = true;
            this.textBox5.Size = new Size(190, 21);
            this.textBox5.TabIndex = 1;
            this.textBox5.TabStop = false;
            this.textBox5.Click += new EventHandler(this.textBox_Click);
            //
            // textBox4
            //
            this.textBox4.ContextMenuReadOnly = false;
            this.textBox4.EnableProcessCmdKey = true;
            this.textBox4.FireDirtyOn = true;
            this.textBox4.ForeColor = SystemColors.ControlText;
            this.textBox4.Location = new Point(4, 54);
            this.textBox4.MaxLength = 32767;
            this.textBox4.Name = "textBox4";
            this.textBox4.Protected = true;
            this.textBox4.ProtectedSperre = true;
            this.textBox4.ReadOnly = true;
            this.textBox4.Size = new Size(73, 21);
            this.textBox4.TabIndex = 0;
            this.textBox4.TabStop = false;
            this.textBox4.TextAlign = HorizontalAlignment.Center;
            this.textBox4.Click += new EventHandler(this.textBox_Click);
            //
            // panelPPS
            //
            this.panelPPS.BackColor = SystemColors.Control;
            this.panelPPS.BorderStyle = BorderStyle.Fixed3D;
            this.panelPPS.Controls.Add(this.label4);
            this.panelPPS.Controls.Add(this.label5);
            this.panelPPS.Controls.Add(this.label11);
            this.panelPPS.Controls.Add(this.label12);
            this.panelPPS.Controls.Add(this.label13);
            this.panelPPS.Controls.Add(this.textBox9);
            this.panelPPS.Controls.Add(this.textBox8);
            this.panelPPS.Controls.Add(this.textBox7);
            this.panelPPS.Dock = DockStyle.Top;
            this.panelPPS.Location = new Point(2, 164);
            this.panelPPS.Name = "panelPPS";
            this.panelPPS.Size = new Size(486, 81);
            this.panelPPS.TabIndex = 10;
            //
            // label4
            //
            this.label4.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label4.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.label4.Location = new Point(315, 4);
            this.label4.Name = "label4";
            this.label4.Size = new Size(164, 16);
            this.label4.TabIndex = 7;
            this.label4.Text = "Einheit";
            this.label4.TextAlign = ContentAlignment.TopRight;
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.label5.Location = new Point(4, 4);
            this.label5.Name = "label5";
            this.label5.Size = new Size(65, 15);
            this.label5.TabIndex = 6;
            this.label5.Text = "Kategorie:";
            //
            // label11
            //
            this.label11.AutoSize = true;
            this.label11.Location = new Point(289, 36);
            this.label11.Name = "label11";
            this.label11.Size = new Size(138, 15);
            this.label11.TabIndex = 5;
            this.label11.Text = "Bezeichnung (Mehrzahl)";
            //
            // label12
            //
            this.label12.AutoSize = true;
            this.label12.Location = new Point(88, 36);
            this.label12.Name = "label12";
            this.label12.Size = new Size(78, 15);
            this.label12.TabIndex = 4;
            this.label12.Text = "Bezeichnung";
            //
            // label13
            //
            this.label13.AutoSize = true;
            this.label13.Location = new Point(4, 36);
            this.label13.Name = "label13";
            this.label13.Size = new Size(73, 15);
            this.label13.TabIndex = 3;
            this.label13.Text = "Kurzzeichen";
            //
            // textBox9
            //
            this.textBox9.ContextMenuReadOnly = false;
            this.textBox9.EnableProcessCmdKey = true;
            this.textBox9.FireDirtyOn = true;
            this.textBox9.ForeColor = SystemColors.ControlText;
            this.textBox9.Location = new Point(289, 54);
            this.textBox9.MaxLength = 32767;
            this.textBox9.Name = "textBox9";
            this.textBox9.Protected = true;
            this.textBox9.ProtectedSperre = true;
            this.textBox9.ReadOnly = true;
            this.textBox9.Size = new Size(190, 21);
            this.textBox9.TabIndex = 2;
            this.textBox9.TabStop = false;
            this.textBox9.Click += new EventHandler(this.textBox_Click);
            //
            // textBox8
            //
            this.textBox8.ContextMenuReadOnly = false;
            this.textBox8.EnableProcessCmdKey = true;
            this.textBox8.FireDirtyOn = true;
            this.textBox8.ForeColor = SystemColors.ControlText;
            this.textBox8.Location = new Point(88, 54);
            this.textBox8.MaxLength = 32767;
            this.textBox8.Name = "textBox8";
            this.textBox8.Protected = true;
            this.textBox8.ProtectedSperre = true;
            this.textBox8.ReadOnly = true;
            this.textBox8.Size = new Size(190, 21);
            this.textBox8.TabIndex = 1;
            this.textBox8.TabStop = false;
            this.textBox8.Click += new EventHandler(this.textBox_Click);
            //
            // textBox7
            //
            this.textBox7.ContextMenuReadOnly = false;
            this.textBox7.EnableProcessCmdKey = true;
            this.textBox7.FireDirtyOn = true;
            this.textBox7.ForeColor = SystemColors.ControlText;
            this.textBox7.Location = new Point(4, 54);
            this.textBox7.MaxLength = 32767;
            this.textBox7.Name = "textBox7";
            this.textBox7.Protected = true;
            this.textBox7.ProtectedSperre = true;
            this.textBox7.ReadOnly = true;
            this.textBox7.Size = new Size(73, 21);
            this.textBox7.TabIndex = 0;
            this.textBox7.TabStop = false;
            this.textBox7.TextAlign = HorizontalAlignment.Center;
            this.textBox7.Click += new EventHandler(this.textBox_Click);
            //
            // panelControl
            //
            this.panelControl.BackColor = SystemColors.Control;
            this.panelControl.BorderStyle = BorderStyle.Fixed3D;
            this.panelControl.Controls.Add(this.btCancel);
            this.panelControl.Dock = DockStyle.Top;
            this.panelControl.Location = new Point(2, 245);
            this.panelControl.Name = "panelControl";
            this.panelControl.Size = new Size(486, 40);
            this.panelControl.TabIndex = 11;
            //
            // btCancel
            //
            this.btCancel.Anchor = AnchorStyles.None;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.Location = new Point(204, 8);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new Size(75, 23);
            this.btCancel.TabIndex = 0;
            this.btCancel.Text = "Abbrechen";
            //
            // ArtikelEinheitenDlg
            //
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlDark;
            this.ClientSize = new Size(491, 287);
            this.Controls.Add(this.panelControl);
            this.Controls.Add(this.panelPPS);
            this.Controls.Add(this.panelVK);
            this.Controls.Add(this.panelEK);
            this.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "ArtikelEinheitenDlg";
            this.Padding = new Padding(2, 2, 3, 4);
            this.StartPosition = FormStartPosition.Manual;
            this.Shown += new EventHandler(this.ArtikelEinheitenForm_Shown);
            this.panelEK.ResumeLayout(false);
            this.panelEK.PerformLayout();
            this.panelVK.ResumeLayout(false);
            this.panelVK.PerformLayout();
            this.panelPPS.ResumeLayout(false);
            this.panelPPS.PerformLayout();
            this.panelControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Links one displayed unit to one naming form; one instance sits in the Tag of each filled
    /// box.
    /// </summary>
    class AEHelper
    {
        /// <summary>
        /// The unit that the box showing this helper displays; textBox_Click hands it on through
        /// the Einheit property.
        /// </summary>
        public Einheit Einheit;
        /// <summary>
        /// In this form both fields are set only here, by the three unit setters, three helpers per
        /// unit.
        /// </summary>
        public AEHelper(Einheit Einheit, WaWiEinheitModus Modus)
        {
            this.Einheit = Einheit;
            this.Modus = Modus;
        }

        /// <summary>
        /// The naming form of the clicked box, returned through EinheitModus.
        /// </summary>
        public WaWiEinheitModus Modus;
    }
}
