/*
 * Abstracts a disposable edit dialog for a Fertigungsauftrag, with InitForm taking the order and
 * ShowDialog overloads with and without an owner window.
 */
using System;
using PPS.Fertigungsaufträge;

namespace WindowsControlLibrary.Interfaces
{
    public interface IFertigungsauftragEditForm : IDisposable
    {
        System.Windows.Forms.DialogResult ShowDialog();
        System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window Eigentümer);
        void InitForm(Fertigungsauftrag AktAuftrag);
    }
}
