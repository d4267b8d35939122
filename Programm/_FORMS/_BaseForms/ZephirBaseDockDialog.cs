using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Daten._Enumerationen.Benutzer;
using System.Diagnostics;
using Daten.Basis;

namespace _FORMS._BaseForms
{
    public class ZephirBaseDockDialog : Form, IDockableForm
    {
        #region Variables

        /// <summary>
        /// Last position for which children were moved; MoveDockChildren moves them by the
        /// difference to the current Location, so it must be reset after any move that children
        /// should not follow.
        /// </summary>
        Point previousLocation;
        /// <summary>
        /// Size captured at ResizeBegin. WinForms also raises ResizeBegin when a move starts. Until
        /// the first ResizeBegin this is an empty size, so LocationChanged moves no children before
        /// then.
        /// </summary>
        private Size formSizeTmp;
        bool _enableDocking = false;
        /// <summary>
        /// Snap range in pixels: an edge counts as near when it is strictly less than 10 px from
        /// the other form's edge.
        /// </summary>
        private const int MAX_MARGIN = 10;
        /// <summary>
        /// Win32 WM_EXITSIZEMOVE (0x232), sent once the user finishes moving or sizing the window.
        /// </summary>
        private const int WM_EXITSIZEMOVE = 562;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Constructor

        public ZephirBaseDockDialog()
        {
            this.InitializeComponent();

            // In design mode the lists stay null, so the docking members must not run there.
            if (Tools.CurrentAnwendung.DesignMode == true)
            {
                return;
            }
            DockParent = null;
            DockChildren = new List<IDockableForm>();
            NichtGedockte = new List<IDockableForm>();
            EnableDocking = false;
            this.AllowDrop = true;
            IsDocked = false;
            // DockMargin is static, so this resets the gap for every dock dialog each time one is
            // constructed.
            DockMargin = 5;
        }//Constructor

        #endregion

        #region Properties

        public IDockableForm DockParent { get; set; }
        public DockingBorder? CurrentDockingBorder { get; set; }
        public ICollection<IDockableForm> DockChildren { get; set; }
        public ICollection<IDockableForm> NichtGedockte { get; set; }

        public Rectangle FormRectangle
        {
            get { return base.ClientRectangle; }
        }
        public Size FormSize
        {
            get { return Size; }
            set { Size = value; }
        }
        public Point FormLocation
        {
            get { return Location; }
            set { Location = value; }
        }
        public bool EnableDocking
        {
            get { return _enableDocking; }
            set { _enableDocking = value; }
        }
        /// <summary>
        /// Weiss die Form, dass sie sich aktuell in einer 
        /// <see cref="IDockableForm"/> Grenze andockt.
        /// </summary>
        public bool IsDocked { get; set; }
        /// <summary>
        /// Gibt an, ob an diese Form andere Forms angedockt sind.
        /// </summary>
        public bool IsDockParent
        {
            // False for an empty list and for a null list, so callers may test this before
            // touching DockChildren.
            get { return DockChildren != null && DockChildren.Count > 0; }
        }
        /// <summary>
        /// Helper um den leeren zwischenraum festzustellen
        /// </summary>
        public static int DockMargin { get; set; }
        /// <summary>
        /// Unteres Ende des Forms
        /// </summary>
        public int FormBottom
        {
            get { return this.Bottom; }
        }

        /// <summary>
        /// Linkes Ende des Forms
        /// </summary>
        public int FormLeft
        {
            get { return this.Left; }
        }

        /// <summary>
        /// Rechtes Ende des Forms
        /// </summary>
        public int FormRight
        {
            get { return this.Right; }
        }

        /// <summary>
        /// Oberes Ende des Forms
        /// </summary>
        public int FormTop
        {
            get { return this.Top; }
        }

        #endregion

        #region Operators
        /// <summary>
        /// Dockt diese Form an die Grenze der angegebenen Form. Ist die Form 
        /// dort schon angedockt, passiert nichts.
        /// </summary>
        /// <param name="Dockable">Andockbare Form, an die sich die momentane 
        /// Form anhängen wird.</param>
        /// <param name="Grenze">Grenze, an der angedockt wird</param>
        public void DockTo(IDockableForm Dockable, DockingBorder Grenze)
        {
            // A form already in the target's child list is not docked a second time. Both forms
            // must have docking enabled, which happens only in Shown.
            if ((Dockable.DockChildren.Contains(this) == false)
                && EnableDocking && Dockable.EnableDocking)
            {
                DockParent = Dockable;
                CurrentDockingBorder = Grenze;
                // The parent is set before snapping because child lists and MouseUp rely on
                // DockParent and CurrentDockingBorder being consistent.
                Dockable.DockChildren.Add(this);
                SnapToBorder(Dockable, Grenze);
                IsDocked = true;
                OnDocksTo(this, new EventArgs());
            }
        }
        /// <summary>
        /// Dockt diese Form an die Grenze der angegebenen Form. Ist die Form 
        /// dort schon angedockt, passiert nichts.
        /// </summary>
        /// <param name="Andockbar">Andockbare Form, an die sich die momentane 
        /// Form anhängen wird.</param>
        /// <param name="Grenze">Grenze, an der angedockt wird</param>
        /// <param name="DockAbstand">Abstand vom Andockpunkt in Pixel, der frei bleibt</param>
        public void DockTo(IDockableForm Andockbar, DockingBorder Grenze,
                            int DockAbstand)
        {
            // Writes the static margin, so the new gap applies to all dock dialogs from now on,
            // not just this call.
            DockMargin = DockAbstand;
            DockTo(Andockbar, Grenze);
        }

        /// <summary>
        /// Überprüft ob die aktuelle Position der From innerhalb der Andockreichweite
        /// des Parents ist und gibt die Grenzposition zurück.
        /// </summary>
        /// <returns></returns>
        private DockingBorder? IsInParentDockRange()
        {
            if (DockParent == null)
                return null;
            // Every IDockableForm used as a parent must be a Form, or this cast throws.
            Form Helper = (Form)DockParent;
            // Edges are checked in the order Bottom, Right, Top, Left, and the first match wins.
            // Each test also needs overlap on the other axis, so a form diagonal to the parent
            // does not match.
            if (Math.Abs(Top - Helper.Bottom) < MAX_MARGIN
                && Left < Helper.Right && Right > Helper.Left)
            {
                return DockingBorder.Bottom;
            }
            else if (Math.Abs(Left - Helper.Right) < MAX_MARGIN
                && Top < Helper.Bottom && Bottom > Helper.Top)
            {
                return DockingBorder.Right;
            }
            else if (Math.Abs(Bottom - Helper.Top) < MAX_MARGIN
                && Left < Helper.Right && Right > Helper.Left)
            {
                return DockingBorder.Top;
            }
            else if (Math.Abs(Right - Helper.Left) < MAX_MARGIN
                && Top < Helper.Bottom && Bottom > Helper.Top)
            {
                return DockingBorder.Left;
            }
            else
                return null;
        }

        /// <summary>
        /// Verschiebt alle angedockten Kinder um die Positionsänderung seit dem letzten Aufruf. 
        /// Die Andockung bleibt im Array erhalten.
        /// </summary>
        public void MoveDockChildren()
        {
            // Example: the parent moves from (100,100) to (130,90), so every child is shifted by
            // (+30,-10).
            int x = Location.X - previousLocation.X;
            int y = Location.Y - previousLocation.Y;

            if (DockChildren.Count > 0)
            {
                foreach (IDockableForm child in DockChildren)
                {
                    Point TempLocation = ((Form)child).Location;
                    TempLocation.X += x;
                    TempLocation.Y += y;
                    ((Form)child).Location = TempLocation;
                }
            }

            // Reset so the next call only applies the movement made after this one.
            previousLocation = Location;
        }

        /// <summary>
        /// Arrangiert seine Position direkt an der angegebenen Grenze
        /// </summary>
        /// <param name="Andockbar"></param>
        /// <param name="Grenze"></param>
        public void SnapToBorder(IDockableForm Andockbar,
            DockingBorder Grenze)
        {
            // Only sizable forms are stretched to the parent's height for side docking or to its
            // width for top and bottom docking. Fixed-size forms keep their size.
            if (Grenze == DockingBorder.Left || Grenze == DockingBorder.Right)
            {
                if (FormBorderStyle == FormBorderStyle.Sizable
                    || FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    if (Andockbar.FormSize.Height != Height)
                        Height = Andockbar.FormSize.Height;
                }
            }

            if (Grenze == DockingBorder.Top || Grenze == DockingBorder.Bottom)
            {
                if (FormBorderStyle == FormBorderStyle.Sizable
                    || FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    if (Andockbar.FormSize.Width != Width)
                        Width = Andockbar.FormSize.Width;
                }
            }

            Point NewLocation = new Point();

            switch (Grenze)
            {
                case DockingBorder.Left:
                    // Left and Right use the client width, not the outer width, so the gap also
                    // depends on the border thickness.
                    NewLocation.X = Andockbar.FormLocation.X - FormRectangle.Width
                        - DockMargin;
                    NewLocation.Y = Andockbar.FormLocation.Y;
                    break;
                case DockingBorder.Right:
                    NewLocation.X = Andockbar.FormLocation.X
                        + Andockbar.FormRectangle.Right + DockMargin;
                    NewLocation.Y = Andockbar.FormLocation.Y;
                    break;
                case DockingBorder.Top:
                    NewLocation.X = Andockbar.FormLocation.X;
                    // Top and Bottom use outer heights with an 8 px overlap. Example: a parent at
                    // Y=100 with height 300 and margin 5 puts a bottom child at 100+300-8+5 = 397.
                    NewLocation.Y = Andockbar.FormLocation.Y - FormSize.Height + 8 - DockMargin;
                    break;
                case DockingBorder.Bottom:
                    NewLocation.X = Andockbar.FormLocation.X;
                    NewLocation.Y = Andockbar.FormLocation.Y + Andockbar.FormSize.Height - 8
                        + DockMargin;
                    break;
                default:
                    // Unknown border values leave the form where it is.
                    NewLocation = Location;
                    break;
            }
            Location = NewLocation;
        }

        /// <summary>
        /// Entfernt diesen Verweis vom Parentarray
        /// </summary>
        public void UndockFromParent()
        {
            if (IsDocked == true && DockParent != null)
            {
                // Does nothing unless the form is both flagged as docked and has a parent.
                // Ctrl+Alt+U on a free form is therefore harmless.
                TopMost = false;

                if (CurrentDockingBorder.HasValue)
                {
                    // Location anpassen damit Form sich von richtiger Grenze
                    Point NewLocation;

                    switch (CurrentDockingBorder.Value)
                    {
                        case DockingBorder.Top:
                            // Moves the form 15 px away from the border it was on. That is beyond
                            // the 10 px snap range, so the next MouseUp does not dock it again at
                            // once.
                            NewLocation = new Point(Location.X, Location.Y - 15);
                            break;
                        case DockingBorder.Bottom:
                            NewLocation = new Point(Location.X, Location.Y + 15);
                            break;
                        case DockingBorder.Left:
                            NewLocation = new Point(Location.X - 15, Location.Y);
                            break;
                        case DockingBorder.Right:
                            NewLocation = new Point(Location.X + 15, Location.Y);
                            break;
                        default:
                            NewLocation = Location;
                            break;
                    }
                    Location = NewLocation;
                }

                // Removal comes first so the parent's DockchildUndocked handlers already see the
                // updated child list. DockParent is cleared only after that event, because the
                // event is raised through it.
                DockParent.DockChildren.Remove(this);
                OnUndockedFromParent(this, new EventArgs());
                DockParent.OnDockchildUndocked(this, new EventArgs());
                DockParent = null;
                CurrentDockingBorder = null;
            }
        }
        #endregion

        #region InternalFunctions
        /// <summary>
        /// Dieser Handler zeigt beim Aktivieren alle angedockten Child Forms an
        /// </summary> 
        private void BaseDockForm_Activated(object sender, EventArgs e)
        {
            if (IsDockParent)
            {
                // Reshows every docked child whenever the parent is activated, so hidden children
                // come back with it.
                foreach (IDockableForm Kind in DockChildren)
                    (Kind as System.Windows.Forms.Form)?.Show();
            }
        }

        /// <summary>
        /// Dieser Handler muss solange die Size der Form geändert wird
        /// die Changed Event abstellen, sonst gibt es unschöne Nebeneffekte
        /// </summary> 
        private void BaseDockForm_ResizeBegin(object sender, EventArgs e)
        {
            // ResizeEnd re-snaps the children, so LocationChanged only moves them while this size
            // stays unchanged.
            formSizeTmp = FormSize;
        }

        private void BaseDockForm_ResizeEnd(object sender, EventArgs e)
        {
            // The cast requires every child to have a border. DockTo always sets one.
            foreach (var Kind in DockChildren)
                Kind.SnapToBorder(this,
                    (DockingBorder)Kind.CurrentDockingBorder);

            // Without this reset, the move made during a resize from the left or top edge would be
            // applied to the children later.
            previousLocation = Location;
        }

        private void BaseDockForm_Shown(object sender, EventArgs e)
        {
            // andocken an bestehende Forms wird erst nach Ausführung des ersten Konstruktors am 
            // Ende des Form_Load-Events freigegeben. Verhindert hier eventuell einen Folgefehler.
            EnableDocking = true;
            // Starting point for moving children, taken once the form has its final position.
            previousLocation = Location;
        }

        private void BaseForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A docked form only detaches itself. A parent closes all of its children.
            if (IsDocked && (DockParent != null))
                UndockFromParent();
            else if (IsDockParent)
            {
                foreach (IDockableForm Child in DockChildren)
                {
                    // DockParent is cleared before Close, so the child's own FormClosing does not
                    // undock and remove itself from DockChildren while it is being enumerated.
                    Child.DockParent = null;
                    ((Form)Child).Close();
                }
                DockChildren.Clear();
            }
            // Gibt alle Formverweise frei sobald das Form geschlossen wird
            if (IsDockParent == false && NichtGedockte != null)
            {
                foreach (IDockableForm FormVerweis in NichtGedockte)
                {
                    // Entries must be ZephirBaseDockDialog instances, or the cast throws. Forms
                    // that were already disposed are skipped.
                    if (((ZephirBaseDockDialog)FormVerweis).IsDisposed == false)
                    {
                        FormVerweis.DockParent = null;
                        ((ZephirBaseDockDialog)FormVerweis).Close();
                    }
                }
                NichtGedockte.Clear();
            }
        }

        //Verschiebt die angedockten Kinder mit, solange die Größe nicht geändert wird
        private void BaseForm_LocationChanged(object sender, EventArgs e)
        {
            // When the size has changed, the move came from a resize and children are handled in
            // ResizeEnd instead.
            if (formSizeTmp == FormSize)
                MoveDockChildren();
        }


        /// <summary>
        /// Docked die Form an einer Grenze ein bzw. überprüft ob sie noch angedockt bleiben soll. 
        /// Warnung: Diese suchen bei D&amp;D-vorgängen wird sehr wahrscheinlich scheitern, da dann
        /// die Form nicht im open form ist.
        /// </summary>
        private void BaseForm_MouseUp(object sender, MouseEventArgs e)
        {
            // A docked form never looks for a new parent. It only re-checks its current one and
            // returns.
            if (IsDocked == true && DockParent != null)
            {
                if (CurrentDockingBorder.HasValue)
                {
                    DockingBorder? Vergleich = IsInParentDockRange();

                    // Outside the snap range it is released. Inside, it re-snaps, possibly to a
                    // different border of the same parent.
                    if (IsInParentDockRange() == null)
                    {
                        UndockFromParent();
                    }
                    else
                    {
                        CurrentDockingBorder = Vergleich;
                        SnapToBorder(DockParent, (DockingBorder)CurrentDockingBorder);
                        DockParent.OnDockingBorderChanged(this, new EventArgs());
                    }
                    return;
                }
            }

            // Only free candidates count: not this form, not one of its own children, and not
            // docked to another form.
            foreach (Form DockableFormKandidat in Application.OpenForms)
            {
                if (DockableFormKandidat != this)
                {
                    if (((DockableFormKandidat as IDockableForm) != null) &&
                        DockChildren.Contains((DockableFormKandidat as IDockableForm)) == false
                            && (DockableFormKandidat as IDockableForm).DockParent == null)
                    {
                        DockingBorder? Border;
                        // Border names the candidate's side: this form's top near the candidate's
                        // bottom means docking on the candidate's Bottom.
                        if (Math.Abs(Top - DockableFormKandidat.Bottom) < MAX_MARGIN
                            && Left < DockableFormKandidat.Right &&
                                Right > DockableFormKandidat.Left)
                        {
                            Border = DockingBorder.Bottom;
                        }
                        // Rechtes Feld
                        else if (Math.Abs(Left - DockableFormKandidat.Right) < MAX_MARGIN
                            && Top < DockableFormKandidat.Bottom &&
                                Bottom > DockableFormKandidat.Top)
                        {
                            Border = DockingBorder.Right;
                        }
                        // Oberes Feld
                        else if (Math.Abs(Bottom - DockableFormKandidat.Top) < MAX_MARGIN
                          && Left < DockableFormKandidat.Right &&
                              Right > DockableFormKandidat.Left)
                        {
                            Border = DockingBorder.Top;
                        }
                        //Linkes Feld
                        else if (Math.Abs(Right - DockableFormKandidat.Left) < MAX_MARGIN
                            && Top < DockableFormKandidat.Bottom &&
                                Bottom > DockableFormKandidat.Top)
                        {
                            Border = DockingBorder.Left;
                        }
                        else
                            Border = null;

                        // Each border of a parent takes at most one child, so a border that is
                        // already used is skipped.
                        if (DockableFormKandidat as IDockableForm != null &&
                            !((IDockableForm)DockableFormKandidat).DockChildren.Any(
                            dock => dock.CurrentDockingBorder == Border) && Border != null)
                        {
                            DockTo(((DockableFormKandidat as IDockableForm)),
                                (DockingBorder)Border);
                            ((DockableFormKandidat as IDockableForm)).OnDockchildDockedOn(this, new EventArgs());
                            if (DockParent != null)
                                break;
                        }

                    }
                }
            }
        }


        #region FormEvents

        public virtual void OnDockchildDockedOn(object sender, EventArgs e)
        {
            DockchildDockedOn?.Invoke(sender, e);
        }

        public virtual void OnDockchildUndocked(object sender, EventArgs e)
        {
            DockchildUndocked?.Invoke(sender, e);
        }

        public virtual void OnDockingBorderChanged(object sender, EventArgs e)
        {
            DockingBorderChanged?.Invoke(sender, e);
        }

        public virtual void OnDocksTo(object sender, EventArgs e)
        {
            DocksTo?.Invoke(sender, e);
        }

        public virtual void OnUndockedFromParent(object sender, EventArgs e)
        {
            UndockedFromParent?.Invoke(sender, e);
        }

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Fires after the child is docked to/geparenTet an dem dieses BaseForm
        /// </summary>
        public event EventHandler DockchildDockedOn;

        /// <summary>
        /// Fires after the child is freed from/geParantT von diesem BaseFrom 
        /// </summary>
        public event EventHandler DockchildUndocked;

        /// <summary>
        /// Fires after the dock border changed and the form is still alreden andockbar
        /// </summary>
        public event EventHandler DockingBorderChanged;

        /// <summary>
        /// Fires every time when the form docks to an andockbar
        /// </summary>
        public event EventHandler DocksTo;

        /// <summary>
        /// Fires Once when after the UnDockFromParentFunction is called
        /// </summary>
        public event EventHandler UndockedFromParent;

        #endregion


        #region Basisfunktionen
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            // Ctrl+Alt+U releases the form from its parent.
            if (keyData == (Keys.U | Keys.Control | Keys.Alt))
            {
                UndockFromParent();
                return true;
            }
            else if (keyData == Keys.Return || keyData == Keys.Escape || keyData == Keys.Space)
            {
                // Only Return, Escape and Space go through the base key handling. Every other key
                // returns false and goes on to normal message handling.
                return base.ProcessCmdKey(ref msg, keyData);
            }
            else
            {
                return false;
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_EXITSIZEMOVE)
            {
                // Dragging by the title bar raises no client MouseUp, so the end of a move or
                // resize runs the dock check here. The cursor position is not used by the handler.
                BaseForm_MouseUp(this, new System.Windows.Forms.MouseEventArgs(MouseButtons.Left, 1,
                    Cursor.Position.X, Cursor.Position.Y, 0));

                Trace.WriteLine("Mouse up!");
            }
            // The message is always passed on, so normal end-of-move handling still happens.
            base.WndProc(ref m);
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Designer generierter Code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // BaseDockForm
            //
            this.ClientSize = new System.Drawing.Size(509, 271);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "BaseDockForm";
            this.Text = "BaseForm";
            this.Activated += new System.EventHandler(this.BaseDockForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BaseForm_FormClosing);
            this.Shown += new System.EventHandler(this.BaseDockForm_Shown);
            this.ResizeBegin += new System.EventHandler(this.BaseDockForm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.BaseDockForm_ResizeEnd);
            this.LocationChanged += new System.EventHandler(this.BaseForm_LocationChanged);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BaseForm_MouseUp);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
