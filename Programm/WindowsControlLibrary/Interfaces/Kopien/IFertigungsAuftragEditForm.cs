using System;
using System.Windows.Forms;

namespace WindowsControlLibrary.Interfaces
{
    /// <summary>
    /// Edit dialog contract for production orders. Callers own the instance and must dispose it.
    /// The members mirror the Form.ShowDialog overloads, so a Form subclass satisfies them without
    /// extra code.
    /// </summary>
    public interface IFertigungsauftragEditForm : IDisposable
    {

        //
        // Zusammenfassung:
        //     Shows the form as a modal dialog box with no owner window.
        //
        // Rückgabewerte:
        //     One of the System.Windows.Forms.DialogResult values.
        //
        // Ausnahmen:
        //   T:System.InvalidOperationException:
        //     The form being shown is already visible.-or- The form being shown has been disposed.-or-
        //     The form being shown is not a top-level window.-or- The form being shown as a
        //     dialog box is already a modal form.-or- The current process is not running in
        //     user interactive mode (for more information, see System.Windows.Forms.SystemInformation.UserInteractive).
        DialogResult ShowDialog();
        //
        // Zusammenfassung:
        //     Shows the form as a modal dialog box, with the specified owner.
        //
        // Parameter:
        //   owner:
        //     Any object that implements System.Windows.Forms.IWin32Window that represents
        //     the top-level window that will own the modal dialog.
        //
        // Rückgabewerte:
        //     One of the System.Windows.Forms.DialogResult values.
        //
        // Ausnahmen:
        //   T:System.ArgumentException:
        //     The form specified in the owner parameter is the same as the form being shown.
        //
        //   T:System.InvalidOperationException:
        //     The form being shown is already visible.-or- The form being shown has been disposed.-or-
        //     The form being shown is not a top-level window.-or- The form being shown as a
        //     dialog box is already a modal form.-or- The current process is not running in
        //     user interactive mode (for more information, see System.Windows.Forms.SystemInformation.UserInteractive).
        DialogResult ShowDialog(IWin32Window owner);
    }
}
