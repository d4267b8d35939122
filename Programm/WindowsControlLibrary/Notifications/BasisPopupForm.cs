/*
 * Base form for the notification popups: a borderless, always-on-top window with a drop shadow,
 * kept out of the taskbar, whose header label shows the package description. A MeldungPopup wraps
 * each instance and sets MeldungPopUp. Clicking closePanel disposes that wrapper, which closes the
 * form. TryInvokeIfNotDisposed runs UI work through the main window and skips it once the form is
 * gone.
 */
using System;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using Daten;
using Tools;

namespace WindowsControlLibrary.Notifications {
    public partial class BasisPopupForm : ZephirBaseDialog {

        protected BasisPopupForm() {

            InitializeComponent();

            if (this.DesignMode) {
                return;
            }

            laZephir.Text = ZephirPaket.Avenue.Bezeichnung;
            TopMost = true;
            ShowInTaskbar = false;
        }

        public MeldungPopup MeldungPopUp {
            get;
            internal set;
        }


        /// <summary>
        /// Adds the CS_DROPSHADOW class style so the window draws a shadow even though it has no
        /// border.
        /// </summary>
        protected override CreateParams CreateParams {
            get {
                const int CS_DROPSHADOW = 0x20000;
                var result = base.CreateParams;
                result.ClassStyle |= CS_DROPSHADOW;
                return result;
            }
        }

        /// <summary>
        /// Disposal is checked both before marshalling and inside the delegate, because the form
        /// may be disposed in between. Exceptions are logged, not rethrown.
        /// </summary>
        public void TryInvokeIfNotDisposed(Action Aktion) {
            try {
                if (IsDisposed || Disposing) {
                    return;
                }

                InvokeHelper.InvokeIfRequired_OBSOLETE(Forms.MainWindowHelper.MainWindow, delegate {

                    if (IsDisposed || Disposing) {
                        return;
                    }

                    Aktion();
                }, false);
            } catch (Exception ex) {
                VerweisManager.SendeNachricht(ex.Message, null, null, null, null, MessageOutput.Log);
            }
        }

        /// <summary>
        /// Walks the control tree depth-first, subscribing children before their parent. Reaching
        /// closePanel ends the walk at that level, so closePanel and any later siblings get no
        /// handler; WireMouseLeave works the same way.
        /// </summary>
        public virtual void WireMouseEnter(Control Aktuell, EventHandler EH) {
            foreach (Control item in Aktuell.Controls) {
                if (item == closePanel) {
                    return;
                }
                if (item.HasChildren) {
                    WireMouseEnter(item, EH);
                }
                item.MouseEnter += EH;
            }
        }

        public virtual void WireMouseLeave(Control Aktuell, EventHandler EH) {
            foreach (Control item in Aktuell.Controls) {
                if (item == closePanel) {
                    return;
                }
                if (item.HasChildren) {
                    WireMouseLeave(item, EH);
                }
                item.MouseLeave += EH;
            }
        }

        /// <summary>
        /// Requires MeldungPopUp to be set, so the form must have been passed to a MeldungPopup
        /// beforehand.
        /// </summary>
        private void closePanel1_Click(object sender, EventArgs e) {
            MeldungPopUp.Dispose();
        }
    }
}
