/*
 * Extends the WinForms Splitter so that it draws its own bar, keeps its thickness at Expansion,
 * and saves and restores SplitPosition per form type and Name through User.Current. It also pulls
 * its docked neighbour back when the control on the opposite side shrinks below a combined
 * minimum. Neighbours are found by comparing positions among the parent's non-splitter children.
 * Form handlers are attached lazily by the ParentForm getter, which is first read when the
 * splitter becomes visible. From then on, form resizes and splitter moves both lead to
 * AdjustSplitter on the splitters whose filled side is too small.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Daten;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.BaseControls
{
    public class ZephirSplitter : Splitter
    {
        /// <summary>
        /// OnPaint draws the bar only while this is true, and it never calls base.OnPaint.
        /// </summary>
        public bool BalkenZeichnen = true;

        /// <summary>
        /// Sets the five bar colours once; every instance shares them.
        /// </summary>
        static ZephirSplitter()
        {
            colBorderDark = Color.FromArgb(67, 67, 60);
            colBorderBright = Color.FromArgb(120, 120, 116);
            colCenterBright = Color.FromArgb(204, 255, 204);
            colCenterMedium = Color.FromArgb(0, 198, 28);
            colCenterDark = Color.FromArgb(2, 101, 54);
        }

        public ZephirSplitter()
        {
            // Runs before the User.Current check, so MinSize, MinExtra and the SplitterMoved
            // handler are set even without a current user.
            this.InitializeComponent();

            // Without a current user, the size and min handlers are not attached, so thickness is
            // not forced to Expansion and there is no resize redraw.
            if (User.Current == null) return;

            this.ResizeRedraw = true;
            SizeChanged += _SizeChanged;
            MinSizeChanged += _MinSizeChanged;
            MinExtraChanged += _MinExtraChanged;
        }

        /// <summary>
        /// Caches the FindForm result once it is non-null. Each read detaches and then re-attaches
        /// the form handlers, so reading it repeatedly never leaves duplicate subscriptions.
        /// </summary>
        private Form ParentForm
        {
            get
            {
                if (parentForm == null)
                    parentForm = FindForm();

                if (parentForm != null)
                {
                    parentForm.Resize -= _ParentFormResize;
                    parentForm.Resize += _ParentFormResize;

                    parentForm.ResizeBegin -= _ParentFormResizeBegin;
                    parentForm.ResizeBegin += _ParentFormResizeBegin;

                    parentForm.ResizeEnd -= _ParentFormResizeEnd;
                    parentForm.ResizeEnd += _ParentFormResizeEnd;

                    // Damit Form beim Start Splitter einstellen kann
                    parentForm.Deactivate -= _ParentDeactivate;
                    parentForm.Deactivate += _ParentDeactivate;

                    parentForm.Activated -= _ParentActivate;
                    parentForm.Activated += _ParentActivate;
                }
                return parentForm;
            }
        }

        private bool rememberSplitPosition = true;
        [DefaultValue(true)]
        public bool RememberSplitPosition
        {
            get { return rememberSplitPosition; }
            set { rememberSplitPosition = value; }
        }

        /// <summary>
        /// Thickness in pixels that _SizeChanged enforces across the split direction.
        /// </summary>
        private int expansion = 15;

        [DefaultValue(15)]
        public int Expansion
        {
            get { return expansion; }
            set { expansion = value; }
        }

        /// <summary>
        /// Pixels by which OnPaint shifts the bar away from the splitter's centre.
        /// </summary>
        private int offset;
        [DefaultValue(0)]
        public int Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        /// <summary>
        /// When true, AdjustSplitter leaves this splitter's position alone.
        /// </summary>
        private bool isMainSplitter;
        [Browsable(false)]
        public bool IsMainSplitter
        {
            get { return isMainSplitter; }
            set { isMainSplitter = value; }
        }

        /// <summary>
        /// Each read searches the parent's children again; no neighbour is cached.
        /// </summary>
        private Control TopControl { get { return SearchParentControl(ControlSearch.Top); } }
        private Control BottomControl { get { return SearchParentControl(ControlSearch.Bottom); } }
        private Control LeftControl { get { return SearchParentControl(ControlSearch.Left); } }
        private Control RightControl { get { return SearchParentControl(ControlSearch.Right); } }

        /// <summary>
        /// The neighbour on the docked side, which SplitPosition resizes.
        /// </summary>
        private Control DockedControl
        {
            get
            {
                switch (Dock)
                {
                    case DockStyle.Top: return TopControl;    
                    case DockStyle.Bottom: return BottomControl;  
                    case DockStyle.Left: return LeftControl;
                    case DockStyle.Right: return RightControl;
                    default: return null;
                }
            }
        }

        /// <summary>
        /// The neighbour across from the docked side, which takes the remaining space.
        /// </summary>
        private Control FilledControl
        {
            get
            {
                switch (Dock)
                {
                    case DockStyle.Top: return BottomControl;
                    case DockStyle.Bottom: return TopControl;
                    case DockStyle.Left: return RightControl;
                    case DockStyle.Right: return LeftControl;
                    default: return null;
                }
            }
        }

        /// <summary>
        /// The extent along the split direction (width for Left/Right, height otherwise) is
        /// compared with the combined minimum.
        /// </summary>
        private bool FilledControlVisible { get { return FilledControl != null && ((Dock == DockStyle.Left || Dock == DockStyle.Right) ? FilledControl.Width : FilledControl.Height) >= MinSizeCombined; } }

        /// <summary>
        /// Example: MinSize 50 with two ZephirSplitters nested anywhere inside FilledControl, each
        /// with MinSize 50, gives 150. Without a FilledControl, it is just MinSize.
        /// </summary>
        private int MinSizeCombined
        {
            get
            {
                if (FilledControl == null) return MinSize;

                return MinSize + CollectControls(FilledControl.Controls).OfType<ZephirSplitter>().Sum(splitter => splitter.MinSize);
            }
        }

        /// <summary>
        /// Hides the base property so that MinSizeChanged fires, but only on a real change. Code
        /// holding a plain Splitter reference still reaches base.MinSize and raises no event.
        /// </summary>
        public new int MinSize
        {
            get { return base.MinSize; }
            set
            {
                if (base.MinSize != value)
                {
                    base.MinSize = value;
                    if (MinSizeChanged != null) MinSizeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same pattern as MinSize, raising MinExtraChanged only when the value changes.
        /// </summary>
        public new int MinExtra
        {
            get { return base.MinExtra; }
            set
            {
                if (base.MinExtra != value)
                {
                    base.MinExtra = value;
                    if (MinExtraChanged != null) MinExtraChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler MinSizeChanged;
        public event EventHandler MinExtraChanged;

        /// <summary>
        /// Returns the nearest non-splitter sibling on the given side, comparing only one
        /// coordinate. Example for Top: this at Y=100 with siblings at Y=0 and Y=40 yields the one
        /// at 40. Any exception is swallowed and the result found so far is returned.
        /// </summary>
        private Control SearchParentControl(ControlSearch search)
        {
            if (Parent == null || Parent.Controls.Count == 0) return null;

            Control result = null;

            try
            {
                switch (search)
                {
                    case ControlSearch.Top: 
                        foreach (Control control in Parent.Controls.ZuListe<Control>().Where(c => !(c is Splitter) && c != this && c.Location.Y < Location.Y))
                        {
                            // On equal coordinates, the first control met is kept.
                            if (result != null && result.Location.Y >= control.Location.Y) continue;
                            result = control;
                        }
                        break;

                    case ControlSearch.Bottom: 
                        foreach (Control control in Parent.Controls.ZuListe<Control>().Where(c => !(c is Splitter) && c != this && c.Location.Y > Location.Y))
                        {
                            if (result != null && result.Location.Y <= control.Location.Y) continue;
                            result = control;
                        }
                        break;

                    case ControlSearch.Left: 
                        foreach (Control control in Parent.Controls.ZuListe<Control>().Where(c => !(c is Splitter) && c != this && c.Location.X < Location.X))
                        {
                            if (result != null && result.Location.X >= control.Location.X) continue;
                            result = control;
                        }
                        break;

                    case ControlSearch.Right:
                        foreach (Control control in Parent.Controls.ZuListe<Control>().Where(c => !(c is Splitter) && c != this && c.Location.X > Location.X))
                        {
                            if (result != null && result.Location.X <= control.Location.X) continue;
                            result = control;
                        }
                        break;
                    default: 
                        return result;
                }
            }
            catch {}

            return result;
        }

        /// <summary>
        /// If the filled side is narrower than MinSizeCombined, the docked control is shrunk by
        /// MinSize. Example: Dock Top with a docked height of 300 and MinSize 50 sets SplitPosition
        /// to 250. The own SplitterMoved handler is detached meanwhile, so setting SplitPosition
        /// does not start another cascade.
        /// </summary>
        private void AdjustSplitter()
        {
            try
            {
                SplitterMoved -= _SplitterMoved;
                if (!FilledControlVisible && DockedControl != null && !IsMainSplitter)
                {
                    switch (Dock)
                    {
                        case DockStyle.Top:
                            SplitPosition = DockedControl.Height - MinSize;
                            break;
                        case DockStyle.Bottom:
                            SplitPosition = DockedControl.Height - MinSize;
                            break;
                        case DockStyle.Left:
                            SplitPosition = DockedControl.Width - MinSize;
                            break;
                        case DockStyle.Right:
                            SplitPosition = DockedControl.Width - MinSize;
                            break;
                    }
                    // Returning from inside try still runs finally, which re-attaches the handler.
                    return;
                }
            }
            catch
            {
                // After an exception, the stored position for this form type and Name is applied,
                // with the current position passed as the fallback argument.
                if (ParentForm != null && rememberSplitPosition)
                    SplitPosition = User.Current.GetIntValue(ParentForm.GetType(), Name, SplitPosition);
            }
            finally
            {
                SplitterMoved += _SplitterMoved;
            }
        }

        /// <summary>
        /// Lazy depth-first walk yielding each control before its descendants; null entries are
        /// skipped.
        /// </summary>
        private IEnumerable<Control> CollectControls(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                if (control == null) continue;

                yield return control;

                foreach (var c in CollectControls(control.Controls))
                    yield return c;
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.MinExtra = 50;
            this.MinSize = 50;
            this.SplitterMoved += _SplitterMoved;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Keeps the thickness across the split at Expansion; for Fill or None docking, the size is
        /// left alone.
        /// </summary>
        private void _SizeChanged(object sender, EventArgs e)
        {
            if (Dock == DockStyle.Left || Dock == DockStyle.Right)
            {
                if (Width != expansion) Size = new Size(expansion, Height);
            }
            else if (Dock == DockStyle.Top || Dock == DockStyle.Bottom)
            {
                if (Height != expansion) Size = new Size(Width, expansion);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // When the handle is created again, the form handlers removed in OnHandleDestroyed
            // are attached again through ParentForm.
            if (parentForm != null)
                _ = ParentForm;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Only the three resize handlers are removed here; OnHandleCreated re-adds them
            // through the ParentForm getter.
            if (parentForm != null)
            {
                parentForm.Resize -= _ParentFormResize;
                parentForm.ResizeBegin -= _ParentFormResizeBegin;
                parentForm.ResizeEnd -= _ParentFormResizeEnd;
            }

            base.OnHandleDestroyed(e);

            // The cached form is used, or FindForm if none was cached, so no handlers are attached
            // during teardown. The position is saved under the form type and
            // the Name, so two splitters with the same Name on one form type overwrite each
            // other's value.
            Form form = parentForm ?? FindForm();
            if (User.Current != null && form != null)
            {
                try
                {
                    if (rememberSplitPosition)
                        User.Current.SetIntValue(form.GetType(), Name, SplitPosition);
                }
                catch (NullReferenceException) { } // wg. Deinit Anspiegelung
            }
        }

        /// <summary>
        /// Draws a raised bar a few pixels thick, inset about 5 to 7 pixels from both ends.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (BalkenZeichnen)
            {
                using (SolidBrush brushBorderDark = new SolidBrush(colBorderDark))
                using (SolidBrush brushBorderBright = new SolidBrush(colBorderBright))
                using (SolidBrush brushCenterBright = new SolidBrush(colCenterBright))
                using (SolidBrush brushCenterMedium = new SolidBrush(colCenterMedium))
                using (SolidBrush brushCenterDark = new SolidBrush(colCenterDark))
                {
                    int center;

                    if (Dock == DockStyle.Top || Dock == DockStyle.Bottom)
                    {
                        // Example: Height 15 with Offset 0 gives a centre of 7, so the bar covers
                        // rows 6 to 10, from the bright top edge at 6 to the dark bottom edge at
                        // 10.
                        center = (Height >> 1) + offset;

                        e.Graphics.FillRectangle(brushBorderBright, 6, center - 1, Width - 13, 1);
                        e.Graphics.FillRectangle(brushCenterBright, 7, center, Width - 15, 1);
                        e.Graphics.FillRectangle(brushCenterBright, 6, center, 1, 2);
                        e.Graphics.FillRectangle(brushCenterMedium, 7, center + 1, Width - 15, 1);
                        e.Graphics.FillRectangle(brushCenterMedium, Width - 8, center, 1, 2);
                        e.Graphics.FillRectangle(brushCenterDark, Width - 8, center + 1, 1, 2);
                        e.Graphics.FillRectangle(brushCenterDark, 6, center + 2, Width - 13, 1);
                        e.Graphics.FillRectangle(brushBorderDark, 6, center + 3, Width - 13, 1);
                        e.Graphics.FillRectangle(brushBorderBright, 5, center, 1, 3);
                        e.Graphics.FillRectangle(brushBorderDark, Width - 7, center, 1, 3);
                    }
                    else
                    {
                        // Mirror of the horizontal case, with the centre taken from Width and rows
                        // swapped for columns.
                        center = (Width >> 1) + offset;

                        e.Graphics.FillRectangle(brushBorderBright, center - 2, 6, 1, Height - 13);
                        e.Graphics.FillRectangle(brushCenterBright, center - 1, 7, 1, Height - 15);
                        e.Graphics.FillRectangle(brushCenterBright, center - 1, 6, 2, 1);
                        e.Graphics.FillRectangle(brushCenterMedium, center, 7, 1, Height - 15);
                        e.Graphics.FillRectangle(brushCenterMedium, center - 1, Height - 8, 2, 1);
                        e.Graphics.FillRectangle(brushCenterDark, center, Height - 8, 2, 1);
                        e.Graphics.FillRectangle(brushCenterDark, center + 1, 6, 1, Height - 13);
                        e.Graphics.FillRectangle(brushBorderDark, center + 2, 6, 1, Height - 13);
                        e.Graphics.FillRectangle(brushBorderBright, center - 1, 5, 3, 1);
                        e.Graphics.FillRectangle(brushBorderDark, center - 1, Height - 7, 3, 1);
                    }
                }
            }
        }
        
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Loads the stored position once, on the first time the splitter becomes visible with
            // a current user. Reading ParentForm here is usually what first attaches the form
            // handlers.
            if (!inited && Visible && User.Current != null)
            {
                try
                {
                    if (ParentForm != null)
                    {
                        if (rememberSplitPosition)
                            SplitPosition = User.Current.GetIntValue(ParentForm.GetType(), Name, SplitPosition);
                        // Set only when a form was found, so a later visibility change retries if
                        // FindForm returned null.
                        inited = true;
                    }
                }
                catch(NullReferenceException nre) // wg. Deinit Anspiegelung
                {
                    // Logged through VerweisManager with MessageOutput.Log; the exception is not
                    // rethrown.
                    VerweisManager.SendeAusnahme(nre, null, null, null, null, null, false, MessageOutput.Log);
                }
            }
        }

        #region Events

        private void _ParentFormResize(object sender, EventArgs e)
        {
            // Adjusts only while the form is active and not inside a ResizeBegin/ResizeEnd pair. A
            // drag resize therefore adjusts once at its end, while resizes outside such a pair
            // adjust right away.
            if (!resizing && focused) AdjustSplitter();
        }

        private void _ParentFormResizeBegin(object sender, EventArgs e)
        {
            resizing = true;
        }

        private void _ParentFormResizeEnd(object sender, EventArgs e)
        {
            // The flag is cleared before the call so that the final adjustment passes the resizing
            // check.
            resizing = false;
            _ParentFormResize(sender, e);
        }

        /// <summary>
        /// focused tracks the form's activation, not keyboard focus on this control.
        /// </summary>
        private void _ParentActivate(object sender, EventArgs e)
        {
            focused = true;
        }

        private void _ParentDeactivate(object sender, EventArgs e)
        {
            focused = false;
        }

        private void _SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Triggered by this splitter's own move, and also attached in InitializeComponent.
            if (Parent == null || Parent.Controls.Count == 0) return;

            // Adjusts every other ZephirSplitter anywhere under the parent whose filled side has
            // dropped below its minimum. The list is built first, so repositioning cannot disturb
            // the walk.
            foreach (var control in CollectControls(Parent.Controls).Where(c => (c as ZephirSplitter) is ZephirSplitter s && !s.FilledControlVisible && !(c == this)).ToList())
            {
                ((ZephirSplitter)control).AdjustSplitter();
            }
        }

        private void _MinSizeChanged(object sender, EventArgs e)
        {

        }

        private void _MinExtraChanged(object sender, EventArgs e)
        {

        }

        #endregion

        #region Private Vars
        /// <summary>
        /// Set by the static constructor and shared across instances.
        /// </summary>
        private static Color colBorderDark, colBorderBright, colCenterBright, colCenterDark, colCenterMedium;
        private Form parentForm;
        /// <summary>
        /// inited guards the one-time restore; resizing and focused are set by the form event
        /// handlers.
        /// </summary>
        private bool inited, resizing, focused;
        private IContainer components;
        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the components container if one exists, then the base splitter.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
