/*
 * A Panel that switches on double-buffered, fully user-painted drawing, but only when a current
 * user exists. Otherwise it keeps the default Panel painting styles.
 */
using System.ComponentModel;
using System.Windows.Forms;

using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.Base
{
    [DesignerCategory("Code")]
    public class DoubleBufferingPanel : Panel
    {
        public DoubleBufferingPanel()
        {
            if (User.Current == null)
                return;

            SetStyle(
                ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer,
                true);

            UpdateStyles();
        }
    }
}
