/*
 * Wraps one combo box in a user control and highlights it while it has focus. On focus, a handler
 * saves the current background and paints HighlightColor: on the surrounding control in
 * DropDownList style, or on the combo box otherwise. When focus is lost, the saved colour is put
 * back. Both handlers read _dropDownStyle, which the DropDownStyle property keeps in step with the
 * inner combo box.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;

namespace MyGUITestArea
{
    public class HighlightComboBoxNeo : UserControl
    {
        private IContainer components;

        private ComboBox comboBox1;
        /// <summary>
        /// Written in GotFocus and read back in LostFocus; holds the background of whichever
        /// surface was coloured at the last focus.
        /// </summary>
        private Color _previousBgColor;
        private Color _highlightColor = SystemColors.GradientInactiveCaption;
        private ComboBoxStyle _dropDownStyle = ComboBoxStyle.DropDownList;

        public ComboBoxStyle DropDownStyle
        {
            get {
                return _dropDownStyle;
            }
            set
            {
                _dropDownStyle = value;
                comboBox1.DropDownStyle = value;
                comboBox1.Invalidate();
                this.Invalidate();
            }
        }

        public Color HighlightColor
        {
            get
            {
                return _highlightColor;
            }
            set
            {
                // The colour is only stored, so a new value shows the next time the combo box
                // gains focus, not while it is already focused.
                _highlightColor = value;
            }
        }

        public HighlightComboBoxNeo()
        {
            InitializeComponent();

            if (User.Current == null)
                return;

            // The highlight setup is skipped when there is no current user, which leaves the
            // designer layout unchanged.
            this.Size = new Size(125, 25);
            this.BackColor = SystemColors.Control;

            comboBox1.GotFocus += (s, e) => 
            {
                // In DropDownList style the UserControl background around the combo box is
                // coloured; in other styles the combo box itself is coloured.
                if (_dropDownStyle == ComboBoxStyle.DropDownList)
                {
                    _previousBgColor = this.BackColor;
                    this.BackColor = HighlightColor;
                    // Selects the text of the chosen item; with nothing selected the length is 0.
                    comboBox1.Select(0, comboBox1.SelectedItem?.ToString()?.Length ?? 0);
                }
                else
                {
                    _previousBgColor = comboBox1.BackColor;
                    comboBox1.BackColor = HighlightColor;
                    comboBox1.Select(0, comboBox1.SelectedItem?.ToString()?.Length ?? 0);
                }
            };
            comboBox1.LostFocus += (s, e) => 
            {
                // The background that was coloured on focus is restored to the colour saved then.
                if (_dropDownStyle == ComboBoxStyle.DropDownList)
                    this.BackColor = _previousBgColor; 
                else
                    comboBox1.BackColor = _previousBgColor;
            }; 
        }

        /// <summary>
        /// The combo box is placed at (2,2) with size 121×21 inside a 125×25 control, leaving a 2
        /// px border on every side; that border is the background coloured in DropDownList style,
        /// and the four-side anchor keeps it when the control is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();

            this.comboBox1.Location = new System.Drawing.Point(2, 2);
            this.comboBox1.Name     = "comboBox1";
            this.comboBox1.Size     = new System.Drawing.Size(121, 21);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.Anchor   = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;

            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.comboBox1);
            this.Name = "HighlightComboBoxNeo";
			this.Size = new System.Drawing.Size(125, 25);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
