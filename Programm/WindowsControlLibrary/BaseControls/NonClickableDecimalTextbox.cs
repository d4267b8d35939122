/*
 * Displays a decimal value as text that can be read but not edited, selected or given a caret.
 * WndProc swallows mouse, selection and focus messages, PreProcessMessage discards key-downs, and
 * the caret is hidden on focus. TextChanged also runs on every resize. When the text is wider than
 * the box, it stores the text in the tooltip's Tag, which the mouse handlers show and hide. It
 * attaches the copy menu only for a nonzero value with displayable text while CopyEnabled is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.SpecialControls;
using System.ComponentModel;

namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// Ist eine non klickbare Textbox, man kann den Text nur lesen, aber nicht markieren
    /// </summary>
    public class NonClickableDecimalTextbox
        : DecimalTextBox
    {
        #region Instanzvariablen
        private bool _ToolTipEnabled = true;
        /// <summary>
        /// Its Tag holds the text only while that text overflows the box and is null otherwise; the
        /// mouse handlers use that null test to decide whether to show anything.
        /// </summary>
        private ToolTip MainToolTip;
        /// <summary>
        /// DLL-Import, versteckt den Cursor bei entsprechender TextBox
        /// </summary>
        /// <param name="hWnd">Handle des Fensters.</param>
        /// <returns>Statuscode.</returns>
        [DllImport( "user32.dll" )]
        public static extern bool HideCaret( IntPtr hWnd );
        /// <summary>
        /// Set through CopyEnabled; TextChanged attaches the context menu only while this is true.
        /// </summary>
        private bool _CopyPossible;
        /// <summary>
        /// EM_SETSEL and the mouse and focus messages are dropped in WndProc, WM_KEYDOWN in
        /// PreProcessMessage.
        /// </summary>
        private const int EM_SETSEL = 0xB1;
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KILLFOCUS = 8;
        private const int WM_LBUTTONDBLCLK = 0x203;
        private const int WM_LBUTTONDOWN = 0x201;
        private const int WM_MOUSEMOVE = 0x200;
        private const int WM_SETFOCUS = 7;
        private System.ComponentModel.IContainer components;
        private ContextMenuStrip MainContextmenu;
        private ToolStripMenuItem tsmiCopy; 
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Initialisiert eine neue Instanz der NonClickableDecimalTextbox-Klasse.
        /// </summary>
        public NonClickableDecimalTextbox()
            : base()
        {
            InitializeComponent();
            User User;
            // Without a current user the assignments below are skipped, while the tooltip, menu
            // and event hooks from InitializeComponent are already in place.
            if( ( User = User.Current ) == null )
                return;

            // Input is blocked by the message filters rather than by ReadOnly or protection, so
            // the box stays enabled; disabling shortcuts also removes the built-in shortcut keys
            // and default context menu.
            this.ShortcutsEnabled = false;
            this.Enabled = true;
            Protected = false;
            ProtectedSperre = false;
            this.ReadOnly = false;
            this.Cursor = Cursors.Default;
            
            this.SetStyle( ControlStyles.SupportsTransparentBackColor, true );
        }
        #endregion

        #region Properties

        #region CopyEnabled

        /// <summary>
        /// Gets our sets whether the TextBox can be copied or not.
        /// </summary>
        [Category( "Custom Properties" )]
        public Boolean CopyEnabled
        {
            get
            {
                return _CopyPossible;
            }

            set
            {
                _CopyPossible = value;
                // Turning copying on attaches the menu at once, even for empty text; the next text
                // or size change re-applies the full conditions.
                if( value == false )
                    this.ContextMenuStrip = null;
                else
                    this.ContextMenuStrip = MainContextmenu;
            }
        }
        #endregion

        #region ToolTipEnabled

        /// <summary>
        /// Gets or sets the value whether the ToolTip-Popup is active or not
        /// </summary>
        [Category( "Custom Properties" )]
        public bool ToolTipEnabled
        {
            get
            {
                return _ToolTipEnabled;
            }

            set
            {
                _ToolTipEnabled = value;
                // Re-enabling does not re-measure the text; Tag keeps what the last TextChanged
                // stored until the next text or size change.
                if( value == false )
                {
                    MainToolTip.Active = false;
                }
                else
                {
                    MainToolTip.Active = true;
                }
            }
        }
        #endregion 

        #endregion

        #region Private Methoden

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( NonClickableDecimalTextbox ) );
            this.MainToolTip = new System.Windows.Forms.ToolTip( this.components );
            this.MainContextmenu = new System.Windows.Forms.ContextMenuStrip( this.components );
            this.tsmiCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.MainContextmenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainToolTip
            // 
            this.MainToolTip.ShowAlways = true;
            // 
            // MainContextmenu
            // 
            this.MainContextmenu.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.tsmiCopy} );
            this.MainContextmenu.Name = "MainContextmenu";
            this.MainContextmenu.Size = new System.Drawing.Size( 122, 26 );
            // 
            // tsmiCopy
            // 
            this.tsmiCopy.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.tsmiCopy.Image = ( (System.Drawing.Image)( resources.GetObject( "tsmiCopy.Image" ) ) );
            this.tsmiCopy.Name = "tsmiCopy";
            this.tsmiCopy.Size = new System.Drawing.Size( 121, 22 );
            this.tsmiCopy.Text = "Kopieren";
            this.tsmiCopy.ToolTipText = "Kopiert vorhandenen Text in die Zwischenablage";
            this.tsmiCopy.Click += new System.EventHandler( this.tsmiCopy_Click );
            // 
            // NonClickableDecimalTextbox
            // 
            this.SizeChanged += new System.EventHandler( NonClickableDecimalTextbox_SizeChanged );
            this.TextChanged += new System.EventHandler( NonClickableTextbox_TextChanged );
            this.MouseEnter += new System.EventHandler( NonClickableTextbox_MouseEnter );
            this.MouseLeave += new System.EventHandler( NonClickableTextbox_MouseLeave );
            this.MainContextmenu.ResumeLayout( false );
            this.ResumeLayout( false );

        } 
        #endregion

        #region NonClickableDecimalTextbox_SizeChanged

        private void NonClickableDecimalTextbox_SizeChanged( object sender, EventArgs e )
        {
            // A resize can make the same text start or stop overflowing, so tooltip and menu state
            // are recomputed.
            NonClickableTextbox_TextChanged( sender, e );
        }
        #endregion

        #region NonClickableTextbox_MouseEnter

        /// <summary>
        /// MouseEnter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NonClickableTextbox_MouseEnter( Object sender, EventArgs e )
        {
            if( _ToolTipEnabled )
            {
                if( MainToolTip.Tag != null )
                {
                    MainToolTip.Active = true;
                    // The y offset of Height places the tooltip just below the box; Active is set
                    // again because TextChanged switches it off whenever the text fits.
                    MainToolTip.Show( MainToolTip.Tag.ToString(), this, 0, this.Height );
                }
            }
        }
        #endregion

        #region NonClickableTextbox_MouseLeave

        /// <summary>
        /// MouseLeave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NonClickableTextbox_MouseLeave( Object sender, EventArgs e )
        {
            if( _ToolTipEnabled )
            {
                if( this.MainToolTip.Tag != null )
                {
                    this.MainToolTip.Hide( this );
                }
            }
        } 
        #endregion

        #region NonClickableTextbox_TextChanged

        /// <summary>
        /// Aktualisiert Tooltip und Kontextmenü, wenn sich Text oder Größe ändern
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event data</param>
        private void NonClickableTextbox_TextChanged( object sender, EventArgs e )
        {
            // With tooltips off the method returns before the context-menu logic too, so the menu
            // keeps the state CopyEnabled last gave it.
            if( !ToolTipEnabled )
                return;

            if( _ToolTipEnabled )
            {
                // Compares the rendered text width with the control width: text measuring 130
                // pixels in a 100-pixel box gets the tooltip, 80 pixels clears it.
                Size Bounds = TextRenderer.MeasureText( Text, this.Font );
                if( Bounds.Width > this.Width )
                {
                    _ToolTipEnabled = true;
                    MainToolTip.SetToolTip( this, Text );
                    MainToolTip.Tag = Text;
                }
                else
                {
                    MainToolTip.Active = false;
                    MainToolTip.Tag = null;
                }
            }
            // A zero Value or the translation of "Nicht Definiert" removes the menu even with
            // CopyEnabled set, as does empty text.
            if( !String.IsNullOrEmpty( Text ) && Text.Length > 0 && Value != 0m 
                && Text != Sprachtools.Translate( "Nicht Definiert" ) )
            {
                if( _CopyPossible )
                    this.ContextMenuStrip = MainContextmenu;
            }
            else
                this.ContextMenuStrip = null;
        } 
        #endregion

        #region OnGotFocus

        /// <summary>
        /// OnGotFocus
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus( EventArgs e )
        {
            base.OnGotFocus( e );
            // Runs after the base handling so that the caret shown on focus is hidden again.
            HideCaret( this.Handle );
        } 
        #endregion

        #region PreProcessMessage

        /// <summary>
        /// PreProcessMessage
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override bool PreProcessMessage( ref Message msg )
        {
            // Reporting every key-down as already processed keeps it from being dispatched, so
            // typing cannot change the text.
            if( msg.Msg == WM_KEYDOWN )
                return true;

            return base.PreProcessMessage( ref msg );
        }
        #endregion

        #region tsmiCopy_Click

        /// <summary>
        /// Event fires when user clicks the "Copy" menu item.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">Any event information passed back from the event.</param>
        private void tsmiCopy_Click( object sender, EventArgs e )
        {
            if( String.IsNullOrEmpty( Text ) )
                return;
            // Clipboard.SetText throws on null or empty strings, which the guard above avoids.
            System.Windows.Forms.Clipboard.SetText( Text );
        } 
        #endregion

        #region WndProc

        /// <summary>
        /// WndProc
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc( ref Message m )
        {
            // The listed messages never reach the edit control, so neither clicks nor EM_SETSEL
            // can select text and the base does not process focus changes; other messages,
            // including those behind the right-click context menu, pass on.
            if( m.Msg == EM_SETSEL || m.Msg == WM_MOUSEMOVE || m.Msg == WM_LBUTTONDBLCLK || m.Msg == WM_LBUTTONDOWN ||
            m.Msg == WM_SETFOCUS || m.Msg == WM_KILLFOCUS )
            {
                return;
            }
            else
            {
                base.WndProc( ref m );
            }
        } 
        #endregion

        #endregion
    }
}
