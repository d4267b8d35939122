/*
 * Close button for the popups: a panel that turns gray while hovered and paints an X from two
 * light-gray diagonals inset 6 px. On a 26x27 panel the lines run from (6,6) to (20,21) and from
 * (20,6) to (6,21).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsControlLibrary.Notifications {
    public class PopupClosePanel : Panel {
        private readonly Pen pen = new Pen(new SolidBrush(Color.LightGray), 2);

        public PopupClosePanel() : base() {
        }


        protected override void OnMouseEnter(EventArgs e) {
            base.OnMouseEnter(e);
            BackColor = Color.Gray;
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            Graphics graphics = CreateGraphics();
            int margin = 6;
            graphics.DrawLine(pen, margin, margin, Width - margin, Height - margin);
            graphics.DrawLine(pen, Width - margin, margin, margin, Height - margin);
        }
    }
}
