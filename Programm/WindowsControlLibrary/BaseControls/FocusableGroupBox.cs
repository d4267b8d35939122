using System;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// GroupBox, die den Fokus ihrer Unterelemente verfolgt und Befehle an das
    /// erste enthaltene ICommandableControl weiterleitet.
    /// </summary>
    public class FocusableGroupBox
        : GroupBox, ICommandableControl
    {
        /// <summary>
        /// The first ICommandableControl found among the children; commands are passed to it.
        /// </summary>
        private ICommandableControl cc;
        private bool activated;
        /// <summary>
        /// Makes sure handlers are installed only once, the first time the box becomes visible.
        /// </summary>
        private bool registered;
        private bool minimalistisch = false;

        /// <summary>
        /// ActivatedChanged-Event
        /// </summary>
        public event EventHandler ActivatedChanged;
        /// <summary>
        /// StateChanged-Event
        /// </summary>
        public event EventHandler StateChanged;
        private System.ComponentModel.IContainer components;        
        #region Konstruktor
        /// <summary>
        /// Initialisiert eine neue Instanz der FocusableGroupBox-Klasse.
        /// </summary>
        public FocusableGroupBox()
            : base()
        {
            InitializeComponent();
            User User;
            if( ( User = User.Current ) == null )
                return;
        }
        #endregion

        #region Properties

        #region Activated
        /// <summary>
        /// Gibt an, ob sich das Control aktuell im Focus befindet
        /// </summary>
        [System.ComponentModel.DefaultValue( false )]
        public bool Activated
        {
            get
            {
                return activated;
            }
            set
            {
                // An assignment, not a comparison: it stores the value, then blue means active and
                // black means inactive.
                if( activated = value )
                    this.ForeColor = Color.Blue;
                else
                    this.ForeColor = System.Drawing.Color.Black;
            }
        } 
        #endregion

        /// <summary>
        /// Gets or sets whether this Box is minimalistic, i.e. its display rectangle
        /// matches the client size minus the padding.
        /// </summary>
        [System.ComponentModel.Category( "Appearance" )]
        [System.ComponentModel.DefaultValue(false)]
        public bool Minimalistisch
        {
            get
            {
                return minimalistisch;
            }
            set
            {
                minimalistisch = value;
            }
        }

        /// <summary>
        /// Gets or sets the rectangle that represents the display area of the control.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                if(!Minimalistisch)
                    return base.DisplayRectangle;
                else
                {
                    // Drops the GroupBox caption and border inset; the sizes are kept at zero or
                    // more when the padding is bigger than the control.
                    return new System.Drawing.Rectangle( 
                        this.Padding.Left, 
                        this.Padding.Top, 
                        Math.Max( 0, ClientSize.Width - Padding.Horizontal ), 
                        Math.Max( 0, ClientSize.Height - Padding.Vertical ) );
                }
            }
        }
        #endregion

        #region Methoden

        #region CanExecuteCommand

        /// <summary>
        /// CanExecuteCommand
        /// </summary>
        /// <param name="CMD"></param>
        public bool CanExecuteCommand( ControlCommand CMD )
        {
            // cc is set only after the box has been shown and a child that takes commands was
            // found; before that these calls throw.
            return cc.CanExecuteCommand( CMD );
        }        
        #endregion

        #region ExecuteCommand

        /// <summary>
        /// ExecuteCommand
        /// </summary>
        /// <param name="CMD"></param>
        public void ExecuteCommand( ControlCommand CMD )
        {
            cc.ExecuteCommand( CMD );
        }        
        #endregion

        #region GotFocusHandlerInstallieren

        /// <summary>
        /// Installiert den GotFocus-Handler
        /// </summary>
        /// <param name="Ctrl"></param>
        public void GotFocusHandlerInstallieren( Control Ctrl )
        {
            // Enter is used because it fires when focus moves into any child, not only onto this
            // one control.
            Ctrl.Enter += new EventHandler( ctrl_GotFocus );
            foreach( Control ctrl in Ctrl.Controls )
            {
                // Only the first match is kept, and nested FocusableGroupBoxes are skipped so they
                // keep their own commands.
                if( ctrl is ICommandableControl && !( ctrl is FocusableGroupBox ) && cc == null )
                {
                    ICommandableControl iccctrl = (ICommandableControl)ctrl;
                    cc = iccctrl;
                    iccctrl.StateChanged += new EventHandler( tmp_StateChanged );
                }
                // Recurses into every child, including nested group boxes, so focus anywhere
                // inside marks this box as active.
                GotFocusHandlerInstallieren( ctrl );
            }
        }        
        #endregion

        #region OnActivatedChanged

        /// <summary>
        /// Raises the ActivatedChanged event.
        /// </summary>
        private void OnActivatedChanged()
        {
            if( ActivatedChanged != null )
                ActivatedChanged( this, EventArgs.Empty );
        }        
        #endregion

        #region OnStateChanged

        /// <summary>
        /// Raises the StateChanged-Event.
        /// </summary>
        private void OnStateChanged()
        {
            if( StateChanged != null )
                StateChanged( this, EventArgs.Empty );
        }        
        #endregion

        #region ctrl_GotFocus

        /// <summary>
        /// GotFocus-Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctrl_GotFocus( object sender, EventArgs e )
        {
            Activated = true;
            OnActivatedChanged();
        }        
        #endregion

        #region OnLeave

        /// <summary>
        /// OnLeave
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLeave( EventArgs e )
        {
            // The state is set before the base Leave handlers run, and listeners are told after
            // them.
            Activated = false;
            base.OnLeave( e );
            OnActivatedChanged();
        }        
        #endregion

        #region OnVisibleChanged

        /// <summary>
        /// OnVisibleChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnVisibleChanged( EventArgs e )
        {
            User User;
            // When there is no user, this returns before the base call, so VisibleChanged is not
            // raised either.
            if( ( User = User.Current ) == null )
                return;

            base.OnVisibleChanged( e );

            if( Visible && !registered )
            {
                registered = true;

                // Runs on the first show, when all children exist; children added later get no
                // Enter handler.
                GotFocusHandlerInstallieren( this );
                if( cc != null )
                {
                    MdiToolbarForm mtf = this.FindForm() as MdiToolbarForm;
                    if( mtf != null )
                    {
                        Control parent = this;
                        while( parent != null )
                        {

                            // Boxes inside a SuchPanel are not linked to the form's toolbar.
                            if( parent is SuchPanel )
                                return;

                            parent = parent.Parent;
                        }

                        // Links the box to the toolbar form only when it has a child that takes
                        // commands.
                        ActivatedChanged += new EventHandler( mtf.fgb_ActivatedChanged );
                    }
                }
            }
        }        
        #endregion

        #region tmp_StateChanged

        /// <summary>
        /// tmp_StateChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmp_StateChanged( object sender, EventArgs e )
        {
            OnStateChanged();
        }        
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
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
            // 
            // FocusableGroupBox
            //
        }
        #endregion
        #endregion
    }
}
