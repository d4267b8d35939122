using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
{
    /// <summary>
    /// Carries the progress dialog passed to the constructor to whoever handles the start event.
    /// </summary>
    public class ProgressDialogStartEvent_OBSOLETE
    {
        private IProgressDialog1_OBSLETE ipd;
        public ProgressDialogStartEvent_OBSOLETE(IProgressDialog1_OBSLETE Ipd)
        {
            // Without a current user the dialog is not stored and IProgressDialog returns null.
            if (User.Current == null) { return; }
            this.ipd = Ipd;
        }

        public IProgressDialog1_OBSLETE IProgressDialog => this.ipd;
    }
}
