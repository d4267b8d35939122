using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>
    /// Schaltfläche, die auf Klick die Farbauswahl öffnet und die gewählte Farbe anzeigt: als Hintergrund oder, mit
    /// <see cref="IsForeColor"/>, als Schriftfarbe (ListColorPicker: immer als Hintergrund).
    /// </summary>
    public class ColorPicker : UserControl
    {
        protected Button buFontcolor;

        /// <summary>Nach einer gewählten Farbe.</summary>
        public event EventHandler ContentChanged;

        public ColorPicker()
        {
            buFontcolor = new Button
            {
                Dock = DockStyle.Fill,
                Name = "buFontcolor",
                TabIndex = 0,
                Text = "Abc",
                UseVisualStyleBackColor = false
            };
            buFontcolor.Click += buFontcolor_Click;
            Controls.Add(buFontcolor);
            Size = new Size(75, 23);
        }

        /// <summary>
        /// wenn true, wird die Farbe im Vordergrund angezeigt
        /// </summary>
        [DefaultValue(false)]
        public virtual bool IsForeColor { get; set; }

        /// <summary>Die angezeigte Farbe.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color Farbe
        {
            get => IsForeColor ? buFontcolor.ForeColor : buFontcolor.BackColor;
            set
            {
                if (IsForeColor)
                    buFontcolor.ForeColor = value;
                else
                    buFontcolor.BackColor = value;
            }
        }

        /// <summary>Kein Klick öffnet die Farbauswahl.</summary>
        [DefaultValue(false)]
        public bool Protected { get; set; }

        private void buFontcolor_Click(object sender, EventArgs e)
        {
            if (Protected)
                return;
            // null: die Auswahl wurde abgebrochen
            Color? farbe = Forms.Picker.ZephirColorDialog.Show(Farbe);
            if (farbe == null)
                return;
            Farbe = farbe.Value;
            ContentChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
