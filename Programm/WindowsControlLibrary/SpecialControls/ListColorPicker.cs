/*
 * Makes the text of the inherited buFontcolor button blink while it has focus, switching its
 * ForeColor between the system window text color and white every 500 milliseconds. Leaving the
 * button stops the timer and restores the first color. IsForeColor always returns false.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>
    /// Label, welches auf klick einen Farbdialog öffnet und dieser in der Anzeigefarbe gesetzt wird
    /// </summary>
    public class ListColorPicker : ColorPicker
    {
        Timer timer1;
        /// <summary>
        /// Entry 0 is the resting color and entry 1 is the blink color.
        /// </summary>
        Color[] colors = new Color[] { SystemColors.WindowText, Color.White };
        int index;

        /// <summary>
        /// erzeugt neues Objekt ListColorPicker
        /// </summary>
        public ListColorPicker()
        {
            if (User.Current == null) return;

            index = 0;
            buFontcolor.ForeColor = colors[index];

            timer1 = new Timer();
            timer1.Interval = 500;
            timer1.Tick += new System.EventHandler(this.timer1_Tick);

            buFontcolor.Enter += new System.EventHandler(this.button2_Enter);
            buFontcolor.Leave += new System.EventHandler(this.button2_Leave);
        }

        /// <summary>
        /// wenn true, wird die Farbe im Vordergrund angezeigt
        /// </summary>
        [Browsable(false)]
        [DefaultValue(false)]
        public override bool IsForeColor
        {
            get
            {
                // Always false, and there is no setter here.
                return false;
            }
        }

        #region private Members
        private void button2_Enter(object sender, System.EventArgs e)
        {
            timer1.Start();
        }

        private void button2_Leave(object sender, System.EventArgs e)
        {
            timer1.Stop();
            // The index is reset so the text does not stay white after focus leaves.
            index = 0;
            buFontcolor.ForeColor = colors[index];
        }

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // Toggles between 0 and 1: from 0 it becomes 1, from 1 it becomes 0. Update repaints
            // the button at once.
            index = 1 - index;
            buFontcolor.ForeColor = colors[index];
            buFontcolor.Update();
        }
        #endregion
    }
}
