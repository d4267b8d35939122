/*
 * Draws a round LED-style indicator that repaints itself when its state changes. Setting Activated
 * stores the flag and invalidates the control, and the Paint handler then fills an ellipse
 * spanning the client area with a green or red radial gradient.
 */
namespace Forms.Dokumentenverwaltung.Dms
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using WindowsControlLibrary.Benutzerverwaltung;


    /// <summary>
    /// Liefert LEDs mit grünem oder rotem Farbverlauf
    /// </summary>
    public partial class LED : UserControl
    {
        private bool activated = false;

        private readonly Color[] gradientSphereRed = new[]
        {
            Color.FromArgb(255, 255, 70, 70), Color.Tomato, Color.Coral, Color.PeachPuff
        };

        private readonly Color[] gradientSphereGreen = new[]
        {
            Color.FromArgb(59, 235, 59), Color.LawnGreen, Color.GreenYellow, Color.PaleGreen
        };

        private readonly Color[] gradientSphereYellow = new[]
        {
            Color.FromArgb(255, 255, 220, 70), Color.Gold, Color.Yellow, Color.LightYellow
        };


        /// <summary>
        /// Initializes a new instance of the <see cref="LED"/> class.
        /// </summary>
        public LED()
        {
            this.InitializeComponent();

            _ = User.Current;
        }

        /// <summary>
        /// Ändert Farbe in Abhängigkeit; ist aktiv; dann grün sonst rot
        /// </summary>
        public bool Activated
        {
            get => activated;
            set
            {
                // Invalidate queues a repaint, so the new colour appears on the next Paint event
                // without any caller having to redraw.
                activated = value;
                Invalidate();
            }
        }


        /// <summary>
        /// Malt den Kugelfarbverlauf
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LED_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            Rectangle innerCircle = ClientRectangle;

            using (var path = new GraphicsPath())
            {
                path.AddEllipse(innerCircle);
                using (var brush = new PathGradientBrush(path))
                {
                    // Puts the brightest point up and to the left, so the fill looks lit like a
                    // sphere; a 30x30 control gets its centre at (10, 7.5).
                    brush.CenterPoint = new PointF(innerCircle.Width / 3f, innerCircle.Height / 4f);
                    // With InterpolationColors, position 0 is the ellipse edge and 1 is the centre
                    // point, so the first, strongest colour sits at the rim and the palest at the
                    // highlight.
                    ColorBlend colorBlend = new ColorBlend(4)
                    {
                        Colors = Activated ? gradientSphereGreen : gradientSphereRed,
                        Positions = new[] {0.0f, 0.3f, 0.6f, 1.0f}
                    };

                    brush.InterpolationColors = colorBlend;
                    brush.FocusScales = new PointF(0f, 0f);
                    e.Graphics.FillRectangle(brush, innerCircle);
                }
            }
        }
    }
}
