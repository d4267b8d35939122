/*
 * A WinForms dialog contract that receives an IVDAreader through Initialize and is shown with
 * Form's ShowDialog signatures.
 */
using System;
using System.Windows.Forms;

namespace WaWi.Belege.Interfaces
{
    public interface IVDA4905dialog : IDisposable
    {
        void Initialize(IVDAreader vdaReader);
        DialogResult ShowDialog();
        DialogResult ShowDialog(IWin32Window owner);
    }
}
