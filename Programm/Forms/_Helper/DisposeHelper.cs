/*
 * Tracks the controls of one form so they can be released when it goes away. The constructor
 * subscribes to add and remove events across the form's control tree. Newly added controls are
 * subscribed in turn, and removed controls collect in a list that BeforeDispose disposes if they
 * are still detached. When the form closes, a background thread waits and then queues the form if
 * it is not yet disposed. The static DisposeUnusedForms, published through GC_Support, drains that
 * queue, which all instances share.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Misc;

namespace Forms._Helper
{
    public class DisposeHelper
    {
        private readonly Form form;

        private static readonly ConcurrentQueue<Form> unusedForms;
        static DisposeHelper()
        {
            unusedForms = new ConcurrentQueue<Form>();
            // Registering the drain method here makes it reachable through GC_Support as soon as
            // the type is first used.
            GC_Support.DisposeUnusedForms = DisposeUnusedForms;
        }

        private readonly List<Control> removedControls = new List<Control>();

        public DisposeHelper(Form Form)
        {
            this.form = Form;
            this.ErfasseControl(this.form);
            this.form.FormClosed += Form_FormClosed;
        }

        private void Form_FormClosed(object sender, FormClosedEventArgs e)
        {
            var dispThread = new System.Threading.Thread(() =>
            {
                // The delay gives the remaining close handlers time to run; a form disposed
                // meanwhile is not queued.
                System.Threading.Thread.Sleep(20000); // Wait until FormClosed-Event Chain finished
                if (!this.form.IsDisposed)
                    unusedForms.Enqueue(this.form);
            })
            { IsBackground = true };

            dispThread.Start();
        }

        public void ErfasseControl(Control Parent)
        {
            if (Parent.IsDisposed || Parent.Disposing)
                return;

            ZephirDialogHelper.DoActionOnAllControls(Parent, control =>
            {
                // Removing before adding keeps a single subscription per control when the same
                // control is walked again, for example after it passes through ControlAdded.
                control.ControlAdded -= this.ControlAdded;
                control.ControlAdded += this.ControlAdded;

                control.ControlRemoved -= this.ControlRemoved;
                control.ControlRemoved += this.ControlRemoved;
            });
        }

        public void BeforeDispose()
        {
            if (this.form.IsDisposed)
                return;

            if (this.form.Visible)
                this.form.Visible = false;

            ZephirDialogHelper.DoActionOnAllControls(this.form, this.DisposeFont);

            // Forms of this type keep their removed controls; only the font reset above applies to
            // them.
            if (this.form is IPConBasketForm)
                return;

            // Distinct drops a control recorded by several removals, and only controls still
            // without a parent are disposed, so controls moved to another parent survive.
            foreach (Control ctrl in this.removedControls.Distinct().ToList())
            {
                if (ctrl.Parent == null && !ctrl.IsDisposed)
                {
                    this.DisposeFont(ctrl);
                    try
                    {
                        ctrl.Dispose();
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            this.removedControls.Clear();
        }

        private void ControlRemoved(object sender, ControlEventArgs e)
        {
            // Child removals caused by the form's own teardown are not recorded.
            if (this.form.IsDisposed || this.form.Disposing)
                return;

            this.removedControls.Add(e.Control);
        }

        private void ControlAdded(object sender, ControlEventArgs e)
        {
            this.ErfasseControl(e.Control);
        }

        private void DisposeFont(Control Control)
        {
            try
            {
                Control.Font = null;
            }
            catch
            {
                // ignored
            }
        }

        public static void DisposeUnusedForms()
        {
            while (unusedForms.TryDequeue(out var frm))
                try
                {
                    if (!frm.IsDisposed)
                        frm.Dispose();
                }
                catch
                {
                    // ignored
                }
        }
    }
}
