using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// Stellt eine ComboBox dar, die die verwendeten Farben angezeigt.
    /// </summary>
    public class ColorComboBox : ZephirComboBox
    {
        private System.ComponentModel.IContainer components;

        #region Konstrukor
        /// <summary>
        /// Initialisiert eine neue Instanz der ColorComboBox-Klasse.
        /// </summary>
        public ColorComboBox()
            : base()
        {
            // With no current user (the designer case) the box keeps the normal combo drawing.
            InitializeComponent();
            Benutzerverwaltung.User User;
            if( ( User = Benutzerverwaltung.User.Current ) == null )
                return;

            // Owner drawing is needed for OnDrawItem to run; DropDownList stops the user from
            // typing free text.
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawItem += new DrawItemEventHandler( OnDrawItem );
        }
        #endregion

        #region Methoden

        /// <summary>
        /// Füllt die ColorComboBox mit vorgegebenen Farben.
        /// </summary>
        public void FillWithDefaultColors()
        {
            // These colours are appended to any existing items, so calling the method twice adds
            // each colour again.
            Color[] colors = new Color[] { Color.Black, Color.Gray, Color.DarkBlue, Color.DarkGreen, Color.Blue, 
                Color.Aqua, Color.Green, Color.Yellow,Color.Red,  Color.Brown, Color.Purple, Color.Silver, Color.White };
            foreach( Color c in colors )
                Items.Add( c );
            // Throws if Items is empty, but the loop above always adds thirteen colours first.
            SelectedIndex = 0;
        }

        /// <summary>
        /// Event, welches das Zeichnen eines Elements in der ColorComboBox managed.
        /// </summary>
        /// <param name="sender">Der Event auslösende Automat.</param>
        /// <param name="e">Argumente des Zeichenvorgangs.</param>
        void OnDrawItem( object sender, DrawItemEventArgs e )
        {
            // Index -1 comes when an empty list or the edit area is drawn without an item.
            if( e.Index == -1 ) return; // Wenn der Index invalid ist, beende die Methode 

            int colorwidth = 40; // Die Breite der Farbliste
            e.DrawBackground(); // Zeichnet den Hintergrund
            e.DrawFocusRectangle();  // Zeichnet den Focus Rectangle 

            //Zeichnet das Farbrechteck wobei die Farbe vom aktuell betrachteten Eintrag kommt 
            Color c = (Color)Items[ e.Index ];
            Rectangle r = e.Bounds;
            r.X += 3;
            r.Y += 3;
            r.Width = colorwidth;
            // A 3-pixel inset on each side; for a 16-pixel row the swatch is 40 by 10 pixels,
            // starting at (3, 3).
            r.Height -= 6;
            // Zeichnet das farbige Rechteck am Rande des Eintrages 
            e.Graphics.FillRectangle( new SolidBrush( c ), r ); //This is the actual color rectangle 
            // One pixel less for the outline, because DrawRectangle draws one pixel past the
            // height.
            r.Height -= 1;
            e.Graphics.DrawRectangle( new Pen( Brushes.Gray, 1 ), r );
            // Schreibt den Textnamen des Farbwertes 
            r = e.Bounds;
            r.Offset( 1, 1 );
            // The name starts 44 pixels to the right, just after the 40-pixel swatch, and may be
            // up to 80 pixels wide.
            r.X = r.X + colorwidth + 4;
            r.Width = colorwidth + 40;
            r.Height -= 1;

            // Wählt je nach Ausgewähltheit die im weiteren Umfeld zeichenbare Farbe 
            if( ( e.State & DrawItemState.Selected ) != 0 )
            {
                e.Graphics.DrawString( c.Name, Font, Brushes.White, r );
            }
            else
            {
                e.Graphics.DrawString( c.Name, Font, Brushes.Black, r );
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
