/*
 * Delays the change notification of a search box. Every text change restarts a 500 ms Windows
 * Forms timer, so TextChangedComplete fires only after a pause with no newer change, or at once on
 * Enter. Both paths go through Melden, which stops the timer first, so one pause raises the event
 * only once.
 */
namespace WindowsControlLibrary.SpecialControls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Textfeld für Suchbegriffe: meldet TextChangedComplete erst, wenn nach der letzten Änderung
    /// 500 ms keine weitere Eingabe kam (wie der Suchverzögerungs-Timer der Suchpanels), oder sofort bei Enter.
    /// </summary>
    [DesignerCategory("Code")]
    public class TextChangedCompleteTextBox : System.Windows.Forms.TextBox
    {
        private readonly System.Windows.Forms.Timer verzögerungsTimer = new System.Windows.Forms.Timer { Interval = 500 };

        public event EventHandler TextChangedComplete;

        public TextChangedCompleteTextBox()
        {
            verzögerungsTimer.Tick += (s, e) => Melden();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Stopping before starting restarts the full interval, so each keystroke within 500 ms
            // pushes the event back again.
            verzögerungsTimer.Stop();
            verzögerungsTimer.Start();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter)
            {
                // Enter is consumed here and not passed on as a key press.
                e.SuppressKeyPress = true;
                Melden();
            }
        }

        private void Melden()
        {
            verzögerungsTimer.Stop();
            TextChangedComplete?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                verzögerungsTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
