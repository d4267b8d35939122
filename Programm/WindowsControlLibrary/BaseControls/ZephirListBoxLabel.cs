using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Daten.Basis;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Daten;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// Mit Hilfe dieses Steuerelements lassen sich die Properties "Rechtsbündig" und "Linksbündig" 
    /// für ListBoxen festlegen.
    /// Außerdem kann mit diesem Steuerelement ein bestimmtes Item der Liste vorgegeben werden, welches dann 
    /// angezeigt wird.
    /// </summary>
    public class ZephirListBoxLabel : ZephirListBox
    {
        /// <summary>
        /// Eckpunkte des Ausklapp-Dreiecks.
        /// </summary>
        private PointF PunktDreieckA, PunktDreieckB, PunktDreieckC;
        /// <summary>
        /// Filled by Itemssetzen; ItemSelektieren, ItemssetzenSichtbar and MouseClick use it
        /// without a null check.
        /// </summary>
        private EnumWrapper[] itemliste = null;
        private Type type;
        private bool rechtsbündig = false;
        private int id = 0;
        private int linienstärke = 1;
        /// <summary>
        /// The one-row height, taken from ItemHeight in the constructor, which sets the collapsed
        /// height.
        /// </summary>
        private int ursprungshöhe;
        /// <summary>
        /// When false, the next SelectedIndexChanged does not collapse the list; that handler sets
        /// it back to true every time.
        /// </summary>
        private bool selektion = true;
        private object selektierterEintrag;
        private System.ComponentModel.IContainer components;

        #region Konstruktor
        /// <summary>
        /// Initialisiert eine neue Instanz der ZephirListBoxLabel-Klasse.
        /// </summary>
        public ZephirListBoxLabel()
            : base()
        {
            InitializeComponent();
            User User;
            if( ( User = User.Current ) == null )
                return;
            // Owner drawing is needed for the right alignment and the dropdown triangle in
            // DrawItem.
            this.DrawMode = DrawMode.OwnerDrawFixed;
            DrawItem += new DrawItemEventHandler( ZephirListBoxLabel_DrawItem );
            this.Leave += new System.EventHandler( ZephirListBoxLabel_Leave );
            MouseClick += new MouseEventHandler( ZephirListBoxLabel_MouseClick );
            SelectedIndexChanged += new EventHandler( ZephirListBoxLabel_SelectedIndexChanged );
            // Read after InitializeComponent has set ItemHeight to 15, so the collapsed height is
            // 15 pixels.
            ursprungshöhe = ItemHeight;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gibt an, ob der Text der ListBox rechtsbündig angezeigt wird.
        /// </summary>
        /// <value>Gibt an, ob der Text in der ListBox rechtsbündig ausgerichtet werden soll.</value>
        public bool Rechtsbündig
        {
            set
            {
                rechtsbündig = value;
            }
            get
            {
                return rechtsbündig;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the control is protected.
        /// </summary>
        /// <remarks>
        /// Wird das ZephirListBoxLabel protected, wird es deaktiviert und bei
        /// aufgeklappter Liste das selektierte Item übernommen.
        /// </remarks>
        public override bool Protected
        {
            get
            {
                return !this.Enabled;
            }

            set
            {
                // Protected is the same as disabled: the getter returns the negation of Enabled.
                this.Enabled = !value;
                // If the list is open, protecting it keeps the current selection and closes the
                // list; the cast assumes a selected EnumWrapper.
                if( value && Items.Count > 1 )
                    ItemSelektieren( ( (EnumWrapper)this.SelectedItem ).ID );
            }
        }

        /// <summary>
        /// Diese Property gibt das angezeigte Item zurück, falls genau eines angezeigt wird.
        /// </summary>
        /// <value>Das einzige angezeigte Item, sonst null.</value>
        public Object SelektiertesItem
        {
            get
            {
                // The list is collapsed exactly when it holds one item; while open, this returns
                // null.
                if( Items.Count == 1 )
                    return Items[ 0 ];
                else
                    return null;
            }
        }
        #endregion

        #region Methoden

        #region Dreieckeinblenden

        /// <summary>
        /// Zeichnet das  eigentlich so ganz normale Ausklapp-Dreieck
        /// </summary>
        private void Dreieckeinblenden()
        {
            // A small triangle at the right edge: the tip 7 pixels in, at half height, and the
            // base from one third to two thirds of the height.
            PunktDreieckA = new PointF( this.Width - 7, this.Height / 2 );
            PunktDreieckB = new PointF( this.Width - linienstärke, this.Height / 3 );
            PunktDreieckC = new PointF( this.Width - linienstärke, this.Height / 3 * 2 );
            // Drawn straight onto the control, outside of paint, so a later repaint can remove it.
            Graphics g = this.CreateGraphics();
            Rectangle rect = this.ClientRectangle;

            GraphicsPath path = new GraphicsPath();
            path.AddLines( new PointF[] { PunktDreieckA, PunktDreieckB, PunktDreieckC } );

            PathGradientBrush pgb = new PathGradientBrush( path );
            pgb.SurroundColors = new Color[] { Color.Black };
            pgb.CenterColor = Color.Black;

            g.FillRectangle( pgb, rect );

            LinearGradientBrush gb = new LinearGradientBrush( rect, Color.Black, Color.Black, 1 );
            Pen p = new Pen( gb, 1 );
            g.DrawLine( p, PunktDreieckA, PunktDreieckB );
            g.DrawLine( p, PunktDreieckA, PunktDreieckC );
            g.DrawLine( p, PunktDreieckB, PunktDreieckC );
            p.Dispose();
            gb.Dispose();
            pgb.Dispose();
            path.Dispose();
            g.Dispose();
        }
        #endregion

        #region ItemSelektieren
        /// <summary>
        /// Mit Hilfe dieser Methode kann man ein bestimmtes Element der Liste markieren.
        ///  Falls dieses Element nicht vorhanden ist, wird die Methode einfach beendet.
        /// </summary>
        /// <param name="ID">ID des des zu markierenden Elementes.</param>
        public void ItemSelektieren( int ID )
        {
            // Collapses to one row; if the ID is not found the list stays empty and the earlier
            // selectierterEintrag is kept.
            Items.Clear();
            // The collapsed height is the original single-row height.
            this.Height = ursprungshöhe;
            id = ID;
            foreach( EnumWrapper item in itemliste )
            {
                if( item.ID == ID )
                {
                    selektierterEintrag = item;
                    Items.Add( item );
                    return;
                }
            }
        }
        #endregion

        #region Itemssetzen

        /// <summary>       
        /// Setzt die Itemliste anhand des übergebenen Typs.
        /// </summary>
        /// <param name="Type">Typ, dessen Werte in die Liste übernommen werden.</param>
        public void Itemssetzen( Type Type )
        {
            Items.Clear();
            type = Type;

            // Only these three types fill the list; any other type leaves the previous itemliste
            // in place.
            if( Type == typeof( UmsatzsteuerIDArt ) )
                itemliste = WindowsControlLibrary.Belege.UmsatzsteuerIDArt.GetValues();
            else if( Type == typeof( SteuerNrArt ) )
                itemliste = SteuerNrArt.GetValues();
            else if( Type == typeof( DokArt ) )
                itemliste = DokArt.GetValues();

            // Each call moves the control one pixel right and makes it one pixel narrower, so
            // repeated calls add up.
            Point Position = this.Location;
            Position.X += 1;
            this.Location = Position; // 1 Pixel Rechts
                this.Width -= 1;// 1 Pixel "weniger"
            
        }
        #endregion

        #region ItemssetzenSichtbar

        /// <summary>
        /// Die Methode fügt alle Elemente in die ListBox ein.
        /// </summary>
        public void ItemssetzenSichtbar()
        {
            Items.Clear();
            Items.AddRange( itemliste );
            // One row for each entry plus a spare row; for example, 4 entries of 15 pixels give 75
            // pixels.
            this.Height = ItemHeight * itemliste.Length + ItemHeight;
        }
        #endregion

        #region ZephirListBoxLabel_DrawItem
        /// <summary>
        /// Zeichnet die rechtsbündigen Listeneinträge.
        /// </summary>
        /// <param name="sender">Das Object, welches das Event ausgelöst hat.</param>
        /// <param name="e">Argumente des Zeichenvorgangs.</param>
        void ZephirListBoxLabel_DrawItem( object sender, DrawItemEventArgs e )
        {
            e.DrawBackground();
            Brush brush = Brushes.Black;

            // The triangle appears only on the collapsed, editable label.
            bool dreieckeinblenden = !this.Protected && Items.Count == 1;

            if( e.Index >= 0 )
            {
                // Draw the text directionally.
                if( !this.rechtsbündig )
                    e.Graphics.DrawString( Items[ e.Index ].ToString(), e.Font, brush,
                       e.Bounds, StringFormat.GenericDefault );
                else
                {
                    string text = Items[ e.Index ].ToString();
                    float textsize = e.Graphics.MeasureString( text, e.Font ).Width;
                    // Right alignment is measured against the whole control width, not the item
                    // bounds.
                    float alignmentoffset = this.Width - textsize;
                    if(dreieckeinblenden)
                        alignmentoffset = alignmentoffset - ( this.Width - linienstärke - ( this.Width - 7 ) );//Platz für Dreieck machen
                    e.Graphics.DrawString( text, e.Font, brush, alignmentoffset, e.Bounds.Top );
                }
                e.DrawFocusRectangle();
                if( dreieckeinblenden )
                {
                    Dreieckeinblenden();
                }
            }
        }
        #endregion

        #region ZephirListBoxLabel_Leave

        /// <summary>
        /// Setzt das selektierte Item
        /// </summary>
        /// <param name="sender">Das Object, welches das Event ausgelöst hat.</param>
        /// <param name="e">Argumente des Zephir_Controls.</param>
        private void ZephirListBoxLabel_Leave( object sender, EventArgs e )
        {
            // Leaving while the list is open accepts the highlighted entry and collapses it again.
            if( !this.Protected && Items.Count > 1 && this.SelectedItem != null )
                ItemSelektieren( ( (EnumWrapper)this.SelectedItem ).ID );
        }
        #endregion

        #region ZephirListBoxLabel_MouseClick

        /// <summary>
        /// Zeigt mehrere Items in der ListBox
        /// </summary>
        /// <param name="sender">Das Object, welches das Event ausgelöst hat.</param>
        /// <param name="e">Argumente des Zephir_Controls.</param>
        void ZephirListBoxLabel_MouseClick( object sender, MouseEventArgs e )
        {
            if( this.Protected )
                return;
            // Opens only from the collapsed state and only when there is more than one entry to
            // choose from.
            if( Items.Count == 1 && !( itemliste.Length <= 1 ) )
            {
                ItemssetzenSichtbar();
                // Setting SelectedItem below raises SelectedIndexChanged; the flag stops that
                // event from collapsing the list straight away.
                selektion = false;
                this.SelectedItem = selektierterEintrag;
                selektion = true;
            }
        }
        #endregion

        #region ZephirListBoxLabel_SelectedIndexChanged

        /// <summary>
        /// Übernimmt das ausgewählte Item und zeigt nur noch dieses an
        /// </summary>
        /// <param name="sender">Das Object, welches das Event ausgelöst hat.</param>
        /// <param name="e">Argumente des Zephir_Controls.</param>
        void ZephirListBoxLabel_SelectedIndexChanged( object sender, EventArgs e )
        {
            // Only a user choice in the open list is accepted and reported as a content change.
            if( !this.Protected && selektion && SelectedItem != null && Items.Count > 1 )
            {
                ItemSelektieren( ( (EnumWrapper)this.SelectedItem ).ID );
                this.OnContentChanged();
            }
            // Resets the flag after each change, so only the one selection caused by the code is
            // skipped.
            selektion = true;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( this.components != null ) )
            {
                this.components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.BackColor = System.Drawing.SystemColors.Control;

            this.BorderStyle = System.Windows.Forms.BorderStyle.None;

            this.ItemHeight = 15;

        }
        #endregion
        #endregion
    }
}
