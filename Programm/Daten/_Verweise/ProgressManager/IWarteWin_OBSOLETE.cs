/*
 * Abstraction of a wait window with progress bar and timer, exposing the form-like members callers
 * use to show, hide, refresh, size and close it without referencing a concrete form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Daten._Verweise.ProgressManager
{
    public interface IWarteWin_OBSOLETE
    {
        Boolean BDenyClosing { get; set; }
        Timer timer1 { get; set; }
        Boolean IsDisposed { get; }
        Boolean Visible { get; set; }
        ProgressBar progressBar1 { get; set; }

        Size Size { get; set; }
        Int32 Width { get; set; }
        void Show();
        void Close();
        void Update();
        void Invalidate();
        void Dispose();
        void Hide();
        void Show(IWin32Window lagerKonsistenzForm);
    }
}
