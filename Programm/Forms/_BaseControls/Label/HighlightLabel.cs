/*
 * A label that highlights while the mouse is over it. On entering, it saves its border style and
 * background colour, then switches to a 3D border with a light blue-grey background. On leaving,
 * it restores the saved values.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Forms._BaseControls.Label;

public class HighlightLabel : System.Windows.Forms.Label
    {
        #region Constructors

        public HighlightLabel() : base()
        {
            
        }

        #endregion
        
        #region Methoden

        private BorderStyle _borderstyleCache;

        private Color _backcolorCache;

        protected override void OnMouseEnter(System.EventArgs e)
        {
            // Ereignis auslösen
            base.OnMouseEnter(e);
            // The values are cached on every enter, so changes made to BorderStyle or BackColor
            // while the label is hovered are overwritten on leave.
            _borderstyleCache = this.BorderStyle;
            _backcolorCache = this.BackColor;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.BackColor = Color.FromArgb(216, 223, 229);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            // Ereignis auslösen
            base.OnMouseLeave(e);
            this.BorderStyle = _borderstyleCache;
            this.BackColor = _backcolorCache;
        }

        #endregion
    }
